using System.Diagnostics;
using Autodesk.Windows;
using JalriTix.Cad.Acd.Utilities;

namespace Belmevex.Suite.ACD.Utils
{
    public partial class SimpleButtonCmdHandler
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The pressed button's CommandParameter is a command, sent to the command line, or a web
        /// page (the Help items), opened in the browser.
        /// </summary>
        public void Execute(object parameter)
        {
            if (parameter is RibbonButton button && button.CommandParameter is string command)
            {
                if (command.StartsWith("http"))
                {
                    Process.Start(command);
                }
                else
                {
                    General.SendString(command + "\n");
                }
            }
        }
    }
}
