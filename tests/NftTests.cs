/*
 * Drives the NFT tab end to end as a returning user: listing and refreshing assets, opening one
 * asset's details, following the explorer link, and transferring an asset, with each outcome
 * checked against the stub node's shared state. The helpers chain: OpenNftTab closes the notice
 * popup and returns the loaded tab, OpenDetails taps the first asset and hands back both the
 * details page and that asset, and OpenTransfer fills in a recipient and presses Transfer.
 * OwnedAssets and OwnerOf read the server state under its lock, so each assertion sees one
 * consistent snapshot while the app's requests may be changing it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AndroidHost;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.NFT.AtomicAssets.Dtos;
using GaldeVo.WaxWallet.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace GaldeVo.WaxWallet.Tests
{
    public class NftTests
    {
        /// <summary>
        /// Private key paired with walletalice1 in the ReturningUser tuples of most tests here;
        /// internal, so it is visible to other classes in this assembly.
        /// </summary>
        internal const string AliceKey = "5JuKLEAcJsiVEynMKpPF6uFA9sStBrxTX4Mhia8dnThoTgpghR8";

        [Fact]
        public void NftTabListsTheAccountsAssetsWithImagesReloadsOnPullAndShowsTheEmptyState()
        {
            using (var user = new ReturningUser(("walletalice1", AliceKey)))
            {
                var nft = OpenNftTab(user.App);
                // The tab's list must match the stub's owned assets by name and in the same order,
                // because Assert.Equal on sequences compares element by element.
                Assert.Equal(OwnedAssets("walletalice1").Select(n => n.name), nft.ViewModel.Assets.Select(a => a.Name));
                // Each asset's ImgUrl is loaded through the Android image loader; a null result
                // for any one asset fails the whole check.
                Assert.All(nft.ViewModel.Assets, a => Assert.NotNull(new Xamarin.Forms.Platform.Android.ImageLoaderSourceHandler().LoadImageAsync(ImageSource.FromUri(new Uri(a.ImgUrl)), null).Result));

                // Keeps the current collection reference, so the wait below can treat a different
                // instance as proof that the refresh replaced the list.
                var loaded = nft.ViewModel.Assets;
                // SendRefreshing plays the pull-to-refresh gesture, run on the UI thread like
                // every other view change in these tests.
                user.App.RunOnUi(() => ((IListViewController)nft.FindByName<ListView>("assetsList")).SendRefreshing());
                Assert.True(user.App.WaitFor(() => nft.ViewModel.Assets != loaded && !nft.ViewModel.IsRefreshing, AppFixture.Timeout));
            }
            // A second returning user, for whom the test expects the no-items image to be visible
            // and the asset list hidden.
            using (var user = new ReturningUser(("walletcarol1", "5JCRUAttVn7oyoTGTwep7PWxgffwNMo45Qw21cuy8pRa6C2xr21")))
            {
                var nft = OpenNftTab(user.App);
                Assert.True(user.App.RunOnUi(() => nft.FindByName<Image>("noItemsImage").IsVisible && !nft.FindByName<ListView>("assetsList").IsVisible));
            }
        }

        [Fact]
        public void TappedAssetShowsItsDetailsAndViewOnExplorerOpensItsAddress()
        {
            using (var user = new ReturningUser(("walletalice1", AliceKey)))
            {
                var app = user.App;
                var details = OpenDetails(app, OpenNftTab(app), out var asset);
                // ItemsSource is read and copied with ToList inside RunOnUi, so the enumeration
                // never runs off the UI thread.
                var rows = app.RunOnUi(() => ((IEnumerable<Stats>)details.FindByName<ListView>("nftDetailsList").ItemsSource).Select(s => s.Value).ToList());
                // Only the first three rows are fixed: contract, asset id and owner, in that
                // order; later rows are not checked.
                Assert.Equal(new[] { "atomicassets", asset.Asset_Id.ToString(), "walletalice1" }, rows.Take(3));
                // Polled until the image's Source is a StreamImageSource, meaning the page has set
                // the loaded picture as a stream.
                Assert.True(app.WaitFor(() => app.RunOnUi(() => details.FindByName<Image>("assetImage").Source is StreamImageSource), AppFixture.Timeout));

                // Single fails if no button, or more than one, carries the text Explorer.
                app.RunOnUi(() => details.Descendants().OfType<Button>().Single(b => b.Text == "Explorer").SendClicked());
                // The expected address is the explorer's asset path followed by the asset id,
                // found among the URIs the app asked to open.
                Assert.Contains(new Uri("https://wax.atomichub.io/explorer/asset/" + asset.Asset_Id), app.OpenedUris);
            }
        }

        [Fact]
        public void TransferredAssetGoesToTheRecipientAndLeavesTheListOnRefresh()
        {
            using (var user = new ReturningUser(("walletalice1", AliceKey)))
            {
                var app = user.App;
                var nft = OpenNftTab(app);
                // asset is bound by OpenDetails' out parameter before OpenTransfer runs, so it
                // names the asset being sent.
                OpenTransfer(app, OpenDetails(app, nft, out var asset), "walletbob111");

                // On timeout the message names whatever screen is on top instead of the completion
                // popup.
                Assert.True(app.WaitFor(() => app.Screen is Popup_TransferNft_CompleteMessage, AppFixture.Timeout), $"shown: {app.Screen}");
                // Ownership is read from the stub's state, so this confirms the transfer reached
                // the node and not just the UI.
                Assert.Equal("walletbob111", OwnerOf(asset));
                app.RunOnUi(() => app.Screen.FindByName<Button>("okBtn").SendClicked());
                Assert.True(app.WaitFor(() => app.Screen is Home, AppFixture.Timeout), $"shown: {app.Screen}");

                // The same Home_NFT instance is refreshed after returning Home; the wait needs the
                // refresh finished and the sent asset gone.
                app.RunOnUi(() => ((IListViewController)nft.FindByName<ListView>("assetsList")).SendRefreshing());
                Assert.True(app.WaitFor(() => !nft.ViewModel.IsRefreshing && nft.ViewModel.Assets.All(a => a.Asset_Id != asset.Asset_Id), AppFixture.Timeout));
            }
        }

        [Fact]
        public void TransferToAnUnknownAccountShowsTheMessageAndKeepsTheAsset()
        {
            using (var user = new ReturningUser(("walletalice1", AliceKey)))
            {
                var app = user.App;
                OpenTransfer(app, OpenDetails(app, OpenNftTab(app), out var asset), "nosuchacct1");

                AlertArguments alert = null;
                // The assignment inside the lambda keeps the alert found on the successful poll so
                // its message can be checked afterwards.
                Assert.True(app.WaitFor(() => (alert = app.Dialogs.OfType<AlertArguments>().FirstOrDefault()) != null, AppFixture.Timeout));
                Assert.Equal("Account does not exists!", alert.Message);
                // Answering the alert completes the app's pending DisplayAlert; the owner check
                // then shows the asset did not move.
                alert.SetResult(false);
                Assert.Equal("walletalice1", OwnerOf(asset));
            }
        }

        [Fact]
        public void TransferErrorsWithoutDetailsOrAJsonBodyShowAnAlertAndEndTheBusyState()
        {
            using (var user = new ReturningUser(("walletalice1", AliceKey)))
            {
                var app = user.App;
                var details = OpenDetails(app, OpenNftTab(app), out var asset);
                TransferNFT transfer = null;
                // Three node failures: a JSON error with an empty details array, one with no
                // details at all, and a plain-text 502; each row pairs the HTTP status and body
                // with the alert text expected for it.
                foreach (var (status, body, message) in new[] { (500, "{\"error\":{\"code\":1,\"what\":\"transfer refused\",\"details\":[]}}", "transfer refused"),
                    (500, "{\"error\":{\"code\":1,\"what\":\"transfer refused\"}}", "transfer refused"), (502, "Bad Gateway", "Error messsage Code: 502\nMessage: Bad Gateway") })
                    using (new FailingNode("/v1/chain/push_transaction", status, body))
                    {
                        // The first round reaches the transfer page through OpenTransfer; later
                        // rounds stay on that page and press Transfer again.
                        if (transfer == null)
                            OpenTransfer(app, details, "walletbob111");
                        else
                            app.RunOnUi(() => transfer.FindByName<Button>("TransferBtn").SendClicked());
                        // Re-read each round; app.Page is expected to still be the transfer page
                        // after a failed push.
                        transfer = (TransferNFT)app.Page;
                        AlertArguments alert = null;
                        // Both conditions are required, so a busy flag left set after the failure
                        // fails the test even when the alert appeared.
                        Assert.True(app.WaitFor(() => (alert = app.Dialogs.OfType<AlertArguments>().FirstOrDefault()) != null && !transfer.ViewModel.IsBusy, AppFixture.Timeout));
                        Assert.Equal(message, alert.Message);
                        // Answered so the app's pending DisplayAlert completes before the next
                        // failure is injected.
                        alert.SetResult(true);
                    }
                Assert.Equal("walletalice1", OwnerOf(asset));
            }
        }

        /// <summary>
        /// Taps the NFT tab, closes the notice popup with its only button, then waits until Home is
        /// on top again, the Home_NFT view sits in the tabs grid and its first load has finished;
        /// the IsRefreshing check keeps callers from reading a half-loaded Assets, and nft is
        /// assigned inside the wait so the caller gets the view found on the successful poll.
        /// </summary>
        static Home_NFT OpenNftTab(AppHandle app)
        {
            var home = (Home)app.Page;
            ReturningUser.Tap(app, home.FindByName<View>("nftTab"));
            // The tab's tap also shows the NFT notice: the user closes it.
            Assert.True(app.WaitFor(() => app.Screen is Popup_NFT_Notification, AppFixture.Timeout), $"shown: {app.Screen}");
            app.RunOnUi(() => app.Screen.Descendants().OfType<Button>().Single().SendClicked());
            Home_NFT nft = null;
            Assert.True(app.WaitFor(() => app.Screen is Home && (nft = app.RunOnUi(() => home.FindByName<Grid>("tabs").Children.OfType<Home_NFT>().FirstOrDefault())) != null
                && !nft.ViewModel.IsRefreshing, AppFixture.Timeout), $"shown: {app.Screen}");
            return nft;
        }

        /// <summary>
        /// Takes the first listed asset and taps row 0, so the out asset and the opened page
        /// describe the same item.
        /// </summary>
        static NFT_Details OpenDetails(AppHandle app, Home_NFT nft, out AssetDto asset)
        {
            asset = nft.ViewModel.Assets.First();
            app.RunOnUi(() => nft.FindByName<ListView>("assetsList").NotifyRowTapped(0, null));
            Assert.True(app.WaitFor(() => app.Page is NFT_Details, AppFixture.Timeout), $"shown: {app.Page}");
            return (NFT_Details)app.Page;
        }

        /// <summary>
        /// Leaves the app wherever the press leads; each caller waits for its own outcome.
        /// </summary>
        static void OpenTransfer(AppHandle app, NFT_Details details, string recipient)
        {
            ReturningUser.Tap(app, details.FindByName<View>("transferBtn"));
            Assert.True(app.WaitFor(() => app.Page is TransferNFT, AppFixture.Timeout), $"shown: {app.Page}");
            var transfer = (TransferNFT)app.Page;
            app.RunOnUi(() => transfer.FindByName<Entry>("RecipientAccountTxt").Text = recipient);
            app.RunOnUi(() => transfer.FindByName<Button>("TransferBtn").SendClicked());
        }

        static List<Servers.NftState> OwnedAssets(string owner)
        {
            // Filters the stub's NFT list under the state's lock and copies it with ToList before
            // the lock is released.
            lock (AppFixture.Servers.State.Lock)
                return AppFixture.Servers.State.nfts.Where(n => n.owner == owner).ToList();
        }

        static string OwnerOf(AssetDto asset)
        {
            // Asset ids are compared as strings; Single throws if the id is missing or appears
            // twice in the stub.
            lock (AppFixture.Servers.State.Lock)
                return AppFixture.Servers.State.nfts.Single(n => n.asset_id == asset.Asset_Id.ToString()).owner;
        }
    }
}
