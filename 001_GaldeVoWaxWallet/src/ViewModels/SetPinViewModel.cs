/*
 * Runs the PIN screen, either to create a PIN on first run or to unlock the app with an existing
 * one. When not on first run, the constructor starts a fingerprint prompt; a passing fingerprint,
 * a matching PIN or a finished external login then navigates by Redirect. Redirect picks Splash,
 * the key management page, or, for KeyDetail, sets the static IsAuthenticated flag and closes the
 * modal this screen sits in. On first run the entered digits go to ConfirmPin instead of being
 * checked. Each new instance resets IsAuthenticated to false.
 */
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Views;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xam.Plugin;
using GaldeVo.WaxWallet.Enums;

namespace GaldeVo.WaxWallet.ViewModels
{
    /// <summary>
    /// Pin, IsBusy, ClearAll, Toast, ShowAlert, _page, IsCreate and AccountOption are used here but
    /// declared in PinViewModel, whose constructor receives the page.
    /// </summary>
    public class SetPinViewModel : PinViewModel
    {
        #region Private Variables 
        private string _title;

        private string _pinTitle;

        private string _locTitle;

        private string _locPinTitle;

        private bool _isFirstRun;

        private RedirectTo _redirect;

        private string _imageFingerprint;

        private bool _isClearAppVisible;

        private bool _isVisibleFingerprint;

        private ICommand _useFingerprintCommand;

        private bool _isExternalAuth;

        private string _externalAuthType;

        private string _externalAuthImage;

        private Account account;

        private ICommand _complateAuthCommand;

        private PopupMenu popupMenu;

        private PopupMenuViewModel popupMenuViewModel;

        private ICommand _clearAppCommand;

        private ICommand _backCommand;

        private readonly Views.SetaPin SetPinWindow;

        /// <summary>
        /// Static, so one value is shared by every instance; the KeyDetail path sets it just before
        /// popping the modal, which lets code outside this screen read the result after it closes.
        /// </summary>
        private static bool isAuthenticated = false;


        private bool _isOneClick;

        #endregion

        #region Public Variables 

        public bool IsFirstRun
        {
            get => _isFirstRun;
            set => _isFirstRun = value;
        }

        public RedirectTo Redirect
        {
            get => _redirect;
            set => _redirect = value;
        }

        /// <summary>
        /// Holds a translation key such as "title_enter_pin", not display text; it also raises
        /// LocTitle because LocTitle is computed from it.
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                RaisePropertyChanged(nameof(Title));
                RaisePropertyChanged(nameof(LocTitle));
            }
        }

        public string PinTitle
        {
            get => _pinTitle;
            set
            {
                _pinTitle = value;
                RaisePropertyChanged(nameof(PinTitle));
                RaisePropertyChanged(nameof(LocPinTitle));
            }
        }

        /// <summary>
        /// The getter translates the Title key on every read and never reads _locTitle, so the
        /// setter only notifies.
        /// </summary>
        public string LocTitle
        {
            get => Translator.Translate( Title);
            set
            {
                _locTitle = value;
                RaisePropertyChanged(nameof(LocTitle));
            }
        }

        /// <summary>
        /// Same pattern as LocTitle: the read value is always the translation of PinTitle.
        /// </summary>
        public string LocPinTitle
        {
            get => Translator.Translate(PinTitle);
            set
            {
                _locPinTitle = value;
                RaisePropertyChanged(nameof(LocPinTitle));
            }
        }

        public string ImageFingerprint
        {
            get => _imageFingerprint;
            set
            {
                _imageFingerprint = value;
                RaisePropertyChanged(nameof(ImageFingerprint));
            }
        }

        /// <summary>
        /// Raises no PropertyChanged, unlike ImageFingerprint; the constructor sets it once.
        /// </summary>
        public bool IsClearAppVisible
        {
            get => _isClearAppVisible;
            set
            {
                _isClearAppVisible = value;
            }
        }

        public bool IsVisibleFingerprint
        {
            get => _isVisibleFingerprint;
            set
            {
                _isVisibleFingerprint = value;
                RaisePropertyChanged(nameof(IsVisibleFingerprint));
            }
        }

        public ICommand UseFingerprintCommand
        {
            get => _useFingerprintCommand;
            set
            {
                _useFingerprintCommand = value;
            }
        }

        public bool IsExternalAuth
        {
            get => _isExternalAuth;
            set
            {
                _isExternalAuth = value;
            }
        }

        public string ExternalAuthType
        {
            get => _externalAuthType;
            set
            {
                _externalAuthType = value;
            }
        }

        public string ExternalAuthImage
        {
            get => _externalAuthImage;
            set
            {
                _externalAuthImage = value;
            }
        }

        public Account ExternalAuthAccount
        {
            get => account;
            set
            {
                account = value;
            }
        }

        public ICommand ComplateAuthCommand
        {
            get => _complateAuthCommand;
            set
            {
                _complateAuthCommand = value;
            }
        }

        public PopupMenu PopupMenu
        {
            get => popupMenu;
            set
            {
                popupMenu = value;
            }
        }

        public PopupMenuViewModel PopupMenuViewModel
        {
            get => popupMenuViewModel;
            set
            {
                popupMenuViewModel = value;
            }
        }

        public ICommand ClearAppCommand
        {
            get => _clearAppCommand;
            set
            {
                _clearAppCommand = value;
            }
        }

        public ICommand BackCommand
        {
            get => _backCommand;
            set
            {
                _backCommand = value;
            }
        }

        public Views.SetaPin SetPinPage => SetPinWindow;

        /// <summary>
        /// Static wrapper over isAuthenticated, readable without an instance.
        /// </summary>
        public static bool IsAuthenticated
        {
            get => isAuthenticated;
            set
            {
                isAuthenticated = value;
            }
        }

        public bool IsOneClick
        {
            get => _isOneClick;
            set
            {
                _isOneClick = value;
            }
        }

        public ITranslator Translator
        {
            get => _translator;
            set
            {
                _translator = value;
            }
        }

        private Helpers.ITranslator _translator;

        Home_Settings_KeyManagement_Details_ViewModel KeyManagement_Details_ViewModel;

        #endregion

        #region Constructors

        /// <summary>
        /// redirect defaults to Splash; keyManagementDetailsViewModel is only stored in a field.
        /// </summary>
        public SetPinViewModel(Views.SetaPin page, bool isFirstRun, RedirectTo redirect = RedirectTo.Splash, Home_Settings_KeyManagement_Details_ViewModel keyManagementDetailsViewModel = null) : base(page)
        {
            IsFirstRun = isFirstRun;
            Redirect = redirect;

            KeyManagement_Details_ViewModel = keyManagementDetailsViewModel;

            ClearAppCommand = new Command(sender =>
            {
                ClearAppAction(sender);
            });

            BackCommand = new Command(() =>
            {
                BackAction();
            });

            // The async lambda awaits ComplateAuthAction, so its navigation finishes inside the
            // command's handler.
            ComplateAuthCommand = new Command(async () =>
            {
                await ComplateAuthAction();
            });

            UseFingerprintCommand = new Command(async () =>
            {
                await UseFingerprint();
            });

            // The popup menu gets its own view model, and its items are bound by name to
            // PopupMenuViewModel.ClearAppItems.
            PopupMenuViewModel = new PopupMenuViewModel(page);

            PopupMenu = new PopupMenu() { BindingContext = PopupMenuViewModel };

            // The binding path is a property name on PopupMenuViewModel, resolved through the
            // BindingContext set just above.
            PopupMenu.SetBinding(PopupMenu.ItemsSourceProperty, nameof(PopupMenuViewModel.ClearAppItems));

            // Choosing any menu item opens the clear-all warning dialog.
            PopupMenu.OnItemSelected += Popup_OnItemSelected;

            if (IsFirstRun)
            {
                IsClearAppVisible = false;
                IsVisibleFingerprint = false;
                Title = "create_pin_code_title";
                PinTitle = "text_create_pin_code";
            }
            else
            {
                // The clear-app option is offered only when the app's main page is Splash at the
                // moment this view model is built.
                bool isSplash = Application.Current.MainPage is Splash;

                IsClearAppVisible = isSplash;
                Title = "title_enter_pin";
                PinTitle = "text_enter_pin";

                // Not awaited: the constructor returns while the fingerprint prompt is still
                // pending, and UseFingerprint handles its own exceptions.
                UseFingerprint();
            }
            SetPinWindow = page;

            // Starts each screen unauthenticated so an earlier true value is not reused.
            IsAuthenticated = false;

            Translator = DependencyService.Get<ITranslator>();
            
        }

        /// <summary>
        /// Checks sensor availability first; on first run, or with no sensor, the fingerprint
        /// button is hidden and the PIN pad is the only way in. ImageFingerprint moves from
        /// "finger_print_active" while waiting to "finger_print" on success or "timeout" on
        /// failure.
        /// </summary>
        private async Task UseFingerprint()
        {
            try
            {
                bool isAvailable = await CrossFingerprint.Current.IsAvailableAsync();

                //If is first run disable bio auth
                if (!IsFirstRun && isAvailable)
                {
                    ImageFingerprint = "finger_print_active";

                    IsVisibleFingerprint = true;

                    // UseDialog = false asks the plugin for no dialog of its own, and the cancel
                    // title is given as a translation key.
                    var conf = new AuthenticationRequestConfiguration(nameof(SetPinViewModel))
                    {
                        CancelTitle = "cancel_button",
                        UseDialog = false
                    };

                    var auth = await CrossFingerprint.Current.AuthenticateAsync(conf);

                    if (auth.Authenticated)
                    {
                        ImageFingerprint = "finger_print";
                        // Pauses 400 ms after switching the image, before any navigation starts.
                        await Task.Delay(400);

                        // Only three Redirect values navigate; any other leaves the screen open
                        // even after a passing fingerprint.
                        if (Redirect == RedirectTo.Splash)
                            await _page.Navigation.PushAsync(new Splash(), true);

                        else if (Redirect == RedirectTo.KeyManagement)
                            await _page.Navigation.PushAsync(new Home_Settings_KeyManagement(), true);

                        else if (Redirect == RedirectTo.KeyDetail)
                        {
                            IsAuthenticated = true;

                            await _page.Navigation.PopModalAsync();
                        }
                    }
                    else
                    {
                        // A failed or cancelled scan only changes the icon, so the user can still
                        // type the PIN.
                        ImageFingerprint = "timeout";
                    }
                }
                else
                {
                    IsVisibleFingerprint = false;
                }
            }
            catch (Exception ex)
            {
                // Errors from the sensor or from navigation are reported and shown as an alert
                // instead of propagating.
                CrashLogger.Report(ex);
                await ShowAlert(ex.Message);
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Runs with the loader shown; IsBusy is cleared after the try/catch, so it resets on both
        /// success and error.
        /// </summary>
        protected override async Task ProcessPin()
        {
            //Show Loader
            IsBusy = true;

            try
            {
                if (IsFirstRun)
                {
                    // On first run there is no stored PIN to compare against; the digits and
                    // options go to ConfirmPin to be entered again.
                    await SetPinPage.Navigation.PushAsync(new ConfirmPin(IsCreate, Pin, AccountOption, IsOneClick), true);
                }
                else
                {
                    Page switchPage;

                    // The target page is chosen before the PIN is checked, with Splash as the
                    // fallback for any other Redirect value.
                    switch (Redirect)
                    {
                        case RedirectTo.KeyManagement:
                            switchPage = new Home_Settings_KeyManagement();
                            break;

                        case RedirectTo.KeyDetail:
                            switchPage = new Home_Settings_KeyManagement_Details(App.CurrentAccount);
                            break;

                        default:
                            switchPage = new Splash();
                            break;
                    }

                    // Concatenates the digits with no separator, e.g. entered 1, 2, 3, 4 gives
                    // "1234", the form IsSecuredPin receives.
                    string key = string.Join("", Pin);

                    // The entered PIN is never compared directly, only hashed the way the stored
                    // SecuredPin was. A mismatch leaves the user on this screen.
                    if (App.CurrentAccount.IsSecuredPin(key))
                    {
                        // KeyDetail returns to the caller by closing the modal instead of pushing
                        // a new details page.
                        if (Redirect == RedirectTo.KeyDetail)
                        {
                            IsAuthenticated = true;

                            await SetPinPage.Navigation.PopModalAsync();
                        }
                        else
                        {
                            await SetPinPage.Navigation.PushAsync(switchPage, true);
                        }
                    }
                    else
                    {
                        //Clear input on validation error
                        ClearAll();
                        // Clearing the digits first lets the user retry at once; the toast text is
                        // translated from a key.
                        await Toast(Translator.Translate("title_enter_pin_invalid"));
                    }

                }
            }
            catch (Exception ex)
            {
                // The catch does not rethrow, so the IsBusy = false below still runs and the
                // loader hides.
                CrashLogger.Report(ex);
                await ShowAlert(ex.Message);
            }

            //Hide Loader
            IsBusy = false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The sender is used as the popup's anchor; if it is not a View the cast yields null.
        /// </summary>
        private void ClearAppAction(object sender)
        {
            PopupMenu?.ShowPopup(sender as View);
        }

        /// <summary>
        /// The selected item string is not inspected, so every item shows the same warning with yes
        /// and cancel buttons.
        /// </summary>
        private async void Popup_OnItemSelected(string item)
        {
            await _page.DisplayAlert(Translator.Translate("title_warning"), Translator.Translate("warning_before_clear_all"), Translator.Translate("clear_all_confirm_yes"), Translator.Translate("clear_all_confirm_cancel"));
        }

        /// <summary>
        /// Uses the same Redirect mapping as ProcessPin, but navigates only when IsExternalAuth is
        /// true; otherwise the command does nothing.
        /// </summary>
        private async Task ComplateAuthAction()
        {
            Page switchPage;

            switch (Redirect)
            {
                case RedirectTo.KeyManagement:
                    switchPage = new Home_Settings_KeyManagement();
                    break;

                case RedirectTo.KeyDetail:
                    switchPage = new Home_Settings_KeyManagement_Details(App.CurrentAccount);
                    break;

                default:
                    switchPage = new Splash();
                    break;
            }

            if (IsExternalAuth)
            {
                if (Redirect == RedirectTo.KeyDetail)
                {
                    IsAuthenticated = true;

                    await SetPinPage.Navigation.PopModalAsync();
                }
                else
                {
                    await SetPinPage.Navigation.PushAsync(switchPage, true);
                }
            }
        }

        /// <summary>
        /// On first run, or when this screen was opened from inside the app, Back pops a page. An
        /// unlock at startup (not first run, Redirect Splash) instead closes the process's main
        /// window.
        /// </summary>
        private void BackAction()
        {
            if (IsFirstRun || Redirect != RedirectTo.Splash)
            {
                // KeyManagement pops through this page's own navigation; the other cases pop
                // through the main page's. Neither PopAsync is awaited.
                if (Redirect == RedirectTo.KeyManagement)
                {
                    _page.Navigation.PopAsync();
                }
                else
                {
                    Application.Current.MainPage.Navigation.PopAsync();
                }
            }
            else
            {
                System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
            }

            
        }

        #endregion
    }
}
