/*
 * Holds a job's rods, its rods left unprocessed, its stock items and its slugs as four mutable
 * lists that callers read and fill.
 */
using System.Collections.Generic;

namespace belmevex.Cutter.Model
{
    public interface IJob
    {
        List<IRod> Rods { get; set; }
        List<IRod> RodsNotProcessed { get; set; }

        List<IStockItem> StockItems { get; set; }
        List<ISlug> Slugs { get; set; }
    }

    public class Job : IJob
    {
        #region Properties

        /// <summary>
        /// Each list starts empty, so Add works without a null check unless a setter replaces the
        /// list.
        /// </summary>
        public List<IStockItem> StockItems { get; set; } = new List<IStockItem>();
        public List<ISlug> Slugs { get; set; } = new List<ISlug>();

        public List<IRod> Rods { get; set; } = new List<IRod>();
        public List<IRod> RodsNotProcessed { get; set; } = new List<IRod>();

        #endregion Properties
    }
}
