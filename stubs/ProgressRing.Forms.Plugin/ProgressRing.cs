// Stand-in for the ProgressRing plug-in (the package is not served here): a Xamarin.Forms
// ProgressBar (the code sets its Progress) that keeps the ring's colours, thickness
// and easing as set. Drawing a ring instead of a bar is visual only.
using Xamarin.Forms;

namespace ProgressRingControl.Forms.Plugin
{
    public class ProgressRing : ProgressBar
    {
        public Color RingBaseColor { get; set; }
        public Color RingProgressColor { get; set; }
        public double RingThickness { get; set; }
        public Easing AnimationEasing { get; set; }
    }
}

namespace ProgressRing.Forms.Plugin
{
    // The app imports this namespace (Views/Home.xaml.cs) but uses nothing in it.
    internal static class NamespaceOnly
    {
    }
}
