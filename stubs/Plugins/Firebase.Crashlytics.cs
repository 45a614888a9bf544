// Stand-in for Firebase Crashlytics (Xamarin.Firebase.Crashlytics; not served here): records what the app sends to
// the crash reporter. Device side of the stand-in: FirebaseCrashlytics.DeviceLog (log lines),
// FirebaseCrashlytics.DeviceExceptions (recorded throwables, also printed) and FirebaseCrashlytics.DeviceCustomKeys,
// which the host or a test reads.
using System;
using System.Collections.Concurrent;
using Java.Lang;

namespace Firebase.Crashlytics
{
    public class FirebaseCrashlytics
    {
        public static readonly ConcurrentQueue<string> DeviceLog = new ConcurrentQueue<string>();

        public static readonly ConcurrentQueue<Throwable> DeviceExceptions = new ConcurrentQueue<Throwable>();

        public static readonly ConcurrentDictionary<string, string> DeviceCustomKeys = new ConcurrentDictionary<string, string>();

        public static FirebaseCrashlytics Instance { get; } = new FirebaseCrashlytics();

        public void Log(string message)
        {
            DeviceLog.Enqueue(message);
        }

        public void RecordException(Throwable throwable)
        {
            DeviceExceptions.Enqueue(throwable);
            Console.WriteLine($"[crashlytics] {throwable.Message}");
        }

        public void SetCustomKey(string key, string value)
        {
            DeviceCustomKeys[key] = value;
        }
    }
}
