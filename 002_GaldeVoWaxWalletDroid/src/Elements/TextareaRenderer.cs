/*
 * Removes the Textarea editor's default native background by giving it a transparent
 * GradientDrawable when the control is created.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using GaldeVo.WaxWallet.Elements;
using System;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Textarea), typeof(GaldeVo.WaxWallet.Droid.Elements.TextareaRenderer))]
namespace GaldeVo.WaxWallet.Droid.Elements
{
    public class TextareaRenderer : EditorRenderer
    {

        public TextareaRenderer(Context context) : base(context)
        {

        }

        [Obsolete]
        protected override void OnElementChanged(global::Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Editor> e)
        {
            base.OnElementChanged(e);
            // Control can be null when the element changes without a native view, so the
            // background is only set when it exists.
            if (Control != null)
            {
                var gd = new Android.Graphics.Drawables.GradientDrawable();
                gd.SetColor(Android.Graphics.Color.Transparent);
                // The transparent drawable takes the place of the EditText's default background,
                // which hides the usual underline.
                Control.SetBackgroundDrawable(gd);

            }
        }
    }
}
