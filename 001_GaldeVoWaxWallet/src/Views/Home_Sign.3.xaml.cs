using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Newtonsoft.Json;
using GaldeVo.WaxWallet.Elements;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace GaldeVo.WaxWallet.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home_Sign : PopupFrameRadius
    {
		
	}
}
