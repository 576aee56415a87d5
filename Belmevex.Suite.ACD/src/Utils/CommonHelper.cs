using System;
using System.IO;
using System.Linq;

namespace Belmevex.Suite.ACD.Utils
{
    /// <summary>
    /// The user's acad.ini of AutoCAD MEP (AppData\Roaming\AppCore\Autodesk\AutoCAD MEP 20xx\R..\enu\Support).
    /// </summary>
    public static class CommonHelper
    {
        public class IniDataFile
        {
            public string FilePath { get; set; } = "";

            /// <summary>The product and release the file belongs to, e.g. "AutoCAD MEP 2024".</summary>
            public string Section { get; set; } = "";
        }

        /// <summary>The newest release's acad.ini; empty path and section when there is none.</summary>
        public static IniDataFile UserIniDataFile
        {
            get
            {
                var autodesk = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "AppData", "Roaming", "AppCore", "Autodesk");
                var product = Directory.Exists(autodesk) ? Directory.GetDirectories(autodesk, "AutoCAD MEP *").OrderBy(d => d).LastOrDefault() : null;
                var file = product == null ? null : Directory.GetFiles(product, "acad.ini", SearchOption.AllDirectories).FirstOrDefault();
                return file == null ? new IniDataFile() : new IniDataFile { FilePath = file, Section = Path.GetFileName(product) };
            }
        }
    }
}
