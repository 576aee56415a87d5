/*
 * Provides the add-in with one lazily created configuration manager, built from this assembly. It
 * also opens a modal editor on that manager's configuration file and shows any failure in a
 * message box.
 */
namespace JalriTix.Cad.Ame
{
    using System;
    using System.Windows.Forms;
    using JalriTix.ConfigManager;
    using JalriTix.ConfigManager.Editor;

    public static class AMEConfiguration
    {
        private static Manager mConfigMan;

        public static Manager ConfigMan
        {
            get
            {
                if (mConfigMan == null)
                {
                    // This is created on first access, and later calls reuse the same instance,
                    // which EditConfiguration then shares.
                    mConfigMan = new Manager(typeof(AMEConfiguration).Assembly, true);
                }
                return mConfigMan;
            }
        }

        public static void EditConfiguration()
        {
            try
            {
                ConfigEditor editor1 = new ConfigEditor();
                editor1.ConfigFilename = ConfigMan.MyConfiguration.FilePath;
                editor1.RunFromApplication = true;
                editor1.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
