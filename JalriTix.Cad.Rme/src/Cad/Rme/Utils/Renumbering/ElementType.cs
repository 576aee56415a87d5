/*
 * Describes the kinds of Revit element that can be renumbered: rooms, doors, windows and spaces.
 * Each entry in the static ElementTypes table pairs a display name with the built-in parameter
 * that holds the element's number, a test that recognises an element as that kind, and a step that
 * narrows a FilteredElementCollector to that kind. A caller picks an entry, lets AddFilter shape
 * its collector, then uses IsOfType and ElementParameter on what it collects.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;

namespace JalriTix.Cad.Rme.Utils.Renumbering
{
	public class ElementType
	{
		static public ElementType[] ElementTypes = new ElementType[]
		{
			new ElementType("room",
							BuiltInParameter.ROOM_NUMBER,
							new IsOfTypeDelegate((Element elem) => elem is Room),
							delegate(FilteredElementCollector collector)
							{
								collector.WherePasses(new RoomFilter());
								return;
							}
						   ),
			new ElementType("door",
							BuiltInParameter.ALL_MODEL_MARK,
							new IsOfTypeDelegate((Element elem) => elem is FamilyInstance && 
														elem.Category.Id == new ElementId(BuiltInCategory.OST_Doors)),
							delegate(FilteredElementCollector collector)
							{
								// The collector's filter methods narrow the collector itself, so
								// both calls stack and nothing needs to be returned; a door must
								// be a family instance in the Doors category.
								collector.OfClass(typeof(FamilyInstance));
								collector.OfCategory(BuiltInCategory.OST_Doors);
							}
						   ),
			new ElementType("window",
							BuiltInParameter.ALL_MODEL_MARK,
							new IsOfTypeDelegate((Element elem) => elem is FamilyInstance &&
														elem.Category.Id == new ElementId(BuiltInCategory.OST_Windows)),
							delegate(FilteredElementCollector collector)
							{
								collector.OfClass(typeof(FamilyInstance));
								collector.OfCategory(BuiltInCategory.OST_Windows);
							}
						   ),
			new ElementType("space",
							BuiltInParameter.ROOM_NUMBER,
							new IsOfTypeDelegate((Element elem) => elem is Space),
							delegate(FilteredElementCollector collector)
							{
								collector.WherePasses(new SpaceFilter());
								return;
							}
						   )
		};

		public override string ToString()
		{
			// Returning Name lets an entry show as its short name wherever it is turned into text.
			return Name;
		}

		/// <summary>
		/// Test used to tell whether a given element belongs to this kind.
		/// </summary>
		public delegate bool IsOfTypeDelegate(Element elem);

		/// <summary>
		/// Adds this kind's filters to a collector the caller owns; the collector is changed in
		/// place.
		/// </summary>
		public delegate void AddFilterDelegate(FilteredElementCollector collector);

		public IsOfTypeDelegate IsOfType;

		public AddFilterDelegate AddFilter;

		// fields

		public string Name;

		/// <summary>
		/// Rooms and spaces keep their number in ROOM_NUMBER, while doors and windows use the Mark
		/// parameter.
		/// </summary>
		public BuiltInParameter ElementParameter;

		// constructors

		public ElementType(string name, BuiltInParameter elementParameter, IsOfTypeDelegate isOfType, AddFilterDelegate addFilter)
		{
			Name = name;
			ElementParameter = elementParameter;
			IsOfType = isOfType;
			AddFilter = addFilter;
		}
	}
}
