// Replacement for the IPFS gateways the app loads NFT images from (not reachable here): /ipfs/{cid} and
// /v1/assets/{cid} answer the seed's image for that content id (blank placeholder pictures).
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Servers
{
    public static class IpfsApi
    {
        public static void Map(WebApplication app, ChainState state)
        {
            app.MapGet("/ipfs/{cid}", (string cid) => Image(state, cid));
            app.MapGet("/v1/assets/{cid}", (string cid) => Image(state, cid));
        }

        private static IResult Image(ChainState state, string cid)
        {
            lock (state.Lock)
            {
                if (!state.images.TryGetValue(cid, out var image))
                    return Results.NotFound();
                return Results.Bytes(Convert.FromBase64String(image), "image/png");
            }
        }
    }
}
