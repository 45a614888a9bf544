// The popup stack that the pages rest on, driven through the app's own pages (the popup menu and the QR image are
// covered by HomeTests' explorer link and receive tests).
// Each test stores the accounts it needs in place of those stored before, and puts those back at the end.
using System;
using System.IO;
using System.Linq;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace GaldeVo.WaxWallet.Tests
{
    public class UiStandInTests : IDisposable
    {
        readonly AccountModel[] storedBefore;

        public UiStandInTests()
        {
            AppFixture.Launch();
            storedBefore = App.Database.GeAccountsAsync().Result.ToArray();
            App.Database.DeleteAllAccountsAsync().Wait();
        }

        public void Dispose()
        {
            App.Database.DeleteAllAccountsAsync().Wait();
            using (var database = new SQLite.SQLiteConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GaldeVo_AccountDB.db3")))
                database.InsertAll(storedBefore, "OR REPLACE");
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
    }
}
