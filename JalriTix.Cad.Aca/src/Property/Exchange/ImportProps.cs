/*
 * Writes values from a table of rows into property sets and classifications of objects in the
 * active drawing. ApplyDataTableToProps opens one transaction and hands it to ApplyPropertiesDb.
 * That method walks the rows from startRow, finds each object by the hex handle in HandleColumn,
 * and splits each column name in PropertyColumns into a property set name and a property name.
 * Classification columns go to SetClassification; all others pass through the SetProperty
 * overloads, which look on the object and then on a Geo object's style, down to ApplyDataTableRow.
 * ApplyDataTableRow converts the cell text to the current value's type and writes it with SetProp,
 * while problems collect in one shared LogDLG shown after the last row.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using DbApp = Autodesk.AutoCAD.ApplicationServices.Application;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

using Autodesk.Aec.Arch.DatabaseServices;
using Autodesk.Aec.PropertyData.DatabaseServices;
using AecDb = Autodesk.Aec.DatabaseServices;

using JalriTix.Cad.Aca.PropertyManager;
using JalriTix.Cad.Acd.Utilities;
using JalriTix.LogManager;

namespace JalriTix.Cad.Aca.Property.Exchange
{
    public class ImportProps
    {
        DataTable m_dt = null;
        /// <summary>
        /// Index of the first data row; rows above it count as header rows and are read only by
        /// DataTableColumnName.
        /// </summary>
        int startRow;

        /// <summary>
        /// Indexes of the columns to import; each column's ColumnName must have the form
        /// set:property, such as Wall:Height, to be applied.
        /// </summary>
        public List<int> PropertyColumns { get; set; }
        /// <summary>
        /// Column holding each row's drawing fingerprint, compared only when UseFingerprintID is
        /// true.
        /// </summary>
        public int FingerprintColumn { get; set; }
        public bool UseFingerprintID { get; set; }

        /// <summary>
        /// The constructor sets this to -1, which makes ApplyPropertiesDb return at once, so a
        /// caller must set it before importing.
        /// </summary>
        public int HandleColumn { get; set; }
        public int PropertyNameRow { get; set; }

        /// <summary>
        /// The LogDLG is created and its zoom button wired once here, so a single log gathers the
        /// entries of every row in an import.
        /// </summary>
        public ImportProps(DataTable dt, int startRow)
        {
            m_dt = dt;
            this.startRow = startRow;
            HandleColumn = -1;
            m_logMan = new LogDLG();
            m_logMan.ZoomButton.Click += new EventHandler(ZoomButton_Click);
        }


        public void ApplyDataTableToProps()
        {
            // All rows are edited in this one transaction and committed once at the end; if an
            // exception escapes ApplyPropertiesDb, the transaction is disposed without Commit and
            // none of the edits are kept.
            Database database = AcadApp.DocumentManager.MdiActiveDocument.Database;

            // Open up the database transaction
            using (Transaction db_transaction = database.TransactionManager.StartTransaction())
            {
                ApplyPropertiesDb(database, db_transaction);

                // End the open transaction with commit flag set to true
                db_transaction.Commit();
            }
        }

        /// <summary>
        /// Copies every id in the block table record into a new collection, in iteration order.
        /// </summary>
        private ObjectIdCollection GetObjectIdsInRecord(BlockTableRecord xrefRecord)
        {
            ObjectIdCollection ents = new ObjectIdCollection();
            foreach (ObjectId id in xrefRecord)
            {
                ents.Add(id);
            }
            return ents;
        }


        /// <summary>
        /// Walks upward from the row just above startRow and returns the first non-empty string in
        /// the column: with startRow 3 it checks rows 2, 1 and 0 in turn. Non-string cells are
        /// skipped, and an empty string is returned when none is found or when startRow is 0.
        /// </summary>
        string DataTableColumnName(int col)
        {
            string colName = string.Empty;
            DataColumn colData = m_dt.Columns[col];
            for (int i = startRow - 1; i >= 0; --i)
            {
                string s = m_dt.Rows[i][col] as string;
                if (s != null && s.Length > 0)
                {
                    colName = s;
                    break;
                }
            }
            return colName;
        }


        /// <summary>
        /// Writes value into one property, choosing the path by the definition: automatic
        /// properties go onto the object itself through reflection, ordinary ones through SetAt,
        /// and definitions with fields are only reported. T is the type of the current value, so
        /// Equals compares like with like, and an unchanged value opens nothing for write.
        /// </summary>
        private void SetProp<T>(DBObject ent, PropertySet propSet, PropertyDefinition propDef, T oldValue, T value)
        {
            // skip if value hasn't changed
            if (oldValue.Equals(value))
                return;

            // upgrade the open if needed
            if (!propSet.IsWriteEnabled)
                propSet.UpgradeOpen();

            // if upgraded open successful proceed
            if (propSet.IsWriteEnabled)
            {
                if (propDef.Automatic)
                {
                    // upgrade the open if needed
                    if (!ent.IsWriteEnabled)
                        ent.UpgradeOpen();
                    // Only data entries whose class name equals the object's CLR type name apply.
                    // Each entry's source name is then looked up as a property of that type, so a
                    // source named Height runs the object's Height setter.
                    foreach (AutomaticPropertyData data in propDef.GetAutomaticData())
                    {
                        string className = PropertyManager.Utils.GetClassName(data.ClassName);
                        if ((ent.GetType()).Name != className)
                            continue;
                        string propName = data.SourceName;
                        PropertyInfo pi = (ent.GetType()).GetProperty(propName);
                        if (pi != null)
                        {
                            try
                            {
                                // SetValue needs value to fit the property's type; a mismatch
                                // throws, and its message goes to the command line rather than to
                                // the import log.
                                pi.SetValue(ent, value, null);
                            }
                            catch (System.Exception e)
                            {
                                AcadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage(e.Message + "\n");
                            }
                        }
                        else
                        {
                            AcadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage($"Automatic prop : {propName} not found at {ent.GetRXClass().Name}\n");
                        }
                    }
                }
                else if (!propDef.ContainsFields)
                {
                    // if property is NOT automatic and NOT contain fields just set new value
                    try
                    {
                        propSet.SetAt(propDef.Id, value);

                    }
                    catch (System.Exception e)
                    {
                        AcadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage(e.Message + "\n");
                    }
                }
                else
                {  
                       // Properties containing fields are not written; the only result is a
                       // command-line message.
                       AcadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage("Property definition type is not supported");
                }

            }
        }

        LogDLG m_logMan = null;
        /// <summary>
        /// Converts the cell text dtValue to the type of the property's current value and writes it
        /// with SetProp into every property set of the given definition on the object. For a Geo
        /// object, the sets attached to its style are searched as well. Conversion and write
        /// failures are logged against the object's handle.
        /// </summary>
        private void ApplyDataTableRow(Transaction tm, DBObject dbObj, string dtValue, ObjectId propSetDefId, int schedulePropId, LogDLG logDLG)
        {
            PropertyDefinition def = null;
            // The definition is looked up by id because SetProp needs it to tell automatic
            // properties from ordinary ones.
            foreach (PropertyDefinition definition in (tm.GetObject(propSetDefId, OpenMode.ForRead) as PropertySetDefinition).Definitions)
            {
                if (definition.Id == schedulePropId)
                {
                    def = definition;
                }
            }

            ObjectIdCollection propSetIds = PropertyDataServices.GetPropertySets(dbObj);
            // For a Geo object, the property sets attached to its style record are added to the
            // list, so a matching set on the style is written too.
            AecDb.Geo geo = dbObj as AecDb.Geo;
            if (geo != null)
            {
                foreach (ObjectId id2 in PropertyDataServices.GetPropertySets(tm.GetObject(geo.StyleId, OpenMode.ForRead) as AecDb.DictionaryRecord))
                {
                    propSetIds.Add(id2);
                }
            }

            foreach (ObjectId propertySetId in propSetIds)
            {
                PropertySet propertySet = tm.GetObject(propertySetId, OpenMode.ForRead) as PropertySet;
                // Only sets built from the requested definition are touched; sets of other
                // definitions on the same object are skipped.
                if ((propertySet != null) && (propertySet.PropertySetDefinition == propSetDefId))
                {
                    PropertyValueUnitPair valueUnit = propertySet.GetValueAndUnitAt(schedulePropId);
                    // The current value's type picks the conversion: string is written as is,
                    // double and integer are parsed, and any other type is only logged.
                    Type type = valueUnit.Value.GetType();
                    if (type == typeof(string))
                    {
                        try
                        {
                            SetProp(dbObj, propertySet, def, (string)valueUnit.Value, dtValue);
                        }
                        catch (System.Exception e)
                        {
                            logDLG.AddLogEntry(e.Message, LogLevel.Warning, dbObj.Handle.ToString());
                        }
                    }
                    else if (type == typeof(double))
                    {
                        try
                        {

                            double value;
                            // TryParse uses the current culture, so a plain number in that
                            // culture's format is taken directly; only text it rejects, such as 5'
                            // - 3 1/2", goes on to the unit-specific parsing below.
                            if (double.TryParse(dtValue, out value) == false)
                            {
                                if (valueUnit.UnitType.IsImperial == true)
                                { // hier wird es interressant: ein Wert kann mit ' und " sein 
                                    // Matches feet and inch text. Group 2 holds the feet, group 4
                                    // the inch digits, and group 5 a one-digit fraction. For
                                    // 5' - 3 1/2" the result is 5*12 + 3 + 0.5 = 63.5 inches.
                                    Regex usPropPattern = new Regex(@"(([0-9]+)')*\s*-*\s*(([0-9]*)\s*([0-9]/[0-9])*"")*");
                                    Match m = usPropPattern.Match(dtValue);
                                    if (m.Groups[1].Success || m.Groups[3].Success)
                                    {
                                        Trace.WriteLine(dtValue);
                                        Trace.WriteLine($"Feet      :\t{m.Groups[2].Value} at 2");
                                        Trace.WriteLine($"Inch      :\t{m.Groups[4].Value} at 4");
                                        Trace.WriteLine($"Inch fract:\t{m.Groups[5].Value} at 5");
                                        Trace.WriteLine(".");

                                        //soll barauf hinweisen, dass die gruppe 2 den Feet Wert enth'lt
                                        int ft = 0;
                                        // An empty group fails TryParse and leaves 0, so for 7"
                                        // alone ft is 0 and the result is 7 inches.
                                        int.TryParse(m.Groups[2].Value, out ft);
                                        int dInch = 0;
                                        int.TryParse(m.Groups[4].Value, out dInch);
                                        double dFract = 0;
                                        // Subtracting 48, the code of '0', turns each digit
                                        // character into its value, so "1/2" gives 1 / 2 = 0.5;
                                        // only a fraction of one digit over one digit, three
                                        // characters long, is read.
                                        if (m.Groups[5].Value.Length == 3)
                                            dFract = (double)(m.Groups[5].Value[0] - 48) / (m.Groups[5].Value[2] - 48);

                                        value = ft * 12 + dInch + dFract;
                                        SetProp(dbObj, propertySet, def, (double)valueUnit.Value, value);
                                    }
                                    else
                                    {
                                        logDLG.AddLogEntry(string.Format("'{0}' can't be interpreted as double!", dtValue),
                                           LogLevel.Warning, dbObj.Handle.ToString());
                                    }
                                }
                                else if (valueUnit.UnitType.IsMetric == true)
                                {
                                    // Finds a number with an optional sign, decimal part and
                                    // exponent after commas have become dots: "12,5 m" becomes
                                    // "12.5 m" and yields 12.5. It is parsed with the invariant
                                    // culture, so the dot is always taken as the decimal
                                    // separator.
                                    Regex isNumeric = new Regex(@"-?(?:[0-9]+)?(?:\.[0-9]+)?(?:E-?[0-9]+)?(?=\b|[^0-9.])", RegexOptions.Compiled);
                                    Match mNumber = isNumeric.Match(dtValue.ToString().Replace(',', '.'));

                                    value = double.Parse(mNumber.ToString(), System.Globalization.CultureInfo.InvariantCulture);

                                    SetProp(dbObj, propertySet, def, (double)valueUnit.Value, value);
                                }
                                else
                                {
                                    logDLG.AddLogEntry(string.Format("'{0}' can't be interpreted as double!", dtValue),
                                       LogLevel.Warning, dbObj.Handle.ToString());
                                }
                            }
                            else
                            {
                                SetProp(dbObj, propertySet, def, (double)valueUnit.Value, value);
                            }
                        }
                        catch (System.Exception e)
                        {
                            logDLG.AddLogEntry(e.Message, LogLevel.Warning, dbObj.Handle.ToString());
                        }
                    }
                    else if (type == typeof(Int32) || type == typeof(int) || type == typeof(short))
                    {
                        try
                        {
                            // Populate a list of IntegerReplacements and iterate through the list to get rid of "unwanted" numeric values like thousands seperator or units
                            char[] HarmfulChars = Convert.ToString(Properties.Settings.Default.IntegerReplacement).ToCharArray();
                            // If the setting held a space and a dot, both "1.250" and "1 250"
                            // would become "1250" before parsing.
                            foreach (char aChar in HarmfulChars)
                            {
                                if (dtValue.Contains(aChar))
                                {
                                    dtValue = dtValue.Replace(aChar.ToString(), "");
                                }
                            }

                            int value;
                            // Convert.ToInt32 widens a short current value, so SetProp compares
                            // two ints and writes the parsed int.
                            if (int.TryParse(dtValue, out value))
                                SetProp(dbObj, propertySet, def, Convert.ToInt32(valueUnit.Value), value);
                            else
                            {
                                logDLG.AddLogEntry(string.Format("'{0}' can't be interpreted as int!", dtValue),
                                    LogLevel.Warning, dbObj.Handle.ToString());
                            }
                        }
                        catch (System.Exception e)
                        {
                            logDLG.AddLogEntry(e.Message, LogLevel.Warning, dbObj.Handle.ToString());
                        }
                    }
                    else
                    {
                        logDLG.AddLogEntry(string.Format("Type '{0}' not yet handled!", type.ToString()),
                            LogLevel.Warning, dbObj.Handle.ToString());
                    }
                }
            }
        }



        /// <summary>
        /// Each row runs in its own try, so a failing row is logged and the next row is still
        /// processed.
        /// </summary>
        private void ApplyPropertiesDb(Database db, Transaction tm)
        {
            // locate base objects
            if (HandleColumn == -1)
                return;

            char[] trimChars = { '{', '}' };

            // The drawing's fingerprint, with any braces trimmed, is what each row's fingerprint
            // cell is compared against through StrEqual.
            string fingerGuid = db.FingerprintGuid.ToString();
            fingerGuid = fingerGuid.Trim(trimChars);

            // Kept outside the loop so the catch below can log it with the row's warning.
            Int64 lastHandle = 0;
            // iterate rows
            for (int row = startRow; row < m_dt.Rows.Count; ++row)
            {
                try
                {
                    bool abort = false;
                    DataRow dataRow = m_dt.Rows[row];
                    // FingerprintColumn must hold a string in every row, because this cast runs
                    // even when UseFingerprintID is false; any other cell type sends the row to
                    // the catch.
                    string sFingerPrintGuid = (string)dataRow[FingerprintColumn];
                    if (UseFingerprintID && !PropertyManager.Utils.StrEqual(sFingerPrintGuid, fingerGuid))
                    {
                        abort = true;
                    }
                    if (abort == false)
                    {
                        // locate object
                        string sHandle = (string)dataRow[HandleColumn];

                        // The handle cell is read as hexadecimal, so "2A3F" becomes 10815.
                        lastHandle = Int64.Parse(sHandle, System.Globalization.NumberStyles.HexNumber);
                        Handle handle = new Handle(lastHandle);

                        // iterate columns
                        foreach (int col in PropertyColumns)
                        {
                            // A name such as Wall:Height gives set Wall and property Height. Names
                            // without ':' are skipped with no log entry, and names with more than
                            // one ':' are logged as not found.
                            string dataTableColumnName = m_dt.Columns[col].ColumnName;
                            // parse column name 
                            if (dataTableColumnName.Contains(':') == true)
                            {
                                string[] propNames = dataTableColumnName.Split(new char[] { ':' });
                                if (propNames.Length == 2)
                                {
                                    string sPropertySetName = propNames[0];
                                    string sPropertyName = propNames[1];
                                    string dtValue = "";
                                    // A DBNull cell becomes an empty string and is applied like
                                    // any other text, so an integer property logs it as not
                                    // parsable.
                                    if (dataRow[col].GetType() != typeof(System.DBNull))
                                    {
                                        dtValue = dataRow[col].ToString();
                                    }

                                    // update components
                                    if (sPropertySetName != null && sPropertyName != null)
                                    {
                                        // The set name Classification, compared case-sensitively,
                                        // sends the column to SetClassification, with the property
                                        // part used as the classification definition name.
                                        if (sPropertySetName == "Classification")
                                        {
                                            SetClassification(db, tm, handle, sPropertySetName, sPropertyName, dtValue, m_logMan);
                                        }
                                        else
                                        {
                                            SetProperty(db, tm, handle, sPropertySetName, sPropertyName, dtValue, m_logMan);
                                        }
                                    }
                                }
                                else
                                {
                                    m_logMan.AddLogEntry(
                                        string.Format("Property {0} couldn't be found\n", dataTableColumnName), 
                                        LogLevel.Warning, handle.ToString());
                                }
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    m_logMan.AddLogEntry(e.Message, LogLevel.Warning, lastHandle.ToString());
                }
            }
            // The log is shown once for the whole import, after all rows and only if something was
            // logged; ApplyDataTableToProps commits after this returns.
            if (m_logMan.HasLogEntries())
                m_logMan.ShowDialog();
        }

        /// <summary>
        /// Zooms to the handle of the entry LogDLG reports as current; any exception is ignored.
        /// </summary>
        void ZoomButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_logMan != null)
                {
                    ZoomTools zt = new ZoomTools();
                    zt.ZoomToHandle(m_logMan.GetCurrentHandle());
                }
            }
            catch (System.Exception) { }
        }


        /// <summary>
        /// Finds the object by handle and passes it to ACAClassification.SetClassification along
        /// with a collection holding only its runtime class name. Objects that are not AEC entities
        /// are skipped without a log entry, and lookup errors are logged.
        /// </summary>
        private void SetClassification(Database db, Transaction tm, Handle handle, string propertySetName,
            string classificationDefName, string classificationValue, LogDLG _logMan)
        {            
            try
            {
                // Passing false asks not to create an id for a handle the drawing does not know.
                ObjectId id = db.GetObjectId(false, handle, 0);
                // get entity by id
                AecDb.Entity ent = (tm.GetObject(id, OpenMode.ForRead) as AecDb.Entity);
                if (null != ent)
                {
                    // make sure property is on given object type
                    StringCollection coll = new StringCollection();
                    coll.Add(ent.GetRXClass().Name);

                    // try to set the property
                    ACAClassification.SetClassification(ent, classificationDefName, classificationValue, coll, _logMan);
                }
            }
            catch (System.Exception e)
            {
                _logMan.AddLogEntry(e.Message, LogLevel.Warning, handle.ToString());
            }
        }

        /// <summary>
        /// Searches the object's property sets for one whose definition is named propertySetName
        /// and has a property named propertyName, with both names compared through StrEqual. On the
        /// first match it applies the value through ApplyDataTableRow and returns true. False means
        /// no match or a logged exception, and the handle overload then tries the style.
        /// </summary>
        public bool SetProperty(Database db, Transaction tm, DBObject dbObj, String propertySetName, String propertyName, string dtValue, LogDLG logMan)
        {
            // get property sets associated
            ObjectIdCollection propSetIds = PropertyDataServices.GetPropertySets(dbObj);
            // test for null
            if (null == propSetIds)
                return false;

            try
            {
                // loop the property sets 
                foreach (ObjectId id in propSetIds)
                {
                    // get PropertySet 
                    PropertySet ps = (tm.GetObject(id, OpenMode.ForRead) as PropertySet);
                    if (null != ps)
                    {
                        // grab the propert set data providing the schema data for the propset
                        ObjectId propSetDefId = ps.PropertySetDefinition;

                        PropertySetDefinition propSetDef = (tm.GetObject(propSetDefId, OpenMode.ForRead) as PropertySetDefinition);
                        if (null != propSetDef)
                        {
                          
                            if (PropertyManager.Utils.StrEqual(propSetDef.Name, propertySetName))
                            {
                                foreach (PropertyDefinition def in propSetDef.Definitions)
                                {
                                    if (PropertyManager.Utils.StrEqual(def.Name, propertyName))
                                    {
                                        ApplyDataTableRow(tm, dbObj, dtValue, propSetDefId, def.Id, logMan);
                                        return true;
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                logMan.AddLogEntry(e.Message, LogLevel.Warning, dbObj.Handle.ToString());
            }
            return false;
        }

        /// <summary>
        /// Tries the object first and falls back to its style record only when the object has no
        /// matching property. Handles of objects that are not entities are skipped without a log
        /// entry.
        /// </summary>
        void SetProperty(Database db, Transaction tm, Handle handle, String propertySetName, String propertyName, string dtValue, LogDLG logMan)
        {
            try
            {
                ObjectId id = db.GetObjectId(false, handle, 0);
                // get entity by id
                Entity ent = (tm.GetObject(id, OpenMode.ForRead) as Entity);
                if (null != ent)
                {
                    // try to get the property data
                    if (!SetProperty(db, tm, ent, propertySetName, propertyName, dtValue, logMan))
                    {

                        AecDb.Geo geo = ent as AecDb.Geo;
                        if (geo != null)
                        {
                            // try to get the property data
                            AecDb.DictionaryRecord styleRecord = tm.GetObject(geo.StyleId, OpenMode.ForRead) as AecDb.DictionaryRecord;
                            if (null != styleRecord)
                            {
                                SetProperty(db, tm, styleRecord, propertySetName, propertyName, dtValue, logMan);
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                logMan.AddLogEntry(e.Message, LogLevel.Warning, handle.ToString());
            }
        }
    }
}
