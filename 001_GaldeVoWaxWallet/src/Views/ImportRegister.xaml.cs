/*
 * Start page offering to create or import an account, each through a popup sized from this page's
 * height. Every time it appears, it hides and fades in the logo, span and buttons, then warns with
 * a translated alert when the app reports a jailbreak.
 */
using System;
using System.Diagnostics;
using GaldeVo.WaxWallet.Enums;
using GaldeVo.WaxWallet.Helpers;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImportRegister : ContentPage
    {
        public ImportRegister()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Zero-length fades reset opacity, so each reappearance replays the animation from
            // hidden.
            ImgLogo.FadeTo(0, 0);
            Span.FadeTo(0, 0);
            await Buttons.FadeTo(0, 0);

            // Not awaited, so the alert below can open while the fade-in runs.
            ImgLogo.FadeTo(1, 1000);
            Span.FadeTo(1, 1000);
            Buttons.FadeTo(1, 1000);

            var jailBreakAlert = App.GetJailBreakAlertMessage();

            // Null means nothing was detected, so no alert appears.
            if (jailBreakAlert != null)
            {
                await DisplayAlert(SharedTranslator.GetText(ConstantKeys.JAIL_BREAK_DETECTED_TITLE), SharedTranslator.GetText(ConstantKeys.JAIL_BREAK_ALERT_USER_MESSAGE) + jailBreakAlert, SharedTranslator.GetText(ConstantKeys.MESSAGE_BOX_BUTTON_DISMISS));
            }
        }

        void Create_New_Account_Clicked(object sender, EventArgs e)
        {
            // Height is handed over so the popup can size itself.
            PopupNavigation.Instance.PushAsync(new Popup_CreateAccountList(false, Height));
        }

        void Import_Account_Clicked(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PushAsync(new Popup_ImportAccountList(Height, ImportType.New));
        }

        protected override bool OnBackButtonPressed()
        {
            // Closing the main window does nothing on a phone, so Back is left to the platform,
            // which pops this page or, at the root, leaves the app.
            Process.GetCurrentProcess().CloseMainWindow();

            // False leaves Back to the default handling.
            return false;
        }
    }
}
