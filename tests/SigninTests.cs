/*
 * Drives the wallet's sign-in flows end to end through a hosted app: creating an account by name,
 * one-click or Google/Facebook sign-in, importing by private key, setting and confirming a PIN,
 * and unlocking as a returning user by PIN or fingerprint. The constructor snapshots the account
 * database, the social-account database and the secure-storage JSON file, then empties both
 * databases, and Dispose puts all three back. Helpers find controls by name or by translated
 * button text, touch views through RunOnUi, and wait on page type, popups or toasts up to
 * AppFixture.Timeout. Refusal and AssertStored check outcomes: an alert with nothing stored, or a
 * stored key whose public key matches the fixture chain's active key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AndroidHost;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Views;
using Plugin.Toast;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace GaldeVo.WaxWallet.Tests
{
    // Getting into the wallet as a new or returning user: each test starts with no stored account (or with one it
    // imports) and puts the stored accounts, social accounts and keys back as it found them.
    public class SigninTests : IDisposable
    {
        /// <summary>
        /// Private key that imports as walletcarol1, as the import test asserts; ReturningUser also
        /// imports it to set up the unlock tests.
        /// </summary>
        const string CarolKey = "5JCRUAttVn7oyoTGTwep7PWxgffwNMo45Qw21cuy8pRa6C2xr21";
        readonly List<AccountModel> storedAccounts;
        readonly List<SocialAccount> storedSocialAccounts;
        readonly string keysFile;
        /// <summary>
        /// Null means the secure-storage file did not exist, so Dispose deletes the file instead of
        /// rewriting it.
        /// </summary>
        readonly string storedKeys;

        public SigninTests()
        {
            // Launch comes first because the snapshot reads below go through the app's databases.
            AppFixture.Launch();
            // The whole file text is kept so that keys written by imports during a test can be
            // replaced with the earlier contents.
            keysFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SecureStorage.json");
            storedAccounts = App.Database.GeAccountsAsync().Result;
            storedSocialAccounts = App.SocialAccDb.GeAccountsAsync().Result;
            storedKeys = File.Exists(keysFile) ? File.ReadAllText(keysFile) : null;
            // With both databases empty, the next launch shows the sign-in page that NewUser waits
            // for.
            App.Database.DeleteAllAccountsAsync().Wait();
            App.SocialAccDb.DeleteAllAccountsAsync().Wait();
        }

        public void Dispose()
        {
            App.Database.DeleteAllAccountsAsync().Wait();
            App.SocialAccDb.DeleteAllAccountsAsync().Wait();
            // Restores through a direct SQLite connection to the database file. One InsertAll with
            // OR REPLACE writes both snapshot lists. Cast<object> gives the two different row
            // types a common element type for Concat.
            using (var database = new SQLite.SQLiteConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GaldeVo_AccountDB.db3")))
            {
                database.InsertAll(storedAccounts.Cast<object>().Concat(storedSocialAccounts), "OR REPLACE");
            }
            if (storedKeys == null)
                File.Delete(keysFile);
            else
                File.WriteAllText(keysFile, storedKeys);
            // Clears the device users set by the social tests so later launches do not sign in
            // with them.
            Plugin.GoogleClient.CrossGoogleClient.DeviceUser = null;
            Plugin.FacebookClient.CrossFacebookClient.DeviceUser = null;
        }

        [Fact]
        public void CreateNamedAccountStoresItsKeyAndOpensHome()
        {
            var app = NewUser();
            var name = FreeName();
            OpenCreateAccount(app);
            Type(app, "Username_box", name);
            Tap(app, "createAccBtn");

            WaitForHome(app);
            AssertStored(name);
        }

        [Fact]
        public void CreateAccountRefusesBadNamesAndTakenNames()
        {
            var app = NewUser();
            var page = OpenCreateAccount(app);
            // Cleared so the wait below only sees toasts raised by this tap.
            CrossToastPopUp.DeviceToasts.Clear();
            Type(app, "Username_box", "short");
            Tap(app, "createAccBtn");
            Assert.True(app.WaitFor(() => CrossToastPopUp.DeviceToasts.Contains(SharedTranslator.GetText("CreateAccountAccountValidLengthMessage")), AppFixture.Timeout));
            // Twelve characters pass the length check that "short" failed, but the uppercase W and
            // the 6 make the characters message the expected one.
            Type(app, "Username_box", "Walletcarol6");
            Tap(app, "createAccBtn");
            Assert.True(app.WaitFor(() => CrossToastPopUp.DeviceToasts.Contains(SharedTranslator.GetText("CreateAccountValidCharactersMessage")), AppFixture.Timeout));

            // walletcarol1 is the name already tied to CarolKey, so the create request is refused
            // with message C and nothing is stored.
            Type(app, "Username_box", "walletcarol1");
            Tap(app, "createAccBtn");
            Assert.Equal(SharedTranslator.GetText("CreateAccountResultMessageC"), Refusal(app, page));
        }

        [Fact]
        public void CreateAccountShowsTheFailureWhenTheBackendGivesNoVerdictAndTheChainHasNoAccount()
        {
            var app = NewUser();
            var page = OpenCreateAccount(app);
            // No answer from the backend, then an unlisted code whose message the create page knows.
            foreach (var (status, body, text) in new[] { (500, "", "CreateAccountFailedMessage"), (200, "{\"ResultCode\":3010002,\"ResultMessage\":\"Invalid setting. Private key is not valid.\"}", "CreateAccountResultMessageH") })
                using (var node = new FailingNode("/creator", status, body))
                {
                    // The creator API setting is pointed at this node before the tap, so the
                    // request reaches the failing endpoint.
                    Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("AccountCreatorApi", node.Url + "/creator/");
                    Type(app, "Username_box", FreeName());
                    Tap(app, "createAccBtn");
                    Assert.Equal(SharedTranslator.GetText(text), Refusal(app, page));
                    // The button must come back enabled after the refusal, or the next pass could
                    // not create.
                    Assert.True(app.WaitFor(() => app.RunOnUi(() => page.FindByName<View>("createAccBtn").IsEnabled), AppFixture.Timeout));
                }
        }

        [Fact]
        public void OneClickAccountGetsANameFromTheBackend()
        {
            // Nothing to preset for one-click; the assertion after it checks that no social
            // account is stored.
            CreateThrough("OneClickAccount", () => { });
            Assert.Empty(App.SocialAccDb.GeAccountsAsync().Result);
        }

        [Fact]
        public void GoogleAndFacebookSigninStoreTheSocialAccountAndCreateOne()
        {
            CreateThrough("Signin", () => Plugin.GoogleClient.CrossGoogleClient.DeviceUser = new Plugin.GoogleClient.Shared.GoogleUser { Id = "g1", Email = "dana@example.com", Name = "Dana" });
            Assert.Equal("dana@example.com", App.SocialAccDb.GeAccountsAsync().Result.Single().Email);

            // Removes the account the Google pass created, so NewUser again lands on the sign-in
            // page.
            App.Database.DeleteAllAccountsAsync().Wait();
            CreateThrough("SigninFacebook", () => Plugin.FacebookClient.CrossFacebookClient.DeviceUser = new Dictionary<string, string> { ["id"] = "f1", ["email"] = "erin@example.com", ["first_name"] = "Erin", ["last_name"] = "F" });
            var social = App.SocialAccDb.GeAccountsAsync().Result.Single();
            // The stored name joins first_name and last_name with a space.
            Assert.Equal(("erin@example.com", "Erin F"), (social.Email, social.Name));
        }

        [Fact]
        public void SocialSigninWithoutEmailShowsTheMessage()
        {
            var app = NewUser();
            // The empty Email is what leads to the GmailError alert rather than the option list.
            Plugin.GoogleClient.CrossGoogleClient.DeviceUser = new Plugin.GoogleClient.Shared.GoogleUser { Id = "g2", Email = "", Name = "Nomail" };
            Tap(app, ButtonWithText(app, "Signin"));

            Assert.Equal(SharedTranslator.GetText("GmailError"), Refusal(app, app.Page));
            Assert.Empty(App.SocialAccDb.GeAccountsAsync().Result);
            Assert.Empty(app.Popups);
        }

        [Fact]
        public void SigninWithoutSocialForgetsTheSocialAccountAndCreatesANamedOne()
        {
            var app = NewUser();
            Plugin.GoogleClient.CrossGoogleClient.DeviceUser = new Plugin.GoogleClient.Shared.GoogleUser { Id = "g3", Email = "fay@example.com", Name = "Fay" };
            Tap(app, ButtonWithText(app, "Signin"));
            // With an email, the social account is stored before the option list appears; the
            // background click then closes that popup.
            Assert.True(app.WaitFor(() => app.Popups.Count > 0, AppFixture.Timeout), $"shown: {app.Screen} {Dialogs(app)}");
            Assert.Single(App.SocialAccDb.GeAccountsAsync().Result);
            app.RunOnUi(() => app.Popups.Last().SendBackgroundClick());
            Assert.True(app.WaitFor(() => app.Popups.Count == 0, AppFixture.Timeout));

            // Signing in without social removes the stored social account and leads to
            // ImportRegister, where account creation can still be opened.
            Tap(app, ButtonWithText(app, "SigninWithoutSocial"));
            Assert.True(app.WaitFor(() => app.Page is ImportRegister, AppFixture.Timeout), $"shown: {app.Page}");
            Assert.Empty(App.SocialAccDb.GeAccountsAsync().Result);
            OpenCreateAccount(app);
        }

        [Fact]
        public void ImportByPrivateKeyStoresTheAccountWithItsPin()
        {
            var app = NewUser();
            OpenImportAccount(app);
            Type(app, "PrivateKey_box", CarolKey);
            Tap(app, "importBtn");

            WaitForHome(app);
            var stored = App.Database.GeAccountsAsync().Result.Single();
            Assert.Equal("walletcarol1", stored.AccountName);
            // Only checks that the stored PIN is not the bare SHA-256 of the digits.
            Assert.NotEqual(StringHelper.StringSha256Hash("123456"), stored.SecuredPin);
            // The private key is kept in secure storage under "AccountId_" followed by the
            // account's row ID.
            Assert.Equal(CarolKey, Xamarin.Essentials.SecureStorage.GetAsync("AccountId_" + stored.ID).Result);
        }

        [Fact]
        public void ImportRefusesShortKeysAndKeysWithoutAccount()
        {
            var app = NewUser();
            var page = OpenImportAccount(app);
            // Dropping the first character makes the key one short, and the import button must
            // stay disabled.
            Type(app, "PrivateKey_box", CarolKey.Substring(1));
            Assert.False(app.RunOnUi(() => page.FindByName<Button>("importBtn").IsEnabled));

            // A freshly generated key is well formed but owns no account on the fixture chain.
            Type(app, "PrivateKey_box", EosSharp.Core.Helpers.CryptoHelper.GenerateKeyPair().PrivateKey);
            Tap(app, "importBtn");
            Assert.Contains("Account does not exists!", Refusal(app, page));
        }

        [Fact]
        public void ConfirmingADifferentPinGoesBackWithTheMismatchMessage()
        {
            var app = NewUser();
            Tap(app, ButtonWithText(app, "CreateNewAccount"));
            TapOption(app);
            Assert.True(app.WaitFor(() => app.Page is SetaPin, AppFixture.Timeout));
            var setaPin = app.Page;
            TypePin(app, "12345");
            // Five digits typed: the first five dots have opacity 1 and the sixth stays at 0.5.
            Assert.Equal(new[] { 1.0, 1, 1, 1, 1, 0.5 }, Dots(app));
            TypePin(app, "6");
            Assert.True(app.WaitFor(() => app.Page is ConfirmPin, AppFixture.Timeout));
            CrossToastPopUp.DeviceToasts.Clear();
            // A different confirmation must return to the same SetaPin instance and raise the
            // PinNotMatch toast.
            TypePin(app, "654321");

            Assert.True(app.WaitFor(() => app.Page == setaPin, AppFixture.Timeout), $"shown: {app.Page}");
            Assert.Contains(SharedTranslator.GetText("PinNotMatch"), CrossToastPopUp.DeviceToasts);
        }

        [Fact]
        public void ReturningUserUnlocksWithThePinAndReachesTheNode()
        {
            var app = ReturningUser(null);
            CrossToastPopUp.DeviceToasts.Clear();
            TypePin(app, "111111");
            Assert.True(app.WaitFor(() => CrossToastPopUp.DeviceToasts.Contains(SharedTranslator.GetText("title_enter_pin_invalid")), AppFixture.Timeout));
            // After a wrong PIN all six dots are back to 0.5.
            Assert.Equal(Enumerable.Repeat(0.5, 6), Dots(app));

            // Clearing the endpoint makes the assertion below depend on the unlock choosing the
            // fixture server, compared without trailing slashes.
            App.ActiveEndpoint = null;
            TypePin(app, "123456");
            WaitForHome(app);
            Assert.Equal(AppFixture.Servers.Url.TrimEnd('/'), App.CurrentAPI.TrimEnd('/'));
        }

        [Fact]
        public void ATapWhileTheSixthDigitIsCheckedIsDropped()
        {
            var app = ReturningUser(null);
            var page = app.Page;
            // Seven clicks in one UI pass: the extra 6 lands while 123456 is checked, and Home
            // must still be reached.
            app.RunOnUi(() => { foreach (var digit in "1234566") Buttons(page).First(button => button.Text == digit.ToString()).SendClicked(); });
            WaitForHome(app);
        }

        [Fact]
        public void FingerprintPassesThePinStepOnlyWhenTheFingerMatches()
        {
            var app = ReturningUser(false);
            // A non-matching finger leaves the PIN page showing, with the view model's fingerprint
            // image set to "timeout".
            Assert.True(app.WaitFor(() => app.Page is SetaPin && ((ViewModels.SetPinViewModel)app.Page.BindingContext).ImageFingerprint == "timeout", AppFixture.Timeout));

            // The second launch reuses the account imported by the first call, so no import is
            // repeated.
            app = ReturningUser(true);
            WaitForHome(app);
        }

        [Fact]
        public void BackOnCreateOrImportGoesBackToThePinPageAndStaysThere()
        {
            foreach (var open in new Func<AppHandle, Page>[] { OpenCreateAccount, OpenImportAccount })
            {
                var app = NewUser();
                open(app);
                app.RunOnUi(() => app.MainPage.SendBackButtonPressed());
                Assert.True(app.WaitFor(() => app.Page is SetaPin, AppFixture.Timeout), $"shown: {app.Page}");
                // WaitFor returning false over one second means the app stayed on the PIN page.
                Assert.False(app.WaitFor(() => !(app.Page is SetaPin), TimeSpan.FromSeconds(1)), $"shown: {app.Page}");
            }
        }

        // A new user (with the device as presetDevice leaves it) taps the sign-in page's button and sets the PIN; the
        // account the backend made is stored.
        static void CreateThrough(string button, Action presetDevice)
        {
            var app = NewUser();
            presetDevice();
            Tap(app, ButtonWithText(app, button));
            ChooseOptionAndSetPin(app);
            WaitForHome(app);
            // The backend chooses the name, so it is read from the current account.
            AssertStored(App.CurrentAccount.AccountName);
        }

        // Launches as a new user and waits for the sign-in page.
        static AppHandle NewUser()
        {
            var app = AppFixture.Launch();
            Assert.True(app.WaitFor(() => app.Page is ExternalSignin, AppFixture.Timeout), $"shown: {app.Page}");
            return app;
        }

        // Imports walletcarol1 with PIN 123456 (unless an account is stored), then launches again as that returning user.
        static AppHandle ReturningUser(bool? fingerprint)
        {
            // Imports only when no account is stored, which lets the fingerprint test call this
            // twice.
            if (!App.Database.GeAccountsAsync().Result.Any())
            {
                var app = NewUser();
                OpenImportAccount(app);
                Type(app, "PrivateKey_box", CarolKey);
                Tap(app, "importBtn");
                WaitForHome(app);
            }
            // Launches through Host with the fixture's servers so the Fingerprint option can be
            // passed.
            var returning = Host.Launch(new HostOptions { Servers = AppFixture.Servers.Url, Fingerprint = fingerprint });
            Assert.True(returning.WaitFor(() => returning.Page is SetaPin, AppFixture.Timeout), $"shown: {returning.Page}");
            return returning;
        }

        static Page OpenCreateAccount(AppHandle app)
        {
            Tap(app, ButtonWithText(app, "CreateNewAccount"));
            ChooseOptionAndSetPin(app);
            Assert.True(app.WaitFor(() => app.Page is CreateAccount, AppFixture.Timeout), $"shown: {app.Page}");
            return app.Page;
        }

        static Page OpenImportAccount(AppHandle app)
        {
            Tap(app, ButtonWithText(app, "ImportAccount"));
            ChooseOptionAndSetPin(app);
            Assert.True(app.WaitFor(() => app.Page is ImportAccount, AppFixture.Timeout), $"shown: {app.Page}");
            return app.Page;
        }

        static void ChooseOptionAndSetPin(AppHandle app)
        {
            TapOption(app);
            Assert.True(app.WaitFor(() => app.Page is SetaPin, AppFixture.Timeout), $"shown: {app.Page}");
            TypePin(app, "123456");
            Assert.True(app.WaitFor(() => app.Page is ConfirmPin, AppFixture.Timeout), $"shown: {app.Page}");
            TypePin(app, "123456");
        }

        // Taps the first (only) option of the create or import list.
        static void TapOption(AppHandle app)
        {
            Assert.True(app.WaitFor(() => app.Popups.Count > 0, AppFixture.Timeout), $"shown: {app.Screen} {Dialogs(app)}");
            // Row 0 is tapped on the topmost popup through ListView's NotifyRowTapped.
            app.RunOnUi(() => app.Popups.Last().FindByName<ListView>("createOptions").NotifyRowTapped(0, null));
        }

        static void TypePin(AppHandle app, string digits)
        {
            // The page is captured once so every digit goes to the page shown at the start, even
            // after the sixth digit navigates away.
            var page = app.Page;
            foreach (var digit in digits)
                app.RunOnUi(() => Buttons(page).First(button => button.Text == digit.ToString()).SendClicked());
        }

        static double[] Dots(AppHandle app)
        {
            // Reads the opacity of the frames point1 to point6 in order.
            return app.RunOnUi(() => Enumerable.Range(1, 6).Select(i => app.Page.FindByName<Frame>("point" + i).Opacity).ToArray());
        }

        static void Type(AppHandle app, string name, string text)
        {
            app.RunOnUi(() => ((InputView)app.Page.FindByName<View>(name)).Text = text);
        }

        static void Tap(AppHandle app, string name)
        {
            app.RunOnUi(() => app.Page.FindByName<Button>(name).SendClicked());
        }

        static void Tap(AppHandle app, Button button)
        {
            app.RunOnUi(() => button.SendClicked());
        }

        static Button ButtonWithText(AppHandle app, string key)
        {
            // Single fails when no button, or more than one, shows the translated text.
            return app.RunOnUi(() => Buttons(app.Page).Single(button => button.Text == SharedTranslator.GetText(key)));
        }

        static IEnumerable<Button> Buttons(Element element)
        {
            // Walks logical children recursively; a button's own children are not searched.
            return element.LogicalChildren.SelectMany(child => child is Button button ? new[] { button } : Buttons(child));
        }

        static void WaitForHome(AppHandle app)
        {
            Assert.True(app.WaitFor(() => app.Page is Home, AppFixture.Timeout), $"shown: {app.Page} {Dialogs(app)}");
        }

        // Answers the alert the app shows, checks that the page stays and nothing is stored, and returns the message.
        static string Refusal(AppHandle app, Page page)
        {
            // Waits for an alert, answers it with SetResult(true), then checks that the page did
            // not change and no account was stored.
            Assert.True(app.WaitFor(() => app.Dialogs.OfType<AlertArguments>().Any(), AppFixture.Timeout), $"shown: {app.Page}");
            var alert = app.Dialogs.OfType<AlertArguments>().First();
            alert.SetResult(true);
            Assert.Same(page, app.Page);
            Assert.Empty(App.Database.GeAccountsAsync().Result);
            return alert.Message;
        }

        static string Dialogs(AppHandle app)
        {
            return string.Join("; ", app.Dialogs.OfType<AlertArguments>().Select(alert => alert.Message));
        }

        static string FreeName()
        {
            // A GUID in N format has 32 hex characters; its letters are kept, "abcdefghijkl" pads
            // them, and 11 are taken after "j". If the GUID held only the letters f, a and b, the
            // name would be "jfababcdefgh", twelve lowercase letters.
            return "j" + new string(Guid.NewGuid().ToString("N").Where(char.IsLetter).Concat("abcdefghijkl").Take(11).ToArray());
        }

        static void AssertStored(string name)
        {
            var stored = App.Database.GeAccountsAsync().Result.Single(account => account.AccountName == name);
            var key = Xamarin.Essentials.SecureStorage.GetAsync("AccountId_" + stored.ID).Result;
            // Derives the public key from the private key stored for the account.
            var publicKey = EosSharp.Core.Helpers.CryptoHelper.PrivKeyStringToPubKeyString(key);
            // Reads the fixture chain's account under its state lock and compares the normalized
            // public key with its active key.
            lock (AppFixture.Servers.State.Lock)
                Assert.Equal(Servers.ChainState.NormalizeKey(publicKey), AppFixture.Servers.State.FindAccount(name)?.active_key);
        }
    }
}
