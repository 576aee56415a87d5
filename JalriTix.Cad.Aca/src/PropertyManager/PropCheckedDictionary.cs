/*
 * Stores property conditions in three levels, by set kind, then set definition id, then property
 * id, and selects the model-space entities whose property sets satisfy them. Add builds the levels
 * on demand. SetImpliedSelectionSet walks model space. For each entity with property sets, it
 * tests the entity's own sets against the object-based conditions through CheckProps. For Geo
 * entities it also tests the sets on their style against the style-based conditions, caching the
 * style result per style id. Matching entities become the editor's implied selection.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Aec.PropertyData.DatabaseServices;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Aec.DatabaseServices;

using System;
using System.Collections;
using System.Collections.Generic;
using Utils = JalriTix.Cad.Aca.PropertyManager.Utils;


namespace JalriTix.Cad.Aca.PropertyManager
{
    public class PropCheckedDictionary : Dictionary<PropertySetType, Dictionary<ObjectId, Dictionary<int, object>>>
    {
        /// <summary>
        /// Adds a new propertyset condition to the current PropCheckedDictionary
        /// </summary>
        /// <param name="propertySetType">stylebased/objectbased</param>
        /// <param name="propertySetDefId">ObjectId of the propertyset</param>
        /// <param name="propertyId">The propertys index number</param>
        /// <param name="value">The condition value</param>
        public void Add(PropertySetType propertySetType, ObjectId propertySetDefId, int propertyId, object value)
        {
            // Missing inner dictionaries are created on demand, and adding again for the same set
            // kind, definition and property replaces the stored value, so the last call wins.
            Dictionary<ObjectId, Dictionary<int, object>> psDefs;

            if (!TryGetValue(propertySetType, out psDefs))
            {
                psDefs = new Dictionary<ObjectId, Dictionary<int, object>>();
                // The two-argument Add here is the inherited Dictionary.Add, not this overload.
                Add(propertySetType, psDefs);
            }

            Dictionary<int, object> props;

            if (!psDefs.TryGetValue(propertySetDefId, out props))
            {
                props = new Dictionary<int, object>();
                psDefs.Add(propertySetDefId, props);
            }

            object objValue;
            if (props.TryGetValue(propertyId, out objValue))
            {
                props[propertyId] = value;
                return;
            }

            props.Add(propertyId, value);
        }

        /// <summary>
        /// Checks all propertysetdefintions with checkProps
        /// </summary>
        /// <param name="propSetIds">Collection of the dbObjects propertysets</param>
        /// <param name="tm">TransactionManager for db access</param>
        /// <param name="checkedProps">Values to compare</param>
        /// <returns></returns>
        private bool CheckProps(ObjectIdCollection propSetIds, Transaction tm, Dictionary<ObjectId, Dictionary<int, object>> checkedProps)
        {
            // True only when each definition in checkedProps is attached to some set in propSetIds
            // and every condition on it matches the stored value; the first failure stops both
            // loops. An empty checkedProps gives false, while a definition with no conditions
            // counts as a match once a set of it is found.
            bool result = false;

            foreach (KeyValuePair<ObjectId, Dictionary<int, object>> props in checkedProps)
            {
                result = false;

                PropertySet ps = null;

                foreach (ObjectId id in propSetIds)
                {
                    ps = tm.GetObject(id, OpenMode.ForRead) as PropertySet;

                    if (ps == null)
                        continue;

                    // Sets are matched by definition id, and the first set with that definition is
                    // the one whose values are compared.
                    result = ps.PropertySetDefinition == props.Key;

                    if (result)
                        break;
                }

                if (!result)
                    break;

                if (ps != null)
                    foreach (KeyValuePair<int, object> prop in props.Value)
                    {
                        // Condition values must be strings; they are parsed to the stored value's
                        // type below.
                        string strValue = (string)prop.Value;

                         // Stops at the first mismatching condition, so result stays false.
                         if (!result)
                             break;
                         result = false;

                        PropertyValueUnitPair vup = ps.GetValueAndUnitAt(prop.Key);

                        // A missing stored value leaves result false, so the next condition, or
                        // the check after the loop, ends the test.
                        if (vup == null || vup.Value == null)
                            continue;

                        Type t = vup.Value.GetType();

                        // Strings are compared through Utils.StrEqual; stored types other than
                        // string, double, int, short and bool leave result false.
                        if (t == typeof(String))
                        {
                            result = Utils.StrEqual(strValue, (string)vup.Value);
                            continue;
                        }

                        if (t == typeof(double))
                        {
                            double value;
                            // For example, the condition '2.5' against a stored 2.5 parses and
                            // matches, while text that does not parse leaves result false; parsing
                            // uses the current culture.
                            if (double.TryParse(strValue, out value))
                            {
                                result = value == (double)vup.Value;
                            }
                            continue;
                        }

                        // Int32 and int are the same type; a short value is converted to int.
                        if ((t == typeof(Int32)) || (t == typeof(int)) || (t == typeof(short)))
                        {
                            int value;
                            if (int.TryParse(strValue, out value))
                            {
                                result = value == Convert.ToInt32(vup.Value);
                            }
                            continue;
                        }

                        if (t == typeof(Boolean))
                        {
                            bool value;
                            if (bool.TryParse(strValue, out value))
                            {
                                result = value == (bool)vup.Value;
                            }
                            continue;
                        }
                    }

                if (!result)
                    break;
            }

            return result;
        }

        /// <summary>
        /// Laods all objects that has a specific propertyset/propertyvalue into the current selection
        /// </summary>
        /// <param name="db">Current Database</param>
        /// <param name="tm">Transaction Manager</param>
        /// <param name="ed">Editor instance</param>
        public void SetImpliedSelectionSet(Database db, Transaction tm, Autodesk.AutoCAD.EditorInput.Editor ed)
        {
            ArrayList itemsToSelect = new ArrayList();
            Dictionary<ObjectId, bool> styleChecks = new Dictionary<ObjectId, bool>();

            // Only model space is searched.
            ObjectId msId = (tm.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable)[BlockTableRecord.ModelSpace];

            using (BlockTableRecordEnumerator e = (tm.GetObject(msId, OpenMode.ForWrite) as BlockTableRecord).GetEnumerator())
            {

                e.Reset();

                while (e.MoveNext())
                {
                    Autodesk.AutoCAD.DatabaseServices.Entity ent = tm.GetObject(e.Current, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;

                    bool check = false;

                    ObjectIdCollection propSetIds = PropertyDataServices.GetPropertySets(ent);

                    // An entity with no property sets of its own is skipped, even when only
                    // style-based conditions exist.
                    if (propSetIds == null || propSetIds.Count == 0)
                        continue;

                    Dictionary<ObjectId, Dictionary<int, object>> props;

                    if (TryGetValue(PropertySetType.ObjectBased, out props))
                    {
                        check = CheckProps(propSetIds, tm, props);
                    }

                    Geo geo = ent as Geo;
                    // props is null here only when there are no object-based conditions, and then
                    // the style is checked alone. Otherwise the style is checked only after the
                    // object test passed, so both kinds must match. A non-Geo entity keeps the
                    // object-based result.
                    if ((props == null || check) && geo != null)
                    {
                        bool hasCheck;

                        // The result is cached per style id, so each style's property sets are
                        // read and checked once per call.
                        if (styleChecks.TryGetValue(geo.StyleId, out hasCheck))
                        {
                            check = hasCheck;
                        }
                        else
                        {
                            DictionaryRecord style = tm.GetObject(geo.StyleId, OpenMode.ForRead) as DictionaryRecord;

                            propSetIds = PropertyDataServices.GetPropertySets(style);

                            if (TryGetValue(PropertySetType.StyleBased, out props))
                            {
                                check = CheckProps(propSetIds, tm, props);
                            }

                            styleChecks.Add(geo.StyleId, check);
                        }
                    }

                    if (check)
                    {
                        itemsToSelect.Add(ent.ObjectId);
                    }

                }

                if (itemsToSelect.Count > 0)
                {
                   ObjectId[] selected = (ObjectId[])itemsToSelect.ToArray(typeof(ObjectId));

                   // The implied selection is set only when something matched; otherwise the
                   // editor's current selection is left alone.
                   ed.SetImpliedSelection(selected);    
                }

            }

        }
    }
}
