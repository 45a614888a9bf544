/*
 * Backs a modal screen where the current account buys blockchain RAM by entering a WAX amount,
 * shown alongside the kilobytes it would get. The constructor wires the back and buy commands,
 * gets the translator, and starts a background fetch of the RAM price that fills _ramPrice and
 * then refreshes the hint and kilobyte labels. BuyAction initialises the client, sends the
 * purchase and closes the screen on success. Both network paths sort failures into three catch
 * blocks that report to the crash logger and show an alert.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using GaldeVo.WaxWallet.Models;
using EosSharp.Core.Exceptions;
using Newtonsoft.Json;
using RendaNo.Wallet.EosSdk;
using GaldeVo.WaxWallet;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Dependencies;
using GaldeVo.WaxWallet.Extensions;
using GaldeVo.WaxWallet.ViewModels.Core;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ViewModels
{
    public class UpdateRAMRescourcesViewModel : BaseViewModel
    {
        public ICommand BackCommand { get; set; }

        public ICommand BuyCommand { get; set; }

        public RAMRescources RAM { get; set; }

        /// <summary>
        /// Until the price has been fetched, _ramPrice is 0, so the hint shows 0.00.
        /// </summary>
        public string RamHint => string.Format(Translator.Translate("Ram_Hint_{0}"), _ramPrice.ToString("N2", CultureInfo.InvariantCulture));

        double _ramPrice;

        string _ramKb;

        public string RamKB
        {
            get
            {
                // A zero price means the fetch has not finished or init failed; this check also
                // keeps the division below from dividing by zero. Example: RamWax 10 and _ramPrice
                // 0.5 give "20 KB".
                if (_ramPrice > 0)
                    _ramKb = $"{RamWax/(decimal)_ramPrice:#.#} KB";
                else
                    _ramKb = "0 kb";
                return _ramKb;
            }
        }

        decimal _ramWax;

        public decimal RamWax
        {
            get => _ramWax;
            set
            {
                _ramWax = value;
                // Raising RamKB as well makes the kilobyte label recompute whenever the WAX amount
                // changes.
                RaisePropertyChanged(nameof(RamWax));
                RaisePropertyChanged(nameof(RamKB));
            }
        }
        
        public ITranslator Translator {get;set;}

        public UpdateRAMRescourcesViewModel(Page page) : base(page)
        {
            BackCommand = new Command(() => BackAction());
            BuyCommand = new Command(async () => await BuyAction());

            Translator = DependencyService.Get<ITranslator>();

            // The task is not awaited, so the constructor returns before the price arrives;
            // GetRamPrice catches its own exceptions.
            GetRamPrice();
        }


        async Task GetRamPrice()
        {
            try
            {

                // The fetch is awaited, so the constructor returns at once and the hint and the
                // kilobytes are told to show the price once it is known.
                await Task.Run(async () =>
                {
                    // The client is initialised from the current account's private key, API and
                    // chain ID on every call; on failure the lambda returns with _ramPrice still
                    // 0, and the labels below are still refreshed.
                    if (!await EosClient.InitAsync(App.CurrentAccount.PrivateKey, App.CurrentAPI, App.CurrentChainId))
                    {
                        await ShowAlert(Translator.Translate("InitError"), "Wax Wallet");
                        return;
                    }

                    var ramPrice = await EosClient.GetRAMPrice();
                    
                    // The fetched price is scaled by 1024 before it is stored, and RamKB divides
                    // the entered amount by this stored value.
                    _ramPrice = ramPrice * 1024;
                });
                RaisePropertyChanged(nameof(RamHint));
                RaisePropertyChanged(nameof(RamKB));
            }
            catch (ApiErrorException apiEx)
            {
                CrashLogger.SetCustomKey("Error", apiEx.error?.name);
                CrashLogger.SetCustomKey("Error Description", apiEx.error?.what);

                // Each detail gets its own key, numbered from 1 (detail1, detail2, …).
                int i = 0;
                foreach (var detail in apiEx.Details())
                {
                    i++;
                    CrashLogger.SetCustomKey($"Error detail{i}", $"{detail?.file}:{detail?.line_number}: {detail?.message}");
                }
                CrashLogger.Report(apiEx);
                // Only the first message of the API error is shown to the user.
                await ShowAlert(apiEx.FirstMessage(), "Wax Wallet");
            }
            catch (ApiException ex)
            {
                CrashLogger.Report(ex);
                // The response body is read as JSON; without error.code and error.details the
                // body's code and message are shown.
                var content = ex.ContentJson();

                await ShowAlert($"{content.error?.code ?? content.code}\n{content.error?.details?[0]?.message ?? content.message}", "Wax Wallet");
            }
            catch (Exception ex)
            {
                CrashLogger.Report(ex);

                await ShowAlert(ex.Message, "Wax Wallet");
            }
        }

        void BackAction()
        {
            // The pop is started but not awaited.
            Application.Current.MainPage.Navigation.PopModalAsync();
        }

        /// <summary>
        /// Add buy Ram action
        /// </summary>
        async Task BuyAction()
        {
            try
            {
                if (!await EosClient.InitAsync(App.CurrentAccount.PrivateKey, App.CurrentAPI, App.CurrentChainId))
                {
                    await ShowAlert(Translator.Translate("InitError"), "Wax Wallet");
                    return;
                }

                // Invariant culture with eight decimals and the WAX symbol makes the amount a valid
                // asset string, independent of the device's decimal separator.
                var amount = RamWax.ToString("F8", CultureInfo.InvariantCulture) + " WAX";
                // The purchase runs on the thread pool and uses the current account name; any
                // exception it throws reaches the catch blocks below.
                await Task.Run(async () =>
                {
                    await EosClient.BuyRAM(App.CurrentAccount.AccountName, amount);
                });

                // Waits half a second before the success toast and the screen closing.
                await Task.Delay(500);

                await Toast(Translator.Translate("TransactionSuccessLabel"));
                await  Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (ApiErrorException apiEx)
            {
                CrashLogger.SetCustomKey("Error", apiEx.error?.name);
                CrashLogger.SetCustomKey("Error Description", apiEx.error?.what);

                int i = 0;
                foreach (var detail in apiEx.Details())
                {
                    i++;
                    CrashLogger.SetCustomKey($"Error detail{i}", $"{detail?.file}:{detail?.line_number}: {detail?.message}");
                }
                CrashLogger.Report(apiEx);

                // This one error code gets its own translated message; every other code shows the
                // API's first message.
                if(apiEx.error?.code == 3050003)
                    await ShowAlert(Translator.Translate("PriceHasChange"), "Wax Wallet");
                else
                    await ShowAlert(apiEx.FirstMessage(), "Wax Wallet");
            }
            catch (ApiException ex)
            {
                CrashLogger.Report(ex);
                var content = ex.ContentJson();

                // The alert's first line is the error code and its second line is the message,
                // each taken from the same fallbacks as in GetRamPrice.
                await ShowAlert($"{content.error?.code ?? content.code}\n{content.error?.details?[0]?.message ?? content.message}", "Wax Wallet");
            }
            catch (Exception ex)
            {
                CrashLogger.Report(ex);

                await ShowAlert(ex.Message, "Wax Wallet");
            }
        }
    }
}
