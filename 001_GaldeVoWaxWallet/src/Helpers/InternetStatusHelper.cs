/*
 * Extension methods on a ContentPage that confirm connectivity and fetch the active endpoint,
 * showing an alert and asking the main window to close when either step fails. CheckInternet
 * queues its work on the main thread and returns at once. GetActiveEndpoint first authenticates
 * with the stored user name and password. It then uses the returned token to request the endpoint,
 * and gives back null on every failure path.
 */
using GaldeVo.WaxWallet.ApiClient;
using GaldeVo.WaxWallet.Security;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Helpers
{
    public static class InternetStatusHelper
    {
        /// <summary>
        /// There is no await here, so the returned task completes once the work is queued, before
        /// any dialog is answered.
        /// </summary>
        public static async Task CheckInternet(this ContentPage page)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!App.IsConnected())
                {
                    // The dialog reappears each time Retry is chosen while still offline; only a
                    // restored connection or the close choice ends the loop.
                    while (true)
                    {
                        var result = await page.DisplayAlert(Strings.alert, Strings.NoConnection, Strings.retry, Strings.so_closeIcon);

                        if (result)
                        {
                            if (App.IsConnected())
                                break;
                        }
                        else
                        {
                            // The break is needed because the close request does not stop this
                            // loop by itself.
                            Process.GetCurrentProcess().CloseMainWindow();
                            break;
                        }
                    }
                }

            });
        }

        public static async Task<Endpoint> GetActiveEndpoint(this ContentPage page)
        {
            try
            {
                Endpoint ep = null;

                // Synchronous call; a null result or a non-success code takes the ConnectionError
                // branch.
                var authenticationResult = AuthenticationManager.Authenticate(AuthenticationHelper.Instance().UserName, AuthenticationHelper.Instance().Password);

                if (authenticationResult != null && authenticationResult.ResultCode == (int)ApiResultCode.Success)
                {
                    var result = await AppSettingsClient.GetActiveEndpoint(authenticationResult.Data.Token);

                    if (result.ResultCode == (int)ApiResultCode.Success)
                    {
                        ep = result.Data;
                    }
                    else
                    {
                        await page.DisplayAlert(Strings.alert, result.ResultMessage, Strings.so_closeIcon);
                        Process.GetCurrentProcess().CloseMainWindow();
                    }
                }
                else
                {
                    await page.DisplayAlert(Strings.alert, Strings.ConnectionError, Strings.so_closeIcon);
                    Process.GetCurrentProcess().CloseMainWindow();
                }
                // On the failure branches ep is still null, returned after the close request.
                return ep;
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Strings.alert, ex.Message, Strings.so_closeIcon);
                Process.GetCurrentProcess().CloseMainWindow();
                return default;
            }
        }
    }
}
