/*
 * Gathers the HVAC ducts and duct fittings selected in the active drawing into a member collection
 * and hands it to an export manager that writes a privaRo export. StartExport loads the built-in
 * and user mapping tables, asks for a selection, and builds one collection object per part from
 * part data, engineering data and every attached property set. It then sorts and numbers the
 * members by position, writes the export and shows the log if warnings were added. The property
 * set named by the PSetNameprivaRo setting runs through every step: it can be imported from a file
 * beside the assembly, attached to parts, checked during export and stamped with a not-ordered
 * production status.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Aec.Building.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Aec.Building.DatabaseServices;
using Autodesk.Aec.Building.Hvac.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows.Forms;

using JalriTix.Cad.Aca.PropertyManager;
using JalriTix.Cad.Aca.Utils;
using JalriTix.Cad.Acd.Utilities;

using JalriTix.Mathematics.Units;
using JalriTix.LogManager;
using JalriTix.Cad.Mep.Manufacturer.Export;
using JalriTix.Cad.Mep.Manufacturer.Export.privaRo;
using System.Collections;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.Aec.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Exception = System.Exception;

namespace JalriTix.Cad.Ame.privaRo
{
    public class KlimaxExporter_MemberDataCollection
    {
        /// <summary>
        /// Holds the current selection. AddPSetToSelectedMembers clears it when done, while
        /// StartExport leaves its last selection in place.
        /// </summary>
        private Cad.Acd.Utilities.Selection m_selAcad;
        /// <summary>
        /// Replaced by a new dialog at the start of each StartExport and written to by
        /// GetPropertySets during that run; it is null before the first export.
        /// </summary>
        private LogDLG m_log;
        /// <summary>
        /// Created once in the constructor and reused by every StartExport call on this instance,
        /// including its mapping properties.
        /// </summary>
        private Cad.Mep.Manufacturer.Export.ExportManager m_exportWorker;
        /// <summary>
        /// Passed to both mapping managers and also set as their Language after loading.
        /// </summary>
        private const string m_supportedLanguage = "de_DE";
        private const string m_productionHistory = "productionHistory";

        /// <summary>
        /// The export manager is fixed to read Autodesk HVAC parts and write for the privaRo
        /// target; every later step relies on these two settings.
        /// </summary>
        public KlimaxExporter_MemberDataCollection()
        {
            this.m_exportWorker = new Cad.Mep.Manufacturer.Export.ExportManager();
            this.m_exportWorker.MepMemberCollection.TargetManufacturer = Cad.Mep.Manufacturer.Export.TargetManufacturerEnum.privaRo;
            this.m_exportWorker.MepMemberCollection.SourceManufacturer = Cad.Mep.Manufacturer.Export.SourceManufacturerEnum.AutodeskHVAC;
        }

        public void AddPSetToSelectedMembers()
        {
            // A fresh selection each call, so the allowed classes added in SelectMembers start
            // from an empty set.
            this.m_selAcad = new Cad.Acd.Utilities.Selection();
            SelectMembers();
            if (this.m_selAcad.ObjectIDs.Count > 0) 
            {
                // One exception anywhere in the loop ends it, so ids after the failing one get no
                // property set; the transaction is still committed.
                Transaction acTrans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction();
                try 
                {
                    // Instanciate a Property Manager to access the PSet properties of each element
                    MyPropertyManager pMan = new MyPropertyManager();
                    foreach (ObjectId id in this.m_selAcad.ObjectIDs) 
                    {
                        // When an entity lacks the set, the definition is imported first so that
                        // AddPropertySetToEntity can find it by name.
                        if(!pMan.CheckForPsetAtEntity(AMEConfiguration.ConfigMan.GetValueForAppsetting("PSetNameprivaRo"), id, false))
                        {
                            ImportPSet(pMan);
                        }
                        // Attach the property set to the element
                        pMan.AddPropertySetToEntity(AMEConfiguration.ConfigMan.GetValueForAppsetting("PSetNameprivaRo"), id);
                    }
                } 
                catch (Exception)
                { }
                acTrans.Commit();
            }
            // Clearing the field lets a later SelectMembers call build its own selection.
            this.m_selAcad = null;
        }

        private void ImportPSet(MyPropertyManager pMan)
        {
            try
            {
                // The file named by PSetFileLocation is looked up relative to this assembly's
                // folder. If the setting holds an absolute path, Path.Combine returns it
                // unchanged.
                string path = System.IO.Path.GetDirectoryName(this.GetType().Assembly.Location);
                string file = AMEConfiguration.ConfigMan.GetValueForAppsetting("PSetFileLocation");
                string fullName = System.IO.Path.Combine(path, file);
                if (System.IO.File.Exists(fullName))
                {
                    ACAStyleUtils.ImportStyle(fullName, AMEConfiguration.ConfigMan.GetValueForAppsetting("PSetNameprivaRo"), Cad.Aca.Utils.StyleType.PropertySet);
                }
                else
                {
                    // A missing file is reported to the user, and any other failure during the
                    // import is swallowed silently.
                    MessageBox.Show(String.Format("File {0} not found!\nCan't import propertyset!", fullName));
                }
            }
            catch (Exception)
            {
            }
        }

        public void UpdateMappingFile()
        {
            try 
            {
                // Passes the configuration of a new ConfigEdit to the downloader; any exception's
                // message is shown to the user.
                MappingDownloader downloader = new Cad.Mep.Manufacturer.Export.MappingDownloader();
                downloader.UpdateMapping(new ConfigEdit().MyConf);
            }
            catch (Exception ex) 
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void CheckMappingFile()
        { 
        }

        /// <summary>
        /// Starts the export of modelparts from AutoCAD to an privaRo export file
        /// </summary>
        public void StartExport(FileFormat format)
        {
            // Declared outside the try so that the finally block can dispose it on every path.
            Transaction trans = null;
            try 
            { 
                this.m_selAcad = new Cad.Acd.Utilities.Selection();
                this.m_log = new LogDLG();
                this.m_log.ZoomButton.Click += new System.EventHandler(this.ZoomButton_Click);
                // Millimeters is only a starting value; GetDrawingUnits replaces it before either
                // mapping is built.
                Unit currentUnit = Unit.Millimeters;
                SourceManufacturerEnum sourceManufacturer = SourceManufacturerEnum.AutodeskHVAC ;
                trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction();
                currentUnit = GeneralAcaTools.GetDrawingUnits();
                try 
                {
                    // Load the built in mapping table
                    this.m_exportWorker.MappingBuiltIn = new ManufacturerMappingManager(currentUnit, MappingType.BuiltIn, null, m_supportedLanguage, null);
                }
                catch (Exception ex) 
                {
                    MessageBox.Show(ex.Message);
                }
                // If the built-in constructor threw, the assignment never happened, so
                // MappingBuiltIn is null on a first run or keeps the previous run's table on this
                // reused worker. When it is null, nothing is exported.
                if(this.m_exportWorker.MappingBuiltIn != null)
                {
                    try 
                    {
                        // A failing user mapping is reported, but the export goes on without it.
                        this.m_exportWorker.MappingUser = new ManufacturerMappingManager(currentUnit, MappingType.User, null, m_supportedLanguage, null);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                    this.m_exportWorker.MappingBuiltIn.Language = m_supportedLanguage;
                    // If loading the user mapping threw, MappingUser can still be null here, and
                    // its language is then left unset.
                    if (this.m_exportWorker.MappingUser != null)
                        this.m_exportWorker.MappingUser.Language = m_supportedLanguage;
                    // Select Members to process
                    SelectMembers();
                    // An empty selection ends the run without writing anything.
                    if (this.m_selAcad.ObjectIDs.Count > 0)
                    {
                       
                        // Members are read in a separate transaction that CreateMemberCollection
                        // opens while this outer one is still active.
                        CreateMemberCollection(sourceManufacturer);
                        // Sorting must come before numbering so that the position numbers follow
                        // the sorted order.
                        this.m_exportWorker.MepMemberCollection.SortByPosition();
                        this.m_exportWorker.MepMemberCollection.AddPositionNumber();

                        // m_log is passed by ref, so WriteExport can add entries or replace the
                        // dialog; the check below uses whatever m_log then refers to.
                        this.m_exportWorker.WriteExport(format, sourceManufacturer, ref m_log);
                        if (m_log.HasLogEntries()) 
                        {
                            this.m_log.ShowDialog();
                        }
                    }
                }
                else 
                {
                    MessageBox.Show("No Mapping file found!");
                }
                // The outer transaction is committed even when the mapping is missing. An
                // exception skips the commit, and the finally block then disposes it, which
                // discards its changes.
                trans.Commit();
            }
            catch (Exception ex) 
            {
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                if (trans != null)
                    trans.Dispose();
            }
        }

        private void ZoomButton_Click(object sender, EventArgs e)
        {
            // Zooms to the handle of the log's current entry; any exception is swallowed.
            try 
            {
                if (this.m_log != null)
                {
                    // Zoom to the item causing the warning
                    new ZoomTools().ZoomToHandle(this.m_log.GetCurrentHandle());
                }
            }
            catch (Exception )
            { }
        }

        private void SelectMembers()
        {
            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;

            if (this.m_selAcad == null)
            {
                this.m_selAcad = new Cad.Acd.Utilities.Selection();
            }

            // Only objects of exactly these two classes can be selected, which matches the exact
            // type checks in CreateMemberCollection.
            this.m_selAcad.AllowedClasses.Add(typeof(Duct), null);
            this.m_selAcad.AllowedClasses.Add(typeof(DuctFitting), null);

            // A false result only writes a message; callers still check the id count themselves.
            if (!this.m_selAcad.CollectObjectIDs(false)) 
            {
                editor.WriteMessage("No objects selected");
            }
        }

        /// <summary>
        /// Builds one collection object per selected duct or fitting and adds it to the export
        /// manager's collection. Its transaction stays active while GetMemberPropertys reads the
        /// part's style through the top transaction.
        /// </summary>
        private void CreateMemberCollection(SourceManufacturerEnum source)
        {
            using (Transaction trans = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                try
                {
                    MyPropertyManager pMan = new MyPropertyManager();
                    bool combine = true;
                    // TryParse writes false when CombineParts is missing or not a boolean,
                    // overriding the true initial value; for example, "yes" gives false.
                    Boolean.TryParse(AMEConfiguration.ConfigMan.GetValueForAppsetting("CombineParts"), out combine);
                    // Instanciate a Property Manager to access the PSet properties of each element
                    foreach (ObjectId id in this.m_selAcad.ObjectIDs)
                    {
                        DBObject acDbObj = trans.GetObject(id, OpenMode.ForRead);
                        if (acDbObj.GetType() == typeof(Duct) ||
                            acDbObj.GetType() == typeof(DuctFitting))
                        {
                            // Check existence of PSet element
                            try
                            {
                                bool addPset = false;
                                // A missing or invalid AutoAddPSet also parses to false, so the
                                // property set is then never added automatically.
                                Boolean.TryParse(AMEConfiguration.ConfigMan.GetValueForAppsetting("AutoAddPSet"), out addPset);
                                if (addPset)
                                {
                                // addPset is always true inside this branch, so true is what
                                // reaches the third argument.
                                if (!pMan.CheckForPsetAtEntity(AMEConfiguration.ConfigMan.GetValueForAppsetting("PSetNameprivaRo"), id, addPset))
                                {
                                    ImportPSet(pMan);
                                    pMan.AddPropertySetToEntity(AMEConfiguration.ConfigMan.GetValueForAppsetting("PSetNameprivaRo").ToString(), id);
                                }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A property-set failure is shown to the user, but the part is
                                // still collected below.
                                MessageBox.Show(ex.Message);
                            }

                            // Building MemberObject
                            MEPMemberCollectionObject mIndexObj = new MEPMemberCollectionObject();

                            // Check for element type
                            if (acDbObj.GetType() == typeof(Duct) ||
                                acDbObj.GetType() == typeof(DuctFitting))
                            {
                                Member member = (Member)acDbObj;

                                mIndexObj.Combine = combine;

                                if (member is Duct)
                                {
                                    Duct elem = member as Duct;
                                    // Only ducts get a Length field; fittings are collected
                                    // without one.
                                    mIndexObj.AddMEPDataField("Length", elem.Length.ToString());
                                }
                                // The handle must be set before GetMemberPropertys runs, because
                                // GetPropertySets passes it to the log so the zoom button can find
                                // the part.
                                mIndexObj.Handle = member.Handle.ToString();
                                GetMemberPropertys(member, ref mIndexObj);
                                GetPrivaRoInformation(member, ref mIndexObj, source);
                                this.m_exportWorker.MepMemberCollection.Add(mIndexObj);
                                // Each collected part has its production-history property set to
                                // notOrdered during collection, before WriteExport runs.
                                pMan.SetValuesFromPropertyByName(AMEConfiguration.ConfigMan.GetValueForAppsetting("PSetNameprivaRo"), AMEConfiguration.ConfigMan.GetValueForAppsetting("PSetProductionHistory"), member, ProductionHistory.orderStatus.notOrdered.ToString());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception outside the per-part try ends the loop for all remaining parts,
                    // and the transaction is still committed below.
                    MessageBox.Show(ex.ToString());
                }
                trans.Commit();
            }
        }

        private static void GetPrivaRoInformation(DBObject elem, ref MEPMemberCollectionObject objMEP, SourceManufacturerEnum source)
        {
            // cadFile comes from the file name of the part's database, and every other field gets
            // the fixed text its helper returns.
            objMEP.AddMEPDataField("cadFile", GetPathName(elem));
            objMEP.AddMEPDataField("property", GetProjectName(elem));
            objMEP.AddMEPDataField("building", GetBuildingName(elem));
            objMEP.AddMEPDataField("zone", GetZoneName(elem));
            objMEP.AddMEPDataField("space", GetSpaceName(elem));
            objMEP.AddMEPDataField("systemname", GetSystemname(elem));
            objMEP.AddMEPDataField("systemtype", GetSystemType(elem));
            objMEP.AddMEPDataField("level", GetLevel(elem));
        }

        private static object GetZoneName(DBObject elem)
        {
            return "Not implemented";
        }

        private static object GetLevel(DBObject elem)
        {
            return "Not implemented";
        }

        private static object GetSystemType(DBObject elem)
        {
            return "Not implemented";
        }

        private static object GetSystemname(DBObject elem)
        {
            return "Not implemented";
        }

        private static object GetSpaceName(DBObject elem)
        {
            return "Not implemented";
        }

        private static object GetBuildingName(DBObject elem)
        {
            return "Not implemented";
        }

        private static object GetProjectName(DBObject elem)
        {
            return "Not implemented";
        }

        private static object GetPathName(DBObject elem)
        {
            // Returns the file name of the database that owns the part.
            return elem.Database.Filename;
        }

        private void GetMemberPropertys(Member myElement, ref MEPMemberCollectionObject objMemberColl)
        {
            // Fields are added in this order: part-catalog data from the member's style, then
            // engineering data, then every property-set value. Any exception shows a message and
            // skips the remaining groups.
            try
            {
                // PartManager Data
                DictionaryRecord dicRecord = (DictionaryRecord)Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.GetObject(myElement.StyleId, OpenMode.ForRead, false);
                foreach (DataField df in PartManager.GetPartData(dicRecord).DataFields)
                {
                    objMemberColl.AddMEPDataField(df.Name, df.ValueString);
                }
                // Engineering Data
                foreach (DataField df in PartManager.GetEngineeringData(myElement).DataFields)
                {
                    objMemberColl.AddMEPDataField(df.Name, df.ValueString);
                }

                GetPropertySets(myElement, objMemberColl);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void GetPropertySets(Member myElement, MEPMemberCollectionObject objMemberColl)
        {
            try
            {
                Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = HostApplicationServices.WorkingDatabase.TransactionManager;
                // Reads go through tm, which uses this newest transaction. It is aborted at the
                // end because nothing is changed.
                Transaction trans = tm.StartTransaction();
                // Property Data
                ObjectIdCollection ids = PropertyDataServices.GetPropertySets(myElement);
                // Collects the names of every property-set definition attached to the part. A
                // duplicate name makes Add throw, which is ignored, and the table only serves the
                // check for the privaRo set below.
                Hashtable builtinPset = new Hashtable();
                foreach (ObjectId id in ids)
                {
                    PropertySet pset = tm.GetObject(id, OpenMode.ForRead, false) as PropertySet;
                    if (pset != null)
                    {
                        PropertySetDefinition psetDef = tm.GetObject(pset.PropertySetDefinition, OpenMode.ForRead, false) as PropertySetDefinition;
                        if (psetDef != null)
                        {
                            // Check if this is a builtin Pset
                            try 
                            {
                                builtinPset.Add(psetDef.Name, null);
                            }
                            catch (Exception)
                            { }
                            // If PropertyNameToId throws, id_prop keeps the previous property's
                            // id, or 0 for the first property.
                            int id_prop = 0;

                            foreach (PropertyDefinition propDef in psetDef.Definitions)
                            {

                                try
                                {
                                    id_prop = pset.PropertyNameToId(propDef.Name);
                                }
                                catch { }

                                string str_value = "";

                                // Automatic and manual properties are both read through the
                                // definition's GetValue; only manual ones fall back to the stored
                                // value when that returns null.
                                if (propDef.Automatic)
                                {
                                    try
                                    {
                                        ObjectIdCollection oids = new ObjectIdCollection();
                                        object value = psetDef.GetValue(id_prop, myElement.ObjectId, oids);
                                        if (value != null)
                                            str_value = value.ToString();
                                    }
                                    catch (Exception )
                                    {
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        ObjectIdCollection oids = new ObjectIdCollection();
                                        object value2 = psetDef.GetValue(id_prop, myElement.ObjectId, oids);

                                        if (value2 != null)
                                            str_value = value2.ToString();
                                        else
                                            str_value = pset.GetValueAndUnitAt(id_prop).Value.ToString();
                                    }
                                    catch (Exception )
                                    {

                                    }

                                }
                                // Example: set "P1" with property "Width" gives the field
                                // "P1.Width". A failed read leaves the value as an empty string.
                                objMemberColl.AddMEPDataField(pset.PropertySetDefinitionName + "." + propDef.Name, str_value);

                            }
                        }
                    }
                }
                // A part without the set named by PSetNameprivaRo gets a warning carrying its
                // handle, so the log's zoom button can locate it.
                if (!builtinPset.ContainsKey(AMEConfiguration.ConfigMan.GetValueForAppsetting("PSetNameprivaRo").ToString()))
                {
                    this.m_log.AddLogEntry(String.Format("Propertyset \"{0}\" not found for part \"{1}\". The export might be incomplete!", AMEConfiguration.ConfigMan.GetValueForAppsetting("PSetNameprivaRo").ToString(), myElement.Handle.Value.ToString()), LogLevel.Warning, objMemberColl.Handle);
                }

                trans.Abort();
            }
            catch(Exception )
            {
            }
        }

        public void LoadUserMappingFile()
        {
            try
            {
                // Uses a new ExportManager instead of m_exportWorker; any exception's message is
                // shown to the user.
                new ExportManager().StartUserMappingWebSite();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Starts the privaRo help site
        /// </summary>
        public void StartHelpWebSite()
        {
            try
            {
                new ExportManager().StartHelpWebSite();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

    }
}
