/*
 * Imports IFC pipes into the given document by passing it and the log service to a new
 * IfcImporterPipes instance.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using JalriTix.Cad.Rme.MEP.IfcImport;
using Belmevex.Tracker;

namespace Belmevex.Suite.RVT.Modules.Prefab.Prefabrication
{
    internal static class IfcHandler
    {
        internal static void CreatePipes(Document doc, ILogManager logService)
        {
            var ifcImporterPipes = new IfcImporterPipes();
            ifcImporterPipes.ImportIfcPipes(doc, logService);
        }
    }
}
