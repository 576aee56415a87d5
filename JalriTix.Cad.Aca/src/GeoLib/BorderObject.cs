/*
 * Wraps one 2D line segment as a border record, built either from a geometry LineSegment2d or from
 * a database Line flattened to X and Y. AddBorder stores the ordered end points in two places: the
 * segment and a two-point set. Everything else reads from those, so AddBorder must run first.
 * MyDBLine rebuilds a database Line at Z = 0 from the point set on each read, and MyStartPoint,
 * MyEndPoint and GetKey all read through it. The remaining properties are plain values that
 * callers such as Borders set and read.
 */
using System;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace JalriTix.Cad.Aca.GeoLib
{
    /// <summary>
    /// One 2D border segment, with its end points ordered by X, then by Y, so the stored line
    /// keeps the segment's own position.
    /// </summary>
    public class BorderObject
    {
        System.Guid _RatingHashKey = new Guid();
        Autodesk.AutoCAD.Geometry.LineSegment2d _borderLine;

        /// <summary>
        /// Holds the two ordered end points once AddBorder has run and stays null before that;
        /// MyDBLine, and through it MyStartPoint, MyEndPoint and GetKey, index into it.
        /// </summary>
        Autodesk.AutoCAD.Geometry.Point2dCollection _pSetPoints;
        double _dRelativeKey = 0;
        double _dPLineWith = 0;
        bool bIsCenterLineBorder = false;
        bool _bIsFromSpaceObject = false;

        Line _MyDBLine;

        public Guid RatingHashKey
        {
            get { return _RatingHashKey; }
            set { _RatingHashKey = value; }
        }

        public double RelativeKey
        {
            get { return _dRelativeKey; }
            set { _dRelativeKey = value; }
        }

        public double PLineWith
        {
            get { return _dPLineWith; }
            set { _dPLineWith = value; }
        }
        public bool IsCenterLineBorder
        {
            get { return bIsCenterLineBorder; }
            set { bIsCenterLineBorder = value; }
        }
        public string ParentObjectHandle
        {
            get { return sParentObjectHandle; }
            set { sParentObjectHandle = value; }
        }
        public string ParentObjectFile
        {
            get { return sParentObjectFile; }
            set { sParentObjectFile = value; }
        }
        string sParentObjectHandle = "";
        string sParentObjectFile = "";


        public bool IsFromSpace
        {
            get { return _bIsFromSpaceObject; }
            set { _bIsFromSpaceObject = value; }
        }

        public Autodesk.AutoCAD.Geometry.LineSegment2d BorderElement
        {
            get { return _borderLine; }
        }

        /// <summary>
        /// Starts with no segment, and the point set is also unset until AddBorder is called.
        /// </summary>
        public BorderObject()
        {
            _borderLine = null;
        }

        /// <summary>
        /// Only objects whose runtime type is exactly LineSegment2d or Line are taken, because
        /// GetType is compared rather than tested with is; anything else leaves the border as it
        /// was. Any exception is caught and dropped, so a failed call also keeps the earlier state.
        /// </summary>
        public void AddBorder(object objDB)
        {
            try
            {
                //-------------------------------------------------------
                if (objDB.GetType() == typeof(Autodesk.AutoCAD.Geometry.LineSegment2d))
                {
                    Autodesk.AutoCAD.Geometry.LineSegment2d seg = (Autodesk.AutoCAD.Geometry.LineSegment2d)objDB;
                    _pSetPoints = new Autodesk.AutoCAD.Geometry.Point2dCollection();

                    // The end points are ordered by X, then by Y. For a segment from (4,1) to
                    // (2,3), that gives (2,3) to (4,1): the line itself is kept, only its
                    // direction may be reversed.
                    bool bInOrder = seg.StartPoint.X < seg.EndPoint.X || (seg.StartPoint.X == seg.EndPoint.X && seg.StartPoint.Y <= seg.EndPoint.Y);
                    Autodesk.AutoCAD.Geometry.Point2d p1 = bInOrder ? seg.StartPoint : seg.EndPoint;
                    Autodesk.AutoCAD.Geometry.Point2d p2 = bInOrder ? seg.EndPoint : seg.StartPoint;
                    _pSetPoints = new Autodesk.AutoCAD.Geometry.Point2dCollection();
                    _borderLine = new LineSegment2d(p1, p2);

                    _borderLine.Set(p1, p2);

                    _pSetPoints.Add(p1);
                    _pSetPoints.Add(p2);
                }
                //-------------------------------------------------------
                if (objDB.GetType() == typeof(Autodesk.AutoCAD.DatabaseServices.Line))
                {
                    Autodesk.AutoCAD.DatabaseServices.Line line = (Autodesk.AutoCAD.DatabaseServices.Line)objDB;
                    // The Line's Z values are dropped: a line from (1,2,5) to (3,4,9) becomes the
                    // 2D segment (1,2) to (3,4).
                    LineSegment2d seg = new LineSegment2d(new Autodesk.AutoCAD.Geometry.Point2d(line.StartPoint.X, line.StartPoint.Y), new Autodesk.AutoCAD.Geometry.Point2d(line.EndPoint.X, line.EndPoint.Y));

                    _pSetPoints = new Autodesk.AutoCAD.Geometry.Point2dCollection();
                    // Same ordering as the branch above, so a Line and an equal LineSegment2d end
                    // up with the same stored points and the same key.
                    bool bInOrder = seg.StartPoint.X < seg.EndPoint.X || (seg.StartPoint.X == seg.EndPoint.X && seg.StartPoint.Y <= seg.EndPoint.Y);
                    Autodesk.AutoCAD.Geometry.Point2d p1 = bInOrder ? seg.StartPoint : seg.EndPoint;
                    Autodesk.AutoCAD.Geometry.Point2d p2 = bInOrder ? seg.EndPoint : seg.StartPoint;
                    _pSetPoints = new Autodesk.AutoCAD.Geometry.Point2dCollection();
                    _borderLine = new LineSegment2d(p1, p2);

                    _borderLine.Set(p1, p2);
                    _pSetPoints.Add(p1);
                    _pSetPoints.Add(p2);
                }
            }
            catch (System.Exception)
            {
            }
        }
        public Line MyDBLine
        {
            get
            {
                // A new Line is built at each read from the ordered points with Z = 0; before
                // AddBorder the point set is null and this read throws.
                _MyDBLine = new Line(new Autodesk.AutoCAD.Geometry.Point3d(_pSetPoints[0].X, _pSetPoints[0].Y, 0), new Autodesk.AutoCAD.Geometry.Point3d(_pSetPoints[1].X, _pSetPoints[1].Y, 0));
                return _MyDBLine;
            }
            set
            {
                _MyDBLine = value;
            }
        }

        /// <summary>
        /// Sum of each end point's X plus pi times its Y, and of their squares, so that different
        /// segments get different keys; Borders keeps only the first segment of a key.
        /// </summary>
        public double GetKey()
        {
            // The sum is symmetric in the two ends, so a segment and its reverse give the same
            // key. For ends (2,3) and (4,1): a = 2 + 3π ≈ 11.425 and b = 4 + π ≈ 7.142, so the key
            // is 11.425 + 7.142 + 130.53 + 51.00 ≈ 200.09.
            double a = MyStartPoint.X + Math.PI * MyStartPoint.Y, b = MyEndPoint.X + Math.PI * MyEndPoint.Y;
            return a + b + a * a + b * b;
        }
        /// <summary>
        /// Returns the same stored segment as BorderElement, which is null until AddBorder has run.
        /// </summary>
        public LineSegment2d My2DLine
        {
            get
            {
                return _borderLine;
            }
        }
        public Autodesk.AutoCAD.Geometry.Point2d MyStartPoint
        {

            get
            {
                return new Autodesk.AutoCAD.Geometry.Point2d(MyDBLine.StartPoint.X, MyDBLine.StartPoint.Y);
            }
        }
        public Autodesk.AutoCAD.Geometry.Point2d MyEndPoint
        {

            get
            {
                return new Autodesk.AutoCAD.Geometry.Point2d(MyDBLine.EndPoint.X, MyDBLine.EndPoint.Y);
            }
        }
        /// <summary>
        /// Returns the stored point set itself, not a copy, so a caller that changes it also
        /// changes what MyDBLine, the end points and GetKey read.
        /// </summary>
        internal Point2dCollection GetPointSet()
        {
            return _pSetPoints;
        }

    }
}
