/*
 * Groups two observable collections: the project's families, and families paired with their
 * symbols as RevitFamily items.
 */
using System.Collections.ObjectModel;
using Autodesk.Revit.DB;

namespace Belmevex.Suite.RVT.Modules.PfvManager.Model
{
	public class Collections
	{
		public ObservableCollection<Family> FamilyCollection { get; set; }

		public ObservableCollection<RevitFamily> FamiliesWithFamilySymbols { get; set; }
	}
}
