/*
 * Drives Home's settings tab through AppHandle, running every view action on the UI thread and
 * waiting on app.Page, app.Popups or app.Dialogs until the expected screen or alert appears. Each
 * test runs inside WithStoredAccount, which signs in a ReturningUser holding walletcarol1 and
 * restores the language and right-to-left settings afterwards, even when an assertion fails.
 * Device plugins expose what they recorded (toasts, clipboard text, share requests, composed
 * emails, opened URIs). Tests take a count before an action and then inspect only the entries
 * added after it. Shared helpers tap views by name, switch to the settings tab, type a PIN through
 * the PIN view model's commands, and accept alerts.
 */
using System.IO;
using System.Linq;
using AndroidHost;
using EosSharp.Core.Helpers;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels;
using GaldeVo.WaxWallet.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace GaldeVo.WaxWallet.Tests
{
    // Home's settings tab (key management and export, language, invite, support links), driven as a returning user
    // of the seed account walletcarol1.
    public class SettingsTests
    {
        /// <summary>
        /// The private key handed to ReturningUser for walletcarol1; the key-management tests
        /// expect it to stay hidden until the PIN is entered.
        /// </summary>
        const string PrivateKey = "5JIKUPspYr0fvmSSZuko5GOknlivOEj83Nr61svk6nMt2K9sf21";

        [Fact]
        public void KeysOpenByFingerprintPrivateKeyAfterPinCopyExplorerHideAndRemove()
        {
            WithStoredAccount((app, home, account) =>
            {
                // With a sensor present that matches, Key management opens the key list without
                // going through the PIN page.
                Plugin.Fingerprint.CrossFingerprint.DeviceSensorAvailable = true;
                Plugin.Fingerprint.CrossFingerprint.DeviceFingerMatches = true;
                Tap(app, SettingsTab(app, home), "KeyManagementBtn");
                Assert.True(app.WaitFor(() => app.Page is Home_Settings_KeyManagement, AppFixture.Timeout), $"shown: {app.Page}");
                // The sensor is switched off once the list is open, so the private-key menu entry
                // below goes to the PIN page instead.
                Plugin.Fingerprint.CrossFingerprint.DeviceSensorAvailable = false;
                var list = (Home_Settings_KeyManagement)app.Page;
                // Row 0 is the only stored account.
                app.RunOnUi(() => list.FindByName<ListView>("accountsList").NotifyRowTapped(0, null));
                Assert.True(app.WaitFor(() => app.Page is Home_Settings_KeyManagement_Details, AppFixture.Timeout), $"shown: {app.Page}");
                var details = (Home_Settings_KeyManagement_Details)app.Page;
                Assert.Contains(account.PublicKey, ShownTexts(app, details));
                Assert.DoesNotContain(PrivateKey, ShownTexts(app, details));

                // The menu's middle entry asks for the PIN, then the private key shows; tapping it copies it.
                var menu = ((Home_Settings_KeyManagement_Details_ViewModel)details.BindingContext).Popup;
                SelectMenuItem(app, details, menu, 1);
                Assert.True(app.WaitFor(() => app.Page is SetaPin, AppFixture.Timeout), $"shown: {app.Page}");
                TypePin(app, ReturningUser.Pin);
                Assert.True(app.WaitFor(() => app.Page == details && ShownTexts(app, details).Contains(PrivateKey), AppFixture.Timeout), $"shown: {app.Page}");
                // The toast count is taken first, so only a toast raised by the tap below
                // satisfies the wait.
                var toasts = Plugin.Toast.CrossToastPopUp.DeviceToasts.Count;
                // The last label on the details page holds the private key that was just revealed.
                ReturningUser.Tap(app, app.RunOnUi(() => details.Descendants().OfType<Label>().Last()));
                Assert.True(app.WaitFor(() => Plugin.Toast.CrossToastPopUp.DeviceToasts.Count > toasts, AppFixture.Timeout));
                Assert.Equal(PrivateKey, Xamarin.Essentials.Clipboard.DeviceText);

                // The first entry shows the account on the explorer; the middle one now hides the key.
                var uris = app.OpenedUris.Count;
                SelectMenuItem(app, details, menu, 0);
                Assert.EndsWith("/walletcarol1", app.OpenedUris.Skip(uris).Single().ToString());
                // The same middle entry now acts as a toggle that hides the key again.
                SelectMenuItem(app, details, menu, 1);
                Assert.True(app.WaitFor(() => !ShownTexts(app, details).Contains(PrivateKey), AppFixture.Timeout));

                // The last entry removes the account after two confirmations: its key and its row go.
                SelectMenuItem(app, details, menu, 2);
                Confirm(app);
                Confirm(app);
                // Removal must delete the database row and the account's stored PIN entry, which
                // SecureStorage keeps under Settings.UserPasscodeKey formatted with the account
                // ID.
                Assert.True(app.WaitFor(() => App.Database.GetAccountAsync(account.ID).Result == null, AppFixture.Timeout));
                Assert.Null(Xamarin.Essentials.SecureStorage.GetAsync(string.Format(Settings.UserPasscodeKey, account.ID)).Result);
            });
        }

        [Fact]
        public void KeyListAddImportsAFurtherAccountOnceOnly()
        {
            WithStoredAccount(user =>
            {
                var app = user.App;
                // Importing Bob's key from the key list must return to Home with a second stored
                // account.
                ImportFromKeyList(app, OpenKeyList(app, user.Home), HomeTests.BobKey);
                Assert.True(app.WaitFor(() => app.Page is Home, AppFixture.Timeout), $"shown: {app.Page}");
                var stored = App.Database.GeAccountsAsync().Result;
                user.Accounts.AddRange(stored.Where(account => account.AccountName == "walletbob111"));
                Assert.Equal(new[] { "walletbob111", "walletcarol1" }, stored.Select(account => account.AccountName).OrderBy(name => name));

                var list = OpenKeyList(app, (Home)app.Page);
                var model = (Home_Settings_KeyManagement_ViewModel)list.BindingContext;
                Assert.Equal(new[] { "walletbob111", "walletcarol1" }, model.AccountsList.Select(account => account.AccountName).OrderBy(name => name));
                // Importing the same key a second time must raise the ExistingAccount alert
                // instead of storing a duplicate.
                var import = ImportFromKeyList(app, list, HomeTests.BobKey);
                AlertArguments alert = null;
                Assert.True(app.WaitFor(() => (alert = app.Dialogs.OfType<AlertArguments>().LastOrDefault()) != null, AppFixture.Timeout), $"shown: {app.Page}");
                Assert.Equal(SharedTranslator.GetText("ExistingAccount"), alert.Message);
                app.RunOnUi(() => alert.SetResult(true));
                // After the alert is dismissed, the import page stays shown and the database still
                // holds exactly two accounts.
                Assert.Same(import, app.Page);
                Assert.Equal(2, App.Database.GeAccountsAsync().Result.Count);
            });
        }

        [Fact]
        public void WrongPinKeepsKeysClosed()
        {
            WithStoredAccount((app, home, account) =>
            {
                Tap(app, SettingsTab(app, home), "KeyManagementBtn");
                Assert.True(app.WaitFor(() => app.Page is SetaPin, AppFixture.Timeout), $"shown: {app.Page}");
                var toasts = Plugin.Toast.CrossToastPopUp.DeviceToasts.Count;
                // The digits "000000" are taken to differ from ReturningUser.Pin. A wrong PIN
                // shows a toast and leaves the PIN page in place.
                TypePin(app, "000000");
                Assert.True(app.WaitFor(() => Plugin.Toast.CrossToastPopUp.DeviceToasts.Count > toasts, AppFixture.Timeout));
                Assert.IsType<SetaPin>(app.Page);
            });
        }

        [Fact]
        public void ArabicRestartsRightToLeftAndEnglishReturnsLeftToRight()
        {
            WithStoredAccount(user =>
            {
                // The language menu offers one entry, which is Arabic when starting from English,
                // so the same call switches the language back later.
                ChooseLanguage(user.App, user.Home);
                Assert.Equal("ar-EG", Settings.Language);
                // Unlock gives the Home page shown after the language change, and its flow
                // direction must follow the new language.
                var home = user.Unlock();
                Assert.Equal(FlowDirection.RightToLeft, home.FlowDirection);
                // The first label of the settings tab must show its Arabic text.
                Assert.Equal("الإعدادات", SettingsTab(user.App, home).Descendants().OfType<Label>().First().Text);
                ChooseLanguage(user.App, home);
                Assert.Equal("en", Settings.Language);
                Assert.Equal(FlowDirection.LeftToRight, user.Unlock().FlowDirection);
            });
        }

        [Fact]
        public void InviteFriendSharesTheLink()
        {
            WithStoredAccount((app, home, account) =>
            {
                Tap(app, home, "frindsTab");
                var invite = app.RunOnUi(() => home.FindByName<Grid>("tabs").Children.OfType<Home_InviteFriend>().First());
                // Old share requests are cleared so that Single below sees only this tap's
                // request.
                Xamarin.Essentials.Share.DeviceRequests.Clear();
                app.RunOnUi(() => invite.FindByName<Button>("inviteFriend").SendClicked());
                Assert.True(app.WaitFor(() => Xamarin.Essentials.Share.DeviceRequests.Any(), AppFixture.Timeout));
                var request = (Xamarin.Essentials.ShareTextRequest)Xamarin.Essentials.Share.DeviceRequests.Single();
                Assert.EndsWith("/download.php", request.Uri);
                Assert.False(string.IsNullOrEmpty(request.Title));
            });
        }

        [Fact]
        public void SupportCommunityAndRateOpenTheirAddresses()
        {
            WithStoredAccount((app, home, account) =>
            {
                var settings = SettingsTab(app, home);
                var emails = Xamarin.Essentials.Email.DeviceComposed.Count;
                var uris = app.OpenedUris.Count;
                Tap(app, settings, "SupportBtn");
                Tap(app, settings, "JoinDiscBtn");
                Tap(app, settings, "RateBtn");
                // Support composes one email, while the community and rate buttons each open a
                // URI, so the wait needs one more email and at least two new URIs.
                Assert.True(app.WaitFor(() => Xamarin.Essentials.Email.DeviceComposed.Count > emails && app.OpenedUris.Count >= uris + 2, AppFixture.Timeout));
                Assert.Contains("support@wallet.example", Xamarin.Essentials.Email.DeviceComposed.Last().To);
                // The new URIs are compared in order, so the community link must open before the
                // store link.
                Assert.Equal(new[] { "https://discord.gg/invite-code", "market://details?id=com.example.wallet" }, app.OpenedUris.Skip(uris).Select(uri => uri.OriginalString));
            });
        }

        // Stores walletcarol1 as the only account (the others are set aside and put back afterwards), launches, types the
        // PIN, and runs the steps on Home; then the account is deleted and the language set back.
        static void WithStoredAccount(System.Action<AppHandle, Home, AccountModel> steps) =>
            WithStoredAccount(user => steps(user.App, user.Home, user.Accounts[0]));

        /// <summary>
        /// The current language and right-to-left flag are saved, because a test may change them
        /// and later tests expect them unchanged.
        /// </summary>
        static void WithStoredAccount(System.Action<ReturningUser> steps)
        {
            var language = Settings.Language;
            var rightToLeft = Settings.IsRTL;
            try
            {
                // ReturningUser is disposed when the steps end, including when an assertion
                // throws.
                using (var user = new ReturningUser(("walletcarol1", PrivateKey)))
                    steps(user);
            }
            finally
            {
                Settings.Language = language;
                Settings.IsRTL = rightToLeft;
            }
        }

        /// <summary>
        /// The view model is read once from the PIN page now shown. Each character of the PIN
        /// selects a command by property name, so '4' runs Number4Command; any other character
        /// finds no such property and throws. The lookup goes through PinViewModel, so the page's
        /// SetPinViewModel must derive from it.
        /// </summary>
        static void TypePin(AppHandle app, string pin)
        {
            var model = (SetPinViewModel)app.RunOnUi(() => app.Page.BindingContext);
            foreach (var digit in pin)
                app.RunOnUi(() => ((System.Windows.Input.ICommand)typeof(PinViewModel).GetProperty($"Number{digit}Command").GetValue(model)).Execute(null));
        }

        // Settings tab, "Key management", the PIN: the key list.
        static Home_Settings_KeyManagement OpenKeyList(AppHandle app, Home home)
        {
            // Opening Key management here is expected to ask for the PIN first.
            Tap(app, SettingsTab(app, home), "KeyManagementBtn");
            Assert.True(app.WaitFor(() => app.Page is SetaPin, AppFixture.Timeout), $"shown: {app.Page}");
            TypePin(app, ReturningUser.Pin);
            Assert.True(app.WaitFor(() => app.Page is Home_Settings_KeyManagement, AppFixture.Timeout), $"shown: {app.Page}");
            return (Home_Settings_KeyManagement)app.Page;
        }

        // The key list's Add, the import list's option, then the key typed and imported; returns the import page.
        static Page ImportFromKeyList(AppHandle app, Home_Settings_KeyManagement list, string key)
        {
            // The button is found by its text, and Single throws unless exactly one button reads
            // "Add", so this helper relies on English labels.
            app.RunOnUi(() => list.Descendants().OfType<Button>().Single(button => button.Text == "Add").SendClicked());
            Assert.True(app.WaitFor(() => app.Popups.LastOrDefault() is Popup_ImportAccountList, AppFixture.Timeout), $"shown: {app.Screen}");
            // Row 0 of the import options is the option that leads to the key entry page.
            app.RunOnUi(() => app.Popups.Last().FindByName<ListView>("createOptions").NotifyRowTapped(0, null));
            Assert.True(app.WaitFor(() => app.Page is ImportAccount, AppFixture.Timeout), $"shown: {app.Page}");
            var import = app.Page;
            app.RunOnUi(() => import.FindByName<Editor>("PrivateKey_box").Text = key);
            app.RunOnUi(() => import.FindByName<Button>("importBtn").SendClicked());
            // The import page is returned so a caller can check that it is still shown after a
            // refused import.
            return import;
        }

        static Home_Settings SettingsTab(AppHandle app, Home home)
        {
            Tap(app, home, "settingsTab");
            // The tab switch is processed on the UI thread, so the children of the tabs grid are
            // polled until a settings view appears.
            Assert.True(app.WaitFor(() => app.RunOnUi(() => home.FindByName<Grid>("tabs").Children.OfType<Home_Settings>().Any()), AppFixture.Timeout));
            return app.RunOnUi(() => home.FindByName<Grid>("tabs").Children.OfType<Home_Settings>().First());
        }

        static void ChooseLanguage(AppHandle app, Home home)
        {
            var settings = SettingsTab(app, home);
            Tap(app, settings, "languagePanel");
            var menu = ((Home_Settings_ViewModel)settings.BindingContext).Popup;
            // Single fails unless the language menu holds exactly one entry. The alert that
            // follows the selection is then accepted.
            app.RunOnUi(() => menu.SelectItem(menu.ItemsSource.Cast<string>().Single()));
            Confirm(app);
        }

        // Taps the details' options button, then the menu's entry at that position.
        static void SelectMenuItem(AppHandle app, Page details, Xam.Plugin.PopupMenu menu, int index)
        {
            // The last button on the details page opens the options menu. Its command is run
            // directly with its own parameter instead of through a click.
            var optionsButton = app.RunOnUi(() => details.Descendants().OfType<Button>().Last());
            app.RunOnUi(() => optionsButton.Command.Execute(optionsButton.CommandParameter));
            // Entries are chosen by position. The tests use 0 for the explorer, 1 to show or hide
            // the private key, and 2 to remove the account.
            app.RunOnUi(() => menu.SelectItem(menu.ItemsSource.Cast<string>().ElementAt(index)));
        }

        // The texts of the details' rows that are shown (each row is a frame).
        static System.Collections.Generic.List<string> ShownTexts(AppHandle app, Page details) =>
            app.RunOnUi(() => details.Descendants().OfType<Label>().Where(label => label.Parent.Parent is Frame frame && frame.IsVisible).Select(label => label.Text).ToList());

        /// <summary>
        /// Accepts the newest alert and waits until it leaves app.Dialogs, so a second call right
        /// after cannot pick up the same alert again.
        /// </summary>
        static void Confirm(AppHandle app)
        {
            AlertArguments alert = null;
            Assert.True(app.WaitFor(() => (alert = app.Dialogs.OfType<AlertArguments>().LastOrDefault()) != null, AppFixture.Timeout), "no dialog");
            app.RunOnUi(() => alert.SetResult(true));
            Assert.True(app.WaitFor(() => !app.Dialogs.Contains(alert), AppFixture.Timeout));
        }

        /// <summary>
        /// Looks up the named view on the UI thread, then taps it through ReturningUser.Tap.
        /// </summary>
        static void Tap(AppHandle app, Element scope, string name) =>
            ReturningUser.Tap(app, app.RunOnUi(() => scope.FindByName<View>(name)));
    }
}
