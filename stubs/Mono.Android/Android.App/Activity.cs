// Stand-in for Mono.Android's Android.App.Activity (no Android here): a screen of the app. The host stand-in creates
// the launcher activity and calls OnCreate, as Android does.
using Android.Content;
using Android.OS;

namespace Android.App
{
    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }
    }
}
