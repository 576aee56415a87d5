/*
 * Reads and writes engineering data fields on MEP members of the active drawing, and reports the
 * routing, cross size and part size of a member the user picks. The public methods each open the
 * active document's database and run inside their own transaction. The two data methods commit on
 * success, and on a SystemException they write the message to the command line and abort. The
 * report method always aborts, because it only reads. Edits are made to the member's engineering
 * data record in memory and stored back through PartManager. The private getters return an empty
 * string when the member is not a Segment or a lookup throws.
 */
using System;

using Autodesk.AutoCAD.ApplicationServices.Core;

using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.AutoCAD.EditorInput;

using Autodesk.Aec.Building.ApplicationServices;

using Autodesk.Aec.Building.DatabaseServices;
using Autodesk.Aec.DatabaseServices;



namespace JalriTix.Cad.Ame

{



    /// <summary>
    /// Holds no state. Each call looks up the active document again, so a method acts on whichever
    /// drawing is active when it runs.
    /// </summary>
    public class EngineeringData

    {

        /// <summary>
        /// Stores a data field in the member's engineering data record and replaces any field with
        /// the same name. Example: the record holds a field X with value 10 and the argument is a
        /// field X with value 20. The old X is removed first, so the record ends with a single X of
        /// 20 rather than two.
        /// </summary>
        public void SetEngineeringData(ObjectId idMember, DataField myDataFieldMember)
        {

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            Database db = doc.Database;

            TransactionManager tm = db.TransactionManager;

            Transaction myT = null;



            // The finally block disposes the transaction on every path. Disposing without a commit
            // discards the work, so a member that is not found leaves the drawing unchanged.
            try

            {

                myT = tm.StartTransaction();



                ObjectId idMemberReturn = idMember;



                BlockTable bt = (BlockTable)tm.GetObject(db.BlockTableId, OpenMode.ForRead);

                BlockTableRecord ms = (BlockTableRecord)tm.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);



                // The member is opened for write because its engineering and part data are stored
                // back onto it below.
                Member member = (Member)tm.GetObject(idMemberReturn, OpenMode.ForWrite);

                DictionaryRecord dicRec = (DictionaryRecord)tm.GetObject(member.StyleId, OpenMode.ForWrite);



                if (member != null)

                {

                    DataRecord partDataRec = PartManager.GetPartData(dicRec);

                    DataRecord memberEngDataRec = PartManager.GetEngineeringData(member);







                    // An existing field of the same name is replaced by the given one.
                    DataField fExisting = null;
                    // Any exception from the lookup is swallowed and treated as "no existing
                    // field", so the add below still runs.
                    try
                    {
                        fExisting = memberEngDataRec.DataFields.FindByName(myDataFieldMember.Name, false);
                    }
                    catch (Exception)
                    { }
                    if (fExisting != null)
                    {
                        memberEngDataRec.DataFields.Remove(fExisting);
                    }
                    memberEngDataRec.DataFields.Add(myDataFieldMember);                  



                    // The same edited record is written to the member twice: as part data first,
                    // then as engineering data.
                    PartManager.SetPartData(member, memberEngDataRec);

                    PartManager.SetEngineeringData(member, memberEngDataRec);



                    myT.Commit();

                }

            }

            catch (SystemException ex)

            {

                ed.WriteMessage(ex.Message);

                myT.Abort();

            }

            finally

            {

                myT.Dispose();

            }

        }



        /// <summary>
        /// Finds the field sName in the part data of the member's style and returns it through
        /// myReturnField, after comparing it with the member's own engineering field of that name.
        /// When bApplyIfNotFound is set and the member's value differs or is missing, the style
        /// field is copied onto the member. myReturnField stays null when the style has no such
        /// field or an error occurs.
        /// </summary>
        public void GetEngineeringData(ObjectId idMember, out DataField myReturnField, string sName, bool bApplyIfNotFound)

        {

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

            TransactionManager tm = db.TransactionManager;

            Transaction myT = null;



            // Assigned up front, so every path that finds no field returns null.
            myReturnField = null;



            try

            {

                myT = tm.StartTransaction();



                ObjectId idMemberReturn = idMember;



                // Opened for read only. ApplyStyleEngDataField upgrades the member to write mode
                // when it has data to store.
                Member member = (Member)tm.GetObject(idMemberReturn, OpenMode.ForRead);



                if (member != null)

                {

                    DictionaryRecord dicRec = (DictionaryRecord)tm.GetObject(member.StyleId, OpenMode.ForRead);

                    DataRecord partDataRec = PartManager.GetPartData(dicRec);

                    DataRecord memberEngDataRec = PartManager.GetEngineeringData(member);



                    try

                    {

                        // If this lookup throws, the outer catch reports that the field is missing
                        // from the part's catalog data and no field is returned.
                        DataField fStyle = partDataRec.DataFields.FindByName(sName, false);

                        

                        try

                        {

                            // With equal values nothing changes. With different values and
                            // bApplyIfNotFound set, the member's field is removed and the style's
                            // field is added. With different values and the flag clear,
                            // ApplyStyleEngDataField does nothing. A null fMem or fStyle makes the
                            // ValueString read throw, and the catch then applies the style field,
                            // which also does nothing when fStyle is null.
                            DataField fMem = memberEngDataRec.DataFields.FindByName(sName, false);



                            if (bApplyIfNotFound && fMem.ValueString != fStyle.ValueString)
                            {
                                memberEngDataRec.DataFields.Remove(fMem);
                            }
                            if (fMem.ValueString != fStyle.ValueString)

                            {

                                ApplyStyleEngDataField(bApplyIfNotFound, member, memberEngDataRec, fStyle);

                            }

                        }

                        catch (Exception)

                        {

                            ApplyStyleEngDataField(bApplyIfNotFound, member, memberEngDataRec, fStyle);

                        }



                        // The field returned is always the style's field, never the member's, even
                        // when the member held a different value.
                        if (fStyle != null)

                        {

                            myReturnField = fStyle;

                            ed.WriteMessage("\nThe engineering data: " + fStyle.ValueString);

                        }

                    }

                    catch (Exception)

                    {

                        ed.WriteMessage("Field {0} not found in the catalogdata for part {1}\n", sName, dicRec.Name);

                    }



                    // Commits whether or not the field was found, which keeps any field applied
                    // above.
                    myT.Commit();

                }

            }

            catch (SystemException ex)

            {

                ed.WriteMessage(ex.Message);

                myT.Abort();

                myReturnField = null;

            }

            finally

            {

                myT.Dispose();

            }

        }



        /// <summary>
        /// Acts only when a style field exists and bApplyIfNotFound is set; otherwise nothing
        /// changes. The single &amp; evaluates both operands, which are plain values here.
        /// </summary>
        private static void ApplyStyleEngDataField(bool bApplyIfNotFound, Member member, DataRecord recMember, DataField engFieldStyle)

        {

            if (engFieldStyle != null & bApplyIfNotFound)

            {

                recMember.DataFields.Add(engFieldStyle);

                // Switches the member, opened for read by the caller, to write mode before its
                // data is stored.
                member.UpgradeOpen();           

                PartManager.SetEngineeringData(member, recMember);

                PartManager.SetPartData(member, recMember);

            }           

        }



        /// <summary>
        /// Prompts for one member, then writes its routing definition name, cross size and part
        /// size name to the command line. Cancelling the prompt returns before any transaction
        /// starts.
        /// </summary>
        public static void GetRoutingDefinitionName()
        {

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

            TransactionManager tm = db.TransactionManager;



            PromptEntityOptions peo = new PromptEntityOptions("\nSelect MEP object: ");

            peo.SetRejectMessage("\nObject must an MEP object.");

            // Passing false also accepts classes derived from Member, so any Member subtype passes
            // the filter.
            peo.AddAllowedClass(typeof(Member), false);

            Transaction myT = null;



            try

            {

                PromptEntityResult per = ed.GetEntity(peo);

                if (per.Status == PromptStatus.Cancel)

                {

                    return;

                }

                myT = tm.StartTransaction();

                ObjectId idMemberReturn = per.ObjectId;



                Member member = (Member)tm.GetObject(idMemberReturn, OpenMode.ForRead);



                if (member != null)

                {

                    string sValue = GetRoutingPreferenceName(tm, member);

                    string sCrossSize = GetCrossSize(tm, member);

                    string sPartSizeName = GetPartSizeName(tm, member);

                    ed.WriteMessage("\nThe RoutingDefinitionName is: " + sValue);

                    ed.WriteMessage("\nThe Crosssize is: " + sCrossSize);

                    ed.WriteMessage("\nThe PartSizeName is: " + sPartSizeName);

                }

                // Aborts instead of committing because nothing was changed; the method only reads.
                myT.Abort();

            }

            catch (BuildingException ex)

            {

                ed.WriteMessage(ex.Message);

                myT.Abort();

            }

            catch (Autodesk.AutoCAD.Runtime.Exception ex)

            {

                ed.WriteMessage(ex.Message);

                myT.Abort();

            }

            catch (SystemException ex)

            {

                ed.WriteMessage(ex.Message);

                myT.Abort();

            }

            finally

            {

                if (myT != null)

                {

                    myT.Dispose();

                }

            }

        }



        /// <summary>
        /// For a cable tray the result is its PartSubType. For any other segment it is the name of
        /// the dictionary record that the RoutingDefinition field points at. Non-segments and any
        /// exception give an empty string.
        /// </summary>
        private static string GetRoutingPreferenceName(TransactionManager transMgr, Member member)
        {

            string sValue = "";



            if (member is Segment)

            {

                Context context;



                try

                {

                    if (member is Autodesk.Aec.Building.Elec.DatabaseServices.CableTray)

                    {

                        sValue = member.PartSubType;

                    }

                    else

                    {



                        context = Context.RoutingDefinition;

                        DataRecord memberEngDataRecord = PartManager.GetEngineeringData(member);

                        DataField fieldRouting = memberEngDataRecord.DataFields.FindByContext(context);



                        // ValueObjectId is followed only for a Lookup field. The as cast yields
                        // null for an object that is not a DictionaryRecord, which leaves sValue
                        // empty.
                        if (fieldRouting != null && fieldRouting.CalculatedType == CatalogDataType.Lookup)

                        {

                            DictionaryRecord routingPreference = transMgr.GetObject(fieldRouting.ValueObjectId, OpenMode.ForRead) as DictionaryRecord;

                            if (routingPreference != null)

                            {

                                sValue = routingPreference.Name;

                            }

                        }

                    }

                }

                catch (Exception)

                { }

            }

            return sValue;

        }



        /// <summary>
        /// Returns the PartSizeName field of the segment's own part data. A non-segment, a missing
        /// field or any exception gives an empty string.
        /// </summary>
        private static string GetPartSizeName(TransactionManager transMgr, Member member)
        {

            string sValue = "";



            if (member is Segment)

            {

                Context context;



                try

                {

                    context = Context.PartSizeName;

                    DataRecord memberPartDataRecord = PartManager.GetPartData(member);

                    DataField fieldPartSizeName = memberPartDataRecord.FindByContext(context);



                    if (fieldPartSizeName != null)

                    {

                        sValue = fieldPartSizeName.ValueString;

                    }

                }

                catch (Exception)

                { }

            }

            return sValue;

        }



        /// <summary>
        /// Builds a size label from the Shape field of the segment's part data. A rectangle or
        /// square with height 200 and width 300 gives "200x300". A round part with diameter 150
        /// gives "DN 150". An ellipse with minor axis 100 and major axis 250 gives "100x250".
        /// Double panel, eccentric and floating panel give "NA". Other shapes, missing fields or
        /// exceptions give an empty string.
        /// </summary>
        private static string GetCrossSize(TransactionManager transMgr, Member member)
        {

        string sValue = "";





        if (member is Segment)

        {

            Context context;

            BuiltInShape shapeKRS = BuiltInShape.Rectangle;

            BuiltInShape shapeDN = BuiltInShape.Round;

            BuiltInShape shapeKRK = BuiltInShape.Ellipse;



            // This call sits outside the try, so an exception here reaches the caller instead of
            // producing an empty string.
            DataRecord memberPartDataRecord = PartManager.GetPartData(member);



            try

            {

                DataField fieldShape = memberPartDataRecord.FindByContext(Context.Shape);

                // Shapes are matched by comparing the field's text with the names of the enum
                // members.
                if (fieldShape.ValueString == shapeKRS.ToString() || fieldShape.ValueString == BuiltInShape.Square.ToString())

                        

                        {

                        context = Context.Height;

                        DataField fieldHeight = memberPartDataRecord.FindByContext(context);



                        context = Context.Width;

                        DataField fieldWidth = memberPartDataRecord.FindByContext(context);



                        if (fieldHeight != null && fieldWidth != null)

                        {

                            // The doubles are formatted with the current culture, so a value of
                            // 12.5 may appear as 12,5.
                            sValue = fieldHeight.ValueDouble + "x" + fieldWidth.ValueDouble;

                        }

    }

                else if (fieldShape.ValueString == shapeDN.ToString() || fieldShape.ValueString == "Round")

                {

                    context = Context.Diameter;

                    DataField fieldDiameter = memberPartDataRecord.FindByContext(context);



                    if (fieldDiameter != null && fieldDiameter != null)

                    {

                        sValue = "DN " + fieldDiameter.ValueDouble;

                    }

                }

                else if (fieldShape.ValueString == shapeKRK.ToString())

                        

                        {

                context = Context.MinorAxis;

                DataField fieldMinorSize = memberPartDataRecord.FindByContext(context);



                context = Context.MajorAxis;

                DataField fieldMajorSize = memberPartDataRecord.FindByContext(context);



                if (fieldMinorSize != null && fieldMajorSize != null)

                {

                    sValue = fieldMinorSize.ValueDouble + "x" + fieldMajorSize.ValueDouble;

                }



                }

                else if (fieldShape.ValueString == BuiltInShape.DoublePanel.ToString() ||

                         fieldShape.ValueString == BuiltInShape.Eccentric.ToString() ||

                         fieldShape.ValueString == BuiltInShape.FloatingPanel.ToString())

                {

                    sValue = "NA";

                }

            }

            catch (Exception)

            { }

            }

        return sValue;

        }

    }

}
