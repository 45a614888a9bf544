/*
 * Shows a popup for picking a wallet account. Tapping a list item passes that Wallet to the view
 * model's ChangeAccountCommand, while the import button closes this popup and opens the
 * import-account popup in its place. The view model is built from the page passed in and serves as
 * the binding context.
 */
using System;
using GaldeVo.WaxWallet.Enums;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Popup_Home_SelectAccount : PopupPage
    {
        Page MainPage;

        Popup_Home_SelectAccount_ViewModel ViewModel;

        public Popup_Home_SelectAccount(Page mainPage, double height=800)
        {
            InitializeComponent();

            // Top margin is half the given height, so the default 800 gives 400 and pushes the
            // content down.
            popupModalStack.Margin = new Thickness(0,height/2,0,0);
            this.MainPage= mainPage;
            ViewModel = new Popup_Home_SelectAccount_ViewModel(this.MainPage);
            this.BindingContext = ViewModel;
            TapGestureRecognizer gestureImport= new TapGestureRecognizer();
            gestureImport.Tapped += (s, e) =>
            {
                
                // Popping first makes the import popup replace this one instead of stacking on it.
                PopupNavigation.Instance.PopAsync(true);
                PopupNavigation.Instance.PushAsync(new Popup_ImportAccountList(this.Height, ImportType.Existing),true);
            };
            importBtn.GestureRecognizers.Add(gestureImport);
        }

        protected override bool OnBackgroundClicked()
        {
            PopupNavigation.Instance.PopAsync(true);

            return base.OnBackgroundClicked();
        }
        private void accountsList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Assumes every list item is a Wallet; any other item type throws on this cast.
            var account = (Wallet)e.Item;
            this.ViewModel.ChangeAccountCommand.Execute(account);
        }

        private void OnImport(object s, EventArgs e)
        {
            // Same replace-with-import sequence as the constructor's tap handler, sized from this
            // popup's current Height.
            PopupNavigation.Instance.PopAsync(true);
            PopupNavigation.Instance.PushAsync(new Popup_ImportAccountList(this.Height, ImportType.Existing), true);
        }
    }
}
