/*
 * A Frame subclass that adds its own CornerRadius bindable property of the Xamarin.Forms
 * CornerRadius struct, which can hold a separate value per corner, and hides Frame's single float
 * radius.
 */
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Elements
{
    public class PopupFrameRadius : Frame
    {
        public static readonly BindableProperty CornerRadiusProperty =
           BindableProperty.Create(
               propertyName: "CornerRadius",
               returnType: typeof(CornerRadius),
               declaringType: typeof(Xamarin.Forms.CornerRadius),
               defaultValue: null,
               defaultBindingMode: BindingMode.OneWay);

        public PopupFrameRadius()
        {
            // The inherited float radius is set to zero, so Frame itself draws square corners.
            base.CornerRadius = 0;
        }

        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }
    }


}
