/*
 * Enables a command only while a project document is active; with no open document, or with a
 * family document, Revit shows it disabled.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace Belmevex.Suite.RVT.Utils
{
    public class CommandVisibility : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
    {
            if (applicationData.ActiveUIDocument == null)
            {
                return false;
            }

            if (applicationData.ActiveUIDocument.Document.IsFamilyDocument)
            {
                return false;
            }

            return true;
        }
    }
}
