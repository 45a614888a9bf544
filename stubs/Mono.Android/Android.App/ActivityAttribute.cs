// Stand-in for Mono.Android's Android.App.ActivityAttribute (no Android here): marks an activity; the host stand-in
// starts the one marked MainLauncher.
using System;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }

        public string Label { get; set; }
    }
}
