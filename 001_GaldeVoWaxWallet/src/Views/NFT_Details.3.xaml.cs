using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.NFT.AtomicAssets.Dtos;
using GaldeVo.WaxWallet.NFT.AtomicAssets.Enums;
using GaldeVo.WaxWallet.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views {
    public partial class NFT_Details : ContentPage {
        private void OnTransferTapped(object s, EventArgs e) {
            // The modal push is not awaited, so the handler returns before the transfer screen is
            // shown and any navigation exception goes unobserved.
            Navigation.PushModalAsync(new TransferNFT(ViewModel.Asset));
        }

        async protected override void OnAppearing() {
            base.OnAppearing();

            // Runs on every appearance, so layout direction follows the app-wide setting after
            // returning from other pages.
            ToggleRTL(((App)Application.Current).IsRTL);
        }
    }
}
