/*
 * Drives the screen that creates a new blockchain account. A key pair is generated as soon as the
 * view model is built, and the user only supplies the account name. The create command checks the
 * name locally, then on a background thread authenticates with stored credentials and asks the
 * backend to create a free account. Depending on the backend's answer, it either confirms the
 * account on chain through EosClient and hands it to ImportAccountViewModel, or shows a translated
 * error. IsBusy disables the command for the whole run.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

using EosSharp.Core;
using EosSharp.Core.Exceptions;
using EosSharp.Core.Helpers;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using Xamarin.Forms;

using GaldeVo.WaxWallet.ApiClient;
using GaldeVo.WaxWallet.Dependencies;
using GaldeVo.WaxWallet.Enums;
using GaldeVo.WaxWallet.Extensions;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Security;
using GaldeVo.WaxWallet.Utilities;
using GaldeVo.WaxWallet.Models;
using RendaNo.Wallet.EosSdk;

using System.Text.RegularExpressions;

namespace GaldeVo.WaxWallet.ViewModels
{
    public class CreateAccountViewModel : Core.BaseViewModel
    {
        #region Fields

        private AccountOption _accountOption;
        private AccountModel _account;
        private ICommand _backCommand;
        private RelayCommand _createAccountCommand;
        private ITranslator _translator;

        #endregion

        #region Properties

        public AccountOption AccountOption
        {
            get { return _accountOption; }
            set { _accountOption = value; }
        }

        public AccountModel Account
        {
            get { return _account; }
            set { _account = value; }
        }

        public bool IsCreateEnabled
        {
            get
            {
                // True only for a name of exactly 12 characters; an empty name, as set by the
                // constructor, gives false.
                return Account.AccountName.Length == 12;
            }
        }

        public ICommand BackCommand
        {
            get { return _backCommand; }
            set { _backCommand = value; }
        }

        public RelayCommand CreateAccountCommand
        {
            get { return _createAccountCommand; }
            set { _createAccountCommand = value; }
        }

        public ITranslator Translator
        {
            get { return _translator; }
            set { _translator = value; }
        }

        #endregion

        #region Constructors

        public CreateAccountViewModel(
            Page page,
            AccountOption accountOption,
            string pin)
            : base(page)
        {
            // The key pair is fixed for the life of this view model, so every create attempt from
            // this screen registers the same public key.
            var keyPair = KeypairUtility.GenerateKeyPair();

            AccountOption = accountOption;

            Account = new AccountModel
            {
                AccountName = string.Empty,
                BlockChainType = accountOption.BlockChainType,
                Pin = pin,
                PrivateKey = keyPair.PrivateKey,
                PublicKey = keyPair.PublicKey
            };

            BackCommand = new Command(() => BackAction());

            // The second lambda gates execution; it is re-evaluated whenever IsBusyChanged raises
            // RaiseCanExecuteChanged.
            CreateAccountCommand = new RelayCommand(async () => await CreateAccountAction(),
                                                    () => CanCreateAccount());

            IsBusy = false;

            Translator = DependencyService.Get<ITranslator>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Prevents a second tap from starting another creation while one is running.
        /// </summary>
        private bool CanCreateAccount()
        {
            return !IsBusy;
        }

        protected override void IsBusyChanged()
        {
            base.IsBusyChanged();

            // The null check covers any IsBusy change made before the constructor has assigned the
            // command.
            CreateAccountCommand?.RaiseCanExecuteChanged();
        }

        private async Task CreateAccountAction()
        {
            // Local validation runs first, so no network call is made for a malformed name. For
            // example, "myaccount123" passes both checks, while "MyAccount123" fails the character
            // check and "abc" fails the length check.
            try
            {
                if (Account.AccountName?.Length != 12)
                {
                    await Toast(Translator.Translate("CreateAccountAccountValidLengthMessage"));
                    return;
                }
                else if (!Regex.IsMatch(Account.AccountName, "^[a-z1-5.]*$"))
                {
                    await Toast(Translator.Translate("CreateAccountValidCharactersMessage"));
                    return;
                }
            }
            catch (Exception ex)
            {
                await ShowAlert(ex.Message);

                CrashLogger.Report(ex);
                return;
            }

            // Setting this raises IsBusyChanged, which disables CreateAccountCommand until the
            // reset after the background work.
            IsBusy = true;

            // The backend calls run off the UI thread. Every failure inside is caught and alerted,
            // so the IsBusy = false below always runs and re-enables the command.
            await Task.Run(async () =>
            {
                try
                {
                    var deviceId = DependencyService.Get<IDevice>().GetIdentifier();
                    var token = string.Empty;

                    var authenticationResult = AuthenticationManager.Authenticate(
                        AuthenticationHelper.GetCredentials().UserName,
                        AuthenticationHelper.GetCredentials().Password);

                    // Only ResultCode 1 counts as a successful login; a null result or any other
                    // code ends the run with an alert.
                    if (authenticationResult != null && authenticationResult.ResultCode == 1)
                    {
                        token = authenticationResult.Data.Token;
                    }
                    else
                    {
                        await ShowAlert(Translator.Translate("CreateAccountAuthenticationFailedMessage"));
                        return;
                    }

                    // The device identifier and token travel with the account name and public key,
                    // so the backend knows which device and session made the request.
                    var result = AccountCreator.CreateFreeAccount(Account.AccountName, Account.PublicKey, deviceId, token);

                    // A null result gives no answer to act on, so the code still tries to confirm
                    // the account on chain. Any InvalidOperationException from CreateAccount
                    // becomes the generic failure message.
                    if (result == null)
                    {
                        try
                        {
                            await CreateAccount();
                        }
                        catch (InvalidOperationException ex)
                        {
                            CrashLogger.Report(ex);

                            await ShowAlert(Translator.Translate("CreateAccountFailedMessage"));
                        }

                        return;
                    }

                    // Unlike the other branches, an InvalidOperationException here is not caught
                    // locally. It falls through to the outer catch, which shows the exception's
                    // own message.
                    if (result.ResultCode == 1)
                    {
                        await CreateAccount();
                        return;
                    }

                    var message = result.ResultMessage;

                    // Checks run in order and the first match wins. A message containing the A
                    // pattern is therefore shown as message A even when the result code is
                    // 3050001.
                    if (result.ResultMessage.Contains("CreateAccountResultPatternA"))
                    {
                        message = Translator.Translate("CreateAccountResultMessageA");
                    }
                    else if (result.ResultMessage.Contains("CreateAccountResultPatternB"))
                    {
                        message = Translator.Translate("CreateAccountResultMessageB");
                    }
                    else if (result.ResultCode == 3050001)
                    {
                        message = Translator.Translate("CreateAccountResultMessageC");
                    }
                    else if (result.ResultCode == 3080004)
                    {
                        message = Translator.Translate("CreateAccountResultMessageD");
                    }
                    else if (result.ResultCode == 3050003)
                    {
                        if (result.ResultMessage.Contains("CreateAccountResultPatternE"))
                            message = Translator.Translate("CreateAccountResultMessageE");
                        else if (result.ResultMessage.Contains("CreateAccountResultPatternF"))
                            message = Translator.Translate("CreateAccountResultMessageF");
                        else
                            message = Translator.Translate("CreateAccountResultMessageG");
                    }
                    else
                    {
                        // For any unrecognised error, the account may still have been created, so
                        // it is checked on chain. The backend's message only decides the alert if
                        // that check throws.
                        try
                        {
                            await CreateAccount();
                            return;
                        }
                        catch (InvalidOperationException ex)
                        {
                            // This tests the backend's ResultMessage, not the exception, so it
                            // matches only when the backend itself returned that text.
                            if (result.ResultMessage.Contains("Invalid setting. Private key is not valid."))
                                message = Translator.Translate("CreateAccountResultMessageH");
                            else if (result.ResultMessage.Contains("CreateAccountResultPatternI"))
                                message = Translator.Translate("CreateAccountResultMessageI");
                            else
                                message = ex.Message;

                            CrashLogger.Report(ex);
                        }
                    }

                    // Reached only by the mapped error branches and by a failed fallback; every
                    // successful path returns before this line.
                    await ShowAlert(message);
                }
                catch (Exception ex)
                {
                    CrashLogger.Report(ex);

                    await ShowAlert(ex.Message);
                }
            });

            IsBusy = false;
        }

        /// <summary>
        /// Confirms the account exists on chain, then imports it. API errors are reported and
        /// alerted here, and the method returns without importing; the caller sees a normal return
        /// and shows nothing more. Any other failure is rethrown as InvalidOperationException.
        /// </summary>
        private async Task CreateAccount()
        {
            try
            {
                // Initialize with private key
                Task.Run(() =>
                {
                    // Because of Wait(), this exception reaches the catches below wrapped in an
                    // AggregateException. It is handled by the general catch, not passed on as it
                    // stands.
                    if (EosClient.Init(Account.PrivateKey, App.CurrentAPI, App.CurrentChainId) == false)
                        throw new InvalidOperationException("Invalid setting. Private key is not valid.");
                }).Wait();

                // Get account.
                await EosClient.GetAccount(Account.AccountName);
            }
            catch (ApiErrorException ex)
            {
                CrashLogger.SetCustomKey("apiError.name", ex.error?.name);
                CrashLogger.SetCustomKey("apiError.what", ex.error?.what);

                // Details are numbered from 1, so three details produce the keys
                // apiError.details[1] to apiError.details[3].
                var detailCount = 0;

                foreach (var detail in ex.Details())
                {
                    detailCount++;
                    CrashLogger.SetCustomKey($"apiError.details[{detailCount}]", $"{detail?.file} ({detail?.line_number}): {detail?.message}");
                }

                CrashLogger.Report(ex);

                await ShowAlert(ex.FirstMessage());
                return;
            }
            catch (ApiException ex)
            {
                CrashLogger.Report(ex);

                // The body of an ApiException is read as JSON with code and message fields, and
                // both are shown to the user; a body that is not JSON gives the HTTP status and the
                // raw body.
                dynamic content = ex.ContentJson();

                // The casts to object let string.Format accept members read from the dynamic
                // content.
                await ShowAlert(string.Format("Error Code: {0}; {1}\r\n", (object)content.code, (object)content.message));
                return;
            }
            catch (Exception ex)
            {
                CrashLogger.Report(ex);

                // The account may or may not exist at this point, so the message warns the user not
                // to create it again or send funds to the address. Thrown as
                // InvalidOperationException, so the caller picks the alert from the backend's answer.
                throw new InvalidOperationException("There was an error creating your account. Do not recreate or fund your address.\r\n\r\n" + ex.Message);
            }

            // ImportType.New and the PIN, key and model built in the constructor are passed on, so
            // the import uses the same credentials that were registered.
            var importAccountViewModel = new ImportAccountViewModel(
                _page,
                AccountOption,
                Account.Pin,
                Account,
                ImportType.New)
            {
                PrivateKey = Account.PrivateKey
            };

            // Only reached when GetAccount completed without throwing.
            await importAccountViewModel.ImportAccountAction();
        }

        private void BackAction()
        {
            try
            {
                // The loop runs once, removing the page directly beneath this one so that the
                // PopAsync below returns two screens back.
                for (var i = 1; i < 2; i++)
                {
                    _page.Navigation.RemovePage(_page.Navigation.NavigationStack[_page.Navigation.NavigationStack.Count - 2]);
                }
                // PopAsync is not awaited, so a failure that happens after it starts is not caught
                // here.
                _page.Navigation.PopAsync();
            }
            catch (Exception)
            {
                // Runs when the stack has fewer than two pages or the removal fails. It falls back
                // to a plain single pop, and that call's own failure is only reported.
                try
                {
                    _page.Navigation.PopAsync();
                }
                catch (Exception ex)
                {
                    CrashLogger.Report(ex);
                }
            }
        }

        #endregion
    }
}
