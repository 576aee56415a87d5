/*
 * Turns an imported product record into a multi-view part placed in model space of the active
 * AutoCAD drawing. MvPartConverter opens one transaction and keeps it and its manager in fields.
 * Every helper that opens or creates objects goes through those fields, so the helpers work only
 * while that call is running. createMvPart runs in a fixed order. First setPartDefinition fills
 * the name, GUID, type, domain and size fields. Then createMvPartStyle reads them to build a style
 * with one connector per port, connector profiles and views of the same block, and finally
 * connector members, catalog data and engineering data are set on the part. Any exception a helper
 * does not catch itself aborts the whole transaction.
 */
using System;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.Building.DatabaseServices;
using Autodesk.Aec.Building.ApplicationServices;

namespace JalriTix.Cad.Ame
{
    public class MvPartConvert
    {
        /// <summary>
        /// Taken from the active document in MvPartConverter; helpers use it to reach the profile,
        /// style, classification and connector-style dictionaries.
        /// </summary>
        Autodesk.AutoCAD.DatabaseServices.Database m_db;
        /// <summary>
        /// m_tm and m_tx are set in MvPartConverter and are usable only inside its using block;
        /// every helper that opens or registers objects goes through them, so none of them can run
        /// before that call starts.
        /// </summary>
        Autodesk.AutoCAD.DatabaseServices.TransactionManager m_tm;
        /// <summary>
        /// Passed to the dictionary Has checks and used to register new profiles; it is disposed
        /// when the using block in MvPartConverter ends.
        /// </summary>
        Autodesk.AutoCAD.DatabaseServices.Transaction m_tx;
        /// <summary>
        /// Set to the insertion point in MvPartConverter, or to the picked reference's position in
        /// selectBlockReference.
        /// </summary>
        Autodesk.AutoCAD.Geometry.Point3d m_insertion;
        /// <summary>
        /// These identity fields are filled by setPartDefinition from CatalogManager.CreateGuid and
        /// the product data; setCatalogData writes them into the part's catalog record.
        /// </summary>
        string m_catalogGuid;
        string m_partGuid;
        string m_styleName;
        string m_partName;
        string m_partSizeName;
        string m_manufacturer;
        /// <summary>
        /// Mapped from the product class in getPartType; its global string also becomes
        /// m_classification, the name searched for in setStyleClassification.
        /// </summary>
        Autodesk.Aec.Building.DatabaseServices.Type m_partType;
        string m_classification;
        /// <summary>
        /// NominalDiameter of the first port, whatever that port's shape; written as the size of
        /// catalog connections 1 and 2.
        /// </summary>
        double m_diameter;
        /// <summary>
        /// Read in createMvPart for every connector member and in setCatalogData for both catalog
        /// connections.
        /// </summary>
        ConnectionType m_connectionType;
        Autodesk.Aec.Building.DatabaseServices.BuiltInShape m_shape;
        /// <summary>
        /// Domain of the first port, from getConnectorDomain; the per-connector domains on the
        /// style come from each port instead.
        /// </summary>
        Autodesk.Aec.Building.DatabaseServices.Domain m_connectionDomain;
        //
        public void MvPartConverter(JalriTix.Cad.Mep.MvPartImport.MagiCadProductData data, Point3d pInsert)
        {
            //get active database and transaction
            m_db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            m_tm = m_db.TransactionManager;
            // The transaction is kept in m_tx so helpers can open objects and register new
            // dictionary records in it; it is disposed at the end of this block whether it was
            // committed or aborted.
            using (m_tx = m_tm.StartTransaction())
            {
                try
                {
                    // get our block definition ID
                    JalriTix.Cad.Acd.Utilities.Blocks block = new JalriTix.Cad.Acd.Utilities.Blocks();
                    // ObjectId.Null is treated as not found; then no part is built, but the
                    // transaction is still committed.
                    ObjectId blockDefId = block.GetIdForBlockDefinition(data.Blockname);
                    //
                    if (blockDefId != ObjectId.Null)
                    {
                        // create the mvp
                        Autodesk.Aec.Building.DatabaseServices.MultiViewPart mvp = new Autodesk.Aec.Building.DatabaseServices.MultiViewPart();
                        // create the pv
                        createMvPart(mvp, blockDefId, data);
                        //
                        mvp.Location = m_insertion = pInsert;
                        // add to db
                        Autodesk.AutoCAD.DatabaseServices.BlockTable st = m_tm.GetObject(m_db.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTable;
                        // Model space is opened for write only after createMvPart has configured
                        // the part, so the part already carries its style and data when it is
                        // appended.
                        Autodesk.AutoCAD.DatabaseServices.BlockTableRecord ms = m_tm.GetObject(st[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                        ms.AppendEntity(mvp);
                        // Registering the new part with the transaction makes Commit keep it and
                        // Abort discard it.
                        m_tm.AddNewlyCreatedDBObject(mvp, true);
                    }
                    //Commit the Transaction
                    m_tx.Commit();
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("Exception in custom MvPart creation test.\nError: " + ex.Message);
                    if (m_tx != null)
                    {
                        m_tx.Abort();
                    }
                }
            }
        }
        //
        void printToCmdLine(string str)
        {
            // Writes to the command line of whichever document is active; str is printed as given,
            // so callers add their own leading newline.
            Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            ed.WriteMessage(str);
        }
        //
        bool getEraseSelectedBlockReferenceFlag()
        {
            // Asks a Yes/No question and returns true only when the prompt ends with OK and the
            // answer is exactly Yes; a cancelled prompt gives false.
            Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            // prompt message
            Autodesk.AutoCAD.EditorInput.PromptKeywordOptions opt = new Autodesk.AutoCAD.EditorInput.PromptKeywordOptions("Erase selected block reference [Yes/No]", "Yes No");
            // not allow arbitrary input
            opt.AllowArbitraryInput = false;
            // not allow null input
            opt.AllowNone = false;
            opt.Keywords.Default = "No";

            // get prompt result
            Autodesk.AutoCAD.EditorInput.PromptResult res = ed.GetKeywords(opt);
            return ((res.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK) && (res.StringResult == "Yes"));
        }
        //
        ObjectId selectBlockReference(out ObjectId blockRefId)
        {
            // Both ids start as Null so every failure path (cancelled prompt, object that is not a
            // block reference, exception) returns Null and leads to the message below.
            blockRefId = ObjectId.Null;
            ObjectId blockDefId = ObjectId.Null;
            //get active editor
            Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            //prompt for a single selection from user.
            Autodesk.AutoCAD.EditorInput.PromptSelectionOptions pso = new Autodesk.AutoCAD.EditorInput.PromptSelectionOptions();
            // SingleOnly ends the prompt after one pick, so index 0 below is the only id.
            pso.SingleOnly = true;
            pso.MessageForAdding = "\nSelect MvPart display representation block: ";
            Autodesk.AutoCAD.EditorInput.PromptSelectionResult result = ed.GetSelection(pso);
            if (result.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                try
                {
                    //Get result object id of the selected block by the user and open it.
                    ObjectId selectedBlockId = result.Value.GetObjectIds()[0];
                    // m_tm.GetObject needs the transaction from MvPartConverter to still be open;
                    // the as cast yields null for anything that isn't a block reference.
                    Autodesk.AutoCAD.DatabaseServices.BlockReference br = m_tm.GetObject(selectedBlockId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockReference;
                    //if the selected object is a block reference.
                    if (br != null)
                    {
                        // The picked reference's position replaces m_insertion, and its block
                        // definition is what the method returns.
                        m_insertion = br.Position;
                        blockDefId = br.BlockTableRecord;
                        blockRefId = selectedBlockId;
                    }
                }
                catch (System.Exception ex)
                {
                    printToCmdLine("\nException: " + ex.Message);
                }
            }
            //
            if (blockDefId == ObjectId.Null)
            {
                System.Windows.Forms.MessageBox.Show("Sorry you didn't select A block reference. Please try it again.");
            }
            //
            return blockDefId;
        }
        //
        string blockTableRecordName(ObjectId blockDefId)
        {
            // Returned when the id does not open as a block table record or opening throws; the
            // exception is printed, not rethrown.
            string retval = "Undefined";
            try
            {
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord val = m_tm.GetObject(blockDefId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                if (val != null)
                {
                    retval = val.Name;
                }
            }
            catch (System.Exception ex)
            {
                printToCmdLine("\nException: " + ex.Message);
            }
            return retval;
        }
        //
        void createMvPartViewDefinition(string dispRepName,string viewName, ObjectId blockDefId, MultiViewPartBaseDefinition mvpStyle)
        {
            // Create a new MultiViewPart
            Autodesk.Aec.Building.DatabaseServices.MultiViewPart mvp = new Autodesk.Aec.Building.DatabaseServices.MultiViewPart();
            // This part is used only to get its RXClass, which selects the display representations
            // that apply to multi-view parts.
            Autodesk.AutoCAD.Runtime.RXClass myRXClass = mvp.GetRXClass();
            //search disp rep
            Autodesk.Aec.DatabaseServices.DisplayRepresentationManager dispRepMgr = new Autodesk.Aec.DatabaseServices.DisplayRepresentationManager();
            ObjectIdCollection displayReps = dispRepMgr.GetAllDisplayRepresentationsWorkForSpecifiedClass(myRXClass);
            foreach (ObjectId dispObjId in displayReps)
            {
                // Open the Display Representation
                Autodesk.Aec.DatabaseServices.DisplayRepresentation dispRep = m_tm.GetObject(dispObjId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.Aec.DatabaseServices.DisplayRepresentation;
                if (dispRep != null)
                {
                    // Matching is ordinal and case-insensitive; each matching representation adds
                    // one view definition, and if none match, this view is simply absent from the
                    // style.
                    if (dispRep.Name.Equals(dispRepName, StringComparison.OrdinalIgnoreCase))
                    { 
                        Autodesk.Aec.Building.DatabaseServices.MultiViewPartViewDefinition mvpViewDef = new Autodesk.Aec.Building.DatabaseServices.MultiViewPartViewDefinition();
                        //
                        mvpViewDef.Name = viewName;
                        mvpViewDef.BlockId = blockDefId;
                        // The block name comes from blockTableRecordName, which falls back to
                        // "Undefined" if the id can't be opened.
                        mvpViewDef.BlockName =blockTableRecordName(blockDefId);
                        mvpViewDef.DisplayRepresentationId = dispObjId;
                        // All seven directions are switched on, so the same block is drawn from
                        // every view direction of this representation.
                        mvpViewDef.SetViewOn(ViewDirection.Top,true);
                        mvpViewDef.SetViewOn(ViewDirection.Bottom,true);
                        mvpViewDef.SetViewOn(ViewDirection.Front,true);
                        mvpViewDef.SetViewOn(ViewDirection.Back,true);
                        mvpViewDef.SetViewOn(ViewDirection.Left,true);
                        mvpViewDef.SetViewOn(ViewDirection.Right,true);
                        mvpViewDef.SetViewOn(ViewDirection.Other,true);
                        mvpViewDef.AnnotationScaleOn = false;
                        //
                        mvpStyle.MultiViewPartViewDefinitions.Add(mvpViewDef);
                    }
                }
            }
        }
        //
        ObjectId getConnectorProfile(Vector2d normal, int index, JalriTix.Cad.Mep.MvPartImport.MagiCadProductDataConnectionPort port)
        {
            string g = "Connector Profile ";
            Autodesk.Aec.Building.DatabaseServices.DictionaryProfileDefinition cp = new Autodesk.Aec.Building.DatabaseServices.DictionaryProfileDefinition(m_db);
            // The normal is not part of the name, so a later part with the same index, shape and
            // size reuses the profile built with the earlier normal.
            string strName = g + index.ToString() + " " + port.ConnectionSize.Shape + " " + port.ConnectionSize.NominalDiameter + " " + port.ConnectionSize.NominalWidth + "x" + port.ConnectionSize.NominalHeight;
            // Profiles are named by connector index, shape and size ("Connector Profile 1 Circle
            // 100 0x0", ...). A record with that name is reused; only a missing name creates a new
            // profile.
            if (!cp.Has(strName, m_tx))
            {
                // Only Circle and Rectangular shapes create a profile; for any other shape nothing
                // is added under strName before GetAt below.
                if(port.ConnectionSize.Shape == JalriTix.Cad.Mep.MvPartImport.ConnectionShape.Circle)// Round
                {  
                    // Both size arguments are the nominal diameter, and the profile stores that
                    // diameter as both nominal width and height.
                    Autodesk.Aec.Geometry.Profile profilePolyline = Autodesk.Aec.Geometry.Profile.CreateCircle(port.ConnectionSize.NominalDiameter, port.ConnectionSize.NominalDiameter, normal);
                    //
                    Autodesk.Aec.Building.DatabaseServices.ProfileDefinition profileDefinition = new Autodesk.Aec.Building.DatabaseServices.ProfileDefinition();
                    profileDefinition.SetProfile(profilePolyline, false, new Point2d(0.0,0.0));
                    profileDefinition.ProfileShape = getProfileShape(port.ConnectionSize.Shape);
                    profileDefinition.NominalWidth = port.ConnectionSize.NominalDiameter;
                    profileDefinition.NominalHeight = port.ConnectionSize.NominalDiameter;
                    cp.AddNewRecord(strName, profileDefinition);
                    // Registered with the transaction so the new profile is rolled back if
                    // MvPartConverter aborts.
                    m_tx.AddNewlyCreatedDBObject(profileDefinition, true);
                }
                else if(port.ConnectionSize.Shape == JalriTix.Cad.Mep.MvPartImport.ConnectionShape.Rectangular)// Rectangular
                {
                    // Width and height come straight from the port; for a 200x100 port the
                    // profile's nominal width is 200 and its height 100.
                    Autodesk.Aec.Geometry.Profile profilePolyline = Autodesk.Aec.Geometry.Profile.CreateRectangle(port.ConnectionSize.NominalWidth, port.ConnectionSize.NominalHeight, 0.0, normal);
                    //
                    Autodesk.Aec.Building.DatabaseServices.ProfileDefinition profileDefinition = new Autodesk.Aec.Building.DatabaseServices.ProfileDefinition();
                    profileDefinition.SetProfile(profilePolyline, false, new Point2d(0.0, 0.0));
                    profileDefinition.ProfileShape = getProfileShape(port.ConnectionSize.Shape);
                    profileDefinition.NominalWidth = port.ConnectionSize.NominalWidth;
                    profileDefinition.NominalHeight = port.ConnectionSize.NominalHeight;
                    cp.AddNewRecord(strName, profileDefinition);
                    m_tx.AddNewlyCreatedDBObject(profileDefinition, true);
                }
            }
            //
            ObjectId retval = cp.GetAt(strName);
            return retval;
        }
        //
        Autodesk.Aec.Building.DatabaseServices.BuiltInShape getProfileShape(JalriTix.Cad.Mep.MvPartImport.ConnectionShape connectionShape)
        {
            // Any shape other than Circle or Rectangular falls through the switch and stays Round.
            BuiltInShape retval = BuiltInShape.Round;
            switch (connectionShape)
            {
                case JalriTix.Cad.Mep.MvPartImport.ConnectionShape.Circle:
                    retval = BuiltInShape.Round;
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ConnectionShape.Rectangular:
                    retval = BuiltInShape.Rectangular;
                    break;
            }
            return retval;
        }
        //
        void setStyleClassification(Autodesk.Aec.Building.DatabaseServices.MultiViewPartStyle mvpStyle,string classificationName)
        {
            // Errors while reading the classification definition are printed, not rethrown, so the
            // style is still created, only without a classification.
            try {
                //
                Autodesk.Aec.DatabaseServices.DictionaryClassificationDefinition dcd = new DictionaryClassificationDefinition(m_db);
                {
                    ObjectId idClass = dcd.GetAt("MV-Bauteil-Typ");// Name of the standard Classification
                    Autodesk.Aec.DatabaseServices.ClassificationDefinition clsdef = m_tm.GetObject(idClass, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.Aec.DatabaseServices.ClassificationDefinition;
                    if (clsdef != null)
                    { 
                        Autodesk.Aec.DatabaseServices.ClassificationTree rootCategory = clsdef.ClassificationTree;
                        if (rootCategory != null)
                        {
                            Autodesk.Aec.DatabaseServices.ImpTreeCollection rootChildren = rootCategory.Children;
                            if (rootChildren != null)
                            {
                                // Only the direct children of the root category are checked;
                                // deeper levels of the tree are not searched.
                                int noChildren = rootChildren.Count;
                                for (int i = 0; i < noChildren; i++)
                                {
                                    ObjectId classId = rootCategory.GetIdAt(i);
                                    Autodesk.Aec.DatabaseServices.Classification idClassif = m_tm.GetObject(classId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.Aec.DatabaseServices.Classification;
                                    if (idClassif != null)
                                    { 
                                        {
                                           // The comparison is ordinal and case-sensitive against
                                           // the part type's global string; the first match is
                                           // added and the loop stops, so at most one
                                           // classification is attached.
                                           if (idClassif.Name.Equals(classificationName))
                                            {
                                                mvpStyle.Classifications.Add(classId);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                printToCmdLine("\nException: " + ex.Message);
            }
        }
        //
        ObjectId createMvPartStyle(ObjectId blockDefId, JalriTix.Cad.Mep.MvPartImport.MagiCadProductData data)
        {
            ObjectId retval = ObjectId.Null;
            //
            Autodesk.Aec.Building.DatabaseServices.DictionaryMultiViewPartStyle dmvpStyle = new Autodesk.Aec.Building.DatabaseServices.DictionaryMultiViewPartStyle(m_db);
            // m_styleName is filled by setPartDefinition, which must run first; if a style with
            // that name already exists, it is returned unchanged, without new connectors or views.
            if (!dmvpStyle.Has(m_styleName, m_tx))
            {
                // Create a new Style
                Autodesk.Aec.Building.DatabaseServices.MultiViewPartStyle mvpStyle = new Autodesk.Aec.Building.DatabaseServices.MultiViewPartStyle();
                mvpStyle.IsCustomStyle = true;
                mvpStyle.AlternateName = m_partSizeName;
                // m_classification must already hold the part type's global string set in
                // setPartDefinition.
                setStyleClassification(mvpStyle, m_classification);
                // Create connectors
                int index = 1;
                // Connectors are numbered from 1 in port order, and the number goes into the
                // profile name, so ports 1 and 2 of the same size get separate profiles.
                foreach (JalriTix.Cad.Mep.MvPartImport.MagiCadProductDataConnectionPort port in data.ConnectionPort)
                {
                    Autodesk.Aec.Building.DatabaseServices.MultiViewPartConnector mvpConnector = new Autodesk.Aec.Building.DatabaseServices.MultiViewPartConnector();
                    mvpConnector.ProfileId = getConnectorProfile(new Vector2d(Convert.ToDouble(port.Normal.x), Convert.ToDouble(port.Normal.y)), index, port);
                    mvpConnector.ConnectionPoint = new Point3d(Convert.ToDouble(port.Position.x), Convert.ToDouble(port.Position.y), Convert.ToDouble(port.Position.z));
                    mvpConnector.ConnectionDirection = new Vector3d(Convert.ToDouble(port.Direction.x), Convert.ToDouble(port.Direction.y), Convert.ToDouble(port.Direction.z));
                    // Each connector takes its own port's domain, while the catalog record later
                    // uses only the first port's domain.
                    mvpConnector.Domain = getConnectorDomain(port);
                    mvpStyle.MultiViewPartConnectors.Add(mvpConnector);
                    index++;
                }
                // Create MvPart views
                createMvPartViewDefinition("AecbDbDispRepMvPart1Line","1 Line", blockDefId, mvpStyle);
                createMvPartViewDefinition("AecbDbDispRepMvPart2Line","2 Line", blockDefId, mvpStyle);
                createMvPartViewDefinition("AecbDbDispRepMvPartPlan","Plan", blockDefId, mvpStyle);
                createMvPartViewDefinition("AecbDbDispRepMvPartModel","Model", blockDefId, mvpStyle);
                createMvPartViewDefinition("AecbDbDispRepMvPartSchematic","Schematic", blockDefId, mvpStyle);
                // add to db
                dmvpStyle.AddNewRecord(m_styleName, mvpStyle);
                // Registered after AddNewRecord so the style belongs to the transaction and is
                // rolled back on abort.
                m_tm.AddNewlyCreatedDBObject(mvpStyle, true);

            }
            retval = dmvpStyle.GetAt(m_styleName);
            return retval;
        }
        //
        Autodesk.Aec.Building.DatabaseServices.Domain getConnectorDomain(JalriTix.Cad.Mep.MvPartImport.MagiCadProductDataConnectionPort item)
        {
            // ElectricalSystem, the default branch and any unlisted system type give HVAC; only
            // SanitarySystem, Sewer and CustomSystem give plumbing.
            Autodesk.Aec.Building.DatabaseServices.Domain retval = Autodesk.Aec.Building.DatabaseServices.Domain.DomainHvac;
            switch (item.SystemType)
            {
                case JalriTix.Cad.Mep.MvPartImport.SystemType.ElectricalSystem:
                    retval = Autodesk.Aec.Building.DatabaseServices.Domain.DomainHvac;
                    break;
                case JalriTix.Cad.Mep.MvPartImport.SystemType.SanitarySystem:
                case JalriTix.Cad.Mep.MvPartImport.SystemType.Sewer:
                case JalriTix.Cad.Mep.MvPartImport.SystemType.CustomSystem:
                    retval = Autodesk.Aec.Building.DatabaseServices.Domain.DomainPlumbing;
                    break;
                default:
                    retval = Autodesk.Aec.Building.DatabaseServices.Domain.DomainHvac;
                    break;
            }
            return retval;
        }
        //
        void setCatalogData(Autodesk.Aec.Building.DatabaseServices.MultiViewPart mvp, JalriTix.Cad.Mep.MvPartImport.MagiCadProductData data)
        {
            Autodesk.Aec.Building.ApplicationServices.DataRecord rec = new Autodesk.Aec.Building.ApplicationServices.DataRecord();

                Autodesk.Aec.Building.ApplicationServices.DataField fld = new Autodesk.Aec.Building.ApplicationServices.DataField(Context.CatalogProductType, 0);
                // The product type field is filled from the global string of the fire-protection
                // domain, whatever the product data holds.
                fld.ValueString = Autodesk.Aec.Building.DatabaseServices.Utility.GetGlobalString(Autodesk.Aec.Building.DatabaseServices.Domain.DomainFireProtection);
                rec.DataFields.Add(fld);

                fld = new Autodesk.Aec.Building.ApplicationServices.DataField(Context.CatalogGuidStr, 0);
                fld.ValueString = m_catalogGuid;
                rec.DataFields.Add(fld);

                fld = new Autodesk.Aec.Building.ApplicationServices.DataField(Context.CatalogPartGuidStr, 0);
                fld.ValueString = m_partGuid;
                rec.DataFields.Add(fld);

                fld = new Autodesk.Aec.Building.ApplicationServices.DataField(Context.CatalogProductSubClass, 0);
                fld.ValueString = getProductSubClass(data);
                rec.DataFields.Add(fld);

                fld = new Autodesk.Aec.Building.ApplicationServices.DataField(Context.CatalogPartType, 0);
                fld.ValueString = Autodesk.Aec.Building.DatabaseServices.Utility.GetGlobalString(m_partType);
                rec.DataFields.Add(fld);

                fld = new Autodesk.Aec.Building.ApplicationServices.DataField(Context.CatalogManufacturer, 0);
                fld.ValueString = m_manufacturer;
                rec.DataFields.Add(fld);

                fld = new Autodesk.Aec.Building.ApplicationServices.DataField(Context.CatalogPartName, 0);
                fld.ValueString = m_partName;
                rec.DataFields.Add(fld);

                fld = new Autodesk.Aec.Building.ApplicationServices.DataField(Context.CatalogPartSize, 0);
                fld.ValueString = m_partSizeName;
                rec.DataFields.Add(fld);

                fld = new Autodesk.Aec.Building.ApplicationServices.DataField(Context.CatalogPartDescription, 0);
                // The description is the part name plus " Description"; for a block named AB it
                // reads "AB Description".
                fld.ValueString = m_partName+" Description";
                rec.DataFields.Add(fld);

                // Index 0 holds the part-level catalog fields. Indices 1 and 2 describe two
                // connections with the first port's domain and size, however many connectors the
                // style has.
                fld = new Autodesk.Aec.Building.ApplicationServices.DataField(Context.ConnectionCategory, 1);
                fld.ValueString = Autodesk.Aec.Building.DatabaseServices.Utility.GetGlobalString(m_connectionDomain);
                rec.DataFields.Add(fld);

                fld = new Autodesk.Aec.Building.ApplicationServices.DataField(Context.ConnectionType, 1);
                fld.ValueString = Autodesk.Aec.Building.DatabaseServices.Utility.GetGlobalString(m_connectionType);
                rec.DataFields.Add(fld);

                fld = new Autodesk.Aec.Building.ApplicationServices.DataField(Context.ConnectionSize, 1);
                // The size is stored as a double in millimetres, taken from m_diameter, the first
                // port's nominal diameter.
                fld.Units = "mm";
                fld.ValueDouble = m_diameter;
                rec.DataFields.Add(fld);

                fld = new Autodesk.Aec.Building.ApplicationServices.DataField(Context.ConnectionCategory, 2);
                fld.ValueString = Autodesk.Aec.Building.DatabaseServices.Utility.GetGlobalString(m_connectionDomain);
                rec.DataFields.Add(fld);

                fld = new Autodesk.Aec.Building.ApplicationServices.DataField(Context.ConnectionType, 2);
                fld.ValueString = Autodesk.Aec.Building.DatabaseServices.Utility.GetGlobalString(m_connectionType);
                rec.DataFields.Add(fld);

                fld = new Autodesk.Aec.Building.ApplicationServices.DataField(Context.ConnectionSize, 2);
                fld.Units = "mm";
                fld.ValueDouble = m_diameter;
                rec.DataFields.Add(fld);

            // All fields, both part-level and per-connection, are written to the part in this one
            // call.
            Autodesk.Aec.Building.ApplicationServices.PartManager.SetPartData(mvp, rec);

        }
        //
        string getProductSubClass(JalriTix.Cad.Mep.MvPartImport.MagiCadProductData data)
        {
            // Damper is the fallback. Undefined, every case that only breaks, and any class not
            // listed, such as Fan or Damper, keep it; only FireDan and the three air-terminal
            // classes change it.
            string retval = "Damper";
            JalriTix.Cad.Mep.MvPartImport.ProductClass productClass = data.MagiCadProductClass;
            switch (productClass)
            {
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.Undefined:
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.FireDan:
                    retval = "Firedamper";
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.ExhaustAir:
                    retval = "Exhaust Air terminal";
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.ExtractAir:
                    retval = "Extract Air terminal";
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.SupplyAir:
                    retval = "Supply Air terminal";
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.Silencer:
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.VolumeFlowReg:
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.Convertor:
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.FlexibleDuct:
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.CombinedSuppl:
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.Humidifier:
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.HeatExchanger:
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.Unknown:
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.ExtractHood:
                    break;
            }
            return retval;
        }

        void setEngineeringData(Autodesk.Aec.Building.DatabaseServices.MultiViewPart mvp)
        {
            Autodesk.Aec.Building.ApplicationServices.DataRecord rec = new Autodesk.Aec.Building.ApplicationServices.DataRecord();

            Autodesk.Aec.Building.ApplicationServices.DataField fld = new Autodesk.Aec.Building.ApplicationServices.DataField(Context.TurnAngle, 0);
            fld.Units = "deg";
            // A fixed turn angle of 45 degrees and a minimum segment length of 1 are set, the same
            // for every part.
            fld.ValueDouble = 45;
            rec.DataFields.Add(fld);
            fld = new Autodesk.Aec.Building.ApplicationServices.DataField(Context.MinimumSegmentLength, 0);
            fld.ValueInteger = 1;
            rec.DataFields.Add(fld);

            Autodesk.Aec.Building.ApplicationServices.PartManager.SetEngineeringData(mvp, rec);

        }

        /// <summary>
        /// Must run before createMvPartStyle, which reads m_styleName, m_partSizeName and
        /// m_classification set here.
        /// </summary>
        void setPartDefinition(JalriTix.Cad.Mep.MvPartImport.MagiCadProductData data)
        {
            //
            Autodesk.Aec.Building.ApplicationServices.CatalogManager catMgr = new Autodesk.Aec.Building.ApplicationServices.CatalogManager();
            // Each call assigns fresh values from CreateGuid to the catalog GUID, the part GUID
            // and the style name, so createMvPartStyle looks up a name produced just now.
            m_catalogGuid = catMgr.CreateGuid();
            //
            m_partName = data.Blockname;
            // For a block named AB, the part name is AB and the size name "AB Sized"; the size
            // name also becomes the style's alternate name.
            m_partSizeName = m_partName + " Sized";
            m_manufacturer = data.Manufacturer;
            m_partGuid = catMgr.CreateGuid();
            m_partType = getPartType(data);
            // The catalog's connection fields take the domain and size of the first port.
            foreach (JalriTix.Cad.Mep.MvPartImport.MagiCadProductDataConnectionPort port in data.ConnectionPort)
            {
                // The loop stops after the first port; with no ports, the domain and diameter keep
                // whatever they held before, from an earlier call on this instance or their
                // defaults on a new one.
                m_connectionDomain = getConnectorDomain(port);
                m_diameter = port.ConnectionSize.NominalDiameter;
                break;
            }
            // Must come after getPartType above, since the classification is the part type's
            // global string.
            m_classification = Autodesk.Aec.Building.DatabaseServices.Utility.GetGlobalString(m_partType);
            m_styleName = catMgr.CreateGuid();
        }
        //
        Autodesk.Aec.Building.DatabaseServices.Type getPartType(JalriTix.Cad.Mep.MvPartImport.MagiCadProductData data)
        {
            // Classes not listed in the switch stay Undefined, as do ExhaustAir, ExtractAir,
            // SupplyAir, Silencer and ExtractHood.
            Autodesk.Aec.Building.DatabaseServices.Type retval = Autodesk.Aec.Building.DatabaseServices.Type.Undefined;
            JalriTix.Cad.Mep.MvPartImport.ProductClass productClass = data.MagiCadProductClass;
            switch (productClass)
            {
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.Undefined:
                    retval = Autodesk.Aec.Building.DatabaseServices.Type.Fitting;
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.FireDan:
                    retval = Autodesk.Aec.Building.DatabaseServices.Type.Fitting;
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.Fan:
                    retval = Autodesk.Aec.Building.DatabaseServices.Type.Tank;
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.Damper:
                    retval = Autodesk.Aec.Building.DatabaseServices.Type.Fitting;
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.ExhaustAir:
                    retval = Autodesk.Aec.Building.DatabaseServices.Type.Undefined;
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.ExtractAir:
                    retval = Autodesk.Aec.Building.DatabaseServices.Type.Undefined;
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.SupplyAir:
                    retval = Autodesk.Aec.Building.DatabaseServices.Type.Undefined;
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.Silencer:
                    retval = Autodesk.Aec.Building.DatabaseServices.Type.Undefined;
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.VolumeFlowReg:
                    retval = Autodesk.Aec.Building.DatabaseServices.Type.Coupling;
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.Convertor:
                    retval = Autodesk.Aec.Building.DatabaseServices.Type.Fixture;
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.FlexibleDuct:
                    retval = Autodesk.Aec.Building.DatabaseServices.Type.PlumbingFitting;
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.CombinedSuppl:
                    retval = Autodesk.Aec.Building.DatabaseServices.Type.MotorControl;
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.Humidifier:
                    retval = Autodesk.Aec.Building.DatabaseServices.Type.PlumbingFitting;
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.HeatExchanger:
                    retval = Autodesk.Aec.Building.DatabaseServices.Type.PlumbingFitting;
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.Unknown:
                    retval = Autodesk.Aec.Building.DatabaseServices.Type.MotorControl;
                    break;
                case JalriTix.Cad.Mep.MvPartImport.ProductClass.ExtractHood:
                    retval = Autodesk.Aec.Building.DatabaseServices.Type.Undefined;
                    break;
            }
            return retval;
        }
        //
        void createMvPart(Autodesk.Aec.Building.DatabaseServices.MultiViewPart mvp, ObjectId blockDefId, JalriTix.Cad.Mep.MvPartImport.MagiCadProductData data)
        {
            // create part definition
            setPartDefinition(data);
            // Set style
            mvp.StyleId = createMvPartStyle(blockDefId, data);
            // set connection component defaults, then connection type and connector style
            mvp.SetConnectionComponentDefaults();
            // SetConnectionComponentDefaults runs after StyleId is set; each member it leaves on
            // the part then gets m_connectionType and a connector style.
            foreach (Autodesk.Aec.Building.DatabaseServices.ConnectionComponentMember ccm in mvp.ConnectionComponentMembers)
            {
                ccm.ConnectionType = m_connectionType;
                // The connector style is looked up by the member's own domain, so HVAC and
                // plumbing connectors can get different styles.
                Autodesk.AutoCAD.DatabaseServices.ObjectId connectorStyleId = Autodesk.Aec.Building.DatabaseServices.DictionaryConnectorStyle.GetConnectorStyle(m_db, ccm.Domain);
                // All of this runs before MvPartConverter sets Location and appends the part, so
                // style, catalog and engineering data, standard style, database defaults and
                // default layer are in place when the part enters model space.
                ccm.StyleId = connectorStyleId;
            }
            // Set catalog data
            setCatalogData(mvp, data);
            // Set Engineering data
            setEngineeringData(mvp);
            // set to standard style
            mvp.SetToStandard(m_db);
            // set database defaults
            mvp.SetDatabaseDefaults(m_db);
            // set default layer
            mvp.SetDefaultLayer();
        }

        //
    }
}
