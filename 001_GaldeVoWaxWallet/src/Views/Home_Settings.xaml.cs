/*
 * Builds a settings popup whose buttons are wired to tap handlers in code rather than to commands
 * in XAML. Each constructor loads the XAML layout, creates a Home_Settings_ViewModel, makes it the
 * binding context, and then attaches a TapGestureRecognizer to each named button. The handlers
 * push a PIN page that leads on to key management, open an email draft, open external links with a
 * fallback when the first attempt throws, or pass the language tap to the view model's command.
 * The two constructors wire the same buttons, but some buttons lead to different addresses or
 * actions.
 */
using GaldeVo.WaxWallet.Elements;
using GaldeVo.WaxWallet.Enums;
using GaldeVo.WaxWallet.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Toast;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home_Settings : PopupFrameRadius
    {
        /// <summary>
        /// Created in each constructor after InitializeComponent. The language handler uses it to
        /// run LanguagesCommand.
        /// </summary>
        Home_Settings_ViewModel ViewModel;
        public Page ParentPage { get; set; }
        /// <summary>
        /// Stores the page before building the view model, because the view model is given
        /// ParentPage when it is created.
        /// </summary>
        public Home_Settings(Page parentPage)
        {
            InitializeComponent();
            ParentPage = parentPage;
            ViewModel = new Home_Settings_ViewModel(ParentPage);
            this.BindingContext = ViewModel;

            var keyManagementTap = new TapGestureRecognizer();
            keyManagementTap.Tapped += (s, e) =>
            {
                // Pushes SetaPin with KeyManagement as its redirect target and false or null for
                // the other arguments.
                Navigation.PushAsync(new SetaPin(false, null, false, false, RedirectTo.KeyManagement, null));
            };
            KeyManagementBtn.GestureRecognizers.Add(keyManagementTap);

            var supportTap = new TapGestureRecognizer();
            supportTap.Tapped += (s, e) =>
            {
                try
                {
                    // Opens the device's mail composer with only the recipient filled in. If the
                    // call throws, a short toast reports the failure instead.
                    Email.ComposeAsync(new EmailMessage
                    {
                        To = new List<string> { "support@wallet.example" }
                    });
                }
                catch (Exception)
                {
                    Plugin.Toast.CrossToastPopUp.Current.ShowToastMessage("Unable to send email!", Plugin.Toast.Abstractions.ToastLength.Short);
                }
            };
            SupportBtn.GestureRecognizers.Add(supportTap);

            var joinDiscTap = new TapGestureRecognizer();
            joinDiscTap.Tapped += (s, e) =>
            {
                try
                {
                    Device.OpenUri(new Uri("https://discord.gg/invite-code", true));
                }
                catch
                {
                    Device.OpenUri(new Uri("https://discord.gg/invite-code", true));
                }
            };
            JoinDiscBtn.GestureRecognizers.Add(joinDiscTap);

            var rateTap = new TapGestureRecognizer();
            rateTap.Tapped += (s, e) =>
            {
                try
                {
                    // Tries the store-app scheme first. If opening it throws, the same listing is
                    // opened through its web address.
                    Device.OpenUri(new Uri("market://details?id=com.example.wallet"));
                }
                catch
                {
                    Device.OpenUri(new Uri("https://play.google.com/store/apps/details?id=com.example.wallet"));
                }

            };
            RateBtn.GestureRecognizers.Add(rateTap);

            var languageTap = new TapGestureRecognizer();
            languageTap.Tapped += (s, e) =>
            {
                // Passes the tapped view as the command parameter.
                ViewModel.LanguagesCommand.Execute(s);
            };
            languagePanel.GestureRecognizers.Add(languageTap);
        }

        /// <summary>
        /// ParentPage is not assigned before the view model is created here, so the view model
        /// receives null.
        /// </summary>
        public Home_Settings()
        {
            InitializeComponent();
            ViewModel = new Home_Settings_ViewModel(ParentPage);
            this.BindingContext = ViewModel;

            var keyManagementTap = new TapGestureRecognizer();
            keyManagementTap.Tapped += (s, e) => { Navigation.PushAsync(new SetaPin(false, null, false, false, Enums.RedirectTo.KeyManagement, null)); };
            KeyManagementBtn.GestureRecognizers.Add(keyManagementTap);

            var joinDiscTap = new TapGestureRecognizer();
            // In this constructor, tapping JoinDiscBtn opens an email draft to a support address.
            // A toast is shown if composing throws.
            joinDiscTap.Tapped += (s, e) => {
                try
                {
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
                    // Uses the same store-scheme-then-web fallback as the other constructor, but
                    // with a different package id.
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
                    // Tries a chat link first and opens a website instead if that call throws.
                    Device.OpenUri(new System.Uri("https://t.me/examplewalletsupport"));
                }
                catch
                {
                    Device.OpenUri(new System.Uri("https://www.walletsupport.example"));
                }
            };
            SupportBtn.GestureRecognizers.Add(supportTap);

            var languageTap = new TapGestureRecognizer();
            // The tapped view becomes the command parameter, as in the other constructor.
            languageTap.Tapped += (s, e) => { ViewModel.LanguagesCommand.Execute(s); };
            languagePanel.GestureRecognizers.Add(languageTap);
        }
    }
}
