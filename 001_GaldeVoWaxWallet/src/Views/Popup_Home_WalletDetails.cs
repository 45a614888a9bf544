/*
 * Builds a popup in code that shows a wallet's name (bold), address and amount as white labels on
 * a frame tinted with the given hex colour. The frame is pinned to the bottom of the screen, and
 * OK pops the top popup.
 */
using GaldeVo.WaxWallet.Helpers;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Views
{
    /// <summary>
    /// Shows a wallet's name, address and value on the wallet's colour, closed with OK.
    /// </summary>
    public class Popup_Home_WalletDetails : PopupPage
    {
        /// <summary>
        /// color must be a string Color.FromHex can read, such as "#3A7BD5". height is halved for
        /// the frame, so 800 gives a 400-unit frame, and amount is shown exactly as passed in.
        /// </summary>
        public Popup_Home_WalletDetails(Page page, string name, string address, string amount, double height, string color)
        {
            var okButton = new Button { Text = SharedTranslator.GetText("OK") };
            // PopAsync removes whatever popup is on top of the popup stack, which is this one as
            // long as nothing was pushed above it.
            okButton.Clicked += async (s, e) => await PopupNavigation.Instance.PopAsync();

            Content = new Frame
            {
                VerticalOptions = LayoutOptions.End,
                HeightRequest = height / 2,
                BackgroundColor = Color.FromHex(color),
                Content = new StackLayout
                {
                    Children =
                    {
                        new Label { Text = name, TextColor = Color.White, FontAttributes = FontAttributes.Bold },
                        new Label { Text = address, TextColor = Color.White },
                        new Label { Text = amount, TextColor = Color.White },
                        okButton
                    }
                }
            };
        }
    }
}
