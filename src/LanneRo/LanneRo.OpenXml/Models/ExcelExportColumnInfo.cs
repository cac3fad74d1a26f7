/*
 * Pairs an optional expression with the zero-based Excel column that receives its result during a
 * DataTable export.
 */
using BAS.Antlr4ExprEval;

namespace LanneRo.OpenXml.Models
{
    public class ExcelExportColumnInfo
    {
        public ExcelExportColumnInfo()
        {
        }

        public ExcelExportColumnInfo(ExprTree expr, int excelColumnIndex)
        {
            Expr = expr;
            ExcelColumnIndex = excelColumnIndex;
        }

        public ExcelExportColumnInfo(string exprString, int excelColumnIndex)
        {
            // A blank string gives no expression, and the exported cell is then an empty string.
            Expr = string.IsNullOrWhiteSpace(exprString) ? null : new ExprTree(exprString);
            ExcelColumnIndex = excelColumnIndex;
        }


        public ExprTree Expr { get; set; }
        public int ExcelColumnIndex { get; set; }
    }
}
