using System.IO;
using System.Reflection;

namespace Belmevex.Suite.ACD.Services
{
    /// <summary>
    /// Gives the folder and full file path of the assembly that contains this code. Both are read
    /// through reflection on every access.
    /// </summary>
    public class BaseApplication
    {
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
                return Assembly.GetExecutingAssembly().Location;
            }
        }
    }
}
