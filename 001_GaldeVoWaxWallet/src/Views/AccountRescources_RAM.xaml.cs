using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class AccountRescources_RAM : global::Xamarin.Forms.ContentView {
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public AccountRescources_RAM(GaldeVo.WaxWallet.Models.RAMRescources rescource) {
            this.InitializeComponent();
            // Converts bytes to KB, so 2048 becomes 2.
            double used = ((double)(rescource.Used / 1024d));
            double max = ((double)(rescource.Max / 1024d));
            this.RAM_ProgressCircle.AnimationEasing = global::Xamarin.Forms.Easing.SinInOut;
            // Guards the division. With a zero or negative quota the ring is left unset and the
            // label reads "INF".
            if ((max > 0)) {
                ((global::Xamarin.Forms.ProgressBar)(this.RAM_ProgressCircle)).@Progress = ((double)(used / max));
                // The "#" format rounds to a whole number and prints nothing for zero, so 0 used
                // shows just "%". For example, 512 of 1024 gives "50%".
                string percent = System.String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:#}", ((double)(((double)(used / max)) * 100d)
                ));
                this.@percent.Text = (percent + "%");
            } else {
                this.@percent.Text = "INF";
            }
            // "#.##" also prints nothing for zero and drops trailing zeros. For example, 1536
            // bytes shows as "1.5 KB".
            this.@ratio.Text = (((used.ToString("#." +
                        "##", System.Globalization.CultureInfo.InvariantCulture) + " KB of "
                    ) + max.ToString("#.##", System.Globalization.CultureInfo.InvariantCulture)
                ) + " KB"
            );
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void BuyRAM_Clicked(object sender, global::System.EventArgs e) {
            this.Navigation.PushModalAsync(new global::GaldeVo.WaxWallet.Views.AccountRescources_BuyRAM());
        }
    }
}
