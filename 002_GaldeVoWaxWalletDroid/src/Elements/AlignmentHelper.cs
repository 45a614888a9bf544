/*
 * Turns a Forms TextAlignment into the matching horizontal Android gravity flag, for renderers
 * that set native gravity.
 */
using Android.Views;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Droid.Elements
{
    public static class AlignmentHelper
    {
        public static GravityFlags ToHorizontalGravityFlags(this TextAlignment alignment)
        {
            switch (alignment)
            {
                case TextAlignment.Start:   
                    return GravityFlags.Left;
                case TextAlignment.Center:
                    return GravityFlags.CenterHorizontal;
                case TextAlignment.End:
                    return GravityFlags.Right;
                // Any value not listed above maps to Left, the same as Start.
                default:   
                    return GravityFlags.Left;
            }
        }
    }
}
