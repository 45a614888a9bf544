/*
 * Popup panel that lists NFT assets bound to a view model built from the hosting page, opens a
 * modal detail page for a tapped asset, and passes pull-to-refresh on to an enclosing Home page.
 * The host page is stored before the view model is created, because the view model receives it.
 */
using GaldeVo.WaxWallet.Extensions;
using GaldeVo.WaxWallet.NFT.AtomicAssets.Dtos;
using GaldeVo.WaxWallet.ViewModels;
using GaldeVo.WaxWallet.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home_NFT : Elements.PopupFrameRadius
    {
        Home_NFT_ViewModel viewmodel;
        public Home_NFT_ViewModel ViewModel
        {
            get { return viewmodel; }
            set { viewmodel = value; }
        }

        Page parentpage;
        public Page ParentPage
        {
            get { return parentpage; }
            set { parentpage = value; }
        }


        public Home_NFT(Page parentPage)
        {
            ParentPage = parentPage;
            InitializeComponent();
            // Created after ParentPage is assigned so the view model gets the host page rather
            // than null.
            ViewModel = new Home_NFT_ViewModel(ParentPage);
            this.BindingContext = ViewModel;
            // Right-to-left layout applies only when the app's IsRTL equals true.
            FlowDirection = ((App)Application.Current).IsRTL == true ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }

        private void assetsList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            AssetDto itemtapped = e.Item as AssetDto;
            // Shows the tapped asset's details as an animated modal page.
            this.Navigation.PushModalAsync(new NFT_Details(itemtapped), true);
        }

        private void assetsList_Refreshing(object sender, EventArgs e)
        {
            try
            {
                // Reload only when this panel sits inside a Home page; otherwise, or when the
                // lookup or the reload throws, the spinner is stopped.
                Home current = this.GetParentPage() as Home;
                if (current != null)
                {
                    // The spinner is not reset on this path, so ending it is left to the reload.
                    current.RefreshNFTs();
                }
                else
                    assetsList.IsRefreshing = false;
            }catch(Exception)
            {
                assetsList.IsRefreshing = false;
            }
        }
    }
}
