/*
 * Transfer row built by EosClient's history readers; Account and Asset_Ids are filled only by
 * GetTransactionsHybirionV2.
 */
using System;

namespace RendaNo.Wallet.EosSdk
{
    public class EosTransaction
    {
        public string Account { get; set; }
        public DateTime? Time { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Quantity { get; set; }
        public string[] Asset_Ids { get; set; }
        public string Memo { get; set; }
        public string Hash { get; set; }
    }
}
