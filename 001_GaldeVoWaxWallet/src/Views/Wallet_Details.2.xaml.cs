using System;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using GaldeVo.WaxWallet.Localization;

using GaldeVo.WaxWallet.Views;

using GaldeVo.WaxWallet.ViewModels;


namespace GaldeVo.WaxWallet.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Wallet_Details : ContentPage
	{
        public Wallet_Details()
		{
			InitializeComponent();

		}

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Layout direction is set before the awaited refresh, so the page shows the right
            // direction while the balance loads.
            this.ToggleRTL(((App)App.Current).IsRTL);

            // The balance is fetched again each time the page appears, including when a modal sent
            // from here closes.
            await ViewModel.Wallet.RefreshBalance();
        }


        public async Task SelectTab(WalletDetailsViewModel.ActiveTabType activeTab)
        {
            switch (activeTab)
            {
                case WalletDetailsViewModel.ActiveTabType.TransactionList:
                    if (tabbsDetails.Children != null && tabbsDetails.Children.Count != 0)
                    {
                        // Each switch removes one child before adding one, so a panel that starts
                        // with at most one tab view keeps exactly one, and the first and last
                        // child are the same view. The old view fades out over 200 ms before it is
                        // removed.
                        await tabbsDetails.Children.FirstOrDefault().FadeTo(0, 200);
                        tabbsDetails.Children.RemoveAt(tabbsDetails.Children.Count - 1);
                    }

                    transactionsBtn.Opacity = 1;
                    aboutBtn.Opacity = 0.35;

                    tabTransactionsSelected.BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["mainColor"];
                    tabAboutSelected.BackgroundColor = Color.Transparent;

                    tabbsDetails.Children.Add(new Wallet_Details_TransactionsList());

                    // The new tab view is added and then faded in over 300 ms; the whole switch
                    // takes about half a second.
                    await tabbsDetails.Children.FirstOrDefault()?.FadeTo(1, 300);


                    break;

                case WalletDetailsViewModel.ActiveTabType.About:

                    if (tabbsDetails.Children != null && tabbsDetails.Children.Count != 0)
                    {
                        await tabbsDetails.Children.FirstOrDefault().FadeTo(0, 200);
                        tabbsDetails.Children.RemoveAt(tabbsDetails.Children.Count - 1);
                    }

                    transactionsBtn.Opacity = 0.35;
                    aboutBtn.Opacity = 1;

                    tabTransactionsSelected.BackgroundColor = Color.Transparent;
                    tabAboutSelected.BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["mainColor"];

                    tabbsDetails.Children.Add(new Wallet_Details_About());

                    await tabbsDetails.Children.FirstOrDefault()?.FadeTo(1, 300);

                    break;

                default:
                    // An unknown tab value leaves the current view and button styling unchanged.
                    return;
            }
        }

        private void transactionsBtn_Tapped(object sender, EventArgs e)
        {
            ViewModel.TransactionListCommand.Execute(null);
        }


        private void aboutBtn_Tapped(object sender, EventArgs e)
        {
            ViewModel.AboutCommand.Execute(null);
        }


        private void sendBtn_Tapped(object sender, EventArgs e)
        {
            // The send flow gets this page's wallet, so the payment is made from the account
            // shown.
            Navigation.PushModalAsync(new CreateTransaction_EnterRecipient(ViewModel.Wallet));
        }


        private void reciveBtn_Tapped(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new ReceiveBarcode());
        }


    }
}
