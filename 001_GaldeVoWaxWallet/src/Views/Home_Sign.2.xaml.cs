using GaldeVo.WaxWallet.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using GaldeVo.WaxWallet.Elements;
using Plugin.Toast;
using GaldeVo.WaxWallet.Helpers;
using EosSharp.Core.Helpers;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home_Sign : PopupFrameRadius
	{
        /// <summary>
        /// Popup view; PopupFrameRadius is the base type, so it is shown through the
        /// Rg.Plugins.Popup navigation stack.
        /// </summary>
        public Home_Sign()
        {
            // Loads the compiled XAML; named elements are null until this runs.
            InitializeComponent();
        }
	}
}
