// Stand-in for AutoCAD Architecture's Autodesk.Aec.Arch.DatabaseServices: spaces (an outline at a location, with
// its area), mass elements and their styles.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Aec.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Profile = Autodesk.Aec.Geometry.Profile;

namespace Autodesk.Aec.Arch.DatabaseServices
{
    public enum SpaceGeometryType
    {
        Polyline = 0,
        Extrusion = 1,
        Polyface = 2
    }

    public enum SpaceProfileType
    {
        Base = 0,
        Border = 1,
        Net = 2
    }

    public class Space : Geo
    {
        internal List<Point2d> outline = new List<Point2d>();
        internal string name = "", description = "";
        internal double height = 2500;
        internal SpaceGeometryType geometryType = SpaceGeometryType.Extrusion;

        public Space() { }

        public string Name { get => name; set => name = value ?? ""; }
        public string Description { get => description; set => description = value ?? ""; }
        public double Height { get => height; set => height = value; }
        public SpaceGeometryType GeometryType { get => geometryType; set => geometryType = value; }

        /// <summary>The outline, relative to the location; one ring.</summary>
        public Profile BaseProfile
        {
            get => new Profile(outline);
            set => outline = value.Rings.FirstOrDefault() ?? new List<Point2d>();
        }

        public Profile GetProfile(SpaceProfileType type) => BaseProfile;

        /// <summary>The outline as a closed polyline in the drawing.</summary>
        public Curve BaseCurve
        {
            get
            {
                var pl = new Polyline { closed = true, elevation = location.Z, layerId = layerId };
                foreach (var p in outline) pl.vertices.Add(new Point2d(p.X + location.X, p.Y + location.Y));
                return pl;
            }
        }

        public double Area => new Polyline { closed = true, vertices = outline }.Area;
        public double NetArea => Area;
        public double Volume => Area * height;

        internal override Extents3d Extents()
        {
            var ext = ((Polyline)BaseCurve).Extents();
            if (!ext.IsEmpty) ext.AddPoint(ext.MaxPoint + new Vector3d(0, 0, height));
            return ext;
        }

        public override void Explode(DBObjectCollection entitySet) => entitySet.Add(BaseCurve);
    }

    public class SpaceStyle : DictionaryRecord { }

    public class DictionarySpaceStyle : Dictionary
    {
        public DictionarySpaceStyle(Database database) : base(database, "AEC_SPACE_STYLES", typeof(SpaceStyle)) { }
    }

    /// <summary>A mass element: a box of width, depth and height at its location.</summary>
    public class MassElement : Geo
    {
        internal double width = 1000, depth = 1000, height = 1000;

        public double Width { get => width; set => width = value; }
        public double Depth { get => depth; set => depth = value; }
        public double Height { get => height; set => height = value; }
        public double Area => width * depth;

        internal override Extents3d Extents() => new Extents3d(location, location + new Vector3d(width, depth, height));
    }

    public class MassElementStyle : DictionaryRecord { }

    public class DictionaryMassElementStyle : Dictionary
    {
        public DictionaryMassElementStyle(Database database) : base(database, "AEC_MASS_ELEM_STYLES", typeof(MassElementStyle)) { }
    }
}

namespace Autodesk.Aec.Arch.DatabaseServices
{
    public class WallStyle : DictionaryRecord { }
    public class DoorStyle : DictionaryRecord { }
    public class SlabStyle : DictionaryRecord { }
    public class WindowStyle : DictionaryRecord { }

    public class DictionaryWallStyle : Dictionary
    {
        public DictionaryWallStyle(Database database) : base(database, "AEC_WALL_STYLES", typeof(WallStyle)) { }
    }

    public class DictionaryDoorStyle : Dictionary
    {
        public DictionaryDoorStyle(Database database) : base(database, "AEC_DOOR_STYLES", typeof(DoorStyle)) { }
    }

    public class DictionarySlabStyle : Dictionary
    {
        public DictionarySlabStyle(Database database) : base(database, "AEC_SLAB_STYLES", typeof(SlabStyle)) { }
    }

    public class DictionaryWindowStyle : Dictionary
    {
        public DictionaryWindowStyle(Database database) : base(database, "AEC_WINDOW_STYLES", typeof(WindowStyle)) { }
    }
}
