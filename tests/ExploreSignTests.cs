/*
 * Drives the Explore and Sign tabs of the running app as a returning walletalice1, against
 * AppFixture's servers. Sign tests build an EOSIO signing request for a token transfer, encode it
 * as a QR PNG and set it as the camera picture. Scanning then fills the sign view model; Confirm
 * pushes its actions to the node, while Cancel or a failed scan leaves nothing to confirm. Views
 * are driven through RunOnUi, and each asynchronous change is awaited by polling WaitFor with
 * AppFixture.Timeout. Balances are read from the server state under its lock, so a push can be
 * checked apart from the app.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using AndroidHost;
using BigGustave;
using EosSharp.Core.Contracts;
using EosSharp.Core.Providers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels;
using GaldeVo.WaxWallet.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace GaldeVo.WaxWallet.Tests
{
    public class ExploreSignTests
    {
        [Fact]
        public void ExploreTabShowsTheDAppsAndBannersAndItsMenuOpensTheAddUrlPopup()
        {
            // ReturningUser opens the app unlocked with this account and key, and is disposed at
            // the end.
            using (var user = new ReturningUser(("walletalice1", NftTests.AliceKey)))
            {
                var app = user.App;
                var home = (Home)app.Page;
                // Tapping the view named signTab brings a Home_Explore into the tabs grid.
                ReturningUser.Tap(app, home.FindByName<View>("signTab"));
                Home_Explore explore = null;
                // The tab appears asynchronously, so the grid is polled until it holds one.
                Assert.True(app.WaitFor(() => (explore = app.RunOnUi(() => home.FindByName<Grid>("tabs").Children.OfType<Home_Explore>().FirstOrDefault())) != null, AppFixture.Timeout));
                var viewModel = (Home_Explore_ViewModel)explore.BindingContext;
                // Four list entries carry a title; entries with a null title are left out of the
                // count.
                Assert.Equal(4, app.RunOnUi(() => explore.FindByName<ListView>("exploreList").ItemsSource.Cast<Explores>().Count(e => e.Title != null)));
                // The single carousel shows three banner images.
                Assert.Equal(3, app.RunOnUi(() => explore.Descendants().OfType<Xamd.ImageCarousel.Forms.Plugin.Abstractions.ImageCarousel>().Single().ItemsSource.Cast<FileImageSource>().Count()));

                app.RunOnUi(() => explore.FindByName<Button>("optionsBtn").SendClicked());
                // Choosing the first menu item opens the popup for adding a dApp URL.
                app.RunOnUi(() => viewModel.Popup.SelectItem(viewModel.Popup.ItemsSource.Cast<string>().First()));
                Assert.True(app.WaitFor(() => app.Screen is Popup_Explore_AddDAppUrl, AppFixture.Timeout), $"shown: {app.Screen}");
                var popup = app.Screen;
                var ok = app.RunOnUi(() => popup.FindByName<Button>("okBtn"));
                app.RunOnUi(() => popup.FindByName<Entry>("dappUrl").Text = "ab.i");
                // "ab.i" leaves OK disabled while "ab.io" enables it; pressing OK then returns to
                // Home.
                Assert.False(ok.IsEnabled);
                app.RunOnUi(() => popup.FindByName<Entry>("dappUrl").Text = "ab.io");
                Assert.True(ok.IsEnabled);
                app.RunOnUi(() => ok.SendClicked());
                Assert.True(app.WaitFor(() => app.Screen is Home, AppFixture.Timeout), $"shown: {app.Screen}");
            }
        }

        [Fact]
        public void ScannedSigningRequestIsListedAndConfirmPushesItsActionsCancelDiscardsIt()
        {
            // Bob's balance is taken before anything is pushed.
            var bobBefore = WaxBalance("walletbob111");
            OnSignTab(QrPicture(TransferRequest("walletbob111", "0.10000000 WAX", "esr test")), (app, sign, viewModel) =>
            {
                // The scan decodes the planted picture and parses the request it holds.
                app.RunOnUi(() => Button(sign, viewModel.ScanQrCommand).SendClicked());
                // TrxReady with IsBusy cleared marks the parsed request as ready to confirm.
                Assert.True(app.WaitFor(() => viewModel.TrxReady && !viewModel.IsBusy, AppFixture.Timeout));
                var list = app.RunOnUi(() => sign.Descendants().OfType<ListView>().Single());
                Assert.True(list.IsVisible);
                var action = list.ItemsSource.Cast<SignTrx>().Single();
                // The placeholder signer has become walletalice1 at active, both in the
                // authorization and in the transfer's from field.
                Assert.Equal(("eosio.token", "transfer", "walletalice1", "active", "walletalice1", "walletbob111"),
                    (action.Account, action.Name, action.Actor, action.Permission, action.Data["from"], action.Data["to"]));
                // Cancel drops the request; the picture stays set, so the next scan reads the same
                // request again.
                app.RunOnUi(() => Button(sign, viewModel.CancelCommand).SendClicked());
                Assert.False(viewModel.TrxReady);

                app.RunOnUi(() => Button(sign, viewModel.ScanQrCommand).SendClicked());
                Assert.True(app.WaitFor(() => viewModel.TrxReady && !viewModel.IsBusy, AppFixture.Timeout));
                app.RunOnUi(() => Button(sign, viewModel.ConfirmCommand).SendClicked());
                // The completion popup shows once the push succeeds, by which time the node has
                // credited Bob 0.1 WAX.
                Assert.True(app.WaitFor(() => app.Screen is Popup_CreateTransaction_CompleteMessage, AppFixture.Timeout), $"shown: {app.Screen}");
                Assert.Equal(bobBefore + 0.1m, WaxBalance("walletbob111"));
                app.RunOnUi(() => app.Screen.FindByName<Button>("okBtn").SendClicked());
                Assert.True(app.WaitFor(() => app.Screen is Home, AppFixture.Timeout), $"shown: {app.Screen}");
            });
        }

        [Fact]
        public void ScanThatIsCancelledOrDoesNotParseLeavesNothingToConfirm()
        {
            // Two cases: no picture, where the exact cancel message is expected, and a QR whose
            // text is no valid request, where any alert message is accepted because a null
            // expectation compares the message with itself.
            foreach (var (picture, message) in new (byte[], string)[] { (null, "The scan was cancelled."), (QrPicture("esr:not-a-request"), null) })
                OnSignTab(picture, (app, sign, viewModel) =>
                {
                    app.RunOnUi(() => Button(sign, viewModel.ScanQrCommand).SendClicked());
                    AlertArguments alert = null;
                    Assert.True(app.WaitFor(() => (alert = app.Dialogs.OfType<AlertArguments>().FirstOrDefault()) != null && !viewModel.IsBusy, AppFixture.Timeout));
                    Assert.Equal(message ?? alert.Message, alert.Message);
                    alert.SetResult(false);
                    // After either failure nothing is ready and no actions are listed.
                    Assert.False(viewModel.TrxReady);
                    Assert.Empty(viewModel.SignTrxs);
                });
        }

        [Fact]
        public void ConfirmErrorsWithoutDetailsOrJsonGetTheirAlertAndPushNothing()
        {
            var bobBefore = WaxBalance("walletbob111");
            OnSignTab(QrPicture(TransferRequest("walletbob111", "0.10000000 WAX", "esr error test")), (app, sign, viewModel) =>
            {
                app.RunOnUi(() => Button(sign, viewModel.ScanQrCommand).SendClicked());
                Assert.True(app.WaitFor(() => viewModel.TrxReady && !viewModel.IsBusy, AppFixture.Timeout));
                // Two failures: a JSON error with empty details, whose alert shows its "what"
                // text, and a non-JSON 502, whose alert shows the status in brackets before the
                // raw body.
                foreach (var (status, body, message) in new[] { (500, "{\"error\":{\"code\":1,\"what\":\"node failed\",\"details\":[]}}", "node failed"), (502, "bad gateway", "[502] bad gateway") })
                    using (new FailingNode("/v1/chain/push_transaction", status, body))
                    {
                        app.RunOnUi(() => Button(sign, viewModel.ConfirmCommand).SendClicked());
                        AppFixture.AlertShown(app, viewModel, message);
                    }
                // Neither failed push moved any funds.
                Assert.Equal(bobBefore, WaxBalance("walletbob111"));
            });
        }

        // A returning walletalice1 on the sign tab, whose camera sees the picture given (none: the scan is cancelled).
        static void OnSignTab(byte[] picture, Action<AppHandle, Home_Sign, Home_Sign_ViewModel> test)
        {
            using (var user = new ReturningUser(("walletalice1", NftTests.AliceKey)))
            {
                var sign = OpenSignTab(user.App);
                try
                {
                    // The picture is set only once the tab is open and is cleared in finally, so a
                    // failing test cannot leave it for later scans.
                    ZXing.Mobile.MobileBarcodeScanner.DevicePicture = picture;
                    test(user.App, sign, (Home_Sign_ViewModel)sign.BindingContext);
                }
                finally
                {
                    ZXing.Mobile.MobileBarcodeScanner.DevicePicture = null;
                }
            }
        }

        /// <summary>
        /// Taps the icon named signTab_icon and polls until the tabs grid holds a Home_Sign, which
        /// it returns.
        /// </summary>
        static Home_Sign OpenSignTab(AppHandle app)
        {
            var home = (Home)app.Page;
            ReturningUser.Tap(app, home.FindByName<View>("signTab_icon"));
            Home_Sign sign = null;
            Assert.True(app.WaitFor(() => (sign = app.RunOnUi(() => home.FindByName<Grid>("tabs").Children.OfType<Home_Sign>().FirstOrDefault())) != null, AppFixture.Timeout));
            return sign;
        }

        /// <summary>
        /// Finds the one button bound to the command; Single throws when none or several are bound.
        /// </summary>
        static Button Button(Element page, System.Windows.Input.ICommand command) => page.Descendants().OfType<Button>().Single(b => b.Command == command);

        // An EOSIO signing request (version 2, deflated) for WAX (chain alias 10) with one eosio.token transfer from
        // the signer (placeholder name 1 at permission placeholder 2).
        internal static string TransferRequest(string to, string quantity, string memo)
        {
            // The token contract's ABI is loaded from the test output folder to serialize the
            // transfer data.
            var tokenAbi = JsonConvert.DeserializeObject<Abi>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "abi", "eosio.token.json")));
            var signer = AbiSerializer.UInt64ToName(1);
            // The transfer's from is the placeholder signer, so the wallet fills in the account
            // that signs.
            var data = new AbiSerializer(tokenAbi).SerializeActionData("transfer", new JObject { ["from"] = signer, ["to"] = to, ["quantity"] = quantity, ["memo"] = memo });
            // The action is serialized with the built-in transaction ABI, its data field given as
            // a hex string of the bytes above.
            var action = new AbiSerializer(AbiSerializer.TransactionAbi).Serialize("action", new JObject
            {
                ["account"] = "eosio.token",
                ["name"] = "transfer",
                ["authorization"] = new JArray(new JObject { ["actor"] = signer, ["permission"] = AbiSerializer.UInt64ToName(2) }),
                ["data"] = Convert.ToHexString(data)
            });
            // The request body is a fixed prefix, the one serialized action and a fixed suffix.
            var request = new byte[] { 0, 10, 0 }.Concat(action).Concat(new byte[] { 1, 0, 0 }).ToArray();
            using (var packed = new MemoryStream())
            {
                // The header byte goes straight into the stream, so only the body after it is
                // compressed.
                packed.WriteByte(0x82);
                // leaveOpen keeps packed usable; ending the deflate stream's using block flushes
                // its output before ToArray reads it.
                using (var deflate = new DeflateStream(packed, CompressionLevel.Optimal, true))
                    deflate.Write(request, 0, request.Length);
                // The bytes become base64url without padding ('=' trimmed, '+' to '-', '/' to
                // '_'), after the esr: scheme.
                return "esr:" + Convert.ToBase64String(packed.ToArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
        }

        static byte[] QrPicture(string text)
        {
            // A 300 by 300 QR code of the text as a PNG, which the scanner reads as the camera
            // picture.
            var pixels = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.QR_CODE, Options = { Width = 300, Height = 300 } }.Write(text);
            using (var png = new MemoryStream())
            {
                PngBuilder.FromBgra32Pixels(pixels.Pixels, pixels.Width, pixels.Height, true).Save(png);
                return png.ToArray();
            }
        }

        static decimal WaxBalance(string account)
        {
            // Reads the account's eosio.token row under the state lock, failing if it has none or
            // several; the number before the space is parsed with the invariant culture, so
            // "0.10000000 WAX" gives 0.1 in any locale.
            lock (AppFixture.Servers.State.Lock)
                return decimal.Parse(AppFixture.Servers.State.balances.Single(b => b.contract == "eosio.token" && b.account == account).quantity.Split(' ')[0], CultureInfo.InvariantCulture);
        }
    }
}
