using GaldeVo.WaxWallet.Effects;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Services;
using GaldeVo.WaxWallet.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home_Settings_KeyManagement_Details : ContentPage
    {
        /// <summary>
        /// Created in the constructor from the page and the account, and also set as the binding
        /// context, so the key labels show this account's values.
        /// </summary>
        Home_Settings_KeyManagement_Details_ViewModel ViewModel;

        public ITranslator Translator { get; set; }
        public Home_Settings_KeyManagement_Details(AccountModel account)
        {
            // Must run before anything touches pubKeyLbl or privKeyLbl, since the XAML-defined
            // labels only exist after this call.
            InitializeComponent();
            ViewModel = new Home_Settings_KeyManagement_Details_ViewModel(this, account);

            BindingContext = ViewModel;
            this.Translator = DependencyService.Get<ITranslator>();

            var tap = new TapGestureRecognizer();
            tap.Tapped += async (s, e) =>
            {
                // Copies whatever the label displays at tap time, so the clipboard matches what
                // the user sees.
                await Clipboard.SetTextAsync(pubKeyLbl.Text);
                // The translator's second argument is the text used when no translation is found
                // for the key.
                UserDialogs.ShowToast(this.Translator.Get("Ui-Text-Copied", "Copied!"));
            };

            pubKeyLbl.GestureRecognizers.Add(tap);
            var tap2 = new TapGestureRecognizer();
            tap2.Tapped += async (s, e) =>
            {
                await Clipboard.SetTextAsync(privKeyLbl.Text);
                UserDialogs.ShowToast(this.Translator.Get("Ui-Text-Copied", "Copied!"));
            };

            privKeyLbl.GestureRecognizers.Add(tap2);
        }
    }
}
