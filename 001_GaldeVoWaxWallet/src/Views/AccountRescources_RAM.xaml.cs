/*
 * Fills a RAM usage view once, in the constructor, with a progress circle, a percentage and a KB
 * ratio, and a button opens a purchase page.
 */
using System;
using System.Globalization;
using GaldeVo.WaxWallet.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountRescources_RAM : ContentView {
        public AccountRescources_RAM(RAMRescources rescource) {
            InitializeComponent();
            // Dividing by 1024 gives KB. For example, Used 512000 and Max 1024000 give 500 and
            // 1000, so the progress is 0.5 and the text is "50%".
            double used = rescource.Used / 1024d;
            double max = rescource.Max / 1024d;
            RAM_ProgressCircle.AnimationEasing = Easing.SinInOut;
            // A zero max would divide by zero, so the circle is left unset and INF is shown.
            if (max > 0) {
                RAM_ProgressCircle.Progress = used / max;
                string percentage = string.Format(CultureInfo.InvariantCulture, "{0:#}", used / max * 100d);
                percent.Text = percentage + "%";
            } else {
                percent.Text = "INF";
            }
            ratio.Text = used.ToString("#.##", CultureInfo.InvariantCulture) + " KB of " + max.ToString("#.##", CultureInfo.InvariantCulture) + " KB";
        }
        
        private void BuyRAM_Clicked(object sender, EventArgs e) {
            Navigation.PushModalAsync(new AccountRescources_BuyRAM());
        }
    }
}
