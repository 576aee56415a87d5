namespace LicenseManagement.ApiClient.Network
{
    public class NetworkLicenseHandler
    {
        /// <summary>
        /// Static readonly, so these can only be set in the type initializer.
        /// </summary>
        static readonly string networkLicenseServerFolderPath;
        static readonly string networkLicenseServerPromptFileName;
    }
}
