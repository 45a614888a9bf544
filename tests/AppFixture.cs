using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AndroidHost;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Views;
using Servers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

// The app's statics (Application.Current, App's databases, EosClient) live for the process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GaldeVo.WaxWallet.Tests
{
    // Launches the app through the host stand-in, pointed at the replacement servers (started once, on a free port of
    // 127.0.0.1), on one device folder for the whole run (the app keeps the storage it first opens for the process).
    public static class AppFixture
    {
        static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "waxwallet-tests-" + Guid.NewGuid().ToString("N"));

        static readonly Lazy<ServerHost> LazyServers = new Lazy<ServerHost>(() => ServerHost.Start("http://127.0.0.1:0"));

        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        public static ServerHost Servers => LazyServers.Value;

        public static AppHandle Launch()
        {
            return Host.Launch(new HostOptions { DataFolder = DataFolder, Servers = Servers.Url });
        }

        // Waits for an alert with the message and the view model no longer busy, then answers the open alerts.
        public static void AlertShown(AppHandle app, ViewModels.Core.BaseViewModel viewModel, string message)
        {
            Assert.True(app.WaitFor(() => app.Dialogs.OfType<AlertArguments>().Any(a => a.Message == message) && !viewModel.IsBusy, Timeout),
                string.Join(" | ", app.Dialogs.OfType<AlertArguments>().Select(a => a.Message)));
            app.RunOnUi(() => app.Dialogs.OfType<AlertArguments>().ToList().ForEach(a => a.SetResult(false)));
        }

        // Taps while the node holds its answers (the test holds the servers' state): whether the main thread still answers.
        public static bool MainThreadFreeWhileTheNodeWaits(AppHandle app, Action tap)
        {
            lock (Servers.State.Lock)
            {
                app.RunOnUiAsync(() => { tap(); return System.Threading.Tasks.Task.CompletedTask; });
                System.Threading.Thread.Sleep(1000);
                return app.RunOnUiAsync(() => System.Threading.Tasks.Task.CompletedTask).Wait(TimeSpan.FromSeconds(2));
            }
        }
    }

    // A returning user whose stored accounts (the first is the active one) are those given, stored as the app's import
    // stores them, unlocks with the PIN on SetaPin and lands on Home. The accounts stored before are put aside meanwhile
    // and stored back on Dispose.
    public sealed class ReturningUser : IDisposable
    {
        public const string Pin = "123456";

        readonly List<AccountModel> before;

        public List<AccountModel> Accounts { get; } = new List<AccountModel>();

        public AppHandle App { get; private set; }

        public Home Home => (Home)App.Page;

        public ReturningUser(params (string Name, string Key)[] accounts)
        {
            AppFixture.Launch();
            before = WaxWallet.App.Database.GeAccountsAsync().Result;
            WaxWallet.App.Database.DeleteAllAccountsAsync().Wait();
            try
            {
                foreach (var (name, key) in accounts)
                {
                    var account = new AccountModel { AccountName = name, BlockChainType = Enums.BlockChainType.Wax, PrivateKey = key, PublicKey = EosSharp.Core.Helpers.CryptoHelper.PrivKeyStringToPubKeyString(key), SecuredPin = StringHelper.StringSha256Hash(Pin) };
                    WaxWallet.App.Database.SaveSaveAsync(account).Wait();
                    account.SavePrivateKey().Wait();
                    Accounts.Add(account);
                }
                Unlock();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        // Launches the app again, as the user reopens it, and types the PIN.
        public Home Unlock()
        {
            App = AppFixture.Launch();
            Assert.True(App.WaitFor(() => App.Page is SetaPin, AppFixture.Timeout), $"shown: {App.Page}");
            foreach (var digit in Pin)
                App.RunOnUi(() => App.Page.Descendants().OfType<Button>().First(key => key.Text == digit.ToString()).SendClicked());
            Assert.True(App.WaitFor(() => App.Page is Home, AppFixture.Timeout), $"shown: {App.Page}");
            return Home;
        }

        // A finger's tap on a view: each of its tap recognizers fires.
        public static void Tap(AppHandle app, View view) =>
            app.RunOnUi(() => view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(tap => tap.SendTapped(view)));

        public void Dispose()
        {
            foreach (var account in Accounts)
                Xamarin.Essentials.SecureStorage.Remove($"AccountId_{account.ID}");
            WaxWallet.App.Database.DeleteAllAccountsAsync().Wait();
            // The rows go back under their IDs, which name their keys in SecureStorage.
            using (var database = new SQLite.SQLiteConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GaldeVo_AccountDB.db3")))
                foreach (var account in before)
                    database.InsertOrReplace(account);
        }
    }
}
