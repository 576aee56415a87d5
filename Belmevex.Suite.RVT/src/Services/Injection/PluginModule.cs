/*
 * Declares the bindings that IoC loads into its kernel. The licence and log managers are
 * singletons, so every IoC.Get call shares one instance of each. The Cutter model and library
 * interfaces use Ninject's default transient scope, so each request builds a new object.
 */
using Belmevex.Tracker;
using LicenseManagement.ApiClient;
using Ninject.Modules;

namespace Belmevex.Suite.RVT.Services.Injection
{
    public class PluginModule : NinjectModule
    {
        public PluginModule()
        {

        }
        public override void Load()
        {
            Bind<ILicenseManager>().To<LicenseManager>().InSingletonScope();
            Bind<ILogManager>().To<LogManager>().InSingletonScope();
            Bind<belmevex.Cutter.Model.ISlug>().To<belmevex.Cutter.Model.Slug>();
            Bind<belmevex.Cutter.Model.IStockItem>().To<belmevex.Cutter.Model.StockItem>();
            Bind<belmevex.Cutter.Model.IJob>().To<belmevex.Cutter.Model.Job>();
            Bind<belmevex.Cutter.Model.IRod>().To<belmevex.Cutter.Model.Rod>();
            Bind<belmevex.Cutter.Model.IBaseInfo>().To<belmevex.Cutter.Model.BaseInfo>();
            Bind<belmevex.Cutter.Lib.ICutter>().To<belmevex.Cutter.Lib.Cutter>();
        }
    }
}
