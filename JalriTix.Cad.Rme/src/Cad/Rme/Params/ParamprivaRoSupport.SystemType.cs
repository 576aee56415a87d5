using Autodesk.Revit.DB;

namespace JalriTix.Cad.Rme.Params
{
    public partial class ParamprivaRoSupport
    {
        /// <summary>
        /// The name of the system type (e.g. the duct system type) with the given id, or empty where there is none.
        /// </summary>
        private static string GetSystemTypeName(Element elem, ElementId systemTypeId)
        {
            Element systemType = elem.Document.GetElement(systemTypeId);
            return systemType == null ? string.Empty : systemType.Name;
        }
    }
}
