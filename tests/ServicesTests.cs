// The app's own clients of the wallet backend, AtomicAssets, the price service and the signing request
// parser, on the launched app (its settings point them at the replacement servers).
using System;
using System.Linq;
using System.Threading.Tasks;
using GaldeVo.WaxWallet.ApiClient;
using GaldeVo.WaxWallet.ESR;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.NFT.AtomicAssets;
using GaldeVo.WaxWallet.Security;
using GaldeVo.WaxWallet.Utilities;
using Servers;
using Xamarin.Forms;
using Xunit;

namespace GaldeVo.WaxWallet.Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for every test method, so this launch runs
        /// before each test.
        /// </summary>
        public ServicesTests()
        {
            AppFixture.Launch();
        }

        /// <summary>
        /// Signs in as the configured user and returns the backend's session token. A login with
        /// the password plus an extra "x" is tried first and must give result code 0, so a backend
        /// that accepts any password fails here. Each call signs in again.
        /// </summary>
        static string Token()
        {
            var credentials = AuthenticationHelper.GetCredentials();
            Assert.Equal(0, AuthenticationManager.Authenticate(credentials.UserName, credentials.Password + "x").ResultCode);
            var result = AuthenticationManager.Authenticate(credentials.UserName, credentials.Password);
            Assert.Equal((int)ApiResultCode.Success, result.ResultCode);
            return result.Data.Token;
        }

        /// <summary>
        /// The replacement servers keep their state in memory, and requests are handled alongside
        /// the tests, so reads take the state's lock.
        /// </summary>
        static AccountState Account(string name)
        {
            lock (AppFixture.Servers.State.Lock)
                return AppFixture.Servers.State.FindAccount(name);
        }

        [Fact]
        public async Task CreatorsMakeTheAccountWithTheKeyAndRefuseATakenNameOrKey()
        {
            var token = Token();
            // Maps each hex character of a new GUID to a lowercase letter by c % 26 and keeps nine
            // of them, giving a 12-character name that is new on every run. For example, '0' (48)
            // gives 48 % 26 = 22, which is 'w', and 'f' (102) gives 24, which is 'y'.
            var name = "svc" + new string(Guid.NewGuid().ToString("N").Select(c => (char)('a' + c % 26)).Take(9).ToArray());
            var key = KeypairUtility.GenerateKeyPair().PublicKey;
            var deviceId = Guid.NewGuid().ToString("N");

            Assert.Equal((int)ApiResultCode.Success, AccountCreator.CreateFreeAccount(name, key, deviceId, token).ResultCode);
            // The server stores keys in normalized form, so the expected value goes through the
            // same ChainState.NormalizeKey.
            Assert.Equal(ChainState.NormalizeKey(key), Account(name).active_key);
            Assert.Equal(name, (await AccountCreator.GetAccountByImei(deviceId, token)).Data);
            // Reusing the name with a different fresh key must give 3050001 rather than success.
            Assert.Equal(3050001, AccountCreator.CreateFreeAccount(name, KeypairUtility.GenerateKeyPair().PublicKey, deviceId, token).ResultCode);
            // A rejected token yields no result object at all, not an error code.
            Assert.Null(AccountCreator.CreateFreeAccount(name + "1", key, deviceId, "badtoken"));

            // The key variable is reassigned to a new key inside the call, so the social account
            // is tied to that new key and the assertion below checks its owner key.
            var social = AccountCreator.CreateSocialAccount(key = KeypairUtility.GenerateKeyPair().PublicKey, "a@b.c", deviceId, token);
            Assert.Equal(ChainState.NormalizeKey(key), Account(social.Data).owner_key);
            // Asking again with the same key must give 3050003.
            Assert.Equal(3050003, AccountCreator.CreateSocialAccount(key, "a@b.c", deviceId, token).ResultCode);
        }

        [Fact]
        public async Task BackendGivesTheNodesAddressAndTheVersionCheck()
        {
            var endpoint = await new ContentPage().GetActiveEndpoint();
            // The node address the app is given must be the servers' URL without its trailing
            // slash.
            Assert.Equal(AppFixture.Servers.Url.TrimEnd('/'), endpoint.Url);
            // An older version reports that an update is needed, and the current version reports
            // that none is.
            Assert.True((await AppSettingsClient.CheckVersionUpdate("0.9.0", Token())).Data);
            Assert.False((await AppSettingsClient.CheckVersionUpdate("1.0.0", Token())).Data);
        }

        [Fact]
        public async Task AtomicAssetsListsTheOwnersNfts()
        {
            string[] owned;
            // The expected list pairs each asset id with its name, and both sides are sorted, so
            // the order of the response does not matter.
            lock (AppFixture.Servers.State.Lock)
                owned = AppFixture.Servers.State.nfts.Where(n => n.owner == "walletalice1").Select(n => n.asset_id + n.name).ToArray();
            var result = await AtomicAssetsClient.GetAssetsByOwner("walletalice1");
            Assert.Equal(owned.OrderBy(a => a), result.Data.Select(a => a.Asset_Id + a.Name).OrderBy(a => a));
        }

        [Fact]
        public void PriceConvertsTheAmount()
        {
            double price;
            lock (AppFixture.Servers.State.Lock)
                price = AppFixture.Servers.State.prices["WAX"]["USD"];
            // The comparison is rounded to 10 decimal places, so floating-point noise in the
            // multiplication is tolerated.
            Assert.Equal(2.5 * price, App.CryptoExchange.Convert("WAX", "USD", 2.5), 10);
        }

        [Fact]
        public void EsrParserFillsTheSignerIntoTheRequestedAction()
        {
            var esr = ExploreSignTests.TransferRequest("walletalice1", "1.50000000 WAX", "esr");

            // Parsing with signer walletbob111@active must put that signer into the single
            // action's authorization and its "from" field. The recipient, quantity and memo must
            // come through from the request unchanged.
            var parsed = EsrParser.ParseEsr(esr, "walletbob111", "active").actions.Single();
            Assert.Equal(("walletbob111", "active"), (parsed.authorization[0].actor, parsed.authorization[0].permission));
            Assert.Equal(("walletbob111", "walletalice1", "1.50000000 WAX", "esr"), (parsed.data["from"], parsed.data["to"], parsed.data["quantity"], parsed.data["memo"]));
        }
    }
}
