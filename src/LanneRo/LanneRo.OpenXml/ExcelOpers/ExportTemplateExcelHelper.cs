/*
 * Fills the first worksheet of an Excel template with data rows by cloning one format row for each
 * data row. The DataTable overload builds a function that returns one row's values. It does this
 * either by evaluating each column info's expression against that row's fields or by taking the
 * table's columns in order. It passes that function, with the target column indexes, to the core
 * overload. The core overload copies the template, finds the format row from FormatRowIndex and
 * writes each value through SetCellData. It then removes the format row and shifts the rows below
 * it. ExcelTemplatePath and FormatRowIndex must be set before Export runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using LanneRo.OpenXml.Models;
using BAS.Antlr4ExprEval;
using BAS.Antlr4ExprEval.ConstructableObjects;

namespace LanneRo.OpenXml.ExcelOpers
{
    public class ExportTemplateExcelHelper
    {
        protected string _excelTemplatePath = string.Empty;
        /// <summary>
        /// Zero-based index of the format row, so 4 means sheet row 5. Any negative value,
        /// including the default -1, makes Export return false after the template has been copied.
        /// </summary>
        protected int _formatRowIndex = -1;

        public string ExcelTemplatePath { get => this._excelTemplatePath; set => this._excelTemplatePath = value; }
        public int FormatRowIndex { get => _formatRowIndex; set => _formatRowIndex = value; }

        public bool Export(DataTable dataTable, IEnumerable<ExcelExportColumnInfo> exportColumnInfos, string filename)
        {
            int rowCount = dataTable != null ? dataTable.Rows.Count : 0;
            List<int> exportExcelColumnIdxs = new List<int>();
            Func<int, List<object>> getRowCellValueListFunc = null;
            if (exportColumnInfos != null && exportColumnInfos.Count() > 0)
            {
                foreach (ExcelExportColumnInfo info in exportColumnInfos)
                {
                    exportExcelColumnIdxs.Add(info.ExcelColumnIndex);
                }
                // The value list is sized by the highest Excel column index, so it can be indexed
                // directly by column. With indexes 1 and 4, it has 5 slots, and slots 0, 2 and 3
                // stay null.
                int rowValueCount = exportExcelColumnIdxs.Max() + 1;

                getRowCellValueListFunc = drIdx =>
                 {
                     ExprDataBaseCollector dataCollector = new ExprDataBaseCollector();
                     dataCollector.RegisterVariable("DataRowIndex", drIdx);
                     dataCollector.RegisterVariable("DataTable", dataTable);
                     DataRow dr = dataTable.Rows[drIdx];
                     foreach (DataColumn col in dataTable.Columns)
                     {
                         // Each field is registered under its column name so expressions can refer
                         // to it; DBNull becomes null.
                         dataCollector.RegisterVariable(col.ColumnName, dr.IsNull(col) ? null : dr[col]);
                     }
                     List<object> list = new List<object>(new object[rowValueCount]);
                     foreach (ExcelExportColumnInfo info in exportColumnInfos)
                     {
                         // An expression that is missing or fails to evaluate leaves the cell as
                         // an empty string rather than null.
                         object valueObj = string.Empty;
                         if (info.Expr != null)
                         {
                             ExprOperand val = new ExprExecuteRelated(info.Expr, dataCollector).Eval();
                             if (val.ExecuteStatus == ExprExecuteStatus.Success)
                             {
                                 valueObj = val.Value;
                             }
                         }
                         // When two infos share a column index, the later one overwrites the
                         // earlier value.
                         list[info.ExcelColumnIndex] = valueObj;
                     }
                     return list;
                 };
            }
            else
            {
                // Without column infos, DataTable column i goes to Excel column i, so the value
                // list lines up with the column indexes.
                for (int i = 0; dataTable != null && i < dataTable.Columns.Count; i++)
                {
                    exportExcelColumnIdxs.Add(i);
                }

                getRowCellValueListFunc = drIdx =>
                {
                    DataRow dr = dataTable.Rows[drIdx];
                    List<object> list = new List<object>();
                    foreach (DataColumn col in dataTable.Columns)
                    {
                        list.Add(dr.IsNull(col) ? string.Empty : dr[col]);
                    }
                    return list;
                };
            }

            return Export(rowCount, exportExcelColumnIdxs, filename, getRowCellValueListFunc);
        }

        /// <summary>
        /// The function is called once per data row with indexes 0 to dataRowCount-1. It must
        /// return a list indexed by Excel column number that covers every index in
        /// exportExcelColumnIdxs.
        /// </summary>
        public bool Export(int dataRowCount, IEnumerable<int> exportExcelColumnIdxs, string filename, Func<int, List<object>> getRowCellValueListFunc)
        {
            // Writing to a different path copies the template there, overwriting any existing
            // file. A null path, or the template path itself, makes the template file be edited in
            // place.
            if (filename != null && !string.Equals(_excelTemplatePath, filename, StringComparison.OrdinalIgnoreCase))
            {
                string directory = System.IO.Path.GetDirectoryName(filename);
                if (!string.IsNullOrEmpty(directory) && !System.IO.Directory.Exists(directory))
                {
                    System.IO.Directory.CreateDirectory(directory);
                }
                System.IO.File.Copy(_excelTemplatePath, filename, true);
            }
            else
            {
                filename = _excelTemplatePath;
            }

            // With no rows, the copied template is left untouched and the call still counts as a
            // success.
            if (dataRowCount == 0)
            {
                return true;
            }

            using (SpreadsheetDocument excelDoc = SpreadsheetDocument.Open(filename, true))
            {
                Sheet theSheet = excelDoc.WorkbookPart.Workbook.Descendants<Sheet>().FirstOrDefault();
                Worksheet ws = ((WorksheetPart)excelDoc.WorkbookPart.GetPartById(theSheet.Id)).Worksheet;

                SharedStringTablePart shareStringPart = excelDoc.WorkbookPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();
                if (shareStringPart == null)
                {
                    // A workbook may have no shared string part yet, and string cells need one to
                    // hold their text.
                    shareStringPart = excelDoc.WorkbookPart.AddNewPart<SharedStringTablePart>();
                }
                if (shareStringPart.SharedStringTable == null)
                {
                    shareStringPart.SharedStringTable = new SharedStringTable();
                }
                SharedStringTable table = shareStringPart.SharedStringTable;

                SheetData sheetData = ws.GetFirstChild<SheetData>();
                List<Row> formatRowAfterRowList = new List<Row>();
                Row formatRow = GetFormatRow(sheetData, formatRowAfterRowList);
                if (formatRow == null)
                {
                    return false;
                }

                Row previousRow = formatRow;
                // The first data row takes the format row's own index, because the format row is
                // removed once all data rows are inserted.
                uint currentDataRowIndex = formatRow.RowIndex.Value;

                List<Tup<int, int>> writeCellExcelColIdx_formatIdxList = new List<Tup<int, int>>();

                List<Cell> formatRowCellList = new List<Cell>();
                foreach (Cell cell in formatRow.Elements<Cell>())
                {
                    formatRowCellList.Add(cell);
                }

                foreach (int excelColumnIdx in exportExcelColumnIdxs)
                {
                    // Builds the reference of this column in the format row, so column 2 with
                    // FormatRowIndex 4 gives "C5". Columns that have no cell in the format row are
                    // skipped and never written.
                    string cellColIdxToCompare = GetCellReference(excelColumnIdx, _formatRowIndex);
                    // New cells will inherit formatting from cells 
                    int cellIndexInRow = formatRowCellList.FindIndex(t => string.Equals(t.CellReference, cellColIdxToCompare, StringComparison.OrdinalIgnoreCase));
                    if (cellIndexInRow >= 0)
                    {
                        writeCellExcelColIdx_formatIdxList.Add(new Tup<int, int>(excelColumnIdx, cellIndexInRow));
                    }
                }

                for (int i = 0; i < dataRowCount; i++)
                {
                    // Each new row is a deep copy of the format row, so it keeps that row's cells
                    // and style indexes.
                    Row newRow = (Row)formatRow.Clone();
                    newRow.RowIndex = currentDataRowIndex;

                    // Inserting after the previous new row keeps the data rows in order below the
                    // format row.
                    previousRow = previousRow.InsertAfterSelf(newRow);

                    List<Cell> newRowCellList = new List<Cell>(formatRowCellList.Count);

                    string rowIndexString = currentDataRowIndex.ToString();
                    //!!!!!important: change child cell ref index which has same row index with new row
                    foreach (Cell cell in newRow.Elements<Cell>())
                    {
                        // Replaces each match of NATURAL_NUMBER_REGEX in the cloned reference with
                        // the new row number. Otherwise the cells would still point at the format
                        // row.
                        cell.CellReference = CompiledRegex.NATURAL_NUMBER_REGEX.Replace(cell.CellReference, rowIndexString);
                        newRowCellList.Add(cell);
                    }

                    {
                        List<object> objValueList = getRowCellValueListFunc(i);

                        foreach (var t in writeCellExcelColIdx_formatIdxList)
                        {
                            Cell cell = newRowCellList[t.Item2];
                            // Item1 is the Excel column index into the value list, and Item2 is
                            // the cell's position within the cloned row.
                            object objVal = objValueList[t.Item1];
                            SetCellData(cell, objVal, table);
                        }

                        currentDataRowIndex++;
                    }
                }

                //remove placeholder row (in case format position occupied too many row space,remove it)
                formatRow.Remove();

                //offset cell ref index
                foreach (Row row in formatRowAfterRowList)
                {
                    // Rows below the format row move down by dataRowCount-1. With the format row
                    // at 5 and three data rows filling 5 to 7, the old row 6 becomes row 8.
                    uint newRowIndex = Convert.ToUInt32(row.RowIndex.Value + (dataRowCount - 1));
                    row.RowIndex = newRowIndex;
                    string rowIndexString = newRowIndex.ToString();
                    foreach (Cell cell in row.Elements<Cell>())
                    {
                        cell.CellReference = CompiledRegex.NATURAL_NUMBER_REGEX.Replace(cell.CellReference, rowIndexString);

                    }
                }

                return true;
            }
        }

        private void SetCellData(Cell cell, object value, SharedStringTable sharedStringTable)
        {
            // Numbers are written in invariant culture with no data type, so the decimal separator
            // is always a dot.
            if (IsNumberType(value))
            {
                string valueString = Convert.ToString(value, CultureInfo.InvariantCulture);
                cell.CellValue = new CellValue(valueString);
                cell.DataType = null;
            }
            else if (value is DateTime)
            {
                // Dates are stored as OLE Automation serial numbers, and the cell's style index is
                // replaced with 1.
                DateTime dt = Convert.ToDateTime(value);
                double oaDateTime = dt.ToOADate();
                string valueString = oaDateTime.ToString(CultureInfo.InvariantCulture);
                cell.CellValue = new CellValue(valueString);
                cell.StyleIndex = 1U;
                cell.DataType = null;
            }
            else
            {
                // Every other value, including null, bool and char, is written as shared string
                // text; null becomes an empty string.
                string valueString = value == null ? string.Empty : value.ToString();
                IEnumerable<SharedStringItem> items = sharedStringTable.Elements<SharedStringItem>();

                int index = GetSharedStringItemIndex(items, valueString);
                if (index == -1)
                {
                    // The new item is appended at the end, so its index equals the count before
                    // appending. A table with 3 items gives the new text index 3.
                    index = items.Count();
                    // Add item
                    SharedStringItem item = new SharedStringItem();
                    item.Text = new Text(valueString);
                    sharedStringTable.Append(item);
                }

                cell.DataType = CellValues.SharedString;
                cell.CellValue = new CellValue(index.ToString());
            }
        }

        private int GetSharedStringItemIndex(IEnumerable<SharedStringItem> list, string text)
        {
            int i = -1;
            foreach (SharedStringItem item in list)
            {
                i++;
                // Items without a plain Text child are never matched, but they still advance the
                // index so positions stay correct.
                if (item.Text != null && item.Text.Text == text)
                {
                    return i;
                }
            }
            return -1;
        }

        private bool IsNumberType(object value)
        {
            // Only these boxed numeric types count as numbers.
            if (value is int || value is double || value is long || value is short
                || value is float || value is byte || value is decimal || value is ulong
                || value is ushort || value is sbyte || value is uint)
            {
                return true;
            }
            return false;
        }

        private Row GetFormatRow(SheetData sheetData, List<Row> formatRowAfterRowList)
        {
            Row formatRow = null;
            if (_formatRowIndex >= 0)
            {
                //current data row index
                uint rowIndex = (uint)_formatRowIndex + 1;

                foreach (Row row in sheetData.Elements<Row>())
                {
                    if (row.RowIndex.Value == rowIndex)
                    {
                        formatRow = row;
                    }
                    else if (row.RowIndex.Value > rowIndex)
                    {
                        // Rows after the format row are collected so Export can shift them down
                        // after the insertion.
                        formatRowAfterRowList.Add(row);
                    }
                }
            }
            return formatRow;
        }

        string GetCellReference(int colIndex, int rowIndex)
        {
            // Both indexes are zero-based: (2, 4) gives "C5".
            return GetExcelCol(colIndex) + (rowIndex + 1).ToString();
        }

        /// <summary>
        /// Converts letters into a zero-based column index and ignores any other characters, so
        /// "C5" reads as C. "AB" gives -1 + 2 + 1*26 = 27.
        /// </summary>
        long GetExcelCol(string col)
        {
            long n = -1;
            int pos = 0;
            for (int i = col.Length - 1; i >= 0; i--)
            {
                int tmp = col[i];
                if (tmp >= 65 && tmp <= 90)
                {
                    n += (tmp - 64) * (long)Math.Pow(26, pos++);
                }
                else if (tmp >= 97 && tmp <= 122)
                {
                    n += (tmp - 96) * (long)Math.Pow(26, pos++);
                }
            }
            return n;
        }

        string GetExcelCol(decimal number)
        {
            decimal n26 = 26m;
            // Works one-based like bijective base 26, so a remainder of 0 means Z. For 27, number
            // becomes 28, 28 % 26 = 2 gives B, (28-2)/26 = 1 gives A, and the result is "AB".
            number++;
            StringBuilder sb = new StringBuilder();
            while (number > decimal.Zero)
            {
                decimal current = number % n26;
                if (current == decimal.Zero)
                {
                    current = n26;
                }
                sb.Insert(0, (char)(current + 64m));
                number = (number - current) / n26;
            }
            return sb.ToString();
        }
    }
}
