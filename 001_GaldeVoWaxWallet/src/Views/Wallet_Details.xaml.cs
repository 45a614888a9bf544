using System;
using System.Threading.Tasks;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class Wallet_Details : ContentPage
    {
        public WalletDetailsViewModel ViewModel { get; set; }
        
        public Wallet_Details(Wallet wallet)
        {
            InitializeComponent();

            // Direction and column widths both come from App.IsRTL, so they must be set together
            // here, before any tab is shown.
            FlowDirection = ((App)Application.Current).IsRTL ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            ToggleRTL(((App)Application.Current).IsRTL);
            // App.CurrentAccount must be set before this page is built. The view model gets the
            // page so it can call SetActiveTab.
            ViewModel = new WalletDetailsViewModel(this) { AccountName = App.CurrentAccount.AccountName, Wallet = wallet };
            BindingContext = ViewModel;

            var tabbsTap = new TapGestureRecognizer();
            tabbsTap.Tapped += (s, e) => { ViewModel.TransactionListCommand.Execute(null); };
            transactionsBtn.GestureRecognizers.Add(tabbsTap);

            var aboutTap = new TapGestureRecognizer();
            aboutTap.Tapped += (s, e) => { ViewModel.AboutCommand.Execute(null); };
            aboutBtn.GestureRecognizers.Add(aboutTap);

            var sendToAccountTap = new TapGestureRecognizer();
            // The push is not awaited, so a quick double tap can open two modals.
            sendToAccountTap.Tapped += (s, e) => { Navigation.PushModalAsync(new CreateTransaction_EnterRecipient(ViewModel.Wallet)); };
            sendBtn.GestureRecognizers.Add(sendToAccountTap);

            var reciveTap = new TapGestureRecognizer();
            reciveTap.Tapped += (s, e) => {  Navigation.PushModalAsync(new ReceiveBarcode());  };
            reciveBtn.GestureRecognizers.Add(reciveTap);
        }

        /// <summary>
        /// This runs every time the page reappears, including after the send and receive modals
        /// close, so the balance is reloaded each time.
        /// </summary>
        protected override async void OnAppearing()
        {
            await ViewModel.GetContractBalance(ViewModel.Wallet.WalletContract);
        }

        void ToggleRTL(bool isRTL) 
        {
            if (isRTL) 
            {
                // In right-to-left layout both tab grids split their two columns evenly; otherwise
                // the splits are 30/70 and 40/60. Each grid must define at least two columns or
                // the indexer throws.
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
                
        internal async Task SetActiveTab(WalletDetailsViewModel.ActiveTabType activeTab)
        {

            if (activeTab == WalletDetailsViewModel.ActiveTabType.Transactions)
            {
                tabTransactionsSelected.IsVisible = true;
                tabAboutSelected.IsVisible = false;
            }
            else
            {
                tabTransactionsSelected.IsVisible = false;
                tabAboutSelected.IsVisible = true;
            }

            // Setting opacity to 0 with zero duration makes every switch restart the fade from
            // fully hidden, even when the tab is already shown or a previous fade is still
            // running.
            await tabbsDetails.FadeTo(0, 0);
            await tabbsDetails.FadeTo(1, 250);
        }

        /// <summary>
        /// This opens the same page as the receive tap gesture.
        /// </summary>
        void reciveBtn_Clicked(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new ReceiveBarcode());
        }
    }
}
