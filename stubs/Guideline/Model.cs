// Stand-in for Guideline.Model.Model: the guideline's domain, classifications, properties, property sets,
// enum and simple assignments and mappings, as plain objects; only the members the AIA editor (JalriTix.Rvt.AIA.Editor.UI) calls.
using System.Collections.Generic;
using System.ComponentModel;
using Guideline.Model.Enums;

namespace Guideline.Model.Model
{
    public interface IDomain : INotifyPropertyChanged
    {
        string ID { get; set; }
        string Name { get; set; }
        ICollection<IClassification> Classifications { get; set; }
        ICollection<IProperty> Properties { get; set; }
        ICollection<IPropertySet> PropertySets { get; set; }
    }

    public interface IClassification
    {
        string ID { get; set; }
        string Name { get; set; }
        ICollection<IClassificationProperty> ClassificationProperties { get; set; }
        ICollection<IClassificationRelation> Children { get; set; }
    }

    public interface IClassificationRelation
    {
        IClassification Item { get; set; }
    }

    public interface IClassificationProperty
    {
        string Name { get; set; }
        string Description { get; set; }
        string DefaultValue { get; set; }
        bool IsReadonly { get; set; }
        IPropertyAssignment PropertyAssignment { get; set; }
    }

    public interface IPropertySet
    {
        string ID { get; set; }
        string Name { get; set; }
    }

    public interface IProperty
    {
        string ID { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        StorageType StorageType { get; set; }
        IPropertySet PropertySet { get; set; }
        ICollection<IMapping> Mappings { get; set; }
    }

    /// <summary>
    /// A property whose values come from a list.
    /// </summary>
    public interface IPropertyEnum : IProperty
    {
        ICollection<IEnumValue> Values { get; set; }
    }

    public interface IEnumValue
    {
        string Value { get; set; }
    }

    /// <summary>
    /// How a classification uses a property.
    /// </summary>
    public interface IPropertyAssignment
    {
        IProperty Property { get; set; }
    }

    public interface IPropertySimpleAssignment : IPropertyAssignment
    {
    }

    public interface IPropertyEnumAssignment : IPropertyAssignment
    {
        IPropertyEnum SelectedEnum { get; set; }
        bool FreeTextEnabled { get; set; }
    }

    /// <summary>
    /// The name a property has in an outside program (the Revit parameter it is written to).
    /// </summary>
    public interface IMapping
    {
        IProperty Property { get; set; }
        string Name { get; set; }
    }

    public class Domain : IDomain
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public string ID { get; set; }
        public string Name { get; set; }
        public ICollection<IClassification> Classifications { get; set; } = new List<IClassification>();
        public ICollection<IProperty> Properties { get; set; } = new List<IProperty>();
        public ICollection<IPropertySet> PropertySets { get; set; } = new List<IPropertySet>();
    }

    public class Classification : IClassification
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public ICollection<IClassificationProperty> ClassificationProperties { get; set; } = new List<IClassificationProperty>();
        public ICollection<IClassificationRelation> Children { get; set; } = new List<IClassificationRelation>();
    }

    public class ClassificationRelation : IClassificationRelation
    {
        public IClassification Item { get; set; }
    }

    public class ClassificationProperty : IClassificationProperty
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string DefaultValue { get; set; }
        public bool IsReadonly { get; set; }
        public IPropertyAssignment PropertyAssignment { get; set; }
    }

    public class PropertySet : IPropertySet
    {
        public string ID { get; set; }
        public string Name { get; set; }
    }

    public class Property : IProperty
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public StorageType StorageType { get; set; }
        public IPropertySet PropertySet { get; set; }
        public ICollection<IMapping> Mappings { get; set; } = new List<IMapping>();
    }

    public class PropertyEnum : Property, IPropertyEnum
    {
        public ICollection<IEnumValue> Values { get; set; } = new List<IEnumValue>();
    }

    public class EnumValue : IEnumValue
    {
        public string Value { get; set; }
    }

    public class PropertySimpleAssignment : IPropertySimpleAssignment
    {
        public IProperty Property { get; set; }
    }

    public class PropertyEnumAssignment : IPropertyEnumAssignment
    {
        public IProperty Property { get; set; }
        public IPropertyEnum SelectedEnum { get; set; }
        public bool FreeTextEnabled { get; set; }
    }

    public class Mapping : IMapping
    {
        public IProperty Property { get; set; }
        public string Name { get; set; }
    }
}
