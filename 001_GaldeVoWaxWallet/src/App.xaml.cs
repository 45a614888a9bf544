/*
 * Holds process-wide static state for the wallet app and picks the first page at startup. The
 * database wrappers are created lazily on first read. The current account, active endpoint and
 * exchange provider are kept in static fields, and most API addresses are read from Settings on
 * every access. The constructor registers the licence, sets the Android keyboard mode, creates the
 * exchange provider and loads the XAML. It then reads the stored accounts: with none it opens
 * external sign-in, otherwise it loads the first account's private key and opens the PIN page. Any
 * failure in that step is reported to the crash logger and falls back to sign-in.
 */
using GaldeVo.WaxWallet.Database;
using GaldeVo.WaxWallet.Dependencies;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Utilities;
using GaldeVo.WaxWallet.Views;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using System.IO;
using System.Linq;
using Syncfusion.Licensing;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Essentials;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.ApiClient;
using System.Collections.Generic;
using GaldeVo.WaxWallet.CryptoExchange.CryptoCompare;
using GaldeVo.WaxWallet.Enums;

namespace GaldeVo.WaxWallet
{
    public partial class App : Xamarin.Forms.Application
    {
        /// <summary>
        /// Backing field for Database. It stays null when the constructor throws, so the next read
        /// of Database tries to build it again.
        /// </summary>
        private static AccountDb _accountDb;
        public static AccountDb Database
        {
            get
            {
                if (_accountDb == null)
                {
                    try
                    {
                        // The file is in the LocalApplicationData folder. KeyDb and SocialAccDb
                        // open the same file name, so all three wrappers share one database file.
                        _accountDb = new AccountDb(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GaldeVo_AccountDB.db3"));
                    }
                    catch (Exception)
                    {
                    }
                }
                return _accountDb;
            }
        }

        /// <summary>
        /// Uses the same lazy, exception-swallowing pattern as Database, so callers can receive
        /// null.
        /// </summary>
        private static KeyDb _keyDb;
        public static KeyDb KeyDb
        {
            get
            {
                if (_keyDb == null)
                {
                    try
                    {
                        _keyDb = new KeyDb(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GaldeVo_AccountDB.db3"));
                    }
                    catch (Exception)
                    {
                    }
                }
                return _keyDb;
            }
        }

        private static SocialAccountDb _socialAccountDb;
        public static SocialAccountDb SocialAccDb
        {
            get
            {
                if (_socialAccountDb == null)
                {
                    try
                    {
                        // Shares the account database file rather than using a separate social account file.
                        _socialAccountDb = new SocialAccountDb(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GaldeVo_AccountDB.db3"));
                    }
                    catch (Exception)
                    {
                    }
                }
                return _socialAccountDb;
            }
        }

        public static string CurrentAPI
        {
            get
            {
                // The null-conditional operator makes this null until ActiveEndpoint has been
                // assigned.
                return ActiveEndpoint?.Url;
            }
        }

        public static string CurrentChainId
        {
            get
            {
                // Always the main chain constant; nothing here switches chains.
                return Constants.ConstantsManager.MAIN_CHAIN_ID;
            }
        }

        public static string CurrentAccountCreatorApi
        {
            get
            {
                // Read from Settings on each access, so a changed setting is picked up on the next
                // read.
                return Settings.AccountCreatorApi;
            }
        }

        public static string CurrentAccountCreatorSocialApi
        {
            get
            {
                return Settings.AccountCreatorSocialApi;
            }
        }

        public static string CurrentAuthApi
        {
            get
            {
                return Settings.AuthApi;
            }
        }

        public static string CurrentGetAccountByImeiApi
        {
            get
            {
                // A fixed address rather than a stored setting, unlike the account creator and
                // auth APIs.
                return "https://accounts.wallet.example/imei/";
            }
        }

        public static string CurrentBlockchainExplorer
        {
            get
            {
                return "https://explorer.wallet.example/";
            }
        }

        /// <summary>
        /// Set by the constructor to the first stored account; it stays null when no accounts
        /// exist.
        /// </summary>
        private static AccountModel _currentAccount;
        public static AccountModel CurrentAccount
        {
            get { return _currentAccount; }
            set { _currentAccount = value; }
        }

        private static Endpoint _activeEndpoint;
        public static Endpoint ActiveEndpoint
        {
            get { return _activeEndpoint; }
            set { _activeEndpoint = value; }
        }

        public string Language
        {
            get { return Settings.Language; }
            // Writes Settings and raises OnPropertyChanged only when the value changes, so
            // assigning the same value does nothing.
            set { if (Settings.Language == value) return; Settings.Language = value; OnPropertyChanged(nameof(Language)); }
        }

        public bool IsRTL
        {
            get { return Settings.IsRTL; }
            set { if (Settings.IsRTL == value) return; Settings.IsRTL = value; OnPropertyChanged(nameof(IsRTL)); }
        }

        /// <summary>
        /// Starts as true on each launch and is kept only in memory.
        /// </summary>
        private static bool _showUpdateNotification = true;
        public static bool ShowUpdateNotification
        {
            get { return _showUpdateNotification; }
            set { _showUpdateNotification = value; }
        }

        private static CryptoExchange.ICryptoExchangeProvider _cryptoExchangeProvider;
        public static CryptoExchange.ICryptoExchangeProvider CryptoExchange
        {
            get
            {
                return _cryptoExchangeProvider;
            }
            set
            {
                _cryptoExchangeProvider = value;
            }
        }

        /// <summary>
        /// Both delegates are assigned from outside this class. While either one is unassigned, no
        /// alert message is produced.
        /// </summary>
        public static Func<bool> IsJailBroken;

        public static Func<IEnumerable<string>> JailBreaks;

        public static string GetJailBreakAlertMessage()
        {
            if (IsJailBroken == null || JailBreaks == null)
                return null;
            // Returns null when the device is not flagged. Otherwise it joins the reported names,
            // so entries "a" and "b" give "a, b".
            return IsJailBroken() ? String.Join(", ", JailBreaks()) : null;
        }

        public static bool IsConnected()
        {
            // Only full Internet access counts. Local, constrained or no access all return false.
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }

        public App()
        {
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            // prevent keyboard from hiding entry fields
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

            // The provider is built from the stored exchange URL, so later changes to that setting
            // need a new provider.
            CryptoExchange = new CryptoCompareExchangeProvider(Settings.CryptoExchangeUrl, "YOUR_CRYPTOCOMPARE_API_KEY");
            InitializeComponent();

            try
            {
                // The constructor blocks on this task with .Result, so startup waits for the
                // database read; if the query or the Database getter fails (null), the catch below
                // reports it and opens sign-in.
                var accounts = Database.GeAccountsAsync().Result;

                // An empty account list means there is nothing to unlock, so the user is sent to
                // sign-in.
                if (!accounts.Any())
                {
                    Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new ExternalSignin());
                }
                else
                {
                    // Language is the stored setting; right-to-left is turned on only when it
                    // is Arabic ("ar-EG").
                    IsRTL = Language.StartsWith("ar");
                    // The first account in the order returned by GeAccountsAsync becomes current,
                    // and its key is loaded before the PIN page opens.
                    CurrentAccount = accounts.First();
                    CurrentAccount.LoadPrivateKey();

                    // The PIN page is told to redirect to the splash page after it finishes.
                    Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new SetaPin(false, null, false, false, RedirectTo.Splash, null));
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the database read, the key load or page creation all end here,
                // and the user lands on sign-in.
                DependencyService.Get<ICrashLogger>().Report(ex);
                Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new ExternalSignin());
            }
        }

        /// <summary>
        /// The lifecycle hooks are empty, so resuming or sleeping does not refresh any of the
        /// static state above.
        /// </summary>
        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
