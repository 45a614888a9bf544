using GaldeVo.WaxWallet.Elements;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Popup_Home_ManageTokens : PopupPage
    {
        Popup_Home_ManageTokens_ViewModel ViewModel;
        public Popup_Home_ManageTokens(Page page, double height = 800)
        {
            InitializeComponent();

            // Top margin pushes the sheet down by height / 1.2, so the default 800 leaves about
            // 667 of offset; a larger height shows less of the sheet.
            popupModalStack.Margin = new Thickness( 0,  ( height / 1.2 ), 0, 0 );

            // The view model gets the page the popup is shown over; Parent is still null while
            // the popup is built.
            ViewModel = new Popup_Home_ManageTokens_ViewModel( page );
            BindingContext = ViewModel;
        }
    }
}
