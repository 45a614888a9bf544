/*
 * Posts a user name and password to the auth endpoint held on App. The caller reads the token from
 * the reply's Data.
 */
using System.Net.Http;

namespace GaldeVo.WaxWallet.ApiClient
{
    public class AuthenticationReq
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class AuthenticationRes
    {
        public string Token { get; set; }
    }

    public class AuthenticationManager
    {
        public static ApiResult<AuthenticationRes> Authenticate(string userName, string password)
        {
            AuthenticationReq req = new AuthenticationReq() { UserName = userName, Password = password };

            // An empty token is sent, and the Post runs synchronously before returning its result.
            return GaldeVo.WaxWallet.Helpers.HttpHelper.Post<AuthenticationReq, ApiResult<AuthenticationRes>>(App.CurrentAuthApi, req, "");
        }
    }
}
