// Stand-in for Syncfusion's SfTextInputLayout and LabelStyle (the package is not served here): a
// ContentView that hosts its input view (the Entry written inside it in XAML) as a live child, and
// keeps the hint and colours the XAML sets.
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    public enum ViewPosition
    {
        Inside,
        Outside
    }

    public class LabelStyle
    {
    }

    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : ContentView
    {
        public static readonly BindableProperty HintProperty =
            BindableProperty.Create(nameof(Hint), typeof(string), typeof(SfTextInputLayout));

        public static readonly BindableProperty IsHintAlwaysFloatedProperty =
            BindableProperty.Create(nameof(IsHintAlwaysFloated), typeof(bool), typeof(SfTextInputLayout));

        public View InputView
        {
            get => Content;
            set => Content = value;
        }

        public string Hint
        {
            get => (string)GetValue(HintProperty);
            set => SetValue(HintProperty, value);
        }

        public bool IsHintAlwaysFloated
        {
            get => (bool)GetValue(IsHintAlwaysFloatedProperty);
            set => SetValue(IsHintAlwaysFloatedProperty, value);
        }

        public ViewPosition LeadingViewPosition { get; set; }

        public Color ContainerBackgroundColor { get; set; }

        public LabelStyle HintLabelStyle { get; set; }
    }
}
