using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace JalriTix.Utils
{
	// Token: 0x0200006E RID: 110
	public partial class PropertySpec
	{
		private IList<Attribute> attributes;

		private string category;

		private object defaultValue;

		private string description;

		private Type typeConverter;

		private string name;

		private string typeName;

		private Type editorTypeName;

		private bool readOnlyProperty;

		private bool browsableProperty;

		// Token: 0x1700009C RID: 156
		// (get) Token: 0x06000328 RID: 808 RVA: 0x000108B3 File Offset: 0x0000EAB3
		// (set) Token: 0x06000329 RID: 809 RVA: 0x000108BB File Offset: 0x0000EABB
		public IList<Attribute> Attributes
		{
			get
			{
				return this.attributes;
			}
			set
			{
				this.attributes = value;
			}
		}

		// Token: 0x1700009D RID: 157
		// (get) Token: 0x0600032A RID: 810 RVA: 0x000108C4 File Offset: 0x0000EAC4
		// (set) Token: 0x0600032B RID: 811 RVA: 0x000108CC File Offset: 0x0000EACC
		public string Category
		{
			get
			{
				return this.category;
			}
			set
			{
				this.category = value;
			}
		}

		// Token: 0x1700009E RID: 158
		// (get) Token: 0x0600032C RID: 812 RVA: 0x000108D5 File Offset: 0x0000EAD5
		// (set) Token: 0x0600032D RID: 813 RVA: 0x000108DD File Offset: 0x0000EADD
		public Type TypeConverter
		{
			get
			{
				return this.typeConverter;
			}
			set
			{
				this.typeConverter = value;
			}
		}

		// Token: 0x1700009F RID: 159
		// (get) Token: 0x0600032E RID: 814 RVA: 0x000108E6 File Offset: 0x0000EAE6
		// (set) Token: 0x0600032F RID: 815 RVA: 0x000108EE File Offset: 0x0000EAEE
		public object DefaultValue
		{
			get
			{
				return this.defaultValue;
			}
			set
			{
				this.defaultValue = value;
			}
		}

		// Token: 0x170000A0 RID: 160
		// (get) Token: 0x06000330 RID: 816 RVA: 0x000108F7 File Offset: 0x0000EAF7
		// (set) Token: 0x06000331 RID: 817 RVA: 0x000108FF File Offset: 0x0000EAFF
		public string Description
		{
			get
			{
				return this.description;
			}
			set
			{
				this.description = value;
			}
		}

		// Token: 0x170000A1 RID: 161
		// (get) Token: 0x06000332 RID: 818 RVA: 0x00010908 File Offset: 0x0000EB08
		// (set) Token: 0x06000333 RID: 819 RVA: 0x00010910 File Offset: 0x0000EB10
		public bool ReadOnlyProperty
		{
			get
			{
				return this.readOnlyProperty;
			}
			set
			{
				this.readOnlyProperty = value;
			}
		}

		// Token: 0x170000A2 RID: 162
		// (get) Token: 0x06000334 RID: 820 RVA: 0x00010919 File Offset: 0x0000EB19
		// (set) Token: 0x06000335 RID: 821 RVA: 0x00010921 File Offset: 0x0000EB21
		public bool BrowsableProperty
		{
			get
			{
				return this.browsableProperty;
			}
			set
			{
				this.browsableProperty = value;
			}
		}

		// Token: 0x170000A3 RID: 163
		// (get) Token: 0x06000336 RID: 822 RVA: 0x0001092A File Offset: 0x0000EB2A
		// (set) Token: 0x06000337 RID: 823 RVA: 0x00010932 File Offset: 0x0000EB32
		public Type EditorTypeName
		{
			get
			{
				return this.editorTypeName;
			}
			set
			{
				this.editorTypeName = value;
			}
		}

		// Token: 0x170000A4 RID: 164
		// (get) Token: 0x06000338 RID: 824 RVA: 0x0001093B File Offset: 0x0000EB3B
		// (set) Token: 0x06000339 RID: 825 RVA: 0x00010943 File Offset: 0x0000EB43
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		// Token: 0x170000A5 RID: 165
		// (get) Token: 0x0600033A RID: 826 RVA: 0x0001094C File Offset: 0x0000EB4C
		// (set) Token: 0x0600033B RID: 827 RVA: 0x00010954 File Offset: 0x0000EB54
		public string TypeName
		{
			get
			{
				return this.typeName;
			}
			set
			{
				this.typeName = value;
			}
		}
	}

	// Token: 0x0200004A RID: 74
	public partial class PropertySpecEventArgs : EventArgs
	{
		private PropertySpec property;

		private object value;

		private bool updateProperties;

		// Token: 0x170000A6 RID: 166
		// (get) Token: 0x0600033D RID: 829 RVA: 0x0001095D File Offset: 0x0000EB5D
		public PropertySpec Property
		{
			get
			{
				return this.property;
			}
		}

		// Token: 0x170000A7 RID: 167
		// (get) Token: 0x0600033E RID: 830 RVA: 0x00010965 File Offset: 0x0000EB65
		// (set) Token: 0x0600033F RID: 831 RVA: 0x0001096D File Offset: 0x0000EB6D
		public object Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}

		// Token: 0x170000A8 RID: 168
		// (get) Token: 0x06000340 RID: 832 RVA: 0x00010976 File Offset: 0x0000EB76
		// (set) Token: 0x06000341 RID: 833 RVA: 0x0001097E File Offset: 0x0000EB7E
		public bool UpdateProperties
		{
			get
			{
				return this.updateProperties;
			}
			set
			{
				this.updateProperties = value;
			}
		}
	}

	// Token: 0x02000150 RID: 336
	[Serializable]
	public partial class PropertySpecCollection : IList<PropertySpec>, ICollection<PropertySpec>, IEnumerable<PropertySpec>, IEnumerable, IList, ICollection
	{
		private IList<PropertySpec> innerList;

		// Token: 0x170004AD RID: 1197
		// (get) Token: 0x0600062C RID: 1580 RVA: 0x00012869 File Offset: 0x00010A69
		// (set) Token: 0x0600062D RID: 1581 RVA: 0x00012871 File Offset: 0x00010A71
		public IList<PropertySpec> InnerList
		{
			get
			{
				return this.innerList;
			}
			set
			{
				this.innerList = value;
			}
		}

		// Token: 0x170004AE RID: 1198
		// (get) Token: 0x0600062E RID: 1582 RVA: 0x0001287A File Offset: 0x00010A7A
		public int Count
		{
			// Every member delegates to innerList, so the collection throws until InnerList has
			// been assigned.
			get
			{
				return this.innerList.Count;
			}
		}

		// Token: 0x170004AF RID: 1199
		// (get) Token: 0x0600062F RID: 1583 RVA: 0x00012882 File Offset: 0x00010A82
		public bool IsFixedSize
		{
			// Reported as not fixed size regardless of the inner list; IsReadOnly, by contrast, is
			// taken from the inner list.
			get
			{
				return false;
			}
		}

		// Token: 0x170004B0 RID: 1200
		// (get) Token: 0x06000630 RID: 1584 RVA: 0x0001288A File Offset: 0x00010A8A
		public bool IsReadOnly
		{
			get
			{
				return this.innerList.IsReadOnly;
			}
		}

		// Token: 0x170004B1 RID: 1201
		// (get) Token: 0x06000631 RID: 1585 RVA: 0x00012892 File Offset: 0x00010A92
		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		// Token: 0x170004B2 RID: 1202
		// (get) Token: 0x06000632 RID: 1586 RVA: 0x0001289A File Offset: 0x00010A9A
		object ICollection.SyncRoot
		{
			// The collection itself serves as the sync root; IsSynchronized is false, so callers
			// must lock on it themselves.
			get
			{
				return this;
			}
		}

		// Token: 0x170004B3 RID: 1203
		// (get) Token: 0x06000634 RID: 1588 RVA: 0x000128C4 File Offset: 0x00010AC4
		// (set) Token: 0x06000635 RID: 1589 RVA: 0x000128CD File Offset: 0x00010ACD
		public PropertySpec this[int index]
		{
			get
			{
				return this.innerList[index];
			}
			set
			{
				this.innerList[index] = value;
			}
		}

		// Token: 0x170004B4 RID: 1204
		// (get) Token: 0x06000636 RID: 1590 RVA: 0x000128E1 File Offset: 0x00010AE1
		// (set) Token: 0x06000637 RID: 1591 RVA: 0x000128F0 File Offset: 0x00010AF0
		object IList.this[int index]
		{
			get
			{
				return this.innerList[index];
			}
			set
			{
				// The non-generic indexer accepts only PropertySpec instances; anything else,
				// including null, throws NotSupportedException instead of reaching the inner list.
				if (!(value is PropertySpec))
				{
					throw new NotSupportedException();
				}
				this.innerList[index] = (PropertySpec)value;
			}
		}

		// Token: 0x170004B5 RID: 1205
		// (get) Token: 0x06000638 RID: 1592 RVA: 0x0001290B File Offset: 0x00010B0B
		// (set) Token: 0x06000639 RID: 1593 RVA: 0x00012914 File Offset: 0x00010B14
		PropertySpec IList<PropertySpec>.this[int index]
		{
			get
			{
				return this.innerList[index];
			}
			set
			{
				this.innerList[index] = value;
			}
		}

		// Token: 0x170004B6 RID: 1206
		// (get) Token: 0x0600063A RID: 1594 RVA: 0x00012928 File Offset: 0x00010B28
		int ICollection<PropertySpec>.Count
		{
			get
			{
				return this.innerList.Count;
			}
		}

		// Token: 0x170004B7 RID: 1207
		// (get) Token: 0x0600063B RID: 1595 RVA: 0x00012935 File Offset: 0x00010B35
		bool ICollection<PropertySpec>.IsReadOnly
		{
			get
			{
				return this.innerList.IsReadOnly;
			}
		}
	}

	// Token: 0x0200004B RID: 75
	public delegate void PropertySpecEventHandler(object sender, PropertySpecEventArgs e);

	// Token: 0x0200004C RID: 76
	public partial class PropertyBag : ICustomTypeDescriptor
	{
		private string defaultProperty;

		private PropertySpecCollection properties;

		private string className;

		private string moduleName;

		// Token: 0x170000A9 RID: 169
		// (get) Token: 0x06000345 RID: 837 RVA: 0x0001099A File Offset: 0x0000EB9A
		// (set) Token: 0x06000346 RID: 838 RVA: 0x000109A2 File Offset: 0x0000EBA2
		public string DefaultProperty
		{
			get
			{
				return this.defaultProperty;
			}
			set
			{
				this.defaultProperty = value;
			}
		}

		// Token: 0x170000AA RID: 170
		// (get) Token: 0x06000347 RID: 839 RVA: 0x000109AB File Offset: 0x0000EBAB
		// (set) Token: 0x06000348 RID: 840 RVA: 0x000109B3 File Offset: 0x0000EBB3
		public PropertySpecCollection Properties
		{
			get
			{
				return this.properties;
			}
			set
			{
				this.properties = value;
			}
		}

		// Token: 0x1400000D RID: 13
		public event PropertySpecEventHandler GetValue;

		// Token: 0x1400000E RID: 14
		public event PropertySpecEventHandler SetValue;

		// Token: 0x1400000F RID: 15
		public event PropertySpecEventHandler UpdateSource;

		// Token: 0x170000AB RID: 171
		// (get) Token: 0x06000353 RID: 851 RVA: 0x00010B0E File Offset: 0x0000ED0E
		// (set) Token: 0x06000354 RID: 852 RVA: 0x00010B16 File Offset: 0x0000ED16
		public string ClassName
		{
			get
			{
				return this.className;
			}
			set
			{
				this.className = value;
			}
		}

		// Token: 0x170000AC RID: 172
		// (get) Token: 0x06000355 RID: 853 RVA: 0x00010B1F File Offset: 0x0000ED1F
		// (set) Token: 0x06000356 RID: 854 RVA: 0x00010B27 File Offset: 0x0000ED27
		public string ModuleName
		{
			get
			{
				return this.moduleName;
			}
			set
			{
				this.moduleName = value;
			}
		}
	}

	// Token: 0x0200004E RID: 78
	public partial class PropertyRow : PropertyBag
	{
		/// <summary>
		/// Maps a property name to its current value; the indexer below adds a matching
		/// PropertySpec to Properties whenever it stores a new name.
		/// </summary>
		private IDictionary<string, object> propertyValues;

		// Token: 0x170000AD RID: 173
		// (get) Token: 0x06000358 RID: 856 RVA: 0x00010B61 File Offset: 0x0000ED61
		// (set) Token: 0x06000359 RID: 857 RVA: 0x00010B69 File Offset: 0x0000ED69
		public IDictionary<string, object> PropertyValues
		{
			get
			{
				return this.propertyValues;
			}
			set
			{
				this.propertyValues = value;
			}
		}

		// Token: 0x170000AE RID: 174
		// (get) Token: 0x0600035A RID: 858 RVA: 0x00010B72 File Offset: 0x0000ED72
		// (set) Token: 0x0600035B RID: 859 RVA: 0x00010B7A File Offset: 0x0000ED7A
		public IList<PropertySpec> MyInnerPropertyList
		{
			// Reads and replaces the list inside Properties directly; replacing it does not touch
			// PropertyValues, so the two can fall out of step.
			get
			{
				return base.Properties.InnerList;
			}
			set
			{
				base.Properties.InnerList = value;
			}
		}

		// Token: 0x170000AF RID: 175
		// (get) Token: 0x0600035C RID: 860 RVA: 0x000148C0 File Offset: 0x00012AC0
		// (set) Token: 0x0600035D RID: 861 RVA: 0x00014EE4 File Offset: 0x000130E4
		public object this[string key]
		{
			// The key may be a dotted path; the whole key is looked up first, and if it was never
			// stored only the segment after the last '.' is looked up, so "Group.Width" reads the
			// value stored under "Width". A key with no '.' is used as is,
			// and a missing segment makes the dictionary lookup throw rather than return null.
			get
			{
				if (this.PropertyValues.ContainsKey(key))
				{
					return this.PropertyValues[key];
				}
				string[] array = key.Split(new char[]
				{
					'.'
				});
				return (this.PropertyValues[array[array.Length - 1]] != null) ? this.PropertyValues[array[array.Length - 1]] : null;
			}
			set
			{
				// An existing key is matched against the whole key, which the getter also tries
				// before the last dotted segment, so "Group.Width" and "Width" are separate entries.
				if (this.PropertyValues.ContainsKey(key))
				{
					if (value == null)
					{
						// Clearing a value leaves the spec's Description untouched, so it still
						// shows the text of the previous non-null value.
						this.PropertyValues[key] = null;
						return;
					}
					PropertySpecCollection properties = base.Properties;
					this.PropertyValues[key] = value;
					// The description shown for the property tracks the value's ToString(), so
					// each non-null assignment rewrites the help text. Properties[key] must find a
					// spec with this name, which holds for keys first added through this setter.
					properties[key].Description = value.ToString();
					return;
				}
				else
				{
					// A key not seen before gets a new PropertySpec in the "User Defined" category
					// before its value is stored, so the spec list and the value dictionary grow
					// together and stay in step by name.
					if (value == null)
					{
						// With no value to inspect the type is declared as object, and it stays
						// object even if a typed value is assigned later, because that path only
						// updates the existing entry.
						base.Properties.Add(new PropertySpec(key, string.Empty, typeof(object), "User Defined", string.Empty, null));
						this.PropertyValues[key] = null;
						return;
					}
					// Arrays are tested before the IList check below; since every array also
					// implements IList, this order decides which branch runs, though both use the
					// ArrayConverter.
					if (value.GetType().IsArray)
					{
						base.Properties.Add(new PropertySpec(key, string.Empty, value.GetType(), "User Defined", "", null, TypeDescriptor.GetConverter(typeof(ArrayConverter))));
						this.PropertyValues[key] = value;
						return;
					}
					if (value is bool)
					{
						// Unlike the other branches this passes "User Defined" in the description
						// position, so bool properties show that text instead of their value.
						base.Properties.Add(new PropertySpec(key, string.Empty, value.GetType(), "User Defined", "User Defined"));
						this.PropertyValues[key] = value;
						return;
					}
					// Enums get the converter of their own type so the grid can list the named
					// members instead of a bare number.
					if (value is Enum)
					{
						base.Properties.Add(new PropertySpec(key, string.Empty, value.GetType(), "User Defined", string.Empty, null, TypeDescriptor.GetConverter(value.GetType())));
						this.PropertyValues[key] = value;
						return;
					}
					// Non-array lists such as List<T> reach here and reuse the ArrayConverter with
					// the value's concrete type.
					if (value is IList)
					{
						base.Properties.Add(new PropertySpec(key, string.Empty, value.GetType(), "User Defined", "", null, TypeDescriptor.GetConverter(typeof(ArrayConverter))));
						this.PropertyValues[key] = value;
						return;
					}
					else
					{
						// Anything that is not a Color falls through to a plain spec whose
						// description is the value's ToString(), matching what a later update
						// would write.
						if (!(value is Color))
						{
							base.Properties.Add(new PropertySpec(key, string.Empty, value.GetType(), "User Defined", value.ToString()));
							this.PropertyValues[key] = value;
							return;
						}
						// Color gets the Color converter so the grid can show and parse named and
						// RGB colours.
						base.Properties.Add(new PropertySpec(key, string.Empty, value.GetType(), "User Defined", "", null, TypeDescriptor.GetConverter(typeof(Color))));
						this.PropertyValues[key] = value;
						return;
					}
				}
			}
		}
	}
}
