/*
 * Gives a PopupFrameRadius frame a separate radius on each corner. The radii are applied when an
 * element is attached and when a property named CornerRadius or PopupFrameRadius changes. Each
 * time, the four radii are converted to pixels and written into the frame's native background.
 */
using Android.Content;
using Android.Graphics.Drawables;
using GaldeVo.WaxWallet.Elements;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(PopupFrameRadius), typeof(GaldeVo.WaxWallet.Droid.Elements.PopupFrameRadiusRenderer))]
namespace GaldeVo.WaxWallet.Droid.Elements
{
    public class PopupFrameRadiusRenderer : Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer
    {
        public PopupFrameRadiusRenderer(Context context) : base(context)
        {
         
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);

            // Both the new element and the native control must exist, because UpdateCornerRadius
            // reads both.
            if (e.NewElement != null && Control != null)
            {
                UpdateCornerRadius();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == "CornerRadius" ||
                e.PropertyName == "PopupFrameRadius")
            {
                UpdateCornerRadius();
            }
        }

        private void UpdateCornerRadius()
        {
            // Radii are only applied when the background is a GradientDrawable. Any other
            // background is left as it is.
            var backgroundDrawable = Control.Background as GradientDrawable;
            if (backgroundDrawable != null)
            {
                var cornerRadiuses = (Element as PopupFrameRadius)?.CornerRadius;


                // No value comes back when the element is not a PopupFrameRadius, and then the
                // method stops.
                if (!cornerRadiuses.HasValue) return;


                // ToPixels converts device-independent units using the screen density. For
                // example, TopLeft 10 on a density of 2 gives 20 px.
                var topLeft = Context.ToPixels(cornerRadiuses.Value.TopLeft);
                var topRight = Context.ToPixels(cornerRadiuses.Value.TopRight);
                var bottomLeft = Context.ToPixels(cornerRadiuses.Value.BottomLeft);
                var bottomRight = Context.ToPixels(cornerRadiuses.Value.BottomRight);

                // SetCornerRadii takes eight values, an x and a y radius per corner, ordered
                // top-left, top-right, bottom-right, bottom-left. Repeating each value gives
                // circular corners.
                var cornerRadii = new[]
                {
                    topLeft, topLeft,  
                    topRight, topRight, 
                    bottomRight,bottomRight,  
                    bottomLeft, bottomLeft 
                };

                backgroundDrawable.SetCornerRadii(cornerRadii);
            }
        }
    }
}
