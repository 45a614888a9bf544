using GaldeVo.WaxWallet.Utilities;
using GaldeVo.WaxWallet.ViewModels;
using GaldeVo.WaxWallet.Services;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountRescources : ContentPage
    {
        /// <summary>
        /// Created once in the constructor; the tap handlers and OnAppearing all reach the view
        /// model through this property.
        /// </summary>
        public AccountRescourcesViewModel ViewModel { get; set; }

        public AccountRescources()
        {
            InitializeComponent();
            // The page's FlowDirection mirrors the layout, but the column star weights are fixed
            // values, so ToggleRTL sets those itself.
            FlowDirection = ((App)Application.Current).IsRTL ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            ToggleRTL(((App)Application.Current).IsRTL);
            ViewModel =
               new AccountRescourcesViewModel(this) {
                   AccountName = App.CurrentAccount.AccountName != null ? App.CurrentAccount.AccountName : AppResources.ZeroMessageWallet
               };

            BindingContext = ViewModel;


            var cpuBtnTapGestureRecognizer = new TapGestureRecognizer();
            cpuBtnTapGestureRecognizer.Tapped += (s, e) => {
                ViewModel.CPUCommand.Execute(null);
            };
            cpuBtn.GestureRecognizers.Add(cpuBtnTapGestureRecognizer);

            var networkBtnTapGestureRecognizer = new TapGestureRecognizer();
            networkBtnTapGestureRecognizer.Tapped += (s, e) => {
                ViewModel.NetworkCommand.Execute(null);
            };
            networkBtn.GestureRecognizers.Add(networkBtnTapGestureRecognizer);

            var ramBtnTapGestureRecognizer = new TapGestureRecognizer();
            ramBtnTapGestureRecognizer.Tapped += (s, e) => {
                ViewModel.RAMCommand.Execute(null);
            };
            ramBtn.GestureRecognizers.Add(ramBtnTapGestureRecognizer);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Reapplied on every appearance so the column weights follow the app's IsRTL value
            // after it changes while the page exists.
            ToggleRTL(((App)Application.Current).IsRTL);
            ViewModel.RefreshCommand.Execute(null);
            // Selecting CPU after the refresh makes the page always open on the processing tab,
            // whichever tab was active before.
            ViewModel.CPUCommand.Execute(null);
        }


        /// <summary>
        /// Each tab header is a two-column grid whose star weights are swapped per direction, e.g.
        /// the CPU header goes 50/50 left-to-right and 30/70 right-to-left. Both grids must already
        /// define at least two columns.
        /// </summary>
        void ToggleRTL(bool isRTL)
        {
            if (isRTL)
            {
                cpuBtn.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) };
                cpuBtn.ColumnDefinitions[1] = new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) };

                networkBtn.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) };
                networkBtn.ColumnDefinitions[1] = new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) };

                ramBtn.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) };
                ramBtn.ColumnDefinitions[1] = new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) };
            }
            else
            {
                cpuBtn.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) };
                cpuBtn.ColumnDefinitions[1] = new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) };

                networkBtn.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star) };
                networkBtn.ColumnDefinitions[1] = new ColumnDefinition { Width = new GridLength(65, GridUnitType.Star) };

                ramBtn.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) };
                ramBtn.ColumnDefinitions[1] = new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) };
            }

        }
        
        internal async Task SetActiveTab(AccountRescourcesViewModel.ActiveTabType activeTab)
        {
            // Visibility and animation changes are posted to the main thread, so the returned task
            // finishes before they run.
            Device.BeginInvokeOnMainThread(() => {
                tabCpuSelected.IsVisible = activeTab == AccountRescourcesViewModel.ActiveTabType.CPU;
                // The fade-out is not awaited, so the fade back to full opacity starts
                // immediately.
                tabbsDetails.FadeOut(350);
                tabbsDetails.FadeTo(1, easing: Easing.CubicIn);
            });
        }
    }
}
