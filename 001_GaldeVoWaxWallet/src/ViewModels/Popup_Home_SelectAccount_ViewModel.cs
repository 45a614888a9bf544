/*
 * Shows the stored accounts in a popup and switches App.CurrentAccount to the one picked. The
 * constructor starts a load it does not await, adding one Wallet per stored account and marking
 * the current one active. Picking an inactive wallet looks its account up by name, loads its
 * private key, closes the popup and refreshes Home's balance.
 */
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels.Core;
using GaldeVo.WaxWallet.Views;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ViewModels
{
    public class Popup_Home_SelectAccount_ViewModel : BaseViewModel
    {
        ObservableCollection<Wallet> _AccountsList;
        public ICommand ChangeAccountCommand;
        public ObservableCollection<Wallet> AccountsList { get => _AccountsList; set => _AccountsList = value; }

        public Popup_Home_SelectAccount_ViewModel(Page page) : base(page)
        {
            AccountsList = new ObservableCollection<Wallet>();

            ChangeAccountCommand = new Command<Wallet>(async (Wallet wallet) => await ChangeAccountAction(wallet));

            RetreiveAccounts();
        }

        async Task ChangeAccountAction(Wallet wallet)
        {
            try
            {
                // Picking the already active wallet does nothing.
                if (!wallet.IsActive)
                {
                    // Blocks on the database task with .Result, then takes the first account whose
                    // AccountName equals the wallet name, or null when none matches.
                    App.CurrentAccount = (App.Database.GeAccountsAsync()
                        .Result.Where(acc => acc.AccountName == wallet.Name))
                        .FirstOrDefault();
                    if (App.CurrentAccount != null)
                    {
                        // The popup closes and Home refreshes only after the key load finishes
                        // without throwing.
                        await App.CurrentAccount.LoadPrivateKey();
                        await PopupNavigation.Instance.PopAsync(true);
                        (_page as Home)?.RefreshBalance();
                    }
                }
            }
            catch (Exception error)
            {
                CrashLogger.Report(error);
            }
        }

        /// <summary>
        /// Returns to the constructor at the first await, so AccountsList fills later; errors reach
        /// only the catch below.
        /// </summary>
        async void RetreiveAccounts()
        {
            try
            {
                var accounts = await App.Database.GeAccountsAsync();
                foreach (var account in accounts)
                {
                    var wallet = new Wallet
                    {
                        Image = "wax.png",
                        Name = account.AccountName
                    };
                    // A null App.CurrentAccount throws here; the catch reports it and shows an
                    // alert, leaving the list partly filled.
                    if (account.AccountName == App.CurrentAccount.AccountName)
                    {
                        wallet.IsActive = true;
                    }
                    AccountsList.Add(wallet);
                }
            }
            catch (Exception error)
            {
                CrashLogger.Report(error);
                await ShowAlert(error.Message, "Error");
            }

        }
    }
}
