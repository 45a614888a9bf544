/*
 * Scans a signing-request QR code, turns it into a transaction with a displayable list of actions,
 * and sends it to the chain once the user confirms. ScanQrAction parses the scanned text into
 * Transaction, fills SignTrxs and sets TrxReady. ConfirmAction then submits whatever Transaction
 * holds through EosClient, using the current account's key, API and chain id, so a successful scan
 * must come first. All three commands share IsBusy: each can-execute check returns !IsBusy, and
 * IsBusyChanged makes the commands re-query it.
 */
using GaldeVo.WaxWallet.Dependencies;
using GaldeVo.WaxWallet.ESR;
using GaldeVo.WaxWallet.ESR.Models;
using GaldeVo.WaxWallet.Extensions;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels.Core;
using GaldeVo.WaxWallet.Views;
using EosSharp.Core.Exceptions;
using GalaSoft.MvvmLight.Command;
using Rg.Plugins.Popup.Services;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using RendaNo.Wallet.EosSdk;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ViewModels
{
    public class Home_Sign_ViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds the parsed transaction between a scan and a confirm. A later successful scan
        /// replaces it.
        /// </summary>
        private AlTransaction _transaction;

        public RelayCommand ScanQrCommand { get; }
        public RelayCommand ConfirmCommand { get; }
        public RelayCommand CancelCommand { get; }

        public AlTransaction Transaction
        {
            get => _transaction;
            set
            {
                _transaction = value;
                // Notifies bindings by the literal property name, so this string must match the
                // property if it is renamed.
                RaisePropertyChanged("Transaction");
            }
        }
        private Helpers.ITranslator Translator;

        /// <summary>
        /// True while a parsed transaction is waiting for confirmation. It is reset by a successful
        /// send, by Cancel, by a null scan result and by a scanner failure. It is set again after a
        /// node or general error during confirm so the user can retry.
        /// </summary>
        bool trxReady;
        public ObservableCollection<Models.SignTrx> SignTrxs { get; set; }
        public bool TrxReady
        {
            get => trxReady;
            set
            {
                trxReady = value;
                RaisePropertyChanged("TrxReady");
            }
        }

        public Home_Sign_ViewModel(Page page) : base(page)
        {
            // GlobalInstance asks DependencyService for its shared instance of the translator
            // instead of a new one per request.
            this.Translator = DependencyService.Get<ITranslator>(DependencyFetchTarget.GlobalInstance);

            SignTrxs = new ObservableCollection<SignTrx>();
            TrxReady = false;

            // These predicates are re-evaluated only when IsBusyChanged raises CanExecuteChanged,
            // not on every IsBusy read.
            ScanQrCommand = new RelayCommand(async () => await ScanQrAction(), CanScanQr);
            ConfirmCommand = new RelayCommand(async () => await ConfirmAction(), CanConfirm);
            // Cancel only clears TrxReady. Transaction and SignTrxs keep their values until the
            // next successful scan.
            CancelCommand = new RelayCommand(() => { TrxReady = false; }, CanCancel);

        }

        private bool CanConfirm() => !IsBusy;
        private bool CanCancel() => !IsBusy;

        private async Task ConfirmAction()
        {
            IsBusy = true;
            // The send runs off the UI thread. Every exception thrown by the send is caught inside
            // the task, and an Init failure returns early, so IsBusy is cleared afterwards in all
            // of these cases.
            await Task.Run(async () =>
            {
                // If Init fails, the method alerts and returns without changing TrxReady.
                if (!EosClient.Init(App.CurrentAccount.PrivateKey, App.CurrentAPI, App.CurrentChainId))
                {
                    await ShowAlert(Translator.Translate("ERROR_WALLET_UNABLE_GET_EOS_PROVIDER"), Resource.ErrorTitle);
                    return;
                }
                try
                {
                    await EosClient.Eos.CreateTransaction(Transaction);
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Popup_CreateTransaction_CompleteMessage(), true);
                    // Clears TrxReady only after the completion popup has been pushed, so a
                    // failure there falls to the general catch, which sets TrxReady back to true.
                    TrxReady = false;
                }
                catch (ApiErrorException aee)
                {
                    // The node's error name and text are attached as crash-report keys before the
                    // report is sent, so the report carries them.
                    CrashLogger.SetCustomKey("AEE error name", aee.error?.name);
                    CrashLogger.SetCustomKey("AEE error what", aee.error?.what);
                    int cnt = 0;
                    foreach (var detail in aee.Details())
                    {
                        // Numbering starts at 1, so the first detail is stored under "AEE error
                        // details content 1" and each later detail gets its own key.
                        cnt++;
                        CrashLogger.SetCustomKey($"AEE error details content {cnt}", $"File={detail?.file} : Line={detail?.line_number} : {detail?.message}");
                    }
                    CrashLogger.Report(aee);
                    // Code 3050003 gets a translated message; any other node error shows the first
                    // detail's message, or the error's description where there is no detail.
                    if (aee.error?.code == 3050003)
                    {
                        await ShowAlert(Translator.Translate("ERROR_MISSING_UTILITY_TOKEN_PERMISSION"), Resource.ErrorTitle);
                    }
                    else
                    {
                        await ShowAlert(aee.FirstMessage(), Resource.ErrorTitle);
                    }
                    // Keeps the transaction confirmable after a node rejection.
                    TrxReady = true;
                }
                catch (ApiException api)
                {
                    CrashLogger.Report(api);
                    // The response body is read as loose JSON and only its code and message fields
                    // are shown, in the form "[code] message"; a body that is not JSON shows the HTTP
                    // status and the body.
                    dynamic apiJobj = api.ContentJson();
                    await ShowAlert($"[{apiJobj.code}] {apiJobj.message}", Resource.ErrorTitle);
                }
                catch (System.Exception ex)
                {
                    // Any other failure shows its raw message and, like a node error, leaves the
                    // transaction ready to retry.
                    CrashLogger.Report(ex);
                    await ShowAlert(ex.Message, Resource.ErrorTitle);
                    TrxReady = true;
                }
            });
            IsBusy = false;
        }

        private async Task ScanQrAction()
        {
            try
            {
                //Intit Dependency Qr-Scanner
                var scanQrService = DependencyService.Get<IQrScanningService>();
                var result = await scanQrService.ScanAsync();						
                if (result != null)
                {
                    // The scanner service returns this exact text when the scan is abandoned, and
                    // it is reported as a cancel rather than parsed.
                    if (result == "No Value!")
                    {
                        await ShowAlert(Resource.QrCancelButtonMsg, Resource.ErrorTitle);
                        return;
                    }
                    // Set only once there is text to parse, so the cancel and null paths never
                    // toggle the commands.
                    IsBusy = true;
                    bool parsed = false;
                    await Task.Run(async () =>
                    {
                        try
                        {
                            // The current account name is passed to the parser along with the
                            // scanned text; the list is cleared only after parsing succeeds, so a
                            // bad code leaves the previous actions in place. The bound list is
                            // changed on the main thread.
                            Transaction = EsrParser.ParseEsr(result, App.CurrentAccount.AccountName, "");
                            await Device.InvokeOnMainThreadAsync(() =>
                            {
                                SignTrxs.Clear();
                                foreach (AlAction action in Transaction.actions)
                                {
                                    SignTrx sTrx = new SignTrx()
                                    {
                                        Account = action.account,
                                        Name = action.name,
                                        Actor = action.authorization[0]?.actor,
                                        Permission = action.authorization[0]?.permission,
                                        Data = action.data
                                    };
                                    SignTrxs.Add(sTrx);
                                }
                            });
                            parsed = true;
                        }
                        catch (System.Exception ex)
                        {
                            CrashLogger.Report(ex);
                            await ShowAlert(ex.Message, Resource.ErrorTitle);
                        }
                    });
                    // Cleared after the task completes whether parsing succeeded or not, because
                    // the inner catch handles parse failures.
                    IsBusy = false;
                    // Set only when parsing succeeded; a failure is handled inside the task and
                    // leaves nothing to confirm.
                    TrxReady = parsed;
                }
                else
                {
                    await Toast(Resource.QrScanResultNullMsg);
                    TrxReady = false;
                }
            }
            catch (System.Exception ex)
            {
                CrashLogger.Report(ex);
                await ShowAlert(ex.Message, Resource.ErrorTitle);
                // Handles failures outside the inner task, such as the scanner service throwing.
                // It clears IsBusy in case it was already set and drops any pending confirmation.
                IsBusy = false;
                TrxReady = false;
            }
        }

        private bool CanScanQr() => !IsBusy;

        /// <summary>
        /// Runs whenever IsBusy changes, so the scan, confirm and cancel buttons all disable and
        /// re-enable together.
        /// </summary>
        protected override void IsBusyChanged()
        {
            base.IsBusyChanged();
            ScanQrCommand.RaiseCanExecuteChanged();
            ConfirmCommand.RaiseCanExecuteChanged();
            CancelCommand.RaiseCanExecuteChanged();
        }
    }
}
