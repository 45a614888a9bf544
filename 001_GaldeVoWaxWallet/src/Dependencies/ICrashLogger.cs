using System;

namespace GaldeVo.WaxWallet.Dependencies
{
    /// <summary>
    /// Platform crash reporting; custom keys attach context to later reports.
    /// </summary>
    public interface ICrashLogger
    {
        void Send(string text);
        void Report(Exception ex);
        void SetCustomKey(string key, string data);
    }
}
