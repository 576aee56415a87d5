/*
 * Shared, writable Revit language setting that starts as Unknown.
 */
using Autodesk.Revit.ApplicationServices;
namespace JalriTix.Cad.Rme.Utils
{
    public static class LanguageTools
    {
        public static LanguageType CurrentLanguage = LanguageType.Unknown;
    }
}
