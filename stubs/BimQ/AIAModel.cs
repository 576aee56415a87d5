// Stand-in for BimQ.Revit.AIA.AIAModel: the AIA model over a guideline file read by the Guideline.Model
// stand-in; finds a classification by name or id anywhere in the tree, its properties and mappings, the
// parameter a property maps to and its property set. Only the members the AIA editor (JalriTix.Rvt.AIA.Editor.UI, Belmevex.Suite.RVT) calls.
using System.Collections.Generic;
using System.Linq;
using Guideline.Model.Model;
using JalriTix.Rvt.AIA.Editor.Interfaces;

namespace BimQ.Revit.AIA
{
    public class AIAModel : IModel
    {
        public GuidelineModel modelintern { get; private set; }

        public AIAModel(string guidelineFile)
        {
            ReloadModel(guidelineFile);
        }

        public void ReloadModel(string guidelineFile)
        {
            modelintern = GuidelineModel.Read(guidelineFile);
        }

        public IEnumerable<IClassificationProperty> GetPropertiesForClassification(string classification)
        {
            return Find(c => c.Name == classification)?.ClassificationProperties ?? new List<IClassificationProperty>();
        }

        public IEnumerable<IClassificationProperty> GetPropertiesForClassificationById(string id)
        {
            return Find(c => c.ID == id)?.ClassificationProperties ?? new List<IClassificationProperty>();
        }

        public IList<IMapping> GetMappingsForClassification(string classification)
        {
            return GetPropertiesForClassification(classification).SelectMany(p => p.PropertyAssignment.Property.Mappings).ToList();
        }

        public IList<IMapping> GetMappingsForClassificationById(string id)
        {
            return GetPropertiesForClassificationById(id).SelectMany(p => p.PropertyAssignment.Property.Mappings).ToList();
        }

        /// <summary>
        /// The first mapping's name; null when the property is not mapped.
        /// </summary>
        public string GetExternalPropertyNameFromMapping(IProperty property)
        {
            return property.Mappings.FirstOrDefault()?.Name;
        }

        public string GetPsetName(IClassificationProperty property)
        {
            return property.PropertyAssignment.Property.PropertySet?.Name;
        }

        private IClassification Find(System.Func<IClassification, bool> match)
        {
            var open = new Stack<IClassification>(modelintern.Domain.Classifications);
            while (open.Count > 0)
            {
                var c = open.Pop();
                if (match(c))
                {
                    return c;
                }

                foreach (var child in c.Children)
                {
                    open.Push(child.Item);
                }
            }

            return null;
        }
    }
}
