/*
 * Attaches named property sets to entities of the active drawing and reads or writes their
 * property values. ApplyPropertySet takes a set name and a selection from the user and passes each
 * object to CheckForPsetAtEntity. That method looks for an attached set whose definition has that
 * name. If none is found and it is asked to attach, it goes through AddPropertySetToEntity, which
 * finds the definition id by name and hands it to CreatePropSetOnDBObject to attach it when the
 * definition's applies-to filter lists the object's class. ProcessAllObjects and
 * ProcessAllLocationMvBlocks drive the same attach path over model space. The read and write
 * methods match attached sets by definition name, and several methods start a transaction while a
 * caller's transaction is still open, so transactions nest.
 */
using System;
using System.Collections;
using System.Text;
using JalriTix.Cad.Aca.Utils;


using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using ADBTransaction = Autodesk.AutoCAD.DatabaseServices.Transaction;
using ADM = Autodesk.AutoCAD.ApplicationServices.Application;
using AEC = Autodesk.Aec.PropertyData.DatabaseServices;
using AEC2= Autodesk.Aec.DatabaseServices;
using AcEdp = Autodesk.AutoCAD.ApplicationServices;
using AcEd= Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using AF = Autodesk.AutoCAD.ApplicationServices.Application;
using TransactionManager = Autodesk.AutoCAD.DatabaseServices.TransactionManager;

using ACA=JalriTix.Cad.Acd.ACDConfiguration;

using Exception = Autodesk.AutoCAD.Runtime.Exception;
using System.Windows.Forms;

namespace JalriTix.Cad.Aca.PropertyManager
{
    public class MyPropertyManager
    {

        /// <summary>
        /// Both prompts must end with OK, otherwise the method returns having changed nothing. Each
        /// selected object gets its own CheckForPsetAtEntity call with bApply true, so the set is
        /// attached only where no set of that name is present yet. An exception on one object is
        /// shown in a message box and the loop goes on with the next.
        /// </summary>
        public void ApplyPropertySet()
        {

            string sPropsetname = "";

            AcEd.Editor editor = AF.DocumentManager.MdiActiveDocument.Editor;

            // Prompt for the name of the propertyset definition

            AcEd.PromptStringOptions psod = new AcEd.PromptStringOptions(
                                              Properties.Resources.sEnterNameForPSet);
            // With spaces disallowed, the space bar ends the input like Enter, so a definition
            // name that contains a space cannot be typed here.
            psod.AllowSpaces = false;
            AcEd.PromptResult ppr = editor.GetString(psod);

            if (ppr.Status == AcEd.PromptStatus.OK)
                sPropsetname = ppr.StringResult;
            else
                return;

            AcEd.PromptSelectionOptions pso = new AcEd.PromptSelectionOptions();
            pso.AllowSubSelections = false;
            pso.MessageForAdding = Properties.Resources.sAddObjects;
            pso.MessageForRemoval = Properties.Resources.sRemoveObjects;

            AcEd.PromptSelectionResult psres = editor.GetSelection(pso);

            if (psres.Status == AcEd.PromptStatus.OK)
            {
                foreach (ObjectId id in psres.Value.GetObjectIds())
                {

                    try
                    {
                        CheckForPsetAtEntity(sPropsetname, id, true);                        
                    }
                    catch (System.Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.ToString());
                    }
                }
            }
        }

        //check if object with propertydata contains specific pSet (only by name!)
        public bool CheckForPsetAtEntity(string _sPropsetname, ObjectId entId, bool bApply)
        {
            // The result is true when the entity already carries a set of this name, or, with
            // bApply, when the attach reports success; with bApply false the method is a pure
            // lookup.
            bool bHasProps = false;

            TransactionManager tm = AcEdp.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager;

            ADBTransaction trans = tm.StartTransaction();
            using (trans)
            {

                ObjectIdCollection setIds = new ObjectIdCollection();

                Entity ent = tm.GetObject(entId,OpenMode.ForRead) as Entity;

                // GetPropertySets returns the ids of the property set objects attached to the
                // entity; each is opened below to reach its definition, because a set is matched
                // by its definition's name.
                setIds = AEC.PropertyDataServices.GetPropertySets(ent);

                // get each propertyset instance and query it's definition. if the definitions name equal the string passed in 
                // return true
                foreach (ObjectId id in setIds)
                {
                    // The two false arguments keep erased sets from being opened and do not force
                    // open objects on locked layers; an id that is not a PropertySet yields null
                    // and is skipped.
                    AEC.PropertySet ps = tm.GetObject(id, OpenMode.ForRead, false, false) as AEC.PropertySet;
                    if (ps !=null)
                    {
                        AEC.PropertySetDefinition psd = tm.GetObject(ps.PropertySetDefinition, OpenMode.ForRead, false, false) as AEC.PropertySetDefinition;
                        if (psd != null && psd.Name == _sPropsetname)
                        {
                            bHasProps = true;
                            break;
                        }

                    }

                }

                // Attaching is tried only when no set matched and bApply is set; it runs while
                // this transaction is still open, so its own transactions nest inside this one.
                if (!bHasProps & bApply)
                    bHasProps = AddPropertySetToEntity(_sPropsetname, ent.Id);

                // Committing rather than aborting matters here because the attach above ran in
                // transactions nested inside this one.
                trans.Commit();
            }

            return bHasProps;
        }

        //
        // assings propery set id to entity
        //
        public bool AddPropertySetToEntity(string _sPropsetname, ObjectId entId)
        {

             // Gives false when the name is not a definition in the drawing (the lookup returns
             // ObjectId.Null) and also when any exception is thrown, since the catch swallows it;
             // otherwise the result is whatever CreatePropSetOnDBObject returns.
             bool bSuccess = false;

                        try
            {


                ObjectId propsetId =
                    GetPropertySetDefinitionIdByName(_sPropsetname);

                if (propsetId != ObjectId.Null)
                {
                    bSuccess = CreatePropSetOnDBObject(entId, propsetId);
                }


            }
            catch (System.Exception)
            { }
            return bSuccess;
        }


        /// <summary>
        /// Attaches a propertyset by providing the dbobject and propset id
        /// </summary>
        /// <param name="dbobjId">objectid of the dbobject</param>
        /// <param name="propsetdefId">objectid of the propertyset</param>
        private bool CreatePropSetOnDBObject(ObjectId dbobjId, ObjectId propsetdefId)
        {
            // Returns true whenever no exception of the caught type occurs, and that includes the
            // cases where the id is not a property set definition or the object's class is missing
            // from the filter and nothing is attached. The caught Exception is
            // Autodesk.AutoCAD.Runtime.Exception through the using alias.
            TransactionManager tm = HostApplicationServices.WorkingDatabase.TransactionManager;

            using (ADBTransaction acTrans = tm.StartTransaction())
            {
                try
                {
                    // open the dictionary with read
                    AEC.PropertySetDefinition propsetDef =
                      (tm.GetObject(propsetdefId, OpenMode.ForRead, false) as AEC.PropertySetDefinition);

                    if (propsetDef != null)
                    {
                        // Opened for write because AddPropertySet changes the object it attaches
                        // to.
                        DBObject dbobj = tm.GetObject(dbobjId, OpenMode.ForWrite, false, false);

                        // check if the propset can be added to the entity
                        if (propsetDef.AppliesToFilter.Contains(dbobjId.ObjectClass.Name))
                        {
                            AEC.PropertyDataServices.AddPropertySet(dbobj, propsetdefId);
                        }
                    }
                }
                catch (Exception)
                {
                    // Returning inside the using disposes the transaction without a commit, so
                    // anything done in it is rolled back.
                    return false;
                }
         
                acTrans.Commit();
            }

            return true;
        }


        /// <summary>
        /// Get the id of a property set definition in a document by name
        /// </summary>
        /// <param name="psdName"></param>
        /// <returns></returns>
        private ObjectId GetPropertySetDefinitionIdByName(string psdName)
        {
            // Returns ObjectId.Null when the name is absent and prints a notice on the command
            // line in that case; the lookup goes through the drawing's property set definition
            // dictionary, and Has receives the open transaction.
            ObjectId retObjId = ObjectId.Null;
            Database db =
                AcEdp.Core.Application.DocumentManager.MdiActiveDocument.Database;

            using (ADBTransaction acTrans = db.TransactionManager.StartTransaction())
            {
                AEC.DictionaryPropertySetDefinitions dictPsDefs =
                    new AEC.DictionaryPropertySetDefinitions(db);

                if (dictPsDefs.Has(psdName, acTrans))
                {
                    retObjId = dictPsDefs.GetAt(psdName);
                }
                else
                {
                    AcEdp.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(
                        string.Format("Propertyset {0} not found in the current drawing!\n", psdName));
                }

                acTrans.Commit();
            }

            return retObjId;
        }

        /// <summary>
        /// Read all propertysetdefitions from current drawing
        /// </summary>
        internal ArrayList GetPropertySetDefinitionNames()
        {
            // Builds one PropSetObject per record of the definition dictionary, holding the
            // definition's name and its applies-to filter, which ProcessAllObjects and
            // ProcessAllLocationMvBlocks match names and class names against.
            ArrayList arrlist = new ArrayList();

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

            TransactionManager tm = db.TransactionManager;

            using (ADBTransaction myT = tm.StartTransaction())
            {
                AEC.DictionaryPropertySetDefinitions dictPsDefs = new AEC.DictionaryPropertySetDefinitions(db);

                    foreach (ObjectId id in dictPsDefs.Records)
                    {
                        AEC.PropertySetDefinition psetDef = tm.GetObject(id, OpenMode.ForRead, false, false) as AEC.PropertySetDefinition;
                        PropSetObject pso = new PropSetObject();
                        pso.Name = psetDef.Name;
                        pso.Coll = psetDef.AppliesToFilter;
                        arrlist.Add(pso);
                    }


                // Aborted because the transaction only reads.
                myT.Abort();
            }

            return arrlist;
        }

        /// <summary>
        /// For every model-space entity, calls AddPropertySetToEntity once for each definition
        /// whose applies-to filter contains the entity's runtime class name. For example, if two
        /// definitions both list that class, the entity goes through two attach attempts, one per
        /// definition name; the results of these calls are not checked.
        /// </summary>
        public void ProcessAllObjects()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            AcEd.Editor ed = doc.Editor;

            // The definition list is read once, before the loop, and reused for every entity.
            ArrayList arrDefs = GetPropertySetDefinitionNames();

            using (ADBTransaction   myT = doc.TransactionManager.StartTransaction())
            {
                BlockTable bt =  myT.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                BlockTableRecord btr =
                  myT.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead)
                  as BlockTableRecord;

                foreach (ObjectId entId in btr)
                {
                    Entity ent =  myT.GetObject(entId, OpenMode.ForRead) as Entity;

                    foreach (PropSetObject pso in arrDefs)
                    {
                        // GetRXClass().Name gives the same kind of class name that
                        // CreatePropSetOnDBObject tests against the filter via
                        // ObjectId.ObjectClass.Name.
                        string sName = ent.GetRXClass().Name;

                        if (pso.Coll.Contains(sName))
                        {
                            AddPropertySetToEntity(pso.Name, entId);
                        }
                    }
                }

                myT.Commit();
            }
        }


        /// <summary>
        /// Reads the location set name from the LocationBlockPset setting and imports that
        /// definition from the StyleSource drawing when the drawing lacks it. It then attaches the
        /// set to each model-space multi-view block reference whose style name equals the
        /// LocationMvBlock setting.
        /// </summary>
        public void ProcessAllLocationMvBlocks() {

          Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            AcEd.Editor ed = doc.Editor;

            string sPsetLocation = ACAConfiguration.ConfigMan.GetValueForAppsetting("LocationBlockPset");

            string sStyleSourceFile = ACA.ConfigMan.GetValueForAppsetting("StyleSource");

            bool _hasValue = false;

            foreach (PropSetObject pso in GetPropertySetDefinitionNames()) {
                // Only the text before the first colon is used as the definition name; a setting
                // of 'A:B' gives 'A', and one without a colon is used whole.
                if (pso.Name == sPsetLocation.Split(':')[0]) { _hasValue = true; break; }
            }

            if (!_hasValue)
            {
                // The import runs before the attach loop so that the name lookup inside
                // CheckForPsetAtEntity can find the definition.
                ACAStyleUtils.ImportStyle(sStyleSourceFile, sPsetLocation.Split(':')[0], StyleType.PropertySet);
            }
           
            if (!string.IsNullOrEmpty(sPsetLocation))
            {
                using (ADBTransaction myT = doc.TransactionManager.StartTransaction())
                {
                    BlockTable bt = myT.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                    BlockTableRecord btr =
                    myT.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead)
                    as BlockTableRecord;

                    foreach (ObjectId entId in btr)
                    {
                        Entity ent = myT.GetObject(entId, OpenMode.ForRead) as Entity;

                        if (ent is AEC2.MultiViewBlockReference)
                        {
                            // The style name is compared exactly with the LocationMvBlock setting,
                            // which is read again for each block reference.
                            if (ACAStyleUtils.GetStyleName(ent as AEC2.MultiViewBlockReference) == ACAConfiguration.ConfigMan.GetValueForAppsetting("LocationMvBlock"))
                            {
                                // bApply is true, so block references that already carry the set
                                // are left as they are.
                                CheckForPsetAtEntity(sPsetLocation.Split(':')[0], ent.Id, true);
                            }
                        }
                    }

                    myT.Commit();
                }
            }
        }


        //GetValue
        public  object GetPropertyValue(DBObject dbObject, string pSetStylename, string propertyName)
        {
            // Returns the value as a string, or null when no attached set and property match or on
            // any exception. For each attached set whose definition name equals pSetStylename, the
            // property definition named propertyName is evaluated through the definition's
            // GetValue for this object. For non-automatic properties a null result falls back to
            // the value stored in the set. A later matching set overwrites the result of an
            // earlier one.
            object retVal = null;

            try
            {
                ObjectIdCollection setIds = new ObjectIdCollection();

                TransactionManager tm = HostApplicationServices.WorkingDatabase.TransactionManager;

                ADBTransaction trans = tm.StartTransaction();

                setIds = AEC.PropertyDataServices.GetPropertySets(dbObject);

                // get each propertyset instance and query it's definition. if the definitions name equal the string passed in 
                // read the property value
                foreach (ObjectId id in setIds)
                {
                    AEC.PropertySet ps = tm.GetObject(id, OpenMode.ForRead, false, false) as AEC.PropertySet;

                    if (ps != null)
                    {
                        AEC.PropertySetDefinition psd = tm.GetObject(ps.PropertySetDefinition, OpenMode.ForRead, false, false) as AEC.PropertySetDefinition;
                        if (psd != null && psd.Name == pSetStylename)
                        {
                            int pId = 0;

                            foreach (AEC.PropertyDefinition propDef in psd.Definitions)
                            {
                                try
                                {
                                    // The id is looked up by name on the set and so is the same on
                                    // every pass; if the lookup throws, this pass is skipped.
                                    pId = ps.PropertyNameToId(propertyName);
                                }
                                catch { continue; }

                                // Both conditions are needed, a valid id and a property definition
                                // whose name matches, so only that one definition is evaluated.
                                if (pId >= 0 && propDef.Name == propertyName)
                                {
                                    if (propDef.Automatic)
                                    {
                                        try
                                        {
                                            ObjectIdCollection ids = new ObjectIdCollection();
                                            object val = psd.GetValue(pId, dbObject.ObjectId, ids);

                                            if (val != null)
                                            {
                                                retVal = val.ToString();
                                            }

                                            // Automatic properties never fall back to the stored
                                            // value; a null computed value leaves the result as it
                                            // was.
                                            continue;
                                        }
                                        catch (System.Exception)
                                        { continue; }
                                    }

                                    try
                                    {
                                        ObjectIdCollection ids = new ObjectIdCollection();
                                        object val = psd.GetValue(pId, dbObject.ObjectId, ids);

                                        if (val != null)
                                        {
                                            retVal = val.ToString();
                                        }
                                        else
                                        {
                                            // The value stored in the set, used when the
                                            // definition computes no value.
                                            retVal = ps.GetValueAndUnitAt(pId).Value.ToString();
                                        }

                                    }
                                    catch (System.Exception)
                                   { }

                                }
                            }
                        }
                    }
                }

                // Only reads were done, so the transaction is aborted.
                trans.Abort();

                return retVal;
            }
            catch (System.Exception) { return null; }
        }


        //SetValue
        public bool SetValuesFromPropertyByName(string psetname,string pname, DBObject dbobj, object value)
        {
          // Writes value to the named property in every attached set whose definition name equals
          // psetname. The result turns true once a matching set has been handled without error,
          // even if the set was not write-enabled and nothing was written.
          bool _success=false;

            //checks
            ObjectIdCollection setIds = AEC.PropertyDataServices.GetPropertySets(dbobj);

            // open transaction manager
            TransactionManager tm = HostApplicationServices.WorkingDatabase.TransactionManager;

            ADBTransaction trans = tm.StartTransaction();

            using (trans)
            {
                foreach (ObjectId id in setIds)
                {
                    // open propertyset
                    AEC.PropertySet ps = tm.GetObject(id, OpenMode.ForWrite, false, false) as AEC.PropertySet;

                    // The catch type is Autodesk.AutoCAD.Runtime.Exception through the using
                    // alias, so only that type is swallowed per set and the loop carries on; any
                    // other exception leaves the using block without a commit.
                    try
                    {
                        if (ps.PropertySetDefinitionName == psetname)
                        {
                            int psId1 = ps.PropertyNameToId(pname);

                            // set property  if readonly - it will not written in document
                            if (ps.IsWriteEnabled) ps.SetAt(psId1, value);

                            _success = true;
                        }
                    }
                    catch (Exception)
                    { ; }

                }

                trans.Commit();
            }

            return _success;
        }


        #region  providerinterface   methods
        #region function GetPropertiesAndValuesByStylename


        /// <summary>
        /// Get all properties from all propertysets in a specific dbobject
        /// </summary>
        /// <param name="pSetName">Set specific: returns only that set</param>
        /// <param name="dbobject"></param>
        /// <returns></returns>
        public Hashtable GetPropertiesAndValuesByStylename(String pSetName, DBObject dbobject, bool combineNames)
        {
          // Maps property names to text values for the attached set whose definition name equals
          // pSetName, reading each value through GetPropertyValue. With combineNames the key is
          // 'Set:Property', otherwise just the property name. For example, a set S whose P is
          // empty and whose Q is 3 gives S:P to NA and S:Q to 3. Returns an empty table when no
          // set matches and null on an error that escapes the inner catch.
          Hashtable htRet = new Hashtable();

              //checks
                ObjectIdCollection setIds = new ObjectIdCollection();

                // open transaction manager
                TransactionManager tm = HostApplicationServices.WorkingDatabase.TransactionManager;

                // Start the transaction
                ADBTransaction trans = tm.StartTransaction();
            try
            {
                    setIds = AEC.PropertyDataServices.GetPropertySets(dbobject);

                    // get each propertyset instance and query it's definition. if the definitions name equal the string passed in 
                    // collect its values
                    foreach (ObjectId id in setIds)
                    {
                        // open propertyset
                        AEC.PropertySet ps = tm.GetObject(id, OpenMode.ForRead, false, false) as AEC.PropertySet;

                        if (ps != null)
                        {
                            // open propertysetdefinition
                            AEC.PropertySetDefinition psd = tm.GetObject(ps.PropertySetDefinition, OpenMode.ForRead, false, false) as AEC.PropertySetDefinition;

                            // trace all fields in desired definition
                            if (psd != null && psd.Name == pSetName)
                            {
                                //for each field in the propertyset definition
                                foreach (AEC.PropertyDefinition propDef in psd.Definitions)
                                {
                                    try
                                    {
                                        // A null from GetPropertyValue makes ToString throw, and
                                        // the catch below then leaves this property out of the
                                        // table; empty text is stored as 'NA'.
                                        string text = GetPropertyValue(dbobject, psd.Name, propDef.Name).ToString();
                                        if (String.IsNullOrEmpty(text)) { text = "NA"; }
                                        if (combineNames)
                                        {
                                            // Hashtable.Add throws on a key already present, so if
                                            // two attached sets share the definition name, the
                                            // second set's properties are dropped by the catch.
                                            htRet.Add(psd.Name + ":" + propDef.Name, text);
                                        }
                                        else
                                        {
                                            htRet.Add(propDef.Name, text);
                                        }
                                    }
                                    catch (System.Exception) { ; }
                                }
                            }
                        }
                    }

                    // abort transaction
                    trans.Abort();

                }
                catch (System.Exception)
                {
                    // The transaction is aborted on both paths since nothing is written.
                    trans.Abort();
                    return null;
                }

                return htRet;
 
        }

        #endregion GetPropertiesAndValuesByStylename


        #endregion providerinterface   methods
    }
}
