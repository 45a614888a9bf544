/*
 * Builds the confirm-and-send step of transaction creation around the caller's view model,
 * mirroring the layout for right-to-left languages, giving that model this step's title and
 * binding the page to it.
 */
using GaldeVo.WaxWallet.Common;
using GaldeVo.WaxWallet.ViewModels;
using EosSharp.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateTransaction_ConfirmAndSend : ContentPage
    {
        CreateTransactionViewModel ViewModel;
        ActivityIndicator activity;
        GaldeVo.WaxWallet.Elements.Textarea textArea;
        GaldeVo.WaxWallet.Elements.GradientButton confirmBtn;

        public CreateTransaction_ConfirmAndSend(CreateTransactionViewModel vm)
        {
            InitializeComponent();

            // IsRTL is read only here, so a later change to it does not flip a page already built.
            this.FlowDirection = ((App)App.Current).IsRTL ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            ViewModel = vm;

            // The title goes onto the view model, so anything else bound to this same instance
            // sees it too.
            ViewModel.HeadTitle = @"Confirm and Send"._t();
            BindingContext = ViewModel;
        }
    }
}
