// Stand-in for Xamarin.Forms.Platform.Android's platform services and device info (Xamarin.Forms for Android is not
// served; no Android here): the UI thread is the main looper of the Android stand-in, timers and the animation
// ticker post to it, named sizes are Android's, opened URIs are recorded in Platform.OpenedUris (the device hands
// them to a browser), and the device info describes the screen of the device stand-in.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Runs Xamarin.Forms' platform hooks on the stubbed Android looper: invokes, timers and
    /// animation ticks are all posted to Looper.MainLooper through a Handler.
    /// </summary>
    internal class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient Client = new HttpClient();

        public bool IsInvokeRequired => Looper.MyLooper() != Looper.MainLooper;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// This stub always answers Light, whereas Xamarin.Forms on Android follows the system's
        /// night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            new Handler(Looper.MainLooper).Post(action);
        }

        public Ticker CreateTicker() => new AndroidTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Default:
                    return typeof(Editor).IsAssignableFrom(targetElementType) || typeof(Entry).IsAssignableFrom(targetElementType) || typeof(SearchBar).IsAssignableFrom(targetElementType) ? 18 : 14;
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                default:
                    throw new ArgumentOutOfRangeException(nameof(size));
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Client.GetAsync(uri, cancellationToken);
            if (!response.IsSuccessStatusCode)
                return null;
            return await response.Content.ReadAsStreamAsync();
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage();

        public void OpenUriAction(Uri uri)
        {
            // Unlike Xamarin.Forms on Android, which starts an activity for the URI, this stub
            // only records the URI and prints it.
            Platform.OpenedUris.Enqueue(uri);
            Console.WriteLine($"[open] {uri}");
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            new Handler(Looper.MainLooper).PostDelayed(() =>
            {
                if (callback())
                    StartTimer(interval, callback);
            }, (long)interval.TotalMilliseconds);
        }

        public void QuitApplication()
        {
            Console.Error.WriteLine("Platform doesn't implement QuitApp");
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // No native view is measured here: nothing is drawn.
            return new SizeRequest(Size.Zero);
        }

        sealed class AndroidTicker : Ticker
        {
            Timer _timer;

            protected override void EnableTimer()
            {
                // A fixed 16 ms thread-pool timer posts each tick to the main looper, whereas
                // Xamarin.Forms on Android drives its ticker from a ValueAnimator tied to display
                // frames.
                _timer = new Timer(_ => new Handler(Looper.MainLooper).Post(() => SendSignals()), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        // The application's store: a folder in the app's private storage.
        sealed class FolderStorage : IIsolatedStorageFile
        {
            /// <summary>
            /// Files live in a plain folder under LocalApplicationData, not in .NET isolated
            /// storage as on Xamarin.Forms for Android.
            /// </summary>
            readonly string _root = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create), "IsolatedStorage");

            string Full(string path) => Path.Combine(_root, path);

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(Full(path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
            }
        }
    }

    internal class AndroidDeviceInfo : DeviceInfo
    {
        readonly Context _context;

        public AndroidDeviceInfo(Context context)
        {
            _context = context;
            // Orientation is set once to Portrait and never updated, whereas Xamarin.Forms on
            // Android changes it when the device's configuration changes.
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(_context.Resources.DisplayMetrics.WidthPixels, _context.Resources.DisplayMetrics.HeightPixels);

        public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);

        public override double ScalingFactor => _context.Resources.DisplayMetrics.Density;
    }
}
