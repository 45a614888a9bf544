// Stand-in for the storage of the phone (no device here): the folder that holds the device stand-in's shared
// storage (with its public Download folder) and its system settings. The host or a test sets Folder before launch
// (the device side of the stand-in).
using System.IO;

namespace Android.OS
{
    public static class DeviceStorage
    {
        public static string Folder { get; set; } = Path.Combine(Path.GetTempPath(), "android-device");

        internal static string SharedStorage
        {
            get
            {
                var shared = Path.Combine(Folder, "storage");
                // A phone's shared storage comes with its public folders.
                Directory.CreateDirectory(Path.Combine(shared, Environment.DirectoryDownloads));
                return shared;
            }
        }

        internal static string SystemFolder => Directory.CreateDirectory(Path.Combine(Folder, "system")).FullName;
    }
}
