/*
 * Shows a CPU resource summary built from a CPURescources value. The constructor scales used and
 * max down by 1000, drives a progress circle and percent label from their ratio, and copies the
 * stake strings into labels; a button handler opens the stake editor modally.
 */
using System;
using System.Globalization;
using GaldeVo.WaxWallet.Models;
using RendaNo.Wallet.EosSdk;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountRescources_CPU : ContentView
    {
        #region constructor ---------------------------------------------------------------

        public AccountRescources_CPU(CPURescources rescource)
        {
            InitializeComponent();

            // Example: Used 2500 and Max 10000 become 2.5 and 10, giving progress 0.25 and "25.0
            // %".
            decimal used = (decimal)(rescource.Used / 1000D);
            decimal max = (decimal)(rescource.Max / 1000D);
            CPU_ProgressCircle.AnimationEasing = Easing.SinInOut;
            // Skips the decimal division when max is zero or negative, which would otherwise
            // throw.
            if (max > 0M)
            {
                CPU_ProgressCircle.Progress = (double)(used / max);
                // InvariantCulture keeps a dot separator on any device locale.
                var dCpuPercent = string.Format(CultureInfo.InvariantCulture, "{0:F1}", ((used / max) * 100M));
                percent.Text = string.Concat(dCpuPercent, @" %");
            }
            else
            {
                percent.Text = "0.0 %";
            }
            ratio.Text = string.Concat(used.ToString(CultureInfo.InvariantCulture), @" / ", max.ToString(CultureInfo.InvariantCulture), @" ms Left");

            total.Text = rescource.TotalStaked;
            staked.Text = rescource.SelfStaked;
            delegated.Text = rescource.DelegatedStacked;
        }

        #endregion

        #region private methods ----------------------------------------------------------------

        private void UpdateStake_Clicked(object sender, EventArgs e)
        {
            // Shows the stake editor as a modal page over the current one.
            Navigation.PushModalAsync(new AccountRescources_UpdateStake());
        }

        #endregion

    }
}
