using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalriTix.Excel.OpenXML.Helper;

namespace belmevex.Cutter.Model.ChartGeneration.Excel
{
    /// <summary>
    /// Writes the cut plan to a workbook in the given folder.
    /// </summary>
    public class SlugGeneratorTwo
    {
        private readonly string _path;

        public SlugGeneratorTwo(string path)
        {
            _path = path;
        }

        /// <summary>
        /// One row per cut, group by group and slug by slug: the group key, the slug's number in its group, its
        /// stock length, the rod (position, system, Revit id), the cut length and the slug's rest. The file is
        /// named after the time of writing.
        /// </summary>
        public void CreateExcelFile(IEnumerable<IGrouping<string, Slug>> groupedSlugs)
        {
            var rows = new List<IEnumerable<object>>
            {
                new object[] { "Group", "Slug", "StockLength", "PositionNumber", "System", "RevitId", "Length", "Rest" }
            };
            foreach (var group in groupedSlugs)
            {
                int number = 1;
                foreach (var slug in group)
                {
                    rows.AddRange(slug.Cuts.Select(cut => new object[]
                    {
                        group.Key, number, slug.Length, cut.Key.PositionNumber, cut.Key.System, cut.Key.RevitId, cut.Value, slug.FreeLength
                    }));
                    number++;
                }
            }
            ExcelHelper.WriteSheet(Path.Combine(_path, $"Cutter_{DateTime.Now:yyyyMMdd_HHmmss}.xlsx"), "Cutter", rows);
        }
    }
}
