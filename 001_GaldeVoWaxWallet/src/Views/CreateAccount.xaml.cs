/*
 * Hosts the account creation screen. The constructor builds a view model from the chosen account
 * option and PIN, makes it the binding context, and resolves a crash logger for error reporting.
 * Back presses skip the preceding page, and two helpers switch the create button's look and
 * enabled state together.
 */
using GaldeVo.WaxWallet.Dependencies;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateAccount : ContentPage
    {
        /// <summary>
        /// Also the page's BindingContext, so XAML bindings such as BackCommand, IsBusy and
        /// Account.AccountName resolve against this view model.
        /// </summary>
        private CreateAccountViewModel ViewModel { get; set; }
        public ICrashLogger CrashLogger { get; set; }

        public CreateAccount(AccountOption accountOption, string pin)
        {
            InitializeComponent();
            ViewModel = new ViewModels.CreateAccountViewModel(this, accountOption, pin);
            BindingContext = ViewModel;
            CrashLogger = DependencyService.Get<ICrashLogger>();
        }
        void Username_box_TextChanged(System.Object sender, System.EventArgs e)
        {
        } 


        protected override bool OnBackButtonPressed()
        {
            try
            {
                // With a stack of A, B and this page, B is removed and the pop lands on A. With
                // fewer than two pages the index throws, the error is reported, and returning
                // false lets the platform handle the back press.
                var previousPage = Navigation.NavigationStack[Navigation.NavigationStack.Count - 2];
                Navigation.RemovePage(previousPage);
                Navigation.PopAsync();

                // Returning true marks the press as handled, so the platform pops nothing more.
                return true;
            }
            catch (Exception e)
            {
                CrashLogger.Report(e);
                return false;
            }
        }

        void EnableCreateButton()
        {
            createAccBtn.Opacity = 1.0;
            createAccBtn.IsEnabled = true;
        }

        void DisableCreateButton()
        {
            // Half opacity is the visual cue that pairs with IsEnabled being false, so the two are
            // set together.
            createAccBtn.Opacity = 0.5;
            createAccBtn.IsEnabled = false;
        }
    }
}
