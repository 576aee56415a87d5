// Stand-in for the Guideline.Model file reader: reads a guideline in this stand-in's own plain XML form:
//   <Domain ID="" Name="">
//     <PropertySet ID="PS1" Name="Pset_WallCommon"/>
//     <Property ID="P1" Name="FireRating" Description="" StorageType="String" PropertySet="PS1">
//       <Value>EI30</Value> ...          (values make it an enum property)
//       <Mapping Name="Fire Rating"/>    (the parameter it is written to)
//     </Property>
//     <Classification ID="C1" Name="Wall">
//       <ClassificationProperty Property="P1" Name="" Description="" DefaultValue="" IsReadonly="false" FreeTextEnabled="false"/>
//       <Classification ID="C11" Name="Exterior wall"> ... </Classification>
//     </Classification>
//   </Domain>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Guideline.Model.Enums;

namespace Guideline.Model.Model
{
    /// <summary>
    /// A guideline read from its file: its domain.
    /// </summary>
    public class GuidelineModel
    {
        public IDomain Domain { get; private set; } = new Domain();

        /// <summary>
        /// No file named gives an empty domain.
        /// </summary>
        public static GuidelineModel Read(string guidelineFile)
        {
            var model = new GuidelineModel();
            if (string.IsNullOrEmpty(guidelineFile))
            {
                return model;
            }

            var root = XDocument.Load(guidelineFile).Root;
            var domain = new Domain { ID = (string)root.Attribute("ID"), Name = (string)root.Attribute("Name") };
            foreach (var x in root.Elements("PropertySet"))
            {
                domain.PropertySets.Add(new PropertySet { ID = (string)x.Attribute("ID"), Name = (string)x.Attribute("Name") });
            }

            foreach (var x in root.Elements("Property"))
            {
                var property = x.Elements("Value").Any() ? new PropertyEnum() : new Property();
                property.ID = (string)x.Attribute("ID");
                property.Name = (string)x.Attribute("Name");
                property.Description = (string)x.Attribute("Description") ?? "";
                property.StorageType = (StorageType)Enum.Parse(typeof(StorageType), (string)x.Attribute("StorageType") ?? "String");
                property.PropertySet = domain.PropertySets.FirstOrDefault(s => s.ID == (string)x.Attribute("PropertySet"));
                foreach (var m in x.Elements("Mapping"))
                {
                    property.Mappings.Add(new Mapping { Property = property, Name = (string)m.Attribute("Name") });
                }

                if (property is PropertyEnum penum)
                {
                    foreach (var v in x.Elements("Value"))
                    {
                        penum.Values.Add(new EnumValue { Value = v.Value });
                    }
                }

                domain.Properties.Add(property);
            }

            foreach (var x in root.Elements("Classification"))
            {
                domain.Classifications.Add(ReadClassification(x, domain));
            }

            model.Domain = domain;
            return model;
        }

        private static Classification ReadClassification(XElement x, Domain domain)
        {
            var classification = new Classification { ID = (string)x.Attribute("ID"), Name = (string)x.Attribute("Name") };
            foreach (var cp in x.Elements("ClassificationProperty"))
            {
                var property = domain.Properties.First(p => p.ID == (string)cp.Attribute("Property"));
                IPropertyAssignment assignment = property is IPropertyEnum penum
                    ? new PropertyEnumAssignment { Property = property, SelectedEnum = penum, FreeTextEnabled = (bool?)cp.Attribute("FreeTextEnabled") ?? false }
                    : (IPropertyAssignment)new PropertySimpleAssignment { Property = property };
                classification.ClassificationProperties.Add(new ClassificationProperty
                {
                    Name = (string)cp.Attribute("Name") ?? property.Name,
                    Description = (string)cp.Attribute("Description") ?? property.Description,
                    DefaultValue = (string)cp.Attribute("DefaultValue") ?? "",
                    IsReadonly = (bool?)cp.Attribute("IsReadonly") ?? false,
                    PropertyAssignment = assignment
                });
            }

            foreach (var child in x.Elements("Classification"))
            {
                classification.Children.Add(new ClassificationRelation { Item = ReadClassification(child, domain) });
            }

            return classification;
        }
    }
}
