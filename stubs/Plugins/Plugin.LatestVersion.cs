// Stand-in for Plugin.LatestVersion (the package is not served here): the code only imports its namespace, so the
// namespace exists and holds nothing that can be called.
namespace Plugin.LatestVersion
{
    internal static class NamespaceHolder
    {
    }
}
