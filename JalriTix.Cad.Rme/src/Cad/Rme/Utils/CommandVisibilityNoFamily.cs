/*
 * Makes a Revit command available only while a document is open in the UI and that document is a
 * project rather than a family.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JalriTix.Cad.Rme.Utils
{
    public class CommandVisibilityNoFamily : IExternalCommandAvailability
    {
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (applicationData.ActiveUIDocument == null)
            {
                //no projetc open
                return false;
            }
            if (applicationData.ActiveUIDocument.Document.IsFamilyDocument == true)
                return false;

            return true;
        }
    }
}
