using GaldeVo.WaxWallet.Helpers;

namespace GaldeVo.WaxWallet.Common
{
    public static class TranslateExtensions
    {
        /// <summary>
        /// The text's translation in the app's language.
        /// </summary>
        public static string _t(this string text)
        {
            return SharedTranslator.GetText(text);
        }
    }
}
