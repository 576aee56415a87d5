using Belmevex.Suite.ACD.Modules.AMEUtils;
using Belmevex.Suite.ACD.Modules.CAFMTools;
using Belmevex.Suite.ACD.Modules.privaRo;
using Belmevex.Suite.ACD.Modules.PropertyExchange;
using Ninject;
using Belmevex.Tracker;
using LicenseManagement.ApiClient;

namespace Belmevex.Suite.ACD.Services
{
    public class IoC
    {
        /// <summary>
        /// Created with its bindings before the first Get: the plug-in's initialisers resolve
        /// from it by name, and each name gives one shared instance.
        /// </summary>
        private static readonly IKernel _kernel;

        static IoC()
        {
            _kernel = new StandardKernel();
            _kernel.Bind<ILogManager, ILocalLogManager>().To<LocalLogManager>().InSingletonScope().Named(LocalLogManager.LOCAL_LOG_SERVICE_BINDING_NAME);
            _kernel.Bind<ILicenseManager>().To<LicenseManager>().InSingletonScope().Named(LicenseManager.LICENSE_SERVICE_BINDING_NAME);
        }

        public static IKernel Kernel
        {
            get
            {
                return _kernel;
            }
        }
    }
}
