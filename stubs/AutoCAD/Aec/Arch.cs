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

    public enum SpaceOpeningType
    {
        Opening = 0,
        Door = 1,
        Window = 2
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
        // openings of the surfaces: surface index, name, type and sizes
        internal List<int> openingSurfaces = new List<int>();
        internal List<string> openingNames = new List<string>();
        internal List<SpaceOpeningType> openingTypes = new List<SpaceOpeningType>();
        internal List<double> openingSizes = new List<double>();

        public Space() { }

        public string Name { get => name; set => name = value ?? ""; }
        public string Description { get => description; set => description = value ?? ""; }
        public double Height { get => height; set => height = value; }
        public SpaceGeometryType GeometryType { get => geometryType; set => geometryType = value; }

        /// <summary>The outline, relative to the location; one ring.</summary>
        public Profile BaseProfile
        {
            // The space keeps only the first ring of the given profile, so any further rings
            // (holes) are dropped here, while AutoCAD Architecture keeps the whole profile.
            get => new Profile(outline);
            set => outline = value.Rings.FirstOrDefault() ?? new List<Point2d>();
        }

        /// <summary>
        /// This stub ignores the type and always returns the base profile, unlike AutoCAD
        /// Architecture, which returns the profile of the requested kind.
        /// </summary>
        public Profile GetProfile(SpaceProfileType type) => BaseProfile;

        /// <summary>A surface (wall side) per edge of the outline.</summary>
        public SpaceSurfaceCollection Surfaces
        {
            get
            {
                var c = new SpaceSurfaceCollection();
                for (int i = 0; i < outline.Count && outline.Count > 1; i++) c.Add(new SpaceSurface(this, i));
                return c;
            }
        }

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

    public class SpaceSurfaceCollection : List<SpaceSurface> { }

    public class SpaceSurface
    {
        readonly Space space;
        readonly int index;
        internal SpaceSurface(Space space, int index) { this.space = space; this.index = index; }

        Point2d Start => space.outline[index];
        Point2d End => space.outline[(index + 1) % space.outline.Count];

        /// <summary>Whether the point (relative to the space's location) lies on the surface within the tolerance.</summary>
        public bool IsOn(Point2d point, Tolerance tolerance) => new LineSegment2d(Start, End).GetDistanceTo(point) <= tolerance.EqualPoint;

        public SpaceSurfaceComponentCollection Components => new SpaceSurfaceComponentCollection(space, index);
    }

    /// <summary>The openings of one surface; Add stores a new one with the space.</summary>
    public class SpaceSurfaceComponentCollection : IEnumerable<SpaceSurfaceComponent>
    {
        readonly Space space;
        readonly int surface;
        internal SpaceSurfaceComponentCollection(Space space, int surface) { this.space = space; this.surface = surface; }

        public int Count => space.openingSurfaces.Count(s => s == surface);

        public void Add(SpaceSurfaceComponent component)
        {
            space.openingSurfaces.Add(surface);
            space.openingNames.Add(component.Name);
            space.openingTypes.Add(component.OpeningType);
            space.openingSizes.AddRange(new[] { component.Width, component.Height, component.BaseHeight, component.StartOffset });
        }

        public IEnumerator<SpaceSurfaceComponent> GetEnumerator()
        {
            for (int i = 0; i < space.openingSurfaces.Count; i++)
                if (space.openingSurfaces[i] == surface)
                    yield return new SpaceSurfaceComponent
                    {
                        Name = space.openingNames[i], OpeningType = space.openingTypes[i], Width = space.openingSizes[4 * i],
                        Height = space.openingSizes[4 * i + 1], BaseHeight = space.openingSizes[4 * i + 2], StartOffset = space.openingSizes[4 * i + 3]
                    };
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>An opening (window, door) in a space surface: offset along the surface, width, height above the base.</summary>
    public class SpaceSurfaceComponent
    {
        public string Name { get; set; } = "";
        public SpaceOpeningType OpeningType { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double BaseHeight { get; set; }
        public double StartOffset { get; set; }
        /// <summary>
        /// Both standard setters do nothing in this stub, unlike AutoCAD Architecture, which
        /// applies the drawing's standard settings (and, for the second, the standard style when
        /// setStyle is true).
        /// </summary>
        public void SetToStandard(Database database) { }
        public void SetStyleStandard(Database database, bool setStyle) { }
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

    /// <summary>A straight wall from its start to its end point, of a width and height.</summary>
    public class Wall : Geo
    {
        internal Point3d start, end;
        internal Vector3d normal = new Vector3d(0, 0, 1);
        internal double width = 200, baseHeight = 2500, cleanupRadius;

        public Wall() { }

        public Vector3d Normal { get => normal; set => normal = value; }
        public double InstanceWidth { get => width; set => width = value; }
        public double BaseHeight { get => baseHeight; set => baseHeight = value; }
        public double CleanupRadius { get => cleanupRadius; set => cleanupRadius = value; }
        public Point3d StartPoint => start;
        public Point3d EndPoint => end;
        public double Length => (end - start).Length;

        public void Set(Point3d startPoint, Point3d endPoint, Vector3d normal)
        {
            start = startPoint;
            end = endPoint;
            this.normal = normal;
            location = startPoint;
        }

        /// <summary>Puts the wall on the drawing's current layer.</summary>
        public void SetDefaultLayer() => layerId = (Database ?? HostApplicationServices.WorkingDatabase).Clayer;

        internal override Extents3d Extents()
        {
            var ext = new Extents3d(start, end);
            ext.AddPoint(end + new Vector3d(0, 0, baseHeight));
            return ext;
        }
    }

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
