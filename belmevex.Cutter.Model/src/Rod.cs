namespace belmevex.Cutter.Model
{
    public interface IRod : IBaseInfo
    {
        #region Properties

        /// <summary>
        /// POS in the Job
        /// </summary>
        string PositionNumber { get; set; }

        string System { get; set; }

        /// <summary>
        /// VOB length of the  rod
        /// </summary>
        int VOBLength { get; set; }

        /// <summary>
        /// Fitting at the rod start
        /// </summary>
        string PipeFitting1 { get; set; }

        /// <summary>
        /// POS number formula for Fitting at the rod start (weld seam)
        /// </summary>
        string POSFT1 { get; set; }

        /// <summary>
        /// Fitting at the rod end
        /// </summary>
        string PipeFitting2 { get; set; }

        /// <summary>
        /// POS number formula for Fitting at the rod end (weld seam)
        /// </summary>
        string POSFT2 { get; set; }

        /// <summary>
        /// Free field for extern use
        /// </summary>
        string Comment { get; set; }

        /// <summary>
        /// Z1 and Z2 are float while VOBLength is int, so mixing them in arithmetic promotes to
        /// float.
        /// </summary>
        float Z1 { get; set; }

        float Z2 { get; set; }

        float PrefabLength { get; set; }

        /// <summary>
        /// Kept separate from PrefabLength so a given value and a computed one can be compared.
        /// </summary>
        float PrefabLengthCalculated { get; set; }

        string RevitId { get; set; }

        /// <summary>
        /// Name of thr used job
        /// </summary>
        string PrefabJob { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Redeclares the base method; the shown Rod inherits the BaseInfo implementation, so its
        /// key ignores System and PositionNumber.
        /// </summary>
        new string GetGroupKey();

        #endregion Methods
    }

    /// <summary>
    /// All properties are plain auto-properties with no validation; lengths may be zero or
    /// negative.
    /// </summary>
    public class Rod : BaseInfo, IRod
    {
        #region Properties

        /// <summary>
        /// POS in the Job
        /// </summary>
        public string PositionNumber { get; set; }

        public string System { get; set; }

        /// <summary>
        /// Free field for extern use
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// VOB length of the  rod
        /// </summary>
        public int VOBLength { get; set; }

        /// <summary>
        /// Fitting at the rod start
        /// </summary>
        public string PipeFitting1 { get; set; }

        /// <summary>
        /// POS number formula for Fitting at the rod start (weld seam)
        /// </summary>
        public string POSFT1 { get; set; }

        /// <summary>
        /// Fitting at the rod end
        /// </summary>
        public string PipeFitting2 { get; set; }

        /// <summary>
        /// POS number formula for Fitting at the rod end (weld seam)
        /// </summary>
        public string POSFT2 { get; set; }

        public float Z1 { get; set; }

        public float Z2 { get; set; }

        /// <summary>
        /// Float lengths accumulate rounding error when many are summed.
        /// </summary>
        public float PrefabLength { get; set; }

        public float PrefabLengthCalculated { get; set; }

        /// <summary>
        /// Stored as text so any external id format fits.
        /// </summary>
        public string RevitId {get;set;}
        /// <summary>
        /// Name of thr used job
        /// </summary>
        public string PrefabJob { get; set; }

        #endregion Properties
    }
}
