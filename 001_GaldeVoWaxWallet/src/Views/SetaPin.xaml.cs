/*
 * Code-behind for a six-dot PIN entry page in which each dot's opacity records whether a digit is
 * entered: 0.5 means empty and 1 means filled. The constructor builds a SetPinViewModel around the
 * page itself and binds the page to it. FillPoints marks the leftmost empty dot and ClearPoints
 * empties the rightmost filled one, so calls must match digits added and removed. On appearing
 * outside first-run and create mode, a fingerprint login is offered when the stored setting allows
 * it, and success opens the Splash page.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using GaldeVo.WaxWallet.Enums;
using GaldeVo.WaxWallet.Interfaces;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Services;
using GaldeVo.WaxWallet.Utilities;
using GaldeVo.WaxWallet.ViewModels;
using Plugin.Fingerprint;
using Plugin.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SetaPin : ContentPage, IFillPoints, IClearPoints
	{
        private SetPinViewModel viewModel;

		protected SetPinViewModel ViewModel { get => viewModel; set => viewModel = value; }

        /// <summary>
        /// Fill colour for entered dots, read once from the application resources; the
        /// ResourceDictionary indexer throws if the key is missing.
        /// </summary>
        private Color coloredDot;
		
        /// <summary>
        /// InitializeComponent must run first, because it creates the point fields and the
        /// useFingerprint element that the rest of the constructor and every dot method use.
        /// </summary>
        public SetaPin(bool isCreate, AccountOption account, bool isFirstRun, bool isOneClick, RedirectTo redirect = RedirectTo.Splash, Home_Settings_KeyManagement_Details_ViewModel keyManagementDetailsViewModel = null)
        {
            InitializeComponent();
            coloredDot = (Color)Application.Current.Resources["create_ledger_account_color"];
            // The object initializer sets IsCreate, AccountOption and IsOneClick only after the
            // view model's own constructor has finished, so that constructor sees them unset.
            this.ViewModel = new SetPinViewModel(this, isFirstRun, redirect, keyManagementDetailsViewModel)
            {
                IsCreate = isCreate,
                AccountOption = account,
                IsOneClick = isOneClick
            };
            // Tapping the fingerprint element runs the view model's fingerprint command with a
            // null parameter, separately from the automatic prompt in OnAppearing.
            var useFingerprintTap = new TapGestureRecognizer();
            useFingerprintTap.Tapped += (s, e) => {
                ViewModel.UseFingerprintCommand.Execute(null);
			};

            useFingerprint.GestureRecognizers.Add(useFingerprintTap);
            // RTL is read once here, so a later change to App.IsRTL does not flip this element.
            useFingerprint.FlowDirection = ((App)App.Current).IsRTL ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            this.BindingContext = this.ViewModel;
        }
        
        /// <summary>
        /// Runs on every appearance, so in first-run mode the stored Pin and all six dots are reset
        /// each time the page is shown.
        /// </summary>
        protected override async void OnAppearing()
        {
            if (ViewModel.IsFirstRun)
            {
                ViewModel.Pin.Clear();
                DrawPoints();
            }
            
			// The first availability check is awaited; the block runs only for returning users
			// on the login flow, never on first run or PIN creation.
			if (await CrossFingerprint.Current.IsAvailableAsync() && !ViewModel.IsFirstRun && !ViewModel.IsCreate) {
                // Read before the account is fetched: with the setting absent or false, the
                // account lookup still runs but no prompt appears and the dots stay as they are.
                var isEnabled = CrossSettings.Current.GetValueOrDefault("FingerPrint", false); 
                
                try {
                    // Checks again while allowing alternative authentication such as the device
                    // PIN; any exception from here down lands in the catch block.
                    await CrossFingerprint.Current.IsAvailableAsync(true);

                    var result = await AccountInfo.Current.GetAccount();

                    // A failed account lookup shows its message and stops before any prompt.
                    if (result.Status == ServiceStatus.Error) {
                        AlertService.DisplayAlert("", result.ErrorMessage);
                        return;
                    }

                    // A missing or failed inner result, or a missing account, ends the flow
                    // silently with the dots unchanged.
                    if (result.Result == null || result.Result.Status == ServiceStatus.Error)
                        return;
                    if (result.Result.Account == null)
                        return;

                    if (isEnabled) {
                        // The encrypted PIN is kept per account under the account name plus
                        // "_Password", so an account named myacct reads the key myacct_Password;
                        // an empty value skips the prompt entirely.
                        var encryptedPin = await SecureService.GetValue($"{result.Result.Account.Name}_Password");

                        if (!string.IsNullOrEmpty(encryptedPin)) {

                            await Task.Delay(300);
                            // FallbackTitle labels the option to use device credentials instead of
                            // a fingerprint, and all titles come from AppResources so they follow
                            // the app language.
                            var authentication = await CrossFingerprint.Current.AuthenticateAsync(new Plugin.Fingerprint.Abstractions.AuthenticationRequestConfiguration(AppResources.EnterFingerprintToLogin, AppResources.NoPinNeeded) { FallbackTitle = AppResources.EnterDevicePin, CancelTitle = AppResources.Cancel });
                            if (authentication.Authenticated)
                            {
                                await Task.Delay(300);
                                if (string.IsNullOrEmpty(encryptedPin))
                                {
                                    await AlertService.DisplayAlert("", AppResources.SomethingWentWrong + "11");
                                    return;
                                }

                                // A decryption that yields an empty string is treated like a
                                // missing PIN and shows an alert instead of navigating.
                                var pinService = new PinService();
                                var pin = pinService.Decrypt(encryptedPin);

                                if (string.IsNullOrEmpty(pin))
                                {
                                    await AlertService.DisplayAlert("", AppResources.SomethingWentWrong + "22");
                                    return;
                                }

                                // Pushes Splash onto the navigation stack instead of replacing
                                // this page.
                                await Navigation.PushAsync(new Splash());
                            }
                            else
                            {
                                // A failed or cancelled authentication removes only the rightmost
                                // filled dot; with no dots filled nothing changes.
                                ClearPoints();
                            }
                        }
                    }
                }
                catch (Exception ex) {
                    // Any exception is reported through the view model's crash logger and written
                    // to debug output, then one dot is cleared just as on a failed authentication.
                    ViewModel.CrashLogger.Report(ex);
                    Debug.WriteLine($"Unable to have a fingerprint login. ({ex})");
                    ClearPoints();
                }
            }
        }

        #region Functionality

        /// <summary>
        /// Restores all six dots to the empty state, including border and background, which
        /// FillPoints and ClearPoints never touch; here it is only called in first-run mode.
        /// </summary>
        private void DrawPoints()
        {
            point1.Opacity = 0.5;
            point1.Content = null;
            point1.BorderColor = Color.White;
            point1.BackgroundColor = Color.FromHex("#57406E");

            point2.Opacity = 0.5;
            point2.Content = null;
            point2.BorderColor = Color.White;
            point2.BackgroundColor = Color.FromHex("#57406E");

            point3.Opacity = 0.5;
            point3.Content = null;
            point3.BorderColor = Color.White;
            point3.BackgroundColor = Color.FromHex("#57406E");

            point4.Opacity = 0.5;
            point4.Content = null;
            point4.BorderColor = Color.White;
            point4.BackgroundColor = Color.FromHex("#57406E");

            point5.Opacity = 0.5;
            point5.Content = null;
            point5.BorderColor = Color.White;
            point5.BackgroundColor = Color.FromHex("#57406E");

            point6.Opacity = 0.5;
            point6.Content = null;
            point6.BorderColor = Color.White;
            point6.BackgroundColor = Color.FromHex("#57406E");
        }

        /// <summary>
        /// Scans point1 to point6 for the first dot at 0.5 and fills that one only, so with point1
        /// and point2 filled the next call fills point3; with all six filled the call does nothing.
        /// </summary>
        public void FillPoints()
        {
            if (point1.Opacity == 0.5)
            {
                point1.Opacity = 1;
                // Every inner button is sized from point1's width so all dots match, and a
                // CornerRadius of 100 rounds any dot narrower than 200 into a circle.
                point1.Content = new Button()
                {
                    BackgroundColor = coloredDot,
                    WidthRequest = point1.Width,
                    HeightRequest = point1.Width,
                    CornerRadius = 100
                };
            }
            else if (point2.Opacity == 0.5)
            {
                point2.Opacity = 1;
                point2.Content = new Button()
                {
                    BackgroundColor = coloredDot,
                    WidthRequest = point1.Width,
                    HeightRequest = point1.Width,
                    CornerRadius = 100
                };
            }
            else if (point3.Opacity == 0.5)
            {
                point3.Opacity = 1;
                point3.Content = new Button()
                {
                    BackgroundColor = coloredDot,
                    WidthRequest = point1.Width,
                    HeightRequest = point1.Width,
                    CornerRadius = 100
                };
            }
            else if (point4.Opacity == 0.5)
            {
                point4.Opacity = 1;
                point4.Content = new Button()
                {
                    BackgroundColor = coloredDot,
                    WidthRequest = point1.Width,
                    HeightRequest = point1.Width,
                    CornerRadius = 100
                };
            }
            else if (point5.Opacity == 0.5)
            {
                point5.Opacity = 1;
                point5.Content = new Button()
                {
                    BackgroundColor = coloredDot,
                    WidthRequest = point1.Width,
                    HeightRequest = point1.Width,
                    CornerRadius = 100
                };
            }
            else if (point6.Opacity == 0.5)
            {
                point6.Opacity = 1;
                point6.Content = new Button()
                {
                    BackgroundColor = coloredDot,
                    WidthRequest = point1.Width,
                    HeightRequest = point1.Width,
                    CornerRadius = 100
                };
            }
        }

        /// <summary>
        /// Scans from point6 back to point1 and empties the first filled dot, so with three filled
        /// point3 is cleared; the exact opacity comparisons hold because these methods assign only
        /// 0.5 and 1.
        /// </summary>
        public void ClearPoints()
        {
            if (point6.Opacity == 1)
            {
                point6.Opacity = 0.5;
                point6.Content = null;
            }
            else if (point5.Opacity == 1)
            {
                point5.Opacity = 0.5;
                point5.Content = null;
            }
            else if (point4.Opacity == 1)
            {
                point4.Opacity = 0.5;
                point4.Content = null;
            }
            else if (point3.Opacity == 1)
            {
                point3.Opacity = 0.5;
                point3.Content = null;
            }
            else if (point2.Opacity == 1)
            {
                point2.Opacity = 0.5;
                point2.Content = null;
            }
            else if (point1.Opacity == 1)
            {
                point1.Opacity = 0.5;
                point1.Content = null;
            }
        }
        #endregion
    }
}
