// Replacement for the CryptoCompare price API (not reachable here): /data/price answers the price of one fsym in
// each of the tsyms, from the prices in the seed, as {"USD": 0.05}.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public static class PriceApi
    {
        public static void Map(WebApplication app, ChainState state)
        {
            app.MapGet("/data/price", (HttpContext context) =>
            {
                var from = context.Request.Query["fsym"].ToString();
                var answer = new JObject();
                lock (state.Lock)
                {
                    if (!state.prices.TryGetValue(from, out var prices))
                        return Reply.Json(new JObject { ["Response"] = "Error", ["Message"] = "There is no data for the symbol " + from + " ." });
                    foreach (var to in context.Request.Query["tsyms"].ToString().Split(','))
                        if (prices.TryGetValue(to, out var price))
                            answer[to] = price;
                }
                return Reply.Json(answer);
            });
        }
    }
}
