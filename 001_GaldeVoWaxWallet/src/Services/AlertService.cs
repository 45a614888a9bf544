using System.Threading.Tasks;
using GaldeVo.WaxWallet.Helpers;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Services
{
    public static class AlertService
    {
        /// <summary>
        /// Shows the message over the main page with an OK button.
        /// </summary>
        public static Task DisplayAlert(string title, string message)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, SharedTranslator.GetText("OK"));
        }
    }
}
