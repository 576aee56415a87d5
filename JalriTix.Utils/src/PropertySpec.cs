/*
 * Constructors of PropertySpec that all chain into the first. It sets the basic texts, starts an
 * empty extra-attribute list and makes the spec browsable. The others add an editor type with
 * visibility, or a type converter, and can take the type from a Type, whose assembly-qualified
 * name lets the descriptor resolve the property type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JalriTix.Utils
{
	public partial class PropertySpec
	{
		public PropertySpec(string name, string typeName, string category = null, string description = null, object defaultValue = null)
		{
			this.name = name;
			this.typeName = typeName;
			this.category = category;
			this.description = description;
			this.defaultValue = defaultValue;
			this.attributes = new List<Attribute>();
			this.browsableProperty = true;
		}

		public PropertySpec(string name, string typeName, string category, string description, object defaultValue, Type editorType, bool browsable)
			: this(name, typeName, category, description, defaultValue)
		{
			this.editorTypeName = editorType;
			this.browsableProperty = browsable;
		}

		public PropertySpec(string name, Type type, string category, string description, object defaultValue, string typeConverterName)
			: this(name, type.AssemblyQualifiedName, category, description, defaultValue)
		{
			// The converter is resolved from its name; an unresolvable name leaves null, and then
			// no TypeConverterAttribute is emitted.
			this.typeConverter = Type.GetType(typeConverterName);
		}

		/// <summary>
		/// An empty typeName takes the name of the given type.
		/// </summary>
		public PropertySpec(string name, string typeName, Type type, string category, string description, object defaultValue = null, TypeConverter typeConverter = null)
			: this(name, string.IsNullOrEmpty(typeName) ? type.AssemblyQualifiedName : typeName, category, description, defaultValue)
		{
			// Only the converter's type is kept, not the instance; a null converter leaves null.
			this.typeConverter = typeConverter?.GetType();
		}
	}
}
