/*
 * Hosts a transaction list whose view model is created with a reference to this view and used as
 * its binding context; taps on a list item and pull-to-refresh are forwarded to that view model's
 * commands.
 */
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GaldeVo.WaxWallet.ViewModels;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Wallet_Details_TransactionsList : ContentView
    {

        public WalletDetailsTransactionListViewModel ViewModel { get; set; }
        public Wallet_Details_TransactionsList()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the controls from the XAML already exist when the
            // view model receives this view.
            ViewModel = new WalletDetailsTransactionListViewModel(this);
            this.BindingContext = ViewModel;
        }

        private void createOptions_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The direct cast throws InvalidCastException if any tapped item is not a Transaction.
            var selectedItem = (Transaction)e.Item;
            this.ViewModel.ShowDetailsCommand.Execute(selectedItem);
        }

        private void createOptions_Refreshing(object sender, EventArgs e)
        {
            // The refresh command takes no parameter, so null is passed.
            this.ViewModel.RefreshCommand.Execute(null);
        }
    }
}
