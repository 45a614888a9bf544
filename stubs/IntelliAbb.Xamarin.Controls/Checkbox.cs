// Stand-in for IntelliAbb's Checkbox (the package is not served here): a Xamarin.Forms CheckBox,
// so it shows IsChecked (bindable, two-way); shape and colours are kept as set.
using Xamarin.Forms;

namespace IntelliAbb.Xamarin.Controls
{
    public enum Shape
    {
        Circle,
        Rectangle
    }

    public class Checkbox : CheckBox
    {
        public Shape Shape { get; set; }
        public Color OutlineColor { get; set; }
        public Color FillColor { get; set; }
        public Color CheckColor { get; set; }
    }
}
