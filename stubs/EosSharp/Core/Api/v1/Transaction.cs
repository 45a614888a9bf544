// Stand-in for EosSharp's Transaction, Action and PermissionLevel (the package is not served here), named as the
// node's JSON names them.
using System;
using System.Collections.Generic;

namespace EosSharp.Core.Api.v1
{
    public class Transaction
    {
        /// <summary>Left at default, CreateTransaction sets it to the head block time plus ExpireSeconds.</summary>
        public DateTime expiration;
        /// <summary>Both left at 0, CreateTransaction takes them from the last irreversible block.</summary>
        public UInt16 ref_block_num;
        public UInt32 ref_block_prefix;
        public UInt32 max_net_usage_words;
        public byte max_cpu_usage_ms;
        public UInt32 delay_sec;
        public List<Action> context_free_actions = new List<Action>();
        public List<Action> actions = new List<Action>();
        /// <summary>Each item {type: uint16, data: hex}.</summary>
        public List<object> transaction_extensions = new List<object>();
    }

    public class Action
    {
        public string account;
        public string name;
        public List<PermissionLevel> authorization;
        /// <summary>
        /// Dictionary, object or JObject whose members are named as the ABI's fields; values may be strings,
        /// numbers, bools, lists and nested objects.
        /// </summary>
        public object data;
    }

    public class PermissionLevel
    {
        public string actor;
        public string permission;
    }
}
