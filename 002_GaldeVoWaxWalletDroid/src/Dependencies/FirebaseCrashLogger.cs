/*
 * Connects the shared crash-logger abstraction to Firebase Crashlytics on Android. Each method
 * fetches the Crashlytics singleton and forwards its arguments, so the calls need no setup and may
 * come in any order.
 */
using GaldeVo.WaxWallet.Dependencies;
using System;
using Firebase.Crashlytics;
using Java.Lang;
using Java.Util;
using GaldeVo.WaxWallet.Droid.Dependencies;

[assembly: Xamarin.Forms.Dependency(typeof(FirebaseCrashLogger))]
namespace GaldeVo.WaxWallet.Droid.Dependencies
{
    public class FirebaseCrashLogger : ICrashLogger
    {
        public void Send(string text)
        {
            var crashlytics = FirebaseCrashlytics.Instance;

            crashlytics.Log(text);
        }

        public void Report(System.Exception ex)
        {
            var crashlytics = FirebaseCrashlytics.Instance;
            // Crashlytics records Java throwables, so the .NET exception is wrapped first;
            // RecordException files it as a non-fatal report.
            Throwable t = Throwable.FromException(ex);
            crashlytics.RecordException(t);
        }
        
        public void SetCustomKey(string key, string value)
        {
            var crashlytics = FirebaseCrashlytics.Instance;
            crashlytics.SetCustomKey(key, value);
        }
    }
}
