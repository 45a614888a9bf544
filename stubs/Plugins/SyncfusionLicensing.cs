// Stand-in for Syncfusion.Licensing (the package is not served here): the licence check stays in
// force. RegisterLicense validates no key, so the app stays unlicensed; the Syncfusion stand-ins
// work as the unlicensed library's controls do.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
