/*
 * Recalculates net floor areas of AutoCAD Architecture spaces in model space from the furniture
 * and mass elements linked to them by a room code. UpdateSpaceAreas loads the assembly
 * configuration into the shared static _conf and opens one transaction. It sorts model space
 * objects into spaces, rectangular and round multi-view blocks, and mass elements, matching each
 * object's style alternate name against configured names. It links objects to spaces, sums their
 * areas per space, writes two derived areas back onto each space, and then reports room codes used
 * by more than one space. Every helper reads _conf, so they only work after UpdateSpaceAreas has
 * set it.
 */
using Autodesk.AutoCAD.EditorInput;
using JalriTix.Cad.Aca.PropertyManager;
using JalriTix.Cad.Acd.Utilities;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.Arch.DatabaseServices;

namespace JalriTix.Cad.Aca.Updater
{
    public static class Updater_Space
    {
        /// <summary>
        /// Replaced on every UpdateSpaceAreas call. Every private helper dereferences it, so
        /// calling one before the first update run throws a NullReferenceException.
        /// </summary>
        static Configuration _conf;
        static MyPropertyManager _myPropMan;

        public static void UpdateSpaceAreas()
        {

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Autodesk.AutoCAD.ApplicationServices.TransactionManager tm = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager;
            // Configuration is reloaded on each run, so edited settings take effect without
            // reloading the assembly.
            _conf = new ConfigManager.Manager(typeof(Updater_Space).Assembly, true).MyConfiguration;
            Blocks blcks = new Blocks();
            _myPropMan = new MyPropertyManager();
            string fmblckName = _conf.AppSettings.Settings["FMBlockName"].Value.ToString();
            string[] fmblckPrpSets = _conf.AppSettings.Settings["FMBlockPropertySets"].Value.ToString().Split(new char[] { ',', ';' });

            // Collection, area summing and the property writes all run inside this one
            // transaction, so they commit or roll back together.
            using (Transaction tr = tm.StartTransaction())
            {
                try
                {
                    List<SpaceElement> spaces = new List<SpaceElement>();
                    BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    // Only model space entities are scanned; objects nested in other blocks or
                    // placed in layouts are never considered.
                    BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                    List<ObjectId> idsFoundSpaces = new List<ObjectId>();
                    List<ObjectId> idsMVBlocksRe = new List<ObjectId>();
                    List<ObjectId> idsMVBlocksRd = new List<ObjectId>();
                    List<ObjectId> idsMassElements = new List<ObjectId>();

                    // Fills the four id lists in place; they stay empty when nothing matches, and
                    // the later steps then produce no results.
                    CollectDbObjects(tr, btr, idsFoundSpaces, idsMVBlocksRe, idsMVBlocksRd, idsMassElements);

                    MyPropertyManager myPropMan = new MyPropertyManager();
                    // Maps each trimmed room code to the handles of every space that carries it; a
                    // list longer than one marks a duplicate.
                    Dictionary<string, List<string>> duplicateRoomcodes = new Dictionary<string, List<string>>();

                    // Must run before spaceCalculateAreas, because it fills the spaces list and
                    // the per-space id lists that the area summing walks.
                    spacePerformRelations(tr, spaces, myPropMan, idsFoundSpaces, idsMVBlocksRe, idsMVBlocksRd, idsMassElements, ref duplicateRoomcodes);
                    spaceCalculateAreas(tr, spaces, myPropMan);
                    // Needs the totals from spaceCalculateAreas and the complete duplicate map, so
                    // that every space sharing a code is zeroed.
                    writeSpaceResults(tr, spaces, myPropMan, duplicateRoomcodes);
                    printDuplicateRoomCodes(duplicateRoomcodes);
                    // CollectDbObjects, spacePerformRelations and spaceCalculateAreas catch their
                    // own exceptions and show a message, so this commit still runs with whatever
                    // results they produced up to that point.
                    tr.Commit();
                }
                catch (System.Exception ex)
                {
                    // Aborting discards any property values already written by writeSpaceResults.
                    tr.Abort();
                    MessageBox.Show(ex.Message);
                }

            }
        }

        /// <summary>
        /// Prints all rooms with duplicate RaumCode per handle to the command line and shows a warning MessageBox
        /// </summary>
        /// <param name="duplicateRoomcodes"></param>
        private static void printDuplicateRoomCodes(Dictionary<string, List<string>> duplicateRoomcodes)
        {

            var ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            string initialmessage = "Doppelte Raumnummern in der Zeichnung gefunden!\nBitte die Handles in der Kommandozeile überprüfen!\n";
            bool messageBeginwritten = false;
            // Only codes whose handle list has more than one entry are printed. For example, code
            // "1.01" on two spaces prints the header once, followed by two handle lines.
            foreach (var roomcode in duplicateRoomcodes.Keys)
            {
                if (duplicateRoomcodes[roomcode].Count > 1)
                {
                    //Write begin of warning message
                    if (!messageBeginwritten)
                    {
                        ed.WriteMessage(initialmessage);
                        messageBeginwritten = true;
                    }
                    //List all duplicate roomcodes per handle in cmdLine!!!
                    foreach (var handle in duplicateRoomcodes[roomcode])
                    {
                        ed.WriteMessage("RaumCode {0} an Raum mit Handle {1} gefunden!\n", roomcode, handle);
                    }
                }

            }
            // The message box appears at most once, and only if at least one duplicate was
            // printed.
            if (messageBeginwritten)
            {
                MessageBox.Show(initialmessage, "CAFM Tools", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Adds areas into three totals on each SpaceElement. The fixed-furniture flag decides
        /// between the fixed and movable totals. The single try around the whole loop means an
        /// exception stops all remaining spaces, whose totals then stay at zero.
        /// </summary>
        private static void spaceCalculateAreas(Transaction tr, List<SpaceElement> elements, MyPropertyManager pMan)
        {
            try
            {
                foreach (var sElem in elements)
                {
                    // Rectangular and round blocks are handled identically; they are kept in
                    // separate lists only because they are collected under different style names.
                    foreach (var id in sElem.IdsMvBlockRectangular)
                    {
                        MultiViewBlockReference mv = tr.GetObject(id, OpenMode.ForRead, false) as MultiViewBlockReference;
                        if (mv != null)
                        {
                            if (IsFurnitureSpaceFixed(mv, pMan))
                                sElem.AreaFixedFurniture += getAreaMvBlock(mv, pMan);
                            else
                                sElem.AreaMovableFurniture += getAreaMvBlock(mv, pMan);
                        }
                    }
                    foreach (var id in sElem.IdsMvBlockRound)
                    {
                        MultiViewBlockReference mv = tr.GetObject(id, OpenMode.ForRead, false) as MultiViewBlockReference;
                        if (mv != null)
                        {
                            if (IsFurnitureSpaceFixed(mv, pMan))
                                sElem.AreaFixedFurniture += getAreaMvBlock(mv, pMan);
                            else
                                sElem.AreaMovableFurniture += getAreaMvBlock(mv, pMan);
                        }
                    }
                    foreach (var id in sElem.IdsMassElements)
                    {
                        MassElement melem = tr.GetObject(id, OpenMode.ForRead, false) as MassElement;
                        if (melem != null)
                        {
                            // For mass elements the add-on check comes first, so an element
                            // flagged as add-on is never counted as furniture even if it is also
                            // flagged fixed.
                            if (IsRoomAreaAddonSpace(melem, pMan))
                                sElem.AreaAddonSpace += getAreaMass(melem, pMan);
                            else if (IsFurnitureSpaceFixed(melem, pMan))
                                sElem.AreaFixedFurniture += getAreaMass(melem, pMan);
                            else
                                sElem.AreaMovableFurniture += getAreaMass(melem, pMan);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Sorts all found ids into separate lists depending on object type: Space, MV-Block, MassElement
        /// </summary>
        /// <param name="tr"></param>
        /// <param name="btr"></param>
        /// <param name="idsSpaces"></param>
        /// <param name="idsMVBlocksRe"></param>
        /// <param name="idsMvBlocksRd"></param>
        /// <param name="idsMassElements"></param>
        private static void CollectDbObjects (Transaction tr, BlockTableRecord btr, List<ObjectId> idsSpaces, List<ObjectId> idsMVBlocksRe, List<ObjectId> idsMvBlocksRd, List<ObjectId> idsMassElements)
        {
            try
            {

                // Each model space entity is opened once for read, and its id is routed by type.
                // Only the branch for its actual type can succeed.
                foreach (ObjectId oid in btr)
                {
                    DBObject obj = tr.GetObject(oid, OpenMode.ForRead);
                    if (obj != null)
                    {

                        if (obj is Space)
                        {
                            Space space = obj as Space;
                            if (space != null)
                            {
                                SpaceStyle spaceStyle = tr.GetObject(space.StyleId, OpenMode.ForRead, false) as SpaceStyle;
                                // RoomStyleSpace holds semicolon-separated names; the match
                                // against the style's AlternateName is exact and case-sensitive.
                                // The list is rebuilt for every space.
                                if (spaceStyle != null && (new List<string>(_conf.AppSettings.Settings["RoomStyleSpace"].Value.Split(new char[] { ';' }))).Contains(spaceStyle.AlternateName))
                                    idsSpaces.Add(obj.Id);
                            }
                        }
                        if (obj is MultiViewBlockReference)
                        {
                            MultiViewBlockReference elmRef = obj as MultiViewBlockReference;
                            if (elmRef != null)
                            {
                                MultiViewBlockDefinition elmDefinition = tr.GetObject(elmRef.StyleId, OpenMode.ForRead, false) as MultiViewBlockDefinition;
                                if (elmDefinition != null)
                                {
                                    string blName1 = _conf.AppSettings.Settings["MVBlockRectangularFurniture"].Value;
                                    string blName2 = _conf.AppSettings.Settings["MVBlockRoundFurniture"].Value;
                                    // Each furniture setting holds a single name. If both settings
                                    // hold the same name, a block goes only into the rectangular
                                    // list.
                                    if (elmDefinition.AlternateName == blName1)
                                        idsMVBlocksRe.Add(obj.Id);
                                    else if (elmDefinition.AlternateName == blName2)
                                        idsMvBlocksRd.Add(obj.Id);

                                }
                            }
                        }
                        if (obj is MassElement)
                        {
                            MassElement masselem = obj as MassElement;
                            if (masselem != null)
                            {
                                MassElementStyle masselemstyle = tr.GetObject(masselem.StyleId, OpenMode.ForRead, false) as MassElementStyle;
                                // MassElemStyle is a semicolon-separated list, matched exactly
                                // like RoomStyleSpace.
                                if (masselemstyle != null && (new List<string>(_conf.AppSettings.Settings["MassElemStyle"].Value.Split(new char[] { ';' }))).Contains(masselemstyle.AlternateName))
                                    idsMassElements.Add(obj.Id);
                            }
                        }
                    }

                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Returns 0.0 when the setting has fewer than two colon-separated parts, when the property
        /// value is null (ToString then throws and the catch shows the message), or when the text
        /// does not parse as a double.
        /// </summary>
        private static double getAreaMass(MassElement melem, MyPropertyManager pMan)
        {
            double surface = 0.0;
            try
            {
                string[] vals = _conf.AppSettings.Settings["MassElemArea"].Value.Split(new char[] { ':' });
                // TryParse uses the current culture and sets surface to 0 on failure, so an
                // unparsable value adds nothing to the totals.
                double.TryParse(pMan.GetPropertyValue(melem, vals[0], vals[1]).ToString(), out surface);


            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return surface;
        }

        /// <summary>
        /// Works like getAreaMass but reads the MvBlockArea setting; it is the area source for both
        /// rectangular and round blocks.
        /// </summary>
        private static double getAreaMvBlock(MultiViewBlockReference mvRefRe, MyPropertyManager pMan)
        {
            double surface = 0.0;
            try
            {
                string[] vals = _conf.AppSettings.Settings["MvBlockArea"].Value.Split(new char[] { ':' });
                double.TryParse(pMan.GetPropertyValue(mvRefRe, vals[0], vals[1]).ToString(), out surface);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(String.Format("Exception {0} in {1}", ex.Message,"getAreaMvBlock"));
            }
            return surface;
        }

        /// <summary>
        /// Called for multi-view blocks and mass elements alike, and it reads the MvBlockFixed
        /// setting for both. Boolean.TryParse accepts "true" or "false" in any case; any other
        /// text, a null value or an error gives false, which counts the object as movable.
        /// </summary>
        private static bool IsFurnitureSpaceFixed(DBObject obj, MyPropertyManager pMan)
        {
            bool value = false;
            try
            {

                string[] vals = _conf.AppSettings.Settings["MvBlockFixed"].Value.Split(new char[] { ':' });
                Boolean.TryParse(pMan.GetPropertyValue(obj, vals[0], vals[1]).ToString(), out value);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return value;
        }

        /// <summary>
        /// Reads the MassElemRoomAddonSpace flag the same way. Any failure gives false, and the
        /// element falls through to the furniture checks.
        /// </summary>
        private static bool IsRoomAreaAddonSpace(DBObject obj, MyPropertyManager pMan)
        {
            bool value = false;
            try
            {

                string[] vals = _conf.AppSettings.Settings["MassElemRoomAddonSpace"].Value.Split(new char[] { ':' });
                Boolean.TryParse(pMan.GetPropertyValue(obj, vals[0], vals[1]).ToString(), out value);
            }
            catch (System.Exception ex)
            {
                // Errors are written to the command line together with the object's handle, so one
                // line appears per failing element instead of a blocking dialog.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nError for Object with handle {0} : {1}", obj.Handle.ToString(), ex.Message);
            }
            return value;
        }
        /// <summary>
        /// Builds one SpaceElement for each space that has a non-empty trimmed room code. It
        /// records the space's handle in the duplicate map and collects the blocks and mass
        /// elements whose relation property text equals that code, compared ordinally. The relation
        /// value is not trimmed, so "1.01 " does not match "1.01". Each space scans every
        /// candidate, so the number of property lookups grows with spaces times objects.
        /// </summary>
        private static void spacePerformRelations(Transaction tr, List<SpaceElement> elements, MyPropertyManager pMan, List<ObjectId> idsSpaces, List<ObjectId> idsMVBlocksRe, List<ObjectId> idsMVBlocksRd, List<ObjectId> idsMassElements, ref Dictionary<string, List<string>> duplicateRoomCodes)
        {
            // Both settings are split outside the try, so a missing setting throws into
            // UpdateSpaceAreas' catch and aborts the whole transaction.
            string[] vals0 = _conf.AppSettings.Settings["RoomCode"].Value.Split(new char[] { ':' });
            string[] vals1 = _conf.AppSettings.Settings["RoomRelationProperty"].Value.Split(new char[] { ':' });

            try
            {
                // Tracks mass elements already assigned, so each one belongs only to the first
                // space that matches. Blocks are not tracked: with two spaces coded "1.01", a mass
                // element related to "1.01" goes to the first space only, while a block related to
                // "1.01" is added to both.
                List<ObjectId> firstMatchedIdsMassElements = new List<ObjectId>();

                foreach (ObjectId id in idsSpaces)
                {
                    Space space = tr.GetObject(id, OpenMode.ForRead, false) as Space;
                    if (space != null)
                    {
                        SpaceElement se = new SpaceElement();
                        se.IdSpace = space.Id;

                        object valueProp0 = pMan.GetPropertyValue(space, vals0[0], vals0[1]);
                        string valuePr0str = null;
                        if (valueProp0 != null)
                        {
                            valuePr0str = valueProp0.ToString();
                            valuePr0str = valuePr0str.Trim();
                            
                        }
                        // Spaces without a room code get no SpaceElement, so their areas are never
                        // written.
                        if (!string.IsNullOrEmpty(valuePr0str))
                        {
                            se.RoomCode = valuePr0str;
                            //add duplicate roomcods
                            if (!duplicateRoomCodes.ContainsKey(valuePr0str))
                            {
                                duplicateRoomCodes.Add(valuePr0str, new List<string>());
                                duplicateRoomCodes[valuePr0str].Add(space.Handle.ToString());
                            }
                            else
                                duplicateRoomCodes[valuePr0str].Add(space.Handle.ToString());




                            foreach (ObjectId idMVB in idsMVBlocksRe)
                            {
                                MultiViewBlockReference mvBlRef = tr.GetObject(idMVB, OpenMode.ForRead, false) as MultiViewBlockReference;
                                if (mvBlRef != null)
                                {

                                    object valueProp1 = pMan.GetPropertyValue(mvBlRef, vals1[0], vals1[1]);
                                    if (valueProp1 != null)
                                    {
                                        string valuePr1 = valueProp1.ToString();
                                        if (valuePr0str == valuePr1)
                                        {
                                            se.IdsMvBlockRectangular.Add(mvBlRef.Id);
                                        }
                                    }
                                }
                            }


                            foreach (ObjectId idMVB in idsMVBlocksRd)
                            {
                                MultiViewBlockReference mvBlRef = tr.GetObject(idMVB, OpenMode.ForRead, false) as MultiViewBlockReference;
                                if (mvBlRef != null)
                                {

                                    object valueProp1 = pMan.GetPropertyValue(mvBlRef, vals1[0], vals1[1]);

                                    if (valueProp1 != null)
                                    {
                                        string valuePr1 = valueProp1.ToString();
                                        if (valuePr0str == valuePr1)
                                        {
                                            se.IdsMvBlockRound.Add(mvBlRef.Id);
                                        }
                                    }
                                }
                            }


                            foreach (ObjectId idMassElem in idsMassElements)
                            {
                                if (firstMatchedIdsMassElements.Contains(idMassElem))
                                    continue;
                                MassElement masselem = tr.GetObject(idMassElem, OpenMode.ForRead, false) as MassElement;
                                if (masselem != null)
                                {

                                    object valueProp1 = pMan.GetPropertyValue(masselem, vals1[0], vals1[1]);

                                    if (valueProp1 != null)
                                    {
                                        string valuePr1 = valueProp1.ToString();
                                        if (valuePr0str == valuePr1)
                                        {
                                            se.IdsMassElements.Add(masselem.Id);
                                            firstMatchedIdsMassElements.Add(idMassElem);
                                        }
                                    }
                                }
                            }
                            // Only spaces with a code reach this point, so RoomCode is never null
                            // for elements in the list.
                            elements.Add(se);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// For each space, base is the configured net area read from the space. It writes base +
        /// add-on − fixed into the with-fixed property, and base + add-on − fixed − movable into
        /// the cleaning property. For example, base 20, add-on 2, fixed 3 and movable 4 write 19
        /// and 15. Spaces with a duplicate code get 0.0 in both.
        /// </summary>
        private static void writeSpaceResults(Transaction tr, List<SpaceElement> elements, MyPropertyManager pMan, Dictionary<string, List<string>> duplicateRoomcodes)
        {
            foreach (var sElem in elements)
            {
                bool dupRcode = false;
                // Every element's code was registered in spacePerformRelations, so the key is
                // present and only the count decides.
                if (duplicateRoomcodes.ContainsKey(sElem.RoomCode))
                    dupRcode = duplicateRoomcodes[sElem.RoomCode].Count > 1 ? true : false;
                // The space is opened for write so its property values can be changed. This call
                // sits outside the try, so an exception here escapes to UpdateSpaceAreas and
                // aborts the transaction.
                Space space = tr.GetObject(sElem.IdSpace, OpenMode.ForWrite, false) as Space;
                if (space != null)
                {
                    try
                    {

                        double surroundingArea = 0.0;
                        string[] valsSp = _conf.AppSettings.Settings["RoomNettoSpaceArea"].Value.Split(new char[] { ':' });
                        // If the base area is missing or does not parse, nothing is written and
                        // the space keeps its previous computed values.
                        if (double.TryParse(pMan.GetPropertyValue(space, valsSp[0], valsSp[1]).ToString(), out surroundingArea))
                        {
                            surroundingArea += sElem.AreaAddonSpace;
                            string[] valsWf = _conf.AppSettings.Settings["RoomNettoSpaceWithFixedCalc"].Value.Split(new char[] { ':' });
                            // Writing 0.0 for duplicates keeps areas from being reported for codes
                            // whose furniture may have been linked to several spaces.
                            if (!dupRcode)
                            {
                                pMan.SetValuesFromPropertyByName(valsWf[0], valsWf[1], space, (surroundingArea) - sElem.AreaFixedFurniture);
                            }
                            else
                            {
                                pMan.SetValuesFromPropertyByName(valsWf[0], valsWf[1], space, 0.0);
                            }

                            string[] valsCf = _conf.AppSettings.Settings["RoomNettoSpaceCleaningCalc"].Value.Split(new char[] { ':' });
                            if (!dupRcode)
                            {
                                pMan.SetValuesFromPropertyByName(valsCf[0], valsCf[1], space, (surroundingArea) - (sElem.AreaFixedFurniture + sElem.AreaMovableFurniture));
                            }
                            else
                            {
                                pMan.SetValuesFromPropertyByName(valsCf[0], valsCf[1], space, 0.0);
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }

                }
            }
        }
    }
    /// <summary>
    /// Per-space accumulator that holds the space id, its room code, the ids of linked objects and
    /// the three summed areas.
    /// </summary>
    class SpaceElement
    {
        double m_areaAddon;
        double m_areaFixedFurniture;
        double m_areaMovableFurniture;
        List<ObjectId> idsMassElements;
        List<ObjectId> idsMvBlockRectangular;
        List<ObjectId> idsMvBlockRound;
        ObjectId idSpace;

        /// <summary>
        /// The lists are created here so that spacePerformRelations can Add to them directly; the
        /// area totals start at their default of 0.0 and are only increased with +=.
        /// </summary>
        internal SpaceElement()
        {

            IdSpace = ObjectId.Null;
            IdsMvBlockRound = new List<ObjectId>();
            IdsMvBlockRectangular = new List<ObjectId>();
            IdsMassElements = new List<ObjectId>();
        }


        public double AreaAddonSpace
        {
            get { return m_areaAddon; }
            internal set { m_areaAddon = value; }
        }
        public double AreaFixedFurniture
        {
            get { return m_areaFixedFurniture; }
            set { m_areaFixedFurniture = value; }
        }
        public double AreaMovableFurniture
        {
            get { return m_areaMovableFurniture; }
            set { m_areaMovableFurniture = value; }
        }
        public List<ObjectId> IdsMassElements
        {
            get { return idsMassElements; }
            set { idsMassElements = value; }
        }
        public List<ObjectId> IdsMvBlockRectangular
        {
            get { return idsMvBlockRectangular; }
            set { idsMvBlockRectangular = value; }
        }
        public List<ObjectId> IdsMvBlockRound
        {
            get { return idsMvBlockRound; }
            set { idsMvBlockRound = value; }
        }
        public ObjectId IdSpace
        {
            get { return idSpace; }
            set { idSpace = value; }
        }

        /// <summary>
        /// Remains null unless spacePerformRelations sets it, which it does only for spaces with a
        /// non-empty code.
        /// </summary>
        public string RoomCode { get; internal set; }
    }
}
