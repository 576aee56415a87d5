using System.IO;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using JalriTix.Cad.Aca.Utils;
using JalriTix.Cad.Ame;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Belmevex.Suite.ACD.UI.privaRo.Settings
{
    /// <summary>The privaRo property set that the part mapping and the export fill in the drawing.</summary>
    public class Settings
    {
        /// <summary>
        /// The drawing's privaRo property-set definition (the MEP library's settings name it),
        /// imported from the definition drawing shipped beside that library when it is missing.
        /// </summary>
        public ObjectId WriteBelmevexPropertiesToPsetsAndReturnID()
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            var name = AMEConfiguration.ConfigMan.GetValueForAppsetting("PSetNameprivaRo");
            var definitions = new DictionaryPropertySetDefinitions(db);
            using (var tr = db.TransactionManager.StartTransaction())
            {
                if (!definitions.Has(name, tr))
                {
                    var folder = Path.GetDirectoryName(typeof(AMEConfiguration).Assembly.Location);
                    ACAStyleUtils.ImportStyle(Path.Combine(folder, AMEConfiguration.ConfigMan.GetValueForAppsetting("PSetFileLocation")), name, StyleType.PropertySet);
                }
                tr.Commit();
            }
            return definitions.GetAt(name);
        }
    }
}
