namespace GaldeVo.WaxWallet.ViewModels
{
    using System;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using GaldeVo.WaxWallet.Dependencies;
    using GaldeVo.WaxWallet.Extensions;
    using GaldeVo.WaxWallet.Helpers;
    using GaldeVo.WaxWallet.ViewModels.Core;
    using GaldeVo.WaxWallet.Views;
    using EosSharp.Core.Exceptions;
    using Newtonsoft.Json;
    using RendaNo.Wallet.EosSdk;
    using Xamarin.Forms;

    /// <summary>
    /// Update stake rescources view model.
    /// </summary>
    public class UpdateStakeRescourcesViewModel : BaseViewModel
    {
        /// <summary>
        /// Gets or sets the back command.
        /// </summary>
        /// <value>The back command.</value>
        public ICommand BackCommand { get; set; }

        /// <summary>
        /// Gets or sets the update command.
        /// </summary>
        /// <value>The update command.</value>
        public ICommand UpdateCommand { get; set; }

        /// <summary>
        /// Gets or sets the refresh command.
        /// </summary>
        /// <value>The refresh command.</value>
        public ICommand RefreshCommand { get; set; }

        private string _balance;
        private decimal _cPU;
        private decimal _network;
        private decimal _oldCpu;
        private decimal _oldNetwork;

        /// <summary>
        /// Gets or sets the CPU.
        /// </summary>
        /// <value>The CPU.</value>
        public decimal CPU
        {
            get => _cPU;
            set
            {
                _cPU = value;
                RaisePropertyChanged(nameof(CPU));
            }
        }

        /// <summary>
        /// Gets or sets the network.
        /// </summary>
        /// <value>The network.</value>
        public decimal Network
        {
            get => _network;
            set
            {
                _network = value;
                RaisePropertyChanged(nameof(Network));
            }
        }

        /// <summary>
        /// Gets or sets the balance.
        /// </summary>
        /// <value>The balance.</value>
        public string Balance
        {
            get => _balance;
            set
            {
                _balance = value;
                RaisePropertyChanged(nameof(Balance));
            }
        }

        /// <summary>
        /// Gets or sets the translator.
        /// </summary>
        /// <value>The translator.</value>
        public ITranslator Translator { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateStakeRescourcesViewModel"/> class.
        /// </summary>
        /// <param name="page">Page.</param>
        public UpdateStakeRescourcesViewModel(Page page) : base (page)
        {
            RefreshCommand = new Command(async () => await RefreshAction());

            BackCommand = new Command(() => BackAction());

            UpdateCommand = new Command(async () => await UpdateAction());

            Translator = DependencyService.Get<ITranslator>();
        }

        /// <summary>
        /// Backs the action.
        /// </summary>
        private void BackAction()
        {
            Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
        }

        /// <summary>
        /// Updates the action.
        /// </summary>
        /// <returns>The action.</returns>
        private async Task UpdateAction()
        {
            try
            {
                // The update is computed as the difference from the amounts captured by the last
                // refresh, so only the change is staked or unstaked. Example: 10.0000 staked for
                // CPU, slider moved to 12.5000, so cpu is 2.5000 and a stake of 2.5000 is sent;
                // moved to 7.0000 instead, cpu is -3.0000 and an unstake of 3.0000 is sent.
                decimal cpu = CPU - _oldCpu;
                decimal network = Network - _oldNetwork;

                // Each sign combination maps to at most one stake and one unstake call, and a zero
                // side is sent as 0.0 rather than skipped. When both differences are zero, a stake
                // of 0.0 and 0.0 is still sent. Updated stays true only if every call succeeded.
                var updated = true;
                if (cpu >= 0 && network >= 0)
                {
                    updated = await Stake((double)cpu, (double)network);
                }
                else if (cpu >= 0 && network < 0)
                {
                    // The stake is skipped when its amount would be zero, so a pure unstake on
                    // network does not also send an empty stake.
                    if (cpu > 0)
                    {
                        updated = await Stake((double)cpu, 0.0);
                    }
                    // The stake runs before the unstake here, and in the next branch the unstake
                    // runs first; each call is awaited until its transaction finishes.
                    updated &= await Unstake(0.0, Math.Abs((double)network));
                }
                else if (cpu < 0 && network >= 0)
                {
                    updated = await Unstake(Math.Abs((double)cpu), 0.0);
                    if (network > 0)
                    {
                        updated &= await Stake(0.0, (double)network);
                    }
                }
                else if (cpu < 0 && network < 0)
                {
                    updated = await Unstake(Math.Abs((double)cpu), Math.Abs((double)network));
                }

                // Stake and Unstake show their own errors; after one, the page stays open without
                // the success toast.
                if (!updated)
                    return;
                await Task.Delay(500);
                Toast(Translator.Translate("STAKE_UPDATED"));
                Application.Current.MainPage.Navigation.PopModalAsync();
            } catch (Exception ex)
            {
                CrashLogger.Report(ex);
            }
        }

        /// <summary>
        /// Stake the specified newCpu and newNetwork.
        /// </summary>
        /// <param name="newCpu">New cpu.</param>
        /// <param name="newNetwork">New network.</param>
        /// <returns>True when the transaction was sent.</returns>
        private Task<bool> Stake(double newCpu, double newNetwork)
        {
            // The work runs on a pool thread; the caller awaits it, which keeps the stake ordered
            // before a following unstake without blocking the main thread.
            return Task.Run(async () =>
            {
                try
                {
                    // The client is initialised with the current account key, API endpoint and
                    // chain id before every transaction; if that fails, a configuration alert is
                    // shown and nothing is sent.
                    if (!EosClient.Init(App.CurrentAccount.PrivateKey, App.CurrentAPI, App.CurrentChainId))
                    {
                        await ShowAlert(Translator.Translate("CONFIG_ERROR"), "WAX-WALLET ERROR");
                        return false;
                    }

                    // Amounts are formatted as WAX assets (eight decimals, invariant culture), so 2.5
                    // becomes "2.50000000 WAX" with a dot separator on every device locale.
                    _ = await EosClient.Stake(App.CurrentAccount.AccountName, newCpu.ToString("0.00000000", CultureInfo.InvariantCulture) + " WAX", newNetwork.ToString("0.00000000", CultureInfo.InvariantCulture) + " WAX");
                    return true;
                }
                catch (EosSharp.Core.Exceptions.ApiErrorException apiErrorEx)
                {
                    // The error name, description and each detail entry are stored as crash-log
                    // keys before the report, so the report carries the chain's error text.
                    // Details are numbered from 1.
                    CrashLogger.SetCustomKey("TransactionErrorName", apiErrorEx.error?.name);
                    CrashLogger.SetCustomKey("TransactionErrorWhat", apiErrorEx.error?.what);
                    var detailIndex = 0;
                    foreach(var item in apiErrorEx.Details())
                    {
                        detailIndex++;
                        CrashLogger.SetCustomKey(string.Format("TransactionErrorDetail{0}", detailIndex), string.Format("{0} ({1}) -> {2}", item?.file, item?.line_number, item?.message));
                    }
                    CrashLogger.Report(apiErrorEx);
                    // The first detail message is used as the user-facing alert text.
                    await ShowAlert(apiErrorEx.FirstMessage(), "WAX-WALLET ERROR");
                }
                catch (EosSharp.Core.Exceptions.ApiException apiEx)
                {
                    CrashLogger.Report(apiEx);
                    // Content is read as JSON for the code and message fields of the alert.
                    dynamic content = apiEx.ContentJson();
                    await ShowAlert(string.Format(Translator.Translate("TRANSACTION_FAILURE"), (object)content.code, (object)content.message), "WAX-WALLET ERROR");
                }
                catch (Exception ex)
                {
                    CrashLogger.Report(ex);
                    await ShowAlert(ex.Message, "WAX-WALLET ERROR");
                }
                return false;
            });
        }

        /// <summary>
        /// Unstake the specified newCpu and newNetwork.
        /// </summary>
        /// <param name="newCpu">New cpu.</param>
        /// <param name="newNetwork">New network.</param>
        /// <returns>True when the transaction was sent.</returns>
        private Task<bool> Unstake(double newCpu, double newNetwork)
        {
            return Task.Run(async () =>
            {
                try
                {
                    if (!EosClient.Init(App.CurrentAccount.PrivateKey, App.CurrentAPI, App.CurrentChainId))
                    {
                        await ShowAlert(Translator.Translate("CONFIG_ERROR"), "WAX-WALLET ERROR");
                        return false;
                    }

                    // Amounts use the same WAX asset format as Stake.
                    _ = await EosClient.Unstake(App.CurrentAccount.AccountName, newCpu.ToString("0.00000000", CultureInfo.InvariantCulture) + " WAX", newNetwork.ToString("0.00000000", CultureInfo.InvariantCulture) + " WAX");
                    return true;
                }
                catch (EosSharp.Core.Exceptions.ApiErrorException apiErrorEx)
                {
                    CrashLogger.SetCustomKey("TransactionErrorName", apiErrorEx.error?.name);
                    CrashLogger.SetCustomKey("TransactionErrorWhat", apiErrorEx.error?.what);
                    var detailIndex = 0;
                    foreach(var item in apiErrorEx.Details())
                    {
                        detailIndex++;
                        CrashLogger.SetCustomKey(string.Format("TransactionErrorDetail{0}", detailIndex), string.Format("{0} ({1}) -> {2}", item?.file, item?.line_number, item?.message));
                    }
                    CrashLogger.Report(apiErrorEx);
                    await ShowAlert(apiErrorEx.FirstMessage(), "WAX-WALLET ERROR");
                }
                catch (EosSharp.Core.Exceptions.ApiException apiEx)
                {
                    CrashLogger.Report(apiEx);
                    dynamic content = apiEx.ContentJson();
                    await ShowAlert(string.Format(Translator.Translate("TRANSACTION_FAILURE"), (object)content.code, (object)content.message), "WAX-WALLET ERROR");
                }
                catch (Exception ex)
                {
                    CrashLogger.Report(ex);
                    await ShowAlert(ex.Message, "WAX-WALLET ERROR");
                }
                return false;
            });
        }

        /// <summary>
        /// Refreshes the balance and the staked resources.
        /// </summary>
        /// <returns>The action.</returns>
        private async Task RefreshAction()
        {
            // Shows a placeholder while the balance and staked amounts load.
            Balance = "...";

            await Task.Run(async () =>
            {
                try
                {
                    if (!EosClient.Init(App.CurrentAccount.PrivateKey, App.CurrentAPI, App.CurrentChainId))
                    {
                        await ShowAlert(Translator.Translate("CONFIG_ERROR"), "WAX-WALLET ERROR");
                        return;
                    }

                    // The balance is read for the WAX symbol from the eosio.token contract.
                    var balance = await EosClient.GetBalanceV2(App.CurrentAccount.AccountName, "eosio.token", "WAX");
                    Balance = balance + " WAX / " + Translator.Translate("WAX_VALUE");
                    var account = await EosClient.GetAccount(App.CurrentAccount.AccountName);

                    // Self-staked CPU and network are parsed from the account, and the old values
                    // are set from them so that the next update computes its difference from these
                    // amounts. If loading fails, the old values keep whatever they held before.
                    CPU = (decimal)BalanceHelper.FromString(account.CpuSelfStaked);
                    _oldCpu = CPU;
                    Network = (decimal)BalanceHelper.FromString(account.NetSelfStaked);
                    _oldNetwork = Network;
                }
                catch (EosSharp.Core.Exceptions.ApiErrorException apiErrorEx)
                {
                    CrashLogger.SetCustomKey("TransactionErrorName", apiErrorEx.error?.name);
                    CrashLogger.SetCustomKey("TransactionErrorWhat", apiErrorEx.error?.what);
                    var detailIndex = 0;
                    foreach(var item in apiErrorEx.Details())
                    {
                        detailIndex++;
                        CrashLogger.SetCustomKey(string.Format("TransactionErrorDetail{0}", detailIndex), string.Format("{0} ({1}) -> {2}", item?.file, item?.line_number, item?.message));
                    }
                    CrashLogger.Report(apiErrorEx);
                    await ShowAlert(apiErrorEx.FirstMessage(), "WAX-WALLET ERROR");
                }
                catch (EosSharp.Core.Exceptions.ApiException apiEx)
                {
                    CrashLogger.Report(apiEx);
                    dynamic content = apiEx.ContentJson();
                    await ShowAlert(string.Format(Translator.Translate("TRANSACTION_FAILURE"), (object)content.code, (object)content.message), "WAX-WALLET ERROR");
                }
                catch (Exception ex)
                {
                    CrashLogger.Report(ex);
                    await ShowAlert(ex.Message, "WAX-WALLET ERROR");
                }
            });

            // Busy is cleared once loading ends, whether it succeeded or an error was shown.
            IsBusy = false;
        }
    }
}
