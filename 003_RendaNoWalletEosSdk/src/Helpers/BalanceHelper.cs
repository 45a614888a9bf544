/*
 * Turns balance text into a number rounded to two places, e.g. '12.3456 TLOS' becomes 12.35; null,
 * empty or '-' gives 0.
 */
using System;
using System.Globalization;
using System.Linq;

namespace RendaNo.Wallet.EosSdk.Helpers
{
    public static class BalanceHelper
    {
        public static double FromString(string balance)
        {
            if (!string.IsNullOrEmpty(balance) && balance != "-")
            {
                // Keeps only digits and dots, so signs and symbols are dropped.
                var digits = new string(balance.Where(c => Char.IsDigit(c) || c == '.').ToArray());
                var number = double.Parse(digits, NumberStyles.Currency, CultureInfo.InvariantCulture);
                return Math.Round(number, 2);
            }
            else
            {
                return 0;
            }
        }
    }
}
