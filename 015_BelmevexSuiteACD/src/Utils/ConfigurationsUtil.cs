using Belmevex.Suite.ACD.Properties;
using System.Configuration;

namespace Belmevex.Suite.ACD.Utils
{
    public class ConfigurationsUtil
    {
        /// <summary>
        /// Nothing reads it here. Callers use BelmevexSuiteConfigurations, which has a public
        /// setter.
        /// </summary>
        private static Configuration _configuration;

        public static Configuration BelmevexSuiteConfigurations { get; set; }
    }
}
