// Stand-in for Plugin.CurrentActivity (the package is not served here): gives the app's Android context, the
// Application of the Android stand-in.
using Android.Content;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Context AppContext { get; }
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        class CurrentActivityImplementation : ICurrentActivity
        {
            public Context AppContext => Android.App.Application.Context;
        }
    }
}
