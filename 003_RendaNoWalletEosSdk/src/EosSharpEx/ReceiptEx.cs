/*
 * Receipt with receiver and authorization sequences; its nullable sequence numbers stay null when
 * absent from the JSON.
 */
using EosSharp.Core.Api.v1;
using System.Collections.Generic;

namespace RendaNo.Wallet.EosSdk.EosSharpEx
{
    public class ReceiptEx
    {
        public string receiver;
        public ulong? global_sequence;
        public ulong? recv_sequence;
        public List<AuthSequence> auth_sequence;
    }
}
