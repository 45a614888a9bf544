using System;
using GaldeVo.WaxWallet.ViewModels;
using GaldeVo.WaxWallet.Models.Translators;
using Plugin.Toast;
using Plugin.Toast.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home_Settings_KeyManagement_Details : ContentPage
    {
        /// <summary>
        /// Copies the public key, despite the handler's name; the toast appears only if the
        /// clipboard reports text after the write, so an empty label copies nothing visible and
        /// shows no toast.
        /// </summary>
        private async void optionsBtn_Clicked(object s, EventArgs e)
        {
            await Xamarin.Essentials.Clipboard.SetTextAsync(pubKeyLbl.Text);
            if (Xamarin.Essentials.Clipboard.HasText)
            {
                string text = await Xamarin.Essentials.Clipboard.GetTextAsync();
                CrossToastPopUp.Current.ShowToastMessage(Translator.Translate("copied_to_clipboard"), ToastLength.Short);
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Checked on every appearance, so returning to this page re-applies the current PIN
            // state rather than keeping an earlier one.
            if (SetPinViewModel.IsAuthenticated)
            {
                ViewModel.ShowPrivateKey();
            }
            else
            {
                ViewModel.HidePrivateKey();
            }
        }

        private async void privKeyLbl_Clicked(object s, EventArgs e)
        {
            // Copies whatever the label shows, so while hidden the copied text is the hidden form.
            await Xamarin.Essentials.Clipboard.SetTextAsync(privKeyLbl.Text);
            if (Xamarin.Essentials.Clipboard.HasText)
            {
                string text = await Xamarin.Essentials.Clipboard.GetTextAsync();
                CrossToastPopUp.Current.ShowToastMessage(Translator.Translate("copied_to_clipboard"), ToastLength.Short);
            }
        }
    }
}
