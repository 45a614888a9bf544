using GaldeVo.WaxWallet.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home_Sign : Elements.PopupFrameRadius
    {
        private Home_Sign_ViewModel ViewModel;
        public Page ParentPage { get; set; }
        public Home_Sign(Page parentPage)
        {
            // Must run first: the XAML-declared controls exist only after this, and binding needs
            // them in place.
            InitializeComponent();
            ParentPage = parentPage;
            // The view model gets the opening page, not this popup.
            ViewModel = new Home_Sign_ViewModel(ParentPage);
            BindingContext = ViewModel;
        }
    }
}
