/*
 * Builds a legend for the current drawing from a semicolon-separated mapping file. Each file line
 * becomes a MappingItem keyed by its first field. The drawing's model space is then searched for
 * one external reference and, inside that, a second one, and the block references found there are
 * matched against the mappings' new block names. The matched names are passed to Blocks.LoadBlocks
 * together with the StyleSource setting. For each name, a "_ForLegend" block holding the symbol
 * and two titles is defined and inserted in a row in the current space, with file path and layout
 * values read from ACDConfiguration settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace JalriTix.Cad.Acd.Utilities
{

    /// <summary>
    /// Holds one mapping row; the constructor reads nine ';'-separated fields, in order, into the
    /// properties below.
    /// </summary>
    public class MappingItem
    {
        /// <summary>
        /// This stays 1.0 only when the row ends before the scale field.
        /// </summary>
        private double m_scale = 1.0;

        public MappingItem(string source)
        {
            UsedBlocknamesForStyles = new List<string>();
            try
            {
                // A row with fewer than nine fields throws IndexOutOfRangeException, which is
                // swallowed: fields read before it keep their values and the rest stay null. For
                // example, "A;B;C" sets the three name fields and leaves Scale at 1.0.
                var values = source.Split(';');
                MVStyleNameOld = values[0];
                MVStyleNameNew = values[1];
                BlockNameOld = values[2];
                BlockNameNew = values[3];
                Rotatable = values[4];
                setScale(values[5]);
                Legend = values[6];
                DETitel = values[7];
                ENTitel = values[8];
            }
            catch(Exception)
            {

            }
        }

        private void setScale(string v)
        {
            // TryParse writes 0 into m_scale when the text is not a number in the current culture,
            // so an unreadable scale gives 0, not 1.0.
            double.TryParse(v, out m_scale);
        }

        public string MVStyleNameOld { get; internal set; }
        public string MVStyleNameNew { get; internal set; }
        public string BlockNameOld { get; internal set; }
        public string BlockNameNew { get; internal set; }
        public string Rotatable { get; internal set; }
        public string Legend { get; internal set; }
        public double Scale { get { return m_scale; } }
        public string DETitel { get; private set; }
        public string ENTitel { get; private set; }
        public List<string> UsedBlocknamesForStyles { get; set; }

        /// <summary>
        /// Returns true when name equals either MV style name or the old block name; BlockNameNew
        /// is not compared. A null name matches a field left null by a short row.
        /// </summary>
        public bool ShouldBeReplaced(string name)
        {
            bool value = false;
            if (MVStyleNameOld == name)
            {
                value = true;
            }
            else if (MVStyleNameNew == name)
            {
                value = true;
            }
            else if (BlockNameOld == name)
            {
                value = true;
            }
            return value;
        }

        public bool IsRotatable()
        {
            bool value = false;
            // Only "true" or "false" in any letter case, with optional surrounding white space,
            // parse; anything else, null included, yields false.
            bool.TryParse(Rotatable, out value);
            return value;
        }

        public bool IsLegend()
        {
            bool value = false;
            bool.TryParse(Legend, out value);
            return value;
        }

        public override string ToString()
        {
            return BlockNameNew;
        }
    }

    public static class LegendTools
    {
        /// <summary>
        /// The mapping file path comes from the LoadMappingLocation setting; if the file is
        /// missing, LoadMapping throws to the caller.
        /// </summary>
        public static Dictionary<string, MappingItem> GetMapping()
        {
            var mapping = LoadMapping(ACDConfiguration.ConfigMan.GetValueForAppsetting("LoadMappingLocation"));
            var blockNames = CheckNewBlockNames(mapping);
            blockNames.Sort();
            return mapping;
        }

        /// <summary>
        /// The order matters: block names are collected and their definitions loaded before
        /// InsertBlocksForLegend, which looks each definition up by name in the block table.
        /// </summary>
        public static void GenerateLegendForCurrentLayout()
        {
            var mapping = GetMapping();
            var blocknames = getBlocksFromXref(mapping);
            Blocks.LoadBlocks(ACDConfiguration.ConfigMan.GetValueForAppsetting("StyleSource"), blocknames);
            InsertBlocksForLegend(blocknames, mapping);
        }

        private static List<string> CheckNewBlockNames(Dictionary<string, MappingItem> mapping)
        {
            var names = new List<string>();
            foreach (var value in mapping.Values)
            {
                if (!names.Contains(value.BlockNameNew))
                {
                    names.Add(value.BlockNameNew);
                }
            }
            return names;
        }

	    /// <summary>
	    /// Each entry i gets a definition "&lt;name&gt;_ForLegend" with the symbol at (0,
	    /// iconShift) and the titles below it, plus a reference to that definition at x =
	    /// -horizontalShift * i in the current space. With the default of 30.0, entries 0, 1 and 2
	    /// sit at x 0, -30 and -60. A skipped entry still uses up its index, which leaves a gap,
	    /// and all entries share one transaction that is committed at the end.
	    /// </summary>
	    private static void InsertBlocksForLegend(List<string> blocknames, Dictionary<string, MappingItem> mapping)
	    {
	        var doc = Application.DocumentManager.MdiActiveDocument;

	        using (var tr = doc.TransactionManager.StartTransaction())
	        {
	            double horizontalShift = 30.0;
	            double iconShift = -7.5;
	            double firstTextShift = -20.0;
	            double secondTextShift = -30.0;
	            double textHeight = 2.0;
	            double blockscale = 50.0;
	            // Settings are parsed in order, and the first value that fails shows a message box
	            // and stops parsing: earlier values keep their configured number, later ones their
	            // default.
	            try
	            {
	                horizontalShift = double.Parse(ACDConfiguration.ConfigMan.GetValueForAppsetting("HorizontalShift"));
	                iconShift = double.Parse(ACDConfiguration.ConfigMan.GetValueForAppsetting("IconShift"));
	                firstTextShift = double.Parse(ACDConfiguration.ConfigMan.GetValueForAppsetting("FirstTextShift"));
	                secondTextShift = double.Parse(ACDConfiguration.ConfigMan.GetValueForAppsetting("SecondTextShift"));
	                textHeight = double.Parse(ACDConfiguration.ConfigMan.GetValueForAppsetting("TextHeight"));
	                blockscale = double.Parse(ACDConfiguration.ConfigMan.GetValueForAppsetting("LegendBlockScale"));

	            }
	            catch (Exception ex)
	            {
	                System.Windows.Forms.MessageBox.Show(ex.Message);
	            }

	            for (int i = 0; i < blocknames.Count; i++)
	            {
	                string blkname = blocknames[i];
	                var item = mapping.Values.FirstOrDefault(x => x.BlockNameNew == blkname);

	                if (item != null && !string.IsNullOrEmpty(item.BlockNameNew))
	                {
	                    try
	                    {
	                        // Open the Block table for write
	                        var acBlkTbl = tr.GetObject(
	                            doc.Database.BlockTableId,
	                            OpenMode.ForWrite) as BlockTable;

	                        string strBlkRecName = blkname + "_ForLegend";
	                        // An existing legend definition is not overwritten; the entry is
	                        // skipped with a message, and its position in the row stays empty.
	                        if (acBlkTbl.Has(strBlkRecName))
	                        {
	                            doc.Editor.WriteMessage("Block {0} already exists, please delete and purge!\n", strBlkRecName);
	                            continue;
	                        }

	                        var blkrec = new BlockTableRecord();

	                        blkrec.Name = strBlkRecName;
	                        ObjectId btrId = acBlkTbl.Add(blkrec);
	                        tr.AddNewlyCreatedDBObject(blkrec, true);
	                        {
	                            // The symbol's definition must already be in this drawing. If it
	                            // is not, the indexer throws, and the catch below drops the rest
	                            // of this entry after the new definition has been added.
	                            var objBid = acBlkTbl[item.BlockNameNew];
	                            var blockRef = new BlockReference(new Point3d(0, iconShift, 0), objBid);
	                            blockRef.ScaleFactors = new Scale3d(blockscale);
	                            AddAnnotativeStyles(blockRef);
	                            blkrec.AppendEntity(blockRef);
	                            tr.AddNewlyCreatedDBObject(blockRef, true);
	                            // When this yields ObjectId.Null, the titles keep the default text
	                            // style.
	                            var textStyle = Text.GetTextStyle(ACDConfiguration.ConfigMan.GetValueForAppsetting("TextStyle"));

	                            if (!string.IsNullOrEmpty(item.DETitel))
	                            {
	                                using (var text = new DBText())
	                                {
	                                    text.Height = textHeight;
	                                    text.HorizontalMode = TextHorizontalMode.TextCenter;
	                                    text.VerticalMode = TextVerticalMode.TextTop;
	                                    // With center and top alignment, AutoCAD positions the
	                                    // text by AlignmentPoint, so the top center of each title
	                                    // lies at this point.
	                                    text.AlignmentPoint = new Point3d(0, firstTextShift, 0);
	                                    if (textStyle != ObjectId.Null)
	                                    {
	                                        text.TextStyleId = textStyle;
	                                    }
	                                    text.TextString = item.DETitel;
	                                    blkrec.AppendEntity(text);
	                                    tr.AddNewlyCreatedDBObject(text, true);
	                                }
	                            }
	                            if (!string.IsNullOrEmpty(item.ENTitel))
	                            {
	                                using (var text = new DBText())
	                                {
	                                    text.Height = textHeight;
	                                    text.HorizontalMode = TextHorizontalMode.TextCenter;
	                                    text.VerticalMode = TextVerticalMode.TextTop;
	                                    text.AlignmentPoint = new Point3d(0, secondTextShift, 0);
	                                    if (textStyle != ObjectId.Null)
	                                    {
	                                        text.TextStyleId = textStyle;
	                                    }
	                                    text.TextString = item.ENTitel;
	                                    blkrec.AppendEntity(text);
	                                    tr.AddNewlyCreatedDBObject(text, true);
	                                }
	                            }
	                            var blockReference = new BlockReference(new Point3d(horizontalShift * i * -1, 0, 0), btrId);

	                            // Add the new object to the block table record and the active transaction
	                            var btrec = (BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite);
	                            btrec.AppendEntity(blockReference);
	                            tr.AddNewlyCreatedDBObject(blockReference, true);

	                        }
	                    }
	                    catch (Exception)
	                    {
	                    }
	                }
	            }

	            // Save the new object to the database
	            tr.Commit();
	            // Redraws the screen so the inserted legend shows at once.
	            Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.UpdateScreen();
	            Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.Regen();

	        }
	    }

	    /// <summary>
	    /// Adds to obj each annotation scale named in the semicolon-separated BlockScales setting.
	    /// The first exception ends the loop silently, so scales added before it remain and later
	    /// ones are not added.
	    /// </summary>
	    public static void AddAnnotativeStyles(DBObject obj)
        {
            try
            {
                var blockscales = ACDConfiguration.ConfigMan.GetValueForAppsetting("BlockScales").Split(';').ToList();
                ObjectContextCollection contextCollection  = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database.ObjectContextManager.GetContextCollection("ACDB_ANNOTATIONSCALES");
                foreach (var s in blockscales)
                {
                    obj.AddContext(contextCollection.GetContext(s));
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Reads the file as UTF-8 and skips its first physical line as a header, even an empty
        /// one. Each later non-empty line containing ';' becomes a MappingItem keyed by its first
        /// field; a later line with the same first field is ignored, so the first one wins.
        /// </summary>
        private static Dictionary<string, MappingItem> LoadMapping(string mappingfile)
        {
            var itemlist = new Dictionary<string, MappingItem>();

            var sr = new StreamReader(mappingfile, Encoding.UTF8);
            string line;
            int i = 0;
            while (( line = sr.ReadLine()) != null)
            {
                if (!string.IsNullOrEmpty(line) && i > 0)
                {
                    var splits = line.Split(';');
                    if (!itemlist.ContainsKey(splits[0]))
                    {
                        if (splits.Length > 1)
                            itemlist.Add(splits[0], new MappingItem(line));
                        else
                            continue;
                    }
                }
                i++;
            }
            sr.Close();
            return itemlist;
        }


        /// <summary>
        /// Follows two levels of external references. First it finds a model-space xref whose name
        /// contains "_Ansicht_FuR" or "_Ansicht_RMLP"; then, inside that xref's database, one whose
        /// name contains "_Sich" or "_sich". It returns the mapped block names found in the second
        /// database's model space, and if either level is not found, messages are written and the
        /// list stays empty.
        /// </summary>
        private static List<string> getBlocksFromXref(Dictionary<string, MappingItem> mapping)
        {
            var blocks = new List<string>();


            var doc = Application.DocumentManager.MdiActiveDocument;
            using (var tr = doc.TransactionManager.StartTransaction())
            {
                var blockfilter = new List<string>
                {
                    "_Ansicht_FuR",
                    "_Ansicht_RMLP"
                };
                var xreftorepaste = GetXrefDatabase(tr, doc.Database, blockfilter);
                if (xreftorepaste != null)
                {

                    // The same list is reused as the name filter for the second level.
                    blockfilter.Clear();
                    blockfilter.Add("_Sich");
                    blockfilter.Add("_sich");
                    var xreftopaste = GetXrefDatabase(tr, xreftorepaste, blockfilter);
                    if (xreftopaste != null)
                    {
                        GetSafetyBlocksFromDB(tr, xreftopaste, mapping, ref blocks);
                    }
                    else
                    {
                        doc.Editor.WriteMessage("Not construct found that contains a known extension!\n");
                        doc.Editor.WriteMessage("Searching for _Sich in construct filename\n");
                    }
                }
                else
                {
                    doc.Editor.WriteMessage("Not view found that contains a known extension!\n");
                    doc.Editor.WriteMessage("Searching for _Ansicht_FuR or _Ansicht_RMLP in view filename\n");
                }

                tr.Commit();
            }

            return blocks;
        }


        /// <summary>
        /// For each block reference, the first mapping in dictionary order whose BlockNameNew
        /// occurs inside the definition name is taken, so a shorter name listed earlier can win
        /// over a longer one. For example, definition "X_Sign_Exit_2" with mapping "Sign_Exit" adds
        /// "Sign_Exit". Names are added in model-space order, without repeats.
        /// </summary>
        private static void GetSafetyBlocksFromDB(Transaction tr, Database db, Dictionary<string, MappingItem> mapping, ref List<string> lst)
        {
            //We need to save all names 

            var names = new List<string>();
            
            var btr = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead);
            {
                foreach (ObjectId objectId in btr)
                {
                    var entity = (Entity) tr.GetObject(objectId, OpenMode.ForRead);

                    if (entity is BlockReference)
                    {
                        var blockref = entity as BlockReference;
                        var blkdef = (BlockTableRecord)tr.GetObject(blockref.BlockTableRecord, OpenMode.ForRead);
                        names.Add(blkdef.Name);
                        // Takes the first mapping whose new block name is contained in the
                        // definition name; mappings with an empty BlockNameNew are not considered.
                        var item = mapping.Values.FirstOrDefault(x=> !string.IsNullOrEmpty(x.BlockNameNew) && blkdef.Name.Contains(x.BlockNameNew));
                        if (item != null && !string.IsNullOrEmpty(item.BlockNameNew) && !lst.Contains(item.BlockNameNew))
                        {
                           lst.Add(item.BlockNameNew);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the database of an xref in db's model space whose definition name contains any
        /// of the given strings, or null when none does. When several match, xref is overwritten on
        /// each match, so the last one met wins.
        /// </summary>
        private static Database GetXrefDatabase(Transaction tr, Database db, List<string> namecontained)
        {
            Database xref = null;
            var btr = (BlockTableRecord) tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead);
            {
             
                foreach (ObjectId objectId in btr)
                {
                    var entity = (Entity)tr.GetObject(objectId, OpenMode.ForRead);
                    
                    if (entity is BlockReference)
                    {
                        var blockref = entity as BlockReference;
                        var blkdef = (BlockTableRecord) tr.GetObject(blockref.BlockTableRecord, OpenMode.ForRead);

                        if (blkdef.IsFromExternalReference)
                        {
                            foreach (var s in namecontained)
                            {
                                if (blkdef.Name.Contains(s))
                                {
                                    xref =  blkdef.GetXrefDatabase(false);
                                }
                            }
                        }
                    }
                }
            }
            return xref;
        }
    }
}
