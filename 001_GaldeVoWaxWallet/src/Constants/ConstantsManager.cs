/*
 * Holds compile-time string constants for the wallet's remote endpoints: the main chain node and
 * chain ID, backend routes for account creation, social accounts, authentication and app settings,
 * an account explorer, a signing-request decode service and AtomicAssets routes. Entries
 * containing {0} are composite format strings that need one argument supplied through
 * string.Format before use.
 */
using EosSharp.Core.Api.v1;

namespace GaldeVo.WaxWallet.Constants
{
    public static class ConstantsManager
    {
        //Main 
        public const string MAIN_API = "https://chain-node.example";
        public const string MAIN_CHAIN_ID = "1064487b3cd1a897ce03ae5b6a865651747e2e152090f99c1d19d44e01aea5a4";
        public const string MAIN_ACCOUNT_CREATOR_API = "https://wallet-backend.example/api/accounts/";
        public const string MAIN_ACCOUNT_CREATOR_SOCIAL_API = "https://wallet-backend.example/api/accounts/social/";
        public const string MAIN_AUTH_API = "https://wallet-backend.example/api/users/authenticate/";
        /// <summary>
        /// The single placeholder ends the route, so the formatted value becomes the last path
        /// segment.
        /// </summary>
        public const string MAIN_GET_ACCOUNT_BY_IMEI_API = "https://wallet-backend.example/api/accounts/getaccountbyimei/{0}";
        public const string MAIN_APP_SETTINGS_API = "https://wallet-backend.example/api/app/";
        public const string MAIN_APP_SETTINGS_GET_ACTIVE_ENDPOINT_API = "https://wallet-backend.example/api/app/getactiveendpoint";
        public const string MAIN_APP_SETTINGS_CHECK_UPDATE_API = "https://wallet-backend.example/api/app/checkIfUpdateIsForced/{0}";

        public const string BLOCKCHAIN_EXPOLORER_MAINNET = "https://wax.bloks.io/account/";

        public const string ESR_REST = "https://signing-request-service.example/";
        /// <summary>
        /// A relative path meant to follow ESR_REST, whose trailing slash lets plain concatenation
        /// form the full decode address.
        /// </summary>
        public const string ESR_DECODE = "esr/decode";


        //AtomicAssets
        public const string ATOMIC_ASSETS_API = "https://wax.api.atomicassets.io/atomicassets/v1/";
        public const string ATOMIC_ASSETS_IPFS = "https://ipfs.io/ipfs/{0}";
        /// <summary>
        /// A relative query for ATOMIC_ASSETS_API, which ends in a slash, so appending this
        /// formatted string with an owner name yields the assets lookup.
        /// </summary>
        public const string ATOMIC_ASSETS_GET_ASSETS_BY_OWNER = "assets?owner={0}";
        public const string ATOMIC_ASSETS_EXPLORER = "https://wax.atomichub.io/explorer/asset/{0}";
    }
}
