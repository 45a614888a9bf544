// Stand-in for Mono.Android's Android.App.Application (no Android here): the process's application object. Its
// static Context is the application context that the app and the plug-ins reach.
using Android.Content;

namespace Android.App
{
    public class Application : Context
    {
        static readonly Application _context = new Application();

        public static Context Context => _context;
    }
}
