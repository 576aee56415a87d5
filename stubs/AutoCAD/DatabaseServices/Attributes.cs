// Stand-in for AutoCAD's block attributes: definitions inside block records and references owned by a block reference.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class AttributeDefinition : DBText
    {
        internal string tag = "", prompt = "";
        internal bool invisible, lockPositionInBlock;

        public string Tag { get => tag; set => tag = value ?? ""; }
        public string Prompt { get => prompt; set => prompt = value ?? ""; }
        public bool Invisible { get => invisible; set => invisible = value; }
        public bool LockPositionInBlock { get => lockPositionInBlock; set => lockPositionInBlock = value; }
    }

    public class AttributeReference : DBText
    {
        internal string tag = "";
        internal bool invisible, lockPositionInBlock;

        public string Tag { get => tag; set => tag = value ?? ""; }
        public bool Invisible { get => invisible; set => invisible = value; }
        public bool LockPositionInBlock { get => lockPositionInBlock; set => lockPositionInBlock = value; }
    }

    /// <summary>The attribute references of one block reference.</summary>
    public class AttributeCollection : IEnumerable<ObjectId>
    {
        readonly BlockReference owner;
        internal AttributeCollection(BlockReference owner) { this.owner = owner; }

        public int Count => owner.attributes.Count(id => !id.IsErased);

        /// <summary>Adds the attribute to the drawing, owned by the block reference (which must be in the drawing).</summary>
        public ObjectId AppendAttribute(AttributeReference attribute)
        {
            var db = owner.Database ?? throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable, "block reference is not in a drawing");
            attribute.SetDatabaseDefaults(db);
            var id = db.AddObject(attribute, owner.ObjectId);
            owner.attributes.Add(id);
            return id;
        }

        public IEnumerator<ObjectId> GetEnumerator() => owner.attributes.Where(id => !id.IsErased).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
