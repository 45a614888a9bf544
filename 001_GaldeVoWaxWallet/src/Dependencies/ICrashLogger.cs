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

        /// <summary>
        /// Custom keys for a chain error's name and description.
        /// </summary>
        const string EOS_ERROR_NAME = "error_name";
        const string EOS_ERROR_WHAT = "error_what";
    }
}
