// Replacement for the AtomicAssets API (not reachable here): the assets an account owns, from the NFTs in the
// chain state (their owner changes with each atomicassets::transfer).
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public static class AtomicAssetsApi
    {
        public static void Map(WebApplication app, ChainState state)
        {
            app.MapGet("/atomicassets/v1/assets", (HttpContext context) =>
            {
                var owner = context.Request.Query["owner"].ToString();
                lock (state.Lock)
                {
                    // Unlike the AtomicAssets API, which pages its answer (page and limit, 100 by
                    // default), this returns every matching asset at once, and an empty or missing
                    // owner matches all of them.
                    var assets = state.nfts.Where(n => string.IsNullOrEmpty(owner) || n.owner == owner).Select(n =>
                    {
                        var data = new JObject { ["name"] = n.name, ["img"] = n.img };
                        if (!string.IsNullOrEmpty(n.video))
                            data["video"] = n.video;
                        return new JObject
                        {
                            ["contract"] = n.contract,
                            ["asset_id"] = n.asset_id,
                            ["owner"] = n.owner,
                            ["is_transferable"] = n.is_transferable,
                            ["is_burnable"] = n.is_burnable,
                            ["collection"] = new JObject { ["collection_name"] = n.collection },
                            ["schema"] = new JObject { ["schema_name"] = n.schema },
                            ["name"] = n.name,
                            ["data"] = data
                        };
                    });
                    return Reply.Json(new JObject { ["success"] = true, ["data"] = new JArray(assets), ["query_time"] = 0 });
                }
            });
        }
    }
}
