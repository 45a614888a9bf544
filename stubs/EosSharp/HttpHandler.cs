// Stand-in for EosSharp's HttpHandler (the package is not served here): JSON POST/GET with the node's errors as exceptions.
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using EosSharp.Core.Exceptions;
using EosSharp.Core.Interfaces;
using Newtonsoft.Json;

namespace EosSharp
{
    public class HttpHandler : IHttpHandler
    {
        private static readonly HttpClient client = new HttpClient();

        public async Task<TResponseData> PostJsonAsync<TResponseData>(string url, object data)
        {
            var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
            return await ReadResponse<TResponseData>(await client.PostAsync(url, content));
        }

        public async Task<TResponseData> GetJsonAsync<TResponseData>(string url)
        {
            return await ReadResponse<TResponseData>(await client.GetAsync(url));
        }

        /// <summary>
        /// A 2xx body is read as TResponseData; otherwise a body that parses with an "error" object becomes
        /// ApiErrorException, anything else ApiException with the status code and raw body.
        /// </summary>
        private static async Task<TResponseData> ReadResponse<TResponseData>(HttpResponseMessage response)
        {
            var content = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
                return JsonConvert.DeserializeObject<TResponseData>(content);

            ApiErrorException apiError = null;
            try
            {
                apiError = JsonConvert.DeserializeObject<ApiErrorException>(content);
            }
            catch (JsonException)
            {
            }
            if (apiError?.error == null)
                throw new ApiException { StatusCode = (int)response.StatusCode, Content = content };
            throw apiError;
        }
    }
}
