/*
 * Lazily creates one shared configuration manager for this assembly, then opens the configuration
 * editor on that manager's configuration file as a modal dialog. Any error raised while doing so
 * is shown in a message box instead of propagating.
 */
using System;
using System.Windows.Forms;
using JalriTix.ConfigManager;

namespace JalriTix.Cad.Acd
{
    public static class ACDConfiguration
    {
        static Manager mConfigMan = null;

        public static JalriTix.ConfigManager.Manager ConfigMan
        {
            get
            {
                // The manager is built on first access and reused afterwards.
                if (mConfigMan == null) mConfigMan = new JalriTix.ConfigManager.Manager(typeof(ACDConfiguration).Assembly, true);
                return mConfigMan;
            }
        }

        /// <summary>
        /// starts an editor instance to configurate the add-in
        /// </summary>
        public static void EditConfiguration()
        {
            try
            {
                new JalriTix.ConfigManager.Editor.ConfigEditor()
                {
                    // Reading the file path here forces ConfigMan to build the manager before the
                    // dialog opens.
                    ConfigFilename = ConfigMan.MyConfiguration.FilePath,
                    RunFromApplication = true
                }
                .ShowDialog();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
    }
}
