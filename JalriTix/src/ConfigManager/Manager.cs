using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace JalriTix.ConfigManager
{
    /// <summary>
    /// Gives access to the .config file of an assembly (the file beside it, named
    /// "&lt;assembly&gt;.dll.config") and to its appSettings.
    /// </summary>
    public class Manager
    {
        private Configuration m_Configuration;

        /// <summary>
        /// The configuration of the assembly that creates the manager
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Manager() : this(Assembly.GetCallingAssembly(), false)
        {
        }

        /// <summary>
        /// The configuration of the given assembly
        /// </summary>
        public Manager(Assembly assembly) : this(assembly, false)
        {
        }

        /// <summary>
        /// The configuration of the given assembly. With createIfMissing a missing .config file is
        /// written (empty), so that it can be opened in the editor.
        /// </summary>
        public Manager(Assembly assembly, bool createIfMissing)
        {
            m_Configuration = ConfigurationManager.OpenExeConfiguration(assembly.Location);
            if (createIfMissing && !File.Exists(m_Configuration.FilePath))
            {
                m_Configuration.Save(ConfigurationSaveMode.Full, true);
            }
        }

        /// <summary>
        /// The configuration of the calling assembly, for one environment and account of the
        /// service whose settings are published at url.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Manager(string environment, string account, string url) : this(Assembly.GetCallingAssembly(), false)
        {
            Environment = environment;
            Account = account;
            Url = url;
        }

        public string Environment { get; }

        public string Account { get; }

        public string Url { get; }

        /// <summary>
        /// The configuration; its FilePath names the .config file
        /// </summary>
        public Configuration MyConfiguration
        {
            get { return m_Configuration; }
        }

        /// <summary>
        /// The value of an appSettings key, or null if the key is not set
        /// </summary>
        public string GetValueForAppsetting(string key)
        {
            KeyValueConfigurationElement element = m_Configuration.AppSettings.Settings[key];
            return element?.Value;
        }
    }
}
