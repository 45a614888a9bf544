/*
 * A view model for a key-management settings page. On construction it reads every stored account
 * from the app database, blocking until the read completes, asks each account to load its private
 * key, and exposes the accounts as a bindable list. Each of the five commands forwards to a
 * private async task through an async void handler. Navigation runs through the page handed to the
 * base class: details open modally, back and resync push a new Home page with a mode string, and
 * add shows an import popup.
 */
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels.Core;
using GaldeVo.WaxWallet.Views;
using Plugin.Fingerprint;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ViewModels
{
    public class Home_Settings_KeyManagement_ViewModel : BaseViewModel
    {
        private ITranslator translator = DependencyService.Get<ITranslator>();
        private ObservableCollection<AccountModel> accountslist;
        public ObservableCollection<AccountModel> AccountsList { get => accountslist; set => accountslist = value; }

        public Home_Settings_KeyManagement_ViewModel(Page page) : base(page)
        {
            AccountsList = new ObservableCollection<AccountModel>();
            // The typed command hands the bound parameter to the handler as an AccountModel, so a
            // details binding must pass the account itself.
            openDetailsCommand = new Command<AccountModel>(OpenDetailsCommandExecute);
            backCommand = new Command(BackCommandExecute);
            refreshCommand = new Command(RefreshCommandExecute);
            deleteCommand = new Command(DeleteCommandExecute);
            addCommand = new Command(AddCommandExecute);
            // Reading Result blocks the constructor until the database returns, so the list is
            // complete before the page binds to it.
            AccountsList = new ObservableCollection<AccountModel>(App.Database.GeAccountsAsync().Result);
            foreach (AccountModel acc in AccountsList)
            {
                // Keys are loaded up front for every account, so the details page receives
                // accounts that already hold them.
                acc.LoadPrivateKey();
            }
        }

        string _PublicKey;
        public string PublicKey { get => _PublicKey; set => _PublicKey = value; }

        string _AccountBlockchain;
        public string AccountBlockchain { get => _AccountBlockchain; set => _AccountBlockchain = value; }

        string _AccountName;
        public string AccountName { get => _AccountName; set => _AccountName = value; }

        /// <summary>
        /// Joins blockchain and name with a colon: blockchain "wax" and name "test1" give
        /// "wax:test1".
        /// </summary>
        public string AccountBlockchainAndName => string.Format("{0}:{1}", AccountBlockchain, AccountName);

        readonly Command openDetailsCommand;
        readonly Command backCommand;
        readonly Command refreshCommand;
        readonly Command deleteCommand;
        readonly Command addCommand;

        public Command OpenDetailsCommand => openDetailsCommand;

        public Command BackCommand => backCommand;

        public Command RefreshCommand => refreshCommand;

        public Command DeleteCommand => deleteCommand;

        public Command AddCommand => addCommand;

        async Task OpenDetails(AccountModel acc) => await _page.Navigation.PushModalAsync(new Home_Settings_KeyManagement_Details(acc));
        /// <summary>
        /// Back pushes a fresh Home onto the stack with the "Settings" mode rather than popping
        /// this page.
        /// </summary>
        async Task Back() => await _page.Navigation.PushAsync(new Home("Settings"));

        /// <summary>
        /// Opens the import list for one more account in this wallet, as Home's account popup does.
        /// </summary>
        async Task Add() => await PopupNavigation.Instance.PushAsync(new Popup_ImportAccountList(_page.Height, Enums.ImportType.Existing), true);

        async Task Resync()
        {
            // Cancel returns before any navigation, so nothing is deleted or reloaded.
            if (!await _page.DisplayAlert(translator.Translate("Confirm Resync"), translator.Translate("This process will delete & reload all blockchain accounts"), translator.Translate("Okay"), translator.Translate("Cancel")))
                return;

            // The deletion and reload are left to Home, which receives the "Resync" mode string.
            await _page.Navigation.PushAsync(new Home("Resync"));
        }

        async Task Remove()
        {
            try
            {
                if (!await _page.DisplayAlert(translator.Translate("Remove Accounts"), translator.Translate("Are you sure you want to remove ALL accounts?"), translator.Translate("Yes"), translator.Translate("No")))
                    return;

                // This second prompt is shown on the application's main page rather than on this
                // view model's page.
                if (!await Application.Current.MainPage.DisplayAlert(translator.Translate("Confirmation"), translator.Translate("This process will close the application, continue?"), translator.Translate("Yes"), translator.Translate("No")))
                    return;

                // Secure storage is cleared first. If a later database delete throws, the catch
                // reports the error and the window stays open with secure storage already emptied.
                SecureStorage.RemoveAll();
                await App.Database.DeleteAllAccountsAsync();
                await App.SocialAccDb.DeleteAllAccountsAsync();

                // Closing the main window ends the app only after both account tables have been
                // emptied.
                System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
            }
            catch (Exception e)
            {
                // Errors are reported here because the async void command handler that calls this
                // has no caller to pass them to.
                CrashLogger.Report(e);
            }
        }

        async void OpenDetailsCommandExecute(AccountModel acc)
        {
            await OpenDetails(acc);
        }

        async void BackCommandExecute(object sender)
        {
            await Back();
        }

        async void RefreshCommandExecute(object sender)
        {
            await Resync();
        }

        async void DeleteCommandExecute(object sender)
        {
            await Remove();
        }

        async void AddCommandExecute(object sender)
        {
            await Add();
        }
    }
}
