using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using GaldeVo.WaxWallet.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Popup_TransferNft_CompleteMessage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Page the popup was opened from; its navigation stack holds the two transfer screens that
        /// OK closes after the popup.
        /// </summary>
        public Page Parent { get; set; }

        public Popup_TransferNft_CompleteMessage(Page page)
        {
            InitializeComponent();
            Parent = page;
        }

        async void okBtn_Clicked(object sender, EventArgs e)
        {
            // The popup must go first, since it sits above the modal stack.
            await PopupNavigation.Instance.PopAsync();
            // Called twice to close both transfer screens. Parent leaves the modal stack with the
            // first pop, so the second goes through the main page's navigation.
            await Parent.Navigation.PopModalAsync();
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }
    }
}
