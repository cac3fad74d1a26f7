// Stand-in for BAS.Antlr4ExprEval: evaluates the expression with System.Data's expression engine,
// over a one-row DataTable that has a column for each registered variable.
using System;
using System.Data;
using System.Linq;
using BAS.Antlr4ExprEval.ConstructableObjects;

namespace BAS.Antlr4ExprEval
{
    public class ExprExecuteRelated
    {
        private readonly ExprTree _expr;
        private readonly ExprDataBaseCollector _dataCollector;

        public ExprExecuteRelated(ExprTree expr, ExprDataBaseCollector dataCollector)
        {
            _expr = expr;
            _dataCollector = dataCollector;
        }

        public ExprOperand Eval()
        {
            DataTable table = new DataTable();
            foreach (var variable in _dataCollector.Variables)
            {
                table.Columns.Add(variable.Key, variable.Value?.GetType() ?? typeof(object));
            }
            DataRow row = table.Rows.Add(_dataCollector.Variables.Values.Select(v => v ?? DBNull.Value).ToArray());
            try
            {
                object value = row[table.Columns.Add(null, typeof(object), _expr.ToString())];
                return new ExprOperand(ExprExecuteStatus.Success, value == DBNull.Value ? null : value);
            }
            catch (DataException)
            {
                return new ExprOperand(ExprExecuteStatus.Failure, null);
            }
        }
    }
}
