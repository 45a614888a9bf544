/*
 * Draws a GradientLabel's text with a horizontal two-colour gradient. The shader is rebuilt and
 * the view redrawn when the element is attached and again on every property change.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using GaldeVo.WaxWallet.Elements;
using Xamarin.Forms.Platform.Android;
using GradientLabel = GaldeVo.WaxWallet.Elements.GradientLabel;

[assembly: Xamarin.Forms.ExportRenderer(typeof(GradientLabel), typeof(GaldeVo.WaxWallet.Droid.Elements.GradientLabelRenderer))]
namespace GaldeVo.WaxWallet.Droid.Elements
{
    public class GradientLabelRenderer : LabelRenderer
    {
        #region Constructors

        public GradientLabelRenderer(Context context) : base(context)
        {
        }

        #endregion

        #region Protected methods

        protected override void OnElementChanged(
            ElementChangedEventArgs<global::Xamarin.Forms.Label> e)
        {
            base.OnElementChanged(e);
            SetColors();
        }

        protected override void OnElementPropertyChanged(
            object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            SetColors();
        }

        #endregion

        #region Private methods

        private void SetColors()
        {
            // The `as` cast gives null for any element that is not a GradientLabel, and then the
            // property read throws. So this renderer must only be registered for GradientLabel.
            var color1 = (Element as GradientLabel).TextColor1.ToAndroid();
            var color2 = (Element as GradientLabel).TextColor2.ToAndroid();
            // The gradient runs from x=0 to the control's measured width. With a width of 200 px,
            // color1 is at 0, color2 at 200, and an even blend at 100. Clamp repeats the end
            // colours past either end. Every property change rebuilds the shader with the current
            // width.
            var shader = new LinearGradient(
                0,
                0,
                Control.MeasuredWidth,
                0,
                color1,
                color2,
                Shader.TileMode.Clamp);

            Control.Paint.SetShader(shader);
            // Invalidate makes the view redraw so the new shader shows.
            Control.Invalidate();
        }

        #endregion
    }
}
