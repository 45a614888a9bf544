// The chain node replacement (stubs/Servers), started in this process on a fresh seed for each test and
// driven through the app's EosClient.
using System;
using System.Threading.Tasks;
using EosSharp.Core.Exceptions;
using GaldeVo.WaxWallet.Constants;
using RendaNo.Wallet.EosSdk;
using Servers;
using Xunit;

namespace GaldeVo.WaxWallet.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so every test gets its
    /// own server, started by the field initializer below and stopped in Dispose.
    /// </summary>
    public class ChainNodeTests : IDisposable
    {
        // Private halves of the seed accounts' keys (seed.json holds only the public halves).
        private const string AliceKey = "5JuKLEAcJsiVEynMKpPF6uFA9sStBrxTX4Mhia8dnThoTgpghR8";
        private const string BobKey = "5JZrdZw4yYBhThins4zPbNQ1yaTrc6bBkz8Jz6S8h9Lu1GsiKJa";

        /// <summary>
        /// Port 0 lets the operating system choose a free port; tests read the real address from
        /// Server.Url.
        /// </summary>
        private readonly ServerHost Server = ServerHost.Start("http://127.0.0.1:0");

        public void Dispose()
        {
            Server.Dispose();
        }

        /// <summary>
        /// EosClient is called statically, so each test points it at its own server and key before
        /// the first call; a false return fails the test at once.
        /// </summary>
        private void InitWith(string privateKey)
        {
            Assert.True(EosClient.Init(privateKey, Server.Url, ConstantsManager.MAIN_CHAIN_ID));
        }

        [Fact]
        public async Task TransferMovesTheBalanceAndShowsInBothHistories()
        {
            InitWith(AliceKey);
            // Alice's seed balance of 1000 WAX drops to 987.5, and Bob's 500 rises to 512.5.
            var trxId = await EosClient.CreateTransaction("walletalice1", "walletbob111", "12.50000000 WAX", "rent");

            Assert.Equal("987.50000000 WAX", await EosClient.GetBalanceV2("walletalice1"));
            // GetBalance, given contract and symbol, must agree with what GetBalanceV2 reports for
            // the same token.
            Assert.Equal("512.50000000 WAX", await EosClient.GetBalance("walletbob111", "eosio.token", "WAX"));
            foreach (var account in new[] { "walletalice1", "walletbob111" })
            {
                // A fresh seed holds no earlier actions, so the transfer is the only history row
                // of either account, and its hash must equal the returned id.
                var row = Assert.Single(await EosClient.GetTransactions(account));
                Assert.Equal(("walletalice1", "walletbob111", "12.50000000 WAX", "rent", trxId), (row.From, row.To, row.Quantity, row.Memo, row.Hash));
                // Both paged history queries must also contain the transaction; V2 reports
                // eosio.token as the acting contract.
                Assert.Contains(await EosClient.GetTransactionsHybirion(account, 0, 500), t => t.Hash == trxId);
                Assert.Contains(await EosClient.GetTransactionsHybirionV2(account, 20, 0), t => t.Hash == trxId && t.Account == "eosio.token");
            }
        }

        [Fact]
        public async Task OverdrawnOrWronglySignedTransfersAreRefused()
        {
            InitWith(AliceKey);
            // One smallest unit more than Alice's 1000 WAX.
            var overdrawn = await Assert.ThrowsAsync<ApiErrorException>(() => EosClient.CreateTransaction("walletalice1", "walletbob111", "1000.00000001 WAX"));
            Assert.Equal(3050003, overdrawn.error.code);
            Assert.Equal("assertion failure with message: overdrawn balance", overdrawn.error.details[0].message);

            // Bob's key signs a transfer from Alice's account, which the node refuses with a
            // different code.
            InitWith(BobKey);
            var unsigned = await Assert.ThrowsAsync<ApiErrorException>(() => EosClient.CreateTransaction("walletalice1", "walletbob111", "1.00000000 WAX"));
            Assert.Equal(3090003, unsigned.error.code);

            // Neither refused transfer leaves a trace: the balance stays at 1000 and the history
            // stays empty.
            Assert.Equal("1000.00000000 WAX", await EosClient.GetBalanceV2("walletalice1"));
            Assert.Empty(await EosClient.GetTransactions("walletalice1"));
        }

        [Fact]
        public async Task AnErrorAnswerWithAnEmptyBodyKeepsItsStatus()
        {
            // A node that answers this path with status 502 and a body of one space.
            using (var node = new FailingNode("/v1/history/get_actions", 502, " "))
            {
                Assert.True(EosClient.Init(AliceKey, node.Url, ConstantsManager.MAIN_CHAIN_ID));
                var error = await Assert.ThrowsAsync<ApiException>(() => EosClient.GetTransactionsHybirion("walletalice1", 0, 500));
                // The exception keeps the status and the raw body instead of failing on the blank
                // content.
                Assert.Equal((502, " "), (error.StatusCode, error.Content));
            }
        }

        [Fact]
        public async Task StakeThenUnstake()
        {
            InitWith(AliceKey);
            // Staking 3 CPU and 1 NET takes 4 from the liquid 1000 and lifts the self-stakes from
            // 20 and 5 to 23 and 6.
            await EosClient.Stake("walletalice1", "3.00000000 WAX", "1.00000000 WAX");

            var staked = await EosClient.GetAccount("walletalice1");
            Assert.Equal(("23.00000000 WAX", "6.00000000 WAX"), (staked.CpuSelfStaked, staked.NetSelfStaked));
            Assert.Equal("996.00000000 WAX", await EosClient.GetBalanceV2("walletalice1"));

            // Unstaking all 23 CPU and 2 of the 6 NET leaves 0 and 4 staked, while the liquid
            // balance stays at 996; the unstaked amounts wait in a refund request instead.
            await EosClient.Unstake("walletalice1", "23.00000000 WAX", "2.00000000 WAX");

            var unstaked = await EosClient.GetAccountV2("walletalice1");
            Assert.Equal(("0.00000000 WAX", "4.00000000 WAX"), (unstaked.CpuTotalStaked, unstaked.NetTotalStaked));
            Assert.Equal("996.00000000 WAX", await EosClient.GetBalanceV2("walletalice1"));
            // Server state is shared with its request threads, so it is read under its lock.
            lock (Server.State.Lock)
            {
                var refund = Server.State.FindAccount("walletalice1").refund_request;
                Assert.Equal(("23.00000000 WAX", "2.00000000 WAX"), (refund.cpu_amount, refund.net_amount));
            }
        }

        [Fact]
        public async Task RamIsBoughtAtTheMarketPrice()
        {
            InitWith(AliceKey);
            var pricePerByte = await EosClient.GetRAMPrice();
            var before = await EosClient.GetAccount("walletalice1");

            await EosClient.BuyRAM("walletalice1", "10.00000000 WAX");

            var after = await EosClient.GetAccount("walletalice1");
            // 0.5% goes to the fee; the rest buys bytes, a little under the quoted price as the market moves.
            var bytesForPrice = 9.95 / pricePerByte;
            // The range runs from 0.1% below the quoted byte count up to that count.
            Assert.InRange((double)(after.RamBytes - before.RamBytes), bytesForPrice * 0.999, bytesForPrice);
            // The whole 10 WAX, fee included, leaves the liquid balance.
            Assert.Equal("990.00000000 WAX", await EosClient.GetBalanceV2("walletalice1"));
        }
    }
}
