using System.Diagnostics;
using System.Threading.Tasks;
using GaldeVo.WaxWallet.ApiClient;
using GaldeVo.WaxWallet.Security;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Helpers
{
    public static class UpdateHelper
    {
        /// <summary>
        /// Asks the backend whether this app version must be updated; if so, says so and closes
        /// the app. When the backend cannot be reached nothing is shown.
        /// </summary>
        public static async Task CheckUpdate(ContentPage page)
        {
            var authenticationResult = AuthenticationManager.Authenticate(AuthenticationHelper.Instance().UserName, AuthenticationHelper.Instance().Password);

            if (authenticationResult == null || authenticationResult.ResultCode != (int)ApiResultCode.Success)
                return;

            var version = typeof(App).Assembly.GetName().Version.ToString();

            var result = await AppSettingsClient.CheckVersionUpdate(version, authenticationResult.Data.Token);

            if (result != null && result.ResultCode == (int)ApiResultCode.Success && result.Data)
            {
                await page.DisplayAlert(Strings.alert, SharedTranslator.GetText("UpdateRequired"), Strings.so_closeIcon);
                Process.GetCurrentProcess().CloseMainWindow();
            }
        }
    }
}
