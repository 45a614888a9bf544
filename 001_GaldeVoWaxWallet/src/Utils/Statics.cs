using GaldeVo.WaxWallet.Helpers;

namespace GaldeVo.WaxWallet.Utils
{
    // What the WAX account option shows: its name, its logo and the key of its description.

    public static class Resources
    {
        public static string Wax => SharedTranslator.GetText(nameof(Wax));
    }

    public static class Statics
    {
        public const string WaxLogo = "wax.png";
    }

    public static class TranslationLines
    {
        public const string WaxBlockchainDesc = nameof(WaxBlockchainDesc);
    }
}
