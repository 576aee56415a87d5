using System.Collections.Generic;
using Guideline.Model.Model;

namespace JalriTix.Rvt.AIA.Editor.Interfaces
{
    /// <summary>
    /// The guideline model the AIA editor reads: the properties and mappings of a classification (by
    /// name or by id), the parameter name a property maps to and the property set of a property.
    /// </summary>
    public interface IModel
    {
        void ReloadModel(string guidelineFile);
        IEnumerable<IClassificationProperty> GetPropertiesForClassification(string classification);
        IEnumerable<IClassificationProperty> GetPropertiesForClassificationById(string id);
        IList<IMapping> GetMappingsForClassification(string classification);
        IList<IMapping> GetMappingsForClassificationById(string id);
        string GetExternalPropertyNameFromMapping(IProperty property);
        string GetPsetName(IClassificationProperty property);
    }
}
