using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels;
using GaldeVo.WaxWallet.Views;
using AndroidHost;
using GaldeVo.WaxWallet.Constants;
using RendaNo.Wallet.EosSdk;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace GaldeVo.WaxWallet.Tests
{
    // Send WAX, and the wallet's history and details, driven from Wallet_Details as a returning user reaches it.
    public class SendTests
    {
        const string Sender = "walletalice1";
        const string SenderKey = "5JuKLEAcJsiVEynMKpPF6uFA9sStBrxTX4Mhia8dnThoTgpghR8";
        const string Recipient = "walletcarol1";
        const string RecipientKey = "5JCRUAttVn7oyoTGTwep7PWxgffwNMo45Qw21cuy8pRa6C2xr21";

        [Fact]
        public void SendWaxMovesTheAmountAndOkReturnsToTheWallet()
        {
            WithWalletDetails((app, details) =>
            {
                var before = (Balance(Sender), Balance(Recipient));
                var vm = EnterRecipient(app, details, Recipient);
                Assert.True(app.WaitFor(() => app.Page is CreateTransaction_Amount, AppFixture.Timeout), $"shown: {app.Page} {Dialogs(app)}");
                foreach (var key in new[] { "1", ".", "5" })
                    Press(app, app.Page, key);
                double usd;
                lock (AppFixture.Servers.State.Lock)
                    usd = AppFixture.Servers.State.prices["WAX"]["USD"];
                Assert.Equal("$" + (1.5 * usd).ToString(CultureInfo.InvariantCulture), vm.PriceTextDisplayed);
                app.RunOnUi(() => ((IButtonController)Find<Button>(app.Page).First(b => b.Command == vm.EnterAmountCommand)).SendClicked());
                Assert.True(app.WaitFor(() => app.Page is CreateTransaction_ConfirmAndSend, AppFixture.Timeout), $"shown: {app.Page} {Toasts()}");
                var memo = "send test " + Guid.NewGuid().ToString("N");
                app.RunOnUi(() => Find<Editor>(app.Page).First().Text = memo);
                app.RunOnUi(() => ((IButtonController)Find<Button>(app.Page).First(b => b.Command == vm.ConfirmCommand)).SendClicked());
                Assert.True(app.WaitFor(() => app.Screen is Popup_CreateTransaction_CompleteMessage, AppFixture.Timeout), $"shown: {app.Screen} {Dialogs(app)}");
                var message = app.RunOnUi(() => app.Screen.FindByName<Label>("messageSummary").Text);
                Assert.Contains("1.5", message);
                Assert.Contains(Recipient, message);
                Assert.Equal((before.Item1 - 1.5m, before.Item2 + 1.5m), (Balance(Sender), Balance(Recipient)));
                lock (AppFixture.Servers.State.Lock)
                    Assert.Contains(AppFixture.Servers.State.history, row => (string)row.act["data"]?["memo"] == memo);

                app.RunOnUi(() => ((IButtonController)app.Screen.FindByName<Button>("okBtn")).SendClicked());
                Assert.True(app.WaitFor(() => app.Popups.Count == 0 && app.Page == details, AppFixture.Timeout), $"shown: {app.Screen}");
            });
        }

        [Fact]
        public void HistoryListsTransfersNewestFirstPagesRefreshesAndShowsDetails()
        {
            var memos = Enumerable.Range(0, 21).Select(i => $"history test {i} {Guid.NewGuid():N}").ToList();
            Assert.True(EosClient.Init(SenderKey, AppFixture.Servers.Url, ConstantsManager.MAIN_CHAIN_ID));
            foreach (var memo in memos)
                EosClient.CreateTransaction(Sender, Recipient, "0.00010000 WAX", memo).Wait();
            memos.Reverse();
            WithWalletDetails((app, details) =>
            {
                var view = app.RunOnUi(() => Find<Wallet_Details_TransactionsList>(details).Single());
                var list = view.FindByName<ListView>("createOptions");
                Func<List<Transaction>> shown = () => app.RunOnUi(() => ((IEnumerable<Transaction>)list.ItemsSource)?.ToList() ?? new List<Transaction>());
                Assert.True(app.WaitFor(() => shown().Count > 0, AppFixture.Timeout));
                Assert.Equal(memos.Take(20), shown().Select(t => t.Memo));

                app.RunOnUi(() => ((IListViewController)list).SendCellAppearing(list.TemplatedItems[19]));
                Assert.True(app.WaitFor(() => shown().Count > 20, AppFixture.Timeout));
                Assert.Equal(memos, shown().Take(21).Select(t => t.Memo));

                EosClient.Init(RecipientKey, AppFixture.Servers.Url, ConstantsManager.MAIN_CHAIN_ID);
                var received = "refresh test " + Guid.NewGuid().ToString("N");
                EosClient.CreateTransaction(Recipient, Sender, "0.00010000 WAX", received).Wait();
                app.RunOnUi(() => ((IListViewController)list).SendRefreshing());
                Assert.True(app.WaitFor(() => shown()[0].Memo == received, AppFixture.Timeout));

                app.RunOnUi(() => list.NotifyRowTapped(1, null));
                Assert.True(app.WaitFor(() => app.Screen is Popup_Wallet_Details_TransactionDetails, AppFixture.Timeout), $"shown: {app.Screen}");
            });
        }

        static CreateTransactionViewModel EnterRecipient(AppHandle app, Wallet_Details details, string recipient)
        {
            var send = details.FindByName<Frame>("sendBtn");
            app.RunOnUi(() => ((TapGestureRecognizer)send.GestureRecognizers[0]).SendTapped(send));
            Assert.True(app.WaitFor(() => app.Page is CreateTransaction_EnterRecipient, AppFixture.Timeout), $"shown: {app.Page}");
            var page = app.Page;
            app.RunOnUi(() => page.FindByName<Entry>("RecipientAccountTxt").Text = recipient);
            app.RunOnUi(() => ((IButtonController)page.FindByName<Button>("NextBtn")).SendClicked());
            return (CreateTransactionViewModel)page.BindingContext;
        }

        static decimal Balance(string account)
        {
            lock (AppFixture.Servers.State.Lock)
                return decimal.Parse(AppFixture.Servers.State.FindBalance("eosio.token", account, "WAX").quantity.Split(' ')[0], CultureInfo.InvariantCulture);
        }

        static string Dialogs(AppHandle app) => string.Join(" | ", app.Dialogs.OfType<AlertArguments>().Select(a => a.Title + ": " + a.Message));

        static string Toasts() => string.Join(" | ", Plugin.Toast.CrossToastPopUp.DeviceToasts);

        // Stores the sender as a returning user (PIN 123456), unlocks, opens the WAX wallet from Home's list, runs the
        // test, then removes what it stored.
        static void WithWalletDetails(Action<AppHandle, Wallet_Details> test)
        {
            AppFixture.Launch();
            var stored = App.Database.GeAccountsAsync().Result;
            App.Database.DeleteAllAccountsAsync().Wait();
            var account = new AccountModel { AccountName = Sender, Pin = "123456", PrivateKey = SenderKey };
            account.SecurePin();
            App.Database.SaveSaveAsync(account).Wait();
            account.SavePrivateKey().Wait();
            try
            {
                var app = AppFixture.Launch();
                Assert.True(app.WaitFor(() => app.Page is SetaPin, AppFixture.Timeout), $"shown: {app.Page}");
                var pin = app.Page;
                foreach (var digit in "123456")
                    Press(app, pin, digit.ToString());
                Assert.True(app.WaitFor(() => app.Page is Home, AppFixture.Timeout), $"shown: {app.Page}");
                var list = app.RunOnUi(() => Find<ListView>(app.Page).First(l => l.Parent?.Parent is Home_WallteList));
                Assert.True(app.WaitFor(() => app.RunOnUi(() => ((List<Wallet>)list.ItemsSource)[0].Balance > 0), AppFixture.Timeout));
                app.RunOnUi(() => list.NotifyRowTapped(0, null));
                Assert.True(app.WaitFor(() => app.Page is Wallet_Details, AppFixture.Timeout), $"shown: {app.Page}");
                test(app, (Wallet_Details)app.Page);
            }
            finally
            {
                App.Database.DeleteAccountAsync(account).Wait();
                Xamarin.Essentials.SecureStorage.Remove(string.Format(Settings.UserPasscodeKey, account.ID));
                using (var database = new SQLite.SQLiteConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GaldeVo_AccountDB.db3")))
                    database.InsertAll(stored, "OR REPLACE");
            }
        }

        static void Press(AppHandle app, Element page, string text)
        {
            app.RunOnUi(() => ((IButtonController)Find<Button>(page).First(b => b.Text == text)).SendClicked());
        }

        static IEnumerable<T> Find<T>(Element element) where T : Element
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                if (child is T found)
                    yield return found;
                foreach (var inner in Find<T>(child))
                    yield return inner;
            }
        }
    }
}
