using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace JalriTix.Utils
{
    // Helper class to collect stuff from all loaded assemblies.
    public static class LocateStuffInAssembliesExtension
    { 
        /// <summary>
        /// Types of the assembly that derive from (or implement) baseType, the type itself excluded;
        /// with classOnly only classes.
        /// </summary>
        public static IEnumerable<Type> FindDerivedTypesFromAssembly(this Assembly assembly, Type baseType, bool classOnly)
        {
            return assembly.GetTypes().Where(t => t != baseType && baseType.IsAssignableFrom(t) && (!classOnly || t.IsClass));
        }
    }
}
