/*
 * Each property looks up its own member name as the key, so renaming a property changes the key it
 * reads. Values are fetched on every access and never cached, so they follow the current language.
 */
using GaldeVo.WaxWallet.Helpers;

namespace GaldeVo.WaxWallet
{
    // The app's texts by name, each read from the texts resource (Texts.json) in the app's
    // language. The key classes at the end hold names of texts, to be passed to a translator.

    public static class Strings
    {
        /// <summary>
        /// The property alert reads the "alert" entry. If there is no such entry, it returns the
        /// text "alert" itself.
        /// </summary>
        public static string alert => SharedTranslator.GetText(nameof(alert));
        public static string NoConnection => SharedTranslator.GetText(nameof(NoConnection));
        public static string retry => SharedTranslator.GetText(nameof(retry));
        public static string so_closeIcon => SharedTranslator.GetText(nameof(so_closeIcon));
        public static string ConnectionError => SharedTranslator.GetText(nameof(ConnectionError));
        /// <summary>
        /// The image shown in place of a video.
        /// </summary>
        public static string VideoPlayerImgUrl => SharedTranslator.GetText(nameof(VideoPlayerImgUrl));
    }

    /// <summary>
    /// Uses the same lookup pattern. FingerprintService uses EnterFingerprintToLogin and Cancel for
    /// its sensor prompt.
    /// </summary>
    public static class AppResources
    {
        public static string ZeroMessageWallet => SharedTranslator.GetText(nameof(ZeroMessageWallet));
        public static string EnterFingerprintToLogin => SharedTranslator.GetText(nameof(EnterFingerprintToLogin));
        public static string NoPinNeeded => SharedTranslator.GetText(nameof(NoPinNeeded));
        public static string EnterDevicePin => SharedTranslator.GetText(nameof(EnterDevicePin));
        public static string Cancel => SharedTranslator.GetText(nameof(Cancel));
        public static string SomethingWentWrong => SharedTranslator.GetText(nameof(SomethingWentWrong));
    }

    public static class Resource
    {
        public static string ErrorTitle => SharedTranslator.GetText(nameof(ErrorTitle));
        public static string QrCancelButtonMsg => SharedTranslator.GetText(nameof(QrCancelButtonMsg));
        public static string QrScanResultNullMsg => SharedTranslator.GetText(nameof(QrScanResultNullMsg));
    }

    /// <summary>
    /// Alert here and alert in Strings are separate entries, because the deserialized dictionary
    /// compares keys case-sensitively.
    /// </summary>
    public static class CommonMessage
    {
        public static string Error => SharedTranslator.GetText(nameof(Error));
        public static string Ok => SharedTranslator.GetText(nameof(Ok));
        public static string Alert => SharedTranslator.GetText(nameof(Alert));
        public static string GmailError => SharedTranslator.GetText(nameof(GmailError));
    }

    /// <summary>
    /// Each of these constants equals its own name; for example, ImportAccount is "ImportAccount".
    /// Because they are constants, they can also appear in attributes and switch cases.
    /// </summary>
    public static class I18NKeys
    {
        public const string ErrorEosClient = nameof(ErrorEosClient);
        public const string ExistingAccount = nameof(ExistingAccount);
        public const string SavePinError = nameof(SavePinError);
        public const string ImportAccount = nameof(ImportAccount);
    }

    /// <summary>
    /// Each value is its own name, so the resource must hold these keys in exactly this upper-case
    /// form.
    /// </summary>
    public static class ConstantKeys
    {
        public const string JAIL_BREAK_DETECTED_TITLE = nameof(JAIL_BREAK_DETECTED_TITLE);
        public const string JAIL_BREAK_ALERT_USER_MESSAGE = nameof(JAIL_BREAK_ALERT_USER_MESSAGE);
        public const string MESSAGE_BOX_BUTTON_DISMISS = nameof(MESSAGE_BOX_BUTTON_DISMISS);
    }
}
