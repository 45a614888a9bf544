/*
 * Treats transfer rows as duplicates when sender, recipient, quantity, memo and time match; Hash
 * and Account are not compared.
 */
using System.Collections.Generic;

namespace RendaNo.Wallet.EosSdk.Helpers
{
    public class EosTransactionComparer : IEqualityComparer<EosTransaction>
    {
        public bool Equals(EosTransaction x, EosTransaction y)
        {
            return x.From == y.From && x.Memo == y.Memo && x.Quantity == y.Quantity && x.Time == y.Time && x.To == y.To;
        }

        public int GetHashCode(EosTransaction obj)
        {
            // A constant hash sends every pair of rows to Equals.
            return 0;
        }
    }
}
