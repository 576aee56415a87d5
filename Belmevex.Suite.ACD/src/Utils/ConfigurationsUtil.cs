using Belmevex.Suite.ACD.Properties;
using System;
using System.Configuration;
using System.IO;
using System.Linq;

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

        /// <summary>
        /// The user's local data folder of AutoCAD MEP (AppData\LocalLow\Autodesk\AutoCAD MEP 20xx),
        /// the newest release found; empty when there is none.
        /// </summary>
        public static string BelmevexSuiteLocalAppDataFolderPath
        {
            get
            {
                var autodesk = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "AppData", "LocalLow", "Autodesk");
                return Directory.Exists(autodesk) ? Directory.GetDirectories(autodesk, "AutoCAD MEP *").OrderBy(d => d).LastOrDefault() ?? "" : "";
            }
        }
    }
}
