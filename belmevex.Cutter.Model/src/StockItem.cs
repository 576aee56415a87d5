namespace belmevex.Cutter.Model
{
    /// <summary>
    /// Describes stock lengths on hand; a cut plan turns them into slugs.
    /// </summary>
    public interface IStockItem : IBaseInfo
    {
        #region Properties

        /// <summary>
        /// Length of the stock item
        /// </summary>
        float StockLength { get; set; }

        /// <summary>
        /// is stock ware
        /// </summary>
        bool Stockware { get; set; }

        /// <summary>
        /// delta between 2 cuts in mm
        /// </summary>
        int Cutloss { get; set; }

        /// <summary>
        /// group of systems not used at the moment
        /// </summary>
        string System { get; set; }

        /// <summary>
        /// name of the used job
        /// </summary>
        string PrefabJob { get; set; }

        /// <summary>
        /// rest of piece length after Cututting
        /// </summary>
        string Rest { get; set; }

        #endregion Properties
    }

    public class StockItem : BaseInfo, IStockItem
    {
        #region Properties

        public float StockLength { get; set; }

        public bool Stockware { get; set; }

        /// <summary>
        /// Cutloss is int millimetres, matching Slug.CutLoss, which is spelled differently.
        /// </summary>
        public int Cutloss { get; set; }

        public string System { get; set; }

        public string PrefabJob { get; set; }

        /// <summary>
        /// Rest is a string, unlike the float Slug.FreeLength, so it must be converted when copied
        /// across.
        /// </summary>
        public string Rest { get; set; }

        #endregion Properties
    }
}
