/*
 * Backs a page that sends one NFT asset to another account. Typing the recipient name turns the
 * transfer command on or off: it is enabled only for names of 5 to 12 characters. Running the
 * command sets IsBusy and works on a background task. That task starts the EOS client with the
 * current account's key, API and chain id, looks up the recipient, transfers the asset by id with
 * an empty memo and shows a completion popup. Any failure is sent to the crash logger and shown as
 * an alert. The back command closes the modal page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GaldeVo.WaxWallet.Extensions;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.NFT.AtomicAssets.Dtos;
using GaldeVo.WaxWallet.ViewModels.Core;
using EosSharp.Core.Exceptions;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using Plugin.Toast;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ViewModels
{
    public class TransferNFTViewModel : BaseViewModel
    {
        private string _headTitle;
        public string HeadTitle
        {
            get => _headTitle;
            set
            {
                _headTitle = value;
                RaisePropertyChanged(nameof(HeadTitle));
            }
        }

        private string _recipientAccount;
        public string RecipientAccount
        {
            get => _recipientAccount;
            set
            {
                _recipientAccount = value;
                RaisePropertyChanged(nameof(RecipientAccount));
                // Makes bound controls ask CanEnterReceipientAccount again, so the button follows
                // each change of the name.
                TransferCommand.RaiseCanExecuteChanged();
            }
        }

        private AssetDto _asset;
        public AssetDto Asset
        {
            get => _asset;
            set
            {
                _asset = value;
            }
        }

        private RelayCommand _transferCommand;
        public RelayCommand TransferCommand
        {
            get => _transferCommand;
            set
            {
                _transferCommand = value;
            }
        }

        private ICommand _backCommand;
        public ICommand BackCommand
        {
            get => _backCommand;
            set
            {
                _backCommand = value;
            }
        }

        private ITranslator _translator = null;
        public ITranslator Translator
        {
            get => _translator;
            set
            {
                _translator = value;
            }

        }

        public TransferNFTViewModel(Page page) : base(page)
        {
            BackCommand = new Command(async () =>
            {
                await BackAction();
            });
            // The second lambda is the enable check; Asset is not part of it.
            TransferCommand = new RelayCommand(async () => await TransferNftAction(),
                () => CanEnterReceipientAccount());
            Translator = DependencyService.Get<ITranslator>();
        }

        private bool CanEnterReceipientAccount()
        {
            // A null name gives a null length, and both comparisons with null are false, so the
            // command stays off. For example, "alice" (5) enables it and a 13-character name does
            // not.
            return RecipientAccount?.Length >= 5 && RecipientAccount?.Length <= 12;
        }

        private async Task TransferNftAction()
        {
            IsBusy = true;
            // Every exception is caught inside this task. Control therefore returns here and
            // IsBusy is cleared whether the transfer succeeded or not.
            await Task.Run(async () =>
            {
                try
                {
                    // If Init returns false, the alert is shown and nothing is sent. The return
                    // only leaves the lambda, so IsBusy is still reset below.
                    if (!RendaNo.Wallet.EosSdk.EosClient.Init(App.CurrentAccount.PrivateKey, App.CurrentAPI, App.CurrentChainId))
                    {
                        await ShowAlert(Translator.Translate("A problem occured while using the EOS GateWay\n Please try again later"), "Alert");
                        return;
                    }
                    // The lookup's result is not used. It runs before the transfer, so if it
                    // throws, no transfer is sent and the catches below handle the error.
                    await RendaNo.Wallet.EosSdk.EosClient.GetAccount(RecipientAccount);
                    // The asset id is sent as a string with an empty memo.
                    await RendaNo.Wallet.EosSdk.EosClient.TransferAsset(App.CurrentAccount.AccountName,
                        RecipientAccount, Asset.Asset_Id.ToString(), "");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Views.Popup_TransferNft_CompleteMessage(_page));
                }
                catch (ApiErrorException apiErrorException)
                {
                    CrashLogger.SetCustomKey("API_ERROR_NAME", apiErrorException.error?.name);
                    CrashLogger.SetCustomKey("API_ERROR_MESSAGE", apiErrorException.error?.what);

                    // Numbers the detail keys from 1, giving API_ERROR_DETAIL_1,
                    // API_ERROR_DETAIL_2 and so on, one per detail in order.
                    var count = 0;
                    foreach (var eosErrorMessage in apiErrorException.Details())
                    {
                        count++;
                        CrashLogger.SetCustomKey($"API_ERROR_DETAIL_{count}",
                            $"File:{eosErrorMessage?.file}:{eosErrorMessage?.line_number}, Message: {eosErrorMessage?.message}");
                    }
                    CrashLogger.Report(apiErrorException);

                    // Only the first detail message (else the error's description) is shown to the
                    // user; the rest go to the crash report.
                    await ShowAlert(apiErrorException.FirstMessage(), "Alert");
                }
                catch (EosSharp.Core.Exceptions.ApiException ex)
                {
                    CrashLogger.Report(ex);

                    // The response body is read as loose JSON, so the code and message fields are
                    // looked up by name at runtime; a body that is not JSON gives the HTTP status
                    // and the raw text.
                    dynamic content = ex.ContentJson();

                    await ShowAlert(string.Format("Error messsage Code: {0}\nMessage: {1}", (object)content.code, (object)content.message), "Alert");
                }
                catch (Exception ex)
                {
                    CrashLogger.Report(ex);

                    string msg = ex.Message;

                    // This known chain assertion text is replaced with a translated message. Any
                    // other error shows its raw Message.
                    if (ex.Message.Contains("assertion failure with message: to account does not exist"))
                    {
                        msg = Translator.Translate("The destination account does not exist.");
                    }

                    await ShowAlert(msg, "Alert");

                }

            });
            IsBusy = false;
        }

        private async Task BackAction()
        {
            // Closes this page as a modal; no result is passed back.
            await _page.Navigation.PopModalAsync();
        }
    }
}
