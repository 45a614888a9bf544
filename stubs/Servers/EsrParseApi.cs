// Replacement for the signing request parse service that the app's EsrParser posts to (not reachable here):
// POST /api/v1/graphene/parse {url, account, permission} decodes the "esr:" EOSIO signing request (base64url, raw
// deflate when the header says so, the signing_request fields by their ABI, each action's data by its contract's
// ABI), fills the signer placeholders with the account and permission given, and answers
// {"data": "txid", "request": transaction}.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using EosSharp.Core.Contracts;
using EosSharp.Core.Providers;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public static class EsrParseApi
    {
        /// <summary>The request's own structs, after the two variant indexes (the chain id's and the request's).</summary>
        private const string RequestStructs = @"[
            { ""name"": ""info_pair"", ""base"": """", ""fields"": [ { ""name"": ""key"", ""type"": ""string"" }, { ""name"": ""value"", ""type"": ""bytes"" } ] },
            { ""name"": ""request_action"", ""base"": """", ""fields"": [ { ""name"": ""req"", ""type"": ""action"" }, { ""name"": ""flags"", ""type"": ""uint8"" },
                { ""name"": ""callback"", ""type"": ""string"" }, { ""name"": ""info"", ""type"": ""info_pair[]"" } ] },
            { ""name"": ""request_actions"", ""base"": """", ""fields"": [ { ""name"": ""req"", ""type"": ""action[]"" }, { ""name"": ""flags"", ""type"": ""uint8"" },
                { ""name"": ""callback"", ""type"": ""string"" }, { ""name"": ""info"", ""type"": ""info_pair[]"" } ] },
            { ""name"": ""request_transaction"", ""base"": """", ""fields"": [ { ""name"": ""req"", ""type"": ""transaction"" }, { ""name"": ""flags"", ""type"": ""uint8"" },
                { ""name"": ""callback"", ""type"": ""string"" }, { ""name"": ""info"", ""type"": ""info_pair[]"" } ] }
        ]";

        /// <summary>Chain alias 10 of the signing request's alias list is WAX; 0 lets the request run on any chain.</summary>
        private const byte WaxChainAlias = 10;

        public static void Map(WebApplication app, ChainState state, AbiStore abis)
        {
            var requestAbi = new Abi { structs = AbiSerializer.TransactionAbi.structs.Concat(JsonConvert.DeserializeObject<AbiStruct[]>(RequestStructs)).ToList() };

            app.MapPost("/api/v1/graphene/parse", async (HttpContext context) =>
            {
                var body = await Reply.ReadBody(context.Request);
                try
                {
                    return Reply.Json(new JObject
                    {
                        ["data"] = "txid",
                        ["request"] = Parse(state, abis, requestAbi, (string)body["url"], (string)body["account"], (string)body["permission"])
                    });
                }
                catch (Exception ex)
                {
                    return Reply.Json(new JObject { ["data"] = "error", ["message"] = ex.Message }, 400);
                }
            });
        }

        private static JObject Parse(ChainState state, AbiStore abis, Abi requestAbi, string url, string account, string permission)
        {
            var payload = url.StartsWith("esr://") ? url.Substring(6) : url.StartsWith("esr:") ? url.Substring(4) : url;
            var bytes = Convert.FromBase64String(payload.Replace('-', '+').Replace('_', '/').PadRight(payload.Length + (4 - payload.Length % 4) % 4, '='));
            var version = bytes[0] & 0x7f;
            if (version != 2 && version != 3)
                throw new FormatException("Unsupported signing request version " + version);
            var data = bytes.Skip(1).ToArray();
            if ((bytes[0] & 0x80) != 0)
            {
                using (var inflated = new MemoryStream())
                {
                    using (var deflate = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
                        deflate.CopyTo(inflated);
                    data = inflated.ToArray();
                }
            }

            // chain_id: variant<chain_alias uint8, checksum256>
            int position;
            if (data[0] == 0)
            {
                if (data[1] != WaxChainAlias && data[1] != 0)
                    throw new InvalidOperationException("The request is for another chain (alias " + data[1] + ")");
                position = 2;
            }
            else
            {
                var chainId = Convert.ToHexString(data, 1, 32).ToLowerInvariant();
                if (chainId != state.chain_id)
                    throw new InvalidOperationException("The request is for another chain (" + chainId + ")");
                position = 33;
            }

            // req: variant<action, action[], transaction, identity>
            var requestType = data[position] == 0 ? "request_action" : data[position] == 1 ? "request_actions" : data[position] == 2 ? "request_transaction" : null;
            if (requestType == null)
                throw new InvalidOperationException("An identity request carries no transaction to sign");
            var request = new AbiSerializer(requestAbi).Deserialize(requestType, data.Skip(position + 1).ToArray())["req"];

            // For action and actions requests the expiration and reference block stay zero in this
            // stub, while resolving a signing request normally fills them from a recent block of
            // the chain.
            var transaction = requestType == "request_transaction" ? (JObject)request : new JObject
            {
                ["expiration"] = "1970-01-01T00:00:00",
                ["ref_block_num"] = 0,
                ["ref_block_prefix"] = 0,
                ["max_net_usage_words"] = 0,
                ["max_cpu_usage_ms"] = 0,
                ["delay_sec"] = 0,
                ["context_free_actions"] = new JArray(),
                ["actions"] = requestType == "request_action" ? new JArray(request) : request,
                ["transaction_extensions"] = new JArray()
            };

            // The signer placeholders: name 1 is the signer's account, name 2 its permission ("active" when none is given).
            var signer = new JObject
            {
                [AbiSerializer.UInt64ToName(1)] = account,
                [AbiSerializer.UInt64ToName(2)] = string.IsNullOrEmpty(permission) ? "active" : permission
            };
            foreach (JObject action in transaction["actions"])
            {
                var contract = (string)action["account"];
                if (!abis.Abis.TryGetValue(contract, out var abi))
                    throw new InvalidOperationException("No ABI for contract " + contract);
                action["data"] = new AbiSerializer(abi).DeserializeActionData((string)action["name"], Convert.FromHexString((string)action["data"]));
                FillPlaceholders((JContainer)action["authorization"], signer);
                FillPlaceholders((JContainer)action["data"], signer);
            }
            return transaction;
        }

        private static void FillPlaceholders(JContainer token, JObject signer)
        {
            foreach (var value in token.DescendantsAndSelf().OfType<JValue>().Where(v => v.Type == JTokenType.String).ToList())
                if (signer.TryGetValue((string)value.Value, out var replacement))
                    value.Value = (string)replacement;
        }
    }
}
