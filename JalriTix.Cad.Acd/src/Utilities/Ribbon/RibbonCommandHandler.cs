/*
 * Routes ribbon button clicks to the AutoCAD command line. Execute takes the clicked RibbonButton,
 * looks its Id up in CommandCollection.CommandData, and sends the stored command plus a newline
 * through General.SendString. A parameter that is not a RibbonButton, or an id with no entry, does
 * nothing, and CanExecute always allows execution.
 */
using System;
using System.Windows.Input;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Windows;

namespace JalriTix.Cad.Acd.Utilities.Ribbon
{
    public class RibbonCommandHandler : ICommand
    {
        #region ICommand implementation
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var _ = Application.DocumentManager.MdiActiveDocument;
            if (parameter is RibbonButton)
            {
                RibbonButton btn = parameter as RibbonButton;
                if (CommandCollection.CommandData.ContainsKey(btn.Id))
                {
                    General.SendString(string.Format("{0}\n", CommandCollection.CommandData[btn.Id].ButtonCommand));
                }
            }
        }
        #endregion
    }
}
