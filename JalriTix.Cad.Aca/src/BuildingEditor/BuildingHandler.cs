/*
 * Turns drawing geometry into building data and back. CollectLines explodes an architectural
 * space, a line or a polyline into line segments and files them either as borders or, for
 * polylines with width, as master neighbour segments. GenerateWalls then builds one wall per
 * qualifying master neighbour inside one model-space transaction, and GenerateLines draws the
 * stored neighbours as plain lines. Separately, AddOpeningToSurface lets the user pick a point,
 * finds the space surface under it and, through CreateOpenings and AddWindow, appends a window
 * component to that surface. The neighbour field is shared: GenerateWalls replaces it and
 * GenerateLines reads it.
 */
using System;

using Autodesk.Aec.Arch.DatabaseServices;
using Autodesk.Aec.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using AeArch = Autodesk.Aec.Arch.DatabaseServices;
using ADDB = Autodesk.AutoCAD.DatabaseServices;
using ADG = Autodesk.AutoCAD.Geometry;

using JalriTix.Cad.Aca.GeoLib;

namespace JalriTix.Cad.Aca.BuildingEditor
{
    public partial class BuildingHandler
    {
        private DBObjectCollection _objCollMySpace;
        /// <summary>
        /// Neighbour segments read by GenerateLines; it starts as the empty collection from the
        /// constructor and is replaced wholesale by GenerateWalls.
        /// </summary>
        private Neighbours _myNeighbourColl;

        public BuildingHandler()
        {
            _objCollMySpace = new DBObjectCollection();
            _myNeighbourColl = new Neighbours();
        }

        /// <summary>
        /// Prompts for a point, shifts it into the space's own coordinates and adds an opening to
        /// the first surface that point lies on; a cancelled prompt or a point on no surface leaves
        /// the space unchanged.
        /// </summary>
        public void AddOpeningToSurface(ref Space refSpace)
        {
            Editor aEditor = AcApp.DocumentManager.MdiActiveDocument.Editor;
            PromptPointOptions ppOpts = new PromptPointOptions("Unterfläche wählen");
            ppOpts.AllowNone = false;

            PromptPointResult pPtRes;

            pPtRes = aEditor.GetPoint(ppOpts);


            Autodesk.Aec.Arch.DatabaseServices.SpaceSurfaceCollection aSurfaceCollection = refSpace.Surfaces;

            if (pPtRes.Status == PromptStatus.OK)
            {
                Autodesk.AutoCAD.Geometry.Point2d clickPoint;

                clickPoint = new Autodesk.AutoCAD.Geometry.Point2d(pPtRes.Value.X, pPtRes.Value.Y);

                // The point tolerance of 10 drawing units lets a click near a surface, not exactly
                // on it, still match.
                Autodesk.AutoCAD.Geometry.Tolerance tolerance = new Autodesk.AutoCAD.Geometry.Tolerance(10,10);

                Autodesk.AutoCAD.Geometry.Point2d spaceLocation = new Autodesk.AutoCAD.Geometry.Point2d(refSpace.Location.X, refSpace.Location.Y);

                // Surfaces are tested relative to the space location, so the click is shifted by
                // it; e.g. a click at (5200, 3100) on a space located at (5000, 3000) becomes
                // (200, 100).
                Autodesk.AutoCAD.Geometry.Point2d relPoint = new Autodesk.AutoCAD.Geometry.Point2d(clickPoint.X - spaceLocation.X, clickPoint.Y - spaceLocation.Y);

                foreach (SpaceSurface currSurface in aSurfaceCollection)
                {
                    if (currSurface.IsOn(relPoint, tolerance))
                    {
                        Autodesk.Aec.Arch.DatabaseServices.SpaceSurfaceComponentCollection openColl = currSurface.Components;

                        // Only the first matching surface gets an opening; the return stops the
                        // search so a second surface under the same point is not changed too.
                        CreateOpenings(ref openColl);
                        return;
                    }
                }
                    
                    
            }
        }

        /// <summary>
        /// Asks for the opening kind with the keywords Window and Door and passes the chosen
        /// surface's component collection to AddWindow when Window is picked; any exception from
        /// the prompt or from AddWindow is swallowed, so the command ends quietly.
        /// </summary>
        private void CreateOpenings(ref SpaceSurfaceComponentCollection openColl)
        {
            try
            {
                Editor aEditor = AcApp.DocumentManager.MdiActiveDocument.Editor;

                PromptKeywordOptions pkDor = new PromptKeywordOptions("Type of Opening");
                pkDor.AllowNone = false;
                pkDor.Keywords.Add("Window");
                pkDor.Keywords.Add("Door");

                PromptResult prkRes;

                prkRes = aEditor.GetKeywords(pkDor);
                if (prkRes.Status == PromptStatus.OK)
                {
                    if (prkRes.StringResult == "Window")
                    {
                       this.AddWindow(ref openColl);
                    }
                }

            }
            catch (System.Exception)
            {
                
              
            }
        }

        /// <summary>
        /// Builds a window component with the drawing's standard style and fixed sizes, then
        /// appends it to the surface's component collection; the size setters run after
        /// SetToStandard, so they override its defaults.
        /// </summary>
        private void AddWindow(ref SpaceSurfaceComponentCollection openColl)
        {
            SpaceSurfaceComponent spSurfComponent = new SpaceSurfaceComponent();
            spSurfComponent.SetStyleStandard(AcApp.DocumentManager.MdiActiveDocument.Database, true);
            spSurfComponent.SetToStandard(AcApp.DocumentManager.MdiActiveDocument.Database);
            spSurfComponent.SetStyleStandard(AcApp.DocumentManager.MdiActiveDocument.Database, true);


            // Fixed values in drawing units: height 1500, base height 500, start offset 1000 along
            // the surface and width 800.
            spSurfComponent.Height = 1500;
            spSurfComponent.BaseHeight = 500;
            spSurfComponent.Name = "Test";
            spSurfComponent.OpeningType = SpaceOpeningType.Window;
            spSurfComponent.StartOffset = 1000;
            spSurfComponent.Width = 800;


            openColl.Add(spSurfComponent);
        }


        private void ZoomToSurface(Autodesk.Aec.Arch.DatabaseServices.SpaceSurface surfa)
        {
        }

        /// <summary>
        /// Sorts one object by its exact runtime type, so subclasses match no branch. A space adds
        /// every exploded line as a tagged border; a single line, or a polyline without width, adds
        /// borders only for lines longer than MaxWallWith; a polyline with width adds master
        /// neighbour segments carrying that width when the setting allows. The parameters, not the
        /// fields of the same names, receive the entries.
        /// </summary>
        public void CollectLines(DBObject myObject, Borders _myBorderColl, Neighbours _myNeighbourColl, GeoLib.Settings _genSettings)
        {
            // On null a new Borders is created, so the Add calls below never run on null.
            if (_myBorderColl == null)
            {
                _myBorderColl = new Borders();
            }

            DBObjectCollection objColl = new DBObjectCollection();
            
            // Zuerst einmal schauen, ob es sich um einen Raum handelt
            if (myObject.GetType() == typeof(AeArch.Space))
            {
                AeArch.Space mySpace = (AeArch.Space)myObject;

                // Only polyface- and polyline-based spaces are exploded here; any other geometry
                // type shows a message and adds nothing.
                if (mySpace.GeometryType == SpaceGeometryType.Polyface || mySpace.GeometryType == SpaceGeometryType.Polyline)
                {
                    
                    mySpace.Explode(objColl);

                    // Exploded pieces pass through ExplodeAndRemovePLinesBlocksHatches before
                    // filtering; the loop then keeps only exact Line objects and ignores anything
                    // else left.
                    this.ExplodeAndRemovePLinesBlocksHatches(ref objColl);

                    foreach (ADDB.DBObject loopObj in objColl)
                    {
                        if (loopObj.GetType() == typeof(ADDB.Line))
                        {
                            ADDB.Line myLine = (ADDB.Line)loopObj;

                            // Space lines are kept whatever their length and are tagged with the
                            // drawing file name and the space handle, so each border can be traced
                            // back to its source.
                            BorderObject refBorColl = new BorderObject();

                            refBorColl.AddBorder(myLine);
                            refBorColl.IsFromSpace = true;
                            refBorColl.ParentObjectFile = mySpace.Database.Filename.ToString();
                            refBorColl.ParentObjectHandle = mySpace.Handle.ToString();

                            _myBorderColl.Add(null, refBorColl);
                        }
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(string.Format("Unsupported Spacetype found {0}", mySpace.GeometryType.ToString()));
                    return;
                }
            }
            else if (myObject.GetType() == typeof(ADDB.Line))
            {
                
                // The single line is wrapped in a collection so it runs through the same loop
                // shape as exploded geometry.
                objColl.Add(myObject);

                foreach (DBObject loopObj in objColl)
                {
                    try
                    {
                        ADDB.Line myLine = (ADDB.Line)loopObj;

                        // Lines no longer than MaxWallWith are dropped; e.g. with MaxWallWith 300
                        // a line of length 250 is skipped and one of 4000 is kept. Unlike space
                        // borders, these carry no source tags.
                        if (myLine.Length > _genSettings.SettingsWalls.MaxWallWith)
                        {
                            BorderObject refBorColl = new BorderObject();
                            refBorColl.AddBorder(myLine);

                            _myBorderColl.Add(null, refBorColl);
                        }
                    }
                    catch (System.Exception)
                    {
                        
                        
                    }
                   
                }
            }
            else if (myObject.GetType() == typeof(ADDB.Polyline))
            {
                Polyline iPoly = (Polyline)myObject;

                // A polyline with width is read as a wall outline whose width is the wall
                // thickness; a polyline without width takes the border path below.
                if (iPoly.HasWidth)
                {
                    double dblWidth = 0;
                    try
                    {
                        // ConstantWidth is tried first; if reading it throws, the start width at
                        // vertex 0 is used, so the whole polyline still yields one width for all
                        // its segments.
                        dblWidth = iPoly.ConstantWidth;
                    }
                    catch (System.Exception)
                    {
                        dblWidth = iPoly.GetStartWidthAt(0);
                    }

                    // Neighbours come from width polylines only when this setting is on; otherwise
                    // such a polyline adds nothing at all.
                    if (_genSettings.SettingsGeneral.UsePolylinesWithThicknessAsNeighbour)
                    {
                        DBObjectCollection iObjColl = new DBObjectCollection();

                        
                        // wenn eine darstellhöhe da ist, dann gilt diese als Wand
                        iPoly.Explode(iObjColl);
                        

                        foreach (DBObject loopObj in iObjColl)
                        {
                            try
                            {

                                // The cast throws for exploded pieces that are not lines, such as
                                // arc segments, and the catch then skips just that piece.
                                ADDB.Line myLine = (ADDB.Line)loopObj;

                                NeigbourObject iNeigbourObject = new NeigbourObject(new ADG.Point2d(myLine.StartPoint.X, myLine.StartPoint.Y), new ADG.Point2d(myLine.EndPoint.X, myLine.EndPoint.Y), dblWidth);
                                // Marked as master so that GenerateWalls builds a wall from it;
                                // GetKey supplies the key under which it is stored.
                                iNeigbourObject.IsMasterNeighbour = true;

                                _myNeighbourColl.Add(iNeigbourObject.GetKey(), iNeigbourObject);
                            }
                            catch (System.Exception)
                            {
                                
                            }
                        }
                    }
                }
                else
                {
                    iPoly.Explode(objColl);
                    this.ExplodeAndRemovePLinesBlocksHatches(ref objColl);

                    foreach (DBObject loopObj in objColl)
                    {
                        if (loopObj.GetType() == typeof(ADDB.Line))
                        {
                            ADDB.Line myLine = (ADDB.Line)loopObj;

                            // Same length filter as for single lines, but these borders are
                            // flagged IsFromSpace and tagged with the polyline's file name and
                            // handle, like space borders.
                            if (myLine.Length > _genSettings.SettingsWalls.MaxWallWith)
                            {
                                BorderObject refBorColl = new BorderObject();

                                refBorColl.AddBorder(myLine);
                                refBorColl.IsFromSpace = true;
                                refBorColl.ParentObjectFile = iPoly.Database.Filename.ToString();
                                refBorColl.ParentObjectHandle = iPoly.Handle.ToString();

                                _myBorderColl.Add(null, refBorColl);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks every line of the reference collection against every line of the compare
        /// collection, so the work grows with the product of their sizes. The inner branch is
        /// reached only for pairs that are parallel in plan and a nonzero distance apart. Non-line
        /// objects are skipped, and an exception ends only the current reference line.
        /// </summary>
        private static void CompareCollections(ref ADDB.DBObjectCollection objCollMyReferenceSpace, ref ADDB.DBObjectCollection objCollMyCompareSpace)
        {
            foreach (ADDB.DBObject loopObj in objCollMyReferenceSpace)
            {
                try
                {
                    if (loopObj.GetType() == typeof(Line))
                    {
                        Line aLine = (Line)loopObj;

                        // Erstmal eine referenzlinie basteln
                        ADG.Point2d loopPoint = new ADG.Point2d(aLine.StartPoint.X, aLine.StartPoint.Y);
                        ADG.Point2d startPoint = new ADG.Point2d(aLine.EndPoint.X, aLine.EndPoint.Y);
                        // Z is dropped, so lines are compared by their plan projection; Line2d is
                        // unbounded, so the distance tested below is between infinite lines, not
                        // between segments.
                        ADG.Line2d referenceLine = new ADG.Line2d(loopPoint, startPoint);

                        // und jetzt schauen ob wir 2 parallele linien haben
                        foreach (ADDB.DBObject loopObj2 in objCollMyCompareSpace)
                        {
                            if (loopObj2.GetType() == typeof(Line))
                            {
                                Line aLine2 = (Line)loopObj2;

                                // Erstmal eine referenzlinie basteln
                                ADG.Point2d loopPoint2 = new ADG.Point2d(aLine2.StartPoint.X, aLine2.StartPoint.Y);
                                ADG.Point2d endPoint2 = new ADG.Point2d(aLine2.EndPoint.X, aLine2.EndPoint.Y);
                                ADG.Line2d compareLine = new ADG.Line2d(loopPoint2, endPoint2);

                                // zeichnet die beiden sich parallel
                                if (referenceLine.IsParallelTo(compareLine))
                                {
                                    // A distance of zero means the two lines are collinear, and
                                    // such pairs are passed over.
                                    if (referenceLine.GetDistanceTo(compareLine) != 0)
                                    {
                                        // Jetzt hätten wir zwei parallele Linien
                                    }
                                }

                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                    
                }
            }
        }

        /// <summary>
        /// Replaces the neighbour field with the given collection, then creates walls inside a
        /// single transaction that is committed after the loop; a null collection returns before
        /// anything changes.
        /// </summary>
        public void GenerateWalls(Neighbours myNeighbourCollection, GeoLib.Settings myGeoSettings)
        {
            if (myNeighbourCollection == null)
            {
                return;
            }

            _myNeighbourColl = myNeighbourCollection;
            // Get the current database
            Database db = AcApp.DocumentManager.MdiActiveDocument.Database;

            // Start a transaction
            using (Transaction Xact = db.TransactionManager.StartTransaction())
            {
                // Open the Block table for write
                BlockTable acBlkTbl;
                acBlkTbl = (BlockTable)Xact.GetObject(db.BlockTableId, OpenMode.ForWrite);

               
                // Open the Block table record Model space for write
                BlockTableRecord acBlkTblRec;
                // New walls go into model space of the active document's database.
                acBlkTblRec = (BlockTableRecord)Xact.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                double dblToBeCleaned = 0;


                // jetzt muessen wir neue shizzle erstellen...
                foreach (NeigbourObject myNeighbour in _myNeighbourColl.Values)
                {
                    try
                    {
                        // Only masters that are not also sub neighbours become walls, so each wall
                        // outline is built once.
                        if (myNeighbour.IsMasterNeighbour && !myNeighbour.IsSubNeighbour)
                        {

                            // Too thin to be a wall; e.g. with MinWallWith 100 a neighbour of
                            // width 80 is skipped and one of 240 becomes a wall 240 wide.
                            if (myNeighbour.WallWidth < myGeoSettings.SettingsWalls.MinWallWith)
                            {
                                continue;
                            }
                            try
                            {


                                Autodesk.Aec.Arch.DatabaseServices.Wall acWall = new Autodesk.Aec.Arch.DatabaseServices.Wall();
                                // Database defaults and the standard style come first, so the
                                // explicit width, height, cleanup radius and end points set after
                                // them take effect.
                                acWall.SetDatabaseDefaults(db);

                                acWall.SetToStandard(db);
                                acWall.SetDefaultLayer();
                                acWall.Normal = new Vector3d(0, 0, 1);
                                acWall.InstanceWidth = myNeighbour.WallWidth;
                                acWall.BaseHeight = myGeoSettings.SettingsWalls.WallHeight;
                                acWall.CleanupRadius = dblToBeCleaned;
                                // The wall runs at z 0 from the neighbour's start point to its end
                                // point, with its height taken from WallHeight.
                                acWall.Set(new Point3d(myNeighbour.MyStartPoint.X, myNeighbour.MyStartPoint.Y, 0), new Point3d(myNeighbour.MyEndPoint.X, myNeighbour.MyEndPoint.Y, 0), Vector3d.ZAxis);
                                acBlkTblRec.AppendEntity(acWall);
                                // Registering the wall with the transaction after appending it
                                // makes Commit keep it; if one wall fails it is skipped and the
                                // others are still committed.
                                Xact.AddNewlyCreatedDBObject(acWall, true);
                            }
                            catch (System.Exception)
                            {
                                
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        
                    }
                }

                // Commit runs once after all walls; if the transaction were disposed without it,
                // every wall created here would be discarded.
                Xact.Commit();
            }

            myNeighbourCollection  = _myNeighbourColl;
        }

        /// <summary>
        /// Draws every neighbour held in the field as a plain line at z 0 in model space, master or
        /// not, and commits all lines in one transaction; a neighbour that fails to draw is
        /// skipped.
        /// </summary>
        internal void GenerateLines()
        {
            // Get the current database
            Database db = AcApp.DocumentManager.MdiActiveDocument.Database;

            // Start a transaction
            using (Transaction Xact = db.TransactionManager.StartTransaction())
            {
                // Open the Block table for write
                BlockTable acBlkTbl;
                acBlkTbl = (BlockTable)Xact.GetObject(db.BlockTableId, OpenMode.ForWrite);


                // Open the Block table record Model space for write
                BlockTableRecord acBlkTblRec;
                acBlkTblRec = (BlockTableRecord)Xact.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);


                // jetzt muessen wir neue shizzle erstellen...
                foreach (NeigbourObject myNeighbour in _myNeighbourColl.Values)
                {
                    try
                    {

                        Line myLine = new Line();
                        myLine.SetDatabaseDefaults(db);

                        myLine.Normal = new Vector3d(0, 0, 1);

                        myLine.StartPoint = new Point3d(myNeighbour.MyStartPoint.X, myNeighbour.MyStartPoint.Y, 0);
                        myLine.EndPoint = new Point3d(myNeighbour.MyEndPoint.X, myNeighbour.MyEndPoint.Y, 0);

                        acBlkTblRec.AppendEntity(myLine);
                        Xact.AddNewlyCreatedDBObject(myLine, true);
                    }
                    catch (System.Exception)
                    {
                        
                    }
                }

                Xact.Commit();
            }
        }

       
    }
}
