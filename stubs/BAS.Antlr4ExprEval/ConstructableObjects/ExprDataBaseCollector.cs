// Stand-in for BAS.Antlr4ExprEval: the variables an expression is evaluated over.
using System.Collections.Generic;

namespace BAS.Antlr4ExprEval.ConstructableObjects
{
    public class ExprDataBaseCollector
    {
        internal Dictionary<string, object> Variables { get; } = new Dictionary<string, object>();

        public void RegisterVariable(string name, object value)
        {
            Variables[name] = value;
        }
    }
}
