/*
 * Builds a popup in code holding one translated notice and an OK button that pops the top popup
 * off the popup stack.
 */
using System;
using GaldeVo.WaxWallet.Helpers;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Views
{
    /// <summary>
    /// A notice about the wallet's NFTs, closed with OK.
    /// </summary>
    public class Popup_NFT_Notification : PopupPage
    {
        public Popup_NFT_Notification(Page page, int walletCount)
        {
            var okButton = new Button { Text = SharedTranslator.GetText("OK") };
            okButton.Clicked += async (s, e) => await PopupNavigation.Instance.PopAsync();

            // Centering plus the 20-unit margin keeps the frame away from every screen edge,
            // unlike the wallet-details popup, which sits at the bottom.
            Content = new Frame
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20),
                Content = new StackLayout
                {
                    Children =
                    {
                        new Label { Text = SharedTranslator.GetText("NFT_Notification") },
                        okButton
                    }
                }
            };
        }
    }
}
