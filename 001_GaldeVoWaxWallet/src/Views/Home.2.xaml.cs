using GaldeVo.WaxWallet.ViewModels;
using Xamarin.Forms;
using System.Diagnostics;

namespace GaldeVo.WaxWallet.Views
{
	public partial class Home : ContentPage
	{
		//----------------------------------------------------------
		//
		//		Refresh
		//
		//----------------------------------------------------------
		//	Purpose: Refresh the balances
		//	Access: Public
		public void RefreshBalance()
		{
			// The page's own balances refresh on every call, whichever tab is shown.
			ViewModel.RefreshCommand.Execute(null);
			// Only the child page at index 0 is checked, so a wallet list held at any other index
			// is not refreshed.
			if (tabs.Children[0] is Home_WallteList)
			{
				((Home_WallteList)tabs.Children[0]).ViewModel.RefreshCommand.Execute(null);
			}
		}


		//----------------------------------------------------------
		//
		//		RefreshNFTs
		//
		//----------------------------------------------------------
		//	Purpose: Refresh the NFTs
		//	Access: Public
		public void RefreshNFTs()
		{
			ViewModel.RefreshCommand.Execute(null);
			if (tabs.Children[0] is Home_NFT)
			{
				((Home_NFT)tabs.Children[0]).ViewModel.RefreshCommand.Execute(null);
			}
		}


		//----------------------------------------------------------
		//
		//		OnBackButtonPressed
		//
		//----------------------------------------------------------
		//	Purpose: Tab Switch back action
		//	Access: Protected
		protected override bool OnBackButtonPressed()
		{
			if (ActiveTab == $"Wallets")
			{
				// Closing the main window of the current process stands in for exiting the app
				// when the wallet list is already showing.
				var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
				currentProcess.CloseMainWindow();
			}
			else
			{
				SwitchTab($"Wallets");
			}
			// Returning true marks the press as handled, so the platform never runs its own back
			// navigation, even after the process is asked to close.
			return true;
		}
	}
}
