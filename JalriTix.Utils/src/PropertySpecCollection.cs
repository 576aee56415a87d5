/*
 * Keeps PropertySpecs in an ordered inner list and passes the generic and non-generic list
 * operations through to it. The collection allows duplicate specs and duplicate names; callers
 * such as PropertyRow.Add check names before adding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace JalriTix.Utils
{
	public partial class PropertySpecCollection
	{
		/// <summary>
		/// The spec with the given name, or null.
		/// </summary>
		public PropertySpec this[string name]
		{
			get
			{
				// Linear, case-sensitive search; with duplicate names the first spec wins.
				return this.innerList.FirstOrDefault(spec => spec.Name == name);
			}
		}

		public void Add(PropertySpec value)
		{
			this.innerList.Add(value);
		}

		public void Clear()
		{
			this.innerList.Clear();
		}

		public bool Contains(PropertySpec item)
		{
			return this.innerList.Contains(item);
		}

		public void CopyTo(PropertySpec[] array, int arrayIndex)
		{
			this.innerList.CopyTo(array, arrayIndex);
		}

		public IEnumerator<PropertySpec> GetEnumerator()
		{
			return this.innerList.GetEnumerator();
		}

		public int IndexOf(PropertySpec item)
		{
			return this.innerList.IndexOf(item);
		}

		public void Insert(int index, PropertySpec item)
		{
			this.innerList.Insert(index, item);
		}

		public bool Remove(PropertySpec item)
		{
			return this.innerList.Remove(item);
		}

		public void RemoveAt(int index)
		{
			this.innerList.RemoveAt(index);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		int IList.Add(object value)
		{
			this.Add((PropertySpec)value);
			// Returns the new item's index, the last position, as IList.Add requires.
			return this.innerList.Count - 1;
		}

		bool IList.Contains(object value)
		{
			// A value of another type becomes null and is searched as such instead of throwing;
			// Add and Insert cast and throw InvalidCastException instead.
			return this.innerList.Contains(value as PropertySpec);
		}

		int IList.IndexOf(object value)
		{
			return this.innerList.IndexOf(value as PropertySpec);
		}

		void IList.Insert(int index, object value)
		{
			this.Insert(index, (PropertySpec)value);
		}

		void IList.Remove(object value)
		{
			this.Remove(value as PropertySpec);
		}

		void ICollection.CopyTo(Array array, int index)
		{
			// Copies through an array so that a target Array of any compatible element type can be
			// filled.
			this.innerList.ToArray().CopyTo(array, index);
		}
	}
}
