using System.Threading.Tasks;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Utilities
{
    public static class AnimationExtensions
    {
        /// <summary>
        /// Fades the element to transparent over the given milliseconds.
        /// </summary>
        public static Task FadeOut(this VisualElement element, uint length)
        {
            return element.FadeTo(0, length);
        }
    }
}
