using System;
using System.Globalization;
using GaldeVo.WaxWallet.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVo.WaxWallet.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AccountRescources_NETWORK : ContentView
	{
		public AccountRescources_NETWORK(NetworkRescources rescource)
		{
			InitializeComponent();
			// Both values are scaled by 1024 before display, so with Used 512 and Max 2048 the
			// ratio shows ".5 / 2" and the circle fills to 0.25.
			var used = rescource.Used / 1024D;
			var max = rescource.Max / 1024D;
			NETWORK_ProgressCircle.AnimationEasing = Easing.SinInOut;
			// A non-positive max skips the division and shows "∞" instead.
			if (max > 0)
			{
				NETWORK_ProgressCircle.Progress = used / max;
				// The percent uses the current culture, unlike the invariant ratio below.
				var percentage = string.Format("{0:0.##}", (used / max) * 100);
				percent.Text = $"{percentage}%";
			}
			else
			{
				percent.Text = "∞";
			}

			ratio.Text = $"{used.ToString("##.###", CultureInfo.InvariantCulture)} / {max.ToString("##.###", CultureInfo.InvariantCulture)}";
			total.Text = rescource.TotalStaked;
			staked.Text = rescource.SelfStaked;
			delegated.Text = rescource.DelegatedStacked;
		}

		void UpdateStake_Clicked(System.Object sender, System.EventArgs e)
		{
			// The modal push is not awaited.
			Navigation.PushModalAsync(new AccountRescources_UpdateStake());
		}
	}
}
