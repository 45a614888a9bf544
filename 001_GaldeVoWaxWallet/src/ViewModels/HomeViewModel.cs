/*
 * Shows the current account's WAX balance in US dollars and lets the page open modal screens and
 * an explorer link popup. Pulling to refresh runs RefreshAction, which sets up EosClient from the
 * App's current account, API and chain ID, fetches the WAX token balance, converts it through
 * App.CryptoExchange and puts the dollar text in Balance. API and other errors are reported to
 * CrashLogger and shown to the user as an alert. IsRefreshing and IsBusy bracket each refresh.
 */
using GaldeVo.WaxWallet.Enums;
using GaldeVo.WaxWallet.Extensions;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.ViewModels.Core;
using GaldeVo.WaxWallet.Views;
using EosSharp.Core.Exceptions;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using RendaNo.Wallet.EosSdk;
using Xam.Plugin;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ViewModels
{
    public class HomeViewModel : BaseViewModel
    {
        private string _balance;
        private bool _isRefreshing;
        private string _accountName;

        /// <summary>
        /// Built in the constructor with PopupMenuViewModel as its binding context, so its items
        /// come from that view model's HomeItems.
        /// </summary>
        public PopupMenu Popup;

        public string AccountName
        {
            get => _accountName;
            set
            {
                _accountName = value;
                RaisePropertyChanged(nameof(AccountName));
            }
        }

        private string accountImage;

        public string AccountImage
        {
            get => accountImage;
            set => accountImage = value;
        }

        public string Balance
        {
            get => _balance;
            set
            {
                _balance = value;
                RaisePropertyChanged(nameof(Balance));
            }
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(nameof(IsRefreshing));
            }
        }

        public ICommand RefreshCommand { get; set; }
        public ICommand QRCodeCommand { get; set; }
        public ICommand AccountRescourcesCommand { get; set; }
        public ICommand ToWebsiteCommand { get; set; }

        public ITranslator Translator { get; set; }

        private PopupMenuViewModel viewModel;

        public PopupMenuViewModel ViewModel
        {
            get => viewModel;
            set => viewModel = value;
        }

        public HomeViewModel(Page page) : base(page)
        {
            AccountName = App.CurrentAccount?.AccountName;
            // Runs after AccountName so the name and the icon describe the same
            // App.CurrentAccount.
            AccountImage = SelectImageByBlockChainType(App.CurrentAccount.BlockChainType);

            RefreshCommand = new Command(async () => await RefreshAction());
            QRCodeCommand = new Command(async () => await QRCodeAction());
            AccountRescourcesCommand = new Command(async () => await AccountRescourcesAction());
            // The command parameter is the tapped view, and the popup opens anchored to it; a
            // parameter that is not a View is passed on as null.
            ToWebsiteCommand = new Command((sender) =>
            {
                Popup?.ShowPopup(sender as View);
            });

            ViewModel = new PopupMenuViewModel(page);
            Popup = new PopupMenu { BindingContext = ViewModel };
            Popup.SetBinding(PopupMenu.ItemsSourceProperty, nameof(PopupMenuViewModel.HomeItems));
            // The popup's selection event is routed to Popup_OnItemSelected, which opens the block
            // explorer.
            Popup.OnItemSelected += (item) => Popup_OnItemSelected(item);

            Translator = DependencyService.Get<ITranslator>();
        }

        /// <summary>
        /// The selected item text is ignored: any choice opens the URL made by appending the
        /// current account name to App.CurrentBlockchainExplorer.
        /// </summary>
        private void Popup_OnItemSelected(string item)
        {
            Device.OpenUri(new Uri(App.CurrentBlockchainExplorer + App.CurrentAccount?.AccountName));
        }

        async Task AccountRescourcesAction() =>
            await _page.Navigation.PushModalAsync(new AccountRescources());
        async Task QRCodeAction() =>
            await _page.Navigation.PushModalAsync(new ReceiveBarcode());
        async Task RefreshAction()
        {
            // Both flags are set before the placeholder text, so the UI shows the refresh state
            // while the balance is still being fetched.
            IsRefreshing = true;
            IsBusy = true;

            Balance = "RefreshingBalance...";
            // The fetch and conversion run on a thread-pool task, and the method waits for that
            // task before it clears IsBusy.
            await Task.Run(async () =>
            {
                try
                {
                    // Name and icon are read again so a refresh reflects any change to
                    // App.CurrentAccount since the page was built.
                    AccountName = App.CurrentAccount?.AccountName;
                    AccountImage = SelectImageByBlockChainType(App.CurrentAccount.BlockChainType);

                    // Init must succeed before any query; on failure the method returns early, and
                    // the finally block still clears IsRefreshing.
                    if (!EosClient.Init(App.CurrentAccount.PrivateKey, App.CurrentAPI, App.CurrentChainId))
                    {
                        await ShowAlert(Translator.Translate("InitFailed"), "OK");

                        return;
                    }

                    // Asks for the WAX balance held in the eosio.token contract for this account.
                    var response = await EosClient.GetBalanceV2(AccountName, "eosio.token", "WAX");
                    // The balance string is parsed, converted from WAX to USD and rounded to two
                    // decimals; InvariantCulture keeps a '.' separator, so a value of 3.14159
                    // becomes "3.14" and Balance shows "$3.14".
                    var balance = Math.Round(App.CryptoExchange.Convert("WAX", "USD", BalanceHelper.FromString(response)), 2).ToString(CultureInfo.InvariantCulture);

                    Balance = $"${balance}";
                }
                catch (ApiErrorException ex)
                {
                    CrashLogger.SetCustomKey("Message", ex.error?.name);
                    CrashLogger.SetCustomKey("What", ex.error?.what);

                    // Detail keys are numbered from 1 in the order Details() yields them, giving
                    // "Detail 1", "Detail 2" and so on, and all are set before Report is called.
                    var count = 0;

                    foreach (var detail in ex.Details())
                    {
                        count++;

                        CrashLogger.SetCustomKey($"Detail {count}", $"File: {detail?.file}, Line {detail?.line_number}, Message: {detail?.message}");
                    }

                    CrashLogger.Report(ex);

                    // The alert shows the message of the first detail, else the error's description.
                    await ShowAlert(ex.FirstMessage(), "OK");
                }
                catch (ApiException ex)
                {
                    CrashLogger.Report(ex);

                    // The error body is read as JSON, and its code and message fields are put into
                    // the alert text; a body that is not JSON gives the HTTP status and the raw text.
                    dynamic content = ex.ContentJson();

                    await ShowAlert(string.Format("Query Balance failed with: {0} - {1}.", content.code, content.message), "OK");
                }
                catch(Exception ex)
                {
                    CrashLogger.Report(ex);

                    await ShowAlert(ex.Message, "OK");
                }
                finally
                {
                    // Runs on success, early return and every caught error, so the refresh
                    // indicator always stops.
                    IsRefreshing = false;
                }
            });

            // Cleared only after the background task has finished, including its alert.
            IsBusy = false;
        }

        /// <summary>
        /// Starts from "wax.png", and the Wax case picks the same name, so every blockchain type
        /// yields "wax.png".
        /// </summary>
        private string SelectImageByBlockChainType(BlockChainType blockChainType)
        {
            var icon = "wax.png";

            if (blockChainType == BlockChainType.Wax)
            {
                icon = "wax.png";
            }

            return icon;
        }
    }
}
