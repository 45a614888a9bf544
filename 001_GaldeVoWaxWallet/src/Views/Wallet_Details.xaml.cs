using System;
using System.Threading.Tasks;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using GaldeVo.WaxWallet.Views;

namespace GaldeVo.WaxWallet.Views
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class Wallet_Details : ContentPage
    {
        /// <summary>
        /// Assigned only by the constructor that takes a wallet and used as the page's binding
        /// context; the parameterless constructor leaves it unassigned, while OnAppearing and every
        /// tap action read it.
        /// </summary>
        public WalletDetailsViewModel ViewModel { get; set; }
        
        public Wallet_Details(Wallet wallet)
        {
            InitializeComponent();

            // The page-wide flow direction mirrors the layout for right-to-left languages, and
            // ToggleRTL then re-proportions the columns inside the two tab headers to suit that
            // direction.
            FlowDirection = ((App)Application.Current).IsRTL ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            ToggleRTL(((App)Application.Current).IsRTL);
            // The view model gets this page instance along with the account name as read from
            // App.CurrentAccount at construction time.
            ViewModel = new WalletDetailsViewModel(this) { AccountName = App.CurrentAccount.AccountName, Wallet = wallet };
            BindingContext = ViewModel;

            // The tab headers are grids rather than buttons, so taps are caught with gesture
            // recognizers that forward to the view model's commands.
            var transactionsTap = new TapGestureRecognizer();
            transactionsTap.Tapped += (s, e) => { ViewModel.TransactionListCommand.Execute(null); };
            transactionsBtn.GestureRecognizers.Add(transactionsTap);

            var aboutTap = new TapGestureRecognizer();
            aboutTap.Tapped += (s, e) => { ViewModel.AboutCommand.Execute(null); };
            aboutBtn.GestureRecognizers.Add(aboutTap);

            var sendToAccountTap = new TapGestureRecognizer();
            // The modal push is started but not awaited, so the tap handler returns before the
            // recipient page is shown.
            sendToAccountTap.Tapped += (s, e) => { Navigation.PushModalAsync(new CreateTransaction_EnterRecipient(ViewModel.Wallet)); };
            sendBtn.GestureRecognizers.Add(sendToAccountTap);

            var reciveTap = new TapGestureRecognizer();
            reciveTap.Tapped += (s, e) => {  Navigation.PushModalAsync(new ReceiveBarcode());  };
            reciveBtn.GestureRecognizers.Add(reciveTap);
        }

        /// <summary>
        /// Star widths are relative shares of the grid: in left-to-right mode the transactions
        /// header splits 30:70 (30% and 70% of its width) and the about header 40:60, while
        /// right-to-left gives both an even 50:50. Each grid needs at least two column definitions,
        /// or the indexer throws.
        /// </summary>
        void ToggleRTL(bool isRTL) 
        {
            if (isRTL) 
            {
                transactionsBtn.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) };
                transactionsBtn.ColumnDefinitions[1] = new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) };
                aboutBtn.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) };
                aboutBtn.ColumnDefinitions[1] = new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) };
            }
            else 
            {
                transactionsBtn.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) };
                transactionsBtn.ColumnDefinitions[1] = new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) };
                aboutBtn.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) };
                aboutBtn.ColumnDefinitions[1] = new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) };
            }
        }
                
        /// <summary>
        /// Any value other than TransactionList shows the about indicator. The container's fade-in
        /// finishes before SelectTab swaps the content.
        /// </summary>
        internal async Task SetActiveTab(WalletDetailsViewModel.ActiveTabType activeTab)
        {

            if (activeTab == WalletDetailsViewModel.ActiveTabType.TransactionList)
            {
                tabTransactionsSelected.IsVisible = true;
                tabAboutSelected.IsVisible = false;
            }
            else
            {
                tabTransactionsSelected.IsVisible = false;
                tabAboutSelected.IsVisible = true;
            }

            // A zero-length fade sets opacity to 0 at once, so the next call always animates from
            // fully hidden.
            await tabbsDetails.FadeTo(0, 0);
            await tabbsDetails.FadeTo(1, 250);
            await SelectTab(activeTab);
        }

        void reciveBtn_Clicked(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new ReceiveBarcode());
        }

        public Wallet_Details()
		{
			InitializeComponent();

		}

        /// <summary>
        /// The column layout is applied again on every appearance, and the wallet balance is
        /// refreshed each time; as an async void override, an exception from RefreshBalance is not
        /// returned to the caller.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            this.ToggleRTL(((App)App.Current).IsRTL);

            await ViewModel.Wallet.RefreshBalance();
        }


        /// <summary>
        /// With a single child present, the first child that fades out and the last child that is
        /// removed are the same view, so one tab's content is replaced by the other's. Values
        /// outside the two known tabs return without touching the page.
        /// </summary>
        public async Task SelectTab(WalletDetailsViewModel.ActiveTabType activeTab)
        {
            switch (activeTab)
            {
                case WalletDetailsViewModel.ActiveTabType.TransactionList:
                    if (tabbsDetails.Children != null && tabbsDetails.Children.Count != 0)
                    {
                        await tabbsDetails.Children.FirstOrDefault().FadeTo(0, 200);
                        tabbsDetails.Children.RemoveAt(tabbsDetails.Children.Count - 1);
                    }

                    transactionsBtn.Opacity = 1;
                    aboutBtn.Opacity = 0.35;

                    // The accent colour comes from the application's resource dictionary, and the
                    // cast requires the entry to hold a Color.
                    tabTransactionsSelected.BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["mainColor"];
                    tabAboutSelected.BackgroundColor = Color.Transparent;

                    // A new content view is built on every selection, so switching tabs does not
                    // keep the earlier view.
                    tabbsDetails.Children.Add(new Wallet_Details_TransactionsList());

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
                    return;
            }
        }

        /// <summary>
        /// These handlers run the same actions as the gesture recognizers added in the constructor.
        /// </summary>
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
            // The wallet passed on is the one held by the view model, not the constructor argument
            // directly.
            Navigation.PushModalAsync(new CreateTransaction_EnterRecipient(ViewModel.Wallet));
        }


        private void reciveBtn_Tapped(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new ReceiveBarcode());
        }


    }
}
