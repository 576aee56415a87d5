/*
 * Defines the per-parameter record and its list wrapper; the JsonProperty names fix the JSON keys,
 * so renaming a C# property does not change the file format.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Newtonsoft.Json;

namespace Params
{
  [System.Serializable]
  public class ParameterInfos
  {
    [JsonProperty("ParameterInfos")]
    public List<ParameterInfo> ParameterInfoCollection { get; set; }

    public ParameterInfos()
    {
      // Starting with an empty list lets a new instance be filled or iterated without a null
      // check.
      ParameterInfoCollection = new List<ParameterInfo>();
    }
  }

  [System.Serializable]
  public class ParameterInfo
  {
    private const string separator = ";";

    [JsonProperty("Parameter")]
    public string ParameterName { get; set; }

    [JsonProperty("Value")]
    public string ParameterValue { get; set; }

    [JsonProperty("Formula")]
    public string Formula { get; set; }

    [JsonProperty("Locked")]
    public bool Locked { get; set; }

    [JsonProperty("Tooltip")]
    public string Tooltip { get; set; }

    [JsonProperty("StorageType")]
    public StorageType StorageType { get; set; }

    [JsonProperty("RevitUnitType")]
    public Type RevitUnitType { get; set; }

    [JsonProperty("RevitDiscipline")]
    public Type RevitDiscipline { get; set; }

    [JsonProperty("ParameterGroup")]
    public BuiltInParameterGroup ParameterGroup { get; set; }

    [JsonProperty("TypeOfParameter")]
    public ParameterType TypeOfParameter { get; set; }

    [JsonProperty("DataType")]
    public ParameterDataType DataType { get; set; }

    /// <summary>
    /// ParameterValue is left null, which string.Format renders as an empty CSV field.
    /// </summary>
    public ParameterInfo()
    {
      ParameterName = "";
      Tooltip = "";
      Formula = "";
      Locked = false;
    }

    /// <summary>
    /// Only these five columns go to CSV; the type, group and unit properties appear only in JSON.
    /// </summary>
    public static string GetCSVHeader()
    {
      return "Parameter" + separator
        + "Value" + separator
        + "Formula" + separator
        + "Locked" + separator
        + "Tooltip" + "\n";
    }

    public string GetValueRow()
    {
      // Fields follow the header's order: name Width, value 2, empty formula and tooltip, unlocked
      // gives "Width;2;;False;\n".
      return string.Format("{1}{0}{2}{0}{3}{0}{4}{0}{5}\n", separator, ParameterName, ParameterValue, Formula, Locked, Tooltip);
    }
  }
}
