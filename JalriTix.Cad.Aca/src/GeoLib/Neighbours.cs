/*
 * Neighbours is a table of wall candidates, each keyed by the object's own GetKey. NeigbourObject
 * holds a candidate's end points, its width, the two borders it came from and its master/sub
 * state. The key is computed from the end points, so moving them later changes GetKey but not the
 * key the entry is stored under.
 */
namespace JalriTix.Cad.Aca.GeoLib
{
    using System;
    using System.Collections;

    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;

    public class Neighbours : Hashtable
    {
        public Neighbours()
        {
        }

        /// <summary>
        /// The key argument is ignored in favour of GetKey. Values of another exact type, null
        /// values and duplicate keys are all swallowed, so nothing signals a skipped entry.
        /// </summary>
        public override void Add(object key, object value)
        {
            try
            {
                if (value.GetType() == typeof(NeigbourObject))
                {
                    NeigbourObject mVal = (NeigbourObject)value;
                    base.Add(mVal.GetKey(), mVal);
                }
            }
            catch (Exception)
            {
            }
        }
    }

    public class NeigbourObject
    {
        private bool bSubNeighbour = false;
        private bool bMasterNeighbour = false;
        private Point2d ptStart;
        private Point2d ptEnd;
        private double dWidthOfWall;
        private Hashtable myBorders;
        /// <summary>
        /// Stays 0 until FindColinearNeighbours stores a master's GetKey here.
        /// </summary>
        private double dMasterKey = 0;

        private Line _MyDBLine;

        public Hashtable MyBorders { get => this.myBorders; set => this.myBorders = value; }

        public bool IsSubNeighbour { get => this.bSubNeighbour; set => this.bSubNeighbour = value; }

        public bool IsMasterNeighbour { get => this.bMasterNeighbour; set => this.bMasterNeighbour = value; }

        public double WallWidth { get => this.dWidthOfWall; set => this.dWidthOfWall = value; }

        public NeigbourObject(Point2d pST, Point2d pED, double Distance)
        {
            this.ptStart = pST;
            this.ptEnd = pED;
            this.dWidthOfWall = Distance;
            this.myBorders = new Hashtable();
        }

        public double MasterKey { get => this.dMasterKey; set => this.dMasterKey = value; }

        /// <summary>
        /// Sum of each point's X plus pi times its Y, and of their squares: the same for both
        /// directions of a line, different for different lines. The key changes whenever
        /// SetStartPoint or SetEndPoint is called.
        /// </summary>
        public double GetKey()
        {
            // Example: (0,0)-(1000,0) gives a = 0, b = 1000 and key 1001000, and (1000,0)-(0,0)
            // gives the same key.
            double a = this.ptStart.X + Math.PI * this.ptStart.Y, b = this.ptEnd.X + Math.PI * this.ptEnd.Y;
            return a + b + a * a + b * b;
        }

        /// <summary>
        /// A new segment is built from the current points on each read, so changing the returned
        /// segment leaves this object unchanged.
        /// </summary>
        public LineSegment2d My2DLine
        {
            get
            {
                Point2d p1 = new Point2d(this.MyStartPoint.X, this.MyStartPoint.Y);
                Point2d p2 = new Point2d(this.MyEndPoint.X, this.MyEndPoint.Y);
                return new LineSegment2d(p1, p2);
            }
        }

        public Line MyDBLine
        {
            get
            {
                // Each read creates a new Line at Z = 0 and keeps only the latest one in
                // _MyDBLine.
                this._MyDBLine = new Line(new Point3d(this.MyStartPoint.X, this.MyStartPoint.Y, 0), new Point3d(this.MyEndPoint.X, this.MyEndPoint.Y, 0));
                return this._MyDBLine;
            }
        }

        public Point2d MyStartPoint
        {
            get { return this.ptStart; }
        }

        public Point2d MyEndPoint
        {
            get { return this.ptEnd; }
        }

        internal Point2dCollection GetPointSet()
        {
            Point2dCollection pSet = new Point2dCollection();
            pSet.Add(this.MyStartPoint);
            pSet.Add(this.MyEndPoint);
            return pSet;
        }

        /// <summary>
        /// Moving either point changes GetKey, but the entry's key in Neighbours does not follow.
        /// </summary>
        internal void SetStartPoint(Point2d point2d)
        {
            this.ptStart = point2d;
        }

        internal void SetEndPoint(Point2d point2d)
        {
            this.ptEnd = point2d;
        }
    }
}
