using System.Configuration;



using JalriTix.ConfigManager;

using JalriTix.ConfigManager.Editor;



namespace JalriTix.Cad.Ame

{
    /// <summary>
    /// Loads the add-in configuration through the manager for this assembly and opens its editor
    /// dialog.
    /// </summary>
    public class ConfigEdit

    {

        #region Members



        private Manager mConfigMan;

        private Configuration mConf;

        private string mConfigPath = "";



        #endregion



        #region Construktors



        /// <summary>Diese Funktion ist für Testzwecke gedacht, bzw. für die Konfiguration anderer Applikationsbundles

        /// Diese Funktion entspricht derjenigen Funktion, die im Startup aufgerufen wird.</summary>

        /// <param name="configPath">path to the config file</param>



        public ConfigEdit(string configPath)

        {

            mConfigPath = configPath;

            LoadConfig();

        }



        private void LoadConfig()

        {

            mConfigMan = new Manager(this.GetType().Assembly, true);   //used for dealing with config



            mConf = mConfigMan.MyConfiguration;

        }



        // Default construktor

        public ConfigEdit()

        {

            // With this constructor the config path stays empty, and that empty path is the one
            // handed to the editor.
            LoadConfig();

        }



        #endregion



        #region Properties



        public Configuration MyConf

        {

            get { return mConf; }

        }



        #endregion



        #region Methods



        /// <summary>Editieren der Configuration</summary>

        public void EditConfig()

        {

            // The editor opens only when the manager produced a configuration; otherwise the call
            // does nothing.
            if (mConf != null)

            {

                ConfigEditor confEditor = new ConfigEditor();

                confEditor.ConfigFilename = mConfigPath;

                confEditor.RunFromApplication = true;



                confEditor.ShowDialog();

            }

        }

        #endregion



    }

}
