/*
 * Shows a popup of account import options and, when one is tapped, closes itself and opens the
 * next page: PIN setup for a new import, otherwise the account import page using the current
 * account's PIN. The import type passed to the constructor picks between these two paths.
 */
using GaldeVo.WaxWallet.ViewModels;
using GaldeVo.WaxWallet.Helpers;
using Rg.Plugins.Popup.Extensions;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Elements;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Popup_ImportAccountList : PopupPage
    {
        /// <summary>
        /// The height only sets the list's top margin; the default 800 gives 800 / 1.74 ≈ 459.8.
        /// </summary>
        public Popup_ImportAccountList(double height = 800, Enums.ImportType importType = Enums.ImportType.New)
        {
            InitializeComponent();
            BindingContext = new ImportAccountListViewModel(this);
            popupModalStack.Margin = new Thickness(0, height/1.74, 0, 0);
            this.importType = importType;
        }

        protected override bool OnBackgroundClicked()
        {
            // Removes the top popup from the popup stack before the base background handling runs.
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            return base.OnBackgroundClicked();
        }

        private void importOptions_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var option = (AccountOption) e.Item;
            // The popup is popped before the page is pushed.
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();

            if(importType == Enums.ImportType.New)
            {
                Navigation.PushAsync(new SetaPin(false, option, true, false), true);
            }
            else
            {
                // This branch ignores the tapped option and builds a fixed Normal Wax option
                // instead.
                var pin = App.CurrentAccount.Pin;
                Navigation.PushAsync(new ImportAccount(new AccountOption {
                        AccountType = Enums.AccountType.Normal,
                        BlockChainType = Enums.BlockChainType.Wax,
                        Image = ""
                }, pin, Enums.ImportType.Existing), true);
            }
        }
        private readonly Enums.ImportType importType;
    }
}
