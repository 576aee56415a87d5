/*
 * Internal enumeration of nine style categories: duct, piping and plumbing systems, schematic
 * symbols, systems and styles, electrical systems and devices, and layer key styles.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.Aec.Building.ApplicationServices;
using Autodesk.Aec.Building.DatabaseServices;

using JalriTix.Cad.Ame.ContentEditor.Layer;

namespace JalriTix.Cad.Ame.ContentEditor.Layer
{
    internal enum StyleExtensions
    {
        /// <summary>
        /// Members take default values in declaration order, from DUCT_SYSTEMS as 0 to
        /// LAYERKEYSTYLE as 8.
        /// </summary>
        DUCT_SYSTEMS, 
        PIPING_SYSTEMS, 
        PLUMBING_SYSTEMS, 
        SCHEMA_SYMBOLS, 
        SCHEMA_SYSTEMS, 
        SCHEMA_STYLES, 
        ELECTRICAL_SYSTEMS,
        ELECTRICAL_DEVICES,
        LAYERKEYSTYLE
    }
}
