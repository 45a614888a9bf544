using Android.App;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace GaldeVo.WaxWallet.Droid
{
    [Activity(Label = "GaldeVo WAX Wallet", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Forms.Init installs the platform services and registers the renderers and
            // dependency services of the loaded assemblies, so it runs before the app is built.
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
        }
    }
}
