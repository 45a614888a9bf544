/*
 * Backs the NFT details page with three commands: one closes the modal details page, and two open
 * a full-screen modal viewer for the asset's image or its video. Each viewer is a ContentPage
 * built in code that holds one view in a StackLayout and closes itself when that view is tapped.
 * The commands read Asset only when they run, so Asset must be set before any command is executed.
 */
using GaldeVo.WaxWallet.NFT.AtomicAssets.Dtos;
using GaldeVo.WaxWallet.ViewModels.Core;
using GaldeVo.WaxWallet.Views;
using Octane.Xamarin.Forms.VideoPlayer;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ViewModels
{
    public class NFTDetailsViewModel : BaseViewModel
    {
        AssetDto _Asset;
        ICommand _BackCommand;
        ICommand _ImageTapCommand;
        ICommand _VideoTapCommand;
        /// <summary>
        /// Holds the page passed to the constructor, typed as NFT_Details.
        /// </summary>
        NFT_Details _CastedPage;
        public AssetDto Asset { get => _Asset; set => _Asset = value; }
        public ICommand BackCommand { get => _BackCommand; set => _BackCommand = value; }
        public ICommand ImageTapCommand { get => _ImageTapCommand; set => _ImageTapCommand = value; }
        public ICommand VideoTapCommand { get => _VideoTapCommand; set => _VideoTapCommand = value; }
        public NFT_Details CastedPage { get => _CastedPage; set => _CastedPage = value; }

        public NFTDetailsViewModel(NFT_Details page) : base(page)
        {
            CastedPage = page;
            BackCommand = new Command(() => BackAction());
            // Asset.ImgUrl is read when the command executes, not when it is created, so Asset may
            // be assigned after construction.
            ImageTapCommand = new Command(async () => await ImageTapAction(Asset.ImgUrl));
            VideoTapCommand = new Command(async () => await VideoTapAction());
        }

        private void BackAction()
        {
            // The pop is not awaited, and its returned task is discarded.
            Application.Current.MainPage.Navigation.PopModalAsync();
        }

        private async Task VideoTapAction()
        {
            VideoPlayer video = new VideoPlayer
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,

                DisplayControls = false, //true = the video player shows its built-in playback controls
                FillMode = Octane.Xamarin.Forms.VideoPlayer.Constants.FillMode.ResizeAspectFill, //Controls how the video fills within the VideoPlayer canvas
                AutoPlay = true //Controls if the video starts automatically upon loading
            };

            video.Source = Asset.VideoUrl;
            // With DisplayControls off and no other control added, tapping the video is the only
            // way this code offers to close the viewer.
            video.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Application.Current.MainPage.Navigation.PopModalAsync()),
            });
            await Application.Current.MainPage.Navigation.PushModalAsync(new ContentPage { Content = new StackLayout { Children = { video } } });
        }

        private async Task ImageTapAction(string imgUrl)
        {
            Image img = new Image
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            // For video assets the placeholder replaces imgUrl, so imgUrl is only parsed for
            // non-video assets; there, new Uri throws on a null or malformed URL.
            if (!Asset.IsVideo)
            {
                img.Source = ImageSource.FromUri(new Uri(imgUrl));
            }
            else
            {
                //set video placeholder
                img.Source = Strings.VideoPlayerImgUrl;
            }
            // Tapping the image pops this viewer.
            img.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => Application.Current.MainPage.Navigation.PopModalAsync()),
            });
            await Application.Current.MainPage.Navigation.PushModalAsync(new ContentPage { Content = new StackLayout { Children = { img } } });
        }
    }
}
