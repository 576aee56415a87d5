/*
 * Exports the translatable names and descriptions of building-systems styles from the active
 * drawing, and imports translated versions back into it. Export prompts for a translation name and
 * fills Hashtables keyed by category with semicolon-separated lines, one list per category. It
 * then writes each list to a .csv file next to the drawing file. Import prompts for the same name
 * and reads one .xlsx spreadsheet per selected category into those same tables. It applies each
 * row right away, matching drawing objects by the handle in the first field. Per-record failures
 * go to a log dialog shown at the end; most other exceptions are swallowed or printed to the
 * console.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.IO;
using System.Windows.Forms;

using JalriTix.Cad.Acd.Utilities;
using JalriTix.LogManager;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.Building.DatabaseServices;
using Autodesk.Aec.Building.Hvac.DatabaseServices;
using Autodesk.Aec.Building.Piping.DatabaseServices;
using Autodesk.Aec.Building.Plumbing.DatabaseServices;
using Autodesk.Aec.Building.Elec.DatabaseServices;
using System.Data;

using DBObject = Autodesk.AutoCAD.DatabaseServices.DBObject;

namespace JalriTix.Cad.Ame.ContentEditor
{
    /// <summary>
    /// One instance keeps the state of its runs: the four category tables, the drawing path that
    /// fixes where translation files live, the name typed at the prompt, and one log dialog reused
    /// from run to run.
    /// </summary>
    public class Translator_Worker
    {
        /// <summary>
        /// Maps a category key to system-definition data. On export the value is an ArrayList of
        /// lines for the duct, electrical, piping, plumbing or schematic category; on import it is
        /// the DataTable read from that category's file.
        /// </summary>
        Hashtable _mySystemDefHash;
        /// <summary>
        /// Device-style table, keyed like the others. It is not cleared at the start of a run, so
        /// it can still hold the entry of an earlier run on this instance.
        /// </summary>
        Hashtable _myDeviceStyleHash;
        /// <summary>
        /// Shared by schematic symbols and schematic styles on export, under two different keys, so
        /// both lists are written whenever SymbolDefs is set. On import it only ever receives the
        /// symbol table.
        /// </summary>
        Hashtable _mySymbolStyleHash;
        /// <summary>
        /// On export it holds one list whose first line is a column header. On import it holds a
        /// DataTable that ImportApplyLayerDefChanges casts directly, instead of going through
        /// ImportDataLines like the other tables.
        /// </summary>
        Hashtable _myLayerkeyHash;

        /// <summary>
        /// Only fixes the folder and base name of translation files and is passed to
        /// General.FileIsOpen. Every style read or change goes to the active document's database,
        /// whatever file this path names.
        /// </summary>
        String _sFilename;
        /// <summary>
        /// Set from the prompt at the start of each export or import and used, in brackets, in
        /// every translation file name.
        /// </summary>
        String _sTranslationName;

        /// <summary>
        /// Collects per-record failures of the device, symbol and system imports; the layer-key
        /// import logs to a dialog of its own instead.
        /// </summary>
        LogDLG _myLogDlg;

        /// <summary>
        /// Hands out the device table itself; assigning a new table replaces the one that later
        /// exports fill and write.
        /// </summary>
        public Hashtable MyDeviceStyleHash
        {
            get { return _myDeviceStyleHash; }
            set { _myDeviceStyleHash = value; }
        }

        /// <summary>
        /// Wraps the typed name in parentheses, so EN gives (EN). Before any prompt the name is
        /// null, and concatenation then yields ().
        /// </summary>
        public string TranslationName
        {
            get { return "(" + _sTranslationName + ")"; }
        }

        /// <summary>
        /// Read-only access to the system-definition table as last filled by an export or import.
        /// </summary>
        public Hashtable MySystemDefHash
        {
            get { return _mySystemDefHash; }
        }

        /// <summary>
        /// A null path falls back to the file name of the active document's database. The four
        /// tables and the log dialog are created once here and live as long as the instance.
        /// </summary>
        public Translator_Worker(String sFile)
        {
            _mySystemDefHash = new Hashtable();
            _mySymbolStyleHash = new Hashtable();
            _myLayerkeyHash = new Hashtable();
            _myDeviceStyleHash = new Hashtable();

            _myLogDlg = new LogDLG();

            if (sFile != null)
            {
                _sFilename = sFile;
            }
            else
            {
                _sFilename = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.Filename;
            }
        }

        private string BuildFilename(string sKey)
        {
            // Example: drawing C:\Proj\Plan.dwg, translation EN and key X give
            // C:\Proj\Plan_(EN)X.xlsx. Export swaps the extension to .csv, while import compares
            // paths against this exact string.
            String myFile = Path.GetFileNameWithoutExtension(_sFilename);
            myFile = myFile + "_" + TranslationName + sKey + ".xlsx";
            string mySaveFile = Path.Combine(Path.GetDirectoryName(_sFilename), myFile);
            return mySaveFile;
        }

        /// <summary>
        /// Gathers every selected category first and writes files only afterwards. Schema styles
        /// have no write step of their own: they land in the symbol table and are written with it
        /// only when SymbolDefs is also set. A cancelled prompt skips all export work, but pending
        /// log entries are still shown.
        /// </summary>
        public void ExportTranslationSet(bool SystemDefs, bool SymbolDefs, bool SchemaStyleDefs, bool LayerKeyDefs, bool DeviceDefs)
        {
            try
            {
                // Only these two tables are cleared. The layer-key and device tables keep entries
                // from an earlier run, and Hashtable.Add throws for a key already present. The
                // retrieval methods swallow that exception, so the earlier list stays and is
                // written again.
                _mySymbolStyleHash.Clear();
                _mySystemDefHash.Clear();

                // Prompts on the AutoCAD command line; any status other than OK, such as a cancel,
                // leaves the translation name unchanged and skips the export.
                PromptResult pr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.GetString("Enter the Translation name :");
                if (pr.Status == PromptStatus.OK)
                {
                    _sTranslationName = pr.StringResult;
                    // Nothing is read or written unless General.FileIsOpen reports true for the
                    // drawing path.
                    if (General.FileIsOpen(_sFilename))
                    {
                        // Retrieval runs in a fixed order: systems, symbols, schema styles, layer
                        // keys, then devices. Each step adds at most one list per category key.
                        if (SystemDefs)
                        {
                            ExportRetriveSystemDefs();
                        }

                        if (SymbolDefs)
                        {
                            ExportRetriveSymbolDefs();
                        }

                        if (SchemaStyleDefs)
                        {
                            ExportRetriveSchemaStyleDefs();
                        }

                        if (LayerKeyDefs)
                        {
                            ExportRetriveLayerKeyDefs();
                        }

                        if (DeviceDefs)
                        {
                            ExportRetriveDeviceDefs();
                        }

                        // Writing starts only after all retrieval has finished, so the shared
                        // symbol table already holds both the symbol and the style lists when it
                        // is written.
                        if (SystemDefs)
                        {
                            ExportWriteTranslationData(_mySystemDefHash);
                        }

                        if (SymbolDefs)
                        {
                            ExportWriteTranslationData(_mySymbolStyleHash);
                        }

                        if (LayerKeyDefs)
                        {
                            ExportWriteTranslationData(_myLayerkeyHash);
                        }

                        if (DeviceDefs)
                        {
                            ExportWriteTranslationData(_myDeviceStyleHash);
                        }
                    }
                }

                // LogDlg
                if (_myLogDlg.HasLogEntries())
                {
                    // The dialog is shown modally and then erased, so the next run on this
                    // instance starts with an empty log.
                    _myLogDlg.ShowDialog();
                    _myLogDlg.EraseLog();
                }
            }
            catch (System.Exception e)
            {
                // Any exception escaping the steps above, including file write errors, ends the
                // run and is only printed to the console.
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Writes one file per table key. Each list entry becomes one line, and a null entry from a
        /// failed record becomes an empty line.
        /// </summary>
        private void ExportWriteTranslationData(Hashtable myHash)
        {
            foreach (Object key in myHash.Keys)
            {
                ArrayList mydata = (ArrayList)myHash[key];

                string sKey = key.ToString();

                // For key X and translation EN this writes Plan_(EN)X.csv beside the drawing in
                // UTF-8. append=false replaces any earlier content of that file.
                using (System.IO.StreamWriter dataWriter = new StreamWriter(System.IO.Path.ChangeExtension(this.BuildFilename(sKey),"csv"),false,Encoding.UTF8))
                {
                    foreach(string s in mydata)
                    {
                        dataWriter.WriteLine(s);
                    }
                }
            }
        }

        /// <summary>
        /// All five dictionaries are constructed before anything is added. A BuildingException from
        /// any of their constructors therefore skips every system category, and it is swallowed
        /// without a log entry.
        /// </summary>
        private void ExportRetriveSystemDefs()
        {
            try
            {
                Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

                // Each dictionary wraps one system-definition dictionary of the active database;
                // ExportSysDef tells them apart by their runtime class name.
                DictionaryDuctSystemDefinition dDuctSysDef = new DictionaryDuctSystemDefinition(db);
                DictionaryElectricalSystemDefinition dElecSysDef = new DictionaryElectricalSystemDefinition(db);
                DictionaryPipeSystemDefinition dPipeSysDef = new DictionaryPipeSystemDefinition(db);
                DictionaryPlumbingSystemDefinition dPlumSysDef = new DictionaryPlumbingSystemDefinition(db);
                DictionarySchematicSystemDefinition dSchemaSysDef = new DictionarySchematicSystemDefinition(db);

                ed.WriteMessage("Exporting Systemdefinitions for :\n");
                ed.WriteMessage("\nDuct\n");
                // Each category is stored under its own key. ExportSysDef returns an empty or
                // partial list rather than throwing, so the later categories still run.
                _mySystemDefHash.Add(TranslatorExtensions.DUCT_SYSTEMS, ExportSysDef(dDuctSysDef));

                ed.WriteMessage("\nElectrical\n");
                _mySystemDefHash.Add(TranslatorExtensions.ELECTRICAL_SYSTEMS, ExportSysDef(dElecSysDef));

                ed.WriteMessage("\nPiping\n");
                _mySystemDefHash.Add(TranslatorExtensions.PIPING_SYSTEMS, ExportSysDef(dPipeSysDef));

                ed.WriteMessage("\nPlumbing\n");
                _mySystemDefHash.Add(TranslatorExtensions.PLUMBING_SYSTEMS, ExportSysDef(dPlumSysDef));

                ed.WriteMessage("\nSchema\n");
                _mySystemDefHash.Add(TranslatorExtensions.SCHEMA_SYSTEMS, ExportSysDef(dSchemaSysDef));
            }
            catch (Autodesk.Aec.Building.DatabaseServices.BuildingException)
            {
                // Dictionary doesn't exist
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Builds one line per record, except those named Standard, in the form
        /// Handle;Name;Description;LayerKey;FamilyName;LabelName; with a trailing separator. The
        /// dictionary's runtime class name decides which concrete type is cast to for LabelName. An
        /// unmatched class name leaves the line at five fields.
        /// </summary>
        private ArrayList ExportSysDef(Autodesk.Aec.DatabaseServices.Dictionary dict)
        {
            ArrayList alist = new ArrayList();
            // Read outside the try, so an exception here propagates to ExportRetriveSystemDefs,
            // which swallows it and skips the remaining categories.
            string sClassName = dict.GetRXClass().Name;

            try
            {
                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

                TransactionManager tm = db.TransactionManager;
                using (Transaction ta = tm.StartTransaction())
                {
                    foreach (ObjectId oId in dict.Records)
                    {
                        SystemDefinition sysDef = (SystemDefinition)tm.GetObject(oId, OpenMode.ForRead);

                        // Records named Standard are left out, so they never appear in a
                        // translation file and import cannot rename them by handle.
                        if (sysDef.Name != "Standard")
                        {
                            String re = null;

                            // If a property throws partway through, the line keeps what was built
                            // so far, or null if Handle already failed, and it is still added
                            // below.
                            try
                            {
                                re = sysDef.Handle.ToString() + ";";
                                re = re + sysDef.Name + ";";
                                re = re + sysDef.Description + ";";
                                re = re + sysDef.LayerKey + ";";
                                re = re + sysDef.FamilyName + ";";
                                // The field order matches what the system import handlers read
                                // back: index 3 is the layer key, 4 the family name and 5 the
                                // label name.
                                if (sClassName == "AecbDictDuctSystemDef")
                                {
                                    DuctSystemDefinition ductSysDef = (DuctSystemDefinition)sysDef;
                                    re = re + ductSysDef.LabelName + ";";

                                }
                                else if (sClassName == "AecbDictElecSystemDef")
                                {
                                    ElectricalSystemDefinition elecSysDef = (ElectricalSystemDefinition)sysDef;
                                    re = re + elecSysDef.LabelName + ";";

                                }
                                else if (sClassName == "AecbDictPipeSystemDef")
                                {
                                    PipeSystemDefinition pipeSysDef = (PipeSystemDefinition)sysDef;
                                    re = re + pipeSysDef.LabelName + ";";

                                }
                                else if (sClassName == "AecbDictPlumbingSystemDef")
                                {
                                    PlumbingSystemDefinition plumSysDef = (PlumbingSystemDefinition)sysDef;
                                    re = re + plumSysDef.LabelName + ";";

                                }
                                else if (sClassName == "AecbDictSchematicSystemDef")
                                {
                                    SchematicSystemDefinition schemaSysDef = (SchematicSystemDefinition)sysDef;
                                    re = re + schemaSysDef.LabelName + ";";

                                }
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception e)
                            {
                                // Probably named entry
                                Autodesk.AutoCAD.Runtime.ErrorStatus status = e.ErrorStatus;
                            }

                            // The line is added even when the try failed, so the list has one
                            // entry for each record that is not named Standard.
                            alist.Add(re);
                        }

                    }

                    // The transaction only reads; committing it ends it normally.
                    ta.Commit();
                }
            }
            catch (Autodesk.Aec.Building.DatabaseServices.BuildingException)
            {
                // Dictionary doesn't exist
            }
            catch (System.Exception)
            {

            }

            return alist;
        }

        /// <summary>
        /// Stores the device list under the electrical-devices key. A failure while constructing
        /// the dictionary or adding the list is swallowed, and the table keeps whatever it held
        /// before.
        /// </summary>
        private void ExportRetriveDeviceDefs()
        {
            try
            {
                Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                // Wraps the device-style dictionary of the active database; ExportListDeviceDefs
                // walks its records.
                DictionaryDeviceStyle dDeviceStyle = new DictionaryDeviceStyle(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);
                ed.WriteMessage("Exporting Devicedefinitions for :\n");
                ed.WriteMessage("\nDevices\n");
                // Because this table is not cleared between runs, a second export on the same
                // instance throws here, and the first run's list is written instead.
                _myDeviceStyleHash.Add(TranslatorExtensions.ELECTRICAL_DEVICES, ExportListDeviceDefs(dDeviceStyle));
            }
            catch (Autodesk.Aec.Building.DatabaseServices.BuildingException)
            {

            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Produces lines of the form Handle;Name;Description; for every device style except
        /// Standard. This is the layout ImportChangeDeviceDef reads back through indices 0 to 2.
        /// </summary>
        private ArrayList ExportListDeviceDefs(Autodesk.Aec.DatabaseServices.Dictionary dict)
        {
            ArrayList alist = new ArrayList();
            try
            {
                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

                TransactionManager tm = db.TransactionManager;
                using (Transaction ta = tm.StartTransaction())
                {
                    foreach (ObjectId oId in dict.Records)
                    {
                        DeviceStyle ds = (DeviceStyle)tm.GetObject(oId, OpenMode.ForRead);

                        // As with the system definitions, the Standard entry is never exported.
                        if (ds.Name != "Standard")
                        {
                            String re = null;

                            try
                            {
                                // A partial line is kept when a property throws, just like in
                                // ExportSysDef.
                                re = ds.Handle.ToString() + ";";
                                re = re + ds.Name + ";";
                                re = re + ds.Description + ";";
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception e)
                            {
                                // Probably named entry
                                Autodesk.AutoCAD.Runtime.ErrorStatus status = e.ErrorStatus;
                            }
                            // Each line is added even when the try failed, in which case it may be
                            // partial or null.
                            alist.Add(re);

                        }
                    }
                    ta.Commit();
                }

            }
            catch (Autodesk.Aec.Building.DatabaseServices.BuildingException)
            {

            }
            catch (System.Exception)
            {

            }
            // Returns whatever was collected; an exception anywhere above yields an empty or
            // partial list.
            return alist;
        }

        /// <summary>
        /// The symbol list goes into the shared symbol table under the schematic-symbols key, which
        /// the import side also uses to find the symbol file.
        /// </summary>
        private void ExportRetriveSymbolDefs()
        {
            try
            {
                Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                DictionarySchematicSymbolStyle dSymStyle = new DictionarySchematicSymbolStyle(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);
                ed.WriteMessage("Exporting Symboldefinitions for :\n");
                ed.WriteMessage("\nSchematicSymbols\n");
                // The symbol table was cleared at the start of the export, so this Add only fails
                // if the key is already present within the same run.
                _mySymbolStyleHash.Add(TranslatorExtensions.SCHEMA_SYMBOLS, ExportListSymbolDefs(dSymStyle));
            }
            catch (Autodesk.Aec.Building.DatabaseServices.BuildingException)
            {

            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Produces lines of the form Handle;Name;Description with no trailing separator, so
        /// splitting one gives exactly three fields.
        /// </summary>
        private ArrayList ExportListSymbolDefs(Autodesk.Aec.DatabaseServices.Dictionary dict)
        {
            ArrayList alist = new ArrayList();
            try
            {
                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

                TransactionManager tm = db.TransactionManager;
                using (Transaction ta = tm.StartTransaction())
                {
                    foreach (ObjectId oId in dict.Records)
                    {
                        SchematicSymbolStyle symSty = (SchematicSymbolStyle)tm.GetObject(oId, OpenMode.ForRead);

                        // Standard is skipped here as well.
                        if (symSty.Name != "Standard")
                        {
                            String re = null;

                            try
                            {
                                // This three-field layout is what ImportChangeSymbolDef expects at
                                // indices 0, 1 and 2.
                                re = symSty.Handle.ToString() + ";";
                                re = re + symSty.Name + ";";
                                re = re + symSty.Description;
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception e)
                            {
                                // Probably named entry
                                Autodesk.AutoCAD.Runtime.ErrorStatus status = e.ErrorStatus;
                            }

                            // The entry is added even when the try failed, in which case it may be
                            // partial or null.
                            alist.Add(re);
                        }
                    }
                    ta.Commit();
                }

            }
            catch (Autodesk.Aec.Building.DatabaseServices.BuildingException)
            {

            }
            catch (System.Exception)
            {

            }

            return alist;
        }

        /// <summary>
        /// Styles share the symbol table with the schematic symbols under their own key, so they
        /// are written only when SymbolDefs is also set. No import branch reads them back.
        /// </summary>
        private void ExportRetriveSchemaStyleDefs()
        {
            try
            {
                Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                DictionarySchematicStyle dSymStyle = new DictionarySchematicStyle(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);
                ed.WriteMessage("Exporting Schemastyledefinitions for :\n");
                ed.WriteMessage("\nSchematicStyles\n");
                // Stored under the schema-styles key, which produces its own file name next to the
                // symbol file.
                _mySymbolStyleHash.Add(TranslatorExtensions.SCHEMA_STYLES, ExportListSchemaStyleDefs(dSymStyle));
            }
            catch (Autodesk.Aec.Building.DatabaseServices.BuildingException)
            {

            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Uses the same line layout as ExportListSymbolDefs. It returns Object because the result
        /// is only stored in a Hashtable.
        /// </summary>
        private Object ExportListSchemaStyleDefs(DictionarySchematicStyle dSymStyle)
        {
            ArrayList alist = new ArrayList();
            try
            {
                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

                TransactionManager tm = db.TransactionManager;
                using (Transaction ta = tm.StartTransaction())
                {
                    foreach (ObjectId oId in dSymStyle.Records)
                    {
                        SchematicStyle symSty = (SchematicStyle)tm.GetObject(oId, OpenMode.ForRead);

                        if (symSty.Name != "Standard")
                        {
                            String re = null;

                            try
                            {
                                // As with symbols there is no trailing separator after the
                                // description.
                                re = symSty.Handle.ToString() + ";";
                                re = re + symSty.Name + ";";
                                re = re + symSty.Description;
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception e)
                            {
                                // Probably named entry
                                Autodesk.AutoCAD.Runtime.ErrorStatus status = e.ErrorStatus;
                            }

                            // The entry is added even when the try failed, in which case it may be
                            // partial or null.
                            alist.Add(re);

                        }
                    }
                    ta.Commit();
                }
            }
            catch (Autodesk.Aec.Building.DatabaseServices.BuildingException)
            {
            }
            catch (System.Exception)
            {

            }

            return alist;
        }

        /// <summary>
        /// Stores the layer-key list under the layer-key style key. This table is not cleared
        /// between runs, so a repeated export keeps the first list.
        /// </summary>
        private void ExportRetriveLayerKeyDefs()
        {
            try
            {
                Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                DictionaryLayerKeyStyle dLayerKeyStyle = new DictionaryLayerKeyStyle(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database); ;
                ed.WriteMessage("Exporting Layerkeystyledefinitions for :\n");
                ed.WriteMessage("\nLayerkeystyles\n");
                // An exception from the dictionary constructor or from Add is swallowed, and no
                // layer-key file is written for this run.
                _myLayerkeyHash.Add(TranslatorExtensions.LAYERKEYSTYLE, ExportListKeyLayerDefs(dLayerKeyStyle));
            }
            catch (Autodesk.Aec.Building.DatabaseServices.BuildingException)
            {

            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Does not skip Standard and emits one line per key definition of every layer key style,
        /// so each style appears once per key. The first line is a column header, which
        /// ImportApplyLayerDefChanges skips as row 0.
        /// </summary>
        private ArrayList ExportListKeyLayerDefs(Autodesk.Aec.DatabaseServices.Dictionary dict)
        {
            ArrayList alist = new ArrayList();
            try
            {
                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

                TransactionManager tm = db.TransactionManager;
                using (Transaction ta = tm.StartTransaction())
                {
                    // Eight header columns match the eight fields that each data line carries
                    // before its trailing separator.
                    String hString = "Handle - DON't CHANGE;KeyStyleName - rDON't CHANGE;Key - DON't CHANGE;Layername;Description;Color;Linetype;Lineweight";
                    alist.Add(hString);

                    foreach (ObjectId oId in dict.Records)
                    {
                        LayerKeyStyle layKeyStyle = (LayerKeyStyle)tm.GetObject(oId, OpenMode.ForRead);

                        foreach (LayerKeyDefinition key in layKeyStyle.KeyDefinitions)
                        {
                            String re = null;

                            // re starts as null, and null plus a string gives just that string, so
                            // each line begins with the style's handle.
                            re = re + layKeyStyle.Handle.ToString() + ";";
                            re = re + layKeyStyle.Name + ";";

                            try
                            {
                                // Key-level fields are read inside the try, so a failing
                                // definition still yields a line holding the style handle and
                                // name.
                                re = re + key.Key + ";";
                                re = re + key.LayerName + ";";
                                re = re + key.Description + ";";
                                // The color is written through its ToString and comes back on
                                // import through ConvertColorNameToInt and ColorConverter. The
                                // lineweight is written as its enum name, such as LineWeight025,
                                // which ImportLineWeightFromString matches by substring.
                                re = re + key.Color + ";";
                                re = re + key.Linetype + ";";
                                re = re + key.Lineweight.ToString() + ";";
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception e)
                            {
                                // maybe named entry
                                Autodesk.AutoCAD.Runtime.ErrorStatus status = e.ErrorStatus;
                            }

                            // Each key definition becomes its own line, possibly a partial one.
                            alist.Add(re);
                        }
                    }
                    ta.Commit();
                }

            }
            catch (System.Exception e)
            {
                // Any failure ends the listing; the header and the lines collected so far are
                // still returned.
                Console.WriteLine(e.ToString());
            }

            return alist;
        }

        /// <summary>
        /// Reads and applies one category at a time: each file is applied right after it is read,
        /// so earlier categories are already changed in the drawing if a later one fails. System
        /// files are read in the order schema, plumbing, electrical, piping, duct.
        /// </summary>
        public void ImportTranslationSet(bool SystemDefs, bool SymbolDefs, bool SchemaStyleDefs, bool LayerKeyDefs, bool DeviceDefs)
        {
            try
            {
                // Only these two tables are cleared. A second import of layer keys or devices on
                // the same instance makes Hashtable.Add throw, which ends the run in the catch
                // below.
                _mySymbolStyleHash.Clear();
                _mySystemDefHash.Clear();

                // A cancelled prompt skips all reading and applying, but pending log entries are
                // still shown.
                PromptResult pr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.GetString("Enter the Translation name :");
                if (pr.Status == PromptStatus.OK)
                {
                    _sTranslationName = pr.StringResult;
                    // Nothing is read or applied unless General.FileIsOpen reports true for the
                    // drawing path.
                    if (General.FileIsOpen(_sFilename))
                    {
                        // The import reads the schema-symbol file when the SymbolDefs flag is set.
                        // There is no import branch for schema styles.
                        if (SymbolDefs)
                        {
                            // The string form of the key builds the file name and must match what
                            // export wrote for the same category.
                            ImportReadTranslationDatas(ref _mySymbolStyleHash, TranslatorExtensions.SCHEMA_SYMBOLS.ToString());
                        }

                        if (SystemDefs)
                        {
                            // Each system read triggers an apply over the whole system table, so
                            // files read earlier are applied again. With all five files present,
                            // the schema lines are applied five times and the duct lines once.
                            ImportReadTranslationDatas(ref _mySystemDefHash, TranslatorExtensions.SCHEMA_SYSTEMS.ToString());
                            ImportReadTranslationDatas(ref _mySystemDefHash, TranslatorExtensions.PLUMBING_SYSTEMS.ToString());
                            ImportReadTranslationDatas(ref _mySystemDefHash, TranslatorExtensions.ELECTRICAL_SYSTEMS.ToString());
                            ImportReadTranslationDatas(ref _mySystemDefHash, TranslatorExtensions.PIPING_SYSTEMS.ToString());
                            ImportReadTranslationDatas(ref _mySystemDefHash, TranslatorExtensions.DUCT_SYSTEMS.ToString());
                        }

                        if (LayerKeyDefs)
                        {
                            // Layer keys are read and applied after the systems, so system
                            // definitions created above already exist when AMESystems.AddSystem
                            // runs.
                            ImportReadTranslationDatas(ref _myLayerkeyHash, TranslatorExtensions.LAYERKEYSTYLE.ToString());
                        }

                        if (DeviceDefs)
                        {
                            // Devices are handled last.
                            ImportReadTranslationDatas(ref _myDeviceStyleHash, TranslatorExtensions.ELECTRICAL_DEVICES.ToString());
                        }
                    }
                }

                // LogDlg
                if (_myLogDlg.HasLogEntries())
                {
                    // The dialog is shown modally and then erased, so the next run starts with an
                    // empty log.
                    _myLogDlg.ShowDialog();
                    _myLogDlg.EraseLog();
                }
            }
            catch (System.Exception e)
            {
                // An exception escaping any read or apply step ends the whole import and is only
                // printed to the console.
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Looks only in the drawing's folder. It lists the .xlsx files whose names contain the
        /// bracketed translation name and processes the one whose full path equals
        /// BuildFilename(sKey). If there is no such file, nothing happens and nothing is logged.
        /// </summary>
        private void ImportReadTranslationDatas(ref Hashtable myHash, String sKey)
        {
            String pathString = BuildFilename(sKey);
            DirectoryInfo myDir = new DirectoryInfo(System.IO.Path.GetDirectoryName(_sFilename));
            if (myDir.Exists)
            {
                // Example: translation EN gives the pattern *(EN)*.xlsx, which can match the files
                // of several categories; the loop below keeps only one of them.
                FileInfo[] myFiles = myDir.GetFiles("*" + TranslationName + "*" + ".xlsx");
                foreach (FileInfo file in myFiles)
                {
                    // Read data
                    if (file.FullName == pathString)
                    {
                        // The path test is an exact, case-sensitive string match against
                        // BuildFilename.
                        ImportReadTranslationDataFromFile(file);
                    }
                }
            }
        }

        /// <summary>
        /// Routes by substring of the full path, testing the system keys first, then symbols,
        /// devices and layer keys; a path containing none of them is ignored. Each branch loads the
        /// first sheet into its table and then applies that whole table to the drawing.
        /// </summary>
        private void ImportReadTranslationDataFromFile(FileInfo file)
        {
            if (file.Exists)
            {
                // These Contains tests look at the whole path, including the folder and drawing
                // name, and the first branch that matches wins.
                if ((file.FullName.Contains(TranslatorExtensions.DUCT_SYSTEMS.ToString())) ||
                    (file.FullName.Contains(TranslatorExtensions.ELECTRICAL_SYSTEMS.ToString())) ||
                    (file.FullName.Contains(TranslatorExtensions.PIPING_SYSTEMS.ToString())) ||
                    (file.FullName.Contains(TranslatorExtensions.PLUMBING_SYSTEMS.ToString())) ||
                    (file.FullName.Contains(TranslatorExtensions.SCHEMA_SYSTEMS.ToString())))
                {
                    // Import SystemDefs
                    ImportDataFileSystem(file);
                    // Applies every category in the system table, not only the file just read.
                    ImportApplySystemDefChanges();
                }
                else if (file.FullName.Contains(TranslatorExtensions.SCHEMA_SYMBOLS.ToString()))
                {
                    // Import SymbolDefs
                    ImportDataFileSchemaSymbols(file);
                    // Applies every entry of the symbol table, which on import holds only the
                    // symbol file's data.
                    ImportApplySchemaSymbolDefChanges();
                }
                else if (file.FullName.Contains(TranslatorExtensions.ELECTRICAL_DEVICES.ToString()))
                {
                    // Import DeviceDefs
                    ImportDataFileDevice(file);
                    // Applies the device table right after reading it.
                    ImportApplyDeviceDefChanges();
                }
                else if (file.FullName.Contains(TranslatorExtensions.LAYERKEYSTYLE.ToString()))
                {
                    // Layer keys use their own apply path, which keeps the spreadsheet as a
                    // DataTable and rebuilds each row itself.
                    ImportDataFileLayer(file);
                    ImportApplyLayerDefChanges();
                }
            }
        }

        /// <summary>
        /// Reads a spreadsheet file with device definitions
        /// and adds its data to _myDeviceStyleHash
        /// </summary>
        /// <param name="file"></param>
        private void ImportDataFileDevice(FileInfo file)
        {
            // Keyed by the category's string form. A key already present makes Add throw, which
            // ends the import in ImportTranslationSet.
            _myDeviceStyleHash.Add(TranslatorExtensions.ELECTRICAL_DEVICES.ToString(), ImportDataFile(file));
        }

        /// <summary>
        /// Turns each stored table into lines with ImportDataLines and applies them one at a time,
        /// each in its own transaction.
        /// </summary>
        private void ImportApplyDeviceDefChanges()
        {
            foreach (object key in _myDeviceStyleHash.Keys)
            {
                // ImportDataLines accepts both the ArrayList and the DataTable form, so export
                // lists and imported sheets are handled the same way.
                ArrayList mydata = ImportDataLines(_myDeviceStyleHash[key]);
                foreach (string s in mydata)
                {
                    ImportChangeDeviceDef(s);
                }
            }
        }

        /// <summary>
        /// Expects Handle;NewName;Description. It finds the device style whose handle matches field
        /// 0, renames its dictionary entry, sets AlternateName to the same name, and sets
        /// Description when a third field exists. A row whose handle matches no style changes
        /// nothing and logs nothing.
        /// </summary>
        private void ImportChangeDeviceDef(string sValue)
        {
            // Example: 1A2B;Steckdose;Wandsteckdose splits into three fields, so the name and the
            // description are both replaced.
            String[] sValues = sValue.Split(';');

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            TransactionManager tm = db.TransactionManager;

            DictionaryDeviceStyle dDevSty = new DictionaryDeviceStyle(db);

            using (Transaction ta = tm.StartTransaction())
            {
                foreach (ObjectId oId in dDevSty.Records)
                {
                    DBObject dbo = ta.GetObject(oId, OpenMode.ForRead);
                    // Handles are compared as text, in the same form ToString produced on export.
                    if (dbo.Handle.ToString() == sValues[0].ToString())
                    {

                        try
                        {
                            DeviceStyle devSty = (DeviceStyle)dbo;
                            // Rename runs while the style is still open for read; UpgradeOpen
                            // follows so its properties can be written.
                            dDevSty.Rename(devSty.Name, sValues[1].ToString(), ta);
                            devSty.UpgradeOpen();
                            devSty.AlternateName = sValues[1].ToString();
                            if (sValues.Length > 2)
                            {
                                devSty.Description = sValues[2].ToString();
                            }
                            // Handles are unique, so the search stops at the first match.
                            break;
                        }
                        catch (System.Exception e)
                        {
                            System.Console.WriteLine(e.ToString());
                            // The failure is logged with the handle and the new name, and the
                            // search goes on with the next record.
                            _myLogDlg.AddLogEntry("Device failure : " + sValues[0].ToString() + "," + sValues[1].ToString(), LogLevel.Error);
                        }
                    }
                }
                // Committed even after a caught failure, so a rename done before the exception is
                // kept.
                ta.Commit();
            }
        }

        /// <summary>
        /// Reads a spreadsheet file with system definitions
        /// and adds its data to _mySystemDefHash
        /// </summary>
        /// <param name="file"></param>
        private void ImportDataFileSystem(FileInfo file)
        {
            // get file pathname only - validate correct dataset
            if (file.FullName.Contains(TranslatorExtensions.DUCT_SYSTEMS.ToString()))
            {
                // Add datatable
                _mySystemDefHash.Add(TranslatorExtensions.DUCT_SYSTEMS.ToString(), ImportDataFile(file));
            }
            else if (file.FullName.Contains(TranslatorExtensions.ELECTRICAL_SYSTEMS.ToString()))
            {
                // Add datatable
                _mySystemDefHash.Add(TranslatorExtensions.ELECTRICAL_SYSTEMS.ToString(), ImportDataFile(file));
            }
            else if (file.FullName.Contains(TranslatorExtensions.PIPING_SYSTEMS.ToString()))
            {
                // Add datatable
                _mySystemDefHash.Add(TranslatorExtensions.PIPING_SYSTEMS.ToString(), ImportDataFile(file));
            }
            else if (file.FullName.Contains(TranslatorExtensions.PLUMBING_SYSTEMS.ToString()))
            {
                // Add datatable
                _mySystemDefHash.Add(TranslatorExtensions.PLUMBING_SYSTEMS.ToString(), ImportDataFile(file));
            }
            else if (file.FullName.Contains(TranslatorExtensions.SCHEMA_SYSTEMS.ToString()))
            {
                // Add datatable
                _mySystemDefHash.Add(TranslatorExtensions.SCHEMA_SYSTEMS.ToString(), ImportDataFile(file));
            }
        }

        /// <summary>
        /// Walks every category in the system table and sends each line to the handler for that
        /// category by comparing the key text. Each line gets its own transaction inside the
        /// handler.
        /// </summary>
        private void ImportApplySystemDefChanges()
        {
            foreach (object key in _mySystemDefHash.Keys)
            {
                ArrayList mydata = ImportDataLines(_mySystemDefHash[key]);
                foreach (string s in mydata)
                {
                    // Apply Changes to Drawing
                    // get class - to make changes to the right dictionary
                    if (key.ToString() == TranslatorExtensions.DUCT_SYSTEMS.ToString())
                    {
                        // All five handlers share the field layout written by ExportSysDef.
                        ImportChangesSystemDuctDef(s);
                    }
                    else if (key.ToString() == TranslatorExtensions.ELECTRICAL_SYSTEMS.ToString())
                    {
                        ImportChangesSystemElectricalDef(s);
                    }
                    else if (key.ToString() == TranslatorExtensions.PIPING_SYSTEMS.ToString())
                    {
                        ImportChangesSystemPipeDef(s);
                    }
                    else if (key.ToString() == TranslatorExtensions.PLUMBING_SYSTEMS.ToString())
                    {
                        ImportChangesSystemPlumbingDef(s);
                    }
                    else if (key.ToString() == TranslatorExtensions.SCHEMA_SYSTEMS.ToString())
                    {
                        ImportChangesSystemSchemaDef(s);
                    }
                }
            }
        }

        /// <summary>
        /// Field layout: 0 handle, 1 name, 2 description, 3 layer key, 4 family name, 5 label name.
        /// A non-empty handle updates the matching record; an empty handle creates a new record
        /// named by field 1. Example: an empty first cell gives ;Supply;Supply air;M-Duct;Air;SUP,
        /// so sValues[0] is empty and the creation branch runs.
        /// </summary>
        private void ImportChangesSystemDuctDef(string sValue)
        {
            // Rows coming from a sheet have no trailing separator, so a six-column row gives
            // exactly indices 0 to 5.
            String[] sValues = sValue.Split(';');

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            TransactionManager tm = db.TransactionManager;

            DictionaryDuctSystemDefinition dSysDef = new DictionaryDuctSystemDefinition(db);

            using (Transaction ta = tm.StartTransaction())
            {
                foreach (ObjectId oId in dSysDef.Records)
                {
                    DBObject dbo = ta.GetObject(oId, OpenMode.ForRead);
                    String handle = dbo.Handle.ToString();

                    // The creation branch sits inside the record loop and breaks after its first
                    // pass, so each row creates one record. A dictionary with no records never
                    // enters the loop and creates nothing.
                    if (sValues[0].ToString() != "")
                    {
                        // change modus
                        try
                        {
                            if (handle == sValues[0].ToString())
                            {
                                DuctSystemDefinition sysDef = (DuctSystemDefinition)dbo;
                                // The dictionary entry is renamed first, then the object is
                                // upgraded for write and its fields are replaced.
                                dSysDef.Rename(sysDef.Name, sValues[1].ToString(), ta);
                                sysDef.UpgradeOpen();
                                sysDef.AlternateName = sValues[1].ToString();
                                sysDef.Description = sValues[2].ToString();
                                sysDef.LabelName = sValues[5].ToString();
                                sysDef.LayerKey = sValues[3].ToString();
                                sysDef.FamilyName = sValues[4].ToString();
                                sysDef.ExcludeFromShrinkWrap = false;

                                // Both one-line display flags are switched off on every updated
                                // duct system.
                                sysDef.Enable1LineDisplay = false;
                                sysDef.EnableGraphic1LineDisplay = false;
                                break;
                            }
                        }
                        catch (System.Exception)
                        {
                            // The failed record is logged with its handle and name, and the loop
                            // continues with the next record.
                            _myLogDlg.AddLogEntry("Ductobject failure : " + sValues[0].ToString() + "," + sValues[1].ToString(), LogLevel.Error);
                        }
                    }
                    else
                    {
                        // new creation
                        try
                        {
                            // AMESystems.CreateDuctSystem receives the description, layer key,
                            // label name and family name in that order.
                            DuctSystemDefinition sysDef = AMESystems.CreateDuctSystem(db, sValues[2].ToString(), sValues[3].ToString(), sValues[5].ToString(), sValues[4].ToString());
                            // The new object is stored in the dictionary under field 1 and only
                            // then registered with the transaction.
                            dSysDef.AddNewRecord(sValues[1].ToString(), sysDef);
                            ta.AddNewlyCreatedDBObject(sysDef, true);
                            break;
                        }
                        catch (System.Exception)
                        {
                            _myLogDlg.AddLogEntry("Ductobject failure : " + sValues[0].ToString() + "," + sValues[1].ToString(), LogLevel.Error);
                        }
                    }
                }
                // Commits whatever succeeded for this one line.
                ta.Commit();
            }
        }

        /// <summary>
        /// Uses the same layout and branches as the duct handler. New pipe systems start from
        /// SetToStandard and get both one-line display flags on; updated ones get both switched
        /// off.
        /// </summary>
        private void ImportChangesSystemPipeDef(string sValue)
        {
            String[] sValues = sValue.Split(';');

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            TransactionManager tm = db.TransactionManager;

            DictionaryPipeSystemDefinition dSysDef = new DictionaryPipeSystemDefinition(db);

            using (Transaction ta = tm.StartTransaction())
            {
                foreach (ObjectId oId in dSysDef.Records)
                {
                    DBObject dbo = ta.GetObject(oId, OpenMode.ForRead);
                    String handle = dbo.Handle.ToString();

                    if (sValues[0].ToString() != "")
                    {
                        // change modus
                        PipeSystemDefinition sysDef = (PipeSystemDefinition)dbo;
                        try
                        {
                            if (handle == sValues[0].ToString())
                            {
                                // Rename, upgrade and property writes follow the same order as for
                                // ducts.
                                dSysDef.Rename(sysDef.Name, sValues[1].ToString(), ta);
                                sysDef.UpgradeOpen();
                                sysDef.AlternateName = sValues[1].ToString();
                                sysDef.Description = sValues[2].ToString();
                                sysDef.LabelName = sValues[5].ToString();
                                sysDef.LayerKey = sValues[3].ToString();
                                sysDef.FamilyName = sValues[4].ToString();
                                sysDef.EnableGraphic1LineDisplay = false;
                                sysDef.Enable1LineDisplay = false;

                                sysDef.ExcludeFromShrinkWrap = false;
                                break;
                            }
                        }
                        catch (System.Exception)
                        {
                            _myLogDlg.AddLogEntry("Pipesystem failure : " + sValues[0].ToString() + "," + sValues[1].ToString(), LogLevel.Error);
                        }
                    }
                    else
                    {
                        // new creation
                        try
                        {
                            // New pipe systems are built here instead of through AMESystems,
                            // starting from the database's standard settings.
                            PipeSystemDefinition sysDef = new PipeSystemDefinition();
                            sysDef.SetToStandard(db);
                            sysDef.Description = sValues[2].ToString();
                            sysDef.LayerKey = sValues[3].ToString();
                            sysDef.LabelName = sValues[5].ToString();
                            sysDef.FamilyName = sValues[4].ToString();
                            // Unlike the updated records, new pipe systems keep one-line and
                            // graphic one-line display on.
                            sysDef.Enable1LineDisplay = true;
                            sysDef.EnableGraphic1LineDisplay = true;
                            sysDef.ExcludeFromShrinkWrap = false;
                            dSysDef.AddNewRecord(sValues[1].ToString(), sysDef);
                            // The object is registered with the transaction after being added to
                            // the dictionary, as in the duct handler.
                            ta.AddNewlyCreatedDBObject(sysDef, true);
                            break;
                        }
                        catch (System.Exception)
                        {
                            _myLogDlg.AddLogEntry("Pipesystem failure : " + sValues[0].ToString() + "," + sValues[1].ToString(), LogLevel.Error);
                        }
                    }
                }
                ta.Commit();
            }
        }

        /// <summary>
        /// Same as the pipe handler, except that new electrical systems get both one-line display
        /// flags off.
        /// </summary>
        private void ImportChangesSystemElectricalDef(string sValue)
        {
            String[] sValues = sValue.Split(';');

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            TransactionManager tm = db.TransactionManager;

            DictionaryElectricalSystemDefinition dSysDef = new DictionaryElectricalSystemDefinition(db);


            using (Transaction ta = tm.StartTransaction())
            {
                foreach (ObjectId oId in dSysDef.Records)
                {
                    DBObject dbo = ta.GetObject(oId, OpenMode.ForRead);
                    String handle = dbo.Handle.ToString();

                    if (sValues[0].ToString() != "")
                    {
                        // change modus
                        try
                        {
                            if (handle == sValues[0].ToString())
                            {
                                // The cast is inside the try, so a record of another type is
                                // logged rather than ending the import.
                                ElectricalSystemDefinition sysDef = (ElectricalSystemDefinition)dbo;
                                dSysDef.Rename(sysDef.Name, sValues[1].ToString(), ta);
                                sysDef.UpgradeOpen();
                                sysDef.AlternateName = sValues[1].ToString();
                                sysDef.Description = sValues[2].ToString();
                                sysDef.LabelName = sValues[5].ToString();
                                sysDef.LayerKey = sValues[3].ToString();
                                sysDef.FamilyName = sValues[4].ToString();
                                sysDef.ExcludeFromShrinkWrap = false;

                                sysDef.Enable1LineDisplay = false;
                                sysDef.EnableGraphic1LineDisplay = false;
                                break;
                            }
                        }
                        catch (System.Exception)
                        {
                            _myLogDlg.AddLogEntry("Electricalsystem failure : " + sValues[0].ToString() + "," + sValues[1].ToString(), LogLevel.Error);
                        }
                    }
                    else
                    {
                        // new creation
                        try
                        {
                            // New electrical systems start from SetToStandard with the fields of
                            // the row.
                            ElectricalSystemDefinition sysDef = new ElectricalSystemDefinition();
                            sysDef.SetToStandard(db);
                            sysDef.Description = sValues[2].ToString();
                            sysDef.LayerKey = sValues[3].ToString();
                            sysDef.LabelName = sValues[5].ToString();
                            sysDef.FamilyName = sValues[4].ToString();
                            // New electrical systems get both one-line flags off, like the updated
                            // ones.
                            sysDef.Enable1LineDisplay = false;
                            sysDef.EnableGraphic1LineDisplay = false;
                            sysDef.ExcludeFromShrinkWrap = false;
                            dSysDef.AddNewRecord(sValues[1].ToString(), sysDef);
                            ta.AddNewlyCreatedDBObject(sysDef, true);

                            break;
                        }
                        catch (System.Exception)
                        {
                            _myLogDlg.AddLogEntry("Electricalsystem failure : " + sValues[0].ToString() + "," + sValues[1].ToString(), LogLevel.Error);
                        }
                    }
                }
                ta.Commit();
            }
        }

        /// <summary>
        /// The update branch only changes the names, description, layer key, family and label;
        /// display flags and shrink-wrap are left as they are. New records get both one-line flags
        /// off.
        /// </summary>
        private void ImportChangesSystemPlumbingDef(string sValue)
        {
            String[] sValues = sValue.Split(';');

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            TransactionManager tm = db.TransactionManager;

            DictionaryPlumbingSystemDefinition dSysDef = new DictionaryPlumbingSystemDefinition(db);

            using (Transaction ta = tm.StartTransaction())
            {
                foreach (ObjectId oId in dSysDef.Records)
                {
                    DBObject dbo = ta.GetObject(oId, OpenMode.ForRead);
                    String handle = dbo.Handle.ToString();

                    if (sValues[0].ToString() != "")
                    {
                        // change modus
                        if (handle == sValues[0].ToString())
                        {
                            try
                            {
                                PlumbingSystemDefinition sysDef = (PlumbingSystemDefinition)dbo;
                                // Rename, upgrade and property writes follow the same order as the
                                // other system handlers.
                                dSysDef.Rename(sysDef.Name, sValues[1].ToString(), ta);
                                sysDef.UpgradeOpen();
                                sysDef.AlternateName = sValues[1].ToString();
                                sysDef.Description = sValues[2].ToString();
                                sysDef.LabelName = sValues[5].ToString();
                                sysDef.LayerKey = sValues[3].ToString();
                                sysDef.FamilyName = sValues[4].ToString();
                                sysDef.LabelName = sValues[5].ToString();
                                break;
                            }
                            catch (System.Exception)
                            {
                                _myLogDlg.AddLogEntry("Plumbingsys failure : " + sValues[0].ToString() + "," + sValues[1].ToString(), LogLevel.Error);
                            }
                        }
                    }
                    else
                    {
                        // new creation
                        try
                        {
                            // New plumbing systems start from SetToStandard with the fields of the
                            // row.
                            PlumbingSystemDefinition sysDef = new PlumbingSystemDefinition();
                            sysDef.SetToStandard(db);
                            sysDef.Description = sValues[2].ToString();
                            sysDef.LayerKey = sValues[3].ToString();
                            sysDef.LabelName = sValues[5].ToString();
                            sysDef.FamilyName = sValues[4].ToString();
                            sysDef.Enable1LineDisplay = false;
                            sysDef.EnableGraphic1LineDisplay = false;
                            sysDef.ExcludeFromShrinkWrap = false;
                            dSysDef.AddNewRecord(sValues[1].ToString(), sysDef);
                            ta.AddNewlyCreatedDBObject(sysDef, true);
                            break;
                        }
                        catch (System.Exception)
                        {
                            _myLogDlg.AddLogEntry("Plumbingsys failure : " + sValues[0].ToString() + "," + sValues[1].ToString(), LogLevel.Error);
                        }
                    }
                }
                // Commits whatever succeeded for this one line.
                ta.Commit();
            }
        }

        /// <summary>
        /// The update branch works like the plumbing one. New schematic systems get both one-line
        /// flags on, like new pipe systems.
        /// </summary>
        private void ImportChangesSystemSchemaDef(string sValue)
        {
            String[] sValues = sValue.Split(';');

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            TransactionManager tm = db.TransactionManager;

            DictionarySchematicSystemDefinition dSysDef = new DictionarySchematicSystemDefinition(db);

            using (Transaction ta = tm.StartTransaction())
            {
                foreach (ObjectId oId in dSysDef.Records)
                {
                    DBObject dbo = ta.GetObject(oId, OpenMode.ForRead);
                    String handle = dbo.Handle.ToString();

                    if (sValues[0].ToString() != "")
                    {
                        // change modus
                        if (handle == sValues[0].ToString())
                        {
                            try
                            {
                                // The cast is inside the try, so a record of another type is
                                // logged rather than ending the import.
                                SchematicSystemDefinition sysDef = (SchematicSystemDefinition)dbo;
                                dSysDef.Rename(sysDef.Name, sValues[1].ToString(), ta);
                                sysDef.UpgradeOpen();
                                sysDef.AlternateName = sValues[1].ToString();
                                sysDef.Description = sValues[2].ToString();
                                sysDef.LabelName = sValues[5].ToString();
                                sysDef.LayerKey = sValues[3].ToString();
                                sysDef.FamilyName = sValues[4].ToString();
                                sysDef.LabelName = sValues[5].ToString();
                                break;
                            }
                            catch (System.Exception)
                            {
                                _myLogDlg.AddLogEntry("Schemasys failure : " + sValues[0].ToString() + "," + sValues[1].ToString(), LogLevel.Error);
                            }
                        }
                    }
                    else
                    {
                        // new creation
                        try
                        {
                            // New schematic systems start from SetToStandard with the fields of
                            // the row.
                            SchematicSystemDefinition sysDef = new SchematicSystemDefinition();
                            sysDef.SetToStandard(db);
                            sysDef.Description = sValues[2].ToString();
                            sysDef.LayerKey = sValues[3].ToString();
                            sysDef.LabelName = sValues[5].ToString();
                            sysDef.FamilyName = sValues[4].ToString();
                            // Both one-line flags are on for newly created schematic systems.
                            sysDef.Enable1LineDisplay = true;
                            sysDef.EnableGraphic1LineDisplay = true;
                            sysDef.ExcludeFromShrinkWrap = false;
                            dSysDef.AddNewRecord(sValues[1].ToString(), sysDef);
                            ta.AddNewlyCreatedDBObject(sysDef, true);
                            break;
                        }
                        catch (System.Exception)
                        {
                            _myLogDlg.AddLogEntry("Schemasys failure : " + sValues[0].ToString() + "," + sValues[1].ToString(), LogLevel.Error);
                        }
                    }
                }
                ta.Commit();
            }
        }

        /// <summary>
        /// Stores the raw DataTable, which ImportApplyLayerDefChanges casts without going through
        /// ImportDataLines.
        /// </summary>
        private void ImportDataFileLayer(FileInfo file)
        {
            _myLayerkeyHash.Add(TranslatorExtensions.LAYERKEYSTYLE.ToString(), ImportDataFile(file));
        }

        /// <summary>
        /// Rebuilds each row except row 0 as a semicolon line with a trailing separator, turning
        /// empty cells into a single space. All rows log to one LogDLG created here and shown
        /// modeless at the end, separate from the instance log.
        /// </summary>
        private void ImportApplyLayerDefChanges()
        {
            // Local to this call, so layer-key errors are shown apart from the device, symbol and
            // system failures in _myLogDlg.
            LogDLG logger = new LogDLG();

            foreach (object key in _myLayerkeyHash.Keys)
            {
                // A stored value that is not a DataTable would make this cast throw and end the
                // import.
                DataTable myTable = (DataTable)_myLayerkeyHash[key];
                foreach (DataRow row in myTable.Rows)
                {
                    // Row 0 is skipped because the layer-key export writes a column header as its
                    // first line. IndexOf searches the rows linearly, so each row costs one scan.
                    if (myTable.Rows.IndexOf(row) > 0)
                    {
                        // Example: cells 1F, Style, WALL, A-Wall, an empty cell, red, Continuous,
                        // LineWeight025 become 1F;Style;WALL;A-Wall;
                        // ;red;Continuous;LineWeight025; which splits into nine fields, the last
                        // one empty.
                        String sData = "";
                        foreach (Object val in row.ItemArray)
                        {
                            String myValue = val.ToString();
                            if (String.IsNullOrEmpty(myValue))
                            {
                                // An empty cell becomes a single space, not an empty field, so the
                                // later fields keep their positions.
                                sData = sData + " ;";
                            }
                            else
                            {
                                sData = sData + myValue + ";";
                            }
                        }
                        // Each line opens its own transaction in ImportChangesLayerDef.
                        ImportChangesLayerDef(sData, logger);
                    }
                }
            }

            // The dialog is only shown when this run logged something.
            if (logger.HasLogEntries())
            {
                // Open logger
                logger.Show();
            }
        }

        /// <summary>
        /// Field layout: 0 style handle, 1 style name, 2 key, 3 layer name, 4 description, 5 color,
        /// 6 linetype, 7 lineweight, 8 passed to AMESystems.AddSystem. The style must match both
        /// the handle and the name in field 1. Then the key named in field 2 is updated, or
        /// appended as a new definition when the style has no key of that name.
        /// </summary>
        private void ImportChangesLayerDef(string sValue, LogDLG logger)
        {
            String[] sValues = sValue.Split(';');

            // A line without a separator gives one field and is ignored.
            if (sValues.Length > 1)
            {
                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                TransactionManager tm = db.TransactionManager;

                // A new dictionary wrapper is created for every line, so changes from earlier
                // lines are already visible.
                DictionaryLayerKeyStyle layerDefs = new DictionaryLayerKeyStyle(db);

                using (Transaction ta = tm.StartTransaction())
                {
                    foreach (ObjectId oId in layerDefs.Records)
                    {
                        DBObject dbo = ta.GetObject(oId, OpenMode.ForRead);
                        Handle hndl = dbo.Handle;
                        // Only the style with the exported handle is considered; a blank handle (a
                        // single space) matches nothing.
                        if (hndl.ToString() == sValues[0].ToString())
                        {
                            try
                            {
                                // The cast is inside the try, so a record of another type is
                                // logged to the local logger.
                                LayerKeyStyle keystyle = (LayerKeyStyle)dbo;

                                bool isKeyPresent = false;

                                // One converter per matched style, shared by the update and the
                                // add paths.
                                ColorConverter clrConvert = new ColorConverter();
                                // get keystyle
                                if (keystyle.Name == sValues[1].ToString())
                                {
                                    // Every key definition is checked. If two definitions carry
                                    // the same key text, both are updated.
                                    foreach (LayerKeyDefinition key in keystyle.KeyDefinitions)
                                    {
                                        try
                                        {
                                            if (key.Key == sValues[2].ToString())
                                            {
                                                isKeyPresent = true;
                                                // UpgradeOpen on the style happens before the first
                                                // edit of the key definition.
                                                keystyle.UpgradeOpen();
                                                // modify attributes
                                                if (sValues.Length >= 2)
                                                {
                                                    // With the nine fields an eight-column row produces,
                                                    // every length check here passes and indices 3 to 8
                                                    // exist. A shorter line throws once an index runs
                                                    // past the end, and the catch below logs it with the
                                                    // earlier fields already set.
                                                    key.LayerName = sValues[3].ToString();
                                                }
                                                if (sValues.Length >= 3)
                                                {
                                                    key.Description = sValues[4].ToString();
                                                }
                                                if (sValues.Length >= 4)
                                                {
                                                    // Color names are mapped to color-index text first,
                                                    // so Red becomes 1. The result is then converted
                                                    // with ColorConverter and cast to an AutoCAD Color.
                                                    key.Color = (Autodesk.AutoCAD.Colors.Color)clrConvert.ConvertFromString(ConvertColorNameToInt(sValues[5].ToString()));
                                                }
                                                if (sValues.Length >= 5)
                                                {
                                                    key.Linetype = sValues[6].ToString();
                                                }
                                                if (sValues.Length >= 6)
                                                {
                                                    // Text that names no known lineweight leaves the
                                                    // current value unchanged.
                                                    ImportLineWeightFromString(sValues[7], key);
                                                }
                                                if (sValues.Length >= 7)
                                                {
                                                    // With an eight-column row, field 8 is the empty
                                                    // element that follows the trailing separator.
                                                    AMESystems.AddSystem(ta, db, key, sValues[8], logger);
                                                }

                                                // Display overrides are cleared after each update of
                                                // a matched key.
                                                this.RemoveDisplayoverrides(key);
                                            }
                                        }
                                        catch (System.Exception e)
                                        {
                                            // A failure on one key definition is logged, and the
                                            // loop goes on with the next definition.
                                            logger.AddLogEntry(String.Format("Importstring {0} throws error {1}", sValues.ToString(), e.ToString()), LogLevel.Error);
                                        }
                                    }

                                    // Runs once per line, after the scan. The new definition is
                                    // filled with the same field mapping, here guarded by strict
                                    // length checks, and appended to the style.
                                    if (!isKeyPresent)
                                    {
                                        try
                                        {
                                            // add new key definition
                                            LayerKeyDefinition key = new LayerKeyDefinition();
                                            // Field 2 becomes the key text, so the next import of
                                            // this row finds and updates it instead of adding it
                                            // again.
                                            if (sValues.Length > 1) key.Key = sValues[2].ToString();
                                            if (sValues.Length > 2) key.LayerName = sValues[3].ToString();
                                            if (sValues.Length > 3) key.Description = sValues[4].ToString();
                                            // The same color mapping as in the update path.
                                            if (sValues.Length > 4) key.Color = (Autodesk.AutoCAD.Colors.Color)clrConvert.ConvertFromString(ConvertColorNameToInt(sValues[5].ToString()));
                                            if (sValues.Length > 5) key.Linetype = sValues[6].ToString();
                                            if (sValues.Length > 6) ImportLineWeightFromString(sValues[7], key);
                                            if (sValues.Length > 7) AMESystems.AddSystem(ta, db, key, sValues[8], logger);
                                            // Upgraded again here because the update path may not
                                            // have run for this style.
                                            keystyle.UpgradeOpen();
                                            keystyle.KeyDefinitions.Add(key);
                                        }
                                        catch (System.Exception e)
                                        {
                                            logger.AddLogEntry(e.ToString(), LogLevel.Error);
                                        }
                                    }
                                }
                            }
                            catch (System.Exception e)
                            {
                                logger.AddLogEntry(e.ToString(), LogLevel.Error);
                            }
                        }
                    }
                    // Commits all key updates and additions for this line at once.
                    ta.Commit();
                }
            }
        }

        /// <summary>
        /// Matches the text by substring against seven lineweight enum names, the names
        /// LineWeight.ToString writes on export; when several match, the last test wins. Text with
        /// none of them, such as the single space an empty cell becomes, leaves the lineweight
        /// unchanged. The default lineweight is assigned only when setting the property throws.
        /// </summary>
        private static void ImportLineWeightFromString(string temp, LayerKeyDefinition key)
        {
            try
            {
                LineWeightConverter lwConvert = new LineWeightConverter();
                // Example: LineWeight035 matches only this block chain's 035 test and sets that
                // value.
                if (temp.Contains("LineWeight018"))
                {
                    key.Lineweight = LineWeight.LineWeight018;
                }
                if (temp.Contains("LineWeight025"))
                {
                    key.Lineweight = LineWeight.LineWeight025;
                }
                if (temp.Contains("LineWeight030"))
                {
                    key.Lineweight = LineWeight.LineWeight030;
                }
                if (temp.Contains("LineWeight035"))
                {
                    key.Lineweight = LineWeight.LineWeight035;
                }
                if (temp.Contains("LineWeight040"))
                {
                    key.Lineweight = LineWeight.LineWeight040;
                }
                if (temp.Contains("LineWeight050"))
                {
                    key.Lineweight = LineWeight.LineWeight050;
                }
                if (temp.Contains("LineWeight100"))
                {
                    key.Lineweight = LineWeight.LineWeight100;
                }
            }
            catch (System.Exception)
            {
                // Default
                key.Lineweight = LineWeight.ByLineWeightDefault;
            }
        }

        /// <summary>
        /// Clears the per-key display overrides; any exception is ignored, so the rest of the row's
        /// import still counts.
        /// </summary>
        private void RemoveDisplayoverrides(LayerKeyDefinition key)
        {
            try
            {
                key.Overrides.Clear();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Maps the seven basic color names, ignoring case, to their AutoCAD color-index text: red
        /// 1, yellow 2, green 3, cyan 4, blue 5, magenta 6, white 7. Any other text, such as an
        /// index like 42, is returned unchanged for ColorConverter to parse.
        /// </summary>
        private string ConvertColorNameToInt(string p)
        {
            string cl = "";

            // The input comes from string Split, so it is never null here.
            switch (p.ToLower())
            {
                case "red":
                    cl = "1";
                    break;
                case "yellow":
                    cl = "2";
                    break;
                case "green":
                    cl = "3";
                    break;
                case "cyan":
                    cl = "4";
                    break;
                case "blue":
                    cl = "5";
                    break;
                case "magenta":
                    cl = "6";
                    break;
                case "white":
                    cl = "7";
                    break;
                // Unknown names pass through unchanged; ColorConverter decides whether they are
                // valid.
                default:
                    cl = p;
                    break;
            }
            return cl;
        }

        /// <summary>
        /// Stores the symbol sheet under the string form of the schematic-symbols key; a key
        /// already present makes Add throw.
        /// </summary>
        private void ImportDataFileSchemaSymbols(FileInfo file)
        {
           _mySymbolStyleHash.Add(TranslatorExtensions.SCHEMA_SYMBOLS.ToString(), ImportDataFile(file));
        }

        /// <summary>
        /// Turns each stored table into lines and applies them one at a time, each in its own
        /// transaction.
        /// </summary>
        private void ImportApplySchemaSymbolDefChanges()
        {
            foreach (object key in _mySymbolStyleHash.Keys)
            {
                ArrayList mydata = ImportDataLines(_mySymbolStyleHash[key]);
                foreach (string s in mydata)
                {
                    ImportChangeSymbolDef(s);
                }
            }
        }

        /// <summary>
        /// Expects Handle;NewName;Description. It renames the matching symbol style, sets its
        /// AlternateName and Description, and clears ExcludeFromShrinkWrap. Field 2 is read without
        /// a length check, so a two-field line throws inside the try and is logged.
        /// </summary>
        private void ImportChangeSymbolDef(string sValue)
        {
            String[] sValues = sValue.Split(';');

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            TransactionManager tm = db.TransactionManager;

            DictionarySchematicSymbolStyle dSymStyle = new DictionarySchematicSymbolStyle(db);

            using (Transaction ta = tm.StartTransaction())
            {
                foreach (ObjectId oId in dSymStyle.Records)
                {
                    DBObject dbo = ta.GetObject(oId, OpenMode.ForRead);
                    // Handles are compared as text, in the same form ToString produced on export.
                    if (dbo.Handle.ToString() == sValues[0].ToString())
                    {

                        try
                        {
                            SchematicSymbolStyle symSty = (SchematicSymbolStyle)dbo;
                            // Rename runs while the style is open for read; UpgradeOpen follows
                            // before the properties are written.
                            dSymStyle.Rename(symSty.Name, sValues[1].ToString(), ta);
                            symSty.UpgradeOpen();
                            symSty.AlternateName = sValues[1].ToString();
                            symSty.Description = sValues[2].ToString();

                            // Also set on every renamed symbol style.
                            symSty.ExcludeFromShrinkWrap = false;

                            break;
                        }
                        catch (System.Exception e)
                        {
                            System.Console.WriteLine(e.ToString());
                            _myLogDlg.AddLogEntry("Schemasym failure : " + sValues[0].ToString() + "," + sValues[1].ToString(), LogLevel.Error);
                        }
                    }
                }
                // Committed even after a caught failure, so a rename done before the exception is
                // kept.
                ta.Commit();
            }
        }

        /// <summary>
        /// Returns the first table of the workbook loaded by ExcelOpenXmlSdkImport. On an exception
        /// or a null set it returns an empty DataTable, so the apply step finds no rows and changes
        /// nothing.
        /// </summary>
        private DataTable ImportDataFile(FileInfo file)
        {
            DataTable sData = new DataTable();
            try
            {
                // Any failure here is swallowed without a log entry.
                DataSet mySet = JalriTix.Excel.ExcelOpenXmlSdkImport.OpenExcelDataSet(file.FullName);
                if (mySet !=null)
                {
                    // Only the first sheet is used; other sheets in the workbook are ignored.
                    sData = mySet.Tables[0];
                }
            }
            catch(System.Exception)
            {

            }
            return sData;
        }

        /// <summary>
        /// Accepts either stored form. An ArrayList of lines is returned as it is. A DataTable
        /// becomes one line per row, including row 0, with cells joined by semicolons and no
        /// trailing separator. Any other value gives an empty list.
        /// </summary>
        private static ArrayList ImportDataLines(object data)
        {
            // Export tables hold ArrayLists and import tables hold DataTables; this check picks
            // the form.
            ArrayList lines = data as ArrayList;
            if (lines != null)
            {
                return lines;
            }
            lines = new ArrayList();
            // A null value fails both casts and yields an empty list.
            DataTable table = data as DataTable;
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    // A DBNull cell turns into an empty field, which is what sends a system row
                    // with a blank handle to the creation branch. Example: cells 1A2B, Socket,
                    // Wall socket give 1A2B;Socket;Wall socket.
                    lines.Add(String.Join(";", Array.ConvertAll<object, string>(row.ItemArray, v => v.ToString())));
                }
            }
            return lines;
        }
    }
}
