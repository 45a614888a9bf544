/*
 * Pairs an entry with a Save button: on appearing, the entry is filled from secure storage, and
 * Save writes the text back and pops the modal stack. This means the page has to be pushed modally
 * for Save to close it.
 */
using GaldeVo.WaxWallet.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Views.WalletManager.ChangeWallet
{
    /// <summary>
    /// Edits the active wallet's name (secure storage "ACTIVE_WALLET_NAME"); Save stores it and
    /// closes the page.
    /// </summary>
    public class Popup_ChangeWallet_Name : ContentPage
    {
        private readonly Entry nameEntry = new Entry();

        public Popup_ChangeWallet_Name()
        {
            Title = SharedTranslator.GetText("ChangeWalletName");

            var saveButton = new Button { Text = SharedTranslator.GetText("Save") };
            saveButton.Clicked += async (s, e) =>
            {
                // Null text is stored as an empty string rather than being passed to SetAsync.
                await SecureStorage.SetAsync("ACTIVE_WALLET_NAME", nameEntry.Text ?? string.Empty);
                await Navigation.PopModalAsync();
            };

            Content = new StackLayout { Padding = new Thickness(20), Children = { nameEntry, saveButton } };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, so coming back to the page replaces unsaved typing
            // with the stored value. GetAsync yields null when nothing is stored, which leaves the
            // entry empty.
            nameEntry.Text = await SecureStorage.GetAsync("ACTIVE_WALLET_NAME");
        }
    }
}
