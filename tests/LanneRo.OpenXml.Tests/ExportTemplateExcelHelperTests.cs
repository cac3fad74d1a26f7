/*
 * Checks ExportTemplateExcelHelper against the template.xlsx beside the test binaries by exporting
 * into a temp file, reading every cell back through the private Export helper, and comparing cell
 * references with expected text. With column infos, each expression's result goes to its
 * ExcelColumnIndex. With no column infos, the DataTable columns are written in order. The callback
 * overload takes a row count, column indexes and a value list for each row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using LanneRo.OpenXml.ExcelOpers;
using LanneRo.OpenXml.Models;
using Xunit;

namespace LanneRo.OpenXml.Tests
{
    public class ExportTemplateExcelHelperTests
    {
        [Fact]
        public void ExportWithColumnInfos_EvaluatesEachExpressionIntoItsColumn()
        {
            var cells = Export((helper, filename) => helper.Export(CreateDataTable(), new[]
            {
                new ExcelExportColumnInfo("Name", 0),
                new ExcelExportColumnInfo("Qty", 1),
                new ExcelExportColumnInfo("Price", 2),
                new ExcelExportColumnInfo("Qty * Price", 3),
                new ExcelExportColumnInfo("Date", 4)
            }, filename));

            // FormatRowIndex 1 puts the first DataTable row in spreadsheet row 2, so the three
            // rows fill rows 2 to 4.
            Assert.Equal("\"Apples\"", cells["A2"]);
            Assert.Equal("3", cells["B2"]);
            // Qty * Price for Apples is 3 * 1.5 = 4.5.
            Assert.Equal("4.5", cells["D2"]);
            // A date is stored as its serial day number, 46357 for 1 Dec 2026, and the cell
            // carries style index 1.
            Assert.Equal("46357 s1", cells["E2"]);
            Assert.Equal("\"Plums\"", cells["A4"]);
            // 10 * 0.4m keeps the decimal scale, giving 4.0.
            Assert.Equal("4.0", cells["D4"]);
        }

        [Fact]
        public void ExportWithColumnInfos_UnknownOrBlankExpressionGivesEmptyCell()
        {
            var cells = Export((helper, filename) => helper.Export(CreateDataTable(), new[]
            {
                new ExcelExportColumnInfo("Name", 0),
                new ExcelExportColumnInfo("Missing * 2", 1),
                new ExcelExportColumnInfo(" ", 2)
            }, filename));

            Assert.Equal("\"Apples\"", cells["A2"]);
            // Missing names no column and " " is blank, and both come out as an empty string cell,
            // read back as two quotes.
            Assert.Equal("\"\"", cells["B2"]);
            Assert.Equal("\"\"", cells["C2"]);
        }

        [Fact]
        public void ExportWithSparseColumnInfos_WritesByExcelColumnIndex()
        {
            var cells = Export((helper, filename) => helper.Export(CreateDataTable(), new[]
            {
                new ExcelExportColumnInfo("Name", 0),
                new ExcelExportColumnInfo("Qty * Price", 3)
            }, filename));

            Assert.Equal("\"Apples\"", cells["A2"]);
            // The dictionary indexer throws on a missing key, so these asserts mean B2 and C2
            // exist as cells with neither a value nor a style.
            Assert.Null(cells["B2"]);
            Assert.Null(cells["C2"]);
            Assert.Equal("4.5", cells["D2"]);
        }

        [Fact]
        public void ExportWithoutColumnInfos_WritesColumnsInOrder()
        {
            // A null column list writes the DataTable columns left to right, so Date lands in
            // column D.
            var cells = Export((helper, filename) => helper.Export(CreateDataTable(), null, filename));

            Assert.Equal("\"Pears\"", cells["A3"]);
            Assert.Equal("2", cells["B3"]);
            Assert.Equal("2.25", cells["C3"]);
            // 46358 is the serial day number of 2 Dec 2026.
            Assert.Equal("46358 s1", cells["D3"]);
        }

        [Fact]
        public void Export_MovesRowsBelowFormatRowDown()
        {
            var cells = Export((helper, filename) => helper.Export(CreateDataTable(), null, filename));

            Assert.Equal("\"Plums\"", cells["A4"]);
            // The template's End text is expected just below the three data rows.
            Assert.Equal("\"End\"", cells["A5"]);
        }

        [Fact]
        public void ExportWithRowCallback_WritesEachRowsValues()
        {
            // Two rows are written, and only list positions 0 and 2 are used, going into columns A
            // and C. The callback's i = 1 fills spreadsheet row 3, giving 1 * 10 = 10 in C3.
            var cells = Export((helper, filename) => helper.Export(2, new[] { 0, 2 }, filename,
                i => new List<object> { "Row " + i, "skipped", i * 10 }));

            Assert.Equal("\"Row 0\"", cells["A2"]);
            Assert.Null(cells["B2"]);
            Assert.Equal("10", cells["C3"]);
            Assert.Equal("\"End\"", cells["A4"]);

            var noFormatRow = new ExportTemplateExcelHelper { ExcelTemplatePath = Path.Combine(AppContext.BaseDirectory, "template.xlsx") };
            string filename = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            // Without FormatRowIndex the export reports failure. File.Delete does not throw if no
            // file was created.
            Assert.False(noFormatRow.Export(1, new[] { 0 }, filename, i => new List<object> { "Row" }));
            File.Delete(filename);

            var helper = new ExportTemplateExcelHelper { ExcelTemplatePath = noFormatRow.ExcelTemplatePath, FormatRowIndex = 1 };
            string filenameWithoutDirectory = Guid.NewGuid() + ".xlsx";
            // A bare file name resolves against the current directory.
            Assert.True(helper.Export(1, new[] { 0 }, filenameWithoutDirectory, i => new List<object> { "Row" }));
            File.Delete(filenameWithoutDirectory);
        }

        private static DataTable CreateDataTable()
        {
            var dataTable = new DataTable();
            dataTable.Columns.Add("Name", typeof(string));
            dataTable.Columns.Add("Qty", typeof(int));
            dataTable.Columns.Add("Price", typeof(decimal));
            dataTable.Columns.Add("Date", typeof(DateTime));
            dataTable.Rows.Add("Apples", 3, 1.5m, new DateTime(2026, 12, 1));
            dataTable.Rows.Add("Pears", 2, 2.25m, new DateTime(2026, 12, 2));
            dataTable.Rows.Add("Plums", 10, 0.4m, new DateTime(2026, 12, 3));
            return dataTable;
        }

        // Exports into a copy of the template and reads back each cell: strings quoted, styles as " s1".
        private static Dictionary<string, string> Export(Func<ExportTemplateExcelHelper, string, bool> export)
        {
            var helper = new ExportTemplateExcelHelper
            {
                ExcelTemplatePath = Path.Combine(AppContext.BaseDirectory, "template.xlsx"),
                FormatRowIndex = 1
            };
            // A new GUID name for each call keeps exports from overwriting each other.
            string filename = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            Assert.True(export(helper, filename));

            var cells = new Dictionary<string, string>();
            using (var doc = SpreadsheetDocument.Open(filename, false))
            {
                // A shared-string cell holds an index into this list, in table order.
                var strings = doc.WorkbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().Select(i => i.InnerText).ToList();
                // Single throws unless the workbook has exactly one worksheet.
                foreach (var cell in doc.WorkbookPart.WorksheetParts.Single().Worksheet.Descendants<Cell>())
                {
                    string value = cell.CellValue?.Text;
                    if (cell.DataType?.Value == CellValues.SharedString)
                    {
                        value = "\"" + strings[int.Parse(value)] + "\"";
                    }
                    // Add throws if a cell reference repeats.
                    cells.Add(cell.CellReference, cell.StyleIndex == null ? value : value + " s" + cell.StyleIndex.Value);
                }
            }
            // The delete comes after the using block has closed the package, because an open file
            // cannot be deleted on Windows.
            File.Delete(filename);
            return cells;
        }
    }
}
