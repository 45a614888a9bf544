/*
 * Body of the v2 get_actions reply; Newtonsoft fills each property by matching its name against
 * the JSON keys.
 */
using System.Collections.Generic;

namespace RendaNo.Wallet.EosSdk.EosSharpEx
{
    public class GetActionsResponseExV2
    {
        public float query_time_ms { get; set; }
        public bool cached { get; set; }
        public int lib { get; set; }
        public TotalExV2 total { get; set; }
        public List<GlobalActionExV2> actions { get; set; }
    }
}
