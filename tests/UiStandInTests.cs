// Issue 6: the UI stand-ins the jobs rest on (popup stack, popup menu, QR image), through the app's own pages.
// Each test stores the accounts it needs in place of those stored before, and puts those back at the end.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using AndroidHost;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels;
using GaldeVo.WaxWallet.Views;
using StbImageSharp;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using ZXing;

namespace GaldeVo.WaxWallet.Tests
{
    public class UiStandInTests : IDisposable
    {
        const string Pin = "123456";
        readonly AccountModel[] storedBefore;
        AccountModel returning;

        public UiStandInTests()
        {
            AppFixture.Launch();
            storedBefore = App.Database.GeAccountsAsync().Result.ToArray();
            App.Database.DeleteAllAccountsAsync().Wait();
        }

        public void Dispose()
        {
            App.Database.DeleteAllAccountsAsync().Wait();
            if (returning != null)
                Xamarin.Essentials.SecureStorage.Remove($"AccountId_{returning.ID}");
            using (var database = new SQLite.SQLiteConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GaldeVo_AccountDB.db3")))
                database.InsertAll(storedBefore, "OR REPLACE");
        }

        // walletcarol1 stored with its PIN and key; the app launched and the PIN typed, so Home is shown.
        AppHandle LaunchReturningUser()
        {
            returning = new AccountModel { AccountName = "walletcarol1", Pin = Pin, PrivateKey = "5JCRUAttVn7oyoTGTwep7PWxgffwNMo45Qw21cuy8pRa6C2xr21" };
            returning.SecurePin();
            App.Database.SaveSaveAsync(returning).Wait();
            returning.SavePrivateKey().Wait();
            var app = AppFixture.Launch();
            Assert.True(app.WaitFor(() => app.Page is SetaPin, AppFixture.Timeout), $"shown: {app.Page}");
            foreach (var digit in Pin)
                app.RunOnUi(() => app.Page.Descendants().OfType<Button>().First(b => b.Text == digit.ToString()).SendClicked());
            Assert.True(app.WaitFor(() => app.Page is Home, AppFixture.Timeout), $"shown: {app.Page}");
            return app;
        }

        [Fact]
        public void CreateAccountListIsAPopupThatABackgroundTapOrAnOptionCloses()
        {
            var app = AppFixture.Launch();
            Assert.True(app.WaitFor(() => app.Page is ExternalSignin, AppFixture.Timeout), $"shown: {app.Page}");
            var buttons = app.RunOnUi(() => app.Page.Descendants().OfType<Button>().Where(b => b.Text == SharedTranslator.GetText("CreateNewAccount") || b.Text == SharedTranslator.GetText("ImportAccount")).ToList());
            app.RunOnUi(() => buttons.ForEach(b => b.SendClicked()));
            Assert.True(app.WaitFor(() => app.Popups.Count == 2, AppFixture.Timeout));
            Assert.IsType<Popup_CreateAccountList>(app.Popups[0]);

            app.RunOnUi(() => app.Popups.Last().SendBackgroundClick());
            Assert.True(app.WaitFor(() => app.Popups.Count == 1, AppFixture.Timeout));
            Assert.IsType<Popup_CreateAccountList>(app.Screen);

            app.RunOnUi(() => app.Popups[0].FindByName<ListView>("createOptions").NotifyRowTapped(0, null));
            Assert.True(app.WaitFor(() => app.Popups.Count == 0 && app.Page is SetaPin, AppFixture.Timeout), $"shown: {app.Screen}");
        }

        [Fact]
        public void HomeMenuOffersItsItemAndItsTapOpensTheExplorer()
        {
            var app = LaunchReturningUser();
            var menu = ((HomeViewModel)app.Page.BindingContext).Popup;
            app.RunOnUi(() => app.Page.FindByName<Button>("toWebsite").SendClicked());
            Assert.True(menu.IsShown);
            Assert.Equal(new[] { SharedTranslator.GetText("Recent_M") }, menu.ItemsSource.Cast<string>());

            app.RunOnUi(() => menu.SelectItem(SharedTranslator.GetText("Recent_M")));
            Assert.Contains(new Uri(App.CurrentBlockchainExplorer + "walletcarol1"), app.OpenedUris);
        }

        [Fact]
        public void ReceiveBarcodeShowsTheAccountNameAsAQrCode()
        {
            var app = LaunchReturningUser();
            app.RunOnUi(() => app.Page.FindByName<Button>("shareBarCodeBtn").SendClicked());
            Assert.True(app.WaitFor(() => app.Page is ReceiveBarcode, AppFixture.Timeout), $"shown: {app.Page}");
            var source = (StreamImageSource)app.Page.FindByName<Image>("accountBarcode").Source;
            var image = ImageResult.FromStream(source.Stream(CancellationToken.None).Result, ColorComponents.RedGreenBlueAlpha);
            var decoded = new BarcodeReaderGeneric().Decode(new RGBLuminanceSource(image.Data, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGBA32));
            Assert.Equal("walletcarol1", decoded.Text);
            app.RunOnUiAsync(() => app.Page.Navigation.PopModalAsync()).Wait();
        }
    }
}
