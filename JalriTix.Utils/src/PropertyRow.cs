using System.Collections.Generic;

namespace JalriTix.Utils
{
	public partial class PropertyRow
	{
		/// <summary>
		/// The row's values live in PropertyValues; the bag's events read and write them there.
		/// </summary>
		public PropertyRow()
		{
			this.PropertyValues = new Dictionary<string, object>();
			this.GetValue += (sender, e) => e.Value = this[e.Property.Name];
			this.SetValue += (sender, e) => this[e.Property.Name] = e.Value;
		}

		/// <summary>
		/// Adds a given spec with its value; a spec of a name already held only sets the value.
		/// </summary>
		public void Add(PropertySpec spec, object value)
		{
			if (!this.PropertyValues.ContainsKey(spec.Name))
				base.Properties.Add(spec);
			this.PropertyValues[spec.Name] = value;
		}
	}
}
