/*
 * Reads values out of the size tables of one Revit family. The constructor binds the family's
 * FamilySizeTableManager, and every later call looks up its table again by a name fragment, so the
 * manager is the only state kept. GetValuesFromColumn parses one column as numbers.
 * GetRowValuesFromGivenInput uses two such columns as inclusive lower and upper bounds to choose a
 * row, then returns every cell of that row as a display string.
 */
using System.Collections.Generic;
using System.Globalization;

using Autodesk.Revit.DB;

namespace JalriTix.Cad.Rme.LookupTables
{
    public class LookupManager
    {
        private FamilySizeTableManager TableManager { get; }
        public LookupManager(Document doc, ElementId familyId)
        {
            TableManager = FamilySizeTableManager.GetFamilySizeTableManager(doc, familyId);
        }

        /// <summary>
        /// Matching is a substring test in the order the manager lists the names, so the first
        /// table whose name contains the fragment wins. Any exception while listing or fetching
        /// tables is swallowed and gives null, the same result as no match.
        /// </summary>
        private FamilySizeTable GetLookupTable(string lookUpTableName)
        {
            try
            {
                var allTableNames = TableManager.GetAllSizeTableNames();
                foreach (var tableName in allTableNames)
                {
                    if (tableName.Contains(lookUpTableName))
                    {
                        return TableManager.GetSizeTable(tableName);
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        public List<double> GetValuesFromColumn(string lookUpTableName, string columnName)
        {
            var columnValues = new List<double>();

            // Fixed separators make parsing independent of the current culture: "12.5" parses as
            // 12.5 even under a locale that uses a comma as the decimal separator.
            var numberFormatInfoProvider = new NumberFormatInfo
            {
                NumberDecimalSeparator = ".",
                NumberGroupSeparator = ","
            };

            var lookupTable = GetLookupTable(lookUpTableName);
            if (lookupTable == null)
                return new List<double>();

            // If no header contains columnName, the index stays 0 and the first column is read
            // instead. Headers are also matched by substring, and the first match wins.
            var columnIndex = 0;
            for (int i = 0; i < lookupTable.NumberOfColumns; i++)
            {
                if (lookupTable.GetColumnHeader(i).Name.Contains(columnName))
                {
                    columnIndex = i;
                    break;
                }
            }

            for (int i = 0; i < lookupTable.NumberOfRows; i++)
            {
                var val = System.Convert.ToDouble(lookupTable.AsValueString(i, columnIndex), numberFormatInfoProvider);
                columnValues.Add(val);
            }

            return columnValues;
        }

        /// <summary>
        /// Returns the matching row as strings, or an empty list when the table is missing or no
        /// row's range holds inputVal.
        /// </summary>
        public List<string> GetRowValuesFromGivenInput(string lookUpTableName, double inputVal, string minValuesColumnName, string maxValuesColumnName)
        {
            var columnValues = new List<string>();

            var minValues = GetValuesFromColumn(lookUpTableName, minValuesColumnName);
            var maxValues = GetValuesFromColumn(lookUpTableName, maxValuesColumnName);

            var minMaxIndex = -1;
            // The loop has no break, so when ranges overlap the last matching row wins. With min
            // {0, 10} and max {20, 30}, an input of 15 fits both rows and row 1 is chosen. Both
            // bounds are inclusive.
            for (int i = 0; i < minValues.Count; i++)
            {
                if (inputVal >= minValues[i] && inputVal <= maxValues[i])
                {
                    minMaxIndex = i;
                }
            }

            if (minMaxIndex != -1)
            {
                columnValues = GetValuesFromGivenRowIndex(lookUpTableName, minMaxIndex);
            }

            return columnValues;
        }
        /// <summary>
        /// Cells come back as display strings in column order. The caller must pass a rowIndex that
        /// lies inside the table.
        /// </summary>
        private List<string> GetValuesFromGivenRowIndex(string lookUpTableName, int rowIndex)
        {
            var rowValues = new List<string>();

            var lookupTable = GetLookupTable(lookUpTableName);
            if (lookupTable == null)
                return new List<string>();

            for (int i = 0; i < lookupTable.NumberOfColumns; i++)
            {
                rowValues.Add(lookupTable.AsValueString(rowIndex, i));
            }

            return rowValues;
        }
    }
}
