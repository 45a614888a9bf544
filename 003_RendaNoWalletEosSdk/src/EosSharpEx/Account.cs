using EosSharp.Core.Api.v1;
using System;
using System.Collections.Generic;

namespace RendaNo.Wallet.EosSdk.EosSharpEx
{
    /// <summary>
    /// The account record returned by the node's get_account call, with fields named as in its
    /// JSON.
    /// </summary>
    public class Account
    {
        /// The account name of the account
        public string account_name;
        /// The block number of the head
        public uint head_block_num;
        /// the time when the head block was produced
        public DateTime head_block_time;
        /// Indicates if this account is privileged (i.e. can make changes to blockchain parameters)
        public bool privileged;
        /// the time the code was last updated on this account
        public DateTime last_code_update;
        /// the time the account was last created
        public DateTime created;
        /// <summary>
        /// Liquid core token balance as an asset string, for example "10.0000 TLOS".
        /// </summary>
        public string core_liquid_balance;
        /// the number of EOS RAM quota
        public long ram_quota;
        /// <summary>
        /// Staked network weight in the chain's smallest units.
        /// </summary>
        public long net_weight;
        public long cpu_weight;
        /// the network usage limits for this account
        public Resource net_limit;
        /// the cpu usage limits for this account
        public Resource cpu_limit;
        /// <summary>
        /// RAM bytes in use; ulong because usage is never negative.
        /// </summary>
        public ulong ram_usage;
        /// the permissions this account has configured
        public List<Permission> permissions;
        /// informational display on how much EOS is being allocated to what actors for both CPU and bandwidth
        public TotalResources total_resources;
        /// <summary>
        /// Only the portion the account staked to itself; may be null.
        /// </summary>
        public SelfDelegatedBandwidth self_delegated_bandwidth;
        /// <summary>
        /// Tokens waiting to be refunded after unstaking; may be null.
        /// </summary>
        public RefundRequest refund_request;
        public VoterInfo voter_info;
    }
}
