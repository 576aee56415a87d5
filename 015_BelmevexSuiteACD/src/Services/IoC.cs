using Belmevex.Suite.ACD.Modules.AMEUtils;
using Belmevex.Suite.ACD.Modules.CAFMTools;
using Belmevex.Suite.ACD.Modules.privaRo;
using Belmevex.Suite.ACD.Modules.PropertyExchange;
using Ninject;

namespace Belmevex.Suite.ACD.Services
{
    public class IoC
    {
        /// <summary>
        /// Static readonly, so it can only be assigned in a static initializer or constructor.
        /// Until then Kernel returns null.
        /// </summary>
        private static readonly IKernel _kernel;

        public static IKernel Kernel
        {
            get
            {
                return _kernel;
            }
        }
    }
}
