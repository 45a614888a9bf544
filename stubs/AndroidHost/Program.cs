// Stand-in for Android itself (no phone here): the command line of the host. It starts the app on the host
// stand-in and keeps it running until Ctrl+C.
//   AndroidHost [--data DIR] [--servers [http://127.0.0.1:P]] [--camera FILE] [--fingerprint match|nomatch]
//               [--google EMAIL] [--setting KEY=VALUE]...
using System;
using System.Threading;
using Android.Runtime;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new HostOptions();
            for (int i = 0; i < args.Length; i++)
            {
                var value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--data":
                        options.DataFolder = value;
                        break;
                    case "--servers":
                        // With no address, the replacement servers start here, on a free port of 127.0.0.1.
                        if (value == null || value.StartsWith("--"))
                        {
                            options.Servers = Servers.ServerHost.Start("http://127.0.0.1:0").Url;
                            continue;
                        }
                        options.Servers = value;
                        break;
                    case "--camera":
                        options.CameraPicture = value;
                        break;
                    case "--fingerprint":
                        options.Fingerprint = value == "match";
                        break;
                    case "--google":
                        options.GoogleEmail = value;
                        break;
                    case "--setting":
                        var pair = value.Split(new[] { '=' }, 2);
                        options.Settings[pair[0]] = pair[1];
                        break;
                    default:
                        Console.Error.WriteLine($"unknown option {args[i]}");
                        return 2;
                }
                i++;
            }
            var stopped = new ManualResetEventSlim();
            var exitCode = 0;
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            Host.Launch(options);
            // A crash stops the app, as on a phone.
            AndroidEnvironment.UnhandledExceptionRaiser += (sender, e) =>
            {
                exitCode = 1;
                stopped.Set();
            };
            Console.WriteLine("The app runs; Ctrl+C stops it.");
            stopped.Wait();
            return exitCode;
        }
    }
}
