/*
 * Shows a short translated "Loading" toast and returns an already completed task, so awaiting it
 * never waits for the toast.
 */
using System.Threading.Tasks;
using GaldeVo.WaxWallet.Helpers;
using Plugin.Toast;
using Plugin.Toast.Abstractions;

namespace GaldeVo.WaxWallet.Services
{
    public static class DialogService
    {
        /// <summary>
        /// Tells the user that work has started.
        /// </summary>
        public static Task ShowLoadingAsync()
        {
            CrossToastPopUp.Current.ShowToastMessage(SharedTranslator.GetText("Loading"), ToastLength.Short);
            return Task.CompletedTask;
        }
    }
}
