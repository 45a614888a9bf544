using GaldeVo.WaxWallet.Dependencies;
using GaldeVo.WaxWallet.Enums;
using GaldeVo.WaxWallet.Extensions;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Views;
using GaldeVo.WaxWallet.ViewModels.Core;
using EosSharp.Core.Exceptions;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ViewModels
{
    /// <summary>
    /// Represents the import account view model.
    /// </summary>
    /// <seealso cref="BaseViewModel" />
    public class ImportAccountViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// Gets or sets the account option.
        /// </summary>
        /// <value>
        /// The account option.
        /// </value>
        public AccountOption AccountOption { get; set; }

        /// <summary>
        /// Gets or sets the account.
        /// </summary>
        /// <value>
        /// The account.
        /// </value>
        public AccountModel Account { get; set; }

        /// <summary>
        /// Gets or sets the pin.
        /// </summary>
        /// <value>
        /// The pin.
        /// </value>
        private string Pin { get; set; }

        /// <summary>
        /// Gets or sets the translator.
        /// </summary>
        /// <value>
        /// The translator.
        /// </value>
        public ITranslator Translator { get; set; }

        /// <summary>
        /// The private key.
        /// </summary>
        private string _privateKey;

        /// <summary>
        /// Gets or sets the private key.
        /// </summary>
        /// <value>
        /// The private key.
        /// </value>
        public string PrivateKey
        {
            get
            {
                return _privateKey;
            }
            set
            {
                _privateKey = value;
                RaisePropertyChanged(nameof(PrivateKey));

                // Re-evaluates the import button whenever the key changes, since the command can
                // only run when the key has exactly 51 characters.
                ImportAccountCommand?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The import type.
        /// </summary>
        private readonly ImportType importType;

        /// <summary>
        /// Gets or sets the back command.
        /// </summary>
        /// <value>
        /// The back command.
        /// </value>
        public ICommand BackCommand { get; set; }

        /// <summary>
        /// Gets or sets the import account command.
        /// </summary>
        /// <value>
        /// The import account command.
        /// </value>
        public RelayCommand ImportAccountCommand { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportAccountViewModel"/> class.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="accountOption">The account option.</param>
        /// <param name="pin">The pin.</param>
        /// <param name="account">The account.</param>
        /// <param name="importType">The import type.</param>
        public ImportAccountViewModel(Page page, AccountOption accountOption, string pin, AccountModel account = null, ImportType importType = ImportType.New) : base(page)
        {
            AccountOption = accountOption;
            Pin = pin;
            Account = account;
            this.importType = importType;

            BackCommand = new Command(() =>
            {
                BackAction();
            });

            // The null-conditional in the PrivateKey setter matters here: the command must exist
            // before PrivateKey is assigned below, or the button never learns its initial state.
            ImportAccountCommand = new RelayCommand(async () => await ImportAccountAction(), () => CanImportAccount());
            PrivateKey = string.Empty;
            IsBusy = false;

            Translator = DependencyService.Get<ITranslator>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Backs the action.
        /// </summary>
        private void BackAction()
        {
            try
            {
                // Runs exactly once, removing the page just below this one so that the pop below
                // goes back two screens in total.
                for (int i = 1; i < 2; i++)
                {
                    _page.Navigation.RemovePage(_page.Navigation.NavigationStack[_page.Navigation.NavigationStack.Count - 2]);
                }
                _page.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                CrashLogger.Report(ex);
            }
        }

        /// <summary>
        /// Determines whether this instance can import account.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can import account; otherwise, <c>false</c>.
        /// </returns>
        public bool CanImportAccount()
        {
            // Only a key of exactly 51 characters enables import; the busy check stops a second
            // import while one is still running.
            if (!IsBusy && PrivateKey != null && PrivateKey?.Length == 51)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Imports the account action.
        /// </summary>
        public async Task ImportAccountAction()
        {
            IsBusy = true;

            // The whole import runs off the UI thread, so page changes must be marshalled back to
            // the main thread.
            await Task.Run(async () =>
            {
                try
                {
                    // If the client cannot start with this key, the import stops before any
                    // account is built or stored.
                    if (!RendaNo.Wallet.EosSdk.EosClient.Init(PrivateKey, App.CurrentAPI, App.CurrentChainId))
                    {
                        await ShowAlert(Translator.Translate(I18NKeys.ErrorEosClient));

                        return;
                    }

                    var account = new AccountModel() { PrivateKey = PrivateKey, BlockChainType = AccountOption.BlockChainType };
                    // Waits until the account details are loaded, so the AccountName checks below
                    // see the loaded name.
                    await account.LoadInfoByPrivateKey();

                    // A new import hashes the PIN entered earlier; any other import type must not
                    // duplicate an existing account name and reuses the current account's secured
                    // PIN.
                    if (importType == ImportType.New)
                    {
                        account.Pin = Pin;
                        account.SecurePin();
                    }
                    else if ((await App.Database.GeAccountsAsync()).Where(acc => acc.AccountName == account.AccountName).Any())
                    {
                        await this.ShowAlert(Translator.Translate(I18NKeys.ExistingAccount));
                        return;
                    }
                    else
                    {
                        account.SecuredPin = App.CurrentAccount.SecuredPin;
                    }

                    var device = DependencyService.Get<IDevice>();
                    device.GetIdentifier();

                    // The account row is saved before its key, and the current account is then
                    // re-read by name so it reflects what was stored.
                    await App.Database.SaveSaveAsync(account);

                    await account.SavePrivateKey();
                    App.CurrentAccount = (await App.Database.GeAccountsAsync()).Where(acc => acc.AccountName == account.AccountName).FirstOrDefault();

                    // No row with this name after saving means the save did not take; the user
                    // stays on this screen.
                    if (App.CurrentAccount == null)
                    {
                        await this.ShowAlert(Translator.Translate(I18NKeys.SavePinError));
                        return;
                    }

                    await App.CurrentAccount.LoadPrivateKey();

                    // Replacing the main page resets navigation to Home, so the import screens
                    // cannot be reached with Back.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage = new NavigationPage(new Home(I18NKeys.ImportAccount));
                    });
                }
                catch (ApiErrorException ex)
                {
                    CrashLogger.SetCustomKey(ICrashLogger.EOS_ERROR_NAME, ex.error?.name);
                    CrashLogger.SetCustomKey(ICrashLogger.EOS_ERROR_WHAT, ex.error?.what);

                    // Each detail gets a numbered crash key starting at 1, for example
                    // error_detail_1 and error_detail_2 for two details.
                    var counter = 0;
                    foreach (var itmDetails in ex.Details())
                    {
                        counter = counter + 1;
                        CrashLogger.SetCustomKey($"error_detail_{counter}", string.Format("FILE: {0}, Line: {1}, Message: {2}", itmDetails?.file, itmDetails?.line_number, itmDetails?.message));
                    }

                    CrashLogger.Report(ex);

                    // The first detail's message is shown to the user, while all details were
                    // logged above.
                    await this.ShowAlert(ex.FirstMessage());
                }
                catch (ApiException ex)
                {
                    CrashLogger.Report(ex);

                    // The response body is read as dynamic JSON and shown as "title (detail)"; a body
                    // without them shows its message and code.
                    var content = ex.ContentJson();
                    await this.ShowAlert(string.Format("{0} ({1})", content.title ?? content.message, content.detail ?? content.code));
                }
                catch (Exception ex)
                {
                    CrashLogger.Report(ex);

                    await this.ShowAlert(ex.Message);
                }

            });

            // Runs after every outcome, including early returns and caught errors, so the button
            // is always enabled again.
            IsBusy = false;
        }

        /// <summary>
        /// Called when the busy state changes.
        /// </summary>
        protected override void IsBusyChanged()
        {
            base.IsBusyChanged();
            // Keeps the button's enabled state in step with the busy flag.
            ImportAccountCommand?.RaiseCanExecuteChanged();
        }

        #endregion
    }
}
