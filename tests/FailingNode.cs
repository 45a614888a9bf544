/*
 * Tests should create this node in a using block: construction swaps the app's active endpoint
 * URL, and Dispose puts the saved URL back and stops the server. Port 0 lets the OS pick a free
 * port.
 */
using System;
using System.Linq;
using System.Net.Http;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;

namespace GaldeVo.WaxWallet.Tests
{
    // A chain node on 127.0.0.1 whose calls on one path answer one HTTP status and body, for the error paths; every
    // other call goes on to the replacement servers. While it lives, the app's active endpoint is this node.
    public sealed class FailingNode : IDisposable
    {
        static readonly HttpClient Client = new HttpClient();

        readonly WebApplication server;
        readonly string endpointBefore;

        public string Url => server.Urls.First();

        public FailingNode(string path, int status, string body)
        {
            server = WebApplication.Create(new[] { "--urls", "http://127.0.0.1:0" });
            ((IApplicationBuilder)server).Run(async context =>
            {
                // Matching is by whole segments, so a path of /v1/chain catches /v1/chain/get_info
                // but not /v1/chainx.
                if (context.Request.Path.StartsWithSegments(path))
                {
                    context.Response.StatusCode = status;
                    await context.Response.WriteAsync(body);
                    return;
                }
                // The base URL's trailing slash is trimmed because the request path already starts
                // with one.
                var request = new HttpRequestMessage(new HttpMethod(context.Request.Method), AppFixture.Servers.Url.TrimEnd('/') + context.Request.Path + context.Request.QueryString)
                {
                    Content = new StreamContent(context.Request.Body),
                };
                var response = await Client.SendAsync(request);
                context.Response.StatusCode = (int)response.StatusCode;
                context.Response.ContentType = response.Content.Headers.ContentType?.ToString();
                await response.Content.CopyToAsync(context.Response.Body);
            });
            // The server must start before Url is read, since port 0 only becomes a real port once
            // the server binds.
            server.Start();
            // With no active endpoint nothing is swapped, and Dispose then leaves it alone as
            // well.
            endpointBefore = App.ActiveEndpoint?.Url;
            if (App.ActiveEndpoint != null)
                App.ActiveEndpoint.Url = Url;
        }

        public void Dispose()
        {
            if (App.ActiveEndpoint != null)
                App.ActiveEndpoint.Url = endpointBefore;
            server.StopAsync().Wait();
        }
    }
}
