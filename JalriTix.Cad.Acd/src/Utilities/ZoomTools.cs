/*
 * Finds drawing objects by handle and frames them in the active view. ZoomToHandle asks for a
 * handle when none is given and resolves it in the working database. It then zooms to the entity's
 * extents enlarged by 1.2 through Zoom2Window, and highlights the entity with HighLightEntity
 * until the user answers a prompt. StoreCurrentView separately saves the active view in a static
 * property. Exceptions that escape the inner handling are shown in a message box.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using JalriTix.Cad.Acd.Properties;
using System;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using TransactionManager = Autodesk.AutoCAD.DatabaseServices.TransactionManager;

namespace JalriTix.Cad.Acd.Utilities
{
    public class ZoomTools
    {
        /// <summary>
        /// A null or empty sHandle triggers a prompt with no spaces allowed; if the prompt is
        /// cancelled, doZoom stays false and nothing else happens.
        /// </summary>
        public void ZoomToHandle(string sHandle)
        {
            try
            {
                //get document and database
                Database database = HostApplicationServices.WorkingDatabase;
                bool doZoom = false;

                Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
                //check handle
                if (string.IsNullOrEmpty(sHandle))
                {
                    PromptStringOptions PStrOpt = new PromptStringOptions("Enter Handle for Object")
                    {
                        AllowSpaces = false
                    };
                    PromptResult userinput = ed.GetString(PStrOpt);
                    if (userinput.Status == PromptStatus.OK)
                    {
                        sHandle = userinput.StringResult;
                        doZoom = true;
                    }
                }
                else
                {
                    doZoom = true;
                }
                if (doZoom)
                {
                    TransactionManager tm = database.TransactionManager;
                    using (Transaction trans = tm.StartTransaction())
                    {
                        DBObject entity = null;
                        try
                        {
                            // The string is turned into a numeric handle, and GetObjectId is
                            // called with creation disabled. A handle that does not exist raises
                            // an exception, which is caught below and reported as not found.
                            ObjectId id = database.GetObjectId(
                                false,
                                new Handle(HandleHelper.GetLongValueForStringHandle(sHandle)),
                                0
                                );
                            entity = tm.GetObject(id, OpenMode.ForRead, false);
                        }
                        catch (Exception)
                        {
                            ed.WriteMessage(string.Format("Handle {0} not found\n", sHandle));
                        }
                        if (entity != null)
                        {
                            var ent = entity as Entity;
                            var ext = ent.GeometricExtents;
                            // The factor of 1.2 leaves a margin: an entity 100 wide and 50 high
                            // gets a view 120 wide and 60 high, centred on it.
                            Zoom2Window(ext.MinPoint, ext.MaxPoint, 1.2);
                            HighLightEntity(ent);

                            // The transaction commits only when an object was found; otherwise it
                            // is disposed without commit and the view is left unchanged.
                            trans.Commit();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.ToString());
            }
        }

        /// <summary>
        /// The view that StoreCurrentView took last; null until it is called.
        /// </summary>
        public static ViewTableRecord StoredView { get; private set; }

        /// <summary>
        /// Overwrites StoredView with the editor's current view each time it is called.
        /// </summary>
        public static void StoreCurrentView()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            TransactionManager tm = HostApplicationServices.WorkingDatabase.TransactionManager;
            using (Transaction trans = tm.StartTransaction())
            {
                StoredView = ed.GetCurrentView();
                trans.Commit();
            }
        }

        public static void HighLightEntity(Entity ent)
        {
            ent.Highlight();

            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // The highlight stays on while GetString waits, and any answer, including a cancel,
            // removes it afterwards.
            ed.GetString(Environment.NewLine + Resources.sZoomToAfterMessage);
            ent.Unhighlight();
        }

        public static void Zoom2Window(Point3d min, Point3d max, double factor)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // The extents start at min and then take in both points, so the box stays correct even
            // when min and max are given in swapped order.
            Extents3d ext = new Extents3d(min, min);
            ext.AddPoint(min);
            ext.AddPoint(max);

            ViewTableRecord ViewTblRec = new ViewTableRecord();

            Point2d extMin = new Point2d(ext.MinPoint.X, ext.MinPoint.Y);
            Point2d extMax = new Point2d(ext.MaxPoint.X, ext.MaxPoint.Y);
            // Only X and Y are used. For example, extents (0,0) to (100,50) give centre (50,25),
            // and with factor 1.2 the view is 60 high and 120 wide.
            ViewTblRec.CenterPoint = extMin + (extMax - extMin) / 2.0;

            double vheight = extMax.Y - extMin.Y;
            ViewTblRec.Height = vheight * factor;
            double vwidth = extMax.X - extMin.X;
            ViewTblRec.Width = vwidth * factor;

            ed.SetCurrentView(ViewTblRec);
        }
    }
}
