/*
 * Sends HTTP requests to the node addressed by Config.HttpEndpoint and turns the JSON replies into
 * typed objects. The two get_actions calls build their own request, send it on a static HttpClient
 * and read the body as a stream through BuildSendResponse and DeserializeJsonFromStream. The v2
 * state calls instead pass the URL, and any body, to the injected IHttpHandler. On the first path,
 * a reply with a non-success status becomes a thrown exception before anything is deserialized.
 */
using EosSharp.Core;
using EosSharp.Core.Api.v1;
using EosSharp.Core.Exceptions;
using EosSharp.Core.Interfaces;
using Newtonsoft.Json;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace RendaNo.Wallet.EosSdk.EosSharpEx
{
    public class EosApiEx
    {
        /// <summary>
        /// Static, so every instance and every call shares one client and its connection pool.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        public EosConfigurator Config { get; set; }
        public IHttpHandler HttpHandler { get; set; }

        public EosApiEx(EosConfigurator config, IHttpHandler httpHandler)
        {
            Config = config;
            HttpHandler = httpHandler;
        }

        /// <summary>
        /// POSTs the request as JSON to the v1 history endpoint and deserializes the streamed body;
        /// a failed status throws from BuildSendResponse first.
        /// </summary>
        public async Task<GetActionsResponseEx> GetActionsHybirion(GetActionsRequest data)
        {
            var url = $"{Config.HttpEndpoint}/v1/history/get_actions";
            var request = BuildJsonRequestMessage(url, data);
            var result = await SendAsync(request);
            return DeserializeJsonFromStream<GetActionsResponseEx>(result);
        }

        public async Task<GetActionsResponseExV2> GetActionsHybirionV2(GetActionsRequestV2 data)
        {
            // Paging goes in the query string of a GET, for example limit 10, skip 20, account
            // "abc" gives ".../v2/history/get_actions?limit=10&skip=20&account=abc".
            var url = $"{Config.HttpEndpoint}/v2/history/get_actions?limit={data.limit}&skip={data.skip}&account={data.account_name}";
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            var result = await SendAsync(request);
            return DeserializeJsonFromStream<GetActionsResponseExV2>(result);
        }

        public async Task<GetKeyAccountsResponse> GetKeyAccountsV2(GetKeyAccountsRequest data)
        {
            var url = $"{Config.HttpEndpoint}/v2/state/get_key_accounts";
            // Errors on this path are handled by the IHttpHandler, not by BuildSendResponse.
            return await HttpHandler.PostJsonAsync<GetKeyAccountsResponse>(url, data);
        }

        public async Task<GetCurrencyBalanceResponseV2> GetBalanceV2(string accountName)
        {
            var url = $"{Config.HttpEndpoint}/v2/state/get_tokens?account={accountName}";
            return await HttpHandler.GetJsonAsync<GetCurrencyBalanceResponseV2>(url);
        }

        public async Task<GetAccountResponseV2> GetAccountV2(string accountName)
        {
            var url = $"{Config.HttpEndpoint}/v2/state/get_account?account={accountName}";
            return await HttpHandler.GetJsonAsync<GetAccountResponseV2>(url);
        }

        /// <summary>
        /// Generic over the row type, so the caller chooses what each table row is deserialized
        /// into.
        /// </summary>
        public async Task<GetTableRowsResponse<TRowType>> GetTableRowsV2<TRowType>(GetTableRowsRequest data) 
        {
            var url = $"{Config.HttpEndpoint}/v2/state/get_table_rows";
            return await HttpHandler.PostJsonAsync<GetTableRowsResponse<TRowType>>(url, data);
        }

        public async Task<Stream> SendAsync(HttpRequestMessage request)
        {
            // ResponseHeadersRead completes once headers arrive, leaving the body unbuffered for
            // the caller to read as a stream.
            var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
            return await BuildSendResponse(response);
        }

        public async Task<Stream> BuildSendResponse(HttpResponseMessage response)
        {
            var stream = await response.Content.ReadAsStreamAsync();

            // On success the stream is returned unread; whoever consumes it must dispose it, as
            // DeserializeJsonFromStream does.
            if (response.IsSuccessStatusCode) return stream;

            // The failure path reads the whole body to text so it can be parsed and also kept in
            // the exception.
            var content = await StreamToStringAsync(stream);
            ApiErrorException apiError;

            try
            {
                apiError = JsonConvert.DeserializeObject<ApiErrorException>(content);
            }
            catch (System.Exception)
            {
                // A body that isn't valid JSON for ApiErrorException still surfaces, as a generic
                // exception with the status code and raw text.
                throw new ApiException()
                {
                    StatusCode = (int)response.StatusCode,
                    Content = content,
                };
            }

            // An empty or whitespace-only body parses to null: then the generic exception carries the status code
            // and raw text too.
            throw (System.Exception)apiError ?? new ApiException() { StatusCode = (int)response.StatusCode, Content = content };
        }

        public async Task<string> StreamToStringAsync(Stream stream)
        {
            string content = null;

            // A null stream yields null content; otherwise the stream is read to its end and
            // disposed along with the reader.
            if (stream != null)
            {
                using (var sr = new StreamReader(stream))
                {
                    content = await sr.ReadToEndAsync();
                }
            }

            return content;
        }

        public TData DeserializeJsonFromStream<TData>(Stream stream)
        {
            // A null or unreadable stream returns default(TData), which is null for the reference
            // types used here.
            if (stream == null || !stream.CanRead)
            {
                return default(TData);
            }

            // Disposing the readers also disposes the stream, releasing the response body.
            using (var streamReader = new StreamReader(stream))
            using (var jsonTextReader = new JsonTextReader(streamReader))
            {
                // Default settings: property names match JSON keys, falling back to a
                // case-insensitive match.
                var jsonSerializer = JsonSerializer.Create();
                return jsonSerializer.Deserialize<TData>(jsonTextReader);
            }
        }

        public HttpRequestMessage BuildJsonRequestMessage(string url, object data)
        {
            // The Newtonsoft-serialized data is sent as a UTF-8 application/json body on a POST.
            return new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json"),
            };
        }
    }
}
