/*
 * A popup built on the app's rounded-frame popup base, whose button handler opens the platform
 * share sheet with a fixed download link and title.
 */
using System;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms.Xaml;
 
namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home_InviteFriend : GaldeVo.WaxWallet.Elements.PopupFrameRadius
    {
        public Home_InviteFriend()
        {
            InitializeComponent();
        }

        async void inviteFriend_Clicked(object sender, EventArgs e)
        {
            // Any exception from the share request is caught and dropped, so this async void
            // handler never rethrows it into the UI event loop.
            try
            {
                await Share.RequestAsync(new ShareTextRequest
                {
                    Uri = "https://waxnetwork.site/wax/arabiaWallet/download.php",
                    Title = "Share Arabia Wallet"
                });
            }
            catch
            {

            }
        }
    }
}
