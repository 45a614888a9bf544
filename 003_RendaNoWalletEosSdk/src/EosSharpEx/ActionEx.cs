using EosSharp.Core.Api.v1;
using System.Collections.Generic;
using Action = EosSharp.Core.Api.v1.Action;


namespace RendaNo.Wallet.EosSdk.EosSharpEx
{
    /// <summary>
    /// Action with a loosely typed data object so that any contract's arguments can be read.
    /// </summary>
    public class ActionEx
    {
        public string account;
        public string name;
        public List<PermissionLevel> authorization;
        /// <summary>
        /// Parsed action arguments, read later by field name such as from, to and quantity.
        /// </summary>
        public object data;
        public string hex_data;
    }

    public class ActionTraceEx
    {
        // Receipt for this action.
        public ReceiptEx receipt;
        // The action.
        public ActionEx act;
        // The transaction ID in which this action was delivered.
        public string trx_id;
    }
}
