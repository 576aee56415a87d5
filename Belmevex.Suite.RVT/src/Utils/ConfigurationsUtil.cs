/*
 * Loads the add-in's own configuration file once and serves appSettings values from it by key.
 */
using System;
using System.Configuration;
using System.Windows;
using Belmevex.Suite.RVT.Services;
using Belmevex.Suite.RVT.Utils;
using Ninject;
using Newtonsoft.Json;
using Serilog.Events;
using Belmevex.Tracker;

namespace Belmevex.Suite.RVT.Utils
{
    public class ConfigurationsUtil
    {
        /// <summary>
        /// Resolved from IoC on every access, so IoC.Initialize must have run before an error can
        /// be logged here.
        /// </summary>
        protected static ILogManager LogService => IoC.Get<ILogManager>();

        public ConfigurationsUtil() 
        {
            BelmevexSuiteConfigurations = GetBelmevexSuiteConfigurations();
        }

        /// <summary>
        /// Static and shared by all callers, and set only by the constructor, so it is null until
        /// the first instance is created.
        /// </summary>
        public static Configuration BelmevexSuiteConfigurations { get; set; }

        private Configuration GetBelmevexSuiteConfigurations()
        {
            // The file sits beside the assembly, e.g. "Suite.dll" maps to "Suite.dll.config".
            var path = typeof(ConfigurationsUtil).Assembly.Location;
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap
            {
                ExeConfigFilename = path + ".config"
            }, ConfigurationUserLevel.None);
        }

        public static string GetAppSetting(string appSettingKey)
        {
            string result;
            if (BelmevexSuiteConfigurations != null)
            {
                try
                {
                    // For a missing key the indexer returns null, so .Value throws; the catch then
                    // logs it and returns an empty string.
                    result = BelmevexSuiteConfigurations.AppSettings.Settings[appSettingKey].Value;
                }
                catch (Exception e)
                {
                    result = string.Empty;
                    LogService.Log("Can't load setting " + appSettingKey + " : " + e.Message, LogEventLevel.Error);
                }
            }
            else
            {
                result = string.Empty;
            }
            return result;
        }       
    }
}
