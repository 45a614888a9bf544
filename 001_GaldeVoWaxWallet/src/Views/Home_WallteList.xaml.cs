/*
 * Shows a wallet list in a popup, bound to a WalletListViewModel built from the page passed in.
 * Tapping a wallet opens its details page modally. Pull-to-refresh asks the enclosing Home page to
 * refresh balances.
 */
using GaldeVo.WaxWallet.Elements;
using GaldeVo.WaxWallet.Extensions;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home_WallteList : PopupFrameRadius
    {
        public WalletListViewModel ViewModel { get; set; }

        public Page ParentPage { get; set; }

        public Home_WallteList(Page parentPage)
        {
            InitializeComponent();
            this.ParentPage = parentPage;
            // ParentPage is assigned first so the view model receives the page passed in.
            ViewModel = new WalletListViewModel(ParentPage);

            BindingContext = ViewModel;
      
            // Follows the app-wide right-to-left setting.
            this.FlowDirection = (Xamarin.Forms.Application.Current as App).IsRTL ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }


        void createOptions_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as Models.Wallet;
            this.Navigation.PushModalAsync(new Wallet_Details(item), true);  
        }

        private void createOptions_Refreshing(object sender, EventArgs e)
        {
            try
            {
              
                // Balances are refreshed only when the enclosing page is Home, and any exception
                // is discarded so the popup stays open.
                Home home = this.GetParentPage() as Home;

                if(home != null)
                {
                    home.RefreshBalance();
                }
            }
            catch(Exception)
            {

            }
        }
    }
}
