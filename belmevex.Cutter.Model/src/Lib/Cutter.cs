using System.Collections.Generic;
using System.Linq;
using belmevex.Cutter.Model;
using belmevex.Cutter.Model.Support;
using Ninject;

namespace belmevex.Cutter.Lib
{
    public interface ICutter
    {
        void ProcessJob(IJob job, IKernel kernel);
    }

    public class Cutter : ICutter
    {
        /// <summary>
        /// Cuts the job's rods, by group key, from the stock item of the same key: the longest rod first, each into
        /// the first slug it fits (its prefab length plus one cut loss), the stock item's rest pieces first, a new
        /// stock length where none has room. The slugs, from the kernel, are added to Slugs; a rod with no stock
        /// item of its key, or longer than a stock length, goes to RodsNotProcessed.
        /// </summary>
        public void ProcessJob(IJob job, IKernel kernel)
        {
            foreach (var group in job.Rods.GroupBy(r => r.GetGroupKey()))
            {
                var stockItem = job.StockItems.FirstOrDefault(s => s.GetGroupKey() == group.Key);
                if (stockItem == null)
                {
                    job.RodsNotProcessed.AddRange(group);
                    continue;
                }
                var slugs = stockItem.GetRests().Select(rest => CreateSlug(kernel, stockItem, rest)).ToList();
                foreach (var rod in group.OrderByDescending(r => r.PrefabLengthCalculated))
                {
                    var slug = slugs.FirstOrDefault(s => Fits(s, rod));
                    if (slug == null)
                    {
                        slug = CreateSlug(kernel, stockItem, stockItem.StockLength);
                        if (!Fits(slug, rod))
                        {
                            job.RodsNotProcessed.Add(rod);
                            continue;
                        }
                        slugs.Add(slug);
                    }
                    slug.Cut(rod, rod.PrefabLengthCalculated);
                }
                job.Slugs.AddRange(slugs);
            }
        }

        private static bool Fits(ISlug slug, IRod rod)
        {
            return slug.FreeLength - slug.CutLoss >= rod.PrefabLengthCalculated;
        }

        private static ISlug CreateSlug(IKernel kernel, IStockItem stockItem, float length)
        {
            var slug = kernel.Get<ISlug>();
            slug.NominalDiameter = stockItem.NominalDiameter;
            slug.Material = stockItem.Material;
            slug.Typ = stockItem.Typ;
            slug.System = stockItem.System;
            slug.PrefabJob = stockItem.PrefabJob;
            slug.Length = length;
            slug.CutLoss = stockItem.Cutloss;
            return slug;
        }
    }
}
