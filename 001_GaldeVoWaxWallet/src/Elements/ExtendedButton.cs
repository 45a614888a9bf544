/*
 * Button with two bindable text-alignment properties, horizontal and vertical, each defaulting to
 * Center with one-way binding. The CLR properties only read and write the bindable value store.
 */
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Elements
{
    public class ExtendedButton : Button
    {
        /// <summary>
        /// Center applies until a value is set or bound, and one-way bindings do not write back to
        /// the source.
        /// </summary>
        public static BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create<ExtendedButton, TextAlignment>(x => x.HorizontalTextAlignment, TextAlignment.Center, defaultBindingMode: BindingMode.OneWay);

        public TextAlignment HorizontalTextAlignment
        {
            get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty);
            set => SetValue(HorizontalTextAlignmentProperty, value);
        }

        public static BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create<ExtendedButton, TextAlignment>(x => x.VerticalTextAlignment, TextAlignment.Center, defaultBindingMode: BindingMode.OneWay);

        public TextAlignment VerticalTextAlignment
        {
            get => (TextAlignment)GetValue(VerticalTextAlignmentProperty);
            set => SetValue(VerticalTextAlignmentProperty, value);
        }

    }
}
