// Replacement for the WAX chain node's HTTP API (the node is not reachable here): the /v1/chain and /v1/history
// calls that EosSharp and the app's EosClient make, answered from the ChainState. push_transaction unpacks the
// transaction with the contracts' ABIs, refuses it when it has expired or a signature is missing, and applies it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using EosSharp.Core.Contracts;
using EosSharp.Core.Helpers;
using EosSharp.Core.Providers;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
    /// <summary>The contracts' ABIs, from the abi folder beside the program (one file per contract account).</summary>
    public class AbiStore
    {
        public Dictionary<string, JObject> Json { get; } = new Dictionary<string, JObject>();
        public Dictionary<string, Abi> Abis { get; } = new Dictionary<string, Abi>();

        public static AbiStore Load(string folder)
        {
            var store = new AbiStore();
            foreach (var file in Directory.GetFiles(folder, "*.json"))
            {
                var json = JObject.Parse(File.ReadAllText(file));
                store.Json[Path.GetFileNameWithoutExtension(file)] = json;
                store.Abis[Path.GetFileNameWithoutExtension(file)] = json.ToObject<Abi>();
            }
            return store;
        }
    }

    public static class ChainApi
    {
        public static void Map(WebApplication app, ChainState state, AbiStore abis)
        {
            var methods = new[] { "GET", "POST" };
            app.MapMethods("/v1/chain/get_info", methods, Reply.Node(state, (context, body) => GetInfo(state)));
            app.MapMethods("/v1/chain/get_account", methods, Reply.Node(state, (context, body) => GetAccount(state, (string)body["account_name"])));
            app.MapMethods("/v1/chain/get_currency_balance", methods, Reply.Node(state, (context, body) => GetCurrencyBalance(state, body)));
            app.MapMethods("/v1/chain/get_table_rows", methods, Reply.Node(state, (context, body) => GetTableRows(state, body)));
            app.MapMethods("/v1/chain/get_abi", methods, Reply.Node(state, (context, body) => GetAbi(abis, (string)body["account_name"])));
            app.MapMethods("/v1/chain/push_transaction", methods, Reply.Node(state, (context, body) => PushTransaction(state, abis, body)));
            app.MapMethods("/v1/history/get_actions", methods, Reply.Node(state, (context, body) => GetActions(state, body)));
            app.MapMethods("/v1/history/get_key_accounts", methods, Reply.Node(state,
                (context, body) => new JObject { ["account_names"] = new JArray(state.KeyAccounts((string)body["public_key"])) }));
        }

        /// <summary>Every block is final at once, so the head block is also the last irreversible one.</summary>
        private static JObject GetInfo(ChainState state)
        {
            var head = state.HeadBlockNum;
            // head_block_producer is always eosio here, while a node names the producer of the
            // head block.
            return new JObject
            {
                ["chain_id"] = state.chain_id,
                ["head_block_num"] = head,
                ["last_irreversible_block_num"] = head,
                ["last_irreversible_block_id"] = state.BlockId(head),
                ["head_block_id"] = state.BlockId(head),
                ["head_block_time"] = Reply.Time(state.BlockTime(head)),
                ["head_block_producer"] = "eosio"
            };
        }

        private static JObject GetAccount(ChainState state, string name)
        {
            var account = state.FindAccount(name);
            if (account == null)
                throw new ChainException(3060001, "account_query_exception", "Account Query Exception", "unknown key (eosio::chain::name): " + name);
            return AccountJson(state, account);
        }

        /// <summary>The node's account record: keys, RAM, stake (own and received), CPU/NET limits and refund.</summary>
        public static JObject AccountJson(ChainState state, AccountState account)
        {
            var zero = state.CoreZero();
            var head = state.HeadBlockNum;
            var received = state.delegations.Where(d => d.to == account.name).ToList();
            var netWeight = new Asset(received.Sum(d => Asset.Parse(d.net_weight).amount), zero.precision, zero.symbol);
            var cpuWeight = new Asset(received.Sum(d => Asset.Parse(d.cpu_weight).amount), zero.precision, zero.symbol);
            var self = received.FirstOrDefault(d => d.from == account.name);
            var liquid = state.FindBalance("eosio.token", account.name, zero.symbol);
            var unit = Math.Pow(10, zero.precision);
            // A node gives an account a share of the chain's CPU and NET in proportion to its part
            // of all staked weight; here the limit is just the received weight times a fixed
            // per-token rate, so other accounts' stakes never change it. Example: a CPU weight
            // amount of 250000000 at precision 8 is 2.5 tokens, which at a rate of 1000 gives a
            // cpu max of 2500.
            var cpuMax = (long)(cpuWeight.amount / unit * state.resource_rates.cpu_us_per_token);
            var netMax = (long)(netWeight.amount / unit * state.resource_rates.net_bytes_per_token);

            // privileged, last_code_update and voter_info are fixed values, and each permission
            // lists one key with weight 1 under threshold 1, where a node reports the account's
            // stored authorities and votes.
            var json = new JObject
            {
                ["account_name"] = account.name,
                ["head_block_num"] = head,
                ["head_block_time"] = Reply.Time(state.BlockTime(head)),
                ["privileged"] = false,
                ["last_code_update"] = "1970-01-01T00:00:00.000",
                ["created"] = Reply.Time(account.created),
                ["ram_quota"] = account.ram_bytes,
                ["net_weight"] = netWeight.amount,
                ["cpu_weight"] = cpuWeight.amount,
                ["net_limit"] = new JObject { ["used"] = account.net_used, ["available"] = Math.Max(0, netMax - account.net_used), ["max"] = netMax },
                ["cpu_limit"] = new JObject { ["used"] = account.cpu_used, ["available"] = Math.Max(0, cpuMax - account.cpu_used), ["max"] = cpuMax },
                ["ram_usage"] = account.ram_usage,
                ["permissions"] = new JArray
                {
                    Permission("active", "owner", account.active_key),
                    Permission("owner", "", account.owner_key)
                },
                ["total_resources"] = new JObject
                {
                    ["owner"] = account.name,
                    ["net_weight"] = netWeight.ToString(),
                    ["cpu_weight"] = cpuWeight.ToString(),
                    ["ram_bytes"] = account.ram_bytes
                },
                ["self_delegated_bandwidth"] = self == null ? null : new JObject
                {
                    ["from"] = account.name,
                    ["to"] = account.name,
                    ["net_weight"] = self.net_weight,
                    ["cpu_weight"] = self.cpu_weight
                },
                ["refund_request"] = account.refund_request == null ? null : new JObject
                {
                    ["owner"] = account.name,
                    ["request_time"] = Reply.Time(account.refund_request.request_time),
                    ["net_amount"] = account.refund_request.net_amount,
                    ["cpu_amount"] = account.refund_request.cpu_amount
                },
                ["voter_info"] = null
            };
            if (liquid != null)
                json["core_liquid_balance"] = liquid.quantity;
            return json;
        }

        private static JObject Permission(string name, string parent, string key)
        {
            return new JObject
            {
                ["perm_name"] = name,
                ["parent"] = parent,
                ["required_auth"] = new JObject
                {
                    ["threshold"] = 1,
                    ["keys"] = new JArray { new JObject { ["key"] = key, ["weight"] = 1 } },
                    ["accounts"] = new JArray(),
                    ["waits"] = new JArray()
                }
            };
        }

        private static JArray GetCurrencyBalance(ChainState state, JObject body)
        {
            var code = (string)body["code"];
            var account = (string)body["account"];
            var symbol = (string)body["symbol"];
            return new JArray(state.balances
                .Where(b => b.contract == code && b.account == account && (string.IsNullOrEmpty(symbol) || Asset.Parse(b.quantity).symbol == symbol))
                .Select(b => b.quantity));
        }

        /// <summary>The tables the app reads: eosio's rammarket and a token contract's stat (scope = symbol code).</summary>
        private static JObject GetTableRows(ChainState state, JObject body)
        {
            var code = (string)body["code"];
            var table = (string)body["table"];
            var scope = (string)body["scope"];
            var rows = new JArray();
            // Only eosio's rammarket and the token stat tables have rows here; any other table
            // answers empty, limit and bounds in the request are ignored, and more is always
            // false.
            if (code == "eosio" && table == "rammarket")
            {
                rows.Add(new JObject
                {
                    ["supply"] = state.ram_market.supply,
                    ["base"] = new JObject { ["balance"] = state.ram_market.@base.balance, ["weight"] = state.ram_market.@base.weight },
                    ["quote"] = new JObject { ["balance"] = state.ram_market.quote.balance, ["weight"] = state.ram_market.quote.weight }
                });
            }
            else if (table == "stat")
            {
                foreach (var stat in state.token_stats.Where(s => s.contract == code && ScopeIsSymbol(scope, Asset.Parse(s.supply).symbol)))
                    rows.Add(new JObject { ["supply"] = stat.supply, ["max_supply"] = stat.max_supply, ["issuer"] = stat.issuer });
            }
            return new JObject { ["rows"] = rows, ["more"] = false, ["next_key"] = "" };
        }

        /// <summary>A scope names a symbol either as its code ("WAX") or as the name of the same number ("........f1.pb").</summary>
        private static bool ScopeIsSymbol(string scope, string symbol)
        {
            if (scope == symbol)
                return true;
            ulong raw = 0;
            for (int i = 0; i < symbol.Length; i++)
                raw |= (ulong)symbol[i] << (8 * i);
            try
            {
                return AbiSerializer.NameToUInt64(scope) == raw;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private static JObject GetAbi(AbiStore abis, string account)
        {
            var json = new JObject { ["account_name"] = account };
            if (abis.Json.TryGetValue(account, out var abi))
                json["abi"] = abi;
            return json;
        }

        private static JObject PushTransaction(ChainState state, AbiStore abis, JObject body)
        {
            var compression = (string)body["compression"];
            if (compression != null && compression != "0" && compression != "none")
                throw new ChainException(3010010, "packed_transaction_type_exception", "Invalid packed transaction", "Unsupported compression " + compression);
            var packedTrx = Convert.FromHexString((string)body["packed_trx"]);
            var trx = AbiSerializer.UnpackTransaction(packedTrx, abis.Abis);
            var trxId = Convert.ToHexString(SHA256.HashData(packedTrx)).ToLowerInvariant();
            var now = DateTime.UtcNow;

            if (trx.expiration <= now)
                throw new ChainException(3040005, "expired_tx_exception", "Expired Transaction",
                    "expired transaction " + trxId + ", expiration " + Reply.Time(trx.expiration) + ", block time " + Reply.Time(now));
            if (state.history.Any(h => h.trx_id == trxId))
                throw new ChainException(3040008, "tx_duplicate", "Duplicate transaction", "duplicate transaction " + trxId);

            var digest = CryptoHelper.GetSigningDigest(state.chain_id, packedTrx);
            var keys = (body["signatures"] ?? new JArray()).Select(s => CryptoHelper.RecoverPublicKey((string)s, digest)).ToList();
            foreach (var authority in trx.actions.SelectMany(a => a.authorization))
            {
                var account = state.FindAccount(authority.actor);
                // The owner key also signs for active, its child permission.
                var allowed = account == null ? new string[0]
                    : authority.permission == "owner" ? new[] { account.owner_key }
                    : authority.permission == "active" ? new[] { account.active_key, account.owner_key }
                    : new string[0];
                // Only owner and active can be satisfied, each by its one stored key; a node also
                // resolves custom permissions, account entries, weights and thresholds, and
                // rejects signatures that no authority needs, which pass here.
                if (!allowed.Any(k => keys.Contains(ChainState.NormalizeKey(k))))
                    throw new ChainException(3090003, "unsatisfied_authorization", "Provided keys, permissions, and delays do not satisfy declared authorizations",
                        "transaction declares authority '{\"actor\":\"" + authority.actor + "\",\"permission\":\"" + authority.permission
                        + "\"}', but does not have signatures for it under a provided delay of 0 ms, provided permissions [], provided keys "
                        + JsonConvert.SerializeObject(keys) + ", and a delay max limit of 3888000000 ms");
            }

            state.ApplyTransaction(trxId, trx.actions.Select(a => new JObject
            {
                ["account"] = a.account,
                ["name"] = a.name,
                ["authorization"] = JArray.FromObject(a.authorization),
                ["data"] = a.data as JToken ?? new JValue(a.data)
            }));

            var rows = state.history.Where(h => h.trx_id == trxId).ToList();
            // The processed trace holds only the id, block, receipt status and the recorded
            // actions; a node also reports CPU and NET usage, elapsed time and a receipt for each
            // action.
            return new JObject
            {
                ["transaction_id"] = trxId,
                ["processed"] = new JObject
                {
                    ["id"] = trxId,
                    ["block_num"] = rows[0].block_num,
                    ["block_time"] = Reply.Time(rows[0].block_time),
                    ["receipt"] = new JObject { ["status"] = "executed" },
                    ["scheduled"] = false,
                    ["action_traces"] = new JArray(rows.Select(h => new JObject
                    {
                        ["receiver"] = h.act["account"],
                        ["act"] = h.act.DeepClone(),
                        ["trx_id"] = trxId,
                        ["block_num"] = h.block_num,
                        ["block_time"] = Reply.Time(h.block_time)
                    })),
                    ["except"] = null
                }
            };
        }

        /// <summary>
        /// The history plugin's paging: an account's actions are numbered from 0; pos -1 means after the last one;
        /// a negative offset reads [pos + offset, pos], a positive one [pos, pos + offset], oldest first.
        /// </summary>
        private static JObject GetActions(ChainState state, JObject body)
        {
            var account = (string)body["account_name"];
            var pos = (int?)body["pos"] ?? -1;
            var offset = (int?)body["offset"] ?? -20;
            var rows = state.AccountHistory(account);
            if (pos == -1)
                pos = rows.Count;
            int start, end;
            if (offset > 0)
            {
                start = pos;
                end = pos + offset;
            }
            else
            {
                start = Math.Max(0, pos + offset);
                end = pos;
            }

            var actions = new JArray();
            for (int seq = start; seq <= end && seq < rows.Count; seq++)
            {
                var row = rows[seq];
                actions.Add(new JObject
                {
                    ["global_action_seq"] = row.global_sequence,
                    ["account_action_seq"] = seq,
                    ["block_num"] = row.block_num,
                    ["block_time"] = Reply.Time(row.block_time),
                    ["action_trace"] = new JObject
                    {
                        ["receipt"] = new JObject { ["receiver"] = account, ["global_sequence"] = row.global_sequence, ["recv_sequence"] = seq },
                        ["receiver"] = account,
                        ["act"] = row.act.DeepClone(),
                        ["trx_id"] = row.trx_id,
                        ["block_num"] = row.block_num,
                        ["block_time"] = Reply.Time(row.block_time)
                    }
                });
            }
            return new JObject { ["actions"] = actions, ["last_irreversible_block"] = state.HeadBlockNum };
        }
    }
}
