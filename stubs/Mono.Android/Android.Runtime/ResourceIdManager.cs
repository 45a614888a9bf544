// Stand-in for Mono.Android's Android.Runtime.ResourceIdManager (no Android here): Android renumbers the resource
// ids of referenced libraries here; this app references no library with Android resources, so there is nothing to
// renumber.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
