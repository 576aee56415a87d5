/*
 * Serializable record of PfV settings: four double offsets, five level values held as ints, a flag
 * for MEP elements in linked models, and the slave element type.
 */
using System;
using JalriTix.Cad.Rme.AEC;

namespace Belmevex.Suite.RVT.Modules.PfvManager.Model
{
	[Serializable]
	public class GeneralSettings
	{
		public double Offset { get; set; }

		public double EquipmentOffset { get; set; }

		public double SlitOffset { get; set; }

		public double SlitOffsetThickness { get; set; }

		public int BottomLevelWall { get; set; }

		public int TopLevelWall { get; set; }

		public int BottomLevelFloor { get; set; }

		public int BottomLevelLabel { get; set; }

		public int TopLevelFloor { get; set; }

		public bool IsMepLinked { get; set; }

		public SlaveElementType slaveElementType { get; set; }
	}
}
