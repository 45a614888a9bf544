using System;
using System.Linq;
using System.Threading.Tasks;
using GaldeVo.WaxWallet.Services;
using GaldeVo.WaxWallet.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    public partial class AccountRescources : ContentPage
    {
        /// <summary>
        /// The buttons only run the view-model commands, which decide the active tab.
        /// </summary>
        void cpu_Clicked(System.Object s, System.EventArgs e) => ViewModel.CPUCommand.Execute(null);
        void net_Clicked(System.Object s, System.EventArgs e) => ViewModel.NetworkCommand.Execute(null);
        void ram_Clicked(System.Object s, System.EventArgs e) => ViewModel.RAMCommand.Execute(null);

        /// <summary>
        /// Swaps the detail panel for the chosen tab: fades out and removes the current panel,
        /// highlights the chosen tab button and marker, then adds and fades in the new panel. Any
        /// other tab value changes nothing.
        /// </summary>
        private async Task AnimationView(AccountRescourcesViewModel.ActiveTabType activeTab)
        {
            switch (activeTab)
            {
                case AccountRescourcesViewModel.ActiveTabType.Network:

                    if (tabbsDetails.Children != null && tabbsDetails.Children.Count > 0)
                    {
                        // The fade-out is awaited so the old panel finishes disappearing before it
                        // is removed; without the await it would vanish abruptly.
                        await tabbsDetails.Children.FirstOrDefault().FadeTo(0, 200);
                        // Removes the last child while the fade ran on the first, so this relies
                        // on the container holding a single panel at a time.
                        tabbsDetails.Children.RemoveAt(tabbsDetails.Children.Count - 1);
                    }
                    // The selected tab button is fully opaque and the others dimmed to 0.35.
                    cpuBtn.Opacity      = 0.35;
                    networkBtn.Opacity  = 1;
                    ramBtn.Opacity      = 0.35;

                    tabCpuSelected.BackgroundColor      = Color.Transparent;
                    // The selection marker takes the app-wide "PrimaryColor" resource; a missing
                    // key throws here.
                    tabNetworkSelected.BackgroundColor  = (Color)Application.Current.Resources["PrimaryColor"];
                    tabRamSelected.BackgroundColor      = Color.Transparent;

                    tabbsDetails.Children.Add(new AccountRescources_NETWORK(ViewModel.Network));
                    // The fade-in is not awaited, so the method returns while the new panel is
                    // still appearing. This fades the first child, which is the new panel only
                    // because the old one was removed above.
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
