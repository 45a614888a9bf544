// Stand-in for Mono.Android's Android.Content.Res.Resources and Android.Util.DisplayMetrics (no Android here): the
// screen of the device stand-in, a 1080 x 1920 pixel phone at 480 dpi (density 3).
using Android.Util;

namespace Android.Content.Res
{
    public class Resources
    {
        public static Resources System { get; } = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { Density = 3f, WidthPixels = 1080, HeightPixels = 1920 };
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public float Density { get; set; }

        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }
    }
}
