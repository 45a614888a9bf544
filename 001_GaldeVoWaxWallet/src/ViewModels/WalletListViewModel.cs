/*
 * Shows one WAX wallet entry and fills in its balance and USD value from the chain. The
 * constructor builds the one-item list, gets the translator and starts the refresh at once.
 * RefreshAction initializes the client with the current account's key, API and chain id, reads the
 * token balance, parses it and writes Balance and Price into Wallets[0]. Failures are reported to
 * the crash logger and shown as alerts, and the finally block clears IsRefreshing on every path,
 * including the early return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GaldeVo.WaxWallet.Extensions;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels.Core;
using System.Threading.Tasks;
using System.Globalization;
using RendaNo.Wallet.EosSdk;
using EosSharp.Core.Exceptions;
using EosSharp.Core.Api.v1;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ViewModels
{
    public class WalletListViewModel : BaseViewModel
    {
        bool _isRefreshing;
        List<Wallet> wallets;
        ICommand refreshCommand;
        ITranslator translator;

        public bool IsRefreshing { get { return _isRefreshing; } set { _isRefreshing = value; RaisePropertyChanged("IsRefreshing"); } }

        public List<Wallet> Wallets { get => wallets; set => wallets = value; }
        public ICommand RefreshCommand { get => refreshCommand; set => refreshCommand = value; }

        public ITranslator Translator { get => translator; set => translator = value; }

        public WalletListViewModel(Page page) : base(page)
        {

            // The command wraps an async lambda, so Execute returns before the refresh has
            // finished.
            RefreshCommand = new Command(async () => await RefreshAction());

            Wallets = new List<Wallet>() {
                new Wallet(){Name="WAX", Image="wax.png" }
            };

            // Translator is assigned before the refresh starts, so an early failure path finds it.
            Translator = DependencyService.Get<ITranslator>();

            // The constructor returns while the refresh is still running, so the balance shown
            // first is the unset default.
            RefreshCommand.Execute(null);
        }

        async Task RefreshAction()
        {
            IsRefreshing = true;


            // The network work runs on the thread pool, so the property changes inside it are
            // raised from a background thread.
            await Task.Run(async () =>
            {
                try
                {
                    // When Init returns false, the method alerts and returns without fetching, and
                    // the finally block still resets IsRefreshing.
                    if (!EosClient.Init(App.CurrentAccount.PrivateKey, App.CurrentAPI, App.CurrentChainId))
                    {
                        await ShowAlert(Translator.Translate("app_result_account_errormsg"), "generic_error_title");
                        IsBusy = false;
                        return;
                    }


                    string balance_response = await EosClient.GetBalanceV2(App.CurrentAccount.AccountName, "eosio.token", "WAX");

                    // Only digits and dots are kept, so "12.3456 WAX" becomes "12.3456" and parses
                    // as 12.3456 under the invariant culture, whatever the device's locale.
                    double balance = double.Parse(
                                       new string(balance_response.Where(c => Char.IsDigit(c) || c == '.').ToArray()),
                                       NumberStyles.Currency,
                                       CultureInfo.InvariantCulture
                                    );

                    Wallets[0].Balance = balance;
                    // The USD price is converted from the parsed amount rather than from the raw
                    // response.
                    Wallets[0].Price = App.CryptoExchange.Convert("WAX", "USD", balance);
                }
                catch (ApiErrorException apiErrorEx)
                {

                    CrashLogger.SetCustomKey("Exception Type", apiErrorEx.error?.name);
                    CrashLogger.SetCustomKey("Again", apiErrorEx.error?.what);
                    // The counter starts at zero and is incremented first, so the keys run "Detail
                    // 1", "Detail 2" and onward, one per detail.
                    var detailCount = 0;
                    foreach (var errorDetail in apiErrorEx.Details())
                    {
                        detailCount++;
                        CrashLogger.SetCustomKey($"Detail {detailCount}", $"File_{errorDetail?.file}_Line_{errorDetail?.line_number}_Message_{errorDetail?.message}");
                    }
                    CrashLogger.Report(apiErrorEx);
                    // Shows only the first detail message, else the error's description.
                    await ShowAlert(apiErrorEx.FirstMessage(), "generic_error_title");
                }
                catch (ApiException apiEx)
                {
                    CrashLogger.Report(apiEx);
                    var errorContents = apiEx.ContentJson();
                    // Falls back to the message when the error field is null.
                    await ShowAlert(string.Format(Translator.Translate("exception_eos_api_exception"), (object)errorContents.code, (object)(errorContents.error ?? errorContents.message)), "generic_error_title");
                }
                catch (Exception ex)
                {
                    CrashLogger.Report(ex);
                    // Any other failure, such as a parse error, is shown with its raw message.
                    await ShowAlert(ex.Message, "generic_error_title");
                }
                finally
                {
                    IsRefreshing = false;
                }
            });
        }
    }
}
