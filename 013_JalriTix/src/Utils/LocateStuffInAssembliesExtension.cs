using System.Linq;

namespace JalriTix.Utils
{
    // Helper class to collect stuff from all loaded assemblies.
    public static class LocateStuffInAssembliesExtension
    { 
    }
}
