/*
 * Shows the given text as a short toast without translating it.
 */
using Plugin.Toast;
using Plugin.Toast.Abstractions;

namespace GaldeVo.WaxWallet.Services
{
    public static class UserDialogs
    {
        public static void ShowToast(string message)
        {
            CrossToastPopUp.Current.ShowToastMessage(message, ToastLength.Short);
        }
    }
}
