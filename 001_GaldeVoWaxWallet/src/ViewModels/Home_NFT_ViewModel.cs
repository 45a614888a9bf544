/*
 * Loads the NFT assets owned by the current account and exposes them to the view, along with a
 * refreshing flag and an empty check. The constructor starts a refresh at once through
 * RefreshCommand. The refresh runs the fetch on a worker task and swaps in the new list on
 * success. Failures go to the crash logger and an alert, and the flag is cleared afterwards.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.NFT.AtomicAssets;
using GaldeVo.WaxWallet.NFT.AtomicAssets.Dtos;
using GaldeVo.WaxWallet.ViewModels.Core;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ViewModels
{
    public class Home_NFT_ViewModel: BaseViewModel
    {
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

        private List<AssetDto> _assets;
        /// <summary>
        /// The setter raises no change notification, so RefreshAction raises Assets and HasItems
        /// itself after replacing the list.
        /// </summary>
        public List<AssetDto> Assets
        { 
            get => _assets; 
            set => _assets = value; 
        }

        public ICommand RefreshCommand { get; set; }
        public ITranslator Translator { get; set; }

        /// <summary>
        /// Returns false both for a list not yet loaded (null) and for an empty one.
        /// </summary>
        public bool HasItems
        {
            get
            {
                if (this.Assets == null)
                    return false;
                return this.Assets.Count > 0;
            }
        }

        public Home_NFT_ViewModel(Page page) : base(page)
        {
            RefreshCommand = new Command(async () => await RefreshAction());
            // The first load starts here, before Translator is assigned, so that assignment can
            // happen while the fetch is still running.
            RefreshCommand.Execute(null);

            Translator = DependencyService.Get<ITranslator>();
        }

        async Task RefreshAction()
        {
            this.IsRefreshing = true;
            await Task.Run(async () =>
            {
                try
                {
                    var result = await AtomicAssetsClient.GetAssetsByOwner(App.CurrentAccount.AccountName);
                    // An unsuccessful result leaves the previous Assets in place and raises no
                    // notifications.
                    if (result.Success)
                    {
                        this.Assets = result.Data;
                        this.RaisePropertyChanged(nameof(Assets));
                        this.RaisePropertyChanged(nameof(HasItems));
                    }
                }
                catch (Exception ex)
                {
                    CrashLogger.Report(ex);
                    await ShowAlert(ex.Message, "Error");
                }
                finally
                {
                    // Runs after success, failure and exception alike, so the refresh indicator is
                    // cleared in every case.
                    this.IsRefreshing = false;
                }
            });
        }
    }
}
