using Newtonsoft.Json;

using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace JalriTix.Calc.UI.DataStructure
{
    /// <summary>
    /// Contains the complete structure of the calculation configurations
    /// and the switch for the automatic calculation.
    /// </summary>
    [Serializable]
    [GeneratedCode("xsd", "4.6.81.0")]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public class ParameterCalculationConfigs
    {
        [JsonProperty("Configs")]
        public List<CalculationConfig> CalculationConfigs { get; set; }

        [JsonProperty("IsActive")]
        public bool IsAutoCalculationOn { get; set; }

        public ParameterCalculationConfigs()
        {
            this.CalculationConfigs = new List<CalculationConfig>();
            this.IsAutoCalculationOn = false;
        }
    }

    /// <summary>
    /// Contains the structure of a calculation configuration with its formulas for a category.
    /// </summary>
    [Serializable]
    [GeneratedCode("xsd", "4.6.81.0")]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public class CalculationConfig
    {
        [JsonProperty("CalculationFormulas")]
        public List<Formula> Formulas { get; set; }
        
        [JsonProperty("Name")]
        public string ConfigName { get; set; }

        [JsonProperty("Category")]
        public string Category { get; set; }

        [JsonProperty("IsActive")]
        public bool IsConfigOn { get; set; }

        public CalculationConfig()
        {
            this.Formulas = new List<Formula>();
            this.ConfigName = "";
            this.Category = "";
            this.IsConfigOn = true; //by default its activated
        }
    }

    /// <summary>
    /// Contains the structure of a formula that calculates a target parameter.
    /// </summary>
    [Serializable]
    [GeneratedCode("xsd", "4.6.81.0")]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public class Formula
    {
        [JsonProperty("ID")]
        public string Id { get; set; }

        [JsonProperty("TargetParameter")]
        public string TargetParameter { get; set; }

        [JsonProperty("Calculation")]
        public string Calculation { get; set; }

        [JsonProperty("IsFormulaActive")]
        public bool IsFormulaActive { get; set; }

        public Formula()
        {
            this.Id = "";
            this.TargetParameter = "";
            this.Calculation = "";
            this.IsFormulaActive = true;
        }
    }

    public class DataStructureViewModel
    {
        public ParameterCalculationConfigs ParameterCalculationConfigs { get; set; }
    }

    public static class StaticDataStructureVM
    {
        public static ParameterCalculationConfigs ParameterCalculationConfigs { get; set; }
    }
}
