/*
 * Loads the current account's blockchain transaction history for a list page and turns each raw
 * entry into a display Transaction with address, amount, price, image and date. The constructor
 * starts the first paged load. LoadMoreAction appends further pages of 20 into allTransactions and
 * skips hashes it already holds, while RefreshAction fetches one batch chosen by endpoint kind and
 * replaces the shown list outright. Both take the _loading semaphore, initialise EosClient, run
 * the fetch and mapping on a pool thread through Task.Run, and publish by assigning a fresh list
 * to Transactions. Errors go to CrashLogger and are shown through ShowAlert, which posts a dialog
 * to the main thread; ShowDetailsAction opens a popup for one entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using GaldeVo.WaxWallet.Dependencies;
using GaldeVo.WaxWallet.Extensions;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using EosSharp.Core.Exceptions;
using RendaNo.Wallet.EosSdk;
using Plugin.Toast;
using Plugin.Toast.Abstractions;
using Rg.Plugins.Popup.Services;
using RuntimeSupport;
using Views = GaldeVo.WaxWallet.Views;
using Xamarin.Forms;
namespace GaldeVo.WaxWallet.ViewModels {
    public class WalletDetailsTransactionListViewModel : Core.BaseViewModel, INotifyPropertyChanged {
        /// <summary>
        /// Title is the caption of every alert from ShowAlert; unlike the list properties, setting
        /// it raises no change notification.
        /// </summary>
        string _title;
        public string Title {
            get => _title;
            set => _title = value;

        }
        public virtual event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the delegate to a local first, so a handler removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        public virtual void RaisePropertyChanged(string propName) {
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propName));
            }
        }
        /// <summary>
        /// True while a load or refresh runs; the finally blocks reset it, so it ends false after
        /// success, failure or a failed init alike.
        /// </summary>
        bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set {
                _isRefreshing = value;
                // Raised on every set, even when the value is unchanged.
                RaisePropertyChanged(HiddenStringTable.Get(14776));
            }
        }
        /// <summary>
        /// The page this model serves; its Height sizes the details popup and its parent page hosts
        /// every alert.
        /// </summary>
        Views.Wallet_Details_TransactionsList View;
        public ICommand RefreshCommand;
        public ICommand ShowDetailsCommand;
        /// <summary>
        /// Every Transaction that LoadMoreAction has kept so far, unique by Hash; Transactions gets
        /// a copy of it after each non-empty page.
        /// </summary>
        List<Transaction> allTransactions;
        List<Transaction> transactions;
        public List<Transaction> Transactions
        {
            get => transactions;
            set {
                transactions = value;
                RaisePropertyChanged(HiddenStringTable.Get(23910));
            }
        }
        /// <summary>
        /// Raw entries of the latest fetch after the filter on To; each load overwrites it instead
        /// of appending to it.
        /// </summary>
        List<EosTransaction> eosTransactions;
        public List<EosTransaction> EosTransactions
        {
            get => eosTransactions;
            set {
                eosTransactions = value;
                RaisePropertyChanged(HiddenStringTable.Get(28594));
            }
        }
        ICommand _loadMore;
        public ICommand LoadMore
        {
            get => _loadMore;
            set => _loadMore = value;

        }
        /// <summary>
        /// Offset of the next page for LoadMoreAction, advanced by _pageSize after each fetch that
        /// returns.
        /// </summary>
        int _currentSkip;
        int _pageSize;
        // One load or refresh at a time; a later one waits, so the offset and the accumulated list
        // are never changed by two at once.
        readonly SemaphoreSlim _loading = new SemaphoreSlim(1, 1);
        GaldeVo.WaxWallet.Helpers.ITranslator _translator;
        public GaldeVo.WaxWallet.Helpers.ITranslator Translator
        {
            get => _translator;
            set => _translator = value;

        }
        public WalletDetailsTransactionListViewModel(Views.Wallet_Details_TransactionsList view) {
            Title = HiddenStringTable.Get(28628);
            View = view;
            RefreshCommand = new Command(async () => { await RefreshAction(); });
            ShowDetailsCommand = new Command<Transaction>(async (transaction) => { await ShowDetailsAction(transaction); });
            allTransactions = new List<Transaction>();
            LoadMore = new Command(async () => { await LoadMoreAction(); });
            // Paging starts at offset 0 with pages of 20, so the first load asks for entries 0 to
            // 19 and the second for 20 to 39.
            _currentSkip = 0;
            _pageSize = 20;
            // Translator is assigned first, since the first load is not awaited and its
            // init-failure alert translates its message.
            Translator = DependencyService.Get<GaldeVo.WaxWallet.Helpers.ITranslator>();
            // Not awaited: the constructor returns before any data arrives, and any failure is
            // caught and alerted inside LoadMoreAction.
            LoadMoreAction();
        }
        /// <summary>
        /// Empties only the accumulated list; Transactions, the shown list, and _currentSkip stay
        /// as they are, so the next page appends at the old offset.
        /// </summary>
        public Task ClearTransactions() {
            allTransactions.Clear();
            return Task.CompletedTask;
        }
        async Task LoadMoreAction() {
            // Waits for any running load or refresh; the finally block releases it on every path,
            // including the early return on a failed init.
            await _loading.WaitAsync();
            try {
                IsRefreshing = true;
                // Network and mapping run on a thread-pool thread; exceptions thrown in the lambda
                // surface at this await and reach the catch blocks below.
                await Task.Run(async () => {
                    #region Init Blockchain Engine
                    // Init is repeated on each load with the current account's key, API and chain
                    // id; on failure the lambda returns before fetching, so _currentSkip does not
                    // move.
                    if (!EosClient.Init(App.CurrentAccount.PrivateKey, App.CurrentAPI, App.CurrentChainId)) {
                        await ShowAlert(Translator.Translate(HiddenStringTable.Get(23532)), HiddenStringTable.Get(23992));
                        IsRefreshing = false;
                        return;
                    }
                    #endregion
                    List<Transaction> preTransactions = new List<Transaction>();
                    // The arguments go in as (account, page size, skip); RefreshAction asks for
                    // one page of 500 from the start.
                    EosTransactions = await EosClient.GetTransactionsHybirionV2(App.CurrentAccount.AccountName, _pageSize, _currentSkip);
                    // The offset grows by the requested size before filtering, so removed entries
                    // still count: skip 0 returns 20 entries, 3 are dropped, yet the next call
                    // still uses skip 20. A fetch that throws never reaches this line, so the same
                    // page is requested again next time.
                    _currentSkip += _pageSize;
                    // Drops entries whose recipient equals one fixed account name, so they never
                    // become list rows.
                    EosTransactions = EosTransactions.Where(t => t.To != HiddenStringTable.Get(28698)).ToList();
                    foreach (var transaction in EosTransactions) {
                        // A null Time leaves Date null; otherwise the date text uses the invariant
                        // culture rather than the device's.
                        var trx = new Transaction {
                            Date = transaction.Time?.ToString(CultureInfo.InvariantCulture),
                            Memo = transaction.Memo,
                            Hash = transaction.Hash,
                        };
                        // One contract value selects a fungible transfer. Its quantity is
                        // converted between two fixed currency codes via App.CryptoExchange and
                        // rounded to 2 places, so 1.2367 gives 1.24. The branches test To before
                        // From, so an entry sent to a special account matches there even if the
                        // current account sent it. The first, second and fourth branches share one
                        // Score/Price prefix pair, and the third and fifth the other. Only entries
                        // matching none of the first four reach the last branch, which shows From
                        // as the counterpart.
                        if (transaction.Account == HiddenStringTable.Get(26286)) {
                            var usdPrice = Math.Round(App.CryptoExchange.Convert(HiddenStringTable.Get(23128), HiddenStringTable.Get(23138), transaction.Quantity.FromString()), 2);
                            if (transaction.To == HiddenStringTable.Get(28726)) {
                                trx.Address = Translator.Translate(HiddenStringTable.Get(5664));
                                trx.Score = HiddenStringTable.Get(26280) + transaction.Quantity;
                                trx.Price = HiddenStringTable.Get(28748) + usdPrice.ToString(CultureInfo.InvariantCulture);
                                trx.Image = HiddenStringTable.Get(4948);
                            } else if (transaction.To == HiddenStringTable.Get(28756)) {
                                trx.Address = Translator.Translate(HiddenStringTable.Get(28782));
                                trx.Score = HiddenStringTable.Get(26280) + transaction.Quantity;
                                trx.Price = HiddenStringTable.Get(28748) + usdPrice.ToString(CultureInfo.InvariantCulture);
                                trx.Image = HiddenStringTable.Get(28816);
                            } else if (transaction.From == HiddenStringTable.Get(28756)) {
                                trx.Address = Translator.Translate(HiddenStringTable.Get(28844));
                                trx.Score = HiddenStringTable.Get(20644) + transaction.Quantity;
                                trx.Price = HiddenStringTable.Get(28882) + usdPrice.ToString(CultureInfo.InvariantCulture);
                                trx.Image = HiddenStringTable.Get(28816);
                            } else if (transaction.From == App.CurrentAccount.AccountName) {
                                trx.Address = transaction.To;
                                trx.Score = HiddenStringTable.Get(26280) + transaction.Quantity;
                                trx.Price = HiddenStringTable.Get(28748) + usdPrice.ToString(CultureInfo.InvariantCulture);
                                trx.Image = HiddenStringTable.Get(28890);
                            } else {
                                trx.Address = transaction.From;
                                trx.Score = HiddenStringTable.Get(20644) + transaction.Quantity;
                                trx.Price = HiddenStringTable.Get(28882) + usdPrice.ToString(CultureInfo.InvariantCulture);
                                trx.Image = HiddenStringTable.Get(28910);
                            }
                        } else if (transaction.Account == HiddenStringTable.Get(28936)) {
                            if (transaction.From == App.CurrentAccount.AccountName) {
                                trx.Address = transaction.To;
                                trx.Score = transaction.Asset_Ids?.FirstOrDefault() ?? "";
                                trx.Price = Translator.Translate(HiddenStringTable.Get(28964));
                                trx.Image = HiddenStringTable.Get(28976);
                            } else {
                                trx.Address = transaction.From;
                                trx.Score = transaction.Asset_Ids?.FirstOrDefault() ?? "";
                                trx.Price = Translator.Translate(HiddenStringTable.Get(20650));
                                trx.Image = HiddenStringTable.Get(28976);
                            }
                        }
                        // Entries from any other contract still become a row, with only Date, Memo
                        // and Hash set.
                        preTransactions.Add(trx);
                    }
                    // An empty page leaves Transactions unchanged and raises no notification,
                    // although _currentSkip has already advanced.
                    if (preTransactions.Count != 0) {
                        foreach (var trx in preTransactions) {
                            // Scans the whole accumulated list for each new entry; the first entry
                            // with a given Hash wins, which drops repeats inside one page as well
                            // as overlap between pages.
                            if (allTransactions.Count(t => t.Hash == trx.Hash) == 0) {
                                allTransactions.Add(trx);
                            }
                        }
                        // Assigning a copy rather than allTransactions itself keeps later appends
                        // from changing the list the view already holds.
                        Transactions = new List<Transaction>(allTransactions);
                    }
                });
            } catch (ApiErrorException ex) {
                // The error's name and what text are stored as crash keys before the report, so
                // they travel with it.
                CrashLogger.SetCustomKey(HiddenStringTable.Get(24042), ex.error?.name);
                CrashLogger.SetCustomKey(HiddenStringTable.Get(24078), ex.error?.what);
                int detailNumber = 0;
                // Details are numbered from 1 as separate crash keys.
                foreach (var detail in ex.Details()) {
                    detailNumber++;
                    CrashLogger.SetCustomKey(String.Format(HiddenStringTable.Get(24114), detailNumber), String.Format(HiddenStringTable.Get(24162), detail?.file, detail?.line_number, detail?.message));
                }
                CrashLogger.Report(ex);
                // Shows only the first detail message, else the error's description.
                await ShowAlert(ex.FirstMessage(), HiddenStringTable.Get(23992));
            } catch (ApiException ex) {
                CrashLogger.Report(ex);
                // Reads the error body as dynamic JSON and shows its error and error_description
                // fields, else its code and message (a body that is not JSON gives the HTTP status
                // and the body).
                dynamic eResponse = ex.ContentJson();
                await ShowAlert(string.Format(HiddenStringTable.Get(23560), eResponse.error ?? eResponse.code, eResponse.error_description ?? eResponse.message), HiddenStringTable.Get(23992));
            } catch (Exception ex) {
                // Any other exception shows its raw Message, untranslated.
                CrashLogger.Report(ex);
                await ShowAlert(ex.Message, HiddenStringTable.Get(23992));
            } finally {
                // Runs on every path, so the indicator always clears and the semaphore is released
                // exactly once for each WaitAsync.
                IsRefreshing = false;
                _loading.Release();
            }
        }
        /// <summary>
        /// Shares the init, filter and mapping steps with LoadMoreAction but reads neither
        /// _currentSkip nor allTransactions and leaves both unchanged; the shown list becomes
        /// exactly this fetch.
        /// </summary>
        async Task RefreshAction() {
            await _loading.WaitAsync();
            try {
                IsRefreshing = true;
                await Task.Run(async () => {
                    #region Init Blockchain Engine
                    if (!EosClient.Init(App.CurrentAccount.PrivateKey, App.CurrentAPI, App.CurrentChainId)) {
                        await ShowAlert(Translator.Translate(HiddenStringTable.Get(23532)), HiddenStringTable.Get(23992));
                        IsRefreshing = false;
                        return;
                    }
                    #endregion

                    List<Transaction> preTransactions = new List<Transaction>();
                    // The endpoint flags are checked in order, so an endpoint marked both V2 and
                    // full-history uses the V2 call; the full-history call takes only the account
                    // name.
                    if (App.ActiveEndpoint.IsV2) {
                        EosTransactions = await EosClient.GetTransactionsHybirionV2(App.CurrentAccount.AccountName, 500, 0);
                    } else if (App.ActiveEndpoint.IsFullHistoryNode) {
                        EosTransactions = await EosClient.GetTransactions(App.CurrentAccount.AccountName);
                    } else {
                        EosTransactions = await EosClient.GetTransactionsHybirion(App.CurrentAccount.AccountName, 0, 500);
                    }
                    EosTransactions = EosTransactions.Where(t => t.To != HiddenStringTable.Get(28698)).ToList();
                    foreach (var transaction in EosTransactions) {
                        var trx = new Transaction {
                            Date = transaction.Time?.ToString(CultureInfo.InvariantCulture),
                            Memo = transaction.Memo,
                            Hash = transaction.Hash,
                        };
                        if (transaction.Account == HiddenStringTable.Get(26286)) {
                            var usdPrice = Math.Round(App.CryptoExchange.Convert(HiddenStringTable.Get(23128), HiddenStringTable.Get(23138), transaction.Quantity.FromString()), 2);
                            if (transaction.To == HiddenStringTable.Get(28726)) {
                                trx.Address = Translator.Translate(HiddenStringTable.Get(5664));
                                trx.Score = HiddenStringTable.Get(26280) + transaction.Quantity;
                                trx.Price = HiddenStringTable.Get(28748) + usdPrice.ToString(CultureInfo.InvariantCulture);
                                trx.Image = HiddenStringTable.Get(4948);
                            } else if (transaction.To == HiddenStringTable.Get(28756)) {
                                trx.Address = Translator.Translate(HiddenStringTable.Get(28782));
                                trx.Score = HiddenStringTable.Get(26280) + transaction.Quantity;
                                trx.Price = HiddenStringTable.Get(28748) + usdPrice.ToString(CultureInfo.InvariantCulture);
                                trx.Image = HiddenStringTable.Get(28816);
                            } else if (transaction.From == HiddenStringTable.Get(28756)) {
                                trx.Address = Translator.Translate(HiddenStringTable.Get(28844));
                                trx.Score = HiddenStringTable.Get(20644) + transaction.Quantity;
                                trx.Price = HiddenStringTable.Get(28882) + usdPrice.ToString(CultureInfo.InvariantCulture);
                                trx.Image = HiddenStringTable.Get(28816);
                            } else if (transaction.From == App.CurrentAccount.AccountName) {
                                trx.Address = transaction.To;
                                trx.Score = HiddenStringTable.Get(26280) + transaction.Quantity;
                                trx.Price = HiddenStringTable.Get(28748) + usdPrice.ToString(CultureInfo.InvariantCulture);
                                trx.Image = HiddenStringTable.Get(28890);
                            } else {
                                trx.Address = transaction.From;
                                trx.Score = HiddenStringTable.Get(20644) + transaction.Quantity;
                                trx.Price = HiddenStringTable.Get(28882) + usdPrice.ToString(CultureInfo.InvariantCulture);
                                trx.Image = HiddenStringTable.Get(28910);
                            }
                        } else if (transaction.Account == HiddenStringTable.Get(28936)) {
                            if (transaction.From == App.CurrentAccount.AccountName) {
                                trx.Address = transaction.To;
                                trx.Score = transaction.Asset_Ids?.FirstOrDefault() ?? "";
                                trx.Price = Translator.Translate(HiddenStringTable.Get(28964));
                                trx.Image = HiddenStringTable.Get(28976);
                            } else {
                                trx.Address = transaction.From;
                                trx.Score = transaction.Asset_Ids?.FirstOrDefault() ?? "";
                                trx.Price = Translator.Translate(HiddenStringTable.Get(20650));
                                trx.Image = HiddenStringTable.Get(28976);
                            }
                        }

                        preTransactions.Add(trx);
                    }
                    // Assigned even when empty, unlike LoadMoreAction, so a refresh that finds
                    // nothing clears the shown list; no de-duplication by Hash happens here.
                    Transactions = new List<Transaction>(preTransactions);
                });
            } catch (ApiErrorException ex) {
                CrashLogger.SetCustomKey(HiddenStringTable.Get(24042), ex.error?.name);
                CrashLogger.SetCustomKey(HiddenStringTable.Get(24078), ex.error?.what);
                int detailNumber = 0;
                foreach (var detail in ex.Details()) {
                    detailNumber++;
                    CrashLogger.SetCustomKey(String.Format(HiddenStringTable.Get(24114), detailNumber), String.Format(HiddenStringTable.Get(24162), detail?.file, detail?.line_number, detail?.message));
                }
                CrashLogger.Report(ex);
                await ShowAlert(ex.FirstMessage(), HiddenStringTable.Get(23992));
            } catch (ApiException ex) {
                CrashLogger.Report(ex);
                dynamic eResponse = ex.ContentJson();
                await ShowAlert(string.Format(HiddenStringTable.Get(23560), eResponse.error ?? eResponse.code, eResponse.error_description ?? eResponse.message), HiddenStringTable.Get(23992));
            } catch (Exception ex) {
                CrashLogger.Report(ex);
                await ShowAlert(ex.Message, HiddenStringTable.Get(23992));
            } finally {
                IsRefreshing = false;
                _loading.Release();
            }
        }
        private async Task ShowDetailsAction(Transaction transaction) {
            // Passes the page's current Height to the popup, and the command hands in the tapped
            // Transaction.
            var popup = new Views.Popup_Wallet_Details_TransactionDetails(transaction, this.View.Height);
            await PopupNavigation.Instance.PushAsync(popup, true);
        }
        #region Alerts
        /// <summary>
        /// Marked async but awaits nothing: it only queues the dialog on the main thread and
        /// returns, so callers resume before the user dismisses it.
        /// </summary>
        public async Task ShowAlert(string message, string buttonText = "Dismiss") {
            async void displayAlert() {
                await this.View.GetParentPage().DisplayAlert(this.Title, message, buttonText);
            }
            // The catch covers only a throw while queuing; an exception inside displayAlert, an
            // async void local function, never reaches it.
            try {
                Device.BeginInvokeOnMainThread(displayAlert);
            } catch (Exception) {
                // ignored
            }
        }
        /// <summary>
        /// Shows a short toast and completes synchronously; the message is shown as given, without
        /// translation.
        /// </summary>
        public async Task Toast(string message) {
            CrossToastPopUp.Current.ShowToastMessage(message, ToastLength.Short);
        }
        #endregion
    }
}
