/*
 * Handles the second PIN entry of wallet setup. When the digits match the first entry, it either
 * opens the import page, opens the manual create-account page, or creates a wallet on the server
 * for the stored social account or a one-click user. Server creation follows a fixed order:
 * generate a key pair, authenticate with stored credentials for a token, request an account tied
 * to the device identifier (or look one up by it), then initialise the EOS client and read the
 * account. Only then does it hand the account to ImportAccountViewModel. Failures go to the crash
 * logger and an alert, and most failure paths return to the navigation root.
 */
using GaldeVo.WaxWallet.ApiClient;
using GaldeVo.WaxWallet.Dependencies;
using GaldeVo.WaxWallet.Enums;
using GaldeVo.WaxWallet.Extensions;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Security;
using GaldeVo.WaxWallet.Utilities;
using GaldeVo.WaxWallet.Views;
using Newtonsoft.Json;
using Plugin.FacebookClient;
using Plugin.GoogleClient;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using RendaNo.Wallet.EosSdk;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ViewModels
{
    /// <summary>
    /// Second step of PIN setup; the inherited Pin holds the digits typed on this page and is
    /// checked against the first entry.
    /// </summary>
    public class ConfirmPinViewModel : PinViewModel
    {
        /// <summary>
        /// Digits from the first PIN entry; every match check and the replay in CreateAccount()
        /// read this list.
        /// </summary>
        private List<int> prePin;

        public bool IsOneClick { get; set; }

        public ICommand BackCommand { get; set; }

        public ConfirmPin ConfirmPinPage { get; set; }

        public ITranslator Translator { get; set; }

        /// <summary>
        /// isCreate chooses between creating a new wallet and importing an existing one; isOneClick
        /// only matters when creating and no social account is stored.
        /// </summary>
        public ConfirmPinViewModel(ConfirmPin page, bool isCreate, List<int> pin, AccountOption account, bool isOneClick)
            : base(page)
        {
            prePin = pin;
            IsOneClick = isOneClick;
            AccountOption = account;
            IsCreate = isCreate;
            ConfirmPinPage = page;
            BackCommand = new Command(() => BackAction());

            Translator = DependencyService.Get<ITranslator>();
        }

        /// <summary>
        /// Compares element by element, so order and length must both agree: 1,2,3,4 against
        /// 1,2,4,3 fails, and so does 1,2,3 against 1,2,3,4.
        /// </summary>
        protected override async Task ProcessPin()
        {
            try
            {
                if (Pin.SequenceEqual(prePin))
                {
                    // Joins the digits with no separator, so [1,2,3,4] becomes "1234"; this string
                    // is the PIN stored with the account.
                    var pinString = string.Join<int>("", Pin);

                    if (IsCreate)
                    {
                        // A stored social account takes precedence over the one-click flag.
                        var socialAccount = await GetSocialAccountAsync();

                        if (socialAccount == null)
                        {
                            if (IsOneClick)
                            {
                                await CreateOneClickWalletAsync(pinString);
                            }
                            else
                            {
                                await _page.Navigation.PushAsync(new CreateAccount(AccountOption, pinString));
                            }
                        }
                        else
                        {
                            await CreateSocialWalletAsync(socialAccount, pinString);
                        }
                    }
                    else
                    {
                        _page.Navigation.PushAsync(new ImportAccount(AccountOption, pinString, ImportType.New));
                    }
                }
                else
                {
                    // On a mismatch, a toast is shown and the page pops back so the first entry
                    // can be typed again.
                    Toast(Translator.Translate("PinNotMatch"));
                    _page.Navigation.PopAsync(true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions here are only logged; no alert is shown from this catch.
                CrashLogger.Report(ex);
            }
        }

        private void BackAction()
        {
            _page.Navigation.PopAsync();
        }

        /// <summary>
        /// Set when the PIN confirms a transfer rather than a new wallet; the page then skips the
        /// fingerprint shortcut.
        /// </summary>
        public bool IsFromTransfer { get; set; }

        public AccountOption ActiveAccount => AccountOption;

        public List<int> Pins => Pin;

        /// <summary>
        /// A fingerprint match stands for the PIN; otherwise the digits must equal the first entry.
        /// </summary>
        public bool IsValidPin(List<int> pin, bool isFingerprint)
        {
            return isFingerprint || pin.SequenceEqual(prePin);
        }

        /// <summary>
        /// Goes on as if the first entry had been typed again: creates the wallet (or imports, when
        /// not creating).
        /// </summary>
        public Task CreateAccount()
        {
            // Copies the list so later edits to Pin leave the first entry untouched, then runs the
            // normal matching path, which is bound to succeed.
            Pin = new List<int>(prePin);
            return ProcessPin();
        }

        public Task LoginAccount()
        {
            // Same path as CreateAccount(); no separate login logic exists here.
            return CreateAccount();
        }

        async Task<SocialAccount> GetSocialAccountAsync()
        {
            // Returns the first stored social account, or null when none is stored, which sends
            // ProcessPin to the one-click or manual branch.
            return (await App.SocialAccDb.GeAccountsAsync()).FirstOrDefault();
        }

        async Task CreateSocialWalletAsync(SocialAccount socialAccount, string pin)
        {
            try
            {
                // Each attempt makes a fresh key pair: the public key goes to the server and the
                // private key stays in the local account model.
                var keyPair = KeypairUtility.GenerateKeyPair();

                // AccountName stays empty until the server supplies a name;
                // CreateAccount(AccountModel) rejects an empty name.
                var account = new AccountModel()
                {
                    AccountName = string.Empty,
                    BlockChainType = AccountOption.BlockChainType,
                    Pin = pin,
                    PrivateKey = keyPair.PrivateKey,
                    PublicKey = keyPair.PublicKey
                };

                var imeiCode = DependencyService.Get<IDevice>().GetIdentifier();
                var token = string.Empty;

                // ResultCode 1 is read as success here and in the create and lookup results below;
                // anything else stops with an alert and no navigation.
                var user = AuthenticationManager.Authenticate(AuthenticationHelper.GetCredentials().UserName, AuthenticationHelper.GetCredentials().Password);

                if (user != null && user.ResultCode == 1)
                {
                    token = user.Data.Token;
                }
                else
                {
                    await ShowAlert(Translator.Translate("unexpectedErrorWhenCheckImei"), "Error");
                    return;
                }

                // A null result is handled by asking the server for an account already registered
                // to this device identifier, so that device can still get a name.
                var createResult = AccountCreator.CreateSocialAccount(keyPair.PublicKey, socialAccount.Email, imeiCode, token);

                if (createResult == null)
                {
                    var getAccountResult = await AccountCreator.GetAccountByImei(imeiCode, token);

                    if (getAccountResult != null && getAccountResult.ResultCode == 1)
                    {
                        account.AccountName = getAccountResult.Data;
                        await CreateAccount(account);
                    }
                    else
                    {
                        await ShowAlert(Translator.Translate("alertUnableToCreateAccount"), "Error");
                        await BackToSocial();
                        return;
                    }
                }
                else
                {
                    if (createResult.ResultCode == 1)
                    {
                        account.AccountName = createResult.Data;
                        await CreateAccount(account);
                    }
                    else
                    {
                        // The server's message is the default text; the substring checks run
                        // before the result-code checks, so a message containing TX_NET wins over
                        // any code.
                        var message = createResult.ResultMessage;

                        if (createResult.ResultMessage.Contains("TX_NET"))
                        {
                            message = Translator.Translate("notEnoughCPU");
                        }
                        else if (createResult.ResultMessage.Contains("TX_CPU_USAGE_EXCEEDED"))
                        {
                            message = Translator.Translate("cpuUsageExpired");
                        }
                        else if (createResult.ResultCode == 3050001)
                        {
                            message = Translator.Translate("incorrectPin");
                        }
                        else if (createResult.ResultCode == 3080004)
                        {
                            message = Translator.Translate("activationFailed");
                        }
                        else if (createResult.ResultCode == 3050003)
                        {
                            // For this code, the message text decides between the name-exists,
                            // key-exists and generic activation texts.
                            if (createResult.ResultMessage.Contains("account name exists"))
                            {
                                message = Translator.Translate("accountNameExists");
                            }
                            else if (createResult.ResultMessage.Contains("public key exists"))
                            {
                                message = Translator.Translate("publicKeyExists");
                            }
                            else
                            {
                                message = Translator.Translate("activationFailed");
                            }
                        }
                        else
                        {
                            // Any other non-success code still attempts setup with the returned
                            // Data as the name. On success this returns without an alert; on
                            // failure, the text is chosen from the server's result message, not
                            // from the exception.
                            try
                            {
                                account.AccountName = createResult.Data;
                                await CreateAccount(account);
                                return;
                            }
                            catch (InvalidOperationException ex)
                            {
                                if (createResult.ResultMessage.Contains("already added"))
                                {
                                    message = Translator.Translate("thisNameIsAlreadyUsed");
                                }
                                else if (createResult.ResultMessage.Contains("Name should be less than 12"))
                                {
                                    message = Translator.Translate("accountNameMustBe");
                                }
                                else
                                {
                                    message = ex.Message;
                                }

                                CrashLogger.Report(ex);
                            }
                        }

                        // Every failure branch that reaches here shows the alert and then returns
                        // to the navigation root.
                        await ShowAlert(message, "Error");
                        await BackToSocial();
                    }
                }
            }
            catch (Exception ex)
            {
                CrashLogger.Report(ex);
                await ShowAlert(ex.Message, "Error");
                await BackToSocial();
            }
        }

        /// <summary>
        /// Verifies the new account on chain before importing it. API errors are reported and
        /// alerted here, while other exceptions are rethrown to the caller.
        /// </summary>
        async Task CreateAccount(AccountModel account)
        {
            try
            {
                // Init runs on a worker thread and is awaited, so a failed init surfaces before the
                // account read without blocking the UI thread.
                await Task.Run(() => {

                    if (!EosClient.Init(account.PrivateKey, App.CurrentAPI, App.CurrentChainId))
                    {
                        // A failed init becomes an InvalidOperationException. The general catch
                        // below rewraps it as "Unable to create account: already added".
                        throw new InvalidOperationException("already added");
                    }
                });

                if (!string.IsNullOrEmpty(account.AccountName))
                {
                    // The fetched account is not kept; this call only proves the name resolves on
                    // chain before import.
                    await EosClient.GetAccount(account.AccountName);
                }
                else
                {
                    throw new InvalidOperationException("noAccountFoundPublicKey");
                }
            }
            catch (EosSharp.Core.Exceptions.ApiErrorException ex)
            {
                // Stores the EOS error name and description as crash-log keys before reporting, so
                // the report carries the chain's error.
                CrashLogger.SetCustomKey(ICrashLogger.EOS_ERROR_NAME, ex.error?.name);
                CrashLogger.SetCustomKey(ICrashLogger.EOS_ERROR_WHAT, ex.error?.what);

                // Detail keys are numbered from 1: two details give error_detail_1 and
                // error_detail_2, each formatted as "file:line message".
                var index = 0;
                foreach (var detail in ex.Details())
                {
                    index++;
                    CrashLogger.SetCustomKey(string.Format("error_detail_{0}", index), string.Format("{0}:{1} {2}", detail?.file, detail?.line_number, detail?.message));
                }

                CrashLogger.Report(ex);
                await ShowAlert(ex.FirstMessage(), "Error");
                // Returns without importing or navigating, so the user stays on this page after
                // the alert.
                return;
            }
            catch (EosSharp.Core.Exceptions.ApiException ex)
            {
                CrashLogger.Report(ex);

                // Parsed as dynamic, so missing fields read as null, and the ?? fallbacks below
                // pick the alternative field.
                dynamic jsonObj = ex.ContentJson();

                // The raw API response body is parsed to show its what and details fields; a body
                // without them shows its message and code.
                await ShowAlert(string.Format("Error: {0}\r\nErrorDetail: {1}", (object)(jsonObj.what ?? jsonObj.message), (object)(jsonObj.details ?? jsonObj.code)), "Error");
                return;
            }
            catch (Exception ex)
            {
                CrashLogger.Report(ex);
                // Wraps any other failure so CreateSocialWalletAsync can catch it; there, an
                // InvalidOperationException from the else branch gets a translated message.
                throw new InvalidOperationException("Unable to create account: " + ex.Message);
            }

            // Reached only after init and the account read succeed; the import view model receives
            // the same PIN, private key and account.
            var importAccountViewModel = new ImportAccountViewModel(_page, AccountOption, account.Pin, account, ImportType.New);
            importAccountViewModel.PrivateKey = account.PrivateKey;
            await importAccountViewModel.ImportAccountAction();
        }

        async Task CreateOneClickWalletAsync(string pin)
        {
            // A one-click wallet uses the social path with an empty email, so the server request
            // carries no email address.
            var socialAccount = new SocialAccount() { Email = "" };

            await CreateSocialWalletAsync(socialAccount, pin);
        }

        async Task BackToSocial()
        {
            // Returns to the first page of the navigation stack, leaving the whole PIN and social
            // setup flow.
            await _page.Navigation.PopToRootAsync();
        }
    }
}
