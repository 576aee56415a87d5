using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace JalriTix.Cad.Rme.MEP.Vob
{
    /// <summary>
    /// One element of a traversed MEP system, with the elements connected after it.
    /// </summary>
    public class TreeNode
    {
        public TreeNode(ElementId id)
        {
            Id = id;
        }

        public ElementId Id { get; }

        public List<TreeNode> ChildNodes { get; } = new List<TreeNode>();
    }
}
