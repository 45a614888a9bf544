using System;
using GaldeVo.WaxWallet.Elements;
using GaldeVo.WaxWallet.ViewModels;
using Plugin.Toast;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home_Settings : PopupFrameRadius
    {
        /// <summary>
        /// Each button on the settings popup gets its own tap recognizer, and each starts a
        /// separate action.
        /// </summary>
        public Home_Settings()
        {
            InitializeComponent();

            var keyManagementTap = new TapGestureRecognizer();
            // The PIN screen is pushed first and is told to go on to key management afterwards, so
            // keys are reached only through it.
            keyManagementTap.Tapped += (s, e) => { Navigation.PushAsync(new SetaPin(false, null, false, false, Enums.RedirectTo.KeyManagement, null)); };
            KeyManagementBtn.GestureRecognizers.Add(keyManagementTap);

            var joinDiscTap = new TapGestureRecognizer();
            joinDiscTap.Tapped += (s, e) => {
                try
                {
                    // Any exception caught here is reported as a toast.
                    Email.ComposeAsync(new EmailMessage(){To = new System.Collections.Generic.List<string>(){"info@walletsupport.example"}});
                }
                catch (System.Exception)
                {
                    CrossToastPopUp.Current.ShowToastMessage("No Email Registered On Device, or No device (emulator)");
                }
            };
            JoinDiscBtn.GestureRecognizers.Add(joinDiscTap);

            var rateTap = new TapGestureRecognizer();
            rateTap.Tapped += (s, e) => { 
                try{
                    // The market: scheme opens the device's store app; if opening it throws, the
                    // same listing opens as a web page instead.
                    Device.OpenUri(new System.Uri("market://details?id=example.wallet.app", true));
                }
                catch { 
                    Device.OpenUri(new System.Uri("https://play.google.com/store/apps/details?id=example.wallet.app", true));
                }
            };
            RateBtn.GestureRecognizers.Add(rateTap);

            var supportTap = new TapGestureRecognizer();
            supportTap.Tapped += (s, e) =>
            {
                try
                {
                    // If the chat link cannot be opened, the website is the fallback.
                    Device.OpenUri(new System.Uri("https://t.me/examplewalletsupport"));
                }
                catch
                {
                    Device.OpenUri(new System.Uri("https://www.walletsupport.example"));
                }
            };
            SupportBtn.GestureRecognizers.Add(supportTap);

            var languageTap = new TapGestureRecognizer();
            // The tapped view is passed as the command parameter.
            languageTap.Tapped += (s, e) => { ViewModel.LanguagesCommand.Execute(s); };
            languagePanel.GestureRecognizers.Add(languageTap);
        }
    }
}
