/*
 * One entry of the v1 action list; nullable fields stay null when JSON omits them.
 */
using EosSharp.Core.Api.v1;
using System;

namespace RendaNo.Wallet.EosSdk.EosSharpEx
{
    public class GlobalActionEx
    {
        public ulong? global_action_seq;
        public ulong? account_action_seq;
        public uint? block_num;
        public DateTime? block_time;
        public ActionTraceEx action_trace;
    }
}
