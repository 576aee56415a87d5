/*
 * Revit external commands for privaRo exchange and prefab job setup, each a CommandBase subclass
 * whose ExecuteImplementation hands off to a private helper. The export and import commands pass
 * the command data, a file format and, for exports, a source manufacturer to a new
 * privaRoExportworker and return its result. The other commands show element parameters, launch an
 * external mapper program, create shared parameters, or loop a prefab job dialog. Most log a start
 * message through LogService first. Several commands catch and log exceptions, but the IMP, RME
 * IMPXML and mapper commands do not.
 */
using System;
using System.Reflection;
using System.IO;
using System.Diagnostics;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using JalriTix.Cad;
using JalriTix.Cad.Rme.MEP.privaRo;
using JalriTix.Cad.Mep.Manufacturer.Export;
using JalriTix.Cad.Rme.Params;
using JalriTix.Utils;
using JalriTix.Localizator;

using LicenseManagement.ApiClient.Module;
using Belmevex.Suite.RVT.Modules.Prefab.privaRo;

namespace Belmevex.Suite.RVT.Modules.Prefab.privaRo
{
    /// <summary>
    /// Serves only as a container for the nested command classes and has no members of its own.
    /// </summary>
    class Commands
    {
        /// <summary>
        /// IMP export with RME as the source manufacturer; exceptions from the worker are not
        /// caught here.
        /// </summary>
        [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
        [System.Reflection.Obfuscation(Exclude = true)]
        [Module(LicenseManagement.ApiClient.Module.Module.prefabsuite)]
        public class privaRoCommandIMP : CommandBase
        {
            [System.Reflection.Obfuscation(Exclude = true)]
            protected override Autodesk.Revit.UI.Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                return Execute_private(commandData, message, elements);
            }

            private Result Execute_private(ExternalCommandData revitCmd, string message, ElementSet elements)
            {
                // elements.Size counts the elements Revit passed in, and it may be zero; the
                // worker receives revitCmd, not this set.
                LogService.Log($"privaRo IMP export for {elements.Size} elements has been initialized!",
                    Serilog.Events.LogEventLevel.Information);

                return new privaRoExportworker().ExecuteExport(revitCmd, message, FileFormat.IMP,
                    JalriTix.Cad.Mep.Manufacturer.Export.SourceManufacturerEnum.RME, LogService);
            }
        }

        /// <summary>
        /// Takes the same path as the IMP command but uses the IMPXML format.
        /// </summary>
        [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
        [Module(LicenseManagement.ApiClient.Module.Module.prefabsuite)]
        public class privaRoCommandIMPXmlExportRME : CommandBase
        {
            protected override Autodesk.Revit.UI.Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                return Execute_private(commandData, message, elements);
            }

            private Result Execute_private(ExternalCommandData revitCmd, string message, ElementSet elements)
            {
                LogService.Log($"privaRo IMPXML export for {elements.Size} elements has been initialized!",
                    Serilog.Events.LogEventLevel.Information);

                return new privaRoExportworker().ExecuteExport(revitCmd, message, FileFormat.IMPXML,
                    JalriTix.Cad.Mep.Manufacturer.Export.SourceManufacturerEnum.RME, LogService);
            }
        }

        /// <summary>
        /// IMPXML export with FAB as the source manufacturer.
        /// </summary>
        [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
        [Module(LicenseManagement.ApiClient.Module.Module.prefabsuite)]
        [System.Reflection.Obfuscation(Exclude = true)]
        public class privaRoCommandIMPXmlExportFAB : CommandBase
        {
            [System.Reflection.Obfuscation(Exclude = true)]
            protected override Autodesk.Revit.UI.Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                // Starts as Failed, so an exception caught in Execute_Private, which logs only
                // e.Message, leaves the command reporting failure.
                Result res = Result.Failed;

                LogService.Log($"privaRo IMPXML Fabrication export for {elements.Size} elements has been initialized!",
                    Serilog.Events.LogEventLevel.Information);

                res = Execute_Private(commandData, message, res);

                return res;
            }

            private Result Execute_Private(ExternalCommandData commandData, string message, Result res)
            {
                try
                {
                    res = new privaRoExportworker().ExecuteExport(commandData, message, FileFormat.IMPXML,
                        JalriTix.Cad.Mep.Manufacturer.Export.SourceManufacturerEnum.FAB, LogService);
                }
                catch (Exception e)
                {
                    LogService.Log(e.Message, Serilog.Events.LogEventLevel.Error);
                }

                return res;
            }
        }

        /// <summary>
        /// Import counterpart: ExecuteImport takes no source manufacturer and, like the FAB export,
        /// returns Failed on any exception.
        /// </summary>
        [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
        [Module(LicenseManagement.ApiClient.Module.Module.prefabsuite)]
        public class privaRoCommandIMPXmlImport : CommandBase
        {
            protected override Autodesk.Revit.UI.Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                Result res = Result.Failed;

                LogService.Log($"privaRo IMPXML import for {elements.Size} elements has been initialized!",
                    Serilog.Events.LogEventLevel.Information);

                res = Execute_Private(commandData, message, res);

                return res;
            }

            private Result Execute_Private(ExternalCommandData commandData, string message, Result res)
            {
                try
                {
                    res = new privaRoExportworker().ExecuteImport(commandData, message, FileFormat.IMPXML, LogService);
                }
                catch (Exception e)
                {
                    LogService.Log(e.Message, Serilog.Events.LogEventLevel.Error);
                }

                return res;
            }
        }

        /// <summary>
        /// Passes the selected elements to ShowParameters, and logs no start message.
        /// </summary>
        [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
        [Module(LicenseManagement.ApiClient.Module.Module.prefabsuite)]
        public class privaRoCommandMappingHelper : CommandBase
        {
            protected override Autodesk.Revit.UI.Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                Result res = Result.Failed;

                res = Execute_Private(commandData, message, elements, res);

                return res;
            }

            private Result Execute_Private(ExternalCommandData commandData, string message, ElementSet elements, Result res)
            {
                try
                {
                    res = new privaRoExportworker().ShowParameters(commandData, message, elements);
                }
                catch (Exception e)
                {
                    LogService.Log(e.Message, Serilog.Events.LogEventLevel.Error);
                }

                return res;
            }
        }

        /// <summary>
        /// Runs under ReadOnly transaction mode and never touches the document; its only action is
        /// starting a separate program.
        /// </summary>
        [Autodesk.Revit.Attributes.Transaction(TransactionMode.ReadOnly)]
        [Module(LicenseManagement.ApiClient.Module.Module.prefabsuite)]
        public class privaRoCommandMapper : CommandBase
        {
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                LogService.Log("privaRo mapper started!",
                               Serilog.Events.LogEventLevel.Information);

                Execute_Private();

                // Reports Succeeded even when the executable is missing, and does not wait for the
                // started process to finish.
                return Result.Succeeded;
            }

            private void Execute_Private()
            {
                // The mapper executable is looked for in the folder of the assembly that holds
                // this command type.
                var directory = Path.GetDirectoryName(GetType().Assembly.Location);

                var executable = Path.Combine(directory, "JalriTix.Cad.privaRo.Mapper.exe");

                if (File.Exists(executable))
                {
                    Process process = new Process();

                    process.StartInfo = new ProcessStartInfo(executable);
                    // The current language code is the only argument passed to the mapper.
                    process.StartInfo.Arguments = TranslationProvider.LanguageCode;
                    
                    process.Start();
                }
                else
                {
                    LogService.Log("Mapper.exe not found", Serilog.Events.LogEventLevel.Error);
                }
            }
        }

        /// <summary>
        /// Creates both shared parameter sets inside a single transaction.
        /// </summary>
        [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
        [Module(LicenseManagement.ApiClient.Module.Module.prefabsuite)]
        public class privaRoCommandCreateParameters : CommandBase
        {
            protected override Autodesk.Revit.UI.Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                Result res = Result.Failed;

                res = Execute_Private(commandData, res);

                return res;
            }

            private Result Execute_Private(ExternalCommandData commandData, Result res)
            {
                try
                {
                    Document doc = commandData.Application.ActiveUIDocument.Document;
                    // If either creation call throws, the transaction is disposed without Commit
                    // and rolled back, so neither set is kept and Failed is returned.
                    using (Transaction tr = new Transaction(doc))
                    {
                        tr.Start("Create privaRo Parameters");

                        // Create shared parameters for privaRo use
                        SharedParams.CreateJalriTixMEPprivaRoParameters(doc);
                        SharedParams.CreateJalriTixMEPVOBParameters(doc);

                        tr.Commit();
                    }

                    LogService.Log($"privaRo parameters has been attached!", Serilog.Events.LogEventLevel.Information);
                    res = Result.Succeeded;
                }
                catch (Exception e)
                {
                    LogService.Log(e.Message, Serilog.Events.LogEventLevel.Error);
                }

                return res;
            }
        }

        /// <summary>
        /// Sets up prefab jobs by reopening the job dialog until it stops returning Succeeded.
        /// </summary>
        [Transaction(TransactionMode.Manual)]
        [Module(LicenseManagement.ApiClient.Module.Module.prefabsuite)]
        public class PrefabJobsConfigurationCmd : CommandBase
        {
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message,
                ElementSet elements)
            {
                // The helper's result is discarded, so the command always reports Succeeded, even
                // after the failure dialog.
                Execute_Private(commandData);
                return Result.Succeeded;
            }

            private Result Execute_Private(ExternalCommandData commandData)
            {
                var result = Result.Failed;
                try
                {
                    // The loop repeats while CreateOrSelectPrefabJobs returns Succeeded and ends
                    // on the first other result, which becomes the value Execute_Private returns.
                    do
                    {
                        result = JalriTix.Cad.Rme.MEP.Vob.Prefabrication.PrefabricationHandler.CreateOrSelectPrefabJobs(
                            true, false, commandData.Application.ActiveUIDocument);
                    } while (result == Result.Succeeded);

                    // The count comes from the shared PrefabricationJobs singleton after the loop
                    // ends.
                    LogService.Log(
                        $"PrefabJobs for {JalriTix.Cad.Rme.MEP.Vob.Prefabrication.PrefabricationJobs.Instance.PrefabJobs.Count} jobs has been initialized!",
                        Serilog.Events.LogEventLevel.Information);
                }
                catch (Exception e)
                {
                    // The user sees this generic dialog, and the exception message goes only to
                    // the log.
                    TaskDialog.Show("PrefabJobs configuration issue", "Issue occured in PrefabJob configurations.");
                    LogService.Log(e.Message, Serilog.Events.LogEventLevel.Error);
                }

                return result;
            }
        }
    }
}
