using System;
using System.IO;
using Newtonsoft.Json;

namespace LicenseManagement.ApiClient.Network
{
    public class NetworkLicenseHandler
    {
        /// <summary>
        /// Static readonly, so these can only be set in the type initializer.
        /// </summary>
        static readonly string networkLicenseServerFolderPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LicenseManagement.ApiClient", "NetworkLicense");
        static readonly string networkLicenseServerPromptFileName = "PoolMachine.json";

        /// <summary>
        /// Records this machine of the pool and the network licences activated for it.
        /// </summary>
        public static void SaveNetworkLicense(PoolMachine poolMachine)
        {
            Directory.CreateDirectory(networkLicenseServerFolderPath);
            File.WriteAllText(Path.Combine(networkLicenseServerFolderPath, networkLicenseServerPromptFileName), JsonConvert.SerializeObject(poolMachine));
        }

        /// <summary>
        /// The pool machine saved on this machine, or null when it is in no pool.
        /// </summary>
        public static PoolMachine LoadNetworkLicense()
        {
            string path = Path.Combine(networkLicenseServerFolderPath, networkLicenseServerPromptFileName);
            return File.Exists(path) ? JsonConvert.DeserializeObject<PoolMachine>(File.ReadAllText(path)) : null;
        }
    }
}
