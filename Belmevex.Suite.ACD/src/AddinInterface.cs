/*
 * Plugs the suite into AutoCAD. Initialize hooks the Idle event and prints a start message. The
 * first Idle event then checks that the local data folder and the acad.ini path belong together
 * before running the startup task. Terminate closes the shared log and returns licences. The
 * services come from the IoC kernel by binding name, so they are shared with the other plug-in
 * classes.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Belmevex.Suite.ACD.Services;
using Belmevex.Tracker;
using Belmevex.Suite.ACD.Utils;
using System.Windows;
using System;
using Autodesk.AutoCAD.Runtime;
using Ninject;

namespace Belmevex.Suite.ACD
{
    public class AddinInterface : PluginBase, IExtensionApplication
    {
        /// <summary>
        /// This hides PluginBase's static LogService. Both resolve the same named singleton, and
        /// LocalLogService below is that same object through its other interface.
        /// </summary>
        protected ILogManager LogService { get; } = IoC.Kernel.Get<ILogManager>(LocalLogManager.LOCAL_LOG_SERVICE_BINDING_NAME);

        protected ILocalLogManager LocalLogService { get; } = IoC.Kernel.Get<ILocalLogManager>(LocalLogManager.LOCAL_LOG_SERVICE_BINDING_NAME);

        /// <summary>
        /// Startup work is deferred to the Idle event. The message is skipped when no document
        /// is active.
        /// </summary>
        public void Initialize()
        {
            // The handler removes itself on the first Idle event, so the check and StartupTask run
            // once.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += Application_Idle;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor.WriteMessage("Initializing Belmevex Suite for AutoCAD MEP ...\n");
        }

        public void Terminate()
        {
            LogService.Close();
            // LicenseService is the instance property inherited from PluginBase.
            LicenseService.ReturnLicenses();
        }

        private async void Application_Idle(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle -= Application_Idle;
            var localAppDataFolderPath = ConfigurationsUtil.BelmevexSuiteLocalAppDataFolderPath;
            var userIniDataFilePath = CommonHelper.UserIniDataFile.FilePath;
            // The && short-circuits, so Substring runs only after both Contains tests pass. The
            // last test compares drive prefixes: a folder under "C:\Users\..." and an ini path
            // under "C:\Users\..." both give "C:" and pass, while "D:" against "C:" fails.
            if (!(localAppDataFolderPath.Contains(CommonHelper.UserIniDataFile.Section)
                && userIniDataFilePath.Contains("AutoCAD MEP")
                && localAppDataFolderPath.Substring(0, 2) == userIniDataFilePath.Substring(0, 2)
            ))
            {
                // The handler is already unhooked, so after this message the startup task does not
                // run again in this session.
                MessageBox.Show("Invalid UserDataCache and Acad.ini data.\n\nPlease make sure that there is both a C:\\Users\\[username]\\AppData\\LocalLow\\Autodesk\\AutoCAD MEP 20[xx]\\ data folder and also a C:\\Users\\[username]\\AppData\\Roaming\\AppCore\\Autodesk\\AutoCAD MEP 20[xx]\\R[xx.x]\\enu\\Support\\acad.ini configuration file.", "Belmevex Suite for BIM AutoCAD MEP", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The Idle handler is async void, so AutoCAD's Idle dispatch returns at this await
            // without waiting for the startup task.
            await new Tasks.StartupTask().Execute();
        }
    }
}
