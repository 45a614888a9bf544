using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GaldeVo.WaxWallet.Services;


namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home : ContentPage
    {
        /// <summary>
        /// Tapping settings switches the active tab. Taps while settings is already active do
        /// nothing, because the title color is what marks it as active.
        /// </summary>
        private async void SettingsTab_tapped(object sender, EventArgs e)
        {
            if (settingsTab_title.TextColor != activeTabColor)
            {
                if (tabs.Children != null && tabs.Children.Count > 0)
                {
                    // Fades out the first child but removes the last one. This matches only while
                    // tabs holds at most one view.
                    await tabs.Children.FirstOrDefault().FadeTo(0, 200);
                    tabs.Children.RemoveAt(tabs.Children.Count - 1);
                }
                walletTab_icon.Source = ImageSource.FromFile("walletTab_icon");
                walletTab_title.TextColor = notactiveTabColor;
                nftTab_icon.Source = ImageSource.FromFile("nftTab_icon");
                nftTab_title.TextColor = notactiveTabColor;
                signTab_icon.Source = ImageSource.FromFile("signTab_icon");
                signTab_title.TextColor = notactiveTabColor;
                frindsTab_icon.Source = ImageSource.FromFile("frindsTab_icon");
                frindsTab_title.TextColor = notactiveTabColor;
                settingsTab_icon.Source = ImageSource.FromFile("settingsTab_icon_active");
                settingsTab_title.TextColor = activeTabColor;
                ToggleFullPanel(false);
                // The settings view is added fully transparent so it can fade in after the other
                // tabs are reset and the full panel is collapsed.
                tabs.Children.Add(new Home_Settings(this) { Opacity = 0 });
                await tabs.Children.FirstOrDefault().FadeTo(1, 300);
                ActiveTab = "SettingsTab";
            }
        }

        /// <summary>
        /// async void is needed for the event handler signature. The refresh runs without being
        /// awaited.
        /// </summary>
        private async void RefreshBalance_tapped(object sender, EventArgs e)
        {
            RefreshBalance();
        }
    }
}
