/*
 * Value type carrying a node's kind, a set kind, a set definition id and a property id; the
 * one-argument constructor takes the kind and resets the others to NotBased, ObjectId.Null and 0.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace JalriTix.Cad.Aca.PropertyManager
{
    /// <summary>
    /// Tag of Winform ProjectBrowser TreeView - determines TreeView Node Behavior
    /// </summary>
    public struct NodeTag
    {
        public NodeType NodeType;
        public PropertySetType PropertySetType;
        public ObjectId PropertySetDefId;
        public int PropertyId;

        public NodeTag(NodeType nodeType)
        {
            this.NodeType = nodeType;

            this.PropertySetType = PropertySetType.NotBased;
            this.PropertySetDefId = ObjectId.Null;
            this.PropertyId = 0;

        }
    }
}
