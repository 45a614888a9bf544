/*
 * One action in the v2 history reply. Only timestamp is nullable; a numeric field missing from the
 * JSON deserializes to zero.
 */
using EosSharp.Core.Api.v1;
using System;

namespace RendaNo.Wallet.EosSdk.EosSharpEx
{
    public class GlobalActionExV2
    {
        public DateTime? timestamp;
        public long block_num;
        public string trx_id;
        public ActionEx act;
        public string[] notified;
        public int cpu_usage_us;
        public int net_usage_words;
        public long global_sequence;
        public string producer;
        public int action_ordinal;
        public int creator_action_ordinal;
    }
}
