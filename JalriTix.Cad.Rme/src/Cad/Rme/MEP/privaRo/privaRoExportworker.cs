/*
 * Links Revit elements to a privaRo export manager through three commands. Each command first
 * calls Init to create a fresh ExportManager and log dialog. Export and import then derive a
 * length unit from the document's display units and build the built-in and user mapping managers,
 * in that order, since both need the unit. Export collects elements from a prefab job or from the
 * user's selection, converts each into a member object marked as ordered, then sorts, numbers and
 * writes them. Import reads a project back and copies each position's latest production state onto
 * matching elements of the active document. ShowParameters only displays one selected element's
 * parameters, inside a transaction that is rolled back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using JalriTix.Windows.Forms;
using JalriTix.Localizator;
using JalriTix.Cad.Mep.Manufacturer.Export;
using JalriTix.Cad.Rme.Utils;
using JalriTix.Cad.Rme.Params;
using JalriTix.Cad.Rme.MEP.Vob.Prefabrication;
using JalriTix.Cad.Mep.Manufacturer.Export.privaRo;
using Belmevex.Tracker;

namespace JalriTix.Cad.Rme.MEP.privaRo
{
    /// <summary>
    /// Exports selected or prefab-job ductwork to privaRo, reads order states back onto elements,
    /// and shows element parameters.
    /// </summary>
    public class privaRoExportworker
    {
        // Declarations
        private ExportManager m_exportWorker;
        /// <summary>
        /// Replaced by every Init call. Export passes it by ref to WriteExport and shows it only
        /// when it holds entries.
        /// </summary>
        private LogManager.LogDLG m_log;
        /// <summary>
        /// Set by SetUnit, which must run before the mapping managers are built because they take
        /// this unit.
        /// </summary>
        private JalriTix.Mathematics.Units.Unit m_lUnit;
        /// <summary>
        /// Text parameter that export sets to the ordered state and import overwrites with the
        /// latest production state. Elements that lack it are left unchanged in both directions.
        /// </summary>
        private const string m_orderStateParameter = "ALG_OrderState";

        // Constructor
        public privaRoExportworker() { }

        // Methoden

        #region Download, Init, ShowParameters, ZoomButton

        /// <summary>
        /// Initialisierung
        /// </summary>
        private void Init(ExternalCommandData revitCmd)
        {
            // Init Export 
            m_exportWorker = new ExportManager();
            // The collection's source is always set to PrivaRoRME here, while ExecuteExport passes
            // its own source argument separately to the per-element conversion and to WriteExport.
            m_exportWorker.MepMemberCollection.TargetManufacturer = TargetManufacturerEnum.privaRo;
            m_exportWorker.MepMemberCollection.SourceManufacturer = SourceManufacturerEnum.PrivaRoRME;
            // A new log dialog per command keeps entries from an earlier run out of the current
            // one.
            m_log = new LogManager.LogDLG();
            m_log.ZoomButton.Click += new EventHandler(ZoomButton_Click);
        }

        /// <summary>
        /// Parameterliste anzeigen
        /// </summary>
        public Result ShowParameters(ExternalCommandData revitCmd, string message, ElementSet elements)
        {
            // Init
            Init(revitCmd);
            // Stays Failed when the selection is empty; it becomes Succeeded only once the grid
            // has been shown.
            Result result = Result.Failed;
            UIDocument uidoc = revitCmd.Application.ActiveUIDocument;
            ICollection<ElementId> collection = uidoc.Selection.GetElementIds();

            if (collection.Count == 0)
            {
                TaskDialog.Show("Revit privaRo Export", TranslationProvider.GetTranslation("You haven't selected any elements."));
            }
            else
            {
                // Transaction
                using (Transaction trans = new Transaction(uidoc.Document, "Retrieving element parameters for privaRo mapping"))
                {
                    // Nothing done inside this transaction persists, because it is always rolled
                    // back below before the dialog opens.
                    trans.Start();

                    // Propertie DLG
                    GenericPropertiesDLG propertieDlg = new GenericPropertiesDLG();

                    // Write Parameters into Property
                    JalriTix.Utils.PropertyRowCollection w_prc = new JalriTix.Utils.PropertyRowCollection();
                    // Only the first selected element is read. The break at the end of the body,
                    // and the one in the catch, end the loop after one pass, so if that element
                    // throws the grid shows only what was added before the failure.
                    foreach (ElementId elementId in collection)
                    {
                        try
                        {
                            Autodesk.Revit.DB.Element e = uidoc.Document.GetElement(elementId);
                            JalriTix.Utils.PropertyRow w_pr = new JalriTix.Utils.PropertyRow();

                            // Element Prameter
                            foreach (Autodesk.Revit.DB.Parameter param in e.GetOrderedParameters())
                            {
                                // Each parameter is added as a read-only string property under the
                                // "Element" category, with its value converted to text.
                                w_pr.Add(new JalriTix.Utils.PropertySpec(param.Definition.Name, typeof(string).AssemblyQualifiedName, "Element") { ReadOnlyProperty = true }, Parameters.GetParameterValueString(param));
                            }

                            // Add Element Parameters
                            w_prc.Add(w_pr);

                            // Type Parameter
                            Autodesk.Revit.DB.Element elementType = uidoc.Document.GetElement(e.GetTypeId());
                            // Type parameters go into the same row under the "Type" category, and
                            // only when the element has a type.
                            if (elementType != null)
                            {
                                foreach (Autodesk.Revit.DB.Parameter param in elementType.GetOrderedParameters())
                                {
                                    w_pr.Add(new JalriTix.Utils.PropertySpec(param.Definition.Name, typeof(string).AssemblyQualifiedName, "Type") { ReadOnlyProperty = true }, Parameters.GetParameterValueString(param));
                                }

                                // Add Type Parameters
                                w_prc.Add(w_pr);
                            }

                            break; // nur einmal durchlaufen
                        }
                        catch (Exception)
                        {
                            break;
                        }
                    }

                    // The rollback happens before the dialog, so the grid shows values already
                    // read and the document is left as it was.
                    trans.RollBack();

                    // Show Propertiegrid
                    propertieDlg.MySelectedObjects = w_prc;
                    propertieDlg.ShowDialog();
                    result = Result.Succeeded;
                }
            }
            // Result
            return result;
        }

        private void ZoomButton_Click(object sender, EventArgs e)
        {
        }

        #endregion

        #region Export privaro

        /// <summary>
        /// privaro Export
        /// </summary>
        public Result ExecuteExport(ExternalCommandData revitCmd, string message, FileFormat format, SourceManufacturerEnum source, ILogManager logService)
        {
            // Every failure in this method ends as Failed with the message logged. That includes a
            // user-mapping error rethrown below and the exception Revit raises when the user
            // cancels PickObjects.
            try
            {
                // Init
                Init(revitCmd);

                // Units
                Autodesk.Revit.DB.Units un = revitCmd.Application.ActiveUIDocument.Document.GetUnits();
                // The unit has to exist before the mapping managers are constructed just below.
                SetUnit(un);

                // Map Built in
                m_exportWorker.MappingBuiltIn = new ManufacturerMappingManager(m_lUnit, MappingType.BuiltIn, null, RmeUtils.GetLanguageCode(revitCmd.Application.Application.Language, true));

                if (m_exportWorker.MappingBuiltIn != null)
                {
                    // User Mapping
                    try
                    {
                        // A user-mapping failure shows a message box and is then rethrown to the
                        // outer catch, which logs it and returns Failed.
                        m_exportWorker.MappingUser = new ManufacturerMappingManager(m_lUnit, MappingType.User, null, RmeUtils.GetLanguageCode(revitCmd.Application.Application.Language, true));
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message);
                        throw;
                    }
                    // The language is set on both managers after construction, using the same code
                    // passed to their constructors.
                    m_exportWorker.MappingBuiltIn.Language = RmeUtils.GetLanguageCode(revitCmd.Application.Application.Language, true);
                    m_exportWorker.MappingUser.Language = RmeUtils.GetLanguageCode(revitCmd.Application.Application.Language, true);

                    // Prefranzungsjob firmenspezifisch wählen
                    if (PrefabricationHandler.SelectPrefabJobForExport(false, false) == Result.Cancelled)
                        return Result.Cancelled;

                    UIDocument uidoc = revitCmd.Application.ActiveUIDocument;
                    ICollection<ElementId> collection = null;

                    // PrivaRoRME and PrivaRoFAB each export the elements written to the prefab
                    // job, reached through the job parameter of the first matching element. Any
                    // other source makes the user pick the elements by hand.
                    if (source == SourceManufacturerEnum.PrivaRoRME)
                    {
                        Parameter parameter = FindPrefabJobParameter(uidoc.Document, SelectionMEP.GetPrivaRoRMEFilter());
                        collection = PrefabricationHandler.GetPrefabJobWrittenElements(uidoc.Document, SelectionMEP.GetPrivaRoRMEFilter(), parameter).Select(s => s.Id).ToList();
                    }
                    else if (source == SourceManufacturerEnum.PrivaRoFAB)
                    {
                        Parameter parameter = FindPrefabJobParameter(uidoc.Document, SelectionMEP.GetPrivaRoFABFilter());
                        collection = PrefabricationHandler.GetPrefabJobWrittenElements(uidoc.Document, SelectionMEP.GetPrivaRoFABFilter(), parameter).Select(s => s.Id).ToList();
                    }
                    else //Convervative export from selection.
                    {
                        collection = UtilRvt.ConvertReferencesToElements(uidoc.Document, uidoc.Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, "Please select the elements for privaRo export.").ToList()).Select(s => s.Id).ToList();
                    }

                    if (collection == null)
                        return  Result.Failed;

                    // An empty collection only shows a message and then falls through to Succeeded
                    // without writing any export.
                    if (collection.Count == 0)
                    {
                        TaskDialog.Show("Revit privaRo Exporter", TranslationProvider.GetTranslation("You haven't selected any elements."));
                    }
                    else
                    {
                        // Members have to be added before sorting. Numbering runs after sorting,
                        // so position numbers follow the sorted order.
                        WritePrefabJobToElements(format, source, logService, uidoc, collection);

                        m_exportWorker.MepMemberCollection.SortByPosition();
                        m_exportWorker.MepMemberCollection.AddPositionNumber();

                        // Export
                        m_exportWorker.WriteExport(format, source, ref m_log);

                        // The logged count is the number of objects in the member collection after
                        // conversion, which leaves out elements whose conversion threw.
                        logService.Log($"privaRo exporter : {m_exportWorker.MepMemberCollection.MyMEPExportObjects.Count} objects has been exported by privaRo exporter", Serilog.Events.LogEventLevel.Information);

                        if (m_log.HasLogEntries())
                        {
                            m_log.ShowDialog();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                message = e.Message;
                logService.Log($"{e.Message}", Serilog.Events.LogEventLevel.Error);
                return Result.Failed;
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Converts every element in one transaction and adds it to the export manager's member
        /// collection. For XML output each object's Combine is turned off. The order state text is
        /// the enum name, which is "ordered". An element that throws is logged and skipped, so it
        /// is neither added nor marked, while the transaction still commits the others.
        /// </summary>
        private void WritePrefabJobToElements(FileFormat format, SourceManufacturerEnum source, ILogManager logService, UIDocument uidoc, ICollection<ElementId> collection)
        {
            // Transaction
            using (Transaction trans = new Transaction(uidoc.Document, "Export ductwork to privaRo"))
            {
                trans.Start();

                foreach (ElementId elementId in collection)
                {
                    try
                    {
                        Element element = uidoc.Document.GetElement(elementId);

                        // Add Member
                        MEPMemberCollectionObject collectionObject = new MEPMemberCollectionObject();
                        ParamprivaRoSupport.GetPrivaRoInformation(element, ref collectionObject, source);

                        if (format == FileFormat.XML)
                        {
                            collectionObject.Combine = false;
                        }

                        m_exportWorker.MepMemberCollection.Add(collectionObject);

                        Parameter parameter = element.LookupParameter(m_orderStateParameter);
                        if (parameter != null)
                            parameter.Set(ProductionHistory.orderStatus.ordered.ToString());
                    }
                    catch (Exception ex)
                    {
                        logService.Log("Error in privaro export " + ex.Message, Serilog.Events.LogEventLevel.Error);
                    }
                }
                trans.Commit();
            }
        }

        #endregion

        /// <summary>
        /// Reads an privaRo XML file and writes each position's latest production state into the
        /// order state parameter of matching elements in this document.
        /// </summary>
        public Result ExecuteImport(ExternalCommandData revitCmd, string message, FileFormat iMPXML, ILogManager logService)
        {
            // Init
            Init(revitCmd);

            // The unit has to be set before the mapping managers, as in export.
            Autodesk.Revit.DB.Units un = revitCmd.Application.ActiveUIDocument.Document.GetUnits();
            SetUnit(un);

            // Map Built in
            m_exportWorker.MappingBuiltIn = new ManufacturerMappingManager(m_lUnit, MappingType.BuiltIn, null, RmeUtils.GetLanguageCode(revitCmd.Application.Application.Language, true));

            if (m_exportWorker.MappingBuiltIn != null)
            {
                // User Mapping
                try
                {
                    // Unlike export, a user-mapping failure here returns Failed directly after the
                    // message box.
                    m_exportWorker.MappingUser = new ManufacturerMappingManager(m_lUnit, MappingType.User, null, RmeUtils.GetLanguageCode(revitCmd.Application.Application.Language, true));
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                    return Result.Failed;
                }
                m_exportWorker.MappingBuiltIn.Language = RmeUtils.GetLanguageCode(revitCmd.Application.Application.Language, true);
                m_exportWorker.MappingUser.Language = RmeUtils.GetLanguageCode(revitCmd.Application.Application.Language, true);

                // The file is always read as XML. A null project skips the transaction and returns
                // Failed.
                Project project = m_exportWorker.ReadImport(FileFormat.XML, ref m_log);

                Document doc = revitCmd.Application.ActiveUIDocument.Document;

                if (project != null)
                {
                    // Transaktion
                    using (Transaction trans = new Transaction(doc, "Import privaRo data"))
                    {
                        trans.Start();

                        foreach (Position position in project.Positions)
                        {
                            // Positions are matched by file name only, ignoring folders, so a copy
                            // saved elsewhere under the same name still matches. Positions whose
                            // CadId finds no element, or whose element lacks the parameter, are
                            // skipped silently.
                            if (Path.GetFileName(position.CadFile) == Path.GetFileName(doc.PathName))
                            {
                                Element e = doc.GetElement(position.CadId);
                                if (e != null)
                                {
                                    Parameter state = e.LookupParameter(m_orderStateParameter);
                                    if (state != null)
                                    {
                                        state.Set(position.GetLatestProductionHistory());
                                    }
                                }
                            }
                        }

                        // The count covers every position in the project, including ones for other
                        // files or ones without a matching element.
                        logService.Log($"{ $"{project.Positions.Count}"} elements have been imported by privaRo importer", Serilog.Events.LogEventLevel.Information);

                        trans.Commit();
                    }
                    return Result.Succeeded;
                }
            }
            return Result.Failed;
        }

        /// <summary>
        /// Returns the shared prefab job parameter of the first non-type element that passes the
        /// filter and has it, or null when none does. Elements are scanned in collector order.
        /// </summary>
        private static Parameter FindPrefabJobParameter(Document doc, ElementFilter filter)
        {
            Parameter parameter = null;
            FilteredElementCollector collector = new FilteredElementCollector(doc);

            foreach (Element element in collector.WherePasses(filter).WhereElementIsNotElementType().ToElements().ToList())
            {
                parameter = element.get_Parameter(SharedParams.m_prefabJobGuid);
                if (parameter != null)
                    break;
            }

            return parameter;
        }

        #region Hilfs Methoden
        /// <summary>
        /// Centimetres, millimetres and metres map to matching units. Any other length display
        /// unit, such as feet, falls back to millimetres.
        /// </summary>
        private void SetUnit(Autodesk.Revit.DB.Units un)
        {
            switch (un.GetFormatOptions(UnitType.UT_Length).DisplayUnits)
            {
                case DisplayUnitType.DUT_CENTIMETERS:
                    m_lUnit = new JalriTix.Mathematics.Units.UnitCentimeter();
                    break;
                case DisplayUnitType.DUT_MILLIMETERS:
                    m_lUnit = new JalriTix.Mathematics.Units.UnitMillimeter();
                    break;
                case DisplayUnitType.DUT_METERS:
                    m_lUnit = new JalriTix.Mathematics.Units.UnitMeter();
                    break;
                default:
                    m_lUnit = new JalriTix.Mathematics.Units.UnitMillimeter();
                    break;
            }
            
        }
        #endregion
    }
}
