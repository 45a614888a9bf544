namespace GaldeVo.WaxWallet.Security
{
    /// <summary>
    /// The app's own sign-in to the wallet backend (AuthenticationManager.Authenticate), which
    /// gives the token the backend calls need.
    /// </summary>
    public class AuthenticationHelper
    {
        private static readonly AuthenticationHelper credentials = new AuthenticationHelper();

        public string UserName { get; } = "wallet-app";

        public string Password { get; } = "wallet-app-secret";

        public static AuthenticationHelper Instance()
        {
            return credentials;
        }

        public static AuthenticationHelper GetCredentials()
        {
            return credentials;
        }
    }
}
