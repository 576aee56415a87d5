/*
 * A machine identifier with its network licences, written as JSON by NetworkLicenseHandler.
 */
using System.Collections.Generic;

namespace LicenseManagement.ApiClient.Network
{
    public class PoolMachine
    {
        public string MachineIdentifier { get; set; }
        public List<NetworkLicense> NetworkLicenses { get; set; } = new List<NetworkLicense>();
    }
}
