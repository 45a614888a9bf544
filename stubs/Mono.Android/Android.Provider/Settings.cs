// Stand-in for Mono.Android's Android.Provider.Settings (no Android here): the device's system settings. The
// device's ANDROID_ID is made once (64 random bits in hex, as Android does) and kept in the device's system folder,
// so it stays the same for the device stand-in.
using System;
using System.IO;
using System.Security.Cryptography;
using Android.Content;
using Android.OS;

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            static readonly object _lock = new object();

            public static string GetString(ContentResolver resolver, string name)
            {
                var file = Path.Combine(DeviceStorage.SystemFolder, name);
                lock (_lock)
                {
                    if (!File.Exists(file))
                    {
                        if (name != AndroidId)
                            return null;
                        var bytes = new byte[8];
                        using (var random = RandomNumberGenerator.Create())
                            random.GetBytes(bytes);
                        File.WriteAllText(file, BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant());
                    }
                    return File.ReadAllText(file);
                }
            }
        }
    }
}
