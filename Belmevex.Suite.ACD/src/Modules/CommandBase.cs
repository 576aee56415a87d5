using Belmevex.Suite.ACD.Services;
using LicenseManagement.ApiClient;
using Ninject;

namespace Belmevex.Suite.ACD.Modules
{
    /// <summary>
    /// The static Licensed flag is shared by every class that imports CommandBase statically.
    /// Instances resolve the licence and log singletons by binding name.
    /// </summary>
    public class CommandBase
    {
        public static bool Licensed { get; set; } = false;

        protected LicenseManagement.ApiClient.ILicenseManager LicenseService { get; } = IoC.Kernel.Get<LicenseManagement.ApiClient.ILicenseManager>(LicenseManager.LICENSE_SERVICE_BINDING_NAME);

        protected Belmevex.Tracker.ILogManager LogService { get; } = IoC.Kernel.Get<Belmevex.Tracker.ILogManager>(Belmevex.Tracker.LocalLogManager.LOCAL_LOG_SERVICE_BINDING_NAME);
    }
}
