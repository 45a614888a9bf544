/*
 * Loads and shows the current account's CPU, network and RAM resources on a modal page with three
 * tabs. The constructor creates empty resource objects and wires the commands. Tab commands record
 * the chosen tab and ask the page to show it. The refresh command re-applies the current tab and
 * then calls RefreshAction, which initializes the EOS client with the current account's key, API
 * and chain id, fetches the account and fills the three resource objects in place. It then asks
 * the page, on the main thread, to show the active tab again, while errors are reported to the
 * crash logger and shown as alerts.
 */
using GaldeVo.WaxWallet.Extensions;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels.Core;
using GaldeVo.WaxWallet.Views;
using EosSharp.Core.Exceptions;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using RendaNo.Wallet.EosSdk;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ViewModels
{
    public class AccountRescourcesViewModel : BaseViewModel
    {
        #region Properties
        private string _accountName;
        public string AccountName { get => _accountName; set => _accountName = value; }
        private CPURescources _cpu;
        /// <summary>
        /// RefreshAction sets members on the existing CPU, Network and RAM objects rather than
        /// assigning new ones, so these setters do not fire during a refresh.
        /// </summary>
        public CPURescources CPU { get => _cpu; set { _cpu = value; RaisePropertyChanged(nameof(CPU)); } }
        private NetworkRescources _network;
        public NetworkRescources Network { get => _network; set { _network = value; RaisePropertyChanged(nameof(Network)); } }
        private RAMRescources _ram;
        public RAMRescources RAM { get => _ram; set { _ram = value; RaisePropertyChanged(nameof(RAM)); } }


        /// <summary>
        /// Until a tab command or BackAction runs, this holds the default 0, which matches none of
        /// the enum's named values, and changing it raises no property notification.
        /// </summary>
        private ActiveTabType _activeTab;
        public ActiveTabType ActiveTab { get => _activeTab; set => _activeTab = value; }
        public enum ActiveTabType { Cpu = 1, Network = 2, Ram = 3 }

        private System.Windows.Input.ICommand _backCommand;
        public System.Windows.Input.ICommand BackCommand { get => _backCommand; set => _backCommand = value; }
        private System.Windows.Input.ICommand _refreshCommand;
        public System.Windows.Input.ICommand RefreshCommand { get => _refreshCommand; set => _refreshCommand = value; }
        private System.Windows.Input.ICommand _CPUCommand;
        public System.Windows.Input.ICommand CPUCommand { get => _CPUCommand; set => _CPUCommand = value; }
        private System.Windows.Input.ICommand _NetworkCommand;
        public System.Windows.Input.ICommand NetworkCommand { get => _NetworkCommand; set => _NetworkCommand = value; }
        private System.Windows.Input.ICommand _RAMCommand;
        public System.Windows.Input.ICommand RAMCommand { get => _RAMCommand; set => _RAMCommand = value; }
        private AccountRescources _castedPage;
        public AccountRescources CastedPage { get => _castedPage; set => _castedPage = value; }

        private ITranslator _translator;
        public ITranslator Translator { get => _translator; set => _translator = value; }
        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(nameof(IsRefreshing));
            }
        }

        #endregion

        #region CTors
        public AccountRescourcesViewModel(AccountRescources page) : base(page)
        {
            CPU = new CPURescources();
            Network = new NetworkRescources();
            RAM = new RAMRescources();
            CastedPage = page;
            BackCommand = new Command(() => BackAction());
            // SetActiveTab is awaited before RefreshAction, so the page re-applies the current tab
            // before the account fetch starts.
            RefreshCommand = new Command(async () =>
            {
                await CastedPage.SetActiveTab(ActiveTab);
                await RefreshAction();
            });
            CPUCommand = new Command(async () => await CPUAction());
            NetworkCommand = new Command(async () => await NetworkAction());
            RAMCommand = new Command(async () => await RAMAction());

            Translator = DependencyService.Get<ITranslator>();
        }
        #endregion

        #region Actions
        /// <summary>
        /// Resets the tab to Cpu before closing the modal; the pop is started but not awaited.
        /// </summary>
        private void BackAction()
        {
            ActiveTab = ActiveTabType.Cpu;
            Application.Current.MainPage.Navigation.PopModalAsync();
        }
        /// <summary>
        /// Each tab action returns without calling the page when that tab is already active, so
        /// repeated taps do nothing.
        /// </summary>
        private async Task CPUAction()
        {
            if (ActiveTab != ActiveTabType.Cpu)
            {
                ActiveTab = ActiveTabType.Cpu;
                await CastedPage.SetActiveTab(ActiveTab);
            }
        }
        private async Task NetworkAction()
        {
            if (ActiveTab != ActiveTabType.Network)
            {
                ActiveTab = ActiveTabType.Network;
                await CastedPage.SetActiveTab(ActiveTab);
            }
        }
        private async Task RAMAction()
        {
            if (ActiveTab != ActiveTabType.Ram)
            {
                ActiveTab = ActiveTabType.Ram;
                await CastedPage.SetActiveTab(ActiveTab);
            }
        }

        public async Task RefreshAction()
        {
            IsRefreshing = true;
            // The work runs through Task.Run, so the page call at the end is sent to the main
            // thread with Device.BeginInvokeOnMainThread.
            await Task.Run(async () =>
            {
                try
                {
                    var initialized = await EosClient.InitAsync(App.CurrentAccount.PrivateKey, App.CurrentAPI, App.CurrentChainId);
                    // On a failed initialization it alerts and returns early; the finally block
                    // below still clears IsRefreshing.
                    if (!initialized)
                    {
                        await ShowAlert(Translator.Translate("Cant Initialize Transaction"), "Ok");
                        IsRefreshing = false;
                        return;
                    }
                    var response = await EosClient.GetAccount(App.CurrentAccount.AccountName);
                    // A missing staked amount becomes a zero WAX string with eight decimals, so
                    // BalanceHelper.Sub always receives two amount strings when it derives the
                    // delegated part from total minus self.
                    CPU.TotalStaked = response.CpuTotalStaked ?? "0.00000000 WAX";
                    CPU.SelfStaked = response.CpuSelfStaked ?? "0.00000000 WAX";
                    CPU.DelegatedStacked = BalanceHelper.Sub(CPU.TotalStaked, CPU.SelfStaked);
                    CPU.Used = response.CpuUsed;
                    CPU.Max = response.CpuMax;
                    Network.TotalStaked = response.NetTotalStaked ?? "0.00000000 WAX";
                    Network.SelfStaked = response.NetSelfStaked ?? "0.00000000 WAX";
                    Network.DelegatedStacked = BalanceHelper.Sub(Network.TotalStaked, Network.SelfStaked);
                    Network.Used = response.NetUsed;
                    Network.Max = response.NetMax;
                    // RAM has only usage and quota; it has no staked or delegated amounts.
                    RAM.Used = response.RamUsage;
                    RAM.Max = response.RamQuota;
                    // BeginInvokeOnMainThread queues the call and returns at once, so IsRefreshing
                    // can be cleared before the page has redrawn the tab.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await CastedPage.SetActiveTab(ActiveTab);
                    });

                }
                catch (ApiErrorException ex)
                {
                    CrashLogger.SetCustomKey("API Error Error Name", ex.error?.name);
                    CrashLogger.SetCustomKey("API Error Error What", ex.error?.what);
                    // Details are numbered from 1 and each gets its own key, so several details
                    // don't overwrite one another in the crash log.
                    int i = 0;
                    foreach (var item in ex.Details())
                    {
                        i++;
                        CrashLogger.SetCustomKey($"API Error Error Detail {i}", string.Format("File: {0}, Number: {1} Message: {2}", item?.file, item?.line_number, item?.message));
                    }
                    CrashLogger.Report(ex);
                    await ShowAlert(ex.FirstMessage(), "Ok");
                }
                catch (ApiException ex)
                {
                    CrashLogger.Report(ex);
                    // The error body is read as dynamic, so code and message are looked up at run
                    // time; casting them to object keeps the string.Format call statically bound.
                    dynamic data = ex.ContentJson();
                    await ShowAlert(string.Format("Server Error {0}:{1}", (object)data.code, (object)data.message), "Ok");
                }
                catch (Exception ex)
                {
                    CrashLogger.Report(ex);
                    await ShowAlert(ex.Message, "Ok");
                }
                finally
                {
                    // Clears the flag on every path through the task, whether it succeeds, returns
                    // early or fails.
                    IsRefreshing = false;
                }
            });
            // Sets the flag again after the task has finished, back on the caller's context rather
            // than on the task's thread.
            IsRefreshing = false;
        }
        #endregion
    }
}
