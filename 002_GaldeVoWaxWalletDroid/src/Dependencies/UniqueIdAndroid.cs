/*
 * Gives shared code the Android device identifier. It reads the secure AndroidId setting through
 * the Forms context's content resolver.
 */
using GaldeVo.WaxWallet.Dependencies;
using Xamarin.Forms;

[assembly: Dependency(typeof(GaldeVo.WaxWallet.Droid.Dependencies.UniqueIdAndroid))]
namespace GaldeVo.WaxWallet.Droid.Dependencies
{
    public class UniqueIdAndroid : IDevice
    {
        public UniqueIdAndroid()
        {
        }

        #region IDevice Members

        public string GetIdentifier()
        {
            return Android.Provider.Settings.Secure.GetString(Forms.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
        }

        #endregion
    }
}
