// Stand-in for EosSharp's response types (the package is not served here): the node's replies, with the fields
// that are read.
using System;
using System.Collections.Generic;
using EosSharp.Core.Contracts;

namespace EosSharp.Core.Api.v1
{
    /// <summary>
    /// Four of get_info's fields; EosSharp's response also carries server_version, head_block_num,
    /// head_block_id and more.
    /// </summary>
    public class GetInfoResponse
    {
        public string chain_id;
        public DateTime head_block_time;
        public UInt32 last_irreversible_block_num;
        public string last_irreversible_block_id;
    }

    public class GetAccountResponse
    {
        public string account_name;
        public long ram_quota;
        public ulong ram_usage;
        public Resource net_limit;
        public Resource cpu_limit;
        public List<Permission> permissions;
        public TotalResources total_resources;
        public SelfDelegatedBandwidth self_delegated_bandwidth;
    }

    /// <summary>
    /// EosSharp's Resource also has available; this stub keeps only used and max.
    /// </summary>
    public class Resource
    {
        /// <summary>-1 means unlimited.</summary>
        public long used;
        public long max;
    }

    public class Permission
    {
        public Authority required_auth;
    }

    public class Authority
    {
        public List<AuthorityKey> keys;
    }

    public class AuthorityKey
    {
        public string key;
    }

    public class TotalResources
    {
        public string net_weight;
        public string cpu_weight;
        public ulong ram_bytes;
    }

    public class SelfDelegatedBandwidth
    {
        public string net_weight;
        public string cpu_weight;
    }

    /// <summary>Filled from the node's JSON and never read.</summary>
    public class RefundRequest
    {
    }

    /// <summary>Filled from the node's JSON and never read.</summary>
    public class VoterInfo
    {
    }

    public class GetKeyAccountsResponse
    {
        public List<string> account_names;
    }

    public class GetActionsResponse
    {
        public List<GlobalAction> actions;
    }

    public class GlobalAction
    {
        public DateTime? block_time;
        public ActionTrace action_trace;
    }

    public class ActionTrace
    {
        public Action act;
        public string trx_id;
    }

    public class GetTableRowsResponse<TRowType>
    {
        public List<TRowType> rows;
    }

    public class GetAbiResponse
    {
        public string account_name;
        public Abi abi;
    }

    public class PushTransactionResponse
    {
        public string transaction_id;
    }
}
