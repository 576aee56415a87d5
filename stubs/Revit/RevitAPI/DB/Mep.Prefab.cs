// Stand-in for Revit's MEP connectors, the members the prefab export reads: the connector's description (the
// stand-in's families give their connectors none).
namespace Autodesk.Revit.DB
{
    public partial class Connector
    {
        public string Description => string.Empty;
    }
}
