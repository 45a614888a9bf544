// Replacement for every outside service the app calls (none is reachable here), in one program: the WAX chain
// node with its history and Hyperion, the wallet backend, the AtomicAssets API, the price API, IPFS and the signing
// request parse service, all on one address and one ChainState loaded from seed.json beside the program.
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Servers
{
    public class ServerHost : IDisposable
    {
        private readonly WebApplication App;

        /// <summary>The state the servers answer from; hold State.Lock while reading or changing it.</summary>
        public ChainState State { get; }

        private ServerHost(WebApplication app, ChainState state)
        {
            App = app;
            State = state;
        }

        /// <summary>The address the servers listen on, e.g. "http://127.0.0.1:5080" (the port chosen when 0 was asked).</summary>
        public string Url
        {
            get { return App.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First(); }
        }

        /// <summary>Starts the servers in this process on the url (e.g. "http://127.0.0.1:0"); Dispose stops them.</summary>
        public static ServerHost Start(string url)
        {
            var host = Create(new[] { "--urls", url });
            host.App.Start();
            return host;
        }

        /// <summary>Builds the servers from the command line (--urls), the appsettings.json, seed.json and abi folder beside the program.</summary>
        public static ServerHost Create(string[] args)
        {
            var folder = Path.GetDirectoryName(typeof(ServerHost).Assembly.Location);
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = folder });
            var app = builder.Build();
            var state = ChainState.Load(Path.Combine(folder, "seed.json"));
            var abis = AbiStore.Load(Path.Combine(folder, "abi"));

            ChainApi.Map(app, state, abis);
            HyperionApi.Map(app, state);
            WalletBackendApi.Map(app, state, app.Configuration.GetSection("WalletBackend"));
            AtomicAssetsApi.Map(app, state);
            PriceApi.Map(app, state);
            IpfsApi.Map(app, state);
            EsrParseApi.Map(app, state, abis);
            return new ServerHost(app, state);
        }

        public void Run()
        {
            App.Run();
        }

        public void Dispose()
        {
            App.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)App).Dispose();
        }
    }
}
