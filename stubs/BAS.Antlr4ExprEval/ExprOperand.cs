// Stand-in for BAS.Antlr4ExprEval: the result of an evaluation.
namespace BAS.Antlr4ExprEval
{
    public enum ExprExecuteStatus
    {
        Success,
        Failure
    }

    public class ExprOperand
    {
        public ExprOperand(ExprExecuteStatus executeStatus, object value)
        {
            ExecuteStatus = executeStatus;
            Value = value;
        }

        public ExprExecuteStatus ExecuteStatus { get; }
        public object Value { get; }
    }
}
