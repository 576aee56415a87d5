/*
 * Resolves duplicate type names during a Revit copy by keeping the types already in the
 * destination document.
 */
using Autodesk.Revit.DB;

namespace JalriTix.Cad.Rme.CutOut.PfV
{
    public class CopyUseDestination : IDuplicateTypeNamesHandler
    {
        public DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args)
        {
            return DuplicateTypeAction.UseDestinationTypes;
        }
    }

}
