using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Elements;
using GaldeVo.WaxWallet.ViewModels;
using GaldeVo.WaxWallet.Helpers;

namespace GaldeVo.WaxWallet.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Home_Settings_KeyManagement : ContentPage
	{
		public Home_Settings_KeyManagement_ViewModel ViewModel { get; set; }
		public Home_Settings_KeyManagement()
		{
			InitializeComponent();
			ViewModel = new Home_Settings_KeyManagement_ViewModel(this);
			BindingContext = ViewModel;
		}
		
		void accountsList_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			// A tapped item that is not an AccountModel arrives here as null and is still passed
			// to the command.
			var account = e.Item as AccountModel;
			ViewModel.OpenDetailsCommand.Execute(account);
		}

		protected override bool OnBackButtonPressed()
		{

		     // Goes back to the Home page below, which still shows its settings tab, past the PIN
		     // page. Returning true stops the platform's default back handling.
		     Navigation.PopToRootAsync();
		     return true;
		}


	}

}
