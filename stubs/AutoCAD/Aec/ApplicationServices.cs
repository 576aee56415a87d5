// Stand-in for AutoCAD Architecture's Autodesk.Aec.ApplicationServices: the drawing setup (units, scale) and
// cloning of styles and definitions between drawings.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Aec
{
    public enum BuiltInUnit
    {
        Inch = 1,
        Foot = 2,
        Millimeter = 4,
        Centimeter = 5,
        Meter = 6,
        Decimeter = 14
    }
}

namespace Autodesk.Aec.ApplicationServices
{
    /// <summary>The drawing setup of a database, kept in its named-objects dictionary; the linear unit follows the drawing's insertion units.</summary>
    public class DrawingSetupVariables : DBObject
    {
        const string Key = "AEC_VARS_DWG_SETUP";
        internal double dwgScale = 100, textHeight = 2.5;
        internal string layerStandard = "";

        /// <summary>The id of the drawing's setup; null when it has none and none is to be created.</summary>
        public static ObjectId GetInstance(Database database, bool createIfNotExist)
        {
            var nod = (DBDictionary)database.Find(database.NamedObjectsDictionaryId.Value);
            if (nod.Contains(Key)) return nod.GetAt(Key);
            return createIfNotExist ? nod.SetAt(Key, new DrawingSetupVariables()) : ObjectId.Null;
        }

        public BuiltInUnit LinearUnit
        {
            get
            {
                switch (Database.Insunits)
                {
                    case UnitsValue.Inches: return BuiltInUnit.Inch;
                    case UnitsValue.Feet: return BuiltInUnit.Foot;
                    case UnitsValue.Centimeters: return BuiltInUnit.Centimeter;
                    case UnitsValue.Decimeters: return BuiltInUnit.Decimeter;
                    case UnitsValue.Meters: return BuiltInUnit.Meter;
                    default: return BuiltInUnit.Millimeter;
                }
            }
        }

        public double DwgScale { get => dwgScale; set => dwgScale = value; }
        public double TextHeight { get => textHeight; set => textHeight = value; }
        public string LayerStandard { get => layerStandard; set => layerStandard = value ?? ""; }
    }
}

namespace Autodesk.Aec.ApplicationServices.Utility
{
    public enum DictionaryRecordMergeBehavior
    {
        Preserve = 0,
        OverwriteExisting = 1,
        ReplaceAll = 2
    }

    /// <summary>Copies dictionary records (styles, definitions) into another drawing's dictionary of their kind.</summary>
    public class CloningHelper
    {
        public DictionaryRecordMergeBehavior MergeType { get; set; }

        /// <summary>
        /// In this stub cloneReferences is ignored and ReplaceAll clones like OverwriteExisting,
        /// both mapping to DuplicateRecordCloning.Replace; in the Aec library cloneReferences
        /// decides whether objects the records refer to are cloned too.
        /// </summary>
        public void Clone(Database source, Database destination, ObjectIdCollection sourceIds, Type recordType, bool cloneReferences)
        {
            var dict = (Aec.DatabaseServices.Dictionary)Activator.CreateInstance(DictionaryType(recordType), destination);
            var cloning = MergeType == DictionaryRecordMergeBehavior.Preserve ? DuplicateRecordCloning.Ignore : DuplicateRecordCloning.Replace;
            var ids = new ObjectIdCollection();
            foreach (ObjectId id in sourceIds) if (!id.IsNull && id.Database == source) ids.Add(id);
            destination.WblockCloneObjects(ids, dict.DictionaryId, new IdMapping(), cloning, false);
        }

        static Type DictionaryType(Type recordType)
        {
            foreach (var t in typeof(CloningHelper).Assembly.GetTypes())
                if (t.IsSubclassOf(typeof(Aec.DatabaseServices.Dictionary)) && !t.IsAbstract && t.GetConstructor(new[] { typeof(Database) }) != null
                    && ((Aec.DatabaseServices.Dictionary)Activator.CreateInstance(t, new Database(false, true))).RecordType == recordType)
                    return t;
            throw new ArgumentException("no dictionary holds " + recordType);
        }
    }
}
