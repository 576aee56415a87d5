/*
 * Saves and loads a ParameterInfos collection as JSON with Newtonsoft.Json, and writes it as a
 * semicolon-separated CSV built from ParameterInfo's header and rows.
 */
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Newtonsoft.Json;

namespace Params
{
  public class ParameterInfoSerialization
  {
    public static void WriteJsonStructureToFile(string filePath, ParameterInfos pms)
    {
      try
      {
        // A null collection writes nothing and leaves any existing file untouched; write errors
        // are shown in a message box rather than thrown.
        if (pms != null)
        {
          using (var sw = File.CreateText(filePath))
          {
            var serializer = new JsonSerializer();
            serializer.Serialize(sw, pms);
          }
        }
      }
      catch (System.Exception ex)
      {
        MessageBox.Show("Could not write file '" + filePath + "': " + ex.Message);
      }
    }
    public static ParameterInfos ReadJsonStructureFromFile(string filePath)
    {
      // Read and parse errors are not caught here and reach the caller.
      return JsonConvert.DeserializeObject<ParameterInfos>(File.ReadAllText(filePath));
    }
    public static void WriteStructureToCSVFile(string fileName, ParameterInfos pis)
    {
      string contents = ParameterInfo.GetCSVHeader();
      foreach (ParameterInfo pp in pis.ParameterInfoCollection)
      {
        contents += pp.GetValueRow();
      }
      if (File.Exists(fileName))
      {
        File.Delete(fileName);
      };
      File.WriteAllText(fileName, contents);
    }

    public static ParameterInfos ReadCSVStructureFromFile(string filePath)
    {
      MessageBox.Show("Currently not implemented!");
      return null;
    }
    
  }
}
