/*
 * Returns the display name of the routing preference assigned to a duct member, read within the
 * caller's transaction.
 */
using System.Windows.Forms;

using JalriTix.Cad.Ame;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Aec.DatabaseServices;

using Autodesk.Aec.Building.DatabaseServices;
using Autodesk.Aec.Building.Hvac.DatabaseServices;
using Autodesk.Aec.Building.Piping.DatabaseServices;

namespace JalriTix.Cad.Ame.ContentEditor
{
  public static class AMESegment
  {
    public static string GetRoutingPreferenceName(Autodesk.AutoCAD.DatabaseServices.Transaction tr, Autodesk.Aec.Building.DatabaseServices.Member member)
    {
      string back = null;
      Autodesk.AutoCAD.DatabaseServices.DBObject subDB = null;

      // Only Duct members are looked up; for any other member subDB stays null and the method
      // returns null.
      if (member is Autodesk.Aec.Building.Hvac.DatabaseServices.Duct)
      {
        Autodesk.Aec.Building.Hvac.DatabaseServices.Duct tempDuct = member as Autodesk.Aec.Building.Hvac.DatabaseServices.Duct;
        subDB = tr.GetObject(tempDuct.RoutingPreferenceId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
      }

      if (subDB != null)
      {
        // If the routing preference object is not a DictionaryRecord, the result also stays null.
        Autodesk.Aec.DatabaseServices.DictionaryRecord test = subDB as Autodesk.Aec.DatabaseServices.DictionaryRecord;
        if (test != null)
        {
          back = test.DisplayName;
        }
      }
      return back;
    }
  }
}
