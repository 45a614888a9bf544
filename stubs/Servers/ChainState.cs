// Replacement for the WAX chain's state behind the node, its history and the services around it (none of them is
// reachable here): accounts with the public halves of their keys, token balances, stake, refunds, RAM, the RAM
// market, token stats, NFTs, prices and IPFS images, loaded from seed.json, plus the applied actions as history.
// Every reader and writer holds Lock.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class AccountState
    {
        public string name;
        public DateTime created;
        public string owner_key;
        public string active_key;
        public long ram_bytes;
        public long ram_usage;
        public long cpu_used;
        public long net_used;
        public RefundState refund_request;
    }

    public class RefundState
    {
        public DateTime request_time;
        public string net_amount;
        public string cpu_amount;
    }

    public class BalanceState
    {
        public string contract;
        public string account;
        public string quantity;
    }

    /// <summary>Stake that from placed on to's CPU and NET (from == to is self-delegated).</summary>
    public class DelegationState
    {
        public string from;
        public string to;
        public string net_weight;
        public string cpu_weight;
    }

    public class TokenStatState
    {
        public string contract;
        public string supply;
        public string max_supply;
        public string issuer;
    }

    public class RamMarketSide
    {
        public string balance;
        public string weight;
    }

    public class RamMarketState
    {
        public string supply;
        public RamMarketSide @base;
        public RamMarketSide quote;
    }

    /// <summary>CPU microseconds and NET bytes that one staked core token gives.</summary>
    public class ResourceRates
    {
        public long cpu_us_per_token;
        public long net_bytes_per_token;
    }

    public class NftState
    {
        public string contract;
        public string asset_id;
        public string owner;
        public string collection;
        public string schema;
        public string name;
        public string img;
        public string video;
        public bool is_transferable;
        public bool is_burnable;
    }

    /// <summary>One applied action (top level or inline), in the history of every notified account.</summary>
    public class HistoryRow
    {
        public ulong global_sequence;
        public uint block_num;
        public DateTime block_time;
        public string trx_id;
        public JObject act;
        public List<string> notified;
    }

    /// <summary>"1.50000000 WAX": amount in the smallest unit, precision and symbol code.</summary>
    public struct Asset
    {
        public long amount;
        public int precision;
        public string symbol;

        public Asset(long amount, int precision, string symbol)
        {
            this.amount = amount;
            this.precision = precision;
            this.symbol = symbol;
        }

        public static Asset Parse(string text)
        {
            var parts = text.Trim().Split(' ');
            if (parts.Length != 2)
                throw new FormatException("Invalid asset " + text);
            var dot = parts[0].IndexOf('.');
            int precision = dot < 0 ? 0 : parts[0].Length - dot - 1;
            return new Asset(long.Parse(parts[0].Replace(".", ""), CultureInfo.InvariantCulture), precision, parts[1]);
        }

        public bool SameSymbol(Asset other)
        {
            return symbol == other.symbol && precision == other.precision;
        }

        public override string ToString()
        {
            var digits = Math.Abs(amount).ToString(CultureInfo.InvariantCulture).PadLeft(precision + 1, '0');
            var text = precision == 0 ? digits : digits.Substring(0, digits.Length - precision) + "." + digits.Substring(digits.Length - precision);
            return (amount < 0 ? "-" : "") + text + " " + symbol;
        }
    }

    public class ChainState
    {
        /// <summary>Blocks come every half second, as on the chain.</summary>
        public const int BlockMilliseconds = 500;

        [JsonIgnore]
        public readonly object Lock = new object();

        public string chain_id;
        /// <summary>The head block when the state was loaded; the head then moves on with the clock.</summary>
        public uint head_block_num;
        public string core_symbol;
        public List<AccountState> accounts = new List<AccountState>();
        public List<BalanceState> balances = new List<BalanceState>();
        public List<DelegationState> delegations = new List<DelegationState>();
        public List<TokenStatState> token_stats = new List<TokenStatState>();
        public RamMarketState ram_market;
        public ResourceRates resource_rates;
        public List<NftState> nfts = new List<NftState>();
        public Dictionary<string, Dictionary<string, double>> prices = new Dictionary<string, Dictionary<string, double>>();
        /// <summary>IPFS content id to the image's bytes in base64.</summary>
        public Dictionary<string, string> images = new Dictionary<string, string>();

        [JsonIgnore]
        public List<HistoryRow> history = new List<HistoryRow>();
        /// <summary>Device id (Unique_Id) to the account the wallet backend created for it.</summary>
        [JsonIgnore]
        public Dictionary<string, string> device_accounts = new Dictionary<string, string>();
        [JsonIgnore]
        public DateTime loaded_at;

        public static ChainState Load(string seedPath)
        {
            var state = JsonConvert.DeserializeObject<ChainState>(File.ReadAllText(seedPath));
            state.loaded_at = DateTime.UtcNow;
            return state;
        }

        public uint HeadBlockNum
        {
            get { return head_block_num + (uint)((DateTime.UtcNow - loaded_at).TotalMilliseconds / BlockMilliseconds); }
        }

        public DateTime BlockTime(uint blockNum)
        {
            var time = loaded_at.AddMilliseconds((blockNum - (double)head_block_num) * BlockMilliseconds);
            return new DateTime(time.Ticks - time.Ticks % (TimeSpan.TicksPerMillisecond * BlockMilliseconds), DateTimeKind.Utc);
        }

        /// <summary>32 bytes: the block number big-endian, then a hash of the chain id and the number.</summary>
        public string BlockId(uint blockNum)
        {
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(chain_id + ":" + blockNum));
            var number = BitConverter.GetBytes(blockNum);
            Array.Reverse(number);
            return Convert.ToHexString(number.Concat(hash.Skip(4)).ToArray()).ToLowerInvariant();
        }

        public AccountState FindAccount(string name)
        {
            return accounts.FirstOrDefault(a => a.name == name);
        }

        public TokenStatState FindStat(string contract, string symbol)
        {
            return token_stats.FirstOrDefault(s => s.contract == contract && Asset.Parse(s.supply).symbol == symbol);
        }

        public BalanceState FindBalance(string contract, string account, string symbol)
        {
            return balances.FirstOrDefault(b => b.contract == contract && b.account == account && Asset.Parse(b.quantity).symbol == symbol);
        }

        /// <summary>A zero amount of the core token (WAX), with its precision from the token stat.</summary>
        public Asset CoreZero()
        {
            var supply = Asset.Parse(FindStat("eosio.token", core_symbol).supply);
            return new Asset(0, supply.precision, supply.symbol);
        }

        /// <summary>Accounts whose owner or active key is the given key (EOS... or PUB_K1_... form).</summary>
        public List<string> KeyAccounts(string publicKey)
        {
            var key = NormalizeKey(publicKey);
            return accounts.Where(a => NormalizeKey(a.owner_key) == key || NormalizeKey(a.active_key) == key).Select(a => a.name).ToList();
        }

        /// <summary>The EOS... form of a key, or null when the text is no public key.</summary>
        public static string NormalizeKey(string publicKey)
        {
            try
            {
                return EosSharp.Core.Helpers.CryptoHelper.PubKeyBytesToString(EosSharp.Core.Helpers.CryptoHelper.PubKeyStringToBytes(publicKey));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>The history of one account, oldest first (the index is the account's action sequence).</summary>
        public List<HistoryRow> AccountHistory(string account)
        {
            return history.Where(h => h.notified.Contains(account)).ToList();
        }

        /// <summary>
        /// Applies the actions of one transaction as a whole: when a rule fails, the state and the history go back
        /// to where they were and the ChainException is thrown on.
        /// </summary>
        public void ApplyTransaction(string trxId, IEnumerable<JObject> actions)
        {
            var snapshot = JsonConvert.SerializeObject(this);
            var historyCount = history.Count;
            try
            {
                var rules = new ChainRules(this, trxId);
                foreach (var action in actions)
                    rules.Apply(action);
            }
            catch (Exception)
            {
                JsonConvert.PopulateObject(snapshot, this, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
                history.RemoveRange(historyCount, history.Count - historyCount);
                throw;
            }
        }
    }
}
