/*
 * Models the rule data for a display theme. A DisplayThemesObj is a list of DisplayThemesObjValue
 * entries, each naming a property set, a property and the value it must equal, and it carries one
 * color index. GetObjectName turns the entries into a combined name, which also serves as the key
 * in a DisplayThemesObjSortedList.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.Aec.Geometry;
using Autodesk.AutoCAD.Geometry;
using Acad = Autodesk.AutoCAD.ApplicationServices.Application;
using JalriTix.Cad.Aca.Updater;
using System.Collections;
using JalriTix.ConfigManager;

namespace JalriTix.Cad.Aca.Updater
{
	/// <summary>
	/// Items are expected to be DisplayThemesObjValue instances, because GetObjectName casts each
	/// one to that type while iterating.
	/// </summary>
	public class DisplayThemesObj:ArrayList
	{
		private short iColor;

		public DisplayThemesObj()
		{
		}	

		/// <summary>
		/// Prefixes each value with "DE" and joins them with " + " in list order; for example,
		/// values "12" and "X" give "DE12 + DEX", and an empty list gives "".
		/// </summary>
		internal string GetObjectName()
		{
			string myName = "";
			foreach (DisplayThemesObjValue v in this)
			{
				if (myName == "")
				{
					myName = "DE" + v.PropValue;
				}
				else
				{
					myName = myName +" + "+"DE" + v.PropValue;
				}
			}
			return myName;
		}

		/// <summary>
		/// Zero is the field's default and means that no color was carried over; the updater then
		/// uses index 7 instead.
		/// </summary>
		public short MyColor
		{
			get
			{
				return this.iColor;
			}
			set
			{
				this.iColor = value;
			}
		}
	}

	public class DisplayThemesObjValue
	{
		private string _sPropSet;
		private string _sPropName;
		private string _sPropValue;

		public string PropSet
		{
			get
			{
				return this._sPropSet;
			}
			set
			{
				this._sPropSet = value;
			}
		}

		public string PropName
		{
			get
			{
				return this._sPropName;
			}
			set
			{
				this._sPropName = value;
			}
		}

		public string PropValue
		{
			get
			{
				return this._sPropValue;
			}
			set
			{
				this._sPropValue = value;
			}
		}

		public DisplayThemesObjValue()
		{
		}	
	}

	/// <summary>
	/// Sorted by key, so the display components rebuilt from it come out in key order.
	/// </summary>
	public class DisplayThemesObjSortedList : SortedList
	{	
		public DisplayThemesObjSortedList() : base()
		{
		}
	}
}
