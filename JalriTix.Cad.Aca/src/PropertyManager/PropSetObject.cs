using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Specialized;

namespace JalriTix.Cad.Aca.PropertyManager
{
    /// <summary>
    /// Struct that holds information about a propertyset for processing
    /// </summary>
    public struct PropSetObject
    {
        public string Name;
        public StringCollection Coll;
    }


}
