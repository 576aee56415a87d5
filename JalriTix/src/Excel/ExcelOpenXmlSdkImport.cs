/*
 * Turns every sheet of an .xlsx workbook into a DataTable of string columns. The first stored row
 * of a sheet sets both the number and the names of the columns. Each later row becomes a data row
 * whose cells are placed by the column letters of their references. Cell text comes from the
 * shared string table, an inline string or the raw stored value, so no number format is applied.
 */
using System.Data;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace JalriTix.Excel
{
    /// <summary>
    /// Reads an Excel workbook (.xlsx) with the Open XML SDK: a table per sheet, named after it;
    /// the first row names the columns, the rows below are the data, every value as text.
    /// </summary>
    public static class ExcelOpenXmlSdkImport
    {
        public static DataSet OpenExcelDataSet(string path)
        {
            var dataSet = new DataSet();
            using (var document = SpreadsheetDocument.Open(path, false))
            {
                var workbook = document.WorkbookPart;
                var strings = workbook.SharedStringTablePart?.SharedStringTable.Elements<SharedStringItem>().Select(s => s.InnerText).ToList();
                foreach (Sheet sheet in workbook.Workbook.Sheets)
                {
                    var table = dataSet.Tables.Add(sheet.Name);
                    var rows = ((WorksheetPart)workbook.GetPartById(sheet.Id)).Worksheet.Descendants<Row>().ToList();
                    foreach (var row in rows)
                    {
                        // Sized from the header, so data cells right of the last header column are
                        // dropped.
                        var values = new object[table.Columns.Count];
                        foreach (Cell cell in row.Elements<Cell>())
                        {
                            // Cells are placed by their reference, not their order, so a cell that
                            // is not stored leaves its column empty.
                            int column = ColumnIndex(cell.CellReference);
                            string value = cell.DataType?.Value == CellValues.SharedString ? strings[int.Parse(cell.InnerText)]
                                : cell.DataType?.Value == CellValues.InlineString ? cell.InlineString.InnerText : cell.CellValue?.Text;
                            if (row == rows[0])
                            {
                                // Header cells may skip columns: with headers only in A1 and C1,
                                // reading C1 adds Column2 and Column3 and renames the third, so B
                                // keeps the name Column2.
                                while (table.Columns.Count <= column)
                                    table.Columns.Add("Column" + (table.Columns.Count + 1), typeof(string));
                                table.Columns[column].ColumnName = value;
                            }
                            else if (column < values.Length && value != null)
                            {
                                values[column] = value;
                            }
                        }
                        if (row != rows[0])
                            table.Rows.Add(values);
                    }
                }
            }
            return dataSet;
        }

        /// <summary>The zero-based column of a cell reference such as "AB12".</summary>
        private static int ColumnIndex(string reference)
        {
            // Letters are read as base 26 with A=1: "AB12" gives 1*26+2=28, and minus 1 that is
            // 27.
            return reference.TakeWhile(char.IsLetter).Aggregate(0, (index, letter) => index * 26 + char.ToUpper(letter) - 'A' + 1) - 1;
        }
    }
}
