using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.AutoCAD.EditorInput;
using JalriTix.Cad.Aca.Property.Exchange;
using JalriTix.Excel;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Belmevex.Suite.ACD.UI.PropertyExchange.FromExcel
{
    /// <summary>
    /// Property values from an Excel workbook into the drawing's property sets: the first sheet, a
    /// row per object, its handle in the "Handle" column, a value in each "SetName:PropertyName"
    /// column.
    /// </summary>
    public class ExcelImport
    {
        public void Excel_Selection()
        {
            var editor = Application.DocumentManager.MdiActiveDocument.Editor;
            var file = editor.GetFileNameForOpen(new PromptOpenFileOptions("Excel file to import") { Filter = "Excel (*.xlsx)|*.xlsx" });
            if (file.Status != PromptStatus.OK)
                return;

            DataTable table = ExcelOpenXmlSdkImport.OpenExcelDataSet(file.StringResult).Tables[0];
            var columns = table.Columns.Cast<DataColumn>().ToList();
            var handle = columns.FindIndex(c => c.ColumnName.ToLower() == "handle");
            if (handle < 0)
            {
                editor.WriteMessage("\nThe sheet has no Handle column.\n");
                return;
            }
            new ImportProps(table, 0)
            {
                HandleColumn = handle,
                FingerprintColumn = handle,
                PropertyColumns = columns.Where(c => c.ColumnName.Contains(':')).Select(c => c.Ordinal).ToList()
            }.ApplyDataTableToProps();
        }
    }
}
