/*
 * Sends JSON-serialized requests to an HTTP API and turns JSON responses back into objects. Put,
 * Get and Delete resolve relative URLs against BaseAddress, which the static constructor reads
 * once from Settings, while Post sends to the URL as given and blocks the calling thread until the
 * reply is read. Each call creates and disposes its own HttpClient. Any exception, including a
 * non-success status, is reported through CrashLogger and swallowed: Post and Get then return
 * default, and Put and Delete just complete.
 */
using GaldeVo.WaxWallet.Dependencies;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Helpers
{
    public static class HttpHelper
    {
        /// <summary>
        /// Set once in the static constructor before any method runs; every call except Post builds
        /// its client's base Uri from it.
        /// </summary>
        private static readonly string BaseAddress;

        private static object _configurationManager;
        public static object ConfigurationManager
        {
            get { return _configurationManager; }
            private set { _configurationManager = value; }
        }

        private static ICrashLogger _crashLogger;
        /// <summary>
        /// Each catch block reports through this logger, so it must be non-null whenever a request
        /// can fail; the public setter lets callers replace the one resolved at startup.
        /// </summary>
        public static ICrashLogger CrashLogger
        {
            get { return _crashLogger; }
            set { _crashLogger = value; }
        }

        /// <summary>
        /// Runs on first access to any member; the logger comes from the Xamarin.Forms
        /// DependencyService, which gives null when no implementation is registered.
        /// </summary>
        static HttpHelper()
        {
            BaseAddress = Settings.ApiBaseAddress;
            CrashLogger = DependencyService.Get<ICrashLogger>();
        }

        /// <summary>
        /// Synchronous, JSON in and out; an empty token sends the request without an Authorization
        /// header.
        /// </summary>
        public static Res Post<Req, Res>(string url, Req contentValue, string token = "")
        {
            // Unlike the other methods no base address is set, so url must be absolute.
            using var client = new HttpClient();
            try
            {
                if (!string.IsNullOrEmpty(token))
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);

                var stringValue = JsonConvert.SerializeObject(contentValue);
                var content = new StringContent(stringValue, Encoding.UTF8, "application/json");

                var response = client.PostAsync(url, content).GetAwaiter().GetResult();

                // A non-2xx status throws here, so the caller gets default(Res), for example null
                // for a class type or 0 for int.
                response.EnsureSuccessStatusCode();

                var stringResult = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();

                var result = JsonConvert.DeserializeObject<Res>(stringResult);

                return result;

            }
            catch (Exception ex)
            {
                CrashLogger.Report(ex);
                return default;
            }
        }

        /// <summary>
        /// Sends no token and ignores the response body, so success is only a 2xx status.
        /// </summary>
        public static async Task Put<T>(string url, T contentValue)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    // A null or relative BaseAddress makes this constructor throw, which the catch
                    // reports like any request failure.
                    client.BaseAddress = new Uri(BaseAddress);

                    var content = new StringContent(JsonConvert.SerializeObject(contentValue), Encoding.UTF8, "application/json");

                    var response = await client.PutAsync(url, content);

                    response.EnsureSuccessStatusCode();
                };
            }
            catch (Exception ex)
            {
                CrashLogger.Report(ex);
            }
        }

        /// <summary>
        /// A failed request and a JSON body of null both return default(T), so callers cannot tell
        /// them apart.
        /// </summary>
        public static async Task<T> Get<T>(string url, string token = "")
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.BaseAddress = new Uri(BaseAddress);

                    if (!string.IsNullOrEmpty(token))
                        client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);

                    var response = await client.GetAsync(url);

                    response.EnsureSuccessStatusCode();

                    var stringResult = await response.Content.ReadAsStringAsync();

                    var result = JsonConvert.DeserializeObject<T>(stringResult);

                    return result;
                };
            }
            catch (Exception ex)
            {
                CrashLogger.Report(ex);
                return default;
            }
        }

        /// <summary>
        /// Uses the same base-address rules as Put, and likewise sends no token.
        /// </summary>
        public static async Task Delete(string url)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.BaseAddress = new Uri(BaseAddress);

                    var response = await client.DeleteAsync(url);

                    response.EnsureSuccessStatusCode();
                };
            }
            catch (Exception ex)
            {
                CrashLogger.Report(ex);
            }
        }
    }
}
