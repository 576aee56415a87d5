// Stand-in for AutoCAD's entities: layer, linetype, colour, lineweight, transparency, extents and transformation,
// for the entity kinds the plug-ins use (circle, texts, block references, 3D polyline, solid, dimension ...).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Fewer weights are listed than in AutoCAD, which also has values such as 15, 20, 53, 90, 106,
    /// 120, 140, 158, 200 and 211.
    /// </summary>
    public enum LineWeight
    {
        ByLayer = -1,
        ByBlock = -2,
        ByLineWeightDefault = -3,
        LineWeight000 = 0,
        LineWeight005 = 5,
        LineWeight009 = 9,
        LineWeight013 = 13,
        LineWeight018 = 18,
        LineWeight025 = 25,
        LineWeight030 = 30,
        LineWeight035 = 35,
        LineWeight040 = 40,
        LineWeight050 = 50,
        LineWeight060 = 60,
        LineWeight070 = 70,
        LineWeight080 = 80,
        LineWeight100 = 100
    }

    public struct Extents3d
    {
        bool set;
        Point3d min, max;

        public Extents3d(Point3d min, Point3d max) : this() { AddPoint(min); AddPoint(max); }

        public Point3d MinPoint => min;
        public Point3d MaxPoint => max;

        public void AddPoint(Point3d p)
        {
            if (!set) { min = max = p; set = true; return; }
            min = new Point3d(Math.Min(min.X, p.X), Math.Min(min.Y, p.Y), Math.Min(min.Z, p.Z));
            max = new Point3d(Math.Max(max.X, p.X), Math.Max(max.Y, p.Y), Math.Max(max.Z, p.Z));
        }

        public void AddExtents(Extents3d other)
        {
            if (!other.set) return;
            AddPoint(other.min);
            AddPoint(other.max);
        }

        internal bool IsEmpty => !set;
    }

    public abstract class Entity : DBObject
    {
        internal ObjectId layerId, linetypeId;
        internal short colorIndex = 256;
        internal LineWeight lineWeight = LineWeight.ByLayer;
        internal Transparency transparency = new Transparency(TransparencyMethod.ByLayer);
        internal string material = "ByLayer";
        [NonSerialized] bool highlighted;

        /// <summary>Layer and linetype default to the current layer and ByLayer when the entity joins a database.</summary>
        public void SetDatabaseDefaults(Database database)
        {
            if (layerId.IsNull) layerId = database.Clayer;
            if (linetypeId.IsNull) linetypeId = Table<LinetypeTable>(database, database.LinetypeTableId).Lookup("ByLayer")?.ObjectId ?? ObjectId.Null;
        }

        static T Table<T>(Database database, ObjectId id) where T : SymbolTable => (T)database.Find(id.Value);
        Database OwnDb => db ?? HostApplicationServices.WorkingDatabase;

        public ObjectId LayerId { get => layerId; set => layerId = value; }

        public string Layer
        {
            get => layerId.IsNull ? "" : ((SymbolTableRecord)layerId.Database.Find(layerId.Value)).Name;
            set => layerId = Table<LayerTable>(OwnDb, OwnDb.LayerTableId)[value];
        }

        public ObjectId LinetypeId { get => linetypeId; set => linetypeId = value; }

        public string Linetype
        {
            get => linetypeId.IsNull ? "" : ((SymbolTableRecord)linetypeId.Database.Find(linetypeId.Value)).Name;
            set => linetypeId = Table<LinetypeTable>(OwnDb, OwnDb.LinetypeTableId)[value];
        }

        public int ColorIndex
        {
            get => colorIndex;
            set => colorIndex = Color.FromColorIndex(ColorMethod.ByAci, (short)value).ColorIndex;
        }

        public Color Color
        {
            get => Color.FromColorIndex(ColorMethod.ByAci, colorIndex);
            // Only the colour index is kept, so a true colour loses its RGB value, unlike AutoCAD,
            // which stores the full colour.
            set => colorIndex = value.ColorIndex;
        }

        public LineWeight LineWeight { get => lineWeight; set => lineWeight = value; }
        public Transparency Transparency { get => transparency; set => transparency = value; }
        public string Material { get => material; set => material = value; }

        /// <summary>Throws when the entity has no extents.</summary>
        public Extents3d GeometricExtents
        {
            get
            {
                var ext = Extents();
                if (ext.IsEmpty) throw new Runtime.Exception(ErrorStatus.NotApplicable, "entity has no extents");
                return ext;
            }
        }

        internal virtual Extents3d Extents() => new Extents3d();

        /// <summary>
        /// Entities without an override here, such as hatches, leaders, dimensions, solids and
        /// surfaces, keep their geometry, unlike AutoCAD, which transforms every entity.
        /// </summary>
        public virtual void TransformBy(Matrix3d transform) { }

        /// <summary>The simpler entities this one is made of; none for a basic entity.</summary>
        public virtual void Explode(DBObjectCollection entitySet) { }

        /// <summary>
        /// Gives only the lowest corner of the extents, unlike AutoCAD, where each entity gives its
        /// own stretch points (a line its two ends, for example).
        /// </summary>
        public virtual void GetStretchPoints(Point3dCollection stretchPoints)
        {
            var ext = Extents();
            if (!ext.IsEmpty) stretchPoints.Add(ext.MinPoint);
        }

        /// <summary>Layer and linetype of the working drawing.</summary>
        public void SetDatabaseDefaults() => SetDatabaseDefaults(HostApplicationServices.WorkingDatabase);

        public bool IsHighlighted => highlighted;
        public void Highlight() => highlighted = true;
        public void Unhighlight() => highlighted = false;
    }

    public abstract class Curve : Entity
    {
        public virtual Point3d StartPoint { get; set; }
        public virtual Point3d EndPoint { get; set; }
        public virtual bool Closed { get => false; set => throw new Runtime.Exception(ErrorStatus.NotApplicable, GetType().Name + " cannot be closed"); }
        /// <summary>
        /// Every curve here runs from 0 to 1, and GetPointAtParameter gives only the start or end
        /// point; in AutoCAD a circle runs from 0 to 2π and points between are found along the
        /// curve.
        /// </summary>
        public virtual double StartParam => 0;
        public virtual double EndParam => 1;
        public virtual Point3d GetPointAtParameter(double value) => value <= 0 ? StartPoint : EndPoint;
        public virtual Point3d GetClosestPointTo(Point3d givenPoint, bool extend) => throw new Runtime.Exception(ErrorStatus.NotApplicable, "not supported for " + GetType().Name);
        public virtual double GetParameterAtPoint(Point3d point) => throw new Runtime.Exception(ErrorStatus.NotApplicable, "not supported for " + GetType().Name);
    }

    public class Circle : Curve
    {
        internal Point3d center;
        internal Vector3d normal = new Vector3d(0, 0, 1);
        internal double radius;

        public Circle() { }
        public Circle(Point3d center, Vector3d normal, double radius) { this.center = center; this.normal = normal; this.radius = radius; }

        public Point3d Center { get => center; set => center = value; }
        public Vector3d Normal { get => normal; set => normal = value; }
        public double Radius { get => radius; set => radius = value; }

        /// <summary>
        /// The box ignores the normal and has no depth, unlike AutoCAD, where a tilted circle's
        /// extents leave the XY plane.
        /// </summary>
        internal override Extents3d Extents() =>
            new Extents3d(center + new Vector3d(-radius, -radius, 0), center + new Vector3d(radius, radius, 0));

        public override void TransformBy(Matrix3d transform)
        {
            center = transform.Apply(center);
            radius *= transform.ScaleFactor;
        }
    }

    /// <summary>
    /// Closed is not overridden, so setting it throws, unlike AutoCAD's Polyline3d, which can be
    /// closed.
    /// </summary>
    public class Polyline3d : Curve
    {
        internal List<Point3d> vertices = new List<Point3d>();

        public override Point3d StartPoint { get => vertices.FirstOrDefault(); set => Set(0, value); }
        public override Point3d EndPoint { get => vertices.LastOrDefault(); set => Set(Math.Max(vertices.Count - 1, 0), value); }

        void Set(int i, Point3d p)
        {
            if (vertices.Count == 0) vertices.Add(p); else vertices[i] = p;
        }

        internal override Extents3d Extents()
        {
            var ext = new Extents3d();
            foreach (var p in vertices) ext.AddPoint(p);
            return ext;
        }

        public override void TransformBy(Matrix3d transform) => vertices = vertices.Select(transform.Apply).ToList();

        /// <summary>Parameter i lies at vertex i; the derivative is the direction of the segment the parameter falls in.</summary>
        public Vector3d GetFirstDerivative(double value)
        {
            int i = Math.Max(0, Math.Min((int)Math.Floor(value), vertices.Count - 2));
            return vertices[i + 1] - vertices[i];
        }

        /// <summary>One line per segment.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            // Each line takes only the layer; in AutoCAD exploded lines also keep colour, linetype
            // and other properties.
            for (int i = 0; i + 1 < vertices.Count; i++) entitySet.Add(new Line(vertices[i], vertices[i + 1]) { layerId = layerId });
        }
    }

    public class Leader : Curve { }

    public enum TextHorizontalMode
    {
        TextLeft = 0,
        TextCenter = 1,
        TextRight = 2,
        TextAlign = 3,
        TextMid = 4,
        TextFit = 5
    }

    public enum TextVerticalMode
    {
        TextBase = 0,
        TextBottom = 1,
        TextVerticalMid = 2,
        TextTop = 3
    }

    public class DBText : Entity
    {
        internal Point3d position, alignmentPoint;
        internal double height = 2.5;
        internal string textString = "";
        internal ObjectId textStyleId;
        internal TextHorizontalMode horizontalMode;
        internal TextVerticalMode verticalMode;

        public Point3d Position { get => position; set => position = value; }
        public Point3d AlignmentPoint { get => alignmentPoint; set => alignmentPoint = value; }
        public double Height { get => height; set => height = value; }
        public string TextString { get => textString; set => textString = value ?? ""; }
        public ObjectId TextStyleId { get => textStyleId; set => textStyleId = value; }
        public TextHorizontalMode HorizontalMode { get => horizontalMode; set => horizontalMode = value; }
        public TextVerticalMode VerticalMode { get => verticalMode; set => verticalMode = value; }

        /// <summary>A box of the text's height and 0.6 height per character, placed by its alignment.</summary>
        internal override Extents3d Extents()
        {
            // AutoCAD measures with the text style's font, so its extents differ from this
            // estimate.
            double w = height * 0.6 * textString.Length;
            bool left = horizontalMode == TextHorizontalMode.TextLeft && verticalMode == TextVerticalMode.TextBase;
            Point3d p = left ? position : alignmentPoint;
            double x = left || horizontalMode == TextHorizontalMode.TextLeft ? p.X : horizontalMode == TextHorizontalMode.TextRight ? p.X - w : p.X - w / 2;
            double y = verticalMode == TextVerticalMode.TextTop ? p.Y - height : verticalMode == TextVerticalMode.TextVerticalMid ? p.Y - height / 2 : p.Y;
            return new Extents3d(new Point3d(x, y, p.Z), new Point3d(x + w, y + height, p.Z));
        }

        public override void TransformBy(Matrix3d transform)
        {
            position = transform.Apply(position);
            alignmentPoint = transform.Apply(alignmentPoint);
            height *= transform.ScaleFactor;
        }
    }

    /// <summary>
    /// No extents are defined, so GeometricExtents always throws for MText, unlike AutoCAD.
    /// </summary>
    public class MText : Entity
    {
        internal Point3d location;
        internal double textHeight = 2.5;
        internal string contents = "";

        public Point3d Location { get => location; set => location = value; }
        public double TextHeight { get => textHeight; set => textHeight = value; }
        /// <summary>The text with its formatting codes (\P, \H2;, {\C1;...}).</summary>
        public string Contents { get => contents; set => contents = value ?? ""; }

        public override void TransformBy(Matrix3d transform)
        {
            location = transform.Apply(location);
            textHeight *= transform.ScaleFactor;
        }
    }

    public class BlockReference : Entity
    {
        internal Point3d position;
        internal ObjectId blockTableRecordId;
        internal Scale3d scaleFactors = new Scale3d(1);
        internal double rotation;
        internal List<ObjectId> attributes = new List<ObjectId>();

        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            this.position = position;
            blockTableRecordId = blockTableRecord;
        }

        public Point3d Position { get => position; set => position = value; }
        public ObjectId BlockTableRecord { get => blockTableRecordId; set => blockTableRecordId = value; }
        public Scale3d ScaleFactors { get => scaleFactors; set => scaleFactors = value; }
        public double Rotation { get => rotation; set => rotation = value; }
        public AttributeCollection AttributeCollection => new AttributeCollection(this);
        public string Name => Definition?.Name ?? "";

        BlockTableRecord Definition => blockTableRecordId.IsNull ? null : blockTableRecordId.Database.Find(blockTableRecordId.Value) as BlockTableRecord;

        /// <summary>The extents of the block's entities, scaled and moved to the insertion point.</summary>
        internal override Extents3d Extents()
        {
            var ext = new Extents3d();
            var def = Definition;
            if (def == null) return ext;
            foreach (var e in def.Entities)
            {
                var inner = e.Extents();
                if (inner.IsEmpty) continue;
                ext.AddPoint(Place(inner.MinPoint));
                ext.AddPoint(Place(inner.MaxPoint));
            }
            return ext;
        }

        /// <summary>Copies of the block's entities, placed as the reference shows them.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            var def = Definition;
            if (def == null) return;
            foreach (var e in def.Entities)
            {
                var copy = (Entity)e.Clone();
                // Only the insertion point is applied, not the scale or rotation, unlike AutoCAD,
                // which applies the full block transform.
                copy.TransformBy(Matrix3d.Displacement(position.GetAsVector()));
                entitySet.Add(copy);
            }
        }

        public override void GetStretchPoints(Point3dCollection stretchPoints) => stretchPoints.Add(position);

        Point3d Place(Point3d p) => new Point3d(position.X + p.X * scaleFactors.X, position.Y + p.Y * scaleFactors.Y, position.Z + p.Z * scaleFactors.Z);

        public override void TransformBy(Matrix3d transform)
        {
            position = transform.Apply(position);
            double f = transform.ScaleFactor;
            scaleFactors = new Scale3d(scaleFactors.X * f, scaleFactors.Y * f, scaleFactors.Z * f);
        }
    }

    public class Table : BlockReference
    {
        public Table() : base(Point3d.Origin, ObjectId.Null) { }
    }

    public class Hatch : Entity { }

    public abstract class Dimension : Entity
    {
        internal ObjectId dimensionStyle;

        public ObjectId DimensionStyle { get => dimensionStyle; set => dimensionStyle = value; }

        /// <summary>Takes the style's settings as the dimension's own.</summary>
        public void SetDimstyleData(DimStyleTableRecord style) => dimensionStyle = style.ObjectId;
    }

    public enum SweepOptionsAlignOption
    {
        NoAlignment = 0,
        AlignSweepEntityToPath = 1,
        TranslateSweepEntityToPath = 2,
        TranslatePathToSweepEntity = 3
    }

    public class SweepOptions
    {
        internal SweepOptionsAlignOption align;
        internal Point3d basePoint;
        internal bool bank;
    }

    public class SweepOptionsBuilder
    {
        public SweepOptionsAlignOption Align { get; set; }
        public Point3d BasePoint { get; set; }
        public bool Bank { get; set; }
        public SweepOptions ToSweepOptions() => new SweepOptions { align = Align, basePoint = BasePoint, bank = Bank };
    }

    /// <summary>A surface swept from a profile along a direction: it fills the profile's extents moved along it.</summary>
    public class ExtrudedSurface : Entity
    {
        internal Point3d min, max;
        internal bool hasBody;

        /// <summary>
        /// The sweep options are ignored and only a bounding box is kept, unlike AutoCAD, which
        /// builds the surface.
        /// </summary>
        public void CreateExtrudedSurface(Entity sweepEntity, Vector3d directionVec, SweepOptions sweepOptions)
        {
            var profile = sweepEntity.Extents();
            if (profile.IsEmpty || directionVec.Length == 0) throw new Runtime.Exception(ErrorStatus.InvalidInput, "profile has no extent or direction is zero");
            var ext = profile;
            ext.AddPoint(profile.MinPoint + directionVec);
            ext.AddPoint(profile.MaxPoint + directionVec);
            min = ext.MinPoint;
            max = ext.MaxPoint;
            hasBody = true;
        }

        internal override Extents3d Extents() => hasBody ? new Extents3d(min, max) : new Extents3d();
    }

    public class Solid3d : Entity
    {
        internal Point3d min, max;
        internal bool hasBody;

        /// <summary>Sweeps the profile along the path: the body fills the path's extents grown by the profile's size.</summary>
        public void CreateSweptSolid(Entity sweepEntity, Entity pathEntity, SweepOptions sweepOptions)
        {
            var path = pathEntity.Extents();
            var profile = sweepEntity.Extents();
            if (path.IsEmpty || profile.IsEmpty) throw new Runtime.Exception(ErrorStatus.InvalidInput, "profile or path has no extent");
            double r = Math.Max(profile.MaxPoint.X - profile.MinPoint.X, profile.MaxPoint.Y - profile.MinPoint.Y) / 2;
            min = path.MinPoint + new Vector3d(-r, -r, -r);
            max = path.MaxPoint + new Vector3d(r, r, r);
            hasBody = true;
        }

        internal override Extents3d Extents() => hasBody ? new Extents3d(min, max) : new Extents3d();
    }
}
