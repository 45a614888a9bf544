// Stand-in for Xamarin.Forms.Platform.Android's ColorExtensions and ContextExtensions (Xamarin.Forms for Android is
// not served): a Forms color as an Android color, and device-independent units as pixels of the device's screen.
using Android.Content;
using AColor = Android.Graphics.Color;

namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self)
        {
            return new AColor((byte)(byte.MaxValue * self.R), (byte)(byte.MaxValue * self.G), (byte)(byte.MaxValue * self.B), (byte)(byte.MaxValue * self.A));
        }
    }

    public static class ContextExtensions
    {
        public static float ToPixels(this Context self, double dp)
        {
            return (float)(dp * self.Resources.DisplayMetrics.Density);
        }
    }
}
