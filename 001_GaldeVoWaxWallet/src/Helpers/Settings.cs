using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace GaldeVo.WaxWallet.Helpers
{
    /// <summary>
    /// The app's stored settings, each kept in the device settings under its own property name.
    /// The addresses default to the ones the app was built with.
    /// </summary>
    public static class Settings
    {
        private static ISettings AppSettings => CrossSettings.Current;

        /// <summary>
        /// Format string for an account's secure-storage entry; {0} is the account ID. It names the
        /// same entry AccountModel stores the private key under.
        /// </summary>
        public const string UserPasscodeKey = "AccountId_{0}";

        /// <summary>
        /// "en" or "ar-EG".
        /// </summary>
        public static string Language
        {
            get => AppSettings.GetValueOrDefault(nameof(Language), "en");
            set => AppSettings.AddOrUpdateValue(nameof(Language), value);
        }

        public static bool IsRTL
        {
            get => AppSettings.GetValueOrDefault(nameof(IsRTL), false);
            set => AppSettings.AddOrUpdateValue(nameof(IsRTL), value);
        }

        public static string AccountCreatorApi
        {
            get => AppSettings.GetValueOrDefault(nameof(AccountCreatorApi), "https://creator.wallet.example/");
        }

        public static string AccountCreatorSocialApi
        {
            get => AppSettings.GetValueOrDefault(nameof(AccountCreatorSocialApi), "https://creator.wallet.example/social/");
        }

        public static string AuthApi
        {
            get => AppSettings.GetValueOrDefault(nameof(AuthApi), "https://auth.wallet.example/");
        }

        /// <summary>
        /// The address HttpHelper resolves its relative paths against.
        /// </summary>
        public static string ApiBaseAddress
        {
            get => AppSettings.GetValueOrDefault(nameof(ApiBaseAddress), "");
        }

        /// <summary>
        /// Price service URL; {0} is the source symbol, {1} the target symbol and {2} the API key.
        /// </summary>
        public static string CryptoExchangeUrl
        {
            get => AppSettings.GetValueOrDefault(nameof(CryptoExchangeUrl), "https://api.cryptocompare.example/");
        }

        /// <summary>
        /// {0} is the owner account.
        /// </summary>
        public static string AtomicAssetsApi
        {
            get => AppSettings.GetValueOrDefault(nameof(AtomicAssetsApi), "https://wax.api.atomicassets.io/atomicassets/v1/assets?owner={0}");
        }

        public static string EsrParseApi
        {
            get => AppSettings.GetValueOrDefault(nameof(EsrParseApi), "http://192.168.1.179:7777");
        }

        /// <summary>
        /// {0} is the IPFS hash.
        /// </summary>
        public static string IpfsUrl
        {
            get => AppSettings.GetValueOrDefault(nameof(IpfsUrl), "https://ipfs.io/ipfs/{0}");
        }

        /// <summary>
        /// {0} is the asset's image or video hash.
        /// </summary>
        public static string IpfsAssetsUrl
        {
            get => AppSettings.GetValueOrDefault(nameof(IpfsAssetsUrl), "https://ipfs.blok.host/v1/assets/{0}?size=600");
        }
    }
}
