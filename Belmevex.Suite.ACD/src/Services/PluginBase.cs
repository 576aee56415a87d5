using Belmevex.Tracker;
using LicenseManagement.ApiClient;
using Ninject;

namespace Belmevex.Suite.ACD.Services
{
    /// <summary>
    /// Base for the add-in and command classes. The static log properties and the per-instance
    /// licence property all resolve named singletons, so every subclass shares one log and one
    /// licence client.
    /// </summary>
    public class PluginBase : BaseApplication
    {
        internal static ILogManager LogService { get; } = IoC.Kernel.Get<ILogManager>(LocalLogManager.LOCAL_LOG_SERVICE_BINDING_NAME);

        internal static ILocalLogManager LocalLogService { get; } = IoC.Kernel.Get<ILocalLogManager>(LocalLogManager.LOCAL_LOG_SERVICE_BINDING_NAME);

        internal LicenseManagement.ApiClient.ILicenseManager LicenseService { get; }
            = IoC.Kernel.Get<LicenseManagement.ApiClient.ILicenseManager>(LicenseManager.LICENSE_SERVICE_BINDING_NAME);
    }
}
