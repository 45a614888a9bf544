/*
 * Shows the app's current language and lets the user switch between English and Arabic from a
 * popup menu. The constructor reads the app's language code to set the displayed name and the
 * right-to-left flag, then binds the popup to the list of languages other than the current one.
 * The command opens the popup next to the tapped view. Picking an item asks for confirmation
 * before the app-wide language and direction are updated and the main window is closed.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.ViewModels.Core;
using Xam.Plugin;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ViewModels

{
    public class Home_Settings_ViewModel : BaseViewModel

    {
        #region Fields

        private PopupMenuViewModel _viewModel;

        /// <summary>
        /// Its BindingContext is ViewModel, so the ItemsSource binding names a list property on
        /// PopupMenuViewModel, not on this class.
        /// </summary>
        public Xam.Plugin.PopupMenu Popup;
        private readonly ITranslator Translator;
        private string _currentLanguage;
        #endregion

        #region Properties


        public PopupMenuViewModel ViewModel
        {
            get => _viewModel;
            set => _viewModel = value;
        }

        public string CurrentLanguage
        {
            get => _currentLanguage;
            set
            {
                _currentLanguage = value;
                RaisePropertyChanged(nameof(CurrentLanguage));
            }
        }

        #endregion

        #region Commands

        private readonly Command _languagesCommand;
        public Command LanguagesCommand => _languagesCommand;

        #endregion

        #region Constructors

        public Home_Settings_ViewModel(Page page) : base(page)
        {
            // Language codes other than "en" and "ar-EG" match no case below, so CurrentLanguage
            // stays empty and IsRTL keeps its earlier value.
            _currentLanguage = "";
            Translator = DependencyService.Get<ITranslator>();

            switch (((App)Application.Current).Language)
            {
                case "en":
                    CurrentLanguage = Translator.Translate("English");
                    ((App)Application.Current).IsRTL = false;
                    break;
                case "ar-EG":
                    CurrentLanguage = Translator.Translate("Arabic");
                    ((App)Application.Current).IsRTL = true;
                    break;
            }
            

            ViewModel = new PopupMenuViewModel(page);

            Popup = new Xam.Plugin.PopupMenu
            {
                BindingContext = this.ViewModel
            };

            // The bound list leaves out the current language, so the popup only offers a switch.
            // For any other code no binding is set and the popup gets no items.
            if (((App)Application.Current).Language == "en")
            {
                Popup.SetBinding(PopupMenu.ItemsSourceProperty, nameof(ViewModel.LanguagesWithoutEnglishList));

            }
            else if (((App)Application.Current).Language == "ar-EG")
            {
                Popup.SetBinding(PopupMenu.ItemsSourceProperty, nameof(ViewModel.LanguagesWithoutArabicList));
            }

            Popup.OnItemSelected += async item => { await Popup_OnItemSelected(item); };
            _languagesCommand = new Command(sender =>
            {
                // The command parameter is the anchor view. A parameter that is not a View is
                // passed on as null.
                Popup?.ShowPopup(sender as Xamarin.Forms.View);
            });
        }

        private async System.Threading.Tasks.Task Popup_OnItemSelected(string item)
        {
            // Answering No leaves the language, CurrentLanguage and IsRTL unchanged.
            bool allowToPerfAction = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Translator.Translate("Languages"),
                       Translator.Translate("Do you want to change the language of application?"),
                       Translator.Translate("Yes"), Translator.Translate("No"));

            if (allowToPerfAction == true)
            {
                // The item is matched against translated names, so the popup lists must hold
                // strings from the same translator. An item that matches neither name does
                // nothing.
                if (item == Translator.Translate("English"))
                {
                    ((App)Application.Current).Language = "en";
                    this.CurrentLanguage = Translator.Translate("English");
                    ((App)Application.Current).IsRTL = false;
                    // Language and IsRTL are set before the window closes, so the new values are
                    // already in place when it does.
                    Process.GetCurrentProcess().CloseMainWindow();
                }
                else if (item == Translator.Translate("Arabic"))
                {
                    ((App)Application.Current).Language = "ar-EG";
                    this.CurrentLanguage = Translator.Translate("Arabic");
                    ((App)Application.Current).IsRTL = true;
                    Process.GetCurrentProcess().CloseMainWindow();
                }
            }
           
        }

        #endregion



    }

}
