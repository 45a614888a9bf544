using System.Threading.Tasks;
using Xamarin.Essentials;

namespace GaldeVo.WaxWallet.Services
{
    public static class SecureService
    {
        /// <summary>
        /// The value kept in the device's secure storage under key, or null.
        /// </summary>
        public static Task<string> GetValue(string key)
        {
            return SecureStorage.GetAsync(key);
        }
    }
}
