using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Rendering;
using ZXing.Net.Mobile.Forms;
using Rg.Plugins.Popup.Services;
using GaldeVo.WaxWallet.Elements;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Views;

namespace GaldeVo.WaxWallet.Views
{
	public partial class Home : ContentPage
	{
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// Text direction is reapplied on every appearance, so a language change made on
			// another page takes effect on return.
			ToggleRTL(((App)Application.Current).IsRTL);
			await InternetStatusHelper.CheckInternet(this);
			// The balance refresh runs only after the connection check completes.
			RefreshBalance();
		}

		void showSelectAccount(object s, EventArgs e)
		{
			// The page height is passed so the popup can size itself against the home screen.
			PopupNavigation.Instance.PushAsync(new Popup_Home_SelectAccount(this, this.Height), true);
		}

		async void showWalletTab(object s, EventArgs e)
		{
			// The title colour doubles as the active-tab flag, so tapping the tab that is already
			// shown does nothing.
			if (walletTab_title.TextColor != activeTabColor)
			{
				// remove the tab if any
				if (tabs.Children != null && tabs.Children.Count != 0)
				{
					// The fade-out must finish before removal; tabs is expected to hold at most
					// one child, so first and last are the same view.
					await tabs.Children.FirstOrDefault().FadeTo(0, 200);
					tabs.Children.RemoveAt(tabs.Children.Count - 1);
				}

				walletTab_icon.Source = ImageSource.FromFile("icon_wallet_dark.png");
				walletTab_title.TextColor = activeTabColor;
				nftTab_icon.Source = ImageSource.FromFile("icon_nft.png");
				nftTab_title.TextColor = notactiveTabColor;
				frindsTab_icon.Source = ImageSource.FromFile("icon_friends.png");
				frindsTab_title.TextColor = notactiveTabColor;
				settingsTab_icon.Source = ImageSource.FromFile("icon_setting.png");
				settingsTab_title.TextColor = notactiveTabColor;

				// Only the wallet tab uses the full panel; the other tabs pass false.
				ToggleFullPanel(true);

				var newChildTab = new Home_WallteList(this) { Opacity = 0 };
				tabs.Children.Add(newChildTab);
				// The new tab starts at opacity 0 and is the only child after removal, so this
				// fades in the view just added.
				await tabs.Children.FirstOrDefault().FadeTo(1, 300);
				this.ActiveTab = "wallet";
			}
		}

		async void showNFTTab(object s, EventArgs e)
		{
			if (nftTab_title.TextColor != activeTabColor)
			{
				// remove the tab if any
				if (tabs.Children != null && tabs.Children.Count != 0)
				{
					await tabs.Children.FirstOrDefault().FadeTo(0, 200);
					tabs.Children.RemoveAt(tabs.Children.Count - 1);
				}

				walletTab_icon.Source = ImageSource.FromFile("icon_wallet.png");
				walletTab_title.TextColor = notactiveTabColor;
				nftTab_icon.Source = ImageSource.FromFile("icon_nft_dark.png");
				nftTab_title.TextColor = activeTabColor;
				frindsTab_icon.Source = ImageSource.FromFile("icon_friends.png");
				frindsTab_title.TextColor = notactiveTabColor;
				settingsTab_icon.Source = ImageSource.FromFile("icon_setting.png");
				settingsTab_title.TextColor = notactiveTabColor;

				ToggleFullPanel(false);

				var newChildTab = new Home_NFT(this) { Opacity = 0 };
				tabs.Children.Add(newChildTab);
				await tabs.Children.FirstOrDefault().FadeTo(1, 300);
				this.ActiveTab = "nft";
			}
		}

		async void showFriendsTab(object s, EventArgs e)
		{
			if (frindsTab_title.TextColor != activeTabColor)
			{
				// remove the tab if any
				if (tabs.Children != null && tabs.Children.Count != 0)
				{
					await tabs.Children.FirstOrDefault().FadeTo(0, 200);
					tabs.Children.RemoveAt(tabs.Children.Count - 1);
				}

				walletTab_icon.Source = ImageSource.FromFile("icon_wallet.png");
				walletTab_title.TextColor = notactiveTabColor;
				nftTab_icon.Source = ImageSource.FromFile("icon_nft.png");
				nftTab_title.TextColor = notactiveTabColor;
				// The sign tab is reset only here; the wallet and NFT handlers leave its icon and
				// colour unchanged.
				signTab_icon.Source = ImageSource.FromFile("icon_scan.png");
				signTab_title.TextColor = notactiveTabColor;

				frindsTab_icon.Source = ImageSource.FromFile("icon_friends_dark.png");
				frindsTab_title.TextColor = activeTabColor;
				settingsTab_icon.Source = ImageSource.FromFile("icon_setting.png");
				settingsTab_title.TextColor = notactiveTabColor;

				ToggleFullPanel(false);

				var newChildTab = new Home_InviteFriend { Opacity = 0 };
				tabs.Children.Add(newChildTab);
				await tabs.Children.FirstOrDefault().FadeTo(1, 300);
				this.ActiveTab = "inviteFriend";
			}
		}
	}
}
