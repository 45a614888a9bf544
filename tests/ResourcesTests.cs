/*
 * Exercises the account resources screen as a returning user: the CPU, NET and RAM panels, buying
 * RAM, and staking or unstaking, each checked against the stub node's state. The constructor opens
 * the resources page and Dispose ends the user, so every test starts on that page. Panel waits
 * until a tab's panel shows node figures, OpenUpdateStake and Update drive the stake dialog, and
 * SelfStake, Refund and BalanceAndQuota read the server state under its lock to compare before and
 * after. Several tests inject node failures with FailingNode and check the alert's title and text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AndroidHost;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Views;
using Servers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace GaldeVo.WaxWallet.Tests
{
    // Account resources (CPU, NET, RAM), buy RAM and stake/unstake, as walletcarol1 (see stubs/Servers/README.md).
    public class ResourcesTests : IDisposable
    {
        /// <summary>
        /// The account every figure below is read for; PrivateKey is its key in the ReturningUser
        /// tuple.
        /// </summary>
        const string Account = "walletcarol1";
        const string PrivateKey = "5JIKUPspYr0fvmSSZuko5GOknlivOEj83Nr61svk6nMt2K9sf21";

        readonly ReturningUser user;
        readonly AppHandle app;
        /// <summary>
        /// The page opened in the constructor; Tap and Panel search it for tab headers and panels.
        /// </summary>
        readonly AccountRescources resources;

        // A returning user, then Home's resources entry.
        public ResourcesTests()
        {
            // xUnit builds a new instance for each test, so each test gets its own returning user
            // and resources page.
            user = new ReturningUser((Account, PrivateKey));
            app = user.App;
            // The button is located by comparing its Command with the HomeViewModel's
            // AccountRescourcesCommand while walking Home's whole logical tree.
            app.RunOnUi(() => Find<Button>(app.Page, b => b.Command == ((ViewModels.HomeViewModel)app.Page.BindingContext).AccountRescourcesCommand).SendClicked());
            Assert.True(app.WaitFor(() => app.Page is AccountRescources, AppFixture.Timeout), $"shown: {app.Page}");
            resources = (AccountRescources)app.Page;
        }

        /// <summary>
        /// Runs after every test, since xUnit disposes each test class instance.
        /// </summary>
        public void Dispose() => user.Dispose();

        [Fact]
        public void ResourcesShowCpuNetAndRamFromTheNodeWithATabForEach()
        {
            string[] cpu, net;
            string ram;
            // All expected figures are computed under the state lock so they come from one
            // consistent snapshot.
            lock (AppFixture.Servers.State.Lock)
            {
                var state = AppFixture.Servers.State;
                var account = state.FindAccount(Account);
                // incoming holds every delegation to the account, its own included; self is the
                // one from the account itself and others are the rest.
                var incoming = state.delegations.Where(d => d.to == Account).ToList();
                var self = incoming.FirstOrDefault(d => d.from == Account);
                var others = incoming.Where(d => d.from != Account).ToList();
                // Maximum CPU time is the total incoming CPU weight times the stub's
                // microseconds-per-token rate, cut to a long; 10 WAX at 200 per token gives 2000,
                // shown as 2 ms.
                var cpuMax = (long)(Sum(incoming.Select(d => d.cpu_weight)) * state.resource_rates.cpu_us_per_token);
                // The ratio divides microseconds by 1000 and goes through decimal so no trailing
                // zeros are printed: used 1500 and max 2000 read "1.5 / 2 ms Left". Total uses
                // eight decimals via Asset, staked is the self row's text or zero, and delegated
                // is rounded to two places then printed with four: 3.456 becomes "3.4600".
                cpu = new[] { $"{(decimal)(account.cpu_used / 1000D)} / {(decimal)(cpuMax / 1000D)} ms Left", Asset(incoming.Select(d => d.cpu_weight)),
                    self?.cpu_weight ?? "0.00000000 WAX", Math.Round(Sum(others.Select(d => d.cpu_weight)), 2).ToString("0.0000", CultureInfo.InvariantCulture) };
                net = new[] { Asset(incoming.Select(d => d.net_weight)), self?.net_weight ?? "0.00000000 WAX",
                    Math.Round(Sum(others.Select(d => d.net_weight)), 2).ToString("0.0000", CultureInfo.InvariantCulture) };
                // Bytes become KB with at most two decimals: 3172 used of 4096 reads "3.1 KB of 4
                // KB"; under "#.##" a zero prints as an empty string.
                ram = (account.ram_usage / 1024d).ToString("#.##", CultureInfo.InvariantCulture) + " KB of " + (account.ram_bytes / 1024d).ToString("#.##", CultureInfo.InvariantCulture) + " KB";
            }

            var cpuPanel = Panel<AccountRescources_CPU>();
            // Labels are read in the order ratio, total, staked, delegated and compared to cpu
            // element by element.
            Assert.Equal(cpu, new[] { "ratio", "total", "staked", "delegated" }.Select(name => cpuPanel.FindByName<Label>(name).Text));

            // After the tab switch, Panel waits for the AccountRescources_NETWORK panel to appear
            // with its figures.
            Tap("networkBtn");
            var netPanel = Panel<AccountRescources_NETWORK>();
            Assert.Equal(net, new[] { "total", "staked", "delegated" }.Select(name => netPanel.FindByName<Label>(name).Text));

            Tap("ramBtn");
            Assert.Equal(ram, Panel<AccountRescources_RAM>().FindByName<Label>("ratio").Text);
        }

        [Fact]
        public void BuyRamSpendsTheWaxAndRaisesTheQuota()
        {
            // Quota here is the stub's ram_bytes for the account.
            var (balance, quota) = BalanceAndQuota();
            // Waiting for the CPU panel first makes sure the initial refresh has finished before
            // another tab is tapped.
            Panel<AccountRescources_CPU>();
            Tap("ramBtn");
            var ram = Panel<AccountRescources_RAM>();
            app.RunOnUi(() => ram.FindByName<Button>("UpdateRAM").SendClicked());
            Assert.True(app.WaitFor(() => app.Page is AccountRescources_BuyRAM, AppFixture.Timeout), $"shown: {app.Page}");
            var buy = app.Page;

            app.RunOnUi(() => buy.FindByName<Entry>("Amount_box").Text = "1.5");
            app.RunOnUi(() => buy.FindByName<Button>("buyBtn").SendClicked());

            // Returning to AccountRescources marks the purchase as done; on timeout the message
            // includes any dialog shown.
            Assert.True(app.WaitFor(() => app.Page is AccountRescources, AppFixture.Timeout), $"shown: {app.Page}; {Dialog()}");
            var (balanceAfter, quotaAfter) = BalanceAndQuota();
            // The full 1.5 WAX entered must leave the balance, compared as decimal; the quota is
            // only required to grow.
            Assert.Equal(balance - 1.5m, balanceAfter);
            Assert.True(quotaAfter > quota, $"{quota} -> {quotaAfter}");
        }

        [Fact]
        public void BuyStaysOffForAnEmptyOrNonNumericAmount()
        {
            Panel<AccountRescources_CPU>();
            Tap("ramBtn");
            var ram = Panel<AccountRescources_RAM>();
            app.RunOnUi(() => ram.FindByName<Button>("UpdateRAM").SendClicked());
            Assert.True(app.WaitFor(() => app.Page is AccountRescources_BuyRAM, AppFixture.Timeout), $"shown: {app.Page}");
            var buyButton = app.Page.FindByName<Button>("buyBtn");
            var amount = app.Page.FindByName<Entry>("Amount_box");

            app.RunOnUi(() => amount.Text = "");
            // IsEnabled is read right after each text change, with no wait, for both the empty and
            // the non-numeric amount.
            Assert.False(buyButton.IsEnabled);
            app.RunOnUi(() => amount.Text = "abc");
            Assert.False(buyButton.IsEnabled);
            // Pops the modal buy page before the test ends.
            app.RunOnUi(() => app.Page.Navigation.PopModalAsync());
        }

        [Fact]
        public void UpdateStakeStakesAndUnstakesTheDifference()
        {
            // Self-stake, liquid balance and pending refund before any change, all from the stub.
            var cpuBefore = SelfStake(d => d.cpu_weight);
            var balance = BalanceAndQuota().Balance;
            var refund = Refund();
            // Panel<AccountRescources_CPU> is passed as a method group, so OpenUpdateStake calls
            // it only after tapping the tab.
            var update = OpenUpdateStake("cpuBtn", Panel<AccountRescources_CPU>);
            // Keeps the NET field's current value so only CPU changes in both updates.
            var network = update.FindByName<Entry>("Network_box").Text;
            // Staking 2 more WAX on CPU: the self-stake must rise by 2 and the liquid balance fall
            // by 2.
            Update(update, (cpuBefore + 2).ToString(CultureInfo.InvariantCulture), network);
            Assert.Equal(cpuBefore + 2, SelfStake(d => d.cpu_weight));
            Assert.Equal(balance - 2, BalanceAndQuota().Balance);

            update = OpenUpdateStake("networkBtn", Panel<AccountRescources_NETWORK>);
            // Lowering CPU to one above the original unstakes 1 WAX, which must show up as a
            // refund request 1 larger rather than as balance.
            Update(update, (cpuBefore + 1).ToString(CultureInfo.InvariantCulture), network);
            Assert.Equal(cpuBefore + 1, SelfStake(d => d.cpu_weight));
            Assert.Equal(refund + 1, Refund());
        }

        [Fact]
        public void UpdateStaysOffForAnEmptyField()
        {
            var update = OpenUpdateStake("networkBtn", Panel<AccountRescources_NETWORK>);
            app.RunOnUi(() => update.FindByName<Entry>("Network_box").Text = "");
            // Clearing just one field must already disable Update.
            Assert.False(update.FindByName<Button>("updateValues").IsEnabled);
            app.RunOnUi(() => update.Navigation.PopModalAsync());
        }

        [Fact]
        public void AStakeAboveTheBalanceGetsTheNodesRefusal()
        {
            var cpuBefore = SelfStake(d => d.cpu_weight);
            var update = OpenUpdateStake("cpuBtn", Panel<AccountRescources_CPU>);
            var updateButton = update.FindByName<Button>("updateValues");
            // Balance plus current stake plus 1000 is more than the account can stake, so the node
            // is expected to refuse.
            var tooMuch = (BalanceAndQuota().Balance + cpuBefore + 1000).ToString(CultureInfo.InvariantCulture);
            app.RunOnUi(() => update.FindByName<Entry>("CPU_box").Text = tooMuch);
            app.RunOnUi(() => updateButton.SendClicked());
            Assert.True(app.WaitFor(() => Dialog() != null, AppFixture.Timeout), $"shown: {app.Page}");
            var alert = (AlertArguments)Dialog();
            // Title and message are compared as one tuple so a failure shows both.
            Assert.Equal(("WAX-WALLET ERROR", "assertion failure with message: overdrawn balance"), (alert.Title, alert.Message));
            alert.SetResult(true);
            // The refused push leaves the self-stake unchanged.
            Assert.Equal(cpuBefore, SelfStake(d => d.cpu_weight));
        }

        [Fact]
        public void ARefusedStakeLeavesTheMainThreadFreeAndIsNotToastedAsUpdated()
        {
            var cpuBefore = SelfStake(d => d.cpu_weight);
            var update = OpenUpdateStake("cpuBtn", Panel<AccountRescources_CPU>);
            var tooMuch = (BalanceAndQuota().Balance + cpuBefore + 1000).ToString(CultureInfo.InvariantCulture);
            app.RunOnUi(() => update.FindByName<Entry>("CPU_box").Text = tooMuch);
            // Cleared so the later toast check sees only what this press raised.
            Plugin.Toast.CrossToastPopUp.DeviceToasts.Clear();
            // The press goes through AppFixture.MainThreadFreeWhileTheNodeWaits, which must report
            // true for the test to pass.
            Assert.True(AppFixture.MainThreadFreeWhileTheNodeWaits(app, () => update.FindByName<Button>("updateValues").SendClicked()));
            Assert.True(app.WaitFor(() => Dialog() != null, AppFixture.Timeout), $"shown: {app.Page}");
            Assert.Equal("assertion failure with message: overdrawn balance", ((AlertArguments)Dialog()).Message);
            // The expected toast text comes from the app's translator, so the check follows the
            // current language.
            var updated = DependencyService.Get<ITranslator>().Translate("STAKE_UPDATED");
            // A one-second wait that must time out: no updated toast may appear after a refusal.
            Assert.False(app.WaitFor(() => Plugin.Toast.CrossToastPopUp.DeviceToasts.Contains(updated), TimeSpan.FromSeconds(1)));
            // Assert.Same requires the very same stake page to remain on top after the refusal.
            Assert.Same(update, app.Page);
            ((AlertArguments)Dialog()).SetResult(true);
            app.RunOnUi(() => update.Navigation.PopModalAsync());
        }

        [Fact]
        public void ABalanceErrorWithoutDetailsOnTheStakePageGetsAnAlert()
        {
            var cpu = Panel<AccountRescources_CPU>();
            // Fails the balance lookup with a JSON error whose details array is empty; the alert
            // is expected to carry the what text.
            using (new FailingNode("/v2/state/get_tokens", 500, "{\"error\":{\"code\":1,\"what\":\"unspecified\",\"details\":[]}}"))
            {
                app.RunOnUi(() => cpu.FindByName<Button>("UpdateStake").SendClicked());
                Assert.True(app.WaitFor(() => Dialog() != null, AppFixture.Timeout), $"shown: {app.Page}");
            }
            // Read after the using block, once the node has been restored.
            var alert = (AlertArguments)Dialog();
            Assert.Equal(("WAX-WALLET ERROR", "unspecified"), (alert.Title, alert.Message));
            alert.SetResult(true);
            app.RunOnUi(() => app.Page.Navigation.PopModalAsync());
        }

        [Fact]
        public void RamPriceAndPurchaseErrorsGetTheAppsAlerts()
        {
            Panel<AccountRescources_CPU>();
            Tap("ramBtn");
            var ram = Panel<AccountRescources_RAM>();
            // Fails the RAM table read with a details message but no what field; the alert is
            // expected to show that detail's message.
            using (new FailingNode("/v1/chain/get_table_rows", 500, "{\"error\":{\"code\":3010001,\"details\":[{\"message\":\"rammarket unreadable\"}]}}"))
            {
                Assert.True(AppFixture.MainThreadFreeWhileTheNodeWaits(app, () => ram.FindByName<Button>("UpdateRAM").SendClicked()));
                Assert.True(app.WaitFor(() => Dialog() != null, AppFixture.Timeout), $"shown: {app.Page}");
            }
            Assert.Equal("rammarket unreadable", ((AlertArguments)Dialog()).Message);
            ((AlertArguments)Dialog()).SetResult(true);

            // The buy page stays open after the price error, so the same page is used for the
            // purchase attempt.
            var buy = app.Page;
            // 1000 more than the balance, so the purchase cannot go through and the translated
            // PriceHasChange text is expected.
            app.RunOnUi(() => buy.FindByName<Entry>("Amount_box").Text = (BalanceAndQuota().Balance + 1000).ToString(CultureInfo.InvariantCulture));
            app.RunOnUi(() => buy.FindByName<Button>("buyBtn").SendClicked());
            Assert.True(app.WaitFor(() => Dialog() != null, AppFixture.Timeout), $"shown: {app.Page}");
            Assert.Equal(DependencyService.Get<ITranslator>().Translate("PriceHasChange"), ((AlertArguments)Dialog()).Message);
            ((AlertArguments)Dialog()).SetResult(true);
            app.RunOnUi(() => buy.Navigation.PopModalAsync());
        }

        /// <summary>
        /// First throws when nothing matches, which fails the calling test.
        /// </summary>
        static T Find<T>(Element root, Func<T, bool> match) where T : Element =>
            Walk(root).OfType<T>().First(match);

        /// <summary>
        /// Depth-first over logical children, each element before its descendants, starting with
        /// the root itself.
        /// </summary>
        static IEnumerable<Element> Walk(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Walk));

        /// <summary>
        /// Sums amounts and prints eight decimals plus " WAX": "1.5 WAX" and "2.25 WAX" give
        /// "3.75000000 WAX".
        /// </summary>
        static string Asset(IEnumerable<string> assets) => Sum(assets).ToString("0.00000000", CultureInfo.InvariantCulture) + " WAX";

        /// <summary>
        /// Parses the number before the first space of each asset string invariantly, so a
        /// comma-decimal culture cannot misread "1.5"; an empty sequence sums to 0.
        /// </summary>
        static decimal Sum(IEnumerable<string> assets) =>
            assets.Sum(a => decimal.Parse(a.Split(' ')[0], CultureInfo.InvariantCulture));

        /// <summary>
        /// The first pending dialog, or null when none is open.
        /// </summary>
        object Dialog() => app.Dialogs.FirstOrDefault();

        // Taps a tab header the way a finger does.
        void Tap(string tab) => ReturningUser.Tap(app, resources.FindByName<Grid>(tab));

        // The panel the page shows, once it shows the node's figures (the first panel is added before the refresh).
        T Panel<T>() where T : View
        {
            T panel = null;
            // The wait ends only when the panel exists, the refresh is over and its ratio label
            // shows neither "0 / 0 ms Left" nor " / ", the texts that mean no node figures yet;
            // panel is assigned inside the wait so the found instance is returned.
            Assert.True(app.WaitFor(() => (panel = app.RunOnUi(() => resources.FindByName<Grid>("tabbsDetails").Children.OfType<T>().FirstOrDefault())) != null
                && !resources.ViewModel.IsRefreshing && panel.FindByName<Label>("ratio").Text != "0 / 0 ms Left" && panel.FindByName<Label>("ratio").Text != " / ", AppFixture.Timeout),
                $"panels: {string.Join(", ", resources.FindByName<Grid>("tabbsDetails").Children)}; {Dialog()}");
            return panel;
        }

        /// <summary>
        /// Waits for the CPU panel, switches to the given tab, waits for that tab's panel through
        /// the supplied function, then presses its UpdateStake button.
        /// </summary>
        Page OpenUpdateStake<T>(string tab, Func<T> panel) where T : View
        {
            Panel<AccountRescources_CPU>();
            Tap(tab);
            var shown = panel();
            app.RunOnUi(() => shown.FindByName<Button>("UpdateStake").SendClicked());
            Assert.True(app.WaitFor(() => app.Page is AccountRescources_UpdateStake, AppFixture.Timeout), $"shown: {app.Page}");
            var update = app.Page;
            // Waits until the available label no longer reads "...", so the balance has loaded
            // before fields are filled.
            Assert.True(app.WaitFor(() => update.FindByName<Label>("available").Text != "...", AppFixture.Timeout));
            return update;
        }

        /// <summary>
        /// Sets both fields, presses Update and waits for the modal to close back to
        /// AccountRescources; on timeout the message shows any dialog.
        /// </summary>
        void Update(Page update, string cpu, string network)
        {
            app.RunOnUi(() => update.FindByName<Entry>("CPU_box").Text = cpu);
            app.RunOnUi(() => update.FindByName<Entry>("Network_box").Text = network);
            app.RunOnUi(() => update.FindByName<Button>("updateValues").SendClicked());
            Assert.True(app.WaitFor(() => app.Page is AccountRescources, AppFixture.Timeout), $"shown: {app.Page}; {Dialog()}");
        }

        /// <summary>
        /// The chosen weight of the account's self-delegation, or 0 when it has none.
        /// </summary>
        static decimal SelfStake(Func<DelegationState, string> weight)
        {
            lock (AppFixture.Servers.State.Lock)
            {
                var self = AppFixture.Servers.State.delegations.FirstOrDefault(d => d.from == Account && d.to == Account);
                return self == null ? 0 : Sum(new[] { weight(self) });
            }
        }

        /// <summary>
        /// Pending CPU refund, 0 when there is no refund request.
        /// </summary>
        static decimal Refund()
        {
            lock (AppFixture.Servers.State.Lock)
                return Sum(new[] { AppFixture.Servers.State.FindAccount(Account).refund_request?.cpu_amount ?? "0 WAX" });
        }

        /// <summary>
        /// Liquid WAX from the eosio.token balance, 0 when no row exists, paired with ram_bytes as
        /// the quota.
        /// </summary>
        static (decimal Balance, long Quota) BalanceAndQuota()
        {
            lock (AppFixture.Servers.State.Lock)
            {
                var state = AppFixture.Servers.State;
                return (Sum(new[] { state.FindBalance("eosio.token", Account, "WAX")?.quantity ?? "0 WAX" }), state.FindAccount(Account).ram_bytes);
            }
        }
    }
}
