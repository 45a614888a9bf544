using System.Threading.Tasks;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;

namespace GaldeVo.WaxWallet.Services
{
    public static class FingerprintService
    {
        /// <summary>
        /// Asks the sensor to confirm the user of the named account; true when it does.
        /// </summary>
        public static async Task<bool> ProcessAuthentication(string accountName)
        {
            var result = await CrossFingerprint.Current.AuthenticateAsync(new AuthenticationRequestConfiguration(AppResources.EnterFingerprintToLogin, accountName) { CancelTitle = AppResources.Cancel });
            return result.Authenticated;
        }
    }
}
