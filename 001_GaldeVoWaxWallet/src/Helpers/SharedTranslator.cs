/*
 * Translates text keys from an embedded JSON resource shaped as key, then language, then text. The
 * resource is loaded once, and each request looks up the key and then the current language. The
 * assembly attribute registers the class with DependencyService as the ITranslator, so XAML
 * lookups and static GetText calls share one table.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Xamarin.Forms;

[assembly: Dependency(typeof(GaldeVo.WaxWallet.Helpers.SharedTranslator))]

namespace GaldeVo.WaxWallet.Helpers
{
    /// <summary>
    /// The app's translator: looks a key up in the texts resource (Resources/Texts.json) under the
    /// language in Settings.Language ("en" or "ar-EG"). A key with no text shows as itself.
    /// </summary>
    public class SharedTranslator : ITranslator
    {
        private static Dictionary<string, Dictionary<string, string>> _texts;

        private static Dictionary<string, Dictionary<string, string>> Texts
        {
            get
            {
                // Loaded on first use and then kept. A missing resource gives a null stream, and
                // constructing the reader from it throws.
                if (_texts == null)
                {
                    using (var stream = typeof(SharedTranslator).Assembly.GetManifestResourceStream("GaldeVo.WaxWallet.Resources.Texts.json"))
                    using (var reader = new StreamReader(stream))
                    {
                        _texts = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(reader.ReadToEnd());
                    }
                }
                return _texts;
            }
        }

        public static string GetText(string key)
        {
            return GetText(key, key);
        }

        private static string GetText(string key, string fallback)
        {
            // Settings.Language is read on every call, so a language change shows on the next
            // lookup. A null key, an unknown key or a missing language returns fallback.
            if (key != null && Texts.TryGetValue(key, out var byLanguage) && byLanguage.TryGetValue(Settings.Language, out var text))
                return text;

            return fallback;
        }

        public string Translate(string Text)
        {
            return GetText(Text);
        }

        public string Get(string key, string fallback)
        {
            return GetText(key, fallback);
        }
    }
}
