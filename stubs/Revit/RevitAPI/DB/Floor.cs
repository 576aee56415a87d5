// Stand-in for Revit's floors and slabs: host objects of the floor category, their extent given by their box.
namespace Autodesk.Revit.DB
{
    public class Floor : HostObject
    {
        internal Floor() { }
    }
}
