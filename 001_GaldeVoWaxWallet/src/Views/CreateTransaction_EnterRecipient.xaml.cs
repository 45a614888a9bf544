using GaldeVo.WaxWallet.Elements;
using GaldeVo.WaxWallet.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateTransaction_EnterRecipient : ContentPage
    {
        CreateTransactionViewModel ViewModel { get; set; }
        public CreateTransaction_EnterRecipient(Models.Wallet wallet)
        {
            InitializeComponent();
            ViewModel  = new CreateTransactionViewModel(this);
            // HeadTitle holds a translation key, not display text.
            ViewModel.HeadTitle = "send_more";
            ViewModel.TokenName = wallet.Name;
            ViewModel.TokenImage = wallet.Image;
            ViewModel.TokenAmount = wallet.Balance;
            // Estimated price is the balance in USD from the price service, so a balance of 100 at
            // 0.08 shows 8; it is set once here and does not follow later balance changes.
            ViewModel.TokenPrice = App.CryptoExchange.Convert("WAX", "USD", wallet.Balance);
            BindingContext = ViewModel;
        }
    }
}
