/*
 * Geometry helpers for room boundaries: converting points between the current UCS and WCS, and
 * testing whether a UCS point lies inside, on or outside a closed polyline. GetUcsMatrix picks the
 * paper-space or model-space UCS variables through IsPaperSpace, and Ucs2Wcs and Wcs2Ucs rebuild
 * that matrix from the active drawing on every call. isPointInside walks the polyline by parameter
 * in steps of the shared dVal and adds up the signed turning of the direction from the point to
 * each sample, with delta keeping each turn within half a circle.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;

namespace JalriTix.Cad.Aca.Utils
{
    public static class RoomRelationTools
    {
        private const double pi = Math.PI;
        /// <summary>
        /// Parameter step used by isPointInside; it is public and mutable, so a change affects
        /// every later test. A Polyline's parameter advances by 1 per segment, so 0.2 gives five
        /// samples per segment.
        /// </summary>
        public static double dVal = 0.2;
        public static readonly Point3d kOrigin = new Point3d(0.0, 0.0, 0.0);
        public static readonly Vector3d kXAxis = new Vector3d(1.0, 0.0, 0.0);
        public static readonly Vector3d kYAxis = new Vector3d(0.0, 1.0, 0.0);
        public static readonly Vector3d kZAxis = new Vector3d(0.0, 0.0, 1.0);

        /// <summary>
        /// 取得目前DWG的資料庫物件
        /// </summary>
        /// <returns></returns>
        public static Database GetCurDwg()
        {
            return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
        }

        /// <summary>
        /// 檢查是否為圖紙空間
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static bool IsPaperSpace(Database db)
        {
            // TileMode on means the Model tab is active, so the model-space UCS applies; on a
            // layout, a current viewport equal to the paper-space viewport means no floating
            // viewport is active.
            if (db.TileMode)
                return false;

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            if (db.PaperSpaceVportId == ed.CurrentViewportObjectId)
                return true;

            return false;
        }

        /// <summary>
        /// 取得UCS轉換Matrix
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static Matrix3d GetUcsMatrix(Database db)
        {
            Point3d ors;
            Vector3d x;
            Vector3d y;
            if (IsPaperSpace(db))
            {
                ors = db.Pucsorg;
                x = db.Pucsxdir;
                y = db.Pucsydir;
            }
            else
            {
                ors = db.Ucsorg;
                x = db.Ucsxdir;
                y = db.Ucsydir;
            }

            // Z is taken as X cross Y, a right-handed frame; aligning the world axes at the origin
            // onto the UCS origin and axes gives the UCS-to-WCS transform, and Wcs2Ucs uses its
            // inverse.
            var z = x.CrossProduct(y);
            return Matrix3d.AlignCoordinateSystem(kOrigin, kXAxis, kYAxis, kZAxis, ors, x, y, z);
        }

        /// <summary>
        /// 從UCS轉成WCS
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static Point3d Ucs2Wcs(Point3d pt)
        {
            var mat = GetUcsMatrix(GetCurDwg());
            return pt.TransformBy(mat);
        }

        /// <summary>
        /// 從WCS轉成UCS
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static Point3d Wcs2Ucs(Point3d pt)
        {
            var mat = GetUcsMatrix(GetCurDwg());
            return pt.TransformBy(mat.Inverse());
        }

        /// <summary>
        /// 測試點是否在坐標清單中
        /// </summary>
        /// <param name="inPt"></param>
        /// <param name="poly"></param>
        /// <returns></returns>
        public static PointResult isPointInside(Point3d inPt, Polyline poly)
        {
            Database acCurDb;
            acCurDb = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;

            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                Curve testCurve = poly;
                if (testCurve != null)
                {
                    if (!testCurve.Closed)
                    {
                        return PointResult.CurveNotClosed;
                    }

                    Point3d inxyz = new Point3d();
                    // inPt is in UCS while the curve is in WCS, so the nearest-point lookup uses
                    // the converted point; all angles below are measured in UCS around inPt.
                    inxyz = Ucs2Wcs(inPt);
                    Point3d tmppt = testCurve.GetClosestPointTo(inxyz, false);
                    // IsEqualTo uses the default tolerance, so a point within that tolerance of
                    // the boundary counts as on the curve.
                    if (inxyz.IsEqualTo(tmppt))
                    {
                        return PointResult.PointOnCurve;
                    }
                    // The nearest point's parameter lets the sweep below also pass through that
                    // point, where the direction from inPt turns fastest.
                    double dParam = testCurve.GetParameterAtPoint(tmppt);

                    tmppt = Wcs2Ucs(tmppt);

                    double epar = testCurve.EndParam;
                    double d;
                    double ang;
                    double dstart = 0;
                    d = dVal;
                    double sumang = 0;

                    Point3d prevPnt = testCurve.StartPoint;
                    prevPnt = Wcs2Ucs(prevPnt);

                    double prevAng = Math.Atan2((prevPnt.Y - inPt.Y), (prevPnt.X - inPt.X));
                    while (d <= epar)
                    {
                        if (d > epar)
                        {
                            d = epar;
                        }

                        // The nearest point is added only when it falls strictly between two
                        // samples; for example, with dParam 1.3 it is visited between the samples
                        // near 1.2 and 1.4.
                        if ((dstart < dParam) && (dParam < d))
                        {
                            ang = Math.Atan2((tmppt.Y - inPt.Y), (tmppt.X - inPt.X));
                            sumang += delta(prevAng, ang);

                            prevAng = ang;
                        }

                        bool bTryAgain = true;
                        while (bTryAgain)
                        {
                            try
                            {
                                inxyz = testCurve.GetPointAtParameter(d);
                            }
                            catch (System.Exception ex)
                            {
                                editor.WriteMessage("\nERROR = " + ex.Message);
                                bTryAgain = true;
                            }
                            finally
                            {
                                bTryAgain = false;
                            }
                        }

                        inxyz = Wcs2Ucs(inxyz);
                        ang = Math.Atan2((inxyz.Y - inPt.Y), (inxyz.X - inPt.X));
                        sumang += delta(prevAng, ang);
                        prevAng = ang;
                        dstart = d;
                        d += dVal;
                    }
                    // One full loop around an enclosed point adds up to about ±2π (6.28), and an
                    // outside point to about 0; 4 separates the two, and the absolute value
                    // accepts either winding direction.
                    if (Math.Abs(sumang) > 4)
                    {
                        return PointResult.PointInsideCurve;
                    }
                    else
                    {
                        return PointResult.PointOutsideCurve;
                    }
                }
                testCurve.Dispose();
                tr.Commit();
            }
            return PointResult.PointOutsideCurve;
        }

        /// <summary>
        /// Returns the signed turn from a1 to a2 the shorter way, for angles from Atan2 in -π..π.
        /// For a1 = 3.0 and a2 = -3.0, a1 exceeds a2 + π ≈ 0.14, so the result is -3.0 + 2π - 3.0 ≈
        /// 0.28 rather than -6.0.
        /// </summary>
        private static double delta(double a1, double a2)
        {
            double d1;
            if (a1 > (a2 + pi))
                d1 = (a2 + pi + pi) - a1;
            else if (a2 > (a1 + pi))
                d1 = (a2 - a1) - pi - pi;
            else
                d1 = a2 - a1;

            return d1;
        }
    }
}
