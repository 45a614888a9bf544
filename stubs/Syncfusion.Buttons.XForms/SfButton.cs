// Stand-in for Syncfusion's SfButton (the package is not served here): a Xamarin.Forms Button, so a
// tap runs its Command (when CanExecute allows) and raises Clicked; the gradient is kept as set.
using Syncfusion.XForms.Graphics;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfButton : Button
    {
        public SfGradientBrush BackgroundGradient { get; set; }
    }
}
