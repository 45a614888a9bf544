// Stand-in for Syncfusion's gradient brush types (the package is not served here): they keep the
// stops the XAML sets on SfButton.BackgroundGradient. Drawing a gradient is visual only.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.XForms.Graphics
{
    public class SfGradientBrush
    {
    }

    public class SfLinearGradientBrush : SfGradientBrush
    {
        public IList<SfGradientStop> GradientStops { get; } = new List<SfGradientStop>();
    }

    public class SfGradientStop
    {
        public Color Color { get; set; }
        public double Offset { get; set; }
    }
}
