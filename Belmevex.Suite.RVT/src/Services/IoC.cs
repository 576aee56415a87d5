/*
 * Holds one static Ninject kernel for the plug-in; Initialize loads PluginModule's bindings into
 * it and must run before Get can resolve any bound interface.
 */
using Belmevex.Suite.RVT.Services.Injection;
using Ninject;

namespace Belmevex.Suite.RVT.Services
{
    public class IoC
    {
        public static IKernel Kernel { get; } = new StandardKernel();

        public static void Initialize()
        {
            using (PluginModule module = new PluginModule())
                Kernel.Load(module);
        }

        public static T Get<T>()
        {
            return Kernel.Get<T>();
        }
    }
}
