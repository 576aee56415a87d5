using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JalriTix.AIA.Model
{
    /// <summary>
    /// The Revit name of a property definition, the element's own text.
    /// </summary>
    [Serializable()]
    [XmlTypeAttribute(AnonymousType = true)]
    public class DefinitionNameRevit
    {
        [XmlText]
        public string Text { get; set; }
    }

    /// <summary>
    /// The groups of a use case, each written as a PropertyDefinitionGroup element.
    /// </summary>
    [Serializable()]
    public class PropertyDefinitionGroups : List<PropertyDefinitionGroup>
    {
    }
}
