using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using JalriTix.Excel.OpenXML.Helper;

namespace JalriTix.Excel.OpenXML
{
    /// <summary>
    /// Writes a list of export objects to a workbook in the output folder: a header row of the public properties
    /// (by their DisplayName where one is given), then one row per object.
    /// </summary>
    public class PrefabExcelGenerator<T>
    {
        private readonly string _outputPath;

        public PrefabExcelGenerator(string outputPath)
        {
            _outputPath = outputPath;
        }

        /// <summary>
        /// Path of the last file written
        /// </summary>
        public string FilePathGenerated { get; private set; }

        /// <summary>
        /// The file is named after the prefab job and the time of writing.
        /// </summary>
        public void CreateExcelFile(List<T> items, string prefabJob)
        {
            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead).ToList();
            var rows = new List<IEnumerable<object>>
            {
                properties.Select(p => (object)(p.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? p.Name))
            };
            rows.AddRange(items.Select(item => properties.Select(p => p.GetValue(item))));
            FilePathGenerated = Path.Combine(_outputPath, $"Prefab_{prefabJob}_{DateTime.Now:yyyyMMdd_HHmmss}.xlsx");
            ExcelHelper.WriteSheet(FilePathGenerated, "Prefabrication", rows);
        }
    }
}
