/*
 * Popup for picking a token: it binds to a view model, sits lower on screen according to the given
 * height, and closes when a list item is tapped.
 */
using GaldeVo.WaxWallet.ViewModels;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class CreateTransaction_SelectToken : PopupPage
    {
        CreateTransaction_SelectToken_ViewModel ViewModel;

        public CreateTransaction_SelectToken(double height = 800)
        {
            InitializeComponent();
            // The top margin is height divided by 1.7; the default 800 gives about 470.6.
            popupModalStack.Margin = new Thickness(0, height/1.7, 0, 0);

            ViewModel = new CreateTransaction_SelectToken_ViewModel(Parent as Page);
            BindingContext = ViewModel;
        }

        private void tokensList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Any tapped item closes the topmost popup.
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }
    }
}
