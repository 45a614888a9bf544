/*
 * Shows a popup of account-creation options with a view model bound to this page. Tapping an
 * option closes the popup and opens a PIN page with that option and the one-click flag; tapping
 * the background only closes it.
 */
using GaldeVo.WaxWallet.Enums;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Popup_CreateAccountList : PopupPage
	{
		private bool _isOneClick;

		public Popup_CreateAccountList(bool isOneClick, double height = 800.0)
		{
			InitializeComponent();
			_isOneClick = isOneClick;
			BindingContext = new CreateAccountListViewModel(this);
			// The top margin is a fraction of the given height, so with the default 800 the option
			// stack starts about 459.8 units down.
			popupModalStack.Margin = new Thickness(0.0, height / 1.74, 0.0, 0.0);
		}

		/// <summary>
		/// close the popup page when the background is clicked
		/// </summary>
		protected override bool OnBackgroundClicked()
		{
			PopupNavigation.Instance.PopAsync(true);
			return base.OnBackgroundClicked();
		}

		private void createOptions_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			// The cast assumes every list item is an AccountOption; any other item type throws
			// here.
			AccountOption accOption = (AccountOption) e.Item;
			PopupNavigation.Instance.PopAsync(true);
			Navigation.PushAsync(new SetaPin(true, accOption, true, _isOneClick, RedirectTo.Splash, null), true);
		}
	}
}
