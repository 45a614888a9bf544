/*
 * Holds the two bindable text colours of a gradient label. Both default to Color.Default, and the
 * class only stores them without drawing anything.
 */
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Elements
{
    /// <summary>
    /// A label whose text runs from TextColor1 to TextColor2.
    /// </summary>
    public class GradientLabel : Label
    {
        /// <summary>
        /// It is bindable so that XAML styles and bindings can set the colour.
        /// </summary>
        public static readonly BindableProperty TextColor1Property = BindableProperty.Create(nameof(TextColor1), typeof(Color), typeof(GradientLabel), Color.Default);

        public Color TextColor1
        {
            get => (Color)GetValue(TextColor1Property);
            set => SetValue(TextColor1Property, value);
        }

        public static readonly BindableProperty TextColor2Property = BindableProperty.Create(nameof(TextColor2), typeof(Color), typeof(GradientLabel), Color.Default);

        public Color TextColor2
        {
            get => (Color)GetValue(TextColor2Property);
            set => SetValue(TextColor2Property, value);
        }
    }
}
