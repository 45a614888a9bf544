/*
 * Declares the bindable colours and direction a gradient button is drawn with. The class only
 * stores them as bindable properties and paints nothing itself. Both colours default to
 * Color.Default, and the direction defaults to Horizontal.
 */
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Elements
{
    /// <summary>
    /// A button whose background runs from StartColor to EndColor along GradientColorOrientation.
    /// </summary>
    public class GradientButton : Button
    {
        /// <summary>
        /// Sets the axis the colours blend along, from StartColor at one end to EndColor at the
        /// other.
        /// </summary>
        public enum GradientOrientation
        {
            Horizontal,
            Vertical
        }

        public static readonly BindableProperty StartColorProperty = BindableProperty.Create(nameof(StartColor), typeof(Color), typeof(GradientButton), Color.Default);

        public Color StartColor
        {
            get => (Color)GetValue(StartColorProperty);
            set => SetValue(StartColorProperty, value);
        }

        public static readonly BindableProperty EndColorProperty = BindableProperty.Create(nameof(EndColor), typeof(Color), typeof(GradientButton), Color.Default);

        public Color EndColor
        {
            get => (Color)GetValue(EndColorProperty);
            set => SetValue(EndColorProperty, value);
        }

        public static readonly BindableProperty GradientColorOrientationProperty = BindableProperty.Create(nameof(GradientColorOrientation), typeof(GradientOrientation), typeof(GradientButton), GradientOrientation.Horizontal);

        public GradientOrientation GradientColorOrientation
        {
            get => (GradientOrientation)GetValue(GradientColorOrientationProperty);
            set => SetValue(GradientColorOrientationProperty, value);
        }
    }
}
