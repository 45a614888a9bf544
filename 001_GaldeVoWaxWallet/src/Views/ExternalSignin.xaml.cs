/*
 * Code-behind for a Xamarin.Forms page that offers account creation or import. Each time it
 * appears, it fades in its logo, span and buttons, checks connectivity and updates, and stores the
 * active endpoint in App.ActiveEndpoint. Its handlers open popups sized by the page height, and
 * the back button closes the main window.
 */
using System;
using System.Diagnostics;
using GaldeVo.WaxWallet.Enums;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExternalSignin
    {
        private ExternalSigninViewModel ViewModel { get; set; }

        public ExternalSignin()
        {
            InitializeComponent();
            ViewModel = new ExternalSigninViewModel(this);
            BindingContext = ViewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            //animation
            ImgLogo.FadeTo(0, 0);
            Span.FadeTo(0, 0);
            await Buttons.FadeTo(0, 0);
            
            // The fade-ins are not awaited, so the internet, update and endpoint checks below run
            // while the animation plays.
            ImgLogo.FadeTo(1, 1000);
            Span.FadeTo(1, 1000);
            Buttons.FadeTo(1, 1000);

            //Check Internet
            await InternetStatusHelper.CheckInternet(this);

            //Check Update
            await UpdateHelper.CheckUpdate(this);

            //Get Active Endpoint
            App.ActiveEndpoint = await InternetStatusHelper.GetActiveEndpoint(this);

        }

        private void Create_New_Account_Clicked(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PushAsync(new Popup_CreateAccountList(false, Height));
        }

        private void Import_Account_Clicked(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PushAsync(new Popup_ImportAccountList(Height, ImportType.New));
        }

        protected override bool OnBackButtonPressed()
        {
            var currentProcess = Process.GetCurrentProcess();
            currentProcess.CloseMainWindow();
            // Returning true marks the back press as handled, so the page itself is not popped.
            return true;
        }
    }
}
