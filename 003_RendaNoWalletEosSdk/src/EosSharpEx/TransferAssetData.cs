/*
 * Action data naming sender, receiver, a list of asset id strings and a memo.
 */
using System.Collections.Generic;

namespace RendaNo.Wallet.EosSdk.EosSharpEx
{
    public class TransferAssetData
    {
        public string from { get; set; }
        public string to { get; set; }
        public List<string> asset_ids { get; set; }
        public string memo { get; set; }
    }
}
