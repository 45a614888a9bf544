/*
 * Lets the user enter a RAM purchase amount in a modal page. The constructor binds a view model
 * built with this page and starts with the buy button dimmed and disabled. The amount entry's
 * text-change handler enables the button once text is present and reverts input that is not a
 * number. Both buttons close the modal.
 */
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.Models;
using GaldeVo.WaxWallet.Services;
using GaldeVo.WaxWallet.ViewModels;
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountRescources_BuyRAM : ContentPage
    {
        ITranslator translator;
        private UpdateRAMRescourcesViewModel ViewModel;
        public AccountRescources_BuyRAM()
        {
            InitializeComponent();
            translator = DependencyService.Get<ITranslator>();
            ViewModel = new UpdateRAMRescourcesViewModel(this);
            BindingContext = ViewModel;
            // Starts dimmed and disabled because the amount entry begins empty;
            // Amount_box_TextChanged always sets both properties together.
            buyBtn.Opacity = 0.5;
            buyBtn.IsEnabled = false;
        }

        void Buy_Clicked(System.Object sender, System.EventArgs e)
        {
            // Closes only once an amount has been typed, since IsEnabled tracks that.
            if (buyBtn.IsEnabled)
            {
                Navigation.PopModalAsync();
            }
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        private void Amount_box_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Setting Text below raises this handler again, so the button state is recomputed
                // for the restored text.
                if (Amount_box.Text.Length > 0)
                {
                    buyBtn.Opacity = 1;
                    buyBtn.IsEnabled = true;
                }
                else
                {
                    buyBtn.Opacity = 0.5;
                    buyBtn.IsEnabled = false;
                }


                // Empty input is left alone so the field can be cleared.
                if (string.IsNullOrEmpty(e.NewTextValue))
                    return;

                double result;
                // With NumberStyles.Any and invariant culture, "1.5" or "1,000" parse, but "abc"
                // fails and the previous text is restored.
                if (!Double.TryParse(e.NewTextValue,
                                    NumberStyles.Any,
                                    CultureInfo.InvariantCulture,
                                    out result))
                {
                    ((Entry)sender).Text = e.OldTextValue;
                }
            }
            catch { }
        }

    }
}
