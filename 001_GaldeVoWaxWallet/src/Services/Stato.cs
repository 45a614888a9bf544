using Plugin.Settings;

namespace GaldeVo.WaxWallet.Services
{
    /// <summary>
    /// App state shared by the pages.
    /// </summary>
    public class Stato
    {
        public static Stato Instance { get; } = new Stato();

        /// <summary>
        /// Whether fingerprint sign-in is kept on: the stored "FingerPrint" setting.
        /// </summary>
        public bool PersistFingerprint => CrossSettings.Current.GetValueOrDefault("FingerPrint", false);
    }
}
