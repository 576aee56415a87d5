namespace JalriTix.Cad.Rme.MEP.Vob.Prefabrication
{
    /// <summary>
    /// One exported pipe of a prefabrication job: a row of the prefab Excel file, an entry of its JSON file
    /// and the source of a cutter rod. Lengths in millimetres.
    /// </summary>
    public class Component
    {
        public string PrefabJob { get; set; }

        public string PositionNumber { get; set; }

        public string Typ { get; set; }

        public string System { get; set; }

        public string Material { get; set; }

        public int NominalDiameter { get; set; }

        public double ModelLength { get; set; }

        public int VOBLength { get; set; }

        public string PipeFitting1 { get; set; }

        public string POSFT1 { get; set; }

        public double Z1 { get; set; }

        public string PipeFitting2 { get; set; }

        public string POSFT2 { get; set; }

        public double Z2 { get; set; }

        public double PrefabLength { get; set; }

        /// <summary>
        /// The cut length: the VOB length, measured to the fittings' reference points, less the Z lengths of
        /// the fittings at both ends.
        /// </summary>
        public double PrefabLengthCalculated => VOBLength - Z1 - Z2;

        public string Comment { get; set; }

        public string RevitId { get; set; }
    }
}
