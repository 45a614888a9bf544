/*
 * Static wrappers that read app settings through HttpHelper's asynchronous GET: the active
 * endpoint record and a version-update check.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using GaldeVo.WaxWallet.Helpers;


namespace GaldeVo.WaxWallet.ApiClient
{
    /// <summary>
    /// One node as returned in Data by GetActiveEndpoint, with flags for full history, active state
    /// and V2.
    /// </summary>
    public class Endpoint
    {
        public int Id { get; set; }
        public string Url { get; set; }
        public bool IsFullHistoryNode { get; set; }
        public bool IsActive { get; set; }
        public bool IsV2 { get; set; }
    }

    public class AppSettingsClient
    {
        public static async Task<ApiResult<Endpoint>> GetActiveEndpoint(string token = "")
        {

            return await GaldeVo.WaxWallet.Helpers.HttpHelper.Get<ApiResult<Endpoint>>("api/AppSettings/GetActiveEndpoint", token);
        }

        /// <summary>
        /// The version string goes into the query unchanged, and the answer comes back as a bool in
        /// Data.
        /// </summary>
        public static async Task<ApiResult<bool>> CheckVersionUpdate(string version, string token = "")
        {
            return await GaldeVo.WaxWallet.Helpers.HttpHelper.Get<ApiResult<bool>>(string.Format("api/AppSettings/CheckVersionUpdate?version={0}", version), token);
        }
    }
}
