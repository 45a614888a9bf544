/*
 * Backs a page that shows one account's name, blockchain type, public key and private key, and
 * offers a popup menu of actions on it. The constructor builds the popup before anything can set
 * PrivateIsVisible, because that setter rebinds the popup's item list to one of two lists on
 * PopupMenuViewModel. A menu choice is matched against translated labels and can open the
 * explorer, start deletion through a PIN page, hide the key, or remove the account after two
 * confirmations. Back clears the authentication flag and closes the modal page.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Plugin.Settings;
using Xam.Plugin;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Views;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels.Core;
using GaldeVo.WaxWallet.Enums;

namespace GaldeVo.WaxWallet.ViewModels
{
    public class Home_Settings_KeyManagement_Details_ViewModel : BaseViewModel
    {
        private PopupMenuViewModel _viewModel;
        public PopupMenuViewModel ViewModel
        {
            get { return _viewModel; }
            set { _viewModel = value; }
        }
        private AccountModel _selectedAccount;
        public AccountModel SelectedAccount
        {
            get { return _selectedAccount; }
            set { _selectedAccount = value; }
        }
        public PopupMenu Popup;

        ITranslator translator;

        /// <summary>
        /// When selectedAccount is null, the null-conditional reads below leave all four display
        /// strings null instead of throwing.
        /// </summary>
        public Home_Settings_KeyManagement_Details_ViewModel(Page page, AccountModel selectedAccount) : base(page)
        {
            translator = DependencyService.Get<ITranslator>();

            _backCommand = new Command(Back);
            // The tapped view arrives as sender so the popup can open at it; a sender that is not
            // a View becomes null through the as cast.
            _optionsCommand = new Command((sender) =>
            {
                Popup?.ShowPopup(sender as View);
            });

            ViewModel = new PopupMenuViewModel(page);
            Popup = new PopupMenu
            {
                BindingContext = ViewModel
            };
            // The menu starts with the hidden-key list. Showing the private key switches it to
            // the visible-key list, and hiding it switches it back.
            Popup.SetBinding(PopupMenu.ItemsSourceProperty, nameof(PopupMenuViewModel.KeyManagementPrivateHiden));

            // Popup_OnItemSelected catches its own exceptions, so this async lambda does not let a
            // failed action escape into the menu's event.
            Popup.OnItemSelected += async (string item) =>
            {
                await Popup_OnItemSelected(item);
            };

            // These plain setters raise no change notification, so a later assignment would not
            // reach views already bound to them.
            SelectedAccount = selectedAccount;
            Account = SelectedAccount?.AccountName;
            Blockchain = SelectedAccount?.BlockChainType.ToString();
            PublicKey = SelectedAccount?.PublicKey;
            PrivateKey = SelectedAccount?.PrivateKey;
        }

        /// <summary>
        /// Going through the property setter, not the field, also swaps the popup's item list.
        /// </summary>
        internal void ShowPrivateKey()
        {
            PrivateIsVisible = true;
        }

        internal void HidePrivateKey()
        {
            PrivateIsVisible = false;
        }


        private string _Blockchain;
        private string _Account;
        private string _PublicKey;
        private string _PrivateKey;
        private bool _PrivateIsVisible;

        public string Blockchain
        {
            get { return _Blockchain; }
            set { _Blockchain = value; }
        }

        public string Account
        {
            get { return _Account; }
            set { _Account = value; }
        }

        public string PublicKey
        {
            get { return _PublicKey; }
            set { _PublicKey = value; }
        }

        public string PrivateKey
        {
            get { return _PrivateKey; }
            set { _PrivateKey = value; }
        }

        /// <summary>
        /// Raises the change notification before rebinding the popup, and relies on Popup already
        /// existing, which the constructor ensures.
        /// </summary>
        public bool PrivateIsVisible
        {
            set
            {
                _PrivateIsVisible = value;
                RaisePropertyChanged("PrivateIsVisible");
                if (_PrivateIsVisible)
                    Popup.SetBinding(PopupMenu.ItemsSourceProperty, nameof(PopupMenuViewModel.KeyManagementPrivateVisible));
                else
                    Popup.SetBinding(PopupMenu.ItemsSourceProperty, nameof(PopupMenuViewModel.KeyManagementPrivateHiden));
                _PrivateIsVisible = false;
            }
            get { return _PrivateIsVisible; }
        }

        /// <summary>
        /// Each label is translated again on every selection, and the checks are separate ifs
        /// rather than else-ifs, so an item equal to several translations runs each matching
        /// branch.
        /// </summary>
        private async Task Popup_OnItemSelected(string item)
        {
            try
            {
                if (item == translator.Translate("GaldeVo"))
                {
                    // The address is the explorer base followed directly by the account name; with
                    // no selected account only the base is opened.
                    Device.OpenUri(new Uri(App.CurrentBlockchainExplorer + SelectedAccount?.AccountName));
                }

                if (item == translator.Translate("delete"))
                {
                    // Deletion continues on the PIN page, which receives RedirectTo.KeyDetail and
                    // this view model.
                    await App.Current.MainPage.Navigation.PushModalAsync(new SetaPin(false, null, false, false, RedirectTo.KeyDetail, this));
                }

                if (item == translator.Translate("HideKey"))
                {
                    PrivateIsVisible = false;
                    Popup.SetBinding(PopupMenu.ItemsSourceProperty, nameof(PopupMenuViewModel.KeyManagementPrivateHiden));
                }

                if (item == translator.Translate("removeAccountQuestion"))
                {
                    // Cancelling either of the two dialogs leaves the stored passcode and the
                    // database record untouched.
                    var confirmed = await App.Current.MainPage.DisplayAlert(translator.Translate("removeAccountQuestion"), translator.Translate("removeAccountDetailedQuestion"), translator.Translate("yes"), translator.Translate("cancel"));
                    if (confirmed)
                    {
                        var confirmedAgain = await App.Current.MainPage.DisplayAlert(translator.Translate("removeAccountWarning"), translator.Translate("removeAccountDetailedWarning"), translator.Translate("yes"), translator.Translate("cancel"));
                        if (confirmedAgain)
                        {
                            // The passcode entry's key is Settings.UserPasscodeKey formatted with
                            // the account ID, and it is removed before the database row.
                            Xamarin.Essentials.SecureStorage.Remove(string.Format(Settings.UserPasscodeKey, SelectedAccount.ID));
                            await App.Database.DeleteAccountAsync(SelectedAccount);
                            // Only reached after both the passcode removal and the database delete
                            // have finished.
                            System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a null SelectedAccount during removal, is reported and then
                // swallowed.
                CrashLogger.Report(ex);
            }
        }

        readonly Command _backCommand;
        public Command BackCommand
        {
            get { return _backCommand; }
        }

        readonly Command _optionsCommand;
        public Command OptionsCommand
        {
            get { return _optionsCommand; }
        }


        private void Back()
        {
            SetPinViewModel.IsAuthenticated = false;
            // PopModalAsync is not awaited, so Back returns before the page has closed.
            App.Current.MainPage.Navigation.PopModalAsync();
        }
    }
}
