using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using JalriTix.Cad.Rme.CutOut;
using JalriTix.Cad.Rme.CutOut.PfV;
using JalriTix.Cad.Rme.Utils;
using JalriTix.Mathematics.Units;

namespace JalriTix.Cad.Rme.AEC
{
    /// <summary>
    /// Gathers the data needed to size and place a master or slit cutout in a wall or slab:
    /// bounding boxes, levels, wall data and MEP elements.
    /// </summary>
    public class Intersection
    {
        #region Public Properties and Members

        internal double MasterWidth { get; set; }
        internal double MasterDepth { get; set; }
        internal double MasterHeight { get; set; }
        /// <summary>
        /// I's the offset from the ceiling where you place e.g a pendular. 
        /// </summary>
        internal double OffsetFromCeiling { get; set; }
        /// <summary>
        /// It's the boundingbox of the temporary created scaled boundingbox if the element is smaller than a slit. Necessary for the slit placement.
        /// </summary>
        internal BoundingBoxXYZ tempBbox { get; set; }
        /// <summary>
        /// When you need the length of a master, you just need to add twice the extra length. But for a slit, you don't want to extend this value with twice as much.
        /// Because it will be placed in walls. When the slit is placed in a slab, you need twice to exceed the slab with your cutout. That why we introduced an additional bool IsSlitDepth. 
        /// </summary>
        internal static double GetAddonLength(double offset, bool IsSlitDepth)
        {
            // Offsets come in millimetres and are returned in feet. A master gets the offset on
            // both sides, e.g. 50 mm gives about 0.328 ft, while a slit depth gets it once, about
            // 0.164 ft.
            double offsetFeet = new UnitMillimeter().Convert(offset, new UnitFoot());

            if (IsSlitDepth)
            {
                return offsetFeet;              
            }
            else
            {
                return (offsetFeet * 2);
            }
        }

        /// <summary>
        /// Calculates the offset from a given length in mm to feet. 
        /// </summary>
        internal static double GetAddonOffset(double offset, bool IsSlitDepth)
        {
            double offsetFeet = new UnitMillimeter().Convert(offset, new UnitFoot());

            return offsetFeet;
        }
        /// <summary> 
        /// This function returns the base line (based on the centroid) of a specialty equipment family cutout.
        /// </summary>
        internal Line GetBaseLineCutout()
        {
            // The second point lies 100 feet along +X from the centroid, so the line always runs
            // in X whatever the cutout's orientation.
            XYZ point2 = new XYZ(ClashSolid.ComputeCentroid().X + 100, ClashSolid.ComputeCentroid().Y, ClashSolid.ComputeCentroid().Z);

            return Line.CreateBound(ClashSolid.ComputeCentroid(), point2);
        }
        /// <summary>
        /// Compare the middlepoint of the element with the upperslab. 
        /// </summary>
        internal bool IsSlitCloserToUpperLevel()
        {
            double diffUp = LevelUpperSlab.ProjectElevation - GetMiddlePointofTemporaryBoundingBox();
            double diffLw = GetMiddlePointofTemporaryBoundingBox() - LevelLowerSlab.ProjectElevation; 
          

            if (diffUp < diffLw)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// This function returns the height of the slave element/family instance. 
        /// </summary>
        internal double GetHeight()
        {
            double mepWidth = 0;
            double mepHeight = 0;

            // Master and wall slit use the combined master height. A slab slit is measured from
            // the temporary box to the nearer slab level, and other types use the first MEP
            // element's cross size.
            if (PfVTypeDef == CutOuts.PfVType.Master)
            {
                mepHeight = this.MasterHeight;
            }
            else if (PfVTypeDef == CutOuts.PfVType.Slit && this.PfVHost == PfVHost.Slab)
            {
                try
                {
                    double lvlUpperSlabDist = this.LevelUpperSlab.ProjectElevation;
                    double minTempBbox = this.GetMiddlePointofTemporaryBoundingBox();
                    double maxTempBbox = this.GetMiddlePointofTemporaryBoundingBox();
                    double lvlLowerSlabDist = this.LevelLowerSlab.ProjectElevation;

                    // A box spanning the upper slab level, or centred nearer to it, is measured
                    // down from that level. Otherwise it is measured up from the lower slab level.
                    if ((tempBbox.Max.Z > LevelUpperSlab.ProjectElevation && LevelUpperSlab.ProjectElevation > tempBbox.Min.Z) || this.IsSlitCloserToUpperLevel())
                    {
                        mepHeight = LevelUpperSlab.ProjectElevation - tempBbox.Min.Z;
                    }
                    else if ((tempBbox.Min.Z < LevelLowerSlab.ProjectElevation && tempBbox.Max.Z > LevelLowerSlab.ProjectElevation) || !this.IsSlitCloserToUpperLevel())
                    {
                        mepHeight = tempBbox.Max.Z - LevelLowerSlab.ProjectElevation;
                    }
                }
                catch (System.Exception)
                {

                }

                

            }
            else if (PfVTypeDef == CutOuts.PfVType.Slit && this.PfVHost == PfVHost.Wall)
            {
                mepHeight = this.MasterHeight;
            }
            else
            {
                MEPTools.GetCrossSizeDimensions(MEPTools.MepElements[0], ref mepWidth, ref mepHeight);
            }

            return mepHeight;
        }

        internal double GetFittingThickness()
        {
            Line line = MEPTools.GetBaseLineForMEPElement(MEPTools.MepElements[0]);
            return line.Length;
        }
        
        /// <summary>
        /// Returns the middle height of the temporary bounding box. 
        /// </summary>
        internal double GetMiddlePointofTemporaryBoundingBox()
        {
            return (this.tempBbox.Max.Z + this.tempBbox.Min.Z) / 2;
        }

        /// <summary>
        /// This property calculates the width of a family instance. 
        /// </summary>
        internal double GetWidth()
        {
            double mepWidth = 0;
            double mepHeight = 0;

            if (PfVTypeDef == CutOuts.PfVType.Master)
            {
                mepWidth = this.MasterWidth;
            }
            else if (PfVTypeDef == CutOuts.PfVType.Slit && this.PfVHost == PfVHost.Slab)
            {
                // Slab slit width is the X extent of the temporary scaled box.
                mepWidth = tempBbox.Max.X - tempBbox.Min.X;
            }
            else if (PfVTypeDef == CutOuts.PfVType.Slit && this.PfVHost == PfVHost.Wall)
            {
                return this.MasterWidth;
            }
            else
            {
                MEPTools.GetCrossSizeDimensions(MEPTools.MepElements[0], ref mepWidth, ref mepHeight);
            }

            return mepWidth;
        }
        /// <summary>
        /// Returns a plane in which a slave element should be placed. 
        /// </summary>
        internal Plane GetPlane()
        {
            double xVector = WallTools.GetWallDirection.X;
            double yVector = WallTools.GetWallDirection.Y;

            XYZ basisX = new XYZ(xVector, yVector, 0).Normalize();

            // The plane origin is the bounding box Max. The basis follows the wall direction in
            // plan, with the second axis horizontal and perpendicular to it.
            return Plane.CreateByOriginAndBasis(BoundingBox.Max, basisX, XYZ.BasisZ.CrossProduct(basisX));
        }
        internal WallTools WallTools { get { return m_WallTools; } set { m_WallTools = value; } }
        internal MepTools MEPTools { get { return m_mepTools; } }

        internal Autodesk.Revit.DB.Solid ClashSolid { get { return m_Solid; } set { m_Solid = value; } }

        internal Autodesk.Revit.DB.BoundingBoxXYZ BoundingBox { get { return m_BoundingBox; } set { m_BoundingBox = value; } }
        internal CutOuts.PfVType PfVTypeDef { get { return pfvtypedef; } set { pfvtypedef = value; } }

        internal PfVHost PfVHost { get { return host; } set { host = value; } }

        public Level LevelLowerWall { get { return lowerLevelWall; } set { lowerLevelWall = value; } }

        public Level LevelUpperWall { get { return upperLevelWall; } set { upperLevelWall = value; } }

        public Level LevelLowerSlab { get { return lowerLevelSlab; } set { lowerLevelSlab = value; } }

        public Level LevelUpperSlab { get { return upperLevelSlab; } set { upperLevelSlab = value; } }

        public Level LevelLowerLabel { get { return lowerLevelLabel; } set { lowerLevelLabel = value; } }

        internal PfVShapeType ShapeType { get { return shapeType; } set { shapeType = value; } }
        #endregion
        #region Private Properties and Members
        private PfVShapeType shapeType = PfVShapeType.None;
        private PfVHost host = PfVHost.None;
        private Level lowerLevelWall;
        private Level upperLevelWall;
        private Level lowerLevelSlab;
        private Level upperLevelSlab;
        private Level lowerLevelLabel;
        private Solid m_Solid;
        private BoundingBoxXYZ m_BoundingBox;
        private WallTools m_WallTools;
        private MepTools m_mepTools;
        private CutOuts.PfVType pfvtypedef;
        #endregion

        /// <summary>
        /// Each instance owns its own WallTools, and its MepTools is built on that same WallTools.
        /// </summary>
        internal Intersection()
        {
            m_WallTools = new WallTools();
            m_mepTools = new MepTools(this.m_WallTools);
        }

        /// <summary>
        /// It calculates the master and slit thicknesses. 
        /// </summary>
        public double GetThickness()
        {
            // Wall masters and plain MEP cutouts on walls take the wall thickness. A slab slit
            // takes the Y extent of the temporary box.
            if (this.PfVHost == PfVHost.Wall && PfVTypeDef != CutOuts.PfVType.Slit)
            {
                return WallTools.GetWallThickness();
            }
            else if (this.PfVHost == PfVHost.Slab && PfVTypeDef == CutOuts.PfVType.Master)
            {
                //wall depth is deeper than slab depth. For master, we want the master family to cut behind the slab also.  
                return this.MasterDepth;
            }
            else if(PfVTypeDef == CutOuts.PfVType.Slit && this.PfVHost == PfVHost.Slab)
            {
                return tempBbox.Max.Y - tempBbox.Min.Y; 
            }
            else if (PfVTypeDef == CutOuts.PfVType.Slit && this.PfVHost == PfVHost.Wall)
            {
                return this.MasterDepth;
            }
            else
            {
                //mep objects
                return MEPTools.MepHeight;
            }
        }

        /// <summary>
        /// Gets the bounding box values for master cutouts around a grouping of elements.
        /// </summary>
        public BoundingBoxXYZ SetMasterBounds(Document doc, List<BoundingBoxXYZ> slaves)
        {
            List<XYZ> minVals = new List<XYZ>();
            List<XYZ> maxVals = new List<XYZ>();

            foreach (var item in slaves)
            {
                minVals.Add(item.Min);
                maxVals.Add(item.Max);
            }

            var maxBbox = UtilRvt.GetBoundingBoxForSelectedElements(doc, maxVals, minVals);

            MasterWidth = maxBbox.Max.X - maxBbox.Min.X;
            MasterHeight = maxBbox.Max.Z - maxBbox.Min.Z;

            if(PfVTypeDef == CutOuts.PfVType.Slit)
            {
                MasterDepth = maxBbox.Max.Y - maxBbox.Min.Y;

            }
            else
            {
                MasterDepth = maxBbox.Max.Y - maxBbox.Min.Y;
            }

            return maxBbox;
        }

        /// <summary>
        /// Calculates the insertion point, based on the intersected element. 
        /// </summary>
        public XYZ GetInsertionPoint(Document doc, Intersection intersection, Element el)
        {
            //insertion point
            XYZ pt11 = null;
            if (el != null)
            {
                var solid = UtilRvt.GetSolidFromElement(el);

                BoundingBoxXYZ bbIntersected = null;
                if (solid == null)
                {
                    bbIntersected = UtilRvt.GetBoundingBoxOfFitting(el).GetBoundingBox();
                }
                else
                {
                    bbIntersected = solid.GetBoundingBox();
                }


                XYZ point = UtilRvt.TransformPoint(bbIntersected.Max, bbIntersected.Transform, null);
                Line line = Line.CreateBound(UtilRvt.TransformPoint(bbIntersected.Min, bbIntersected.Transform, null), point);
                pt11 = new XYZ(line.Origin.X, line.Origin.Y, intersection.LevelLowerSlab.ProjectElevation);
            }
            else
            {
                //if no element provided do the following. (line:point to point)
                Element mPC = intersection.MEPTools.MepElements[0]; 
                Line line = intersection.MEPTools.GetBaseLineForMEPElement(mPC); 
                pt11 = new XYZ(line.Origin.X, line.Origin.Y, intersection.LevelLowerSlab.ProjectElevation);
            }

            return pt11;
        }

        /// <summary> 
        /// Gets the basepoint for wall slits and masters. Based on wall-base line and mep-base line.
        /// </summary>
        public XYZ GetInsertionPoint()
        {
            var line1 = WallTools.GetWallBaseLine();
            var line2 = MEPTools.GetBaseLineForMEPElement(MEPTools.MepElements[0]);

            IntersectionResultArray intersectionResultArr;

            var cut1 = new XYZ(line1.GetEndPoint(0).X, line1.GetEndPoint(0).Y, 0);
            var cut2 = new XYZ(line1.GetEndPoint(1).X, line1.GetEndPoint(1).Y, 0); ;

            var cur1 = new XYZ(line2.GetEndPoint(0).X, line2.GetEndPoint(0).Y, 0);
            var cur2 = new XYZ(line2.GetEndPoint(1).X, line2.GetEndPoint(1).Y, 0);

            var result = Line.CreateUnbound(cur1, cur2 - cur1).Intersect(Line.CreateUnbound(cut1, cut2 - cut1), out intersectionResultArr);
            var intersectionResult = intersectionResultArr.Cast<IntersectionResult>();
            
            return intersectionResult.ElementAt(0).XYZPoint;
        }

        /// <summary>
        /// Returns a new instance filled from the global settings. The current instance is not
        /// changed.
        /// </summary>
        public Intersection SetCutoutInformation(CutOuts.PfVType type, PfVHost host)
        {
            var instance = GlobalSettingsPfV.Instance;
            return new Intersection
            {
                PfVTypeDef = type,
                PfVHost = host,
                LevelLowerWall = instance.LevelLowerWall,
                LevelUpperWall = instance.LevelUpperWall,
                LevelLowerSlab = instance.LevelLowerSlab,
                LevelUpperSlab = instance.LevelUpperSlab,
                LevelLowerLabel = instance.LevelLowerLabel,
                MEPTools = { WorkonLinks = instance.IsMEPLinked }
            };

        }
    }

    /// <summary>
    /// Kind of element that hosts a cutout.
    /// </summary>
    public enum PfVHost
    {
        Wall,
        Slab,
        None
    }

    /// <summary>
    /// Cross-section shape of a cutout.
    /// </summary>
    public enum PfVShapeType
    {
        Circular,
        Rectangular,
        None
    }

    /// <summary>
    /// Whether slave elements come from links, the host model, or both.
    /// </summary>
    public enum SlaveElementType
    {
        LinkedElement,
        Element,
        Both
    }
}
