/*
 * All of this page's bindings resolve against the view model passed in, which is set after the
 * layout is built.
 */
using GaldeVo.WaxWallet.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateTransaction_Amount : ContentPage
    {
        public CreateTransaction_Amount(CreateTransactionViewModel vm)
        {
            InitializeComponent();
            BindingContext = vm;
        }
    }
}
