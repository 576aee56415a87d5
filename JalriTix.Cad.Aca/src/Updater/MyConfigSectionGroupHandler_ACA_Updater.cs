/*
 * A configuration section group whose DisplayThemeSection property returns the child section named
 * DisplaythemesUpdaterConf, cast to MySectionHandlerDisplaytheme.
 */
using System.Configuration;

namespace JalriTix.Cad.Aca.Updater
{

    public sealed class MyConfigSectionGroupHandler_ACA_Updater : ConfigurationSectionGroup
    {
        [ConfigurationProperty("DisplaythemesUpdaterConf")]
        public MySectionHandlerDisplaytheme DisplayThemeSection
        {
            get
            {
                return (MySectionHandlerDisplaytheme)base.Sections["DisplaythemesUpdaterConf"];
            }
        }
    }

}
