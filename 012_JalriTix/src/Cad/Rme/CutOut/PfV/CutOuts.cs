namespace JalriTix.Cad.Rme.CutOut.PfV
{
    /// <summary>
    /// PfV openings (cut-outs) for MEP elements crossing walls and slabs.
    /// </summary>
    public partial class CutOuts
    {
        /// <summary>
        /// A master opening, or a slit through a wall or slab.
        /// </summary>
        public enum PfVType
        {
            Master,
            Slit
        }
    }
}
