/*
 * Shows a PlaceholderEditor's placeholder text and colour as the native EditText hint. The hint is
 * set only when the element changes.
 */
using GaldeVo.WaxWallet.Elements;
using GaldeVo.WaxWallet.Droid.Elements;

using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

[assembly: ExportRenderer(typeof(PlaceholderEditor), typeof(PlacehoderEditorRenderer))]
namespace GaldeVo.WaxWallet.Droid.Elements
{
    public class PlacehoderEditorRenderer : EditorRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            // Element is null when the renderer is being detached, and then there is nothing to
            // copy.
            if (Element == null)return;

            PlaceholderEditor view = (PlaceholderEditor)Element;
            // The hint is set once here, so later changes to Placeholder or PlaceholderColor are
            // not picked up.
            Control.Hint = view.Placeholder;
            Control.SetHintTextColor(view.PlaceholderColor.ToAndroid());
        }
    }
}
