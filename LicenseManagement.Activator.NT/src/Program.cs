/*
 * Reads a module identifier and activation code from the command line, activates that network
 * license for this device, saves the pool-machine record, then returns licenses.
 */
using System.Threading.Tasks;

using LicenseManagement.ApiClient;
using LicenseManagement.ApiClient.Network;

namespace LicenseManagement.Activator.NT
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            ILicenseManager licenseManager = new LicenseManager();

            var moduleIdentifier = args.Length > 0 ? args[0] : null;
            var activationCode = args.Length > 1 ? args[1] : null;

            // Either argument missing or empty ends the program quietly, with nothing activated or
            // saved.
            if (string.IsNullOrEmpty(moduleIdentifier) || string.IsNullOrEmpty(activationCode))
            {
                return;
            }
            var poolmachine = new PoolMachine();
            poolmachine.NetworkLicenses.Add(new NetworkLicense() { ModuleIdentifier = moduleIdentifier, ActivationCode = activationCode });
            poolmachine.MachineIdentifier = licenseManager.GetDeviceIdentifier();

            // Each Wait() blocks Main until its async call finishes, so licenses are fetched
            // before activation and activation finishes before saving.
            Task.Run(async () => { await licenseManager.GetLicences(""); }).Wait();

            Task.Run(async () => { await licenseManager.ActivateNetworkLicense(moduleIdentifier, activationCode); }).Wait();
            NetworkLicenseHandler.SaveNetworkLicense(poolmachine);
            licenseManager.ReturnLicenses();
        }
    }
}
