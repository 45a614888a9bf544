// Stand-in for Mono.Android's Android.Content.Context and ContentResolver (no Android here): the app's handle to
// the device: its content resolver (for system settings) and its resources (the screen's density).
using Android.Content.Res;

namespace Android.Content
{
    public class Context
    {
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public Resources Resources { get; } = Resources.System;
    }

    public class ContentResolver
    {
    }
}
