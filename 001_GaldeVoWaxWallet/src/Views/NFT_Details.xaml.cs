using System;
using System.Diagnostics;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GaldeVo.WaxWallet.ViewModels;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.NFT.AtomicAssets.Dtos;
using GaldeVo.WaxWallet.Helpers;
using RestSharp.Extensions;
using System.Net;
using Xamarin.Essentials;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NFT_Details : ContentPage
    {
        public AssetDto Asset { get; set; }
        public NFTDetailsViewModel ViewModel { get; set; }
        ITranslator translator;
        public NFT_Details(AssetDto asset)
        {
            InitializeComponent();

            var app = ((App)Application.Current);
            this.FlowDirection = app.IsRTL ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            ToggleRTL(app.IsRTL);


            ViewModel = new NFTDetailsViewModel(this)
            {
                Asset = asset
            };
            BindingContext = ViewModel;

            // The explorer link reads this property, while the transfer button and image download
            // read ViewModel.Asset. Both start as the same object.
            Asset = asset;

            translator = DependencyService.Get<ITranslator>();

            nftDetailsList.ItemsSource = new System.Collections.Generic.List<Stats>
            {
                new Stats { Name = translator.Translate("Contract"), Value = asset.Contract },
                new Stats { Name = translator.Translate("Token ID"), Value = asset.Asset_Id.ToString() },
                new Stats { Name = translator.Translate("Owner"), Value = asset.Owner },
                new Stats { Name = translator.Translate("Transferable"), Value = asset.Is_Transferable ? translator.Translate("Yes") : translator.Translate("No") },
                new Stats { Name = translator.Translate("Burnable"), Value = asset.Is_Burnable ? translator.Translate("Yes") : translator.Translate("No") },
            };

            var transferTapGestureRecognizer = new TapGestureRecognizer();
            transferTapGestureRecognizer.Tapped += (s, e) =>
            {
                // The push is not awaited, so rapid taps can stack several transfer pages.
                this.Navigation.PushModalAsync(new TransferNFT(this.ViewModel.Asset));
            };
            transferBtn.GestureRecognizers.Add(transferTapGestureRecognizer);
        }

        /// <summary>
        /// This is async void, so any exception outside the try would escape to the synchronization
        /// context; the try covers the network call.
        /// </summary>
        protected async override void OnAppearing()
        {
            if (string.IsNullOrEmpty(ViewModel.Asset.Data.Img))
                return;

            // Every value beginning with "Qm" passes this test, so the longer prefixes add
            // nothing. Values with any other prefix are never downloaded and the page shows no
            // fetched image.
            if (ViewModel.Asset.Data.Img.StartsWith("QmX") || ViewModel.Asset.Data.Img.StartsWith("Qm") || ViewModel.Asset.Data.Img.StartsWith("QmR"))
            {
                // The stored value is inserted into the gateway path without escaping.
                var url = $"https://ipfs.io/ipfs/{ViewModel.Asset.Data.Img}";

                try
                {
                    using (WebClient client = new WebClient())
                    {
                        byte[] myDataBuffer = await client.DownloadDataTaskAsync(url);
                        // An empty response is not passed on, so the buffer handler only ever
                        // receives at least one byte.
                        if (myDataBuffer.Length > 0)
                        {
                            OnAppearingWithBuffer(myDataBuffer);
                        }
                    }

                }
                catch (Exception ex)
                {
                    Debug.WriteLine("testing error:" + ex.StackTrace);
                    // Clearing the image reference makes later calls return at the empty check
                    // above, so a failed download is not retried each time the page reappears.
                    ViewModel.Asset.Data.Img = null;
                }
            }
        }

        void ToggleRTL(bool isRTL)
        {
        }

        public void PlayVideo()
        {
        }

        void ViewOnExplorer_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(string.Format("https://wax.atomichub.io/explorer/asset/{0}", Asset.Asset_Id)));
        }
    }
}
