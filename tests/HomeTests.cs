/*
 * Checks the Home page after a returning user unlocks with seed keys. Each test opens a
 * ReturningUser, drives controls on the UI thread and polls WaitFor until view models, popups or
 * dialogs reach the expected state. Expected balances come from ShowsBalanceOf, which reads the
 * servers' state under its lock on every poll, so they follow transfers made during a test. QR
 * codes are decoded back from PNG streams to check what is shown and shared. Settings that reach
 * beyond one test, such as connectivity, culture and secure storage, are restored in finally
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using GaldeVo.WaxWallet.Constants;
using GaldeVo.WaxWallet.Elements;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Views;
using IntelliAbb.Xamarin.Controls;
using RendaNo.Wallet.EosSdk;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using Essentials = Xamarin.Essentials;

namespace GaldeVo.WaxWallet.Tests
{
    // Home after unlocking, as seed account walletbob111 (walletalice1 as the second account).
    public class HomeTests
    {
        internal const string BobKey = "5JZrdZw4yYBhThins4zPbNQ1yaTrc6bBkz8Jz6S8h9Lu1GsiKJa";
        const string AliceKey = "5JuKLEAcJsiVEynMKpPF6uFA9sStBrxTX4Mhia8dnThoTgpghR8";
        const string CreatorKey = "5Jmnvd1WSBwEr4uhur3YNmg3pXQoP4icZsf6Wgrc2NaBLSLHPVQ";

        [Fact]
        public void BalanceAndPriceComeFromTheServersAndPullToRefreshShowsATransfer()
        {
            using (var user = new ReturningUser(("walletbob111", BobKey)))
            {
                var home = user.Home;
                // The first row of the wallet tab's createOptions list is flattened once with
                // Walk; its labels are read again on each poll.
                var list = home.FindByName<Grid>("tabs").Children.OfType<Home_WallteList>().Single().FindByName<ListView>("createOptions");
                var row = Walk(((ViewCell)list.TemplatedItems[0]).View).ToList();
                // On timeout the message shows the header text actually displayed.
                Assert.True(user.App.WaitFor(() => ShowsBalanceOf("walletbob111", home, row), AppFixture.Timeout), home.ViewModel.Balance);

                // EosClient is reinitialized with walletcreatr's key to send Bob 2 WAX straight to
                // the node, outside the app's UI.
                EosClient.Init(CreatorKey, AppFixture.Servers.Url, ConstantsManager.MAIN_CHAIN_ID);
                EosClient.CreateTransaction("walletcreatr", "walletbob111", "2.00000000 WAX", "home refresh").Wait();
                // Pull-to-refresh makes the app query again, and ShowsBalanceOf now expects the
                // raised balance because it rereads the server state.
                user.App.RunOnUi(() => list.SendRefreshing());

                Assert.True(user.App.WaitFor(() => ShowsBalanceOf("walletbob111", home, row), AppFixture.Timeout), home.ViewModel.Balance);
            }
        }

        [Fact]
        public void ChoosingTheOtherAccountMakesItCurrentAndImportOpensTheImportList()
        {
            using (var user = new ReturningUser(("walletbob111", BobKey), ("walletalice1", AliceKey)))
            {
                var popup = OpenAccountPopup(user);
                var accounts = popup.FindByName<ListView>("accountsList");
                // Rows are built asynchronously, so the test waits for both accounts.
                Assert.True(user.App.WaitFor(() => accounts.TemplatedItems.Count == 2, AppFixture.Timeout));
                var rows = accounts.TemplatedItems.Select(cell => Walk(((ViewCell)cell).View).ToList()).ToList();
                // The current account walletbob111 is listed first and checked, walletalice1
                // second and unchecked.
                Assert.Equal(new[] { ("walletbob111", true), ("walletalice1", false) },
                    rows.Select(row => (row.OfType<Label>().First().Text, row.OfType<Checkbox>().Single().IsChecked)));

                user.App.RunOnUi(() => accounts.NotifyRowTapped(1, accounts.TemplatedItems[1]));

                // Tapping the second row closes the popup and switches the header to Alice's
                // balance.
                Assert.True(user.App.WaitFor(() => !user.App.Popups.Any() && ShowsBalanceOf("walletalice1", user.Home, null), AppFixture.Timeout), user.Home.ViewModel.Balance);
                // The chosen account, with its key, becomes App.CurrentAccount.
                Assert.Equal(("walletalice1", AliceKey), (App.CurrentAccount.AccountName, App.CurrentAccount.PrivateKey));

                popup = OpenAccountPopup(user);
                ReturningUser.Tap(user.App, popup.FindByName<View>("importBtn"));
                // Reopening the popup and tapping importBtn leads to the import list, which is
                // closed again before the user is disposed.
                Assert.True(user.App.WaitFor(() => user.App.Popups.SingleOrDefault() is Popup_ImportAccountList, AppFixture.Timeout));
                user.App.RunOnUiAsync(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync()).Wait();
            }
        }

        [Fact]
        public void ReceiveShowsTheAccountsQrCodeAndSharesIt()
        {
            using (var user = new ReturningUser(("walletbob111", BobKey)))
            {
                user.App.RunOnUi(() => user.Home.FindByName<Button>("shareBarCodeBtn").SendClicked());
                // shareBarCodeBtn leads to the ReceiveBarcode page.
                Assert.True(user.App.WaitFor(() => user.App.Page is ReceiveBarcode, AppFixture.Timeout));
                var receive = (ReceiveBarcode)user.App.Page;

                Assert.Equal("walletbob111", receive.FindByName<Label>("accountName").Text);
                var qr = (StreamImageSource)receive.FindByName<Image>("accountBarcode").Source;
                // The displayed QR decodes to the account name.
                Assert.Equal("walletbob111", DecodeQr(qr.Stream(CancellationToken.None).Result));

                // The request count is taken first, so the wait below can spot the new share.
                var shared = Essentials.Share.DeviceRequests.Count;
                user.App.RunOnUi(() => receive.FindByName<GradientRadiusButton>("inviteFriend").SendClicked());
                Assert.True(user.App.WaitFor(() => Essentials.Share.DeviceRequests.Count > shared, AppFixture.Timeout));
                var request = Assert.IsType<Essentials.ShareFileRequest>(Essentials.Share.DeviceRequests.Last());
                // The shared file holds the same QR code.
                Assert.Equal("walletbob111", DecodeQr(File.OpenRead(request.File.FullPath)));

                user.App.RunOnUi(() => receive.FindByName<Button>("backBtn").SendClicked());
                Assert.True(user.App.WaitFor(() => user.App.Page is Home, AppFixture.Timeout));
            }
        }

        [Fact]
        public void TheWebsiteMenuOpensTheAccountOnTheBlockExplorer()
        {
            using (var user = new ReturningUser(("walletbob111", BobKey)))
            {
                var menu = user.Home.ViewModel.Popup;
                user.App.RunOnUi(() => user.Home.FindByName<Button>("toWebsite").SendClicked());
                // The website button only opens the menu; choosing its first item opens the
                // browser.
                Assert.True(menu.IsShown);

                user.App.RunOnUi(() => menu.SelectItem(menu.ItemsSource.Cast<string>().First()));

                // The opened URL is the current explorer's base address followed by the account
                // name.
                Assert.Contains(new Uri(App.CurrentBlockchainExplorer + "walletbob111"), user.App.OpenedUris);
            }
        }

        [Fact]
        public void UnlockingTakesTheActiveEndpointFromTheBackend()
        {
            // With ActiveEndpoint cleared, unlocking must fetch the endpoint, which has to match
            // the test server's URL apart from a trailing slash.
            App.ActiveEndpoint = null;
            using (var user = new ReturningUser(("walletbob111", BobKey)))
            {
                Assert.Equal(AppFixture.Servers.Url.TrimEnd('/'), App.CurrentAPI.TrimEnd('/'));
                Assert.True(user.App.WaitFor(() => ShowsBalanceOf("walletbob111", user.Home, null), AppFixture.Timeout), user.Home.ViewModel.Balance);
                // Fetching the endpoint and loading the balance raise no dialog.
                Assert.Empty(user.App.Dialogs);
            }
        }

        [Fact]
        public void WithTheNetworkOffHomeSaysThereIsNoConnectionUntilRetried()
        {
            // Connectivity is switched off before the user unlocks and restored in finally, even
            // when an assertion fails.
            Essentials.Connectivity.DeviceOnline = false;
            try
            {
                using (var user = new ReturningUser(("walletbob111", BobKey)))
                {
                    Assert.True(user.App.WaitFor(() => user.App.Dialogs.OfType<AlertArguments>().Any(alert => alert.Message == Strings.NoConnection), AppFixture.Timeout));

                    Essentials.Connectivity.DeviceOnline = true;
                    // Dialogs is copied before answering, since answering changes it; once online,
                    // no alert stays open.
                    foreach (var alert in user.App.Dialogs.OfType<AlertArguments>().ToList())
                        alert.SetResult(true);
                    Assert.True(user.App.WaitFor(() => !user.App.Dialogs.Any(), AppFixture.Timeout));
                }
            }
            finally
            {
                Essentials.Connectivity.DeviceOnline = true;
            }
        }

        [Fact]
        public void TheWalletTabOpensManageTokensWithTheTokensSelection()
        {
            using (var user = new ReturningUser(("walletbob111", BobKey)))
            {
                ReturningUser.Tap(user.App, user.Home.FindByName<View>("walletTab"));
                // Tapping the wallet tab opens the ManageTokens popup.
                Assert.True(user.App.WaitFor(() => user.App.Popups.SingleOrDefault() is Popup_Home_ManageTokens, AppFixture.Timeout));

                var tokens = user.App.Popups.Single().FindByName<ListView>("tokensList");
                var rows = tokens.TemplatedItems.Select(cell => Walk(((ViewCell)cell).View).ToList());
                // One row only: its last label reads "Wax" and its checkbox is checked.
                Assert.Equal(new[] { ("Wax", true) }, rows.Select(row => (row.OfType<Label>().Last().Text, row.OfType<Checkbox>().Single().IsChecked)));
                user.App.RunOnUiAsync(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync()).Wait();
            }
        }

        [Fact]
        public void BalanceErrorsWithoutDetailsOrAJsonBodyShowAnAlertAndEndTheRefresh()
        {
            using (var user = new ReturningUser(("walletbob111", BobKey)))
            {
                var home = user.Home;
                var wallets = home.FindByName<Grid>("tabs").Children.OfType<Home_WallteList>().Single();
                // The initial load must finish first, so its flags and alerts do not mix with
                // those of the failures.
                Assert.True(user.App.WaitFor(() => ShowsBalanceOf("walletbob111", home, null) && !home.ViewModel.IsBusy && !wallets.ViewModel.IsRefreshing, AppFixture.Timeout));
                // Three failures: JSON with empty details and JSON without details, both alerting
                // with the "what" text, and a non-JSON 502, alerting with status and body in a
                // sentence.
                foreach (var (status, body, message) in new[] { (500, "{\"error\":{\"code\":1,\"what\":\"no tokens\",\"details\":[]}}", "no tokens"),
                    (500, "{\"error\":{\"code\":1,\"what\":\"no tokens\"}}", "no tokens"), (502, "Bad Gateway", "Query Balance failed with: 502 - Bad Gateway.") })
                    using (new FailingNode("/v2/state/get_tokens", status, body))
                    {
                        user.App.RunOnUi(() => wallets.FindByName<ListView>("createOptions").SendRefreshing());
                        // Home's header and the wallet list each query the balance and each show an alert.
                        Assert.True(user.App.WaitFor(() => user.App.Dialogs.OfType<AlertArguments>().Count() == 2 && !home.ViewModel.IsBusy && !home.ViewModel.IsRefreshing
                            && !wallets.ViewModel.IsRefreshing, AppFixture.Timeout), string.Join(" | ", user.App.Dialogs.OfType<AlertArguments>().Select(a => a.Message)));
                        // This failure's alert has the title "OK" and the expected message.
                        Assert.Contains(user.App.Dialogs.OfType<AlertArguments>(), alert => alert.Title == "OK" && alert.Message == message);
                        // Every alert is answered before the next case, so its count of two starts
                        // from none.
                        user.App.Dialogs.OfType<AlertArguments>().ToList().ForEach(alert => alert.SetResult(true));
                    }
            }
        }

        [Fact]
        public void BackOnTheWalletTabLeavesTheAppAfterTheWalletTabWasOpenedByItsTap()
        {
            using (var user = new ReturningUser(("walletbob111", BobKey)))
            {
                var app = user.App;
                var tabs = user.Home.FindByName<Grid>("tabs");
                // Each tab is opened by its tap and any popup it raises is closed, so the wallet
                // tab is reached from the nft tab.
                foreach (var tab in new[] { "nft", "wallet" })
                {
                    ReturningUser.Tap(app, user.Home.FindByName<View>(tab + "Tab"));
                    Assert.True(app.WaitFor(() => string.Equals(user.Home.ActiveTab, tab, StringComparison.OrdinalIgnoreCase), AppFixture.Timeout));
                    app.RunOnUiAsync(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync()).Wait();
                }
                var shown = tabs.Children.Single();
                // Back returns false, so the press is left unhandled and the app leaves; the same
                // tab view stays shown.
                Assert.False(app.RunOnUi(() => app.MainPage.SendBackButtonPressed()));
                Assert.Same(shown, tabs.Children.Single());
            }
        }

        [Fact]
        public void TheBalancePanelReadsTheStoredBalanceAlikeInACommaDecimalLocale()
        {
            using (var user = new ReturningUser(("walletbob111", BobKey)))
            {
                var app = user.App;
                // A stored price of 0.2 and a main balance of "12.5000 TLOS", written with a dot,
                // give 12.5 × 0.2 = 2.5, which the popup must show as "2,5" under de-DE.
                Essentials.SecureStorage.SetAsync("TLOS_PRICE_USD", "0.2").Wait();
                Essentials.SecureStorage.SetAsync("ACTIVE_WALLET_TELOS_BALANCE", "{TelosMain:'12.5000 TLOS',TelosStaked:'0.0000 TLOS',TelosUnStaked:'0.0000 TLOS',TelosVoteStaked:'0.0000 TLOS'}").Wait();
                // CurrentCulture is per thread, so it is saved and switched on the UI thread,
                // where the popup is built.
                var culture = app.RunOnUi(() => CultureInfo.CurrentCulture);
                var comma = new CultureInfo("de-DE");
                try
                {
                    // The culture changes in the same UI call as the tap, so the popup reads the
                    // stored strings under de-DE.
                    app.RunOnUi(() => { CultureInfo.CurrentCulture = comma; ReturningUser.Tap(app, user.Home.FindByName<View>("valuesPanel")); });
                    Assert.True(app.WaitFor(() => app.Popups.SingleOrDefault() is Popup_Home_WalletDetails, AppFixture.Timeout));
                }
                finally
                {
                    app.RunOnUi(() => CultureInfo.CurrentCulture = culture);
                    Essentials.SecureStorage.Remove("TLOS_PRICE_USD");
                    Essentials.SecureStorage.Remove("ACTIVE_WALLET_TELOS_BALANCE");
                }
                // The check runs after the culture is restored, on texts already rendered under
                // de-DE.
                Assert.Contains(2.5m.ToString("0.######", comma), app.RunOnUi(() => app.Popups.Single().Descendants().OfType<Label>().Select(label => label.Text).ToList()));
                app.RunOnUiAsync(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync()).Wait();
            }
        }

        // The header shows the account's WAX balance from the node in USD at the price service's rate; the wallet list
        // row (when given) shows the balance and that price.
        static bool ShowsBalanceOf(string account, Home home, List<Element> row)
        {
            // The header rounds the balance to cents before multiplying, while the row rounds the
            // product: balance 10.004 at price 3 gives header "$30" (10 × 3) and row texts "10
            // WAX" and "30.01" (30.012 rounded); the row strings use the current culture, the
            // header the invariant one.
            double balance, price;
            lock (AppFixture.Servers.State.Lock)
            {
                balance = double.Parse(AppFixture.Servers.State.FindBalance("eosio.token", account, "WAX").quantity.Split(' ')[0], CultureInfo.InvariantCulture);
                price = AppFixture.Servers.State.prices["WAX"]["USD"];
            }
            var usd = Math.Round(Math.Round(balance, 2) * price, 2);
            // Labels with formatted text contribute each span's text, others their plain Text.
            var texts = row?.OfType<Label>().SelectMany(label => label.FormattedText?.Spans.Select(span => span.Text) ?? new[] { label.Text }).ToList();
            return home.ViewModel.AccountName == account && home.ViewModel.Balance == "$" + usd.ToString(CultureInfo.InvariantCulture)
                && (row == null || texts.Contains($"{Math.Round(balance, 2)} WAX") && texts.Contains(Math.Round(balance * price, 2).ToString()));
        }

        static Popup_Home_SelectAccount OpenAccountPopup(ReturningUser user)
        {
            // Tapping accountFram opens the account popup, returned once it is the only popup.
            ReturningUser.Tap(user.App, user.Home.FindByName<View>("accountFram"));
            Assert.True(user.App.WaitFor(() => user.App.Popups.SingleOrDefault() is Popup_Home_SelectAccount, AppFixture.Timeout));
            return (Popup_Home_SelectAccount)user.App.Popups.Single();
        }

        static string DecodeQr(Stream picture)
        {
            // The stream is disposed here; the PNG is decoded to RGBA pixels, and null is returned
            // when no QR code is found.
            using (picture)
            {
                var image = StbImageSharp.ImageResult.FromStream(picture, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                return new ZXing.BarcodeReaderGeneric().Decode(new ZXing.RGBLuminanceSource(image.Data, image.Width, image.Height, ZXing.RGBLuminanceSource.BitmapFormat.RGBA32))?.Text;
            }
        }

        /// <summary>
        /// Yields the element, then, depth first, all its logical descendants in order.
        /// </summary>
        static IEnumerable<Element> Walk(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Walk));
    }
}
