// Stand-in for AutoCAD's deep cloning between databases (WblockCloneObjects) and external references.
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DuplicateRecordCloning
    {
        NotApplicable = 0,
        Ignore = 1,
        Replace = 2,
        XrefMangleName = 3,
        MangleName = 4
    }

    public partial class Database
    {
        /// <summary>
        /// Copies the objects (from their own database) into owner in this one, with what they refer to:
        /// a block record brings its entities, an entity its layer, linetype, style or block. Records whose
        /// name exists here are kept (Ignore) or get the source's contents (Replace).
        /// </summary>
        public void WblockCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation)
        {
            // Here deferTranslation is ignored and each reference is translated during the copy.
            // Also, only Replace differs from Ignore when a record of the same name exists. In
            // AutoCAD, MangleName and XrefMangleName instead bring the record in under a changed
            // name.
            foreach (ObjectId source in identifiers) Clone(source, id, mapping, cloning);
        }

        ObjectId Clone(ObjectId sourceId, ObjectId ownerId, IdMapping mapping, DuplicateRecordCloning cloning)
        {
            if (sourceId.IsNull) return ObjectId.Null;
            if (mapping.Map.TryGetValue(sourceId, out var done)) return done;
            var source = sourceId.Database.Find(sourceId.Value);
            var owner = Find(ownerId.Value);
            if (source is SymbolTableRecord record)
            {
                var table = owner as SymbolTable ?? TableLike(record);
                var existing = (SymbolTableRecord)table.Lookup(record.Name);
                if (existing != null)
                {
                    mapping.Map[sourceId] = existing.ObjectId;
                    if (cloning == DuplicateRecordCloning.Replace && existing is BlockTableRecord target)
                    {
                        foreach (var e in target.Entities.ToList()) e.erased = true;
                        target.entities.Clear();
                        foreach (var e in ((BlockTableRecord)source).Entities) Clone(e.ObjectId, target.ObjectId, mapping, cloning);
                    }
                    return existing.ObjectId;
                }
                var copy = (SymbolTableRecord)record.Clone();
                if (copy is BlockTableRecord block) block.entities.Clear();
                var newId = table.Add(copy);
                mapping.Map[sourceId] = newId;
                Remap(copy, mapping, cloning);
                if (source is BlockTableRecord sourceBlock)
                    foreach (var e in sourceBlock.Entities) Clone(e.ObjectId, newId, mapping, cloning);
                return newId;
            }
            if (owner is DBDictionary dict && source is Aec.DatabaseServices.DictionaryRecord named)
            {
                // AEC styles and definitions join their dictionary under their name; a name there is kept unless Replace
                if (dict.Contains(named.Name) && cloning != DuplicateRecordCloning.Replace) return mapping.Map[sourceId] = dict.GetAt(named.Name);
                var copy = (DBObject)source.Clone();
                mapping.Map[sourceId] = dict.SetAt(named.Name, copy);
                Remap(copy, mapping, cloning);
                return copy.ObjectId;
            }
            var clone = (DBObject)source.Clone();
            ObjectId cloneId;
            if (owner is BlockTableRecord space && clone is Entity entity) cloneId = space.AppendEntity(entity);
            else cloneId = AddObject(clone, ownerId);
            mapping.Map[sourceId] = cloneId;
            Remap(clone, mapping, cloning);
            return cloneId;
        }

        SymbolTable TableLike(SymbolTableRecord record) =>
            Objects.OfType<SymbolTable>().First(t => t.GetType().Name == record.GetType().Name.Replace("Record", ""));

        /// <summary>Points the clone's references at this database's copies of what they name.</summary>
        void Remap(DBObject clone, IdMapping mapping, DuplicateRecordCloning cloning)
        {
            foreach (var f in DrawingFile.Fields(clone.GetType()))
            {
                if (f.FieldType != typeof(ObjectId) || f.Name == "ownerId") continue;
                var id = (ObjectId)f.GetValue(clone);
                if (id.IsNull || id.Database == this) continue;
                var target = id.Database.Find(id.Value);
                f.SetValue(clone, target is SymbolTableRecord ? Clone(id, ObjectId.Null, mapping, DuplicateRecordCloning.Ignore) : ObjectId.Null);
            }
        }

        /// <summary>Adds a block record that refers to another drawing.</summary>
        public ObjectId AttachXref(string fileName, string blockName) => Xref(fileName, blockName, false);
        public ObjectId OverlayXref(string fileName, string blockName) => Xref(fileName, blockName, true);

        ObjectId Xref(string fileName, string blockName, bool overlay)
        {
            if (!File.Exists(fileName)) throw new Runtime.Exception(ErrorStatus.FileNotFound, "file not found: " + fileName);
            var blocks = (BlockTable)Find(blockTableId.Value);
            var btr = new BlockTableRecord { Name = blockName, PathName = fileName, overlay = overlay };
            var id = blocks.Add(btr);
            var xdb = btr.GetXrefDatabase(false);
            btr.units = xdb.Insunits;
            TransactionManager.TopTransaction?.AddNewlyCreatedDBObject(btr, true);
            return id;
        }

        /// <summary>Reads the referenced drawings again.</summary>
        public void ReloadXrefs(ObjectIdCollection xrefIds)
        {
            foreach (ObjectId id in xrefIds)
                if (Find(id.Value) is BlockTableRecord btr) btr.PathName = btr.PathName;
        }
    }
}
