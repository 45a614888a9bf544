/*
 * A modal page that creates its view model with a reference to itself, binds it, and runs its
 * refresh command at once so data loads as the page opens. Two click handlers each close the
 * modal, and a text-change handler enables the update button only while both the CPU and network
 * entries contain text.
 */
using System;
using GaldeVo.WaxWallet.Helpers;
using GaldeVo.WaxWallet.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountRescources_UpdateStake : ContentPage
    {
        readonly ITranslator translator;

        UpdateStakeRescourcesViewModel ViewModel;

        public AccountRescources_UpdateStake()
        {


            InitializeComponent();
            translator = DependencyService.Get<ITranslator>();
            ViewModel = new UpdateStakeRescourcesViewModel(this);
            this.BindingContext = ViewModel;
            ViewModel.RefreshCommand.Execute(null);
        }


        void Update_Clicked(System.Object sender, System.EventArgs e)
        {
            Navigation.PopModalAsync();
        }


        void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        private void box_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // If either Text is null, this access throws and the empty catch leaves the
                // button's current state unchanged.
                if (CPU_box.Text.Length > 0 && Network_box.Text.Length > 0)
                {
                    updateValues.Opacity = 1;
                    updateValues.IsEnabled = true;
                }
                else
                {
                    // Half opacity dims the button to match its disabled state.
                    updateValues.Opacity = 0.5;
                    updateValues.IsEnabled = false;
                }
            }
            catch
            {
            }

        }
    }
}
