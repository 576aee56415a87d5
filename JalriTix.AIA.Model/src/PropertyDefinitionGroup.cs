/*
 * Describes property definition groups as an XML-serializable object model: each group has a name
 * and a list of property definitions, and each definition carries a value descriptor and an
 * availability list of category entries. Availability entries hold a category name (or the
 * wildcard "*") plus optional pname/pvalue classification attributes. The query methods on
 * PropertyDefinition and PropertyDefinitionAvailability match those entries against a category
 * name or a classification pair. Constructors create most nested objects, so a new instance, or
 * one produced by XmlSerializer through those constructors, can be walked without null checks,
 * with AvailabilityItem's CategoryId as the exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace JalriTix.AIA.Model
{
    /// <summary>
    /// The "Name" element maps to PDGName, and each list entry is written as a PropertyDefinition
    /// element inside a PropertyDefinitions wrapper.
    /// </summary>
    [System.Serializable()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PropertyDefinitionGroup
    {
        public PropertyDefinitionGroup()
        {
            PDGName = new PropertyDefinitionGroupName();
            PropertyDefinitions = new List<PropertyDefinition>();
        }

        [System.Xml.Serialization.XmlElementAttribute("Name")]
        public PropertyDefinitionGroupName PDGName { get; set; }

        [System.Xml.Serialization.XmlArrayItemAttribute("PropertyDefinition", IsNullable = false)]
        public List<PropertyDefinition> PropertyDefinitions { get; set; }
    }

    /// <summary>
    /// Holds the group name twice, as a BIMQ string and a Revit string, each serialized as its own
    /// child element.
    /// </summary>
    [System.Serializable()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PropertyDefinitionGroupName
    {
        public string BIMQ { get; set; }

        public string Revit { get; set; }
    }

    [System.Serializable()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PropertyDefinition
    {
        /// <summary>
        /// InstanceParameter starts as true, and XmlSerializer runs this constructor, so XML that
        /// omits that element still yields true.
        /// </summary>
        public PropertyDefinition()
        {
            PDName = new PropertyDefinitionName();
            ValueDescriptor = new ValueDescriptor();
            Availability = new PropertyDefinitionAvailability();
            InstanceParameter = true;
        }
        [System.Xml.Serialization.XmlElementAttribute("Name")]
        public PropertyDefinitionName PDName { get; set; }

        public string Description { get; set; }

        public bool Readonly { get; set; }

        public bool Required { get; set; }

        public bool InstanceParameter { get; set; }

        public ValueDescriptor ValueDescriptor { get; set; }

        public PropertyDefinitionAvailability Availability { get; set; }

        /// <summary>
        /// The wildcard check runs first, so an entry with text "*" makes every category supported.
        /// Otherwise the match is exact and case-sensitive: with entries "Walls" and "Doors",
        /// "Walls" gives true but "walls" gives false. It reads CategoryId.Text on every entry, so
        /// each entry needs a CategoryId.
        /// </summary>
        public bool SupportsCategory(string categoryName)
        {
            var test = false;
            if (Availability.AvailabilityItems.Any(prop => prop.CategoryId.Text == "*"))
                return true;

            var availabilityItem = Availability.AvailabilityItems.Find(x => x.CategoryId.Text == categoryName);
            if (availabilityItem != null) test = true;

            return test;
        }

    }

    [System.Serializable()]
    [XmlTypeAttribute(AnonymousType = true)]
    public class PropertyDefinitionName
    {
        /// <summary>
        /// Only Revit is created here, and BIMQ stays null until it is set or deserialized.
        /// </summary>
        public PropertyDefinitionName()
        {
            Revit = new DefinitionNameRevit();
        }

        public string BIMQ { get; set; }

        public DefinitionNameRevit Revit { get; set; }
    }

    [System.Serializable()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ValueDescriptor
    {
        /// <summary>
        /// Both descriptor kinds always exist, so callers decide which one applies through
        /// IsValidSingleDescriptor and IsValidEnumerationDescriptor rather than by testing for
        /// null.
        /// </summary>
        public ValueDescriptor()
        {
            SingleValueDescriptor = new SingleValueDescriptor();
            EnumerationValueDescriptor = new EnumerationValueDescriptor();
        }
        public SingleValueDescriptor SingleValueDescriptor { get; set; }
        public EnumerationValueDescriptor EnumerationValueDescriptor { get; set; }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType = true)]
    public class EnumerationValueDescriptor
    {
        public EnumerationValueDescriptor()
        {
            SingleValueDescriptor = new SingleValueDescriptor();
            HasMultiValue = false;
            Values = new List<EnumerationValueDescriptorEntry>();
            ValuesOrder = new EnumerationValueDescriptorValuesOrder();

        }
        public bool FreeTextEnabled { get; set; }
        public SingleValueDescriptor SingleValueDescriptor { get; set; }
        public bool HasMultiValue { get; set; }
        [XmlArrayItem("Entry", IsNullable = false)]
        public List<EnumerationValueDescriptorEntry> Values { get; set; }
        public EnumerationValueDescriptorValuesOrder ValuesOrder { get; set; }

        /// <summary>
        /// Only the entry count decides the result: one or more entries in Values gives true,
        /// whatever FreeTextEnabled, HasMultiValue or ValuesOrder hold.
        /// </summary>
        public bool IsValidEnumerationDescriptor()
        {
            var response = false;
            if (Values.Count > 0)
                response = true;

            return response;
        }

    }

    [System.Serializable()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class SingleValueDescriptor
    {
        public SingleValueDescriptor()
        {
            ValueType = new ValueType();
        }
        public ValueType ValueType { get; set; }

        /// <summary>
        /// Only the ValueType text is checked, so a unit or min/max values without a type name
        /// still gives false.
        /// </summary>
        public bool IsValidSingleDescriptor()
        {
            var response = false;
            if (!string.IsNullOrEmpty(ValueType.Text))
                response = true;

            return response;
        }
    }

    /// <summary>
    /// Unit comes from the "unit" attribute and Text from the element's own text content.
    /// IsNullable on the three limits means a null value is written as an element marked xsi:nil
    /// instead of being left out.
    /// </summary>
    [System.Serializable()]
    [XmlTypeAttribute(AnonymousType = true)]
    public class ValueType
    {
        [XmlAttribute(AttributeName = "unit")]
        public string Unit { get; set; }
        [XmlText]
        public string Text { get; set; }
        [XmlElement(ElementName = "MinValue", IsNullable = true)]
        public string MinValue { get; set; }
        [XmlElement(ElementName = "MaxValue", IsNullable = true)]
        public string MaxValue { get; set; }
        [XmlElement(ElementName = "DefaultValue", IsNullable = true)]
        public string DefaultValue { get; set; }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType = true)]
    public class EnumerationValueDescriptorEntry
    {
        /// <summary>
        /// Value is created up front, and Key defaults to an empty string rather than null.
        /// </summary>
        public EnumerationValueDescriptorEntry()
        {
            Value = new EnumerationValueDescriptorEntryValue();

        }
        public string Key { get; set; } = "";
        public EnumerationValueDescriptorEntryValue Value { get; set; }

    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType = true)]
    public class EnumerationValueDescriptorEntryValue
    {
        /// <summary>
        /// Empty is written as an XML attribute and defaults to false.
        /// </summary>
        public EnumerationValueDescriptorEntryValue()
        {
            Empty = false;
            Variant = new EnumerationValueDescriptorEntryValueVariant();
        }
        public EnumerationValueDescriptorEntryValueVariant Variant { get; set; }
        [XmlAttribute]
        public bool Empty { get; set; }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType = true)]
    public class EnumerationValueDescriptorEntryValueVariant
    {
        private string valueField = "";

        public string Value
        {
            get
            {
                // The stored text is HTML-decoded on every read, so a value such as "&amp;" reads
                // back as "&" while the setter keeps the raw text.
                return System.Web.HttpUtility.HtmlDecode(valueField);
            }
            set { valueField = value; }
        }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType = true)]
    public class EnumerationValueDescriptorValuesOrder
    {
        /// <summary>
        /// XmlElement on the list writes each item directly as a repeated Variant element with no
        /// wrapper. ValuesNum is a separate attribute and nothing here keeps it equal to
        /// Variant.Count.
        /// </summary>
        public EnumerationValueDescriptorValuesOrder()
        {
            Variant = new List<EnumerationValueDescriptorValuesOrderVariant>();

        }
        [XmlElement("Variant")]
        public List<EnumerationValueDescriptorValuesOrderVariant> Variant { get; set; }
        [XmlAttribute]
        public int ValuesNum { get; set; }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType = true)]
    public class EnumerationValueDescriptorValuesOrderVariant
    {
        public string Value { get; set; } = "";
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType = true)]
    public class PropertyDefinitionAvailability
    {
        /// <summary>
        /// PropertyAvailability starts as a bare object. AvailabilityItems is serialized as
        /// AvailabilityItem elements inside a wrapper.
        /// </summary>
        public PropertyDefinitionAvailability()
        {
            PropertyAvailability = new object();
            AvailabilityItems = new List<AvailabilityItem>();
        }

        public object PropertyAvailability { get; set; }
        [XmlArrayItem("AvailabilityItem", IsNullable = false)]
        public List<AvailabilityItem> AvailabilityItems { get; set; }

        /// <summary>
        /// A null or empty catname counts as a project parameter right away. Otherwise, no matching
        /// entry gives false. With several matches, each loop pass overwrites response, so only the
        /// last match decides. For example, if "Walls" appears first with no attributes and then
        /// with pname "X", the result is false. Any exception is swallowed, so a failure during the
        /// search returns false.
        /// </summary>
        public bool IsProjectParam(string catname)
        {
            var response = false;

            if (string.IsNullOrEmpty(catname))
            {
                response = true;
                return response;
            }

            try
            {
                var categories = AvailabilityItems
                                    .FindAll(x => x.CategoryId.Text == catname);
                if (categories.Count == 0)
                    return response;

                foreach (var category in categories)
                {
                    if (string.IsNullOrEmpty(category.CategoryId.Pname) && string.IsNullOrEmpty(category.CategoryId.Pvalue))
                        response = true;
                    else
                        response = false;
                }
            }
            catch (Exception)
            {
            }

            return response;
        }

        /// <summary>
        /// Matches on the classification pair alone and ignores the category text. A true result
        /// needs an entry whose pname and pvalue both equal the arguments. Null arguments match
        /// entries that lack those attributes, because null == null is true.
        /// </summary>
        public bool IsRightClassification(string classificationProperty, string classificationValue)
        {
            var response = false;

            var categories = AvailabilityItems.FindAll(x => x.CategoryId.Pname == classificationProperty && x.CategoryId.Pvalue == classificationValue);

            if (categories.Count != 0)
            {
                response = true;
            }

            return response;
        }

        /// <summary>
        /// Only the first wildcard entry is examined, and without one the result is false. If that
        /// entry lacks pname or pvalue, it applies to everything. Otherwise both values must match:
        /// for a "*" entry with pname "Type" and pvalue "A", ("Type","A") gives true and
        /// ("Type","B") gives false.
        /// </summary>
        public bool IsValidForAll(string classificationProperty, string classificationValue)
        {
            var response = false;

            var ai = AvailabilityItems.Find(x => x.CategoryId.Text == "*");

            if (ai == null)
                return response;

            if (string.IsNullOrEmpty(ai.CategoryId.Pname) || string.IsNullOrEmpty(ai.CategoryId.Pvalue))
                response = true;
            else
            {
                response = ai.CategoryId.Pname == classificationProperty && ai.CategoryId.Pvalue == classificationValue;
            }

            return response;

        }


    }

    /// <summary>
    /// The pname/pvalue attributes carry an optional classification filter, and the text content is
    /// the category name or "*".
    /// </summary>
    [Serializable()]
    [XmlRoot(ElementName = "CategoryId")]
    public class CategoryId
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "pname")]
        public string Pname { get; set; }
        [System.Xml.Serialization.XmlAttribute(AttributeName = "pvalue")]
        public string Pvalue { get; set; }
        [XmlText]
        public string Text { get; set; }

    }

    /// <summary>
    /// There is no constructor here, so CategoryId stays null unless it is set or present in the
    /// XML, yet the availability queries dereference it for every entry.
    /// </summary>
    [Serializable()]
    [XmlRoot(ElementName = "AvailabilityItem")]
    public class AvailabilityItem
    {
        [XmlElement(ElementName = "CategoryId")]
        public CategoryId CategoryId { get; set; }
    }

    [Serializable()]
    [XmlTypeAttribute(AnonymousType = true)]
    public class GroupedPropertyDefinitionGroups
    {
        /// <summary>
        /// UseCase starts as an empty string and PDGroups is created up front, then serialized
        /// under the element name PDGroups.
        /// </summary>
        public GroupedPropertyDefinitionGroups()
        {
            UseCase = "";
            PDGroups = new PropertyDefinitionGroups();
        }
        public string UseCase { get; set; }
        [XmlElement(ElementName = "PDGroups")]
        public PropertyDefinitionGroups PDGroups { get; set; }
    }
}
