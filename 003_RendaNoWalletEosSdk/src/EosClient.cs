/*
 * Static wrapper around a shared EosEx client. It reads account, balance, history, RAM-market and
 * token-supply data from one node. It also builds transactions for token transfers, account
 * creation, RAM purchases, staking and atomicassets transfers. Init or InitAsync must run first:
 * they build the configurator holding the endpoint, chain id and signing key, create the EosEx
 * instance and check the node's chain id. After that, every call to the node goes through the Eos
 * property. Each action is authorized as the given account with its active permission, except in
 * CreateNewAccount, where the caller names the permission.
 */
using EosSharp.Core;
using EosSharp.Core.Api.v1;
using EosSharp.Core.Providers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using RendaNo.Wallet.EosSdk.EosSharpEx;
using RendaNo.Wallet.EosSdk.Helpers;
using Action = EosSharp.Core.Api.v1.Action;

namespace RendaNo.Wallet.EosSdk
{
    public class EosClient
    {
        /// <summary>
        /// _privateKey, _api and _chainId are only the defaults that LoadDefaultParams stores for
        /// the parameterless Init; calling Init with explicit arguments leaves them unchanged.
        /// </summary>
        private static string _privateKey;
        private static string _api;
        private static string _chainId;
        /// <summary>
        /// _eos and _config are replaced on every Init or InitAsync call. _eos is assigned before
        /// the chain-id check, so it stays set even when that check makes Init return false.
        /// </summary>
        private static EosEx _eos;
        private static EosConfigurator _config;

        /// <summary>
        /// Runs once, before the class is first used, and sets the process-wide ServicePointManager
        /// protocol list to TLS 1.0, 1.1 and 1.2, not only for this client.
        /// </summary>
        static EosClient()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Throws until Init or InitAsync has created the EosEx instance; after that it returns the
        /// instance from the latest call.
        /// </summary>
        public static EosEx Eos
        {
            get
            {
                if (_eos != null)
                    return _eos;
                else
                    throw new InvalidOperationException("EOS Client must be Initialized first!");
            }
        }

        /// <summary>
        /// Only stores the three values for the parameterless Init; it contacts nothing and, having
        /// no await, completes synchronously.
        /// </summary>
        public static async Task LoadDefaultParams(string privateKey, string api, string chainId)
        {
            _privateKey = privateKey;
            _api = api;
            _chainId = chainId;
        }

        public static bool Init()
        {
            // Uses whatever LoadDefaultParams stored; unless that ran, all three arguments are
            // null.
            return Init(_privateKey, _api, _chainId);
        }

        public static bool Init(string privateKey, string api, string chainId)
        {
            // The sign provider keeps the private key, so transactions built later through Eos are
            // signed with it; ExpireSeconds gives those transactions a 30-second lifetime.
            _config = new EosConfigurator()
            {
                HttpEndpoint = api,
                ChainId = chainId,
                ExpireSeconds = 30,
                SignProvider = new DefaultSignProvider(privateKey)
            };
            bool result = false;
            // The check runs on the thread pool and is waited on synchronously, so Init blocks its
            // caller until the node answers. The awaits inside do not resume on the caller's
            // synchronization context, and every exception is caught inside, so Wait does not
            // rethrow it.
            Task.Run(async () =>
            {                
                try
                {
                    _eos = new EosEx(_config);
                    var info = await _eos.GetInfo();
                    // Success means the node reports exactly the configured chain id; a reachable
                    // node on another chain gives false, and so does any failed request.
                    if (info.chain_id == _config.ChainId)
                        result = true;
                    else
                        result = false;

                }
                catch (Exception)
                {
                    result = false;
                }
            }).Wait();

            return result;
        }

        /// <summary>
        /// Same configuration and chain-id check as Init, but awaited instead of blocking; a
        /// mismatch or any exception yields false.
        /// </summary>
        public static async Task<bool> InitAsync(string privateKey, string api, string chainId)
        {
            _config = new EosConfigurator()
            {
                HttpEndpoint = api,
                ChainId = chainId,
                ExpireSeconds = 30,
                SignProvider = new DefaultSignProvider(privateKey)
            };
            try
            {
                _eos = new EosEx(_config);
                var info = await _eos.GetInfo();
                if (info.chain_id == _config.ChainId)
                    return true;
                else
                    return false;

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Waits synchronously on the lookup, so the returned task is already finished. Any
        /// failure, including the Eos property throwing because the client was never initialized,
        /// faults the task as 'Account does not exists!', with the original exception kept as inner
        /// exception.
        /// </summary>
        public static async Task<List<string>> GetKeyAccounts(string pubKey)
        {
            try
            {
                var result = Eos.GetKeyAccounts(pubKey).GetAwaiter().GetResult();
                return result;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Account does not exists!", ex);
            }
        }

        /// <summary>
        /// Same handling as GetKeyAccounts, through EosEx.GetKeyAccountsV2.
        /// </summary>
        public static async Task<List<string>> GetKeyAccountsV2(string pubKey)
        {
            try
            {
                var result = Eos.GetKeyAccountsV2(pubKey).GetAwaiter().GetResult();
                return result;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Account does not exists!", ex);
            }
        }

        /// <summary>
        /// Flattens the chain account into EosAccount. PublicKey is the first key of the first
        /// permission; limits come from cpu_limit and net_limit, totals from total_resources. The
        /// self-staked weights are null when self_delegated_bandwidth is absent.
        /// </summary>
        public static async Task<EosAccount> GetAccount(string accountName)
        {
            try
            {
                var result = await Eos.GetAccount(accountName);

                EosAccount acc = new EosAccount()
                {
                    AccountName = result.account_name,
                    PublicKey = result.permissions[0]?.required_auth.keys[0]?.key,
                    RamQuota = result.ram_quota,
                    RamUsage = result.ram_usage,
                    RamBytes = result.total_resources?.ram_bytes,
                    CpuMax = result.cpu_limit.max,
                    CpuUsed = result.cpu_limit.used,
                    CpuTotalStaked = result.total_resources.cpu_weight,
                    CpuSelfStaked = result.self_delegated_bandwidth?.cpu_weight,
                    NetMax = result.net_limit.max,
                    NetUsed = result.net_limit.used,
                    NetTotalStaked = result.total_resources.net_weight,
                    NetSelfStaked = result.self_delegated_bandwidth?.net_weight
                };
                return acc;
            }
            catch (Exception)
            {
                // Any failure ends here without the inner exception: an empty permission or key
                // list (the [0] index throws), a null total_resources, an uninitialized client, or
                // a failed request.
                throw new InvalidOperationException("Account does not exists!");
            }

        }

        /// <summary>
        /// Same mapping and error handling as GetAccount, read from the account object nested in
        /// the GetAccountV2 response.
        /// </summary>
        public static async Task<EosAccount> GetAccountV2(string accountName)
        {
            try
            {
                var result = await Eos.GetAccountV2(accountName);

                EosAccount acc = new EosAccount()
                {
                    AccountName = result.account.account_name,
                    PublicKey = result.account.permissions[0]?.required_auth.keys[0]?.key,
                    RamQuota = result.account.ram_quota,
                    RamUsage = result.account.ram_usage,
                    RamBytes = result.account.total_resources?.ram_bytes,
                    CpuMax = result.account.cpu_limit.max,
                    CpuUsed = result.account.cpu_limit.used,
                    CpuTotalStaked = result.account.total_resources.cpu_weight,
                    CpuSelfStaked = result.account.self_delegated_bandwidth?.cpu_weight,
                    NetMax = result.account.net_limit.max,
                    NetUsed = result.account.net_limit.used,
                    NetTotalStaked = result.account.total_resources.net_weight,
                    NetSelfStaked = result.account.self_delegated_bandwidth?.net_weight
                };
                return acc;
            }
            catch (Exception)
            {
                throw new InvalidOperationException("Account does not exists!");
            }
        }

        /// <summary>
        /// Asks the token contract for the account's balance in one symbol and returns the first
        /// string the node sends back. With no entry it builds a zero with four decimals, e.g.
        /// 'TLOS' gives '0.0000 TLOS'. Errors here, including an uninitialized client, propagate
        /// unchanged.
        /// </summary>
        public static async Task<string> GetBalance(string accountName, string code = "eosio.token", string symbol = "TLOS")
        {
            var result = await Eos.GetCurrencyBalance(code, accountName, symbol);
            if (result.Count > 0)
                return result[0];
            return ("0.0000 " + symbol);
        }


        /// <summary>
        /// Fetches all token balances of the account and picks the one whose contract and symbol
        /// both match exactly, case-sensitively. The amount is printed with eight decimals in
        /// invariant culture, so 1.5 becomes '1.50000000 WAX'. A missing token gives '0.00000000 '
        /// followed by the symbol.
        /// </summary>
        public static async Task<string> GetBalanceV2(string accountName, string code = "eosio.token", string symbol = "WAX")
        {
            var result = await Eos.GetBalanceV2(accountName);
            var balance = result.tokens.FirstOrDefault<Token>(t => t.contract == code && t.symbol == symbol);
            string response = String.Empty;
            if (balance != null)
                response = balance.amount.ToString("0.00000000", System.Globalization.CultureInfo.InvariantCulture) + " " + balance.symbol;
            else
            {
                response = "0.00000000 " + symbol;
            }
            return response;
        }

        /// <summary>
        /// Sends one eosio.token transfer authorized as accountName@active. amount goes unchanged
        /// into quantity, so it must already be an asset string such as '1.0000 TLOS'. The returned
        /// string is whatever EosEx.CreateTransaction yields.
        /// </summary>
        public static async Task<string> CreateTransaction(string accountName, string recipientAccount, string amount, string memo = "")
        {
            var result = await Eos.CreateTransaction(new Transaction()
            {
                actions = new List<Action>
                {
                    new Action()
                    {
                        account = "eosio.token",
                        authorization = new List<PermissionLevel>
                        {
                            new PermissionLevel{actor= accountName, permission= "active"}
                        },
                        name = "transfer",
                        data = new Dictionary<string,string>()
                        {
                            {"from",accountName },
                            {"to",recipientAccount },
                            {"quantity",amount},
                            {"memo",memo}
                        }
                    }
                }
            });

            return result;
        }

        /// <summary>
        /// Creates an account, buys its RAM and stakes its bandwidth in one transaction, so the
        /// three actions apply together or not at all. All three are authorized by owner with the
        /// given permission and paid from owner.
        /// </summary>
        public static async Task<string> CreateNewAccount(string owner, string permission, string newAcc, string newAccActivePk, string newAccOwnerPk, int newAccRam = 2996, string newAccNet = "0.5000 TLOS", string newAccCpu = "0.5000 TLOS")
        {
            // newAccRam is a byte count, while the NET and CPU stakes are asset strings defaulting
            // to 0.5000 TLOS each. Because delegatebw is sent with transfer false, the staked
            // tokens stay owned by owner.
            var res = await Eos.CreateTransaction(new Transaction()
            {
                actions = new List<Action>() {
                    new Action{
                        // newaccount must come first: the next two actions name newAcc as
                        // receiver, and it exists only after this action runs. The owner and
                        // active authorities each hold one key of weight 1 with threshold 1, so
                        // that single key alone satisfies each permission.
                        account="eosio",
                        authorization=new List<PermissionLevel>()
                            { new PermissionLevel() { actor=owner, permission=permission } },
                        name="newaccount",
                        data=new Dictionary<string, object>
                        {
                            { "creator", owner },
                            { "name", newAcc },
                            { "owner", new Dictionary<string, object>(){
                                    { "threshold", 1 },
                                    { "keys", new List<object>(){ new Dictionary<string, object>(){ { "key", newAccOwnerPk }, { "weight", 1 } } } },
                                    { "accounts", new List<object>() },
                                    { "waits", new List<object>() }
                                }
                            },
                            { "active", new Dictionary<string, object>(){
                                    { "threshold", 1 },
                                    { "keys", new List<object>(){ new Dictionary<string, object>(){ { "key", newAccActivePk }, { "weight", 1 } } } },
                                    { "accounts", new List<object>() },
                                    { "waits", new List<object>() }
                                }
                            }
                        }
                    },
                    new Action{
                        account="eosio",
                        authorization=new List<PermissionLevel>()
                            { new PermissionLevel() { actor=owner, permission=permission } },
                        name="buyrambytes",
                        data=new Dictionary<string, object>
                        {
                            { "payer", owner },
                            { "receiver", newAcc},
                            { "bytes", newAccRam }
                        }
                    },
                    new Action{
                        account="eosio",
                        authorization=new List<PermissionLevel>()
                            { new PermissionLevel() { actor=owner, permission=permission } },
                        name="delegatebw",
                        data=new Dictionary<string, object>
                        {
                            { "from", owner },
                            { "receiver", newAcc},
                            { "stake_net_quantity", newAccNet },
                            { "stake_cpu_quantity", newAccCpu },
                            { "transfer", false }
                        }
                    }
                }
            });

            return res;
        }

        /// <summary>
        /// Reads a fixed window of the account's action history (arguments -1 and -500) and keeps
        /// only actions named transfer, from any contract, turning each into one EosTransaction.
        /// </summary>
        public static async Task<List<EosTransaction>> GetTransactions(string accountName)
        {
            var res = new List<EosTransaction>();
            var result = await Eos.GetActions(accountName, -1, -500);

            foreach (var tr in result.actions)
            {
                if (tr.action_trace.act.name != "transfer")
                    continue;
                // The trace and its data are turned into JObjects so fields are read by name,
                // whatever their runtime types; a missing field gives null instead of throwing.
                var parentObj = JObject.FromObject(tr.action_trace);
                var obj = JObject.FromObject(tr.action_trace.act.data);
                var t = new EosTransaction();
                t.Time = tr.block_time;
                t.From = obj.Value<string>("from");
                t.To = obj.Value<string>("to");
                t.Quantity = obj.Value<string>("quantity");
                t.Memo = obj.Value<string>("memo");
                t.Hash = parentObj.Value<string>("trx_id");
                res.Add(t);
            }
            // EosTransactionComparer ignores Hash, so transfers with equal sender, recipient,
            // quantity, memo and time collapse into the first one seen. Sorting then puts the
            // newest block time first and rows with a null Time last.
            return res
                    .Distinct(new EosTransactionComparer())
                    .OrderByDescending(t => t.Time)
                    .ToList();
        }

        /// <summary>
        /// Same filtering, mapping, deduplication and ordering as GetTransactions, but the caller
        /// chooses the pos and offset window, read through GetActionsHybirion.
        /// </summary>
        public static async Task<List<EosTransaction>> GetTransactionsHybirion(string accountName, int pos, int offset)
        {
            var res = new List<EosTransaction>();
            var result = await Eos.GetActionsHybirion(accountName, pos, offset);

            foreach (var tr in result.actions)
            {
                if (tr.action_trace.act.name != "transfer")
                    continue;
                var parentObj = JObject.FromObject(tr.action_trace);
                var obj = JObject.FromObject(tr.action_trace.act.data);
                var t = new EosTransaction();
                t.Time = tr.block_time;
                t.From = obj.Value<string>("from");
                t.To = obj.Value<string>("to");
                t.Quantity = obj.Value<string>("quantity");
                t.Memo = obj.Value<string>("memo");
                t.Hash = parentObj.Value<string>("trx_id");
                res.Add(t);
            }
            return res
                    .Distinct(new EosTransactionComparer())
                    .OrderByDescending(t => t.Time)
                    .ToList();
        }

        /// <summary>
        /// Variant for a response whose actions carry act and timestamp directly; limit and skip
        /// pass straight through. It also stores the contract that handled each transfer in
        /// Account, which the comparer does not look at.
        /// </summary>
        public static async Task<List<EosTransaction>> GetTransactionsHybirionV2(string accountName, int limit, int skip)
        {
            var res = new List<EosTransaction>();
            var result = await Eos.GetActionsHybirionV2(accountName, limit, skip);

            foreach (var tr in result.actions)
            {
                if (tr.act.name != "transfer")
                    continue;
                var parentObj = JObject.FromObject(tr);
                var obj = JObject.FromObject(tr.act.data);
                var t = new EosTransaction() { Account = tr.act.account, Time = tr.timestamp, From = obj.Value<string>("from"), To = obj.Value<string>("to"), Quantity = obj.Value<string>("quantity"), Memo = obj.Value<string>("memo"), Hash = parentObj.Value<string>("trx_id") };
                // asset_ids appears in transfer data such as the atomicassets transfer that
                // TransferAsset sends. Its JSON text is parsed into a string array; transfers
                // without it leave Asset_Ids null.
                if (obj.GetValue("asset_ids") != null)
                {
                    t.Asset_Ids = JsonConvert.DeserializeObject<string[]>(obj.GetValue("asset_ids")?.ToString());
                }
                res.Add(t);
            }
            return res
                    .Distinct(new EosTransactionComparer())
                    .OrderByDescending(t => t.Time)
                    .ToList();
        }

        /// <summary>
        /// Reads the system rammarket table and returns quote balance divided by base balance, each
        /// first rounded to two decimals by BalanceHelper. For example, '1000.0000 TLOS' over
        /// '500000 RAM' gives 1000 / 500000 = 0.002.
        /// </summary>
        public static async Task<double> GetRAMPrice()
        {
            var result = await Eos.GetTableRows<RamMarketRow>(new GetTableRowsRequest()
            {
                json = true,
                scope = "eosio",
                code = "eosio",
                table = "rammarket"
            });
            // Only the first row is used, so an empty table throws. A base of 0 yields Infinity,
            // or NaN when quote is also 0, rather than an exception.
            var quoteBalance = BalanceHelper.FromString(result.rows[0].Quote.Balance);
            var baseBalance = BalanceHelper.FromString(result.rows[0].Base.Balance);
            var price = quoteBalance / baseBalance;
            return price;
        }

        /// <summary>
        /// Buys the given number of RAM bytes for accountName, which both pays and receives.
        /// </summary>
        public static async Task<string> BuyRAMBytes(string accountName, int bytes)
        {
            var res = await Eos.CreateTransaction(new Transaction()
            {
                actions = new List<Action>()
                {
                    new Action
                    {
                        account="eosio",
                        name="buyrambytes",
                        authorization=new List<PermissionLevel>()
                        {
                            new PermissionLevel(){ actor=accountName, permission="active" }
                        },
                        data=new Dictionary<string, object>
                        {
                           { "payer",accountName},
                            {"receiver", accountName},
                            {"bytes",bytes}
                        }
                    }
                }
            });

            return res;
        }

        /// <summary>
        /// Like BuyRAMBytes, but spends a token amount instead of naming bytes; amount is an asset
        /// string passed as quant.
        /// </summary>
        public static async Task<string> BuyRAM(string accountName, string amount)
        {
            var res = await Eos.CreateTransaction(new Transaction()
            {
                actions = new List<Action>()
                {
                    new Action
                    {
                        account="eosio",
                        name="buyram",
                        authorization=new List<PermissionLevel>()
                        {
                            new PermissionLevel(){ actor=accountName, permission="active" }
                        },
                        data=new Dictionary<string, object>
                        {
                          {"payer", accountName},
                            {"receiver", accountName},
                            {"quant", amount}
                        }
                     }
                }
            });

            return res;
        }

        /// <summary>
        /// Delegates CPU and NET stake from the account to itself; with transfer false the tokens
        /// stay owned by the account. Both quantities are asset strings such as '1.0000 TLOS'.
        /// </summary>
        public static async Task<string> Stake(string accountName, string cpuQuantity, string netQuantity)
        {
            var res = await Eos.CreateTransaction(new Transaction()
            {
                actions = new List<Action>()
                {
                    new Action
                    {
                        account="eosio",
                        name="delegatebw",
                        authorization=new List<PermissionLevel>()
                        {
                            new PermissionLevel(){ actor=accountName, permission="active" }
                        },
                        data=new Dictionary<string, object>
                        {
                           {"from",accountName},
                            {"receiver",accountName},
                            {"stake_cpu_quantity",cpuQuantity},
                            {"stake_net_quantity",netQuantity},
                            {"transfer",false}
                        }
                     }
                }
            });

            return res;
        }

        /// <summary>
        /// Reverses Stake by undelegating the given CPU and NET amounts from the account's stake on
        /// itself.
        /// </summary>
        public static async Task<string> Unstake(string accountName, string cpuQuantity, string netQuantity)
        {
            var res = await Eos.CreateTransaction(new Transaction()
            {
                actions = new List<Action>()
                {
                    new Action
                    {
                        account="eosio",
                        name="undelegatebw",
                        authorization=new List<PermissionLevel>()
                        {
                            new PermissionLevel(){ actor=accountName, permission="active" }
                        },
                        data=new Dictionary<string, object>
                        {
                           {"from",accountName},
                            {"receiver",accountName},
                            {"unstake_cpu_quantity",cpuQuantity},
                            {"unstake_net_quantity",netQuantity}
                        }
                     }
                }
            });

            return res;
        }

        /// <summary>
        /// Reads the eosio.token stat table under a fixed scope and returns its first row, mapped
        /// to the supply and max supply strings; an empty result throws.
        /// </summary>
        public static async Task<Stat> GetStat()
        {
            var result = await Eos.GetTableRows<Stat>(new GetTableRowsRequest()
            {
                json = true,
                scope = "........f1.pb",
                code = "eosio.token",
                table = "stat"
            });
            return result.rows[0];
        }

        /// <summary>
        /// Sends one atomicassets transfer moving a single asset id from accountName to
        /// recipientAccount. The data is a TransferAssetData object rather than a dictionary, with
        /// asset_ids as a one-item list.
        /// </summary>
        public static async Task<string> TransferAsset(string accountName, string recipientAccount, string assetId, string memo = "")
        {
            var result = await Eos.CreateTransaction(new Transaction()
            {
                actions = new List<Action>
                {
                    new Action()
                    {
                        account = "atomicassets",
                        authorization = new List<PermissionLevel>
                        {
                            new PermissionLevel{actor= accountName, permission= "active"}
                        },
                        name = "transfer",
                        data = new TransferAssetData()
                        {
                            from = accountName,
                            to = recipientAccount,
                            asset_ids = new List<string>{ assetId },
                            memo = memo
                        }
                    }
                }
            });

            return result;
        }
    }
}
