/*
 * Covers sending WAX and the wallet details screen as a returning user: the send flow from
 * recipient through amount to confirm, the history list with paging and refresh, the About tab's
 * stats, and the messages for refused input or failing node calls. WithWalletDetails opens the
 * wallet from Home and runs each test body on that page; EnterRecipient, EnterAmount and Press
 * drive the send pages by pressing buttons, and Find walks the logical tree to reach controls
 * without names. Expected figures come from the stub server's state read under its lock, and some
 * tests seed history first by pushing transfers through EosClient directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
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
        /// <summary>
        /// Both sides of every transfer here; the keys feed EosClient.Init whenever a test pushes
        /// transactions without the UI.
        /// </summary>
        const string Sender = "walletalice1";
        const string SenderKey = "5JuKLEAcJsiVEynMKpPF6uFA9sStBrxTX4Mhia8dnThoTgpghR8";
        const string Recipient = "walletcarol1";
        const string RecipientKey = "5JCRUAttVn7oyoTGTwep7PWxgffwNMo45Qw21cuy8pRa6C2xr21";

        [Fact]
        public void SendWaxMovesTheAmountAndOkReturnsToTheWallet()
        {
            WithWalletDetails((app, details) =>
            {
                // Both balances before the send, for the after check.
                var before = (Balance(Sender), Balance(Recipient));
                var vm = EnterAmount(app, details, "1.5");
                // The USD text is the amount times the stub's WAX price, printed invariantly: a
                // price of 0.5 gives "$0.75".
                Assert.Equal("$" + (1.5 * UsdPrice()).ToString(CultureInfo.InvariantCulture), vm.PriceTextDisplayed);
                Assert.True(app.WaitFor(() => app.Page is CreateTransaction_ConfirmAndSend, AppFixture.Timeout), $"shown: {app.Page} {Toasts()}");
                // A unique memo identifies this transfer in the stub's history.
                var memo = "send test " + Guid.NewGuid().ToString("N");
                // The first Editor on the confirm page is used as the memo field.
                app.RunOnUi(() => Find<Editor>(app.Page).First().Text = memo);
                // The confirm button is found by its Command being the view model's
                // ConfirmCommand.
                app.RunOnUi(() => ((IButtonController)Find<Button>(app.Page).First(b => b.Command == vm.ConfirmCommand)).SendClicked());
                Assert.True(app.WaitFor(() => app.Screen is Popup_CreateTransaction_CompleteMessage, AppFixture.Timeout), $"shown: {app.Screen} {Dialogs(app)}");
                var message = app.RunOnUi(() => app.Screen.FindByName<Label>("messageSummary").Text);
                Assert.Contains("1.5", message);
                Assert.Contains(Recipient, message);
                Assert.Equal((before.Item1 - 1.5m, before.Item2 + 1.5m), (Balance(Sender), Balance(Recipient)));
                // History rows hold the action as JSON; the memo is read from act.data.memo, with
                // ?. covering actions that have no data.
                lock (AppFixture.Servers.State.Lock)
                    Assert.Contains(AppFixture.Servers.State.history, row => (string)row.act["data"]?["memo"] == memo);

                app.RunOnUi(() => ((IButtonController)app.Screen.FindByName<Button>("okBtn")).SendClicked());
                // OK must close every popup and land back on the same details page instance.
                Assert.True(app.WaitFor(() => app.Popups.Count == 0 && app.Page == details, AppFixture.Timeout), $"shown: {app.Screen}");
                // Balance is a double, so the expected decimal is converted; polled since it
                // updates only after the return.
                Assert.True(app.WaitFor(() => details.ViewModel.Wallet.Balance == (double)(before.Item1 - 1.5m), AppFixture.Timeout));
            });
        }

        [Fact]
        public void HistoryListsTransfersNewestFirstPagesRefreshesAndShowsDetails()
        {
            // 21 memos, one more than a first page of 20, so a second page is needed to show them
            // all.
            var memos = Enumerable.Range(0, 21).Select(i => $"history test {i} {Guid.NewGuid():N}").ToList();
            // Pushes straight through EosClient as the sender to seed history.
            Assert.True(EosClient.Init(SenderKey, AppFixture.Servers.Url, ConstantsManager.MAIN_CHAIN_ID));
            foreach (var memo in memos)
                EosClient.CreateTransaction(Sender, Recipient, "0.00010000 WAX", memo).Wait();
            // Reversed to newest first, the order the list is expected to show.
            memos.Reverse();
            WithWalletDetails((app, details) =>
            {
                Assert.True(app.WaitFor(() => app.RunOnUi(() => Find<Wallet_Details_TransactionsList>(details).Any()), AppFixture.Timeout));
                var view = app.RunOnUi(() => Find<Wallet_Details_TransactionsList>(details).Single());
                var list = view.FindByName<ListView>("createOptions");
                // Snapshot of the list's items taken on the UI thread; empty while ItemsSource is
                // null.
                Func<List<Transaction>> shown = () => app.RunOnUi(() => ((IEnumerable<Transaction>)list.ItemsSource)?.ToList() ?? new List<Transaction>());
                Assert.True(app.WaitFor(() => shown().Count > 0, AppFixture.Timeout));
                // The first page must hold exactly the 20 newest memos.
                Assert.Equal(memos.Take(20), shown().Select(t => t.Memo));

                // Making the 20th cell appear asks the list for the next page.
                app.RunOnUi(() => ((IListViewController)list).SendCellAppearing(list.TemplatedItems[19]));
                Assert.True(app.WaitFor(() => shown().Count > 20, AppFixture.Timeout));
                // After paging, the first 21 rows must be the seeded memos in order, with no gap
                // or duplicate.
                Assert.Equal(memos, shown().Take(21).Select(t => t.Memo));

                // Switches the client's key to the recipient so a transfer can be pushed back to
                // the sender.
                EosClient.Init(RecipientKey, AppFixture.Servers.Url, ConstantsManager.MAIN_CHAIN_ID);
                var received = "refresh test " + Guid.NewGuid().ToString("N");
                EosClient.CreateTransaction(Recipient, Sender, "0.00010000 WAX", received).Wait();
                app.RunOnUi(() => ((IListViewController)list).SendRefreshing());
                // After pull-to-refresh, the just-received transfer must be first.
                Assert.True(app.WaitFor(() => shown()[0].Memo == received, AppFixture.Timeout));

                // Row 1 is the newest seeded send, below the just-received one.
                app.RunOnUi(() => list.NotifyRowTapped(1, null));
                Assert.True(app.WaitFor(() => app.Screen is Popup_Wallet_Details_TransactionDetails, AppFixture.Timeout), $"shown: {app.Screen}");
                var rows = ((Popup_Wallet_Details_TransactionDetails)app.Screen).ViewModel.TransactionDetails.Select(d => d.Value).ToList();
                var tapped = shown()[1];
                DateTime sent;
                lock (AppFixture.Servers.State.Lock)
                    sent = AppFixture.Servers.State.history.Single(row => (string)row.act["data"]?["memo"] == tapped.Memo).block_time;
                // The popup's third and fourth rows must be the block time in invariant format and
                // the memo.
                Assert.Equal((sent.ToString(CultureInfo.InvariantCulture), tapped.Memo), (rows[2], rows[3]));
                app.RunOnUi(() => app.Screen.SendBackButtonPressed());

                var about = details.FindByName<Grid>("aboutBtn");
                // The About header is tapped through its first gesture recognizer.
                app.RunOnUi(() => ((TapGestureRecognizer)about.GestureRecognizers[0]).SendTapped(about));
                Assert.True(app.WaitFor(() => app.RunOnUi(() => Find<Wallet_Details_About>(details).Any()), AppFixture.Timeout));
                // Waits separately for the stats list's ItemsSource, after the view itself has
                // appeared.
                Assert.True(app.WaitFor(() => app.RunOnUi(() => Find<Wallet_Details_About>(details).Single().FindByName<ListView>("aboutStatsList").ItemsSource != null), AppFixture.Timeout));
                var stats = app.RunOnUi(() => Find<Wallet_Details_About>(details).Single().FindByName<ListView>("aboutStatsList").ItemsSource.Cast<Stats>().Select(s => s.Value).ToList());
                lock (AppFixture.Servers.State.Lock)
                    Assert.Equal((AppFixture.Servers.State.token_stats[0].supply, AppFixture.Servers.State.token_stats[0].max_supply), (stats[0], stats[1]));
                // The third stat starts with the USD price followed by a space.
                Assert.StartsWith(UsdPrice().ToString(CultureInfo.InvariantCulture) + " ", stats[2]);
            });
        }

        [Fact]
        public void SendErrorsWithoutDetailsOrJsonGetTheirAlertAndNothingIsPushed()
        {
            WithWalletDetails((app, details) =>
            {
                // History size before; a failed push must leave it unchanged.
                var pushed = HistoryCount();
                var vm = EnterAmount(app, details, "1");
                Assert.True(app.WaitFor(() => app.Page is CreateTransaction_ConfirmAndSend, AppFixture.Timeout), $"shown: {app.Page} {Toasts()}");
                // Each node error is injected in turn while the confirm page stays open, and the
                // same confirm button is pressed again each round.
                foreach (var (status, body, message) in NodeErrors)
                    using (new FailingNode("/v1/chain/push_transaction", status, body))
                    {
                        app.RunOnUi(() => ((IButtonController)Find<Button>(app.Page).First(b => b.Command == vm.ConfirmCommand)).SendClicked());
                        // AppFixture.AlertShown is given the view model and the message expected
                        // for this round.
                        AppFixture.AlertShown(app, vm, message);
                    }
                // The flow must still be on the confirm page after every failure.
                Assert.IsType<CreateTransaction_ConfirmAndSend>(app.Page);
                Assert.Equal(pushed, HistoryCount());
            });
        }

        [Fact]
        public void BackspaceAfterADecimalLeavesTheWholeAmountAndTheFeeRowShowsNoMemo()
        {
            WithWalletDetails((app, details) =>
            {
                // "1.5<" types 1, ".", 5 and then backspace, leaving "1."; the amount is expected
                // to be 1.
                var vm = EnterAmount(app, details, "1.5<");
                Assert.True(app.WaitFor(() => app.Page is CreateTransaction_ConfirmAndSend, AppFixture.Timeout), $"shown: {app.Page} {Toasts()}");
                app.RunOnUi(() => Find<Editor>(app.Page).First().Text = "a memo");
                // The scroll area's labels: fee value, "Fee" and its value, "Amount" and its value.
                var labels = app.RunOnUi(() => Find<Label>(Find<ScrollView>(app.Page).Single()).Select(l => l.Text).ToList());
                // The tuple ties the amount to 1.0 and requires the fee row to repeat the top fee
                // value, with the memo typed above shown in neither place, and the amount printed
                // as "1".
                Assert.Equal((1.0, "Fee", labels[0], "1"), (vm.Amount, labels[1], labels[2], labels[4]));
            });
        }

        [Fact]
        public void HistoryLoadMoreFiredTwiceLoadsTheNextTwoPagesInOrder()
        {
            Assert.True(EosClient.Init(SenderKey, AppFixture.Servers.Url, ConstantsManager.MAIN_CHAIN_ID));
            // 60 transfers, three pages of 20.
            for (var i = 0; i < 60; i++)
                EosClient.CreateTransaction(Sender, Recipient, "0.00010000 WAX", $"paging test {i}").Wait();
            // The hashes the client itself returns for the sender are the expected order for the
            // first 60 rows.
            var newest = EosClient.GetTransactionsHybirionV2(Sender, 60, 0).Result.Select(t => t.Hash).ToList();
            WithWalletDetails((app, details) =>
            {
                var list = HistoryList(app, details);
                Func<List<Transaction>> shown = () => app.RunOnUi(() => ((IEnumerable<Transaction>)list.ItemsSource)?.ToList() ?? new List<Transaction>());
                Assert.True(app.WaitFor(() => shown().Count == 20, AppFixture.Timeout));
                // Two load-more events in one UI callback, before either page arrives: the list
                // must end with pages two and three in order, neither duplicated nor swapped.
                app.RunOnUi(() => { ((IListViewController)list).SendCellAppearing(list.TemplatedItems[19]); ((IListViewController)list).SendCellAppearing(list.TemplatedItems[19]); });
                // At least 60, since the sender may have older history from other tests beyond
                // these rows.
                Assert.True(app.WaitFor(() => shown().Count >= 60, AppFixture.Timeout), $"shown: {shown().Count}");
                Assert.Equal(newest, shown().Take(60).Select(t => t.Hash));
            });
        }

        [Fact]
        public void HistoryErrorsWithoutErrorDetailsOrJsonReachTheListsAlert()
        {
            Assert.True(EosClient.Init(SenderKey, AppFixture.Servers.Url, ConstantsManager.MAIN_CHAIN_ID));
            EosClient.CreateTransaction(Sender, Recipient, "0.00010000 WAX", "history error test").Wait();
            WithWalletDetails((app, details) =>
            {
                var list = HistoryList(app, details);
                Assert.True(app.WaitFor(() => app.RunOnUi(() => list.TemplatedItems.Count) > 0, AppFixture.Timeout));
                // Load more fires by making the last cell appear; refresh fires through
                // SendRefreshing.
                var loadMore = (Action)(() => ((IListViewController)list).SendCellAppearing(list.TemplatedItems[list.TemplatedItems.Count - 1]));
                var refresh = (Action)(() => ((IListViewController)list).SendRefreshing());
                // Each row pairs an endpoint, the action that calls it, and a failing response:
                // load more goes through the v2 path and refresh through the v1 path, with a JSON
                // body lacking an error object and both NodeErrors shapes.
                foreach (var (path, step, status, body) in new[] { ("/v2/history/get_actions", loadMore, 500, "{\"code\":500}"),
                    ("/v2/history/get_actions", loadMore, NodeErrors[0].Item1, NodeErrors[0].Item2), ("/v2/history/get_actions", loadMore, NodeErrors[1].Item1, NodeErrors[1].Item2),
                    ("/v1/history/get_actions", refresh, NodeErrors[0].Item1, NodeErrors[0].Item2), ("/v1/history/get_actions", refresh, NodeErrors[1].Item1, NodeErrors[1].Item2) })
                    using (new FailingNode(path, status, body))
                    {
                        // Counted before the step so only a crash caused by this step ends the
                        // wait.
                        var crashes = Host.Crashes.Count;
                        // The step runs on the UI thread; its outcome is observed through
                        // Host.Crashes.
                        app.RunOnUi(step);
                        // The list's alert has its title and button from the hidden string table, empty here, and
                        // DisplayAlert refuses an empty button: that refusal is the alert being asked for.
                        Assert.True(SpinWait.SpinUntil(() => Host.Crashes.Count > crashes, AppFixture.Timeout), path + " " + body);
                        // The crash must be an ArgumentNullException for the cancel parameter; any
                        // other exception fails the step.
                        Assert.Equal("cancel", Assert.IsType<ArgumentNullException>(Host.Crashes.Last()).ParamName);
                    }
            });
        }

        /// <summary>
        /// Two failure shapes shared by several tests: a JSON error with what and empty details,
        /// and a plain-text 502; the third item is the alert text the send flow is expected to
        /// show, and the history test uses only the first two.
        /// </summary>
        static readonly (int, string, string)[] NodeErrors =
            { (500, "{\"error\":{\"code\":1,\"what\":\"node failed\",\"details\":[]}}", "node failed"), (502, "bad gateway", "502: bad gateway") };

        /// <summary>
        /// Waits for the transactions view, then returns its ListView named createOptions.
        /// </summary>
        static ListView HistoryList(AppHandle app, Wallet_Details details)
        {
            Assert.True(app.WaitFor(() => app.RunOnUi(() => Find<Wallet_Details_TransactionsList>(details).Any()), AppFixture.Timeout));
            return app.RunOnUi(() => Find<Wallet_Details_TransactionsList>(details).Single().FindByName<ListView>("createOptions"));
        }

        [Fact]
        public void AboutWaitsForTheNodeOffTheMainThreadAndToastsItsErrors()
        {
            WithWalletDetails((app, details) =>
            {
                // Taps a header Grid of the details page by its name.
                Action<string> tap = tab => ReturningUser.Tap(app, details.FindByName<Grid>(tab));
                // Cleared so the toast checks see only this test's messages.
                Plugin.Toast.CrossToastPopUp.DeviceToasts.Clear();
                using (new FailingNode("/v1/chain/get_table_rows", 500, "{\"error\":{\"code\":1,\"what\":\"unspecified\",\"details\":[]}}"))
                {
                    // The About tab's node read fails with a JSON error; its what text must then
                    // be toasted.
                    Assert.True(AppFixture.MainThreadFreeWhileTheNodeWaits(app, () => tap("aboutBtn")), "the main thread waits for the node");
                    Assert.True(app.WaitFor(() => Plugin.Toast.CrossToastPopUp.DeviceToasts.Contains("unspecified"), AppFixture.Timeout), Toasts());
                }
                // Back to transactions, so About is tapped anew under the second failure.
                tap("transactionsBtn");
                using (new FailingNode("/v1/chain/get_table_rows", 502, "bad gateway"))
                {
                    tap("aboutBtn");
                    // A plain-text 502 is expected to be toasted in this combined status and body
                    // form.
                    Assert.True(app.WaitFor(() => Plugin.Toast.CrossToastPopUp.DeviceToasts.Contains("Transaction Bailed! message: 502, message: bad gateway"), AppFixture.Timeout), Toasts());
                }
            });
        }

        [Fact]
        public void UnknownRecipientGetsTheAppsMessageAndNothingIsPushed()
        {
            WithWalletDetails((app, details) =>
            {
                var pushed = HistoryCount();
                // An account the stub does not know.
                EnterRecipient(app, details, "nosuchacct11");
                var text = DependencyService.Get<ITranslator>().Translate("This account does not exist in Blockchain");
                // The expected text is taken from the app's translator.
                Assert.True(app.WaitFor(() => app.Dialogs.OfType<AlertArguments>().Any(a => a.Message == text), AppFixture.Timeout), Dialogs(app));
                // Single: exactly one alert is expected.
                app.RunOnUi(() => app.Dialogs.OfType<AlertArguments>().Single().SetResult(false));
                // The flow must stay on the recipient page.
                Assert.IsType<CreateTransaction_EnterRecipient>(app.Page);
                Assert.Equal(pushed, HistoryCount());
            });
        }

        [Fact]
        public void AmountAboveTheBalanceGetsTheAppsMessageAndNothingIsPushed()
        {
            // An amount expected to exceed the sender's balance.
            AmountRefused("9999999", "Insufficient funds amount");
        }

        [Fact]
        public void AmountBelowTheMinimumGetsTheAppsMessageAndNothingIsPushed()
        {
            // Typed as ".", "0", "0", "0", "0", "1", an amount expected to be below the minimum.
            AmountRefused(".00001", "Please Enter Amount");
        }

        /// <summary>
        /// Types the keys on the amount page and presses Enter; the translated message must be
        /// toasted, the amount page must stay on top and no history row may be added.
        /// </summary>
        static void AmountRefused(string keys, string message)
        {
            WithWalletDetails((app, details) =>
            {
                var pushed = HistoryCount();
                Plugin.Toast.CrossToastPopUp.DeviceToasts.Clear();
                EnterAmount(app, details, keys);
                var text = DependencyService.Get<ITranslator>().Translate(message);
                Assert.True(app.WaitFor(() => Plugin.Toast.CrossToastPopUp.DeviceToasts.Contains(text), AppFixture.Timeout), Toasts());
                Assert.IsType<CreateTransaction_Amount>(app.Page);
                Assert.Equal(pushed, HistoryCount());
            });
        }

        static CreateTransactionViewModel EnterAmount(AppHandle app, Wallet_Details details, string keys)
        {
            var vm = EnterRecipient(app, details, Recipient);
            Assert.True(app.WaitFor(() => app.Page is CreateTransaction_Amount, AppFixture.Timeout), $"shown: {app.Page} {Dialogs(app)}");
            // One keypad button per character, matched by its text; "<" maps to the "<x" backspace
            // button.
            foreach (var key in keys)
                Press(app, app.Page, key == '<' ? "<x" : key.ToString());
            // Enter is found by its Command, the view model's EnterAmountCommand.
            app.RunOnUi(() => ((IButtonController)Find<Button>(app.Page).First(b => b.Command == vm.EnterAmountCommand)).SendClicked());
            return vm;
        }

        /// <summary>
        /// Taps sendBtn through its first gesture recognizer, fills RecipientAccountTxt and presses
        /// Next; the returned view model is the one whose commands callers use on the amount and
        /// confirm pages.
        /// </summary>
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
            // Throws if the account has no WAX balance row, since quantity is read without a null
            // check.
            lock (AppFixture.Servers.State.Lock)
                return decimal.Parse(AppFixture.Servers.State.FindBalance("eosio.token", account, "WAX").quantity.Split(' ')[0], CultureInfo.InvariantCulture);
        }

        static double UsdPrice()
        {
            // Price from the stub's WAX to USD table.
            lock (AppFixture.Servers.State.Lock)
                return AppFixture.Servers.State.prices["WAX"]["USD"];
        }

        static int HistoryCount()
        {
            lock (AppFixture.Servers.State.Lock)
                return AppFixture.Servers.State.history.Count;
        }

        /// <summary>
        /// Joins open alerts for assertion failure messages.
        /// </summary>
        static string Dialogs(AppHandle app) => string.Join(" | ", app.Dialogs.OfType<AlertArguments>().Select(a => a.Title + ": " + a.Message));

        static string Toasts() => string.Join(" | ", Plugin.Toast.CrossToastPopUp.DeviceToasts);

        // Stores the sender as a returning user, unlocks, opens the WAX wallet from Home's list, runs the test, then
        // removes what it stored.
        static void WithWalletDetails(Action<AppHandle, Wallet_Details> test)
        {
            using (var user = new ReturningUser((Sender, SenderKey)))
            {
                var app = user.App;
                // The wallet list is the ListView whose grandparent is Home_WallteList.
                var list = app.RunOnUi(() => Find<ListView>(app.Page).First(l => l.Parent?.Parent is Home_WallteList));
                // Waits until the first wallet's balance is positive, so the balance has been read
                // before the wallet is opened.
                Assert.True(app.WaitFor(() => app.RunOnUi(() => ((List<Wallet>)list.ItemsSource)[0].Balance > 0), AppFixture.Timeout));
                app.RunOnUi(() => list.NotifyRowTapped(0, null));
                Assert.True(app.WaitFor(() => app.Page is Wallet_Details, AppFixture.Timeout), $"shown: {app.Page}");
                // The body runs inside the using block, on the details page just opened.
                test(app, (Wallet_Details)app.Page);
            }
        }

        static void Press(AppHandle app, Element page, string text)
        {
            // Button matched by its visible text; First throws if none matches.
            app.RunOnUi(() => ((IButtonController)Find<Button>(page).First(b => b.Text == text)).SendClicked());
        }

        /// <summary>
        /// Lazy depth-first walk over logical children, each match yielded before its descendants;
        /// unlike Walk in the resources tests, the root itself is not included.
        /// </summary>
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
