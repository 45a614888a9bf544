// Stand-in for EosSharp's request types (the package is not served here): the bodies posted to the chain node.
using System.Collections.Generic;

namespace EosSharp.Core.Api.v1
{
    public class GetAccountRequest
    {
        public string account_name;
    }

    public class GetAbiRequest
    {
        public string account_name;
    }

    public class GetCurrencyBalanceRequest
    {
        public string code;
        public string account;
        public string symbol;
    }

    public class GetKeyAccountsRequest
    {
        public string public_key;
    }

    public class GetActionsRequest
    {
        public string account_name;
        public int? pos;
        public int? offset;
    }

    /// <summary>
    /// Only json, code, scope and table here; EosSharp's request also has limit, bounds and index
    /// fields.
    /// </summary>
    public class GetTableRowsRequest
    {
        public bool json;
        public string code;
        public string scope;
        public string table;
    }

    public class PushTransactionRequest
    {
        public List<string> signatures;
        public int compression;
        public string packed_context_free_data;
        public string packed_trx;
    }
}
