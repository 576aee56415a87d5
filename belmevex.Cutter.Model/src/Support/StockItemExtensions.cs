using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace belmevex.Cutter.Model.Support
{
    public static class StockItemExtensions
    {
        /// <summary>
        /// The rest pieces on hand, listed comma-separated in Rest ("0,0,0,0,0" is none): lengths above 0 only.
        /// </summary>
        public static IEnumerable<float> GetRests(this IStockItem stockItem)
        {
            return (stockItem.Rest ?? "").Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(r => float.Parse(r, CultureInfo.InvariantCulture)).Where(r => r > 0);
        }
    }
}
