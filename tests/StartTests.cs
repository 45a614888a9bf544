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
    }
}
