// Stand-in for Android itself (no phone here): the host starts the app as Android does. It runs the main (UI)
// looper, presets the device (storage, settings, camera, fingerprint sensor, Google account), finds the activity
// marked MainLauncher, creates it and calls OnCreate on the UI thread, and prints the page shown each time the
// screen changes (and the dialogs, menus and crashes). Tests launch the app through Host.Launch.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Runtime;
using Plugin.Settings;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    public class HostOptions
    {
        // The device's folder: the app's private storage (data/) and the device's storage (device/).
        public string DataFolder { get; set; }

        // The replacement servers' address, e.g. http://127.0.0.1:5000: presets every address setting.
        public string Servers { get; set; }

        // More settings to preset (key = the app's Settings property name).
        public IDictionary<string, string> Settings { get; } = new Dictionary<string, string>();

        // A picture file that the camera sees (a QR code to scan).
        public string CameraPicture { get; set; }

        // The fingerprint sensor: null = none, true = the finger matches, false = it does not.
        public bool? Fingerprint { get; set; }

        // The Google account the user picks at sign-in (null = sign-in cancelled).
        public string GoogleEmail { get; set; }
    }

    public static class Host
    {
        static readonly object LaunchLock = new object();
        static Thread _mainThread;
        static string _dataFolder;

        public static readonly ConcurrentQueue<Exception> Crashes = new ConcurrentQueue<Exception>();

        // The setting keys of the addresses and their paths on the replacement servers (see the app's Settings).
        static readonly Dictionary<string, string> ServerSettings = new Dictionary<string, string>
        {
            ["AccountCreatorApi"] = "/creator/",
            ["AccountCreatorSocialApi"] = "/creator/social/",
            ["AuthApi"] = "/auth/",
            ["ApiBaseAddress"] = "/",
            ["CryptoExchangeUrl"] = "/data/price?fsym={0}&tsyms={1}&api_key={2}",
            ["AtomicAssetsApi"] = "/atomicassets/v1/assets?owner={0}",
            ["EsrParseApi"] = "",
            ["IpfsUrl"] = "/ipfs/{0}",
            ["IpfsAssetsUrl"] = "/v1/assets/{0}?size=600",
        };

        public static AppHandle Launch(HostOptions options)
        {
            lock (LaunchLock)
            {
                StartMainLooper();
                PresetDevice(options);
                var activityType = FindLauncherActivity();
                var handle = new AppHandle();
                handle.RunOnUi(() =>
                {
                    // A launch starts the app anew: the popups of the one before go with it.
                    if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                        Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(false);
                    var activity = (Activity)Activator.CreateInstance(activityType);
                    handle.Activity = activity;
                    try
                    {
                        typeof(Activity).GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(activity, new object[] { null });
                    }
                    catch (TargetInvocationException e)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                });
                return handle;
            }
        }

        static void StartMainLooper()
        {
            if (_mainThread != null)
                return;
            var ready = new ManualResetEventSlim();
            _mainThread = new Thread(() =>
            {
                Looper.PrepareMainLooper();
                ready.Set();
                Looper.Loop();
            }) { IsBackground = true, Name = "main" };
            _mainThread.Start();
            ready.Wait();
            AndroidEnvironment.UnhandledExceptionRaiser += (sender, e) =>
            {
                Console.Error.WriteLine($"FATAL EXCEPTION: main{System.Environment.NewLine}{e.Exception}");
                Crashes.Enqueue(e.Exception);
                e.Handled = true;
            };
            Platform.ScreenChanged += (sender, page) =>
                Console.WriteLine(page == null ? "[screen] (none)" : $"[screen] {page.GetType().Name}{(page is PopupPage ? " (popup)" : "")}");
            Platform.DialogShown += (sender, dialog) => Console.WriteLine($"[dialog] {Describe(dialog)}");
            Xam.Plugin.PopupMenu.Shown += (sender, e) =>
                Console.WriteLine($"[menu] {string.Join(" | ", ((Xam.Plugin.PopupMenu)sender).ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())}");
        }

        static string Describe(object dialog)
        {
            switch (dialog)
            {
                case AlertArguments alert:
                    return $"alert \"{alert.Title}\": {alert.Message} [{alert.Accept}] [{alert.Cancel}]";
                case ActionSheetArguments sheet:
                    return $"action sheet \"{sheet.Title}\": [{string.Join("] [", sheet.Buttons ?? Enumerable.Empty<string>())}] [{sheet.Cancel}] [{sheet.Destruction}]";
                case PromptArguments prompt:
                    return $"prompt \"{prompt.Title}\": {prompt.Message} [{prompt.Accept}] [{prompt.Cancel}]";
                default:
                    return dialog?.ToString();
            }
        }

        static void PresetDevice(HostOptions options)
        {
            // The app's private storage must be chosen before anything reads LocalApplicationData.
            if (options.DataFolder != null || _dataFolder == null)
            {
                _dataFolder = Path.GetFullPath(options.DataFolder ?? Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "AndroidHost"));
                var appStorage = Directory.CreateDirectory(Path.Combine(_dataFolder, "data")).FullName;
                System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", appStorage);
                DeviceStorage.Folder = Path.Combine(_dataFolder, "device");
            }
            if (options.Servers != null)
                foreach (var setting in ServerSettings)
                    CrossSettings.Current.AddOrUpdateValue(setting.Key, options.Servers.TrimEnd('/') + setting.Value);
            foreach (var setting in options.Settings)
                CrossSettings.Current.AddOrUpdateValue(setting.Key, setting.Value);
            ZXing.Mobile.MobileBarcodeScanner.DevicePicturePath = options.CameraPicture == null ? null : Path.GetFullPath(options.CameraPicture);
            Plugin.Fingerprint.CrossFingerprint.DeviceSensorAvailable = options.Fingerprint.HasValue;
            Plugin.Fingerprint.CrossFingerprint.DeviceFingerMatches = options.Fingerprint == true;
            Plugin.GoogleClient.CrossGoogleClient.DeviceUser = options.GoogleEmail == null ? null
                : new Plugin.GoogleClient.Shared.GoogleUser { Id = options.GoogleEmail, Email = options.GoogleEmail, Name = options.GoogleEmail.Split('@')[0] };
        }

        // Android finds the launcher activity in the app's package; here the package is the host's folder, and the
        // app's assemblies are those built against Mono.Android.
        static Type FindLauncherActivity()
        {
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                if (!ReferencesMonoAndroid(file))
                    continue;
                var launcher = Assembly.Load(AssemblyName.GetAssemblyName(file)).GetTypes()
                    .FirstOrDefault(type => type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                if (launcher != null)
                    return launcher;
            }
            throw new InvalidOperationException("No activity is marked MainLauncher.");
        }

        static bool ReferencesMonoAndroid(string file)
        {
            try
            {
                using (var pe = new PEReader(File.OpenRead(file)))
                {
                    if (!pe.HasMetadata)
                        return false;
                    var metadata = pe.GetMetadataReader();
                    return metadata.AssemblyReferences.Any(reference => metadata.GetString(metadata.GetAssemblyReference(reference).Name) == "Mono.Android");
                }
            }
            catch (BadImageFormatException)
            {
                return false;
            }
        }
    }

    // The running app, as a test sees and drives it.
    public class AppHandle
    {
        public Activity Activity { get; internal set; }

        public Page MainPage => Xamarin.Forms.Application.Current?.MainPage;

        // The page on top of the navigation and modal stacks.
        public Page Page => Platform.Current?.Page;

        // The page on screen: the top popup, else Page.
        public Page Screen => Platform.Current?.Screen;

        public IReadOnlyList<PopupPage> Popups => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack;

        // The alerts, action sheets and prompts open now; answer one with its SetResult.
        public IReadOnlyList<object> Dialogs => Platform.OpenDialogs;

        public IReadOnlyCollection<Uri> OpenedUris => Platform.OpenedUris;

        public void RunOnUi(Action action) => RunOnUi<object>(() => { action(); return null; });

        public T RunOnUi<T>(Func<T> function)
        {
            if (Looper.MyLooper() == Looper.MainLooper)
                return function();
            var result = new TaskCompletionSource<T>();
            new Handler(Looper.MainLooper).Post(() =>
            {
                try
                {
                    result.SetResult(function());
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            });
            return result.Task.GetAwaiter().GetResult();
        }

        public Task RunOnUiAsync(Func<Task> function)
        {
            var result = new TaskCompletionSource<bool>();
            new Handler(Looper.MainLooper).Post(async () =>
            {
                try
                {
                    await function();
                    result.SetResult(true);
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            });
            return result.Task;
        }

        // Waits until the predicate holds (true) or the time is up (false). A crash of the app ends the wait with
        // the crash's exception.
        public bool WaitFor(Func<bool> predicate, TimeSpan timeout)
        {
            var crashes = Host.Crashes.Count;
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                if (Host.Crashes.Count > crashes)
                    throw new InvalidOperationException("The app crashed.", Host.Crashes.Last());
                if (predicate())
                    return true;
                if (DateTime.UtcNow > end)
                    return false;
                Thread.Sleep(50);
            }
        }
    }
}
