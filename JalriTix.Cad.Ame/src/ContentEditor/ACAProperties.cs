/*
 * Copies or translates property values between the property-set properties named in the last-used
 * mapping file, for every entity in model space. Each mapping row whose source and target types
 * are both ACAProperty names a source and a target in the form PropertySet.Property. For each
 * entity that carries the source property set, the source value is read and written to the target
 * property, either unchanged or through a lookup in a translations table. A log dialog with a zoom
 * handler is set up, but this class adds no entries to it.
 */
using System;

using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

using JalriTix.Cad.Aca.PropertyManager;
using JalriTix.Cad.Aca.Utils;
using JalriTix.Cad.Acd.Utilities;
using JalriTix.Cad.Mep.Manufacturer.Export.privaRo;

using JalriTix.Windows.Forms.Replacement;
using JalriTix.LogManager;

using System.IO;
using Autodesk.Aec.DatabaseServices;
using System.Collections;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace JalriTix.Cad.Ame.ContentEditor
{
    /// <summary>
    /// Use this class to change the values of properties attached to elements of an DWG file. 
    /// </summary>
    public class ACAProperties
    {
        private LogDLG _log;
        public ACAProperties()
        {
            this._log = new LogDLG();
            this._log.ZoomButton.Click += new System.EventHandler(ZoomButton_Click);
        }

        /// <summary>
        /// Zooms to the handle of the dialog's current entry; any exception is swallowed.
        /// </summary>
        private void ZoomButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (this._log != null)
                {
                    // Zoom to the item causing the warning
                    new ZoomTools().ZoomToHandle(this._log.GetCurrentHandle());
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// A null table copies values unchanged. A non-null table maps source value strings to new
        /// strings, and a value with no key in the table leaves the target property untouched.
        /// </summary>
        public void ReplacePropertyValues(Hashtable translations)
        {
            ContentReplacementCollection replacements = new ContentReplacementCollection();
            // Without an existing mapping file the user is told and nothing in the drawing
            // changes.
            string sourceFile = MappingFileManager.LastUsedMappingfile();
            if (File.Exists(sourceFile))
            {
                MappingFileManager.LoadMapping(sourceFile, ref replacements);
            }
            else
            {
                MessageBox.Show("No Mapping File defined! CANCEL Process!");
                return;
            }
            if (replacements == null)
            {
                return;
            }

            // Transaction anfangen
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Document doc = Application.DocumentManager.MdiActiveDocument;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                MyPropertyManager mpm = new MyPropertyManager();
                // Every model-space entity is tested against every mapping row, so the work grows
                // with entities times rows.
                foreach (ObjectId id in btr)
                {
                    Autodesk.AutoCAD.DatabaseServices.Entity ent = trans.GetObject(id, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                    foreach (ReplacementDescriptionObject repDescObj in replacements.ReplacementObjects)
                    {
                        if ((repDescObj.SourceType == ReplacementObjectType.ACAProperty) && (repDescObj.TargetType == ReplacementObjectType.ACAProperty))
                        {
                            // Any exception for one entity and row is swallowed, and the loop
                            // moves on to the next row.
                            try
                            {
                                // Example: SourceName "P1.Width" gives "P1" and "Width". A name
                                // without a dot gives one element and the row is skipped, and any
                                // text after a second dot is ignored.
                                string[] psetName = repDescObj.SourceName.Split('.');
                                if (psetName != null && psetName.Length > 1)
                                {
                                    // Entities for which the property manager reports no such
                                    // property set are skipped.
                                    if (mpm.CheckForPsetAtEntity(psetName[0].ToString(), id, false))
                                    {
                                        // The target reuses TargetStyleName in the same
                                        // PropertySet.Property form, split the same way.
                                        string[] targetPset = repDescObj.TargetStyleName.Split('.');
                                        if (targetPset != null && targetPset.Length > 1)
                                        {
                                            if (translations != null)
                                            {
                                                // Check if there is a translation for the current property and the target pset
                                                object value = mpm.GetPropertyValue(ent, psetName[0], psetName[1]);

                                                // The lookup uses the value's string form, and a
                                                // null value throws here, which ends this row for
                                                // this entity through the catch below.
                                                if (translations.ContainsKey(value.ToString()))
                                                { 
                                                    // Example: a source value "A" with translations["A"]
                                                    // = "B" writes "B" to the target property.
                                                    mpm.SetValuesFromPropertyByName(targetPset[0], targetPset[1], ent, translations[value.ToString()].ToString());
                                                }
                                            }
                                            else
                                            { 
                                                mpm.SetValuesFromPropertyByName(targetPset[0], targetPset[1], ent, mpm.GetPropertyValue(ent, psetName[0], psetName[1]));
                                            }

                                        }
                                    }
                                }
                            }
                            catch(Exception)
                            { }

                        }
                    }
                }

                // Values written through the property manager are kept only by this commit.
                trans.Commit();
            }
        }

    }
}
