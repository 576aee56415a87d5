/*
 * Merges several PropertyRows into one object for a PropertyGrid. Each row supplies its spec
 * descriptors through TypeDescriptor, duplicates by name are dropped keeping the first in row
 * order, and GetPropertyOwner names the first row holding that spec. The kept descriptor reads and
 * writes through the bag it was built from, so each value comes from that first row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JalriTix.Utils
{
	/// <summary>
	/// Rows shown together in one property grid: the grid lists the properties of every row,
	/// each name once, and reads and writes them in the row that first holds it.
	/// </summary>
	public class PropertyRowCollection : List<PropertyRow>, ICustomTypeDescriptor
	{
		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}

		string ICustomTypeDescriptor.GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		string ICustomTypeDescriptor.GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}

		TypeConverter ICustomTypeDescriptor.GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}

		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
		{
			// The merged view has no default property.
			return null;
		}

		object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			return ((ICustomTypeDescriptor)this).GetProperties(new Attribute[0]);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			// Example: row A has Width and Height and row B has Height and Depth; the result is
			// Width, Height (from A) and Depth (from B).
			var descriptors = this.SelectMany(row => TypeDescriptor.GetProperties(row, attributes).Cast<PropertyDescriptor>())
				.GroupBy(pd => pd.Name)
				.Select(g => g.First());
			return new PropertyDescriptorCollection(descriptors.ToArray());
		}

		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			// Null when no row has a spec of that name, and also for an empty collection.
			return this.FirstOrDefault(row => row.Properties[pd.Name] != null);
		}
	}
}
