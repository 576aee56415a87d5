/*
 * Makes a PropertyBag describe itself to TypeDescriptor, and so to a PropertyGrid, as having one
 * property per PropertySpec. The bag stores no values itself: each descriptor reads and writes by
 * raising the bag's GetValue and SetValue events with a PropertySpecEventArgs, and a subscriber
 * such as PropertyRow supplies or stores the value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JalriTix.Utils
{
	public partial class PropertySpecEventArgs
	{
		/// <summary>
		/// For a read the descriptor passes null as the value, and a GetValue handler fills it in.
		/// </summary>
		public PropertySpecEventArgs(PropertySpec property, object value)
		{
			this.property = property;
			this.value = value;
		}
	}

	public partial class PropertyBag
	{
		public PropertyBag()
		{
			// A new bag starts with no specs.
			this.properties = new PropertySpecCollection { InnerList = new List<PropertySpec>() };
		}

		protected virtual void OnGetValue(PropertySpecEventArgs e)
		{
			// With no handler attached the value stays as the descriptor constructed it, null.
			this.GetValue?.Invoke(this, e);
		}

		protected virtual void OnSetValue(PropertySpecEventArgs e)
		{
			this.SetValue?.Invoke(this, e);
		}

		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}

		string ICustomTypeDescriptor.GetClassName()
		{
			// When no class name has been set, the type's own name is reported.
			return this.className ?? TypeDescriptor.GetClassName(this, true);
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
			// Looks the name up case-sensitively among the spec descriptors; with no default
			// property set, the empty name matches nothing unless a spec is named so, giving null.
			return ((ICustomTypeDescriptor)this).GetProperties().Find(this.defaultProperty ?? string.Empty, false);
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

		/// <summary>
		/// One descriptor a spec; its attributes carry the spec's category, description, default,
		/// editor, converter, read-only and browsable settings.
		/// </summary>
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			// Descriptors follow the spec order. Example: a spec with Category "Size", no
			// description and default flags gets Category("Size"), ReadOnly(false) and
			// Browsable(true).
			var descriptors = new List<PropertyDescriptor>();
			foreach (PropertySpec spec in this.properties)
			{
				var attrs = new List<Attribute>();
				if (spec.Category != null)
					attrs.Add(new CategoryAttribute(spec.Category));
				if (spec.Description != null)
					attrs.Add(new DescriptionAttribute(spec.Description));
				if (spec.EditorTypeName != null)
					attrs.Add(new EditorAttribute(spec.EditorTypeName, typeof(System.Drawing.Design.UITypeEditor)));
				if (spec.TypeConverter != null)
					attrs.Add(new TypeConverterAttribute(spec.TypeConverter));
				// ReadOnly and Browsable are always added; the spec's own extra attributes come
				// after them.
				attrs.Add(new ReadOnlyAttribute(spec.ReadOnlyProperty));
				attrs.Add(new BrowsableAttribute(spec.BrowsableProperty));
				if (spec.Attributes != null)
					attrs.AddRange(spec.Attributes);
				descriptors.Add(new PropertySpecDescriptor(spec, this, attrs.ToArray()));
			}
			return new PropertyDescriptorCollection(descriptors.ToArray());
		}

		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		/// <summary>
		/// Reads and writes a spec's value through the bag's GetValue and SetValue events.
		/// </summary>
		private class PropertySpecDescriptor : PropertyDescriptor
		{
			private readonly PropertyBag bag;
			private readonly PropertySpec item;

			public PropertySpecDescriptor(PropertySpec item, PropertyBag bag, Attribute[] attrs)
				: base(item.Name, attrs)
			{
				this.bag = bag;
				this.item = item;
			}

			public override Type ComponentType => this.item.GetType();

			/// <summary>
			/// True only when the attributes hold a ReadOnlyAttribute set to true.
			/// </summary>
			public override bool IsReadOnly => this.Attributes.Matches(ReadOnlyAttribute.Yes);

			/// <summary>
			/// An unresolvable type name falls back to object, so a spec's type name needs to be
			/// one that Type.GetType can resolve.
			/// </summary>
			public override Type PropertyType => Type.GetType(this.item.TypeName) ?? typeof(object);

			public override bool CanResetValue(object component)
			{
				// Resettable when a default exists and differs from the current value. Example:
				// default 0 and current 5 give true; a current value of 0 gives false.
				return this.item.DefaultValue != null && !this.item.DefaultValue.Equals(this.GetValue(component));
			}

			public override object GetValue(object component)
			{
				var e = new PropertySpecEventArgs(this.item, null);
				this.bag.OnGetValue(e);
				return e.Value;
			}

			public override void ResetValue(object component)
			{
				// The default is written back through the bag's SetValue event like any edit.
				this.SetValue(component, this.item.DefaultValue);
			}

			public override void SetValue(object component, object value)
			{
				// The component argument is not used; the write always goes to this descriptor's
				// bag.
				this.bag.OnSetValue(new PropertySpecEventArgs(this.item, value));
			}

			public override bool ShouldSerializeValue(object component)
			{
				// A PropertyGrid shows a value as changed (bold) exactly when it differs from a
				// non-null default.
				return this.CanResetValue(component);
			}
		}
	}
}
