namespace JalriTix.Cad.Rme.CutOut.PfV
{
    /// <summary>
    /// PfV openings (cut-outs) for MEP elements crossing walls and slabs.
    /// </summary>
    public partial class CutOuts
    {
        /// <summary>
        /// A master opening around several elements, a slit through a wall or slab, or a slave opening for one element.
        /// </summary>
        public enum PfVType
        {
            Master,
            Slit,
            Slave
        }
    }
}
