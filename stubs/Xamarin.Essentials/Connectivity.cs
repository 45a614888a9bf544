// Stand-in for Xamarin.Essentials' Connectivity (the served package throws on every device API): the phone's
// network. Device side of the stand-in: DeviceOnline (the host or a test sets it; the replacement servers on this
// machine are the network, so it starts on).
namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public static class Connectivity
    {
        public static bool DeviceOnline = true;

        public static NetworkAccess NetworkAccess => DeviceOnline ? NetworkAccess.Internet : NetworkAccess.None;
    }
}
