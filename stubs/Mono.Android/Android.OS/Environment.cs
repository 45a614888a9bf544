// Stand-in for Mono.Android's Android.OS.Environment (no Android here): the public folders of the device's shared
// storage (see DeviceStorage).
using System.IO;

namespace Android.OS
{
    public static class Environment
    {
        public static readonly string DirectoryDownloads = "Download";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(Path.Combine(DeviceStorage.SharedStorage, type));
        }
    }
}
