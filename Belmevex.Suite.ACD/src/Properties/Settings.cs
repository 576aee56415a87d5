using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.CodeDom.Compiler;

namespace Belmevex.Suite.ACD.Properties
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.8.1.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"h" +
            "ttp://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSch" +
            "ema\" />")]
        public StringCollection VisibleModules
        {
            get
            {
                return ((StringCollection)(this["VisibleModules"]));
            }
            set
            {
                this["VisibleModules"] = value;
            }
        }
    }
}
