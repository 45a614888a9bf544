using GaldeVo.WaxWallet.Helpers;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Views
{
    /// <summary>
    /// The landing page after the PIN: checks the connection, fetches the chain endpoint when none
    /// is set yet, then makes Home the app's main page.
    /// </summary>
    public class Splash : ContentPage
    {
        public Splash()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            Content = new ActivityIndicator { IsRunning = true, VerticalOptions = LayoutOptions.Center };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await InternetStatusHelper.CheckInternet(this);

            if (App.ActiveEndpoint == null)
                App.ActiveEndpoint = await InternetStatusHelper.GetActiveEndpoint(this);

            Application.Current.MainPage = new NavigationPage(new Home());
        }
    }
}
