/*
 * Result of the v1 get_actions POST, deserialized from the response stream.
 */
using EosSharp.Core.Api.v1;
using System.Collections.Generic;

namespace RendaNo.Wallet.EosSdk.EosSharpEx
{
    public class GetActionsResponseEx
    {
        public List<GlobalActionEx> actions;
        public uint last_irreversible_block;
    }
}
