// Stand-in for Mono.Android's Java.Util namespace (no Android here): FirebaseCrashLogger.cs imports it and calls
// nothing from it, so it holds no members.
namespace Java.Util
{
    internal static class JavaUtilNamespace
    {
    }
}
