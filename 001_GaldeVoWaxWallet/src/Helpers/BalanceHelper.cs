/*
 * Turns asset-amount text into numbers and back: parsing drops the unit text and rounds, and
 * subtraction works on the rounded values.
 */
using System;
using System.Linq;
using System.Globalization;

namespace GaldeVo.WaxWallet.Helpers
{
    public static class BalanceHelper
    {
        /// <summary>
        /// Keeps only digits and dots before parsing, so "12.3456 WAX" becomes 12.35; null, empty
        /// and "0.0000" give 0.
        /// </summary>
        public static double FromString(this string balance)
        {
            if (!string.IsNullOrEmpty(balance) && balance != "0.0000")
            {
                return Math.Round(double.Parse(
                    new string(balance.Where(c => char.IsDigit(c) || c == '.').ToArray()), NumberStyles.Currency, CultureInfo.InvariantCulture), 2);
            }

            return 0;
        }

        public static string Sub(string first, string second)
        {
            // Both sides are rounded first: "5.6789" minus "1.2345" is 5.68 − 1.23, printed as
            // "4.4500".
            return (FromString(first) - FromString(second)).ToString("0.0000", CultureInfo.InvariantCulture);
        }
    }
}
