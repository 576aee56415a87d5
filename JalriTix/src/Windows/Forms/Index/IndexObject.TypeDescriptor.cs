/*
 * Supplies the type-description members a property grid asks for. Each one forwards to
 * TypeDescriptor for this instance with the noCustomTypeDesc flag set to true, so the grid sees
 * the class's own attributes, converter, events and properties.
 */
using System;
using System.ComponentModel;

namespace JalriTix.Windows.Forms.Index
{
  /// <summary>
  /// The property grid sees the index object as its own type describes it.
  /// </summary>
  public partial class IndexObject
  {
    public AttributeCollection GetAttributes() => TypeDescriptor.GetAttributes(this, true);

    public string GetClassName() => TypeDescriptor.GetClassName(this, true);

    public string GetComponentName() => TypeDescriptor.GetComponentName(this, true);

    public TypeConverter GetConverter() => TypeDescriptor.GetConverter(this, true);

    public EventDescriptor GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);

    public PropertyDescriptor GetDefaultProperty() => TypeDescriptor.GetDefaultProperty(this, true);

    public object GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);

    public EventDescriptorCollection GetEvents() => TypeDescriptor.GetEvents(this, true);

    public EventDescriptorCollection GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(this, attributes, true);

    /// <summary>
    /// Passing true tells TypeDescriptor to skip custom type description and reflect over the class
    /// directly, instead of asking this object again.
    /// </summary>
    public PropertyDescriptorCollection GetProperties() => TypeDescriptor.GetProperties(this, true);

    public PropertyDescriptorCollection GetProperties(Attribute[] attributes) => TypeDescriptor.GetProperties(this, attributes, true);

    /// <summary>
    /// Every property descriptor is answered with this same object, so the grid reads and writes
    /// values directly on the index object.
    /// </summary>
    public object GetPropertyOwner(PropertyDescriptor pd) => this;
  }
}
