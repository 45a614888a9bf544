/*
 * Builds account-creation requests and sends them through HttpHelper, and also looks up an account
 * by IMEI. Every method is static and keeps no state. The two creation calls post synchronously to
 * endpoints held on App and return the helper's result unchanged. The lookup sends an asynchronous
 * GET to a relative path.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace GaldeVo.WaxWallet.ApiClient
{

    public class CreateAccountReq
    {
        public string Account_Name { get; set; }
        public string Active_Public_Key { get; set; }
        public string Owner_Public_Key { get; set; }
        public string Unique_Id { get; set; }
    }

    public class CreateSocialAccountReq
    {
        public string Active_Public_Key { get; set; }
        public string Owner_Public_Key { get; set; }
        public string Email { get; set; }
        public string Unique_Id { get; set; }
    }

    public class AccountCreator
    {
        public static ApiResult CreateFreeAccount(string accountName, string publicKey, string uniqueId, string token = "")
        {
            // The single publicKey fills both the active and owner fields, so one key serves both
            // roles.
            CreateAccountReq req = new CreateAccountReq()
            {
                Account_Name = accountName,
                Active_Public_Key = publicKey,
                Owner_Public_Key = publicKey,
                Unique_Id = uniqueId
            }; 

            ApiResult res = GaldeVo.WaxWallet.Helpers.HttpHelper
                .Post<CreateAccountReq, ApiResult>(App.CurrentAccountCreatorApi, req, token);

            return res;
        }

        /// <summary>
        /// Unlike CreateFreeAccount, this sends an email instead of an account name, and the reply
        /// carries a string in Data.
        /// </summary>
        public static ApiResult<string> CreateSocialAccount(string publicKey, string email, string uniqueId, string token = "")
        {
            CreateSocialAccountReq req = new CreateSocialAccountReq()
            {
                Active_Public_Key = publicKey,
                Owner_Public_Key = publicKey,
                Email = email,
                Unique_Id = uniqueId
            };

            ApiResult<string> res = GaldeVo.WaxWallet.Helpers.HttpHelper
                .Post<CreateSocialAccountReq, ApiResult<string>>(App.CurrentAccountCreatorSocialApi, req, token);

            return res;
        }

        /// <summary>
        /// string.Format inserts the imei into the query string exactly as passed. The token
        /// defaults to an empty string.
        /// </summary>
        public static async Task<ApiResult<string>> GetAccountByImei(string imei, string token = "")
        {
            return await GaldeVo.WaxWallet.Helpers.HttpHelper
                .Get<ApiResult<string>>(string.Format("api/Account/GetAccountByImei?imei={0}", imei), token);
        }
    }
}
