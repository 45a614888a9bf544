// Stand-in for Xamarin.Forms.Platform.Android's Forms class (Xamarin.Forms for Android is not served; no Android
// here): Init installs the platform services (UI thread, timers, named sizes, opened URIs) and the device info, and
// registers the [assembly: ExportRenderer] and [assembly: Dependency] attributes of the loaded assemblies.
using System;
using System.Reflection;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            // The app's own assemblies are loaded first, so that their attributes are found.
            foreach (var name in activity.GetType().Assembly.GetReferencedAssemblies())
                Assembly.Load(name);
            Device.SetIdiom(TargetIdiom.Phone);
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo(activity);
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }
}
