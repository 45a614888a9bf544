// Replacement for the Hyperion history API beside the WAX node (not reachable here): the /v2 calls that the app's
// EosClient makes directly (actions, tokens, account, key accounts), answered from the ChainState.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public static class HyperionApi
    {
        public static void Map(WebApplication app, ChainState state)
        {
            app.MapGet("/v2/history/get_actions", Reply.Node(state, (context, body) => GetActions(state, context.Request.Query)));
            app.MapGet("/v2/state/get_tokens", Reply.Node(state,
                (context, body) => new JObject { ["account"] = (string)context.Request.Query["account"], ["tokens"] = Tokens(state, context.Request.Query["account"]) }));
            app.MapGet("/v2/state/get_account", Reply.Node(state, (context, body) => GetAccount(state, context.Request.Query["account"])));
            app.MapPost("/v2/state/get_key_accounts", Reply.Node(state,
                (context, body) => new JObject { ["account_names"] = new JArray(state.KeyAccounts((string)body["public_key"])) }));
        }

        /// <summary>An account's actions, newest first: skip the newest `skip`, then at most `limit` (10 when not given).</summary>
        private static JObject GetActions(ChainState state, IQueryCollection query)
        {
            int limit = int.TryParse(query["limit"], out var givenLimit) && givenLimit > 0 ? givenLimit : 10;
            int skip = int.TryParse(query["skip"], out var givenSkip) ? givenSkip : 0;
            var rows = state.AccountHistory(query["account"]);
            rows.Reverse();
            // In this stub "lib" is the moving head block, the producer is always eosio and the
            // action ordinals are always 1 and 0, while Hyperion reports the last irreversible
            // block, which trails the head, and each action's own producer and ordinals.
            return new JObject
            {
                ["query_time_ms"] = 0,
                ["cached"] = false,
                ["lib"] = state.HeadBlockNum,
                ["total"] = new JObject { ["value"] = rows.Count, ["relation"] = "eq" },
                ["actions"] = new JArray(rows.Skip(skip).Take(limit).Select(row => new JObject
                {
                    ["@timestamp"] = Reply.Time(row.block_time),
                    ["timestamp"] = Reply.Time(row.block_time),
                    ["block_num"] = row.block_num,
                    ["trx_id"] = row.trx_id,
                    ["act"] = row.act.DeepClone(),
                    ["notified"] = new JArray(row.notified),
                    ["global_sequence"] = row.global_sequence,
                    ["producer"] = "eosio",
                    ["action_ordinal"] = 1,
                    ["creator_action_ordinal"] = 0
                }))
            };
        }

        private static JArray Tokens(ChainState state, string account)
        {
            return new JArray(state.balances.Where(b => b.account == account).Select(b =>
            {
                var quantity = Asset.Parse(b.quantity);
                return new JObject
                {
                    ["symbol"] = quantity.symbol,
                    ["precision"] = quantity.precision,
                    ["amount"] = quantity.amount / (decimal)Math.Pow(10, quantity.precision),
                    ["contract"] = b.contract
                };
            }));
        }

        private static JObject GetAccount(ChainState state, string name)
        {
            var account = state.FindAccount(name);
            if (account == null)
                throw new ChainException(3060001, "account_query_exception", "Account Query Exception", "Account not found!");
            // The links list is always empty in this stub, while Hyperion lists the account's
            // permission links.
            return new JObject
            {
                ["query_time_ms"] = 0,
                ["account"] = ChainApi.AccountJson(state, account),
                ["links"] = new JArray(),
                ["tokens"] = Tokens(state, name)
            };
        }
    }
}
