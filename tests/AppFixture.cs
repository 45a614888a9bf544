using System;
using System.IO;
using AndroidHost;
using Servers;
using Xunit;

// The app's statics (Application.Current, App's databases, EosClient) live for the process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GaldeVo.WaxWallet.Tests
{
    // Launches the app through the host stand-in, pointed at the replacement servers (started once, on a free port of
    // 127.0.0.1), on one device folder for the whole run (the app keeps the storage it first opens for the process).
    public static class AppFixture
    {
        static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "waxwallet-tests-" + Guid.NewGuid().ToString("N"));

        static readonly Lazy<ServerHost> LazyServers = new Lazy<ServerHost>(() => ServerHost.Start("http://127.0.0.1:0"));

        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        public static ServerHost Servers => LazyServers.Value;

        public static AppHandle Launch()
        {
            return Host.Launch(new HostOptions { DataFolder = DataFolder, Servers = Servers.Url });
        }
    }
}
