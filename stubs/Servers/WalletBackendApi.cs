// Replacement for the wallet's own backend (not reachable here): authenticate (user name and password from this
// program's configuration, answering a token), the account creator and the social account creator (they create the
// account on the chain state as the creator account's newaccount, buyrambytes and delegatebw), the account by
// device id, the active endpoint (this program's own node) and the version check, in the ApiResult form the app reads.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;

namespace Servers
{
    /// <summary>
    /// Serves login, account creation, device lookup, endpoint and version checks for the app, each
    /// answer wrapped as ResultCode, ResultMessage and Data. /auth compares the posted name and
    /// password with configuration and hands out a random hex token kept only in memory for the
    /// life of the process; every other route answers 401 unless its "Bearer " header carries one
    /// of those tokens. Both creator routes apply one transaction of newaccount, buyrambytes and
    /// delegatebw, authorized as the configured creator, to ChainState under its lock. The social
    /// route first refuses a key that already controls an account and derives the new name from
    /// that key's hash.
    /// </summary>
    public static class WalletBackendApi
    {
        private const int Success = 1;
        private const int Failure = 0;

        public static void Map(WebApplication app, ChainState state, IConfiguration configuration)
        {
            var tokens = new ConcurrentDictionary<string, string>();

            app.MapPost("/auth", async (HttpContext context) =>
            {
                var body = await Reply.ReadBody(context.Request);
                if ((string)body.GetValue("UserName", StringComparison.OrdinalIgnoreCase) != configuration["UserName"]
                    || (string)body.GetValue("Password", StringComparison.OrdinalIgnoreCase) != configuration["Password"])
                    return Result(Failure, "Invalid user name or password", null);
                var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
                tokens[token] = configuration["UserName"];
                return Result(Success, "Success", new JObject { ["Token"] = token });
            });

            app.MapPost("/creator", async (HttpContext context) =>
            {
                if (!Authorized(context, tokens))
                    return Results.StatusCode(401);
                var body = await Reply.ReadBody(context.Request);
                var name = (string)body.GetValue("Account_Name", StringComparison.OrdinalIgnoreCase);
                lock (state.Lock)
                    return CreateAccount(state, configuration, name, body);
            });

            app.MapPost("/creator/social", async (HttpContext context) =>
            {
                if (!Authorized(context, tokens))
                    return Results.StatusCode(401);
                var body = await Reply.ReadBody(context.Request);
                var key = ChainState.NormalizeKey((string)body.GetValue("Active_Public_Key", StringComparison.OrdinalIgnoreCase));
                lock (state.Lock)
                {
                    if (key != null && state.KeyAccounts(key).Count > 0)
                        return Result(3050003, "public key exists", null);
                    return CreateAccount(state, configuration, SocialAccountName(state, key ?? ""), body);
                }
            });

            app.MapGet("/api/Account/GetAccountByImei", (HttpContext context) =>
            {
                if (!Authorized(context, tokens))
                    return Results.StatusCode(401);
                lock (state.Lock)
                {
                    if (!state.device_accounts.TryGetValue(context.Request.Query["imei"].ToString(), out var name))
                        return Result(Failure, "No account was created for this device", null);
                    return Result(Success, "Success", name);
                }
            });

            app.MapGet("/api/AppSettings/GetActiveEndpoint", (HttpContext context) =>
            {
                if (!Authorized(context, tokens))
                    return Results.StatusCode(401);
                return Result(Success, "Success", new JObject
                {
                    ["Id"] = 1,
                    ["Url"] = context.Request.Scheme + "://" + context.Request.Host,
                    ["IsFullHistoryNode"] = configuration.GetValue<bool>("EndpointIsFullHistoryNode"),
                    ["IsActive"] = true,
                    ["IsV2"] = configuration.GetValue<bool>("EndpointIsV2")
                });
            });

            // Data is true when the given version is older than the oldest one the backend still serves.
            app.MapGet("/api/AppSettings/CheckVersionUpdate", (HttpContext context) =>
            {
                if (!Authorized(context, tokens))
                    return Results.StatusCode(401);
                if (!Version.TryParse(context.Request.Query["version"], out var version))
                    return Result(Failure, "Invalid version", null);
                return Result(Success, "Success", version < Version.Parse(configuration["MinimumAppVersion"]));
            });
        }

        /// <summary>
        /// The creator account makes the account with the given owner and active keys, buys its RAM and stakes its
        /// CPU and NET, in one transaction on the chain state; a failed rule answers the node's code and message.
        /// </summary>
        private static IResult CreateAccount(ChainState state, IConfiguration configuration, string name, JObject body)
        {
            var ownerKey = ChainState.NormalizeKey((string)body.GetValue("Owner_Public_Key", StringComparison.OrdinalIgnoreCase));
            var activeKey = ChainState.NormalizeKey((string)body.GetValue("Active_Public_Key", StringComparison.OrdinalIgnoreCase));
            if (ownerKey == null || activeKey == null)
                return Result(3010002, "Invalid setting. Private key is not valid. The public key cannot be read.", null);
            if (string.IsNullOrEmpty(name) || name.Length > 12 || name.Any(c => ".12345abcdefghijklmnopqrstuvwxyz".IndexOf(c) < 0) || name.EndsWith("."))
                return Result(3010001, "Invalid name: Name should be less than 13 characters and only contains the following symbol .12345abcdefghijklmnopqrstuvwxyz", null);

            var creator = configuration["CreatorAccount"];
            var authorization = new JArray { new JObject { ["actor"] = creator, ["permission"] = "active" } };
            var actions = new[]
            {
                new JObject
                {
                    ["account"] = "eosio", ["name"] = "newaccount", ["authorization"] = authorization,
                    ["data"] = new JObject { ["creator"] = creator, ["name"] = name, ["owner"] = Authority(ownerKey), ["active"] = Authority(activeKey) }
                },
                new JObject
                {
                    ["account"] = "eosio", ["name"] = "buyrambytes", ["authorization"] = authorization,
                    ["data"] = new JObject { ["payer"] = creator, ["receiver"] = name, ["bytes"] = configuration.GetValue<long>("NewAccountRamBytes") }
                },
                new JObject
                {
                    ["account"] = "eosio", ["name"] = "delegatebw", ["authorization"] = authorization,
                    ["data"] = new JObject
                    {
                        ["from"] = creator, ["receiver"] = name,
                        ["stake_net_quantity"] = configuration["NewAccountStakeNet"], ["stake_cpu_quantity"] = configuration["NewAccountStakeCpu"],
                        ["transfer"] = false
                    }
                }
            };
            var trxId = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(new JArray(actions).ToString() + DateTime.UtcNow.Ticks))).ToLowerInvariant();
            try
            {
                state.ApplyTransaction(trxId, actions);
            }
            catch (ChainException ex)
            {
                return Result(ex.Code, ex.Message, null);
            }
            var uniqueId = (string)body.GetValue("Unique_Id", StringComparison.OrdinalIgnoreCase);
            if (!string.IsNullOrEmpty(uniqueId))
                state.device_accounts[uniqueId] = name;
            return Result(Success, "Account " + name + " created", name);
        }

        private static JObject Authority(string key)
        {
            return new JObject
            {
                ["threshold"] = 1,
                ["keys"] = new JArray { new JObject { ["key"] = key, ["weight"] = 1 } },
                ["accounts"] = new JArray(),
                ["waits"] = new JArray()
            };
        }

        /// <summary>A free 12-letter name drawn from the key's hash (the social creator picks the name itself).</summary>
        private static string SocialAccountName(ChainState state, string key)
        {
            const string letters = "abcdefghijklmnopqrstuvwxyz12345";
            for (int attempt = 0; ; attempt++)
            {
                var hash = SHA256.HashData(Encoding.UTF8.GetBytes(key + ":" + attempt));
                var name = new string(hash.Take(12).Select(b => letters[b % letters.Length]).ToArray());
                if (state.FindAccount(name) == null)
                    return name;
            }
        }

        private static bool Authorized(HttpContext context, ConcurrentDictionary<string, string> tokens)
        {
            var header = context.Request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ") && tokens.ContainsKey(header.Substring(7));
        }

        private static IResult Result(int code, string message, JToken data)
        {
            return Reply.Json(new JObject { ["ResultCode"] = code, ["ResultMessage"] = message, ["Data"] = data });
        }
    }
}
