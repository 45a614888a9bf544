using System.Reflection;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Views;
using Xunit;

namespace GaldeVo.WaxWallet.Tests
{
    public class StartTests
    {
        [Fact]
        public void NewUserSeesExternalSigninAndReturningUserSeesSetaPin()
        {
            AppFixture.Launch();
            App.Database.DeleteAllAccountsAsync().Wait();

            var app = AppFixture.Launch();
            Assert.True(app.WaitFor(() => app.Page is ExternalSignin, AppFixture.Timeout), $"shown: {app.Page}");

            App.Database.SaveSaveAsync(new AccountModel { AccountName = "returninguser" }).Wait();
            app = AppFixture.Launch();
            Assert.True(app.WaitFor(() => app.Page is SetaPin, AppFixture.Timeout), $"shown: {app.Page}");
        }

        [Fact]
        public void AnUnreadableAccountDatabaseIsReportedAndOpensExternalSignin()
        {
            AppFixture.Launch();
            var reported = Firebase.Crashlytics.FirebaseCrashlytics.DeviceExceptions.Count;
            // The accounts table is put aside on the app's connection, so the app's read of the accounts fails.
            var database = (SQLite.SQLiteAsyncConnection)typeof(Database.AccountDb).GetField("database", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(App.Database);
            database.ExecuteAsync("ALTER TABLE Accounts RENAME TO AccountsAside").Wait();
            try
            {
                var app = AppFixture.Launch();
                Assert.True(app.WaitFor(() => app.Page is ExternalSignin, AppFixture.Timeout), $"shown: {app.Page}");
                Assert.True(Firebase.Crashlytics.FirebaseCrashlytics.DeviceExceptions.Count > reported);
            }
            finally
            {
                database.ExecuteAsync("ALTER TABLE AccountsAside RENAME TO Accounts").Wait();
            }
        }
    }
}
