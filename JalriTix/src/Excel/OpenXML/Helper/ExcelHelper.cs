/*
 * Builds a single-sheet .xlsx through the Open XML SDK. WriteSheet assembles the workbook, the
 * worksheet and the sheet list, and CreateCell turns each value into a cell by its runtime type.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace JalriTix.Excel.OpenXML.Helper
{
    public static class ExcelHelper
    {
        /// <summary>
        /// Writes a workbook of one sheet, one row per entry: numbers as numbers, everything else as text, null as
        /// an empty cell. An existing file is replaced.
        /// </summary>
        public static void WriteSheet(string filePath, string sheetName, IEnumerable<IEnumerable<object>> rows)
        {
            using (var document = SpreadsheetDocument.Create(filePath, SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Workbook();
                var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                // Cells and rows carry no references, so each row fills columns from A onward and
                // rows follow one another; a null still takes up its column.
                var sheetData = new SheetData(rows.Select(row => new Row(row.Select(CreateCell))));
                worksheetPart.Worksheet = new Worksheet(sheetData);
                // The relationship id links the sheet entry to the worksheet part; SheetId 1
                // suffices for the only sheet.
                workbookPart.Workbook.AppendChild(new Sheets(new Sheet
                {
                    Id = workbookPart.GetIdOfPart(worksheetPart),
                    SheetId = 1,
                    Name = sheetName
                }));
                workbookPart.Workbook.Save();
            }
        }

        private static Cell CreateCell(object value)
        {
            switch (value)
            {
                case null:
                    return new Cell();
                // Only these types count as numbers; others, such as short or byte, go to default
                // and become text.
                case int _:
                case long _:
                case float _:
                case double _:
                case decimal _:
                    // Written in the invariant culture, so 1.5 is stored as "1.5" whatever the
                    // current culture.
                    return new Cell
                    {
                        DataType = CellValues.Number,
                        CellValue = new CellValue(System.Convert.ToString(value, CultureInfo.InvariantCulture))
                    };
                default:
                    return new Cell
                    {
                        DataType = CellValues.InlineString,
                        InlineString = new InlineString(new Text(value.ToString()))
                    };
            }
        }
    }
}
