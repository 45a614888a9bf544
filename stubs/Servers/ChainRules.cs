// Replacement for the contracts on the WAX chain that the app's transactions call (the chain is not reachable
// here): eosio.token::transfer, atomicassets::transfer and eosio::delegatebw, undelegatebw, buyram, buyrambytes and
// newaccount, applied to the ChainState with the contracts' checks and messages. Every applied action, and each
// token transfer a system action makes inline, is written to the history.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class ChainRules
    {
        /// <summary>The RAM an account with one key per permission takes once created.</summary>
        public const long NewAccountRamUsage = 2996;

        private readonly ChainState State;
        private readonly string TrxId;
        private readonly uint BlockNum;
        private readonly DateTime BlockTime;

        public ChainRules(ChainState state, string trxId)
        {
            State = state;
            TrxId = trxId;
            BlockNum = state.HeadBlockNum;
            BlockTime = state.BlockTime(BlockNum);
        }

        /// <summary>One action {account, name, authorization, data}, its data read with the contract's ABI.</summary>
        public void Apply(JObject action)
        {
            var contract = (string)action["account"];
            var name = (string)action["name"];
            var authorization = (JArray)action["authorization"];
            var data = action["data"] as JObject;
            if (data == null)
                throw new ChainException(3050000, "action_validate_exception", "action exception",
                    "the replacement node has no ABI for " + contract);

            switch (contract + "::" + name)
            {
                case "eosio.token::transfer":
                    TokenTransfer(contract, authorization, (string)data["from"], (string)data["to"], Asset.Parse((string)data["quantity"]), (string)data["memo"], false);
                    break;
                case "atomicassets::transfer":
                    AssetTransfer(authorization, data);
                    break;
                case "eosio::delegatebw":
                    Record("eosio", name, authorization, data, (string)data["from"], (string)data["receiver"]);
                    DelegateBandwidth(authorization, (string)data["from"], (string)data["receiver"],
                        Asset.Parse((string)data["stake_net_quantity"]), Asset.Parse((string)data["stake_cpu_quantity"]), (bool)data["transfer"]);
                    break;
                case "eosio::undelegatebw":
                    Record("eosio", name, authorization, data, (string)data["from"], (string)data["receiver"]);
                    UndelegateBandwidth(authorization, (string)data["from"], (string)data["receiver"],
                        Asset.Parse((string)data["unstake_net_quantity"]), Asset.Parse((string)data["unstake_cpu_quantity"]));
                    break;
                case "eosio::buyram":
                    Record("eosio", name, authorization, data, (string)data["payer"], (string)data["receiver"]);
                    BuyRam(authorization, (string)data["payer"], (string)data["receiver"], Asset.Parse((string)data["quant"]));
                    break;
                case "eosio::buyrambytes":
                    Record("eosio", name, authorization, data, (string)data["payer"], (string)data["receiver"]);
                    BuyRamBytes(authorization, (string)data["payer"], (string)data["receiver"], (long)data["bytes"]);
                    break;
                case "eosio::newaccount":
                    Record("eosio", name, authorization, data, (string)data["creator"], (string)data["name"]);
                    NewAccount(authorization, data);
                    break;
                default:
                    throw new ChainException(3050000, "action_validate_exception", "action exception",
                        "the replacement node has no contract code for " + contract + "::" + name);
            }
        }

        private void TokenTransfer(string contract, JArray authorization, string from, string to, Asset quantity, string memo, bool inline)
        {
            Record(contract, "transfer", authorization,
                new JObject { ["from"] = from, ["to"] = to, ["quantity"] = quantity.ToString(), ["memo"] = memo }, from, to);
            Check(from != to, "cannot transfer to self");
            if (!inline)
                RequireAuth(authorization, from);
            Check(State.FindAccount(to) != null, "to account does not exist");
            var stat = State.FindStat(contract, quantity.symbol);
            Check(stat != null, "unable to find key");
            Check(quantity.amount > 0, "must transfer positive quantity");
            Check(quantity.SameSymbol(Asset.Parse(stat.supply)), "symbol precision mismatch");
            Check(Encoding.UTF8.GetByteCount(memo ?? "") <= 256, "memo has more than 256 bytes");

            var fromRow = State.FindBalance(contract, from, quantity.symbol);
            Check(fromRow != null, "no balance object found");
            var fromBalance = Asset.Parse(fromRow.quantity);
            Check(fromBalance.amount >= quantity.amount, "overdrawn balance");
            fromBalance.amount -= quantity.amount;
            fromRow.quantity = fromBalance.ToString();

            var toRow = State.FindBalance(contract, to, quantity.symbol);
            // On chain a new balance row is charged to the payer's RAM; here the row is added and
            // no RAM is counted for it.
            if (toRow == null)
                State.balances.Add(new BalanceState { contract = contract, account = to, quantity = quantity.ToString() });
            else
            {
                var toBalance = Asset.Parse(toRow.quantity);
                toBalance.amount += quantity.amount;
                toRow.quantity = toBalance.ToString();
            }
        }

        private void AssetTransfer(JArray authorization, JObject data)
        {
            var from = (string)data["from"];
            var to = (string)data["to"];
            var assetIds = data["asset_ids"].Select(id => id.ToString()).ToList();
            var memo = (string)data["memo"];
            Record("atomicassets", "transfer", authorization, data, from, to);
            RequireAuth(authorization, from);
            Check(State.FindAccount(to) != null, "to account does not exist");
            Check(from != to, "Can't transfer assets to yourself");
            Check(assetIds.Count != 0, "asset_ids needs to contain at least one id");
            // memo.Length counts UTF-16 characters, while the contract's C++ string length counts
            // UTF-8 bytes, so a memo with multi-byte characters can pass here and fail on chain.
            Check(memo.Length <= 256, "A transfer memo can only be 256 characters max");
            Check(assetIds.Distinct().Count() == assetIds.Count, "The asset_ids must not contain duplicates");
            foreach (var assetId in assetIds)
            {
                var nft = State.nfts.FirstOrDefault(n => n.asset_id == assetId && n.owner == from);
                Check(nft != null, "Sender doesn't own at least one of the provided assets (ID: " + assetId + ")");
                Check(nft.is_transferable, "At least one asset isn't transferable (ID: " + assetId + ")");
                nft.owner = to;
            }
        }

        private void DelegateBandwidth(JArray authorization, string from, string receiver, Asset net, Asset cpu, bool transfer)
        {
            RequireAuth(authorization, from);
            var zero = State.CoreZero();
            Check(net.SameSymbol(zero) && cpu.SameSymbol(zero), "comparison of assets with different symbols is not allowed");
            Check(cpu.amount >= 0, "must stake a positive amount");
            Check(net.amount >= 0, "must stake a positive amount");
            Check(net.amount + cpu.amount > 0, "must stake a positive amount");
            Check(!transfer || from != receiver, "cannot use transfer flag if delegating to self");
            Check(State.FindAccount(receiver) != null, "receiver account does not exist");

            // A node's delegatebw first takes the stake out of the staker's pending refund request
            // and transfers only the rest from the liquid balance; here the whole stake is always
            // transferred and any refund request is left as it is.
            ChangeDelegation(transfer ? receiver : from, receiver, net.amount, cpu.amount);
            TokenTransfer("eosio.token", Active(from), from, "eosio.stake",
                new Asset(net.amount + cpu.amount, zero.precision, zero.symbol), "stake bandwidth", true);
        }

        /// <summary>The stake leaves the delegation at once and waits in the owner's refund request.</summary>
        private void UndelegateBandwidth(JArray authorization, string from, string receiver, Asset net, Asset cpu)
        {
            RequireAuth(authorization, from);
            var zero = State.CoreZero();
            Check(net.SameSymbol(zero) && cpu.SameSymbol(zero), "comparison of assets with different symbols is not allowed");
            Check(cpu.amount >= 0, "must unstake a positive amount");
            Check(net.amount >= 0, "must unstake a positive amount");
            Check(net.amount + cpu.amount > 0, "must unstake a positive amount");

            // A node pays the refund out to the owner once the refund delay after request_time has
            // passed; this method only adds to the request.
            ChangeDelegation(from, receiver, -net.amount, -cpu.amount);
            var owner = State.FindAccount(from);
            if (owner.refund_request == null)
                owner.refund_request = new RefundState { net_amount = zero.ToString(), cpu_amount = zero.ToString() };
            var refundNet = Asset.Parse(owner.refund_request.net_amount);
            var refundCpu = Asset.Parse(owner.refund_request.cpu_amount);
            refundNet.amount += net.amount;
            refundCpu.amount += cpu.amount;
            owner.refund_request.net_amount = refundNet.ToString();
            owner.refund_request.cpu_amount = refundCpu.ToString();
            owner.refund_request.request_time = BlockTime;
        }

        private void ChangeDelegation(string from, string to, long netDelta, long cpuDelta)
        {
            var zero = State.CoreZero();
            var row = State.delegations.FirstOrDefault(d => d.from == from && d.to == to);
            if (row == null)
            {
                row = new DelegationState { from = from, to = to, net_weight = zero.ToString(), cpu_weight = zero.ToString() };
                State.delegations.Add(row);
            }
            var net = Asset.Parse(row.net_weight);
            var cpu = Asset.Parse(row.cpu_weight);
            net.amount += netDelta;
            cpu.amount += cpuDelta;
            Check(net.amount >= 0, "insufficient staked net bandwidth");
            Check(cpu.amount >= 0, "insufficient staked cpu bandwidth");
            row.net_weight = net.ToString();
            row.cpu_weight = cpu.ToString();
            if (net.amount == 0 && cpu.amount == 0)
                State.delegations.Remove(row);
        }

        /// <summary>
        /// Pays quant (less the 0.5% fee) into the RAM market and gives the receiver the bytes the Bancor
        /// exchange returns for it: out = in * base / (quote + in).
        /// </summary>
        private void BuyRam(JArray authorization, string payer, string receiver, Asset quant)
        {
            RequireAuth(authorization, payer);
            Check(quant.SameSymbol(State.CoreZero()), "must buy ram with core token");
            Check(quant.amount > 0, "must purchase a positive amount");
            var fee = (quant.amount + 199) / 200;
            var afterFee = quant.amount - fee;
            TokenTransfer("eosio.token", Active(payer), payer, "eosio.ram", new Asset(afterFee, quant.precision, quant.symbol), "buy ram", true);
            if (fee > 0)
                TokenTransfer("eosio.token", Active(payer), payer, "eosio.ramfee", new Asset(fee, quant.precision, quant.symbol), "ram fee", true);

            var ramBase = Asset.Parse(State.ram_market.@base.balance);
            var ramQuote = Asset.Parse(State.ram_market.quote.balance);
            var bytesOut = (long)((double)afterFee * ramBase.amount / (ramQuote.amount + (double)afterFee));
            if (bytesOut < 0)
                bytesOut = 0;
            ramQuote.amount += afterFee;
            ramBase.amount -= bytesOut;
            State.ram_market.quote.balance = ramQuote.ToString();
            State.ram_market.@base.balance = ramBase.ToString();
            Check(bytesOut > 0, "must reserve a positive amount");

            var account = State.FindAccount(receiver);
            Check(account != null, "receiver account does not exist");
            // A node checks at the end of a transaction that each account's RAM usage fits its
            // quota; nothing in this class compares ram_usage with ram_bytes.
            account.ram_bytes += bytesOut;
        }

        /// <summary>The core tokens the market asks for the bytes, in = quote * bytes / (base - bytes), plus the fee.</summary>
        private void BuyRamBytes(JArray authorization, string payer, string receiver, long bytes)
        {
            var ramBase = Asset.Parse(State.ram_market.@base.balance);
            var ramQuote = Asset.Parse(State.ram_market.quote.balance);
            var cost = (long)((double)ramQuote.amount * bytes / (ramBase.amount - (double)bytes));
            if (cost < 0)
                cost = 0;
            var zero = State.CoreZero();
            BuyRam(authorization, payer, receiver, new Asset((long)(cost / 0.995), zero.precision, zero.symbol));
        }

        private void NewAccount(JArray authorization, JObject data)
        {
            var creator = (string)data["creator"];
            var name = (string)data["name"];
            RequireAuth(authorization, creator);
            // A node lets only the owner of a dot suffix create names ending in it, and sends
            // names shorter than 12 characters through the name auction; this method checks just
            // the length and that the name is free.
            if (name.Length > 12)
                throw new ChainException(3050000, "action_validate_exception", "action exception", "account names can only be 12 chars long");
            if (State.FindAccount(name) != null)
                throw new ChainException(3050001, "account_name_exists_exception", "Account name already exists",
                    "Cannot create account named " + name + ", as that name is already taken");
            var ownerKeys = (JArray)data["owner"]["keys"];
            var activeKeys = (JArray)data["active"]["keys"];
            if (ownerKeys.Count == 0)
                throw new ChainException(3050000, "action_validate_exception", "action exception", "Invalid owner authority");
            if (activeKeys.Count == 0)
                throw new ChainException(3050000, "action_validate_exception", "action exception", "Invalid active authority");

            // Only the first key of each authority is kept, dropping weights, threshold and
            // account or wait entries, and ram_usage is set to the fixed NewAccountRamUsage rather
            // than measured.
            State.accounts.Add(new AccountState
            {
                name = name,
                created = BlockTime,
                owner_key = (string)ownerKeys[0]["key"],
                active_key = (string)activeKeys[0]["key"],
                ram_usage = NewAccountRamUsage
            });
        }

        private void Record(string contract, string name, JArray authorization, JObject data, params string[] accounts)
        {
            State.history.Add(new HistoryRow
            {
                global_sequence = (ulong)State.history.Count + 1,
                block_num = BlockNum,
                block_time = BlockTime,
                trx_id = TrxId,
                act = new JObject { ["account"] = contract, ["name"] = name, ["authorization"] = authorization.DeepClone(), ["data"] = data.DeepClone() },
                notified = new[] { contract }.Concat(accounts).Where(a => a != null).Distinct().ToList()
            });
        }

        private static JArray Active(string actor)
        {
            return new JArray { new JObject { ["actor"] = actor, ["permission"] = "active" } };
        }

        private static void RequireAuth(JArray authorization, string account)
        {
            if (!authorization.Any(a => (string)a["actor"] == account))
                throw new ChainException(3090004, "missing_auth_exception", "Missing required authority", "missing authority of " + account);
        }

        private static void Check(bool condition, string message,
            [CallerFilePath] string file = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string method = "")
        {
            if (!condition)
                throw ChainException.Assert(message, file, lineNumber, method);
        }
    }
}
