/*
 * Code-behind for a six-dot PIN confirmation page. It builds a ConfirmPinViewModel, passing the
 * page itself, which implements IFillPoints and IClearPoints. Each dot's state is its Opacity: 0.5
 * means empty and 1 means filled. FillPoints and ClearPoints add or remove one dot per call, and
 * DrawPoints resets all six. When the page appears outside the transfer flow, it may offer
 * fingerprint login, which skips typed digits and goes straight to account creation or login.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Services;

using GaldeVo.WaxWallet.Interfaces;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Services;
using GaldeVo.WaxWallet.ViewModels;

namespace GaldeVo.WaxWallet.Views 
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmPin : ContentPage, IFillPoints, IClearPoints
    {
        /// <summary>
        /// Created once in the constructor and used as the binding context; OnAppearing reads its
        /// flags and account.
        /// </summary>
        protected ConfirmPinViewModel ViewModel { get; set; }
        /// <summary>
        /// Fill colour for the inner dot buttons, read once from the application resources.
        /// </summary>
        Color coloredDot;


        public ConfirmPin(bool isCreate, List<int> pin, AccountOption account, bool isOnClick)
        {
            InitializeComponent();

            // Set before the view model is created, so every later FillPoints call has a colour to
            // use.
            coloredDot = (Color)Application.Current.Resources["Light"];

            // The page passes itself in, so the view model receives an object that implements the
            // dot interfaces.
            ViewModel = new ConfirmPinViewModel(this, isCreate, pin, account, isOnClick);
            BindingContext = ViewModel;

        }


        /// <summary>
        /// Runs on every appearance. The fingerprint prompt is skipped for the transfer flow, when
        /// fingerprint persistence is off, or when the active account name is null or empty.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (!ViewModel.IsFromTransfer)
            {
                if (Stato.Instance.PersistFingerprint && !string.IsNullOrEmpty(ViewModel.ActiveAccount.Name))
                {
                    try
                    {
                        ViewModel.IsBusy = true;
                        // The account name is lowercased before it is handed to the fingerprint
                        // service.
                        var authenticated = await FingerprintService.ProcessAuthentication(ViewModel.ActiveAccount.Name.ToLower());

                        if (authenticated)
                        {
                            // No digits were typed on this path, so an empty list is passed
                            // together with true.
                            if (ViewModel.IsValidPin(new List<int>(), true))
                            {
                                ViewModel.Pins.Clear();
                                // The popup is closed without animation before the loading dialog
                                // appears. IsCreate then chooses between creating the account and
                                // logging in.
                                await PopupNavigation.Instance.PopAsync(false);
                                await DialogService.ShowLoadingAsync();

                                if (ViewModel.IsCreate)
                                    await ViewModel.CreateAccount();

                                else
                                    await ViewModel.LoginAccount();
                            }

                            ViewModel.IsBusy = false;
                        }
                        else
                        {
                            // A failed fingerprint check removes the most recently filled dot.
                            ClearPoints();
                        }

                        ViewModel.IsBusy = false;

                    }
                    catch (Exception)
                    {
                        // Exceptions from authentication or the account calls end here. Only the
                        // busy flag is cleared, and nothing is shown to the user.
                        ViewModel.IsBusy = false;
                    }
                }
            }
        }

        /// <summary>
        /// Puts all six dots in the empty state, including border and background. The 0.5 opacity
        /// is the marker that FillPoints and ClearPoints test for.
        /// </summary>
        public void DrawPoints()
        {

            point1.Opacity = 0.5;
            point1.Content = null;
            point1.BorderColor = Color.White;
            point1.BackgroundColor = Color.FromHex("#986EF1");

            point2.Opacity = 0.5;
            point2.Content = null;
            point2.BorderColor = Color.White;
            point2.BackgroundColor = Color.FromHex("#986EF1");

            point3.Opacity = 0.5;
            point3.Content = null;
            point3.BorderColor = Color.White;
            point3.BackgroundColor = Color.FromHex("#986EF1");

            point4.Opacity = 0.5;
            point4.Content = null;
            point4.BorderColor = Color.White;
            point4.BackgroundColor = Color.FromHex("#986EF1");

            point5.Opacity = 0.5;
            point5.Content = null;
            point5.BorderColor = Color.White;
            point5.BackgroundColor = Color.FromHex("#986EF1");

            point6.Opacity = 0.5;
            point6.Content = null;
            point6.BorderColor = Color.White;
            point6.BackgroundColor = Color.FromHex("#986EF1");
        }

        /// <summary>
        /// Fills the leftmost dot whose opacity is 0.5 and then stops. For example, with dots 1 and
        /// 2 filled, a call fills dot 3. With all six filled, nothing changes. Exact double
        /// comparison works because only the literals 0.5 and 1 are ever assigned.
        /// </summary>
        public void FillPoints()
        {

            if (point1.Opacity == 0.5)
            {
                point1.Opacity = 1;
                // Every inner button is sized from point1.Width, so the filled dots match the
                // first one. The large corner radius draws each button as a circle.
                point1.Content = new Button
                {
                    BackgroundColor = coloredDot,
                    WidthRequest = point1.Width,
                    HeightRequest = point1.Width,
                    CornerRadius = 100
                };

                return;
            }

            if (point2.Opacity == 0.5)
            {
                point2.Opacity = 1;
                point2.Content = new Button
                {
                    BackgroundColor = coloredDot,
                    WidthRequest = point1.Width,
                    HeightRequest = point1.Width,
                    CornerRadius = 100
                };

                return;
            }

            if (point3.Opacity == 0.5)
            {
               point3.Opacity = 1;
                point3.Content = new Button
                {
                    BackgroundColor = coloredDot,
                    WidthRequest = point1.Width,
                    HeightRequest = point1.Width,
                    CornerRadius = 100
                };

                return;
            }

            if (point4.Opacity == 0.5)
            {
                point4.Opacity = 1;
                point4.Content = new Button
                {
                    BackgroundColor = coloredDot,
                    WidthRequest = point1.Width,
                    HeightRequest = point1.Width,
                    CornerRadius = 100
                };

                return;
            }

            if (point5.Opacity == 0.5)
            {
                point5.Opacity = 1;
                point5.Content = new Button
                {
                    BackgroundColor = coloredDot,
                    WidthRequest = point1.Width,
                    HeightRequest = point1.Width,
                    CornerRadius = 100
                };

                return;
            }

            if (point6.Opacity == 0.5)
            {
                point6.Opacity = 1;
                point6.Content = new Button
                {
                    BackgroundColor = coloredDot,
                    WidthRequest = point1.Width,
                    HeightRequest = point1.Width,
                    CornerRadius = 100
                };

                return;
            }
        }

        /// <summary>
        /// Mirrors FillPoints from the right: it empties the rightmost dot with opacity 1, one per
        /// call. For example, with dots 1 to 3 filled, dot 3 is cleared. Border and background are
        /// left as they are.
        /// </summary>
        public void ClearPoints()
        {

            if (point6.Opacity == 1)
            {
                point6.Opacity = 0.5;
                point6.Content = null;
                return;
            }

            if (point5.Opacity == 1)
            {
                point5.Opacity = 0.5;
                point5.Content = null;
                return;
            }

            if (point4.Opacity == 1)
            {
                point4.Opacity = 0.5;
                point4.Content = null;
                return;
            }

            if (point3.Opacity == 1)
            {
                point3.Opacity = 0.5;
                point3.Content = null;
                return;
            }

            if (point2.Opacity == 1)
            {
                point2.Opacity = 0.5;
                point2.Content = null;
                return;
            }

            if (point1.Opacity == 1)
            {
                // Reached only when dot 1 is the sole filled dot. With none filled, the method
                // does nothing.
                point1.Opacity = 0.5;
                point1.Content = null;
                return;
            }
        }
    }
}
