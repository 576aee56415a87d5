/*
 * Static properties hold the PfV view models and one combined config collection for the process;
 * the settings window fills AllConfigsHolder on save, and the config controls read FamiliesHolder.
 */
using Belmevex.Suite.RVT.Modules.PfvManager.ViewModel;

namespace Belmevex.Suite.RVT.Modules.PfvManager.Control
{
	public class DataHolder
	{
		public static FamiliesViewModel FamiliesHolder { get; set; }

		public static WallsConfigViewModel WallConfigsHolder { get; set; }

		public static FloorsConfigViewModel FloorConfigsHolder { get; set; }

		public static SlitsConfigViewModel SlitConfigsHolder { get; set; }

		public static ParametersConfigViewModel ParameterConfigsHolder { get; set; }

		public static AllConfigsCollection AllConfigsHolder { get; set; }
	}
}
