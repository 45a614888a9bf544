using GaldeVo.WaxWallet.Utilities;
using GaldeVo.WaxWallet.ViewModels;
using GaldeVo.WaxWallet.Services;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Linq;
using GaldeVo.WaxWallet.Helpers;
using Xamarin.Essentials;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountRescources : ContentPage
    {
        public AccountRescourcesViewModel ViewModel { get; set; }

        public AccountRescources()
        {
            InitializeComponent();
            // The page's layout direction follows the application-wide IsRTL flag, read once here
            // and again on each appearance through ToggleRTL.
            FlowDirection = ((App)Application.Current).IsRTL ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            // This must run after InitializeComponent, because ToggleRTL writes to the cpuBtn,
            // networkBtn and ramBtn grids created by the XAML.
            ToggleRTL(((App)Application.Current).IsRTL);
            // The view model receives the page itself, and the account name falls back to
            // AppResources.ZeroMessageWallet when the current account has no name.
            ViewModel =
               new AccountRescourcesViewModel(this) {
                   AccountName = App.CurrentAccount.AccountName != null ? App.CurrentAccount.AccountName : AppResources.ZeroMessageWallet
               };

            BindingContext = ViewModel;


            // The three tab buttons are grids with column definitions rather than buttons, so tap
            // recognizers send taps to the same view model commands that the Clicked handlers
            // below use.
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

            // Applying the direction again on every appearance lets an IsRTL change made while the
            // page was hidden take effect.
            ToggleRTL(((App)Application.Current).IsRTL);
            // The data is refreshed first, and then the CPU command runs, so the page reopens with
            // the CPU section selected.
            ViewModel.RefreshCommand.Execute(null);
            ViewModel.CPUCommand.Execute(null);
        }


        /// <summary>
        /// Each tab grid must define at least two columns, because indexes 0 and 1 are replaced.
        /// Star widths divide space by weight: with 30* and 70*, the first column gets 30% of the
        /// width.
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
        
        /// <summary>
        /// Device.BeginInvokeOnMainThread queues the work and returns at once, so the returned task
        /// completes without waiting for the tab animation.
        /// </summary>
        internal async Task SetActiveTab(AccountRescourcesViewModel.ActiveTabType activeTab)
        {
            Device.BeginInvokeOnMainThread(async () => {
                // Only the CPU indicator's visibility changes here; the other indicators are
                // handled by background colour in AnimationView.
                tabCpuSelected.IsVisible = activeTab == AccountRescourcesViewModel.ActiveTabType.Cpu;
                // Neither fade is awaited, so both run while AnimationView swaps the detail view.
                tabbsDetails.FadeOut(350);
                tabbsDetails.FadeTo(1, easing: Easing.CubicIn);
                await AnimationView(activeTab);
            });
        }

        void cpu_Clicked(System.Object s, System.EventArgs e) => ViewModel.CPUCommand.Execute(null);
        void net_Clicked(System.Object s, System.EventArgs e) => ViewModel.NetworkCommand.Execute(null);
        void ram_Clicked(System.Object s, System.EventArgs e) => ViewModel.RAMCommand.Execute(null);

        /// <summary>
        /// For each tab, the method fades out and removes the current detail view, dims the
        /// inactive buttons, highlights the active indicator, and then adds and fades in a new
        /// detail view built from the matching view model data.
        /// </summary>
        private async Task AnimationView(AccountRescourcesViewModel.ActiveTabType activeTab)
        {
            switch (activeTab)
            {
                case AccountRescourcesViewModel.ActiveTabType.Network:

                    // The container holds at most one detail view, so the first child faded here
                    // is the same child that is removed as the last one.
                    if (tabbsDetails.Children != null && tabbsDetails.Children.Count > 0)
                    {
                        // Awaiting the 200 ms fade keeps the old view visible until it has faded,
                        // before it is removed.
                        await tabbsDetails.Children.FirstOrDefault().FadeTo(0, 200);
                        tabbsDetails.Children.RemoveAt(tabbsDetails.Children.Count - 1);
                    }
                    // Inactive tabs are dimmed to 35% opacity, and the selected tab is fully
                    // opaque.
                    cpuBtn.Opacity      = 0.35;
                    networkBtn.Opacity  = 1;
                    ramBtn.Opacity      = 0.35;

                    tabCpuSelected.BackgroundColor      = Color.Transparent;
                    // The cast requires a Color resource keyed PrimaryColor in the application
                    // resources.
                    tabNetworkSelected.BackgroundColor  = (Color)Application.Current.Resources["PrimaryColor"];
                    tabRamSelected.BackgroundColor      = Color.Transparent;

                    // A new view is created on every switch, so it shows ViewModel.Network as it
                    // is at this moment.
                    tabbsDetails.Children.Add(new AccountRescources_NETWORK(ViewModel.Network));
                    // This 300 ms fade-in is not awaited, so the method returns while the new view
                    // is still appearing.
                    tabbsDetails.Children.FirstOrDefault().FadeTo(1, 300);

                    break;
                case AccountRescourcesViewModel.ActiveTabType.Ram:

                    if (tabbsDetails.Children != null && tabbsDetails.Children.Count > 0)
                    {
                        await tabbsDetails.Children.FirstOrDefault().FadeTo(0, 200);
                        tabbsDetails.Children.RemoveAt(tabbsDetails.Children.Count - 1);
                    }

                    cpuBtn.Opacity      = 0.35;
                    networkBtn.Opacity  = 0.35;
                    ramBtn.Opacity      = 1;

                    tabCpuSelected.BackgroundColor      = Color.Transparent;
                    tabNetworkSelected.BackgroundColor  = Color.Transparent;
                    tabRamSelected.BackgroundColor      = (Color)Application.Current.Resources["PrimaryColor"];


                    tabbsDetails.Children.Add(new AccountRescources_RAM(ViewModel.RAM));
                    tabbsDetails.Children.FirstOrDefault().FadeTo(1, 300);

                    break;

                // There is no default case, so a tab value other than these three leaves the
                // detail area and button styles unchanged.
                case AccountRescourcesViewModel.ActiveTabType.Cpu:

                    if (tabbsDetails.Children != null && tabbsDetails.Children.Count > 0)
                    {
                        await tabbsDetails.Children.FirstOrDefault().FadeTo(0, 200);
                        tabbsDetails.Children.RemoveAt(tabbsDetails.Children.Count - 1);
                    }

                    cpuBtn.Opacity      = 1;
                    networkBtn.Opacity  = 0.35;
                    ramBtn.Opacity      = 0.35;

                    tabCpuSelected.BackgroundColor      = (Color)Application.Current.Resources["PrimaryColor"];
                    tabNetworkSelected.BackgroundColor  = Color.Transparent;
                    tabRamSelected.BackgroundColor      = Color.Transparent;

                    tabbsDetails.Children.Add(new AccountRescources_CPU(ViewModel.CPU));
                    tabbsDetails.Children.FirstOrDefault().FadeTo(1, 300);


                    break;
            }
        }
    }
}
