/*
 * Carries one flow segment's point list, system name, material, nominal diameter and level name;
 * all but the diameter can be set only within this assembly.
 */
using JalriTix.Mathematics.GeoLib;

namespace JalriTix.Cad.IFC
{
    public partial class FlowSegmentObject
    {
        public Point3DCollection Points
        {
            get;
            internal set;
        }

        public string Systemname
        {
            get;
            internal set;
        }

        public string Material
        {
            get;
            internal set;
        }

        public double NominalDiameter { set; get; }

        public string LevelName 
        {
            get;
            internal set;
        }
    }
}
