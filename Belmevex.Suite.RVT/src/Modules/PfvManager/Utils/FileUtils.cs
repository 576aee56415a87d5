/*
 * Builds absolute paths to family files kept in a Content folder that sits beside the folder
 * holding the running assembly.
 */
using System.IO;
using System.Reflection;

namespace Belmevex.Suite.RVT.Modules.PfvManager.Utils
{
    public class FileUtils
    {
        /// <summary>
        /// Appends the .rfa extension, so "Door" becomes "&lt;families folder&gt;/Door.rfa";
        /// nothing checks that the file exists.
        /// </summary>
        public static string GetFamilyFilePath(string familyName)
        {
            string familyFile = familyName + ".rfa";
            return Path.Combine(GetBelmevexFamiliesDirectory(), familyFile);
        }

        private static string GetContentDirectory()
        {
            string relativeLocation = @"../Content/";
            return Path.GetFullPath(Path.Combine(GetExecutingAssembly(), relativeLocation));
        }

        private static string GetBelmevexFamiliesDirectory()
        {
            string relativeLocation = @"../Content/BelmevexPfVFamilies/";
            // GetFullPath collapses the "..", so an assembly folder ".../bin" yields
            // ".../Content/BelmevexPfVFamilies/".
            return Path.GetFullPath(Path.Combine(GetExecutingAssembly(), relativeLocation));
        }

        private static string GetExecutingAssembly()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
    }
}
