using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Helpers
{
    /// <summary>
    /// {helpers:Translate Key} in XAML: gives the key's text in the app's language. Code may call
    /// ProvideValue with a null service provider.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return DependencyService.Get<ITranslator>().Translate(Text);
        }
    }
}
