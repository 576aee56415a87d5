// Stand-in for Revit's MEP connectors, the members the prefab export and the VOB area read: the connector's
// description (given in the document file, empty where none is) and its size and system, which a fitting's
// connector takes from the pipe or duct joined to it.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Connector
    {
        public string Description { get; }

        MEPCurve Sized => Owner as MEPCurve ?? AllRefs.Select(c => c.Owner).OfType<MEPCurve>().FirstOrDefault();
    }
}
