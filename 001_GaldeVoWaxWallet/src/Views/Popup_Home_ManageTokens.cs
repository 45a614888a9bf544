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
        public Popup_Home_ManageTokens(double height = 800)
        {
            InitializeComponent();

            // Top margin pushes the sheet down by height / 1.2, so the default 800 leaves about
            // 667 of offset; a larger height shows less of the sheet.
            popupModalStack.Margin = new Thickness( 0,  ( height / 1.2 ), 0, 0 );

            // Parent is read right after construction, before the page is pushed, so the view
            // model may receive null here.
            ViewModel = new Popup_Home_ManageTokens_ViewModel( ( Page )Parent );
            BindingContext = ViewModel;
        }
    }
}
