using GaldeVo.WaxWallet.Helpers;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Views
{
    /// <summary>
    /// Wallet management opened from the owner page, closed with OK.
    /// </summary>
    public class Popup_ManageWallet : PopupPage
    {
        public Popup_ManageWallet(int mode, Page owner)
        {
            var okButton = new Button { Text = SharedTranslator.GetText("OK") };
            okButton.Clicked += async (s, e) => await PopupNavigation.Instance.PopAsync();

            Content = new Frame
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20),
                Content = new StackLayout
                {
                    Children =
                    {
                        new Label { Text = SharedTranslator.GetText("ManageWallet") },
                        okButton
                    }
                }
            };
        }
    }
}
