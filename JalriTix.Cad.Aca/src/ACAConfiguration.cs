/*
 * Lazily creates one configuration manager from this assembly on first ConfigMan access.
 * EditConfiguration opens the configuration editor dialog on that manager's file and swallows any
 * exception, so a failure shows nothing to the user.
 */
using JalriTix.ConfigManager;

namespace JalriTix.Cad.Aca
{
    public static class ACAConfiguration
    {
        private static Manager mConfigMan;

        public static Manager ConfigMan
        {
            get
            {
                return mConfigMan ??=
                    new Manager(typeof(ACAConfiguration).Assembly, true);
            }
        }

        public static void EditConfiguration()
        {
            try
            {
                JalriTix.ConfigManager.Editor.ConfigEditor ed =
                        new JalriTix.ConfigManager.Editor.ConfigEditor();
                ed.ConfigFilename = ConfigMan.MyConfiguration.FilePath;
                ed.RunFromApplication = true;
                ed.ShowDialog();
            }
            catch (System.Exception)
            {                
            }
        }
    }
}
