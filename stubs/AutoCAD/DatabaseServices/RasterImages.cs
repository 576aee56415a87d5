// Stand-in for AutoCAD's raster images: an image definition (the file, its pixel size and resolution, kept in the
// drawing's ACAD_IMAGE_DICT dictionary) and image entities placed by an orientation in the drawing.
using System;
using System.Drawing;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class RasterImageDef : DBObject
    {
        const string DictionaryKey = "ACAD_IMAGE_DICT";
        internal string sourceFileName = "";
        internal int widthPixels, heightPixels;
        internal double mmPerPixelX, mmPerPixelY;

        public string SourceFileName { get => sourceFileName; set => sourceFileName = value ?? ""; }
        public bool IsLoaded => widthPixels > 0;
        public Vector2d Size => new Vector2d(widthPixels, heightPixels);
        public Vector2d ResolutionMMPerPixel => new Vector2d(mmPerPixelX, mmPerPixelY);

        /// <summary>Reads the image's size and resolution from its file.</summary>
        public void Load()
        {
            try
            {
                using (var image = Image.FromFile(sourceFileName))
                {
                    widthPixels = image.Width;
                    heightPixels = image.Height;
                    mmPerPixelX = 25.4 / (image.HorizontalResolution > 0 ? image.HorizontalResolution : 96);
                    mmPerPixelY = 25.4 / (image.VerticalResolution > 0 ? image.VerticalResolution : 96);
                }
            }
            catch (System.Exception e) when (!(e is Runtime.Exception))
            {
                throw new Runtime.Exception(ErrorStatus.FileNotFound, "cannot load image " + sourceFileName + ": " + e.Message);
            }
        }

        public static ObjectId GetImageDictionary(Database database)
        {
            var nod = (DBDictionary)database.Find(database.NamedObjectsDictionaryId.Value);
            return nod.Contains(DictionaryKey) ? nod.GetAt(DictionaryKey) : ObjectId.Null;
        }

        public static ObjectId CreateImageDictionary(Database database)
        {
            var id = GetImageDictionary(database);
            if (!id.IsNull) return id;
            return ((DBDictionary)database.Find(database.NamedObjectsDictionaryId.Value)).SetAt(DictionaryKey, new DBDictionary());
        }
    }

    /// <summary>An image placed at an origin, its bottom and left edges given by the orientation's axes.</summary>
    public class RasterImage : Entity
    {
        internal ObjectId imageDefId;
        internal Point3d origin;
        internal Vector3d u = new Vector3d(1, 0, 0), v = new Vector3d(0, 1, 0);
        internal double rotation;

        public ObjectId ImageDefId { get => imageDefId; set => imageDefId = value; }
        public double Rotation { get => rotation; set => rotation = value; }

        public CoordinateSystem3d Orientation
        {
            get => new CoordinateSystem3d(origin, u, v);
            set { origin = value.Origin; u = value.Xaxis; v = value.Yaxis; }
        }

        RasterImageDef Definition => imageDefId.IsNull ? null : imageDefId.Database.Find(imageDefId.Value) as RasterImageDef;
        public double ImageWidth => Definition?.widthPixels ?? 0;
        public double ImageHeight => Definition?.heightPixels ?? 0;

        /// <summary>Reactors keep images and definitions in step in AutoCAD; the stand-in needs none.</summary>
        public static void EnableReactors(bool enable) { }

        public void AssociateRasterDef(RasterImageDef imageDef) => imageDefId = imageDef.ObjectId;

        internal override Extents3d Extents() => new Extents3d(origin, origin + u + v);

        /// <summary>
        /// This override makes no open-for-write check, while AutoCAD throws eNotOpenForWrite when
        /// TransformBy is called on an entity opened for read.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            var o = transform.Apply(origin);
            u = transform.Apply(origin + u) - o;
            v = transform.Apply(origin + v) - o;
            origin = o;
        }
    }
}
