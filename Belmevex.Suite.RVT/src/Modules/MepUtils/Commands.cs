/*
 * Three Revit external commands for MEP work, each built on CommandBase so that exceptions are
 * logged through LogService and turned into Result.Failed. Position numbering shows a modal window
 * prefilled from a shared settings singleton, saves the confirmed choices back into that
 * singleton, and then hands the document to the numbering handler. The duct split and duct
 * transition commands each create a CurveSplitter and pass it the active UI document, reporting
 * Succeeded whenever that call returns. The ribbon code refers to these nested classes by their
 * full type names.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using JalriTix.Localizator;
using Belmevex.Suite.RVT.Services;
using Belmevex.Suite.RVT.Utils;
using LicenseManagement.ApiClient.Module;
using Serilog.Events;
using System;
using System.Windows;

namespace Belmevex.Suite.RVT.Modules.MepUtils
{
    /// <summary>
    /// Has no members of its own; it only groups the nested command classes, which the ribbon code
    /// imports with a using static directive.
    /// </summary>
    class Commands
    {
        [ModuleAttribute(LicenseManagement.ApiClient.Module.Module.meputils)]
        [Transaction(TransactionMode.Manual)]
        public class PositionNumberingCmd : CommandBase
        {
            /// <summary>
            /// Returns Cancelled when the window closes without confirmation. When it is confirmed,
            /// returns the numbering handler's own Result. Returns Failed, with message set to the
            /// exception text, when anything inside the try throws.
            /// </summary>
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {

                UIApplication uiApplication = commandData.Application;
                UIDocument uiDocument = uiApplication.ActiveUIDocument;
                Document doc = uiDocument.Document;

                Result res = Autodesk.Revit.UI.Result.Cancelled;


                // The handler is created before the try, so an exception from its constructor is
                // not handled by the catch below.
                JalriTix.Cad.Rme.MEP.PositionNumbering.PosNrCmdHandler posNrCmd = new JalriTix.Cad.Rme.MEP.PositionNumbering.PosNrCmdHandler();

                try
                {
                    

                    JalriTix.Cad.Rme.MEP.PositionNumbering.PosNrWindow posWindow = new JalriTix.Cad.Rme.MEP.PositionNumbering.PosNrWindow();

                    
                    // Stored values are copied into the window only when they are non-empty, so a
                    // null or empty setting leaves the window's own default in place.
                    if (!string.IsNullOrEmpty(JalriTix.Cad.Rme.MEP.PositionNumbering.SettingsPipeNumbering.Instance.PrefixPattern))
                    {
                        posWindow.PrefixPattern = JalriTix.Cad.Rme.MEP.PositionNumbering.SettingsPipeNumbering.Instance.PrefixPattern;                   
                    }

                    if(!string.IsNullOrEmpty(JalriTix.Cad.Rme.MEP.PositionNumbering.SettingsPipeNumbering.Instance.LevelPrefix))
                    {
                        posWindow.LevelPrefix = JalriTix.Cad.Rme.MEP.PositionNumbering.SettingsPipeNumbering.Instance.LevelPrefix;

                    }

                    // ShowDialog blocks until the window closes. Its nullable result is true only
                    // on confirmation, so both null and false fall to the Cancelled branch.
                    bool? dialogResult = posWindow.ShowDialog();

                    if (dialogResult.HasValue && dialogResult.Value)
                    {
                        //write selected value to Appsettings to remember it
                        JalriTix.Cad.Rme.MEP.PositionNumbering.SettingsPipeNumbering.Instance.LevelPrefix = posWindow.LevelPrefix;
                        // All five values are stored before numbering runs, so they stay
                        // remembered even if PositionNumbering then throws.
                        JalriTix.Cad.Rme.MEP.PositionNumbering.SettingsPipeNumbering.Instance.PrefixPattern = posWindow.PrefixPattern;
                        JalriTix.Cad.Rme.MEP.PositionNumbering.SettingsPipeNumbering.Instance.PipeRun = posWindow.PipeRun;
                        JalriTix.Cad.Rme.MEP.PositionNumbering.SettingsPipeNumbering.Instance.OwnParameter = posWindow.OwnParameter;
                        JalriTix.Cad.Rme.MEP.PositionNumbering.SettingsPipeNumbering.Instance.Ischecked = posWindow.ischecked;                        

                        res = posNrCmd.PositionNumbering(commandData, uiApplication, uiDocument, doc, LogService);
                    }
                    else 
                    {
                        res = Result.Cancelled;
                    }
                }
                catch (Exception ex)
                {
                    LogService.Log("An Error occured in position numbering. Reason: " + ex.Message, LogEventLevel.Error);
                    // Revit shows message to the user when the command returns Failed.
                    message = ex.Message;
                    res = Autodesk.Revit.UI.Result.Failed;
                }
                return res;
            }
        }

        [ModuleAttribute(LicenseManagement.ApiClient.Module.Module.meputils)]
        [Transaction(TransactionMode.Manual)]
        [Regeneration(RegenerationOption.Manual)]
        internal class DuctSplitCommand : CommandBase
        {
            /// <summary>
            /// Reports Succeeded whenever SplitCurve returns without throwing. On an exception it
            /// logs and returns Failed, but leaves message unset.
            /// </summary>
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                JalriTix.Cad.Rme.MEP.CurveSplitter curvecutouts = new JalriTix.Cad.Rme.MEP.CurveSplitter();
                try
                {
                    curvecutouts.SplitCurve(commandData.Application.ActiveUIDocument);
                    return Autodesk.Revit.UI.Result.Succeeded;
                }
                catch (Exception ex)
                {
                    LogService.Log("An Error occured in duct splitter. Reason: " + ex.Message, LogEventLevel.Error);
                    return Autodesk.Revit.UI.Result.Failed;
                }
            }
        }

        [ModuleAttribute(LicenseManagement.ApiClient.Module.Module.meputils)]
        [Transaction(TransactionMode.Manual)]
        [Regeneration(RegenerationOption.Manual)]
        public class DuctTransitionCommand : CommandBase
        {
            /// <summary>
            /// Same pattern as the split command, with the same CurveSplitter type, but calls
            /// CreateTransitionFitting on the active UI document.
            /// </summary>
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                JalriTix.Cad.Rme.MEP.CurveSplitter curvecutouts = new JalriTix.Cad.Rme.MEP.CurveSplitter();
                try
                {
                    curvecutouts.CreateTransitionFitting(commandData.Application.ActiveUIDocument);
                    return Autodesk.Revit.UI.Result.Succeeded;
                }
                catch (Exception ex)
                {
                    LogService.Log("An Error occured in duct transition command. Reason: " + ex.Message, LogEventLevel.Error);
                    return Autodesk.Revit.UI.Result.Failed;
                }
            }
        }
    }
}
