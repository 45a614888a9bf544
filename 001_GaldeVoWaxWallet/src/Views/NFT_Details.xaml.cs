/*
 * Shows one asset's details: the constructor sets flow direction, builds a view model, fills a
 * list with translated name/value rows and wires a tap on the transfer button to open a modal
 * transfer page. When the page appears, an image value starting with "Qm" is formatted into
 * Settings.IpfsUrl and downloaded, and the bytes become the asset image. The explorer button opens
 * a URL built from the asset id. RowTemplate builds a list cell in code: two bound labels over a
 * thin separator line.
 */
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
        /// <summary>
        /// Holds the same object given to ViewModel.Asset. The explorer handler reads this
        /// property, while transfer and image loading read ViewModel.Asset.
        /// </summary>
        public AssetDto Asset { get; set; }
        public NFTDetailsViewModel ViewModel { get; set; }
        /// <summary>
        /// Resolved from DependencyService in the asset constructor and used only while building
        /// the rows there.
        /// </summary>
        ITranslator translator;
        public NFT_Details(AssetDto asset)
        {
            InitializeComponent();

            var app = ((App)Application.Current);
            // Read once at construction, so a later change to app.IsRTL does not reach an open
            // page.
            this.FlowDirection = app.IsRTL ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            ToggleRTL(app.IsRTL);


            ViewModel = new NFTDetailsViewModel(this)
            {
                Asset = asset
            };
            BindingContext = ViewModel;

            Asset = asset;

            translator = DependencyService.Get<ITranslator>();

            // Built once, so the rows show the asset as it was passed in. Transferable and
            // Burnable show the translated "Yes" or "No" rather than true/false.
            nftDetailsList.ItemsSource = new System.Collections.Generic.List<Stats>
            {
                new Stats { Name = translator.Translate("Contract"), Value = asset.Contract },
                new Stats { Name = translator.Translate("Token ID"), Value = asset.Asset_Id.ToString() },
                new Stats { Name = translator.Translate("Owner"), Value = asset.Owner },
                new Stats { Name = translator.Translate("Transferable"), Value = asset.Is_Transferable ? translator.Translate("Yes") : translator.Translate("No") },
                new Stats { Name = translator.Translate("Burnable"), Value = asset.Is_Burnable ? translator.Translate("Yes") : translator.Translate("No") },
            };

            var transferTapGestureRecognizer = new TapGestureRecognizer();
            // Each tap pushes a new TransferNFT page with the current ViewModel.Asset, and the
            // push is not awaited.
            transferTapGestureRecognizer.Tapped += (s, e) =>
            {
                this.Navigation.PushModalAsync(new TransferNFT(this.ViewModel.Asset));
            };
            transferBtn.GestureRecognizers.Add(transferTapGestureRecognizer);
        }

        /// <summary>
        /// Runs as async void: it returns at the first await, and the image is set later when the
        /// download finishes.
        /// </summary>
        protected async override void OnAppearing()
        {
            if (string.IsNullOrEmpty(ViewModel.Asset.Data.Img))
                return;

            // Every value starting with "QmX" or "QmR" also starts with "Qm", so this reduces to a
            // "Qm" prefix test. For example, "QmAbc" is downloaded and "Xyz" is skipped.
            if (ViewModel.Asset.Data.Img.StartsWith("QmX") || ViewModel.Asset.Data.Img.StartsWith("Qm") || ViewModel.Asset.Data.Img.StartsWith("QmR"))
            {
                var url = string.Format(Settings.IpfsUrl, ViewModel.Asset.Data.Img);

                try
                {
                    using (WebClient client = new WebClient())
                    {
                        byte[] myDataBuffer = await client.DownloadDataTaskAsync(url);
                        // An empty download leaves the image as it was.
                        if (myDataBuffer.Length > 0)
                        {
                            OnAppearingWithBuffer(myDataBuffer);
                        }
                    }

                }
                catch (Exception ex)
                {
                    Debug.WriteLine("testing error:" + ex.StackTrace);
                    // Clearing Img makes the empty-value check at the top return early on later
                    // appearances, so a failed download is not retried.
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
            // Uses Asset, which only the asset constructor sets.
            Device.OpenUri(new Uri(string.Format(Constants.ConstantsManager.ATOMIC_ASSETS_EXPLORER, Asset.Asset_Id)));
        }

        /// <summary>
        /// Sets up only the XAML: ViewModel, Asset, translator and the detail rows stay unset.
        /// </summary>
        public NFT_Details()
        {
            // Assigns every named field, such as nftDetailsList and transferBtn, so nothing may touch
            // them before this call.
            InitializeComponent();
        }

        private void OnTransferTapped(object s, EventArgs e) {
            Navigation.PushModalAsync(new TransferNFT(ViewModel.Asset));
        }

        /// <summary>
        /// Shows the downloaded picture in the asset image.
        /// </summary>
        void OnAppearingWithBuffer(byte[] buffer)
        {
            // The factory opens a fresh MemoryStream over the same buffer each time the image asks
            // for a stream, so the bytes can be read more than once.
            assetImage.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(buffer));
        }

		private sealed partial class RowTemplate
		{
			/// <summary>
			/// Returns a ViewCell whose 60-unit-high StackLayout holds a 2x2 grid. Its colors come
			/// from the "PrimaryColor", "WhiteTextColor" and "GrayTextColor" keys in
			/// Application.Current.Resources.
			/// </summary>
			internal object LoadDataTemplate()
			{
				StackLayout stackLayout = new StackLayout();
				Grid grid = new Grid();
				RowDefinition rowDefinition = new RowDefinition();
				RowDefinition rowDefinition2 = new RowDefinition();
				ColumnDefinition columnDefinition = new ColumnDefinition();
				ColumnDefinition columnDefinition2 = new ColumnDefinition();
				Label label = new Label();
				Label label2 = new Label();
				BoxView boxView = new BoxView();
				ViewCell viewCell = new ViewCell();

				stackLayout.HeightRequest = 60.0;
				grid.BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];

				GridLengthTypeConverter gridLengthTypeConverter = new GridLengthTypeConverter();
				// Star sizes divide the space proportionally. The rows split height 85:15, and the
				// columns 0.8* and 0.5* split width 8:5, so a width of 130 gives columns of 80 and
				// 50.
				rowDefinition.Height = (GridLength)gridLengthTypeConverter.ConvertFromInvariantString("8.5*");
				grid.RowDefinitions.Add(rowDefinition);
				rowDefinition2.Height = (GridLength)gridLengthTypeConverter.ConvertFromInvariantString("1.5*");
				grid.RowDefinitions.Add(rowDefinition2);
				columnDefinition.Width = (GridLength)gridLengthTypeConverter.ConvertFromInvariantString("0.8*");
				grid.ColumnDefinitions.Add(columnDefinition);
				columnDefinition2.Width = (GridLength)gridLengthTypeConverter.ConvertFromInvariantString("0.5*");
				grid.ColumnDefinitions.Add(columnDefinition2);

				label.VerticalTextAlignment = TextAlignment.Center;
				label.HorizontalTextAlignment = TextAlignment.Center;
				label.Margin = new Thickness(20.0, 0.0, 20.0, 0.0);
				// The paths resolve against the cell's item: this label binds the nested path
				// account.account, while label2 binds Account.
				label.SetBinding(Label.TextProperty, new Binding("account.account"));
				label.TextColor = (Color)Application.Current.Resources["WhiteTextColor"];
				label.FontSize = 20;
				Grid.SetRow(label, 0);
				Grid.SetColumn(label, 0);
				grid.Children.Add(label);

				label2.VerticalTextAlignment = TextAlignment.Center;
				label2.HorizontalTextAlignment = TextAlignment.End;
				label2.Margin = new Thickness(20.0, 0.0, 20.0, 0.0);
				label2.SetBinding(Label.TextProperty, new Binding("Account"));
				label2.TextColor = (Color)Application.Current.Resources["GrayTextColor"];
				label2.FontSize = 18;
				label2.Opacity = 0.8;
				Grid.SetRow(label2, 0);
				Grid.SetColumn(label2, 1);
				grid.Children.Add(label2);

				Grid.SetRow(boxView, 1);
				Grid.SetColumn(boxView, 0);
				// Spanning both columns in the thin bottom row makes the 1-unit BoxView a
				// full-width separator under the two labels.
				Grid.SetColumnSpan(boxView, 2);
				boxView.Margin = new Thickness(20.0, 0.0, 20.0, 0.0);
				boxView.HeightRequest = 1.0;
				boxView.BackgroundColor = (Color)Application.Current.Resources["GrayTextColor"];
				boxView.Opacity = 0.4;
				grid.Children.Add(boxView);

				stackLayout.Children.Add(grid);
				viewCell.View = stackLayout;
				return viewCell;
			}
		}
    }
}
