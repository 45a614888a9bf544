/*
 * Builds a view model from the given parent page and makes it the XAML bindings' source; a
 * pull-to-refresh on the list is cancelled at once.
 */
using GaldeVo.WaxWallet.Elements;
using GaldeVo.WaxWallet.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home_Explore : PopupFrameRadius
    {
        private Home_Explore_ViewModel ViewModel;
        public Home_Explore(Page parentPage)
        {
            InitializeComponent();
            ViewModel = new Home_Explore_ViewModel(parentPage);
            BindingContext = ViewModel;
        }

        private void exploreList_Refreshing(object sender, System.EventArgs e)
        {
            // Clearing the flag at once stops the refresh indicator; nothing is reloaded here, so
            // a pull on the list has no other effect.
            exploreList.IsRefreshing = false;
        }
    }
}
