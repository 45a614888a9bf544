// Replacement plumbing shared by the servers (no outside service is reachable here): JSON request bodies in,
// JSON answers out, with the node's error form for a failed rule.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public static class Reply
    {
        public static IResult Json(JToken token, int statusCode = 200)
        {
            return Results.Content(token.ToString(Formatting.None), "application/json", Encoding.UTF8, statusCode);
        }

        public static async Task<JObject> ReadBody(HttpRequest request)
        {
            var text = await new StreamReader(request.Body).ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
        }

        /// <summary>The node's time form, "2024-01-01T00:00:00.500" (UTC, no zone).</summary>
        public static string Time(DateTime time)
        {
            return time.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Runs a node call on the JSON body under the state's lock; a failed rule answers the node's error form
        /// with HTTP 500, and so does any other failure (as the node's unspecified exception).
        /// </summary>
        public static Func<HttpContext, Task<IResult>> Node(ChainState state, Func<HttpContext, JObject, JToken> call)
        {
            return context => Node(context, state, call);
        }

        private static async Task<IResult> Node(HttpContext context, ChainState state, Func<HttpContext, JObject, JToken> call)
        {
            try
            {
                var body = await ReadBody(context.Request);
                lock (state.Lock)
                    return Json(call(context, body));
            }
            catch (ChainException ex)
            {
                return Json(ex.ToJson(), 500);
            }
            catch (Exception ex)
            {
                return Json(new ChainException(0, "exception", "unspecified", ex.Message).ToJson(), 500);
            }
        }
    }
}
