/*
 * Helpers that let add-in classes find their own assembly on disk and load bitmap images embedded
 * in it.
 */
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace JalriTix.Cad.Rme.Utils
{
    public class BaseApplication
    {
        /// <summary>
        /// Returns the parent of the given directory, so "pkg\bin" gives the full path of "pkg".
        /// </summary>
        public string GetRootPackagePath(string assemblyPath)
        {
            DirectoryInfo di = new DirectoryInfo(assemblyPath);
            return di.Parent.FullName;
        }
        public string AssemblyPath
        {
            get
            {
                return Path.GetDirectoryName(AssemblyFullName);
            }
        }

        public string AssemblyFullName
        {
            get
            {
                // GetType() resolves to the derived class, so this is the subclass's assembly
                // rather than this base one.
                return this.GetType().Assembly.Location;
            }
        }

        public string GetClassname()
        {
            return Assembly.GetAssembly(this.GetType()).FullName;
        }

        /// <summary>
        /// Reads the named manifest resource as a BMP and returns its first frame.
        /// </summary>
        public System.Windows.Media.ImageSource BmpImageSource(string embeddedPath)
        {
            return new BmpBitmapDecoder(this.GetType().Assembly.GetManifestResourceStream(embeddedPath),
                BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
        }



    }
}
