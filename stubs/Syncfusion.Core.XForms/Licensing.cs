// Stand-in for Syncfusion.Licensing: the app registers its key at start; nothing is checked.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>Accepts the call and validates nothing.</summary>
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
