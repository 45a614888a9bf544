// Stand-in for Mono.Android's Java.Lang.Throwable (no Android here): a Java exception; FromException wraps a .NET
// exception so that Java APIs (the crash reporter) can take it.
using System;

namespace Java.Lang
{
    public class Throwable : Exception
    {
        public Throwable(string message, Exception innerException) : base(message, innerException)
        {
        }

        public static Throwable FromException(Exception exception)
        {
            return exception as Throwable ?? new Throwable(exception.Message, exception);
        }
    }
}
