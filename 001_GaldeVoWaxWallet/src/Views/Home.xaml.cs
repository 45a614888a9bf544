/*
 * Shows a wallet home page with a header panel, a content area named tabs and a bottom row of five
 * tabs. The constructor wires taps that either swap the content in tabs or open popups and modal
 * pages, depending on whether SecureStorage holds an ACTIVE_WALLET_NAME. SwitchTab and the
 * animated show handlers replace the single child of tabs, repaint the tab icons and titles, and
 * call ToggleFullPanel to grow or shrink the header. They record the result in ActiveTab, which
 * OnBackButtonPressed reads to decide between leaving and returning to the wallet list.
 * RefreshBalance and RefreshNFTs refresh the page view model and then the showing child when its
 * type matches.
 */
using System;
using System.Numerics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ProgressRing.Forms.Plugin;
using Rg.Plugins.Popup.Services;
using GaldeVo.WaxWallet.Services;
using GaldeVo.WaxWallet.ViewModels;
using GaldeVo.WaxWallet.Classes;
using Syncfusion.XForms.Buttons;
using Plugin.Toast;
using Plugin.Toast.Abstractions;
using GaldeVo.WaxWallet.Respositories;
using Essentials = Xamarin.Essentials;
using System.Globalization;
using System.Diagnostics;
using System.Linq;
using ZXing.Rendering;
using ZXing.Net.Mobile.Forms;
using GaldeVo.WaxWallet.Elements;
using GaldeVo.WaxWallet.Helpers;
using SecureStorage = Xamarin.Essentials.SecureStorage;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Home : ContentPage
	{
        #region Variables

        /// <summary>
        /// The page's view model, built in the constructor with a reference to this page.
        /// RefreshBalance and RefreshNFTs run its RefreshCommand, so it must exist before either is
        /// called.
        /// </summary>
        HomeViewModel viewModel;
        public HomeViewModel ViewModel
        {
            get { return viewModel; }
            set { viewModel = value; }
        }

        /// <summary>
        /// Title colors read once from the application resources "PrimaryColor" and "MutedColor".
        /// The animated tab handlers compare a title's current color with activeTabColor to tell
        /// whether that tab is already showing, so these colors also serve as tab state.
        /// </summary>
        Color activeTabColor;
        Color notactiveTabColor;
        /// <summary>
        /// Name of the content shown in tabs. SwitchTab writes "Wallet", "Sign", "NFT", "Explore",
        /// "Invite" or "Settings", and the animated handlers write "Wallet", "nft", "inviteFriend"
        /// or "SettingsTab". Only "Wallet" is ever tested, in OnBackButtonPressed.
        /// </summary>
        string activeTab;
        public string ActiveTab
		{
			get { return activeTab; }
			set { activeTab = value; }
        }
        #endregion
        /// <summary>
        /// Builds the page, wires every tap gesture and shows the tab named by active. The default
        /// and any name SwitchTab does not match both show the wallet list.
        /// </summary>
        public Home(string active = "Wallet")
		{
			InitializeComponent();

            // These colors must be read before SwitchTab runs at the end of the constructor,
            // because every branch there paints the tab titles with them.
            activeTabColor = (Color)Application.Current.Resources["PrimaryColor"];
            notactiveTabColor = (Color)Application.Current.Resources["MutedColor"];

            //Language Direction
            FlowDirection = ((App)Application.Current).IsRTL ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            // The margins of the share and website elements depend on direction. OnAppearing
            // repeats this call, so a direction change made while the page was hidden is picked
            // up.
            ToggleRTL(((App)Application.Current).IsRTL);

            imageFrame.WidthRequest = imageFrame.Height;
            accountImg.WidthRequest = accountImg.Height;

            ViewModel = new HomeViewModel(this);

			// Set only after the view model exists, so XAML bindings resolve against it from the
			// start.
			BindingContext = ViewModel;

            var walletTabtap = new TapGestureRecognizer();
            walletTabtap.Tapped += WalletTabtap_Tapped;
            walletTab.GestureRecognizers.Add(walletTabtap);

            var nftTabtap = new TapGestureRecognizer();
            nftTabtap.Tapped += async (s, e) =>
            {
                // The stored wallets are counted on each tap and one is added before the number
                // goes to the popup, e.g. two stored wallets give 3.
                var walletList = await new WalletRepository().GetAllWalletsAsync();
                int walletCount = walletList.Count + 1;
                // The push is not awaited, so the handler ends while the popup is still opening.
                PopupNavigation.Instance.PushAsync(new Popup_NFT_Notification(this, walletCount), true);
            };
            nftTab.GestureRecognizers.Add(nftTabtap);

            var frindtap = new TapGestureRecognizer();
            frindtap.Tapped += async (s, e) =>
            {
                // A missing or blank active wallet name lets the tap switch the content in place.
                // Any stored name instead opens the change-wallet-name page modally inside a
                // navigation page with a white bar and black text, and the current tab stays as it
                // was. The settings and sign taps below follow the same rule.
                if (String.IsNullOrWhiteSpace(await SecureStorage.GetAsync("ACTIVE_WALLET_NAME")))
                    {
                        SwitchTab("Invite");
                    }
                    else {
                        await Navigation.PushModalAsync(new NavigationPage(new WalletManager.ChangeWallet.Popup_ChangeWallet_Name()) { BarBackgroundColor = Color.White, BarTextColor = Color.Black });
                }
            };
            frindsTab.GestureRecognizers.Add(frindtap);

            var settingstap = new TapGestureRecognizer();
            settingstap.Tapped += async (s, e) =>
            {
                if (String.IsNullOrWhiteSpace(await SecureStorage.GetAsync("ACTIVE_WALLET_NAME")))
                {
                    SwitchTab("Settings");
                }
                else
                {
                    await Navigation.PushModalAsync(new NavigationPage(new WalletManager.ChangeWallet.Popup_ChangeWallet_Name()) { BarBackgroundColor = Color.White, BarTextColor = Color.Black });
                }
            };
            settingsTab.GestureRecognizers.Add(settingstap);

            var signTabtap = new TapGestureRecognizer();
            signTabtap.Tapped += async (s, e) =>
            {
                if (String.IsNullOrWhiteSpace(await SecureStorage.GetAsync("ACTIVE_WALLET_NAME")))
                {
                    SwitchTab("Explore");
                }
                else
                {
                    await Navigation.PushModalAsync(new NavigationPage(new WalletManager.ChangeWallet.Popup_ChangeWallet_Name()) { BarBackgroundColor = Color.White, BarTextColor = Color.Black });
                }
            };
            // The sign tab's tap leads to the Explore content; a tap on its scan icon opens the
            // Sign content.
            signTab.GestureRecognizers.Add(signTabtap);
            // Unlike the tab tap, this recognizer switches straight to Sign and never reads
            // ACTIVE_WALLET_NAME.
            signTab_icon.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => SwitchTab("Sign")) });

            var walletSwitchertap = new TapGestureRecognizer();
            walletSwitchertap.Tapped += (s, e) =>
            {
                // The page's current Height is passed to the account popup, and the push is not
                // awaited.
                PopupNavigation.Instance.PushAsync(new Popup_Home_SelectAccount(this, Height), true);
            };
            accountFram.GestureRecognizers.Add(walletSwitchertap);

            // Runs last, so the named elements, the two colors and all recognizers already exist.
            // After it, tabs holds exactly one child view.
            SwitchTab(active);

            var balanceTap = new TapGestureRecognizer();
            balanceTap.Tapped += async (s, e) => {
                // A missing color counts as "Yellow". Any name outside the switch keeps the
                // default "#121C50", which is the same as Yellow.
                var walleColor = await SecureStorage.GetAsync("ACTIVE_WALLET_COLOR");
                if (String.IsNullOrWhiteSpace(walleColor))
                {
                    walleColor = "Yellow";
                }
                var balanceColor = "#121C50";
                switch (walleColor)
                {
                    case "Yellow": balanceColor = "#121C50";
                        break;
                    case "Red": balanceColor = "#750000";
                        break;
                    case "Green": balanceColor = "#0A4A0A";
                        break;
                    case "Blue": balanceColor = "#10163B";
                        break;
                    case "Purple": balanceColor = "#4D0057";
                        break;
                    case "Black": balanceColor = "#000000";
                        break;
                }
                var name = await SecureStorage.GetAsync("ACTIVE_WALLET_NAME");
                var address = await SecureStorage.GetAsync("ACTIVE_WALLET_PUBLIC");
                var balance = await SecureStorage.GetAsync("ACTIVE_WALLET_TELOS_BALANCE");
                var balanceObj = new Balance();

                decimal value = 0;
                var amountStr = "$0.00";


                // Without a stored price the handler returns early, and no details popup opens at
                // all.
                var tlosPriceStr = await SecureStorage.GetAsync("TLOS_PRICE_USD");
                if (String.IsNullOrWhiteSpace(tlosPriceStr))
                    return;

                // Parsed with the invariant culture, so "0.2" reads as two tenths whatever the
                // device locale. Text that is not a number makes decimal.Parse throw inside this
                // async void handler.
                decimal tlosPrice = decimal.Parse(tlosPriceStr, CultureInfo.InvariantCulture);

                // With no stored balance, balanceObj stays a new Balance. JSON that deserializes
                // to null leaves balanceObj null, so the sum below is skipped and amountStr stays
                // "$0.00".
                if (!String.IsNullOrWhiteSpace(balance))
                {
                    balanceObj = Newtonsoft.Json.JsonConvert.DeserializeObject<Balance>(balance);
                }
                if(balanceObj != null)
                {
                    // Each balance string must hold a number followed by a space, e.g. "12.5000
                    // TLOS" gives 12.5, read with the invariant culture like the price above.
                    // IndexOf returns -1 when there is no space, and Substring then throws, so all
                    // four fields need that form.
                    var totalBalance = Math.Round(Convert.ToDouble(balanceObj.TelosMain.Substring(0, balanceObj.TelosMain.IndexOf(" ")), CultureInfo.InvariantCulture)
                        + Convert.ToDouble(balanceObj.TelosStaked.Substring(0, balanceObj.TelosStaked.IndexOf(" ")), CultureInfo.InvariantCulture) + Convert.ToDouble(balanceObj.TelosUnStaked.Substring(0, balanceObj.TelosUnStaked.IndexOf(" ")), CultureInfo.InvariantCulture)
                        + Convert.ToDouble(balanceObj.TelosVoteStaked.Substring(0, balanceObj.TelosVoteStaked.IndexOf(" ")), CultureInfo.InvariantCulture), 5);

                    // Worked example: fields "10.0000 TLOS", "2.5000 TLOS", "0.0000 TLOS" and
                    // "1.0000 TLOS" sum to 13.5. A price of 0.2 gives 2.70, and the format
                    // "0.######" drops trailing zeros to give "2.7". This text has no dollar sign
                    // and at most six decimals, unlike the "$0.00" fallback.
                    value = tlosPrice * Convert.ToDecimal(totalBalance);
                    amountStr = value.ToString("0.######");
                }

                // SecureStorage.GetAsync returns null for a missing key, so name and address are
                // passed on as null when they are not stored.
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Popup_Home_WalletDetails(this, name, address, amountStr, Height, balanceColor), true);
            };
            valuesPanel.GestureRecognizers.Add(balanceTap);
        }

        /// <summary>
        /// The manage popup of the wallet (its tokens) is opened against this page's height.
        /// </summary>
        async void WalletTabtap_Tapped(object sender, EventArgs e)
        {
            // The popup receives this page and its current Height, and the push is awaited.
            var popupManageWallet = new Popup_Home_ManageTokens(this, Height);
            await PopupNavigation.Instance.PushAsync(popupManageWallet);
        }

        /// <summary>
        /// Replaces the content of tabs with one newly constructed view for active, so any state
        /// held by the previous child is dropped. Each branch sets the icon and title color of all
        /// five tabs, calls ToggleFullPanel and records ActiveTab. Only the Wallet branch and the
        /// fallback pass true for the full header. Names are matched exactly, so "nft" does not
        /// reach the NFT branch.
        /// </summary>
        void SwitchTab(string active)
        {
            // Clearing first leaves exactly one child once a branch adds its view. RefreshBalance
            // and RefreshNFTs rely on this when they inspect index 0.
            tabs.Children.Clear();
            if (active == "Wallet")
            {
                tabs.Children.Add(new Home_WallteList(this));

                walletTab_icon.Source = ImageSource.FromFile("tabContainer_01_Selected.png");
                walletTab_title.TextColor = activeTabColor;

                nftTab_icon.Source = ImageSource.FromFile("nft_unselected.png");
                nftTab_title.TextColor = notactiveTabColor;

                signTab_icon.Source = ImageSource.FromFile("tabContainer_03.png");
                signTab_title.TextColor = notactiveTabColor;

                frindsTab_icon.Source = ImageSource.FromFile("tabContainer_04.png");
                frindsTab_title.TextColor = notactiveTabColor;

                settingsTab_icon.Source = ImageSource.FromFile("tabContainer_05.png");
                settingsTab_title.TextColor = notactiveTabColor;

                ToggleFullPanel(true);
                ActiveTab = "Wallet";
            }
            else if (active == "Sign")
            {
                tabs.Children.Add(new Home_Sign(this));

                walletTab_icon.Source = ImageSource.FromFile("tabContainer_01.png");
                walletTab_title.TextColor = notactiveTabColor;

                nftTab_icon.Source = ImageSource.FromFile("nft_unselected.png");
                nftTab_title.TextColor = notactiveTabColor;

                signTab_icon.Source = ImageSource.FromFile("tabContainer_03_Selected.png");
                signTab_title.TextColor = activeTabColor;

                frindsTab_icon.Source = ImageSource.FromFile("tabContainer_04.png");
                frindsTab_title.TextColor = activeTabColor;

                settingsTab_icon.Source = ImageSource.FromFile("tabContainer_05.png");
                settingsTab_title.TextColor = notactiveTabColor;

                ToggleFullPanel(false);
                ActiveTab = "Sign";
            }
            else if (active == "NFT")
            {
                tabs.Children.Add(new Home_NFT(this));

                walletTab_icon.Source = ImageSource.FromFile("tabContainer_01.png");
                walletTab_title.TextColor = notactiveTabColor;

                nftTab_icon.Source = ImageSource.FromFile("tabContainer_01_Selected.png");
                nftTab_title.TextColor = activeTabColor;

                signTab_icon.Source = ImageSource.FromFile("tabContainer_03.png");
                signTab_title.TextColor = notactiveTabColor;

                frindsTab_icon.Source = ImageSource.FromFile("tabContainer_04.png");
                frindsTab_title.TextColor = activeTabColor;

                settingsTab_icon.Source = ImageSource.FromFile("tabContainer_05.png");
                settingsTab_title.TextColor = notactiveTabColor;

                ToggleFullPanel(false);
                ActiveTab = "NFT";
            }
            else if (active == "Explore")
            {
                tabs.Children.Add(new Home_Explore(this));

                walletTab_icon.Source = ImageSource.FromFile("tabContainer_01.png");
                walletTab_title.TextColor = notactiveTabColor;

                nftTab_icon.Source = ImageSource.FromFile("nft_unselected.png");
                nftTab_title.TextColor = notactiveTabColor;

                signTab_icon.Source = ImageSource.FromFile("tabContainer_03.png");
                signTab_title.TextColor = notactiveTabColor;

                frindsTab_icon.Source = ImageSource.FromFile("tabContainer_04.png");
                frindsTab_title.TextColor = activeTabColor;

                settingsTab_icon.Source = ImageSource.FromFile("tabContainer_05.png");
                settingsTab_title.TextColor = notactiveTabColor;

                ToggleFullPanel(false);
                ActiveTab = "Explore";
            } else if (active == "Invite")
            {
                // Home_InviteFriend is the only content view here built without a reference to
                // this page.
                tabs.Children.Add(new Home_InviteFriend());

                walletTab_icon.Source = ImageSource.FromFile("tabContainer_01.png");
                walletTab_title.TextColor = notactiveTabColor;

                nftTab_icon.Source = ImageSource.FromFile("nft_unselected.png");
                nftTab_title.TextColor = notactiveTabColor;

                signTab_icon.Source = ImageSource.FromFile("tabContainer_03.png");
                signTab_title.TextColor = notactiveTabColor;

                frindsTab_icon.Source = ImageSource.FromFile("tabContainer_04_Selected.png");
                frindsTab_title.TextColor = activeTabColor;

                settingsTab_icon.Source = ImageSource.FromFile("tabContainer_05.png");
                settingsTab_title.TextColor = notactiveTabColor;

                ToggleFullPanel(false);
                ActiveTab = "Invite";
            }
            else if (active == "Settings")
            {
                tabs.Children.Add(new Home_Settings(this));

                walletTab_icon.Source = ImageSource.FromFile("tabContainer_01.png");
                walletTab_title.TextColor = notactiveTabColor;

                nftTab_icon.Source = ImageSource.FromFile("nft_unselected.png");
                nftTab_title.TextColor = notactiveTabColor;

                signTab_icon.Source = ImageSource.FromFile("tabContainer_03.png");
                signTab_title.TextColor = notactiveTabColor;

                frindsTab_icon.Source = ImageSource.FromFile("tabContainer_04.png");
                frindsTab_title.TextColor = notactiveTabColor;

                settingsTab_icon.Source = ImageSource.FromFile("tabContainer_05_Selected.png");
                settingsTab_title.TextColor = activeTabColor;

                ActiveTab = "Settings";
                ToggleFullPanel(false);
            }
            else
            {
                // Reached for any other name, including null or a different casing such as "nft".
                // It shows the wallet list and sets ActiveTab to "Wallet".
                tabs.Children.Add(new Home_WallteList(this));

                walletTab_icon.Source = ImageSource.FromFile("tabContainer_01_Selected.png");
                walletTab_title.TextColor = activeTabColor;

                nftTab_icon.Source = ImageSource.FromFile("nft_unselected.png");
                nftTab_title.TextColor = notactiveTabColor;

                signTab_icon.Source = ImageSource.FromFile("tabContainer_03.png");
                signTab_title.TextColor = notactiveTabColor;

                frindsTab_icon.Source = ImageSource.FromFile("tabContainer_04.png");
                frindsTab_title.TextColor = notactiveTabColor;

                settingsTab_icon.Source = ImageSource.FromFile("tabContainer_05.png");
                settingsTab_title.TextColor = notactiveTabColor;

                ToggleFullPanel(true);
                ActiveTab = "Wallet";
            }
        }

        /// <summary>
        /// With true, header rows size to their content and the four header elements fade in. With
        /// false, the container splits 16:84 by star, header rows 1 and 2 collapse to zero and
        /// those elements vanish at once. Whole RowDefinition objects are replaced, so both grids
        /// must already have enough rows for indexes 0–1 and 0–3.
        /// </summary>
        void ToggleFullPanel(bool isFull)
		{
			if (isFull)
			{
                // Auto rows size to their content, so the numbers given with GridUnitType.Auto do
                // not fix a height. The star row 1 takes the space left over.
                containerGrid.RowDefinitions[0] = new RowDefinition { Height = new GridLength(270, GridUnitType.Auto) };
                containerGrid.RowDefinitions[1] = new RowDefinition { Height = new GridLength(65, GridUnitType.Star) };

                headerPanelGrid.RowDefinitions[0] = new RowDefinition { Height = new GridLength(50, GridUnitType.Auto) };
                headerPanelGrid.RowDefinitions[1] = new RowDefinition { Height = new GridLength(32, GridUnitType.Auto) };
                headerPanelGrid.RowDefinitions[2] = new RowDefinition { Height = new GridLength(120, GridUnitType.Auto) };
                headerPanelGrid.RowDefinitions[3] = new RowDefinition { Height = new GridLength(70, GridUnitType.Auto) };

                // FadeTo(1) uses its default length and is not awaited, so the fade-in runs
                // alongside the row change.
                shareBarCodeBtn.FadeTo(1);
                accountFram.FadeTo(1);
                toWebsite.FadeTo(1);
                valuesPanel.FadeTo(1);
            }
			else
			{
                // Star rows share space in proportion: 16 and 84 give the header 16% and the
                // content 84% of the container height.
                containerGrid.RowDefinitions[0] = new RowDefinition { Height = new GridLength(16, GridUnitType.Star) };
                containerGrid.RowDefinitions[1] = new RowDefinition { Height = new GridLength(84, GridUnitType.Star) };

                headerPanelGrid.RowDefinitions[0] = new RowDefinition { Height = new GridLength(34, GridUnitType.Star) };
                headerPanelGrid.RowDefinitions[1] = new RowDefinition { Height = new GridLength(0, GridUnitType.Star) };
                headerPanelGrid.RowDefinitions[2] = new RowDefinition { Height = new GridLength(0, GridUnitType.Star) };
                headerPanelGrid.RowDefinitions[3] = new RowDefinition { Height = new GridLength(70, GridUnitType.Auto) };

                // A length of 0 hides each element immediately, so the collapsed header never
                // shows them part-way through a fade.
                shareBarCodeBtn.FadeTo(0, 0);
                accountFram.FadeTo(0, 0);
                toWebsite.FadeTo(0, 0);
                valuesPanel.FadeTo(0, 0);
            }
		}

        /// <summary>
        /// Sets only the margins of the share and website elements; the page FlowDirection itself
        /// is set in the constructor. Thickness takes left, top, right and bottom in that order.
        /// </summary>
        void ToggleRTL(bool isRTL)
        {
            if (isRTL)
            {
                // Right-to-left layout gets equal left and right margins of 10 on both elements.
                shareBarCodeBtn.Margin = new Thickness(10, 0, 10, 0);

                toWebsite.Margin = new Thickness(10, 0, 10, 0);
            } else
            {
                // Left-to-right layout sets only a right margin, 22 here and 20 for the website
                // element.
                shareBarCodeBtn.Margin = new Thickness(0, 0, 22, 0);

                toWebsite.Margin = new Thickness(0, 0, 20, 0);
            }
        }

		//----------------------------------------------------------
		//
		//		Refresh
		//
		//----------------------------------------------------------
		//	Purpose: Refresh the balances
		//	Access: Public
		public void RefreshBalance()
		{
			// The page view model refreshes first. The child's own refresh runs only when the
			// wallet list is the child showing.
			ViewModel.RefreshCommand.Execute(null);
			// Index 0 must exist; SwitchTab always leaves one child there.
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
			// Same pattern as RefreshBalance, but the child is refreshed only when the NFT view is
			// showing.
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
			// The comparison is exact and case-sensitive. Values such as "nft", "inviteFriend" or
			// "SettingsTab" from the animated handlers count as other tabs, so a back press from
			// them returns to the wallet list.
			if (ActiveTab == "Wallet")
			{
				// Closing the main window of the current process stands in for exiting the app
				// when the wallet list is already showing; on a phone it does nothing, so the
				// press is left to the platform, whose own back handling leaves the app.
				var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
				currentProcess.CloseMainWindow();
				return false;
			}
			else
			{
				SwitchTab("Wallet");
			}
			// Returning true marks the tab switch as handled, so the platform runs no back
			// navigation of its own.
			return true;
		}

		/// <summary>
		/// Calls base first and reapplies the direction margins. The internet check is awaited, so
		/// balances refresh only after it completes, every time the page appears.
		/// </summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			ToggleRTL(((App)Application.Current).IsRTL);
			await InternetStatusHelper.CheckInternet(this);
			RefreshBalance();
		}

		void showSelectAccount(object s, EventArgs e)
		{
			// Opens the same account popup as the account frame tap, with this page's Height.
			PopupNavigation.Instance.PushAsync(new Popup_Home_SelectAccount(this, this.Height), true);
		}

		/// <summary>
		/// An animated alternative to SwitchTab for the wallet list. It does nothing when the
		/// wallet title already has the active color. Otherwise it fades out and removes the old
		/// child, repaints four tabs, restores the full header, then fades in a new wallet list.
		/// The sign tab's icon and title are left as they were.
		/// </summary>
		async void showWalletTab(object s, EventArgs e)
		{
			if (walletTab_title.TextColor != activeTabColor)
			{
				// remove the tab if any
				if (tabs.Children != null && tabs.Children.Count != 0)
				{
					// With a single child, the first child faded here and the last child removed
					// next are the same view.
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

				ToggleFullPanel(true);

				// The new view is added fully transparent so the fade-in starts from nothing.
				// After the removal it is the only child, so FirstOrDefault returns it.
				var newChildTab = new Home_WallteList(this) { Opacity = 0 };
				tabs.Children.Add(newChildTab);
				await tabs.Children.FirstOrDefault().FadeTo(1, 300);
				// ActiveTab changes only after the 300 ms fade has finished.
				this.ActiveTab = "Wallet";
			}
		}

		/// <summary>
		/// Same sequence as showWalletTab for the NFT view: a compact header, the same four tabs
		/// repainted, and ActiveTab set to "nft" once the fade ends.
		/// </summary>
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

		/// <summary>
		/// Same sequence for the invite view, but this handler also repaints the sign tab, so all
		/// five tabs are set. The header is compact, and ActiveTab becomes "inviteFriend" after the
		/// fade.
		/// </summary>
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

        /// <summary>
        /// Same fade-out, repaint and fade-in sequence for the settings view, with all five tabs
        /// repainted. The image names are given without file extensions, and ActiveTab becomes
        /// "SettingsTab" once the fade ends.
        /// </summary>
        private async void SettingsTab_tapped(object sender, EventArgs e)
        {
            if (settingsTab_title.TextColor != activeTabColor)
            {
                if (tabs.Children != null && tabs.Children.Count > 0)
                {
                    await tabs.Children.FirstOrDefault().FadeTo(0, 200);
                    tabs.Children.RemoveAt(tabs.Children.Count - 1);
                }
                walletTab_icon.Source = ImageSource.FromFile("walletTab_icon");
                walletTab_title.TextColor = notactiveTabColor;
                nftTab_icon.Source = ImageSource.FromFile("nftTab_icon");
                nftTab_title.TextColor = notactiveTabColor;
                signTab_icon.Source = ImageSource.FromFile("signTab_icon");
                signTab_title.TextColor = notactiveTabColor;
                frindsTab_icon.Source = ImageSource.FromFile("frindsTab_icon");
                frindsTab_title.TextColor = notactiveTabColor;
                settingsTab_icon.Source = ImageSource.FromFile("settingsTab_icon_active");
                settingsTab_title.TextColor = activeTabColor;
                ToggleFullPanel(false);
                tabs.Children.Add(new Home_Settings(this) { Opacity = 0 });
                await tabs.Children.FirstOrDefault().FadeTo(1, 300);
                ActiveTab = "SettingsTab";
            }
        }

        /// <summary>
        /// Contains no await, so it runs synchronously and is finished as soon as RefreshBalance
        /// returns.
        /// </summary>
        private async void RefreshBalance_tapped(object sender, EventArgs e)
        {
            RefreshBalance();
        }
    }
}
