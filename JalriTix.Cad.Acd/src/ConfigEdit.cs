/*
 * Builds its own configuration manager for this assembly in the constructor and keeps the
 * resulting configuration for MyConf and EditConfig. EditConfig opens the configuration editor
 * modally on that configuration's file. It takes the editor's help location from the helpsite app
 * setting.
 */
using System;
using System.Windows;
using JalriTix.ConfigManager;
using JalriTix.ConfigManager.Editor;

namespace JalriTix.Cad.Acd
{
    /// <summary>
    /// this class allows to edit the configuration from an configuration editor
    /// </summary>
    public class ConfigEdit
    {
        Manager mConfigMan = null;
        System.Configuration.Configuration mConf = null;

        public ConfigEdit()
        {
            mConfigMan = new Manager(this.GetType().Assembly, true);
            mConf = mConfigMan.MyConfiguration;
        }

        public System.Configuration.Configuration MyConf
        {
            get{return mConf;}
        }

        /// <summary>
        /// starts an editor instance to configurate the add-in
        /// </summary>
        public void EditConfig()
        {
            // When the manager produced no configuration, no editor is shown.
            if (mConf != null)
            {
                ConfigEditor ed = new ConfigEditor();
                // If reading the helpsite setting fails, for example because the key is absent,
                // only the error message is shown; the editor still opens, just without a help
                // location.
                try
                {
                    ed.HelpContentLocation = mConf.AppSettings.Settings["helpsite"].Value.ToString();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
                ed.ConfigFilename = mConf.FilePath;
                ed.RunFromApplication = true;
                ed.ShowDialog();
            }
        }
    }
}
