/*
 * Finds multi-view block references in model space that are not anchored and lists them in a log
 * dialog whose zoom button jumps to an entry. SelectUnAnchoredTags reads model space in one
 * transaction and pairs each unanchored reference's id with its style name. It then adds one error
 * entry per reference, carrying that reference's handle. ZoomButton_Click later reads the handle
 * back from the dialog. The class also holds a helper that shifts an angle by half and full turns.
 */
using System;

using System.Collections.Generic;



using System.Windows.Forms;



using Autodesk.AutoCAD.ApplicationServices.Core;

using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.AutoCAD.EditorInput;

using Autodesk.AutoCAD.Geometry;



using Autodesk.Aec.DatabaseServices;



using JalriTix.Cad.Acd.Utilities;

using Aca = JalriTix.Cad.Aca;

using LM = JalriTix.LogManager;

using JalriTix.ConfigManager;





namespace JalriTix.Cad.Ame.Tag

{
    public class TagTools

    {

        private Selection m_selAcad;

        /// <summary>
        /// A single dialog per instance, filled by SelectUnAnchoredTags and read by the zoom
        /// handler.
        /// </summary>
        private LM.LogDLG m_logdlg;



        public TagTools()

        {

            m_selAcad = new Selection();

            m_logdlg = new LM.LogDLG();

        }
        /// <summary>
        /// Takes p in radians rounded to two decimals. A p in (0, 3.14] loses pi, a p in (3.14,
        /// 4.71) loses 2 pi, and other values stay. Unless basicrotation equals 90, a quarter turn
        /// (1.57) is then added. Example: p = 2.0 and basicrotation = 0 give 2.0 - pi = -1.1416,
        /// plus 1.57 = 0.4284, returned as 0.43.
        /// </summary>
        private double CalcRotation(double p, double basicrotation)

        {

            double rotation = 0;

            double p1 = 0;  //90°



            p1 = (Math.PI) / 2;



            // Both values are rounded first so the equality tests against 1.57, 3.14 and 4.71 can
            // match.
            p = Math.Round(p, 2);

            p1 = Math.Round(p1, 2);



            if (p > 0 && p < p1)

            {

                rotation = p - Math.PI;

            }

            else if (p == p1)

            {

                rotation = p - Math.PI;

            }

            else if (p > p1 && p < p1 * 2)

            {

                rotation = p - Math.PI;

            }

            else if (p == p1 * 2)

            {

                rotation = p - Math.PI;

            }

            else if (p > p1 * 2 && p < p1 * 3)

            {

                rotation = p - 2 * Math.PI;

            }

            else if (p == p1 * 3)

            {

                rotation = p - 0;

            }

            else if (p > p1 * 3 && p < 2 * Math.PI)

            {

                rotation = p - 0;

            }

            else

            {

                rotation = p - 0;

            }



            //90 degree

            if (basicrotation != 90)

            {

                rotation = rotation + p1;                // +90°

            }

            return Math.Round(rotation, 2);

        }


        private void SelectMembers()

        {

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            m_selAcad.AllowedClasses.Add(typeof(Autodesk.Aec.DatabaseServices.MultiViewBlockReference), null);



            if (!m_selAcad.CollectObjectIDs(false))

            {

                ed.WriteMessage("No objects selected");

            }

        }


        /// <summary>

        /// Collect all MvBlocks in model space that are not anchored

        /// </summary>

        public void SelectUnAnchoredTags()

        {

            Dictionary<ObjectId, string> myUnAnchoredSchildDic = new Dictionary<ObjectId, string>();

            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            Database db = HostApplicationServices.WorkingDatabase;

            TransactionManager tm = db.TransactionManager;

            Transaction myT = tm.StartTransaction();



            BlockTable bt = (BlockTable)tm.GetObject(db.BlockTableId, OpenMode.ForRead, false);

            BlockTableRecord btr = (BlockTableRecord)tm.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead, false);



            bool bNotAnchored = false;



            foreach (ObjectId objectId in btr)

            {

                // A failure on one entity is shown in a message box, and the loop goes on with the
                // next.
                try
                {

                    DBObject oDBO = null;



                    oDBO = myT.GetObject(objectId, OpenMode.ForRead);


                    if (oDBO.GetType() == typeof(Autodesk.Aec.DatabaseServices.MultiViewBlockReference))

                    {

                        Autodesk.Aec.DatabaseServices.MultiViewBlockReference mvblockMem = (Autodesk.Aec.DatabaseServices.MultiViewBlockReference)oDBO;



                        Autodesk.Aec.DatabaseServices.MultiViewBlockDefinition mblockStyle = (Autodesk.Aec.DatabaseServices.MultiViewBlockDefinition)myT.GetObject(mvblockMem.StyleId, OpenMode.ForRead);



                        if (mvblockMem.IsAnchored == false)
                        {
                            bNotAnchored = true;
                        }



                        // The flag is reset after each add, so it applies only to the current
                        // reference.
                        if (bNotAnchored == true)

                        {

                            // Keys are object ids, each met once while walking model space, so Add
                            // sees no duplicate.
                            myUnAnchoredSchildDic.Add(mvblockMem.ObjectId, mblockStyle.Name);

                            bNotAnchored = false;

                        }

                    }

                }

                catch (Exception ex)

                {

                    MessageBox.Show(ex.Message);

                }

            }



            if (myUnAnchoredSchildDic.Count > 0) //if there is at least one element in dic

            {

                // The handler is attached before the dialog is shown, so the zoom button works
                // while the dialog is open.
                m_logdlg.ZoomButton.Click += new System.EventHandler(ZoomButton_Click);



                foreach (ObjectId tagId in myUnAnchoredSchildDic.Keys)

                {

                    // Each entry stores the handle as a string, which the zoom handler reads back
                    // through GetCurrentHandle.
                    m_logdlg.AddLogEntry(string.Format("Nicht verankerter MvBlock {0} gefunden!", myUnAnchoredSchildDic[tagId]), LM.LogLevel.FEHLER, tagId.Handle.ToString());

                }



                if (m_logdlg.HasLogEntries())

                {

                    m_logdlg.ShowDialog();

                }

            }

            else

            {

                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("Keine MVBlöcke ohne Anker in der Zeichnung gefunden!\n");

            }

            myT.Commit();

        }



        /// <summary>
        /// Zooms to the dialog's current handle. Any failure is ignored, so the dialog stays
        /// usable.
        /// </summary>
        private void ZoomButton_Click(object sender, EventArgs e)

        {

            try

            {

                if (m_logdlg != null)

                {

                    ZoomTools zp = new JalriTix.Cad.Acd.Utilities.ZoomTools();

                    zp.ZoomToHandle(m_logdlg.GetCurrentHandle());

                }



            }

            catch (Exception)

            { }

        }

    }

}
