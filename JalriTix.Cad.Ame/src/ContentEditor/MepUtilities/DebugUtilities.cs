// AutoCAD Core
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;

// AEC Objects
using Autodesk.Aec.Building.ApplicationServices;
using Autodesk.Aec.Building.DatabaseServices;

namespace JalriTix.Cad.Ame.ContentEditor.MepUtilities
{
    /// <summary>
    /// Static diagnostic helpers over DataRecord contents; the constructor does nothing.
    /// </summary>
    public class DebugUtilities
    {
        public DebugUtilities()
        {
        }

        /// <summary>
        /// Passes every field of the record to DumpDataField, in the order the DataFields
        /// collection enumerates them.
        /// </summary>
        public static void DumpDataRecord(DataRecord record)
        {
            foreach (DataField df in record.DataFields)
            {
                DumpDataField(df);
            };
        }

        public static void DumpDataField(
            DataField datafield
        )
        {
        }
    }
}
