using GaldeVo.WaxWallet.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GaldeVo.WaxWallet.Extend;
using GaldeVo.WaxWallet.Views.Popups;
using GaldeVo.WaxWallet.Language;
namespace GaldeVo.WaxWallet.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AccountRescources : ContentPage
	{
		/// <summary>
		/// Page for showing account resources; all layout comes from the XAML file, compiled at
		/// build time.
		/// </summary>
		public AccountRescources()
		{
			// Must run first so the named XAML elements exist before any code uses them.
			InitializeComponent();
		}
	}
}
