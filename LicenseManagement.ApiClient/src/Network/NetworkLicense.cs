/*
 * Links one module identifier to the activation code used for it.
 */
namespace LicenseManagement.ApiClient.Network
{
    public class NetworkLicense
    {
        public string ModuleIdentifier { get; set; }
        public string ActivationCode { get; set; }
    }
}
