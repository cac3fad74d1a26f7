// Stand-in for BAS.Antlr4ExprEval: an expression kept as its text.
namespace BAS.Antlr4ExprEval
{
    public class ExprTree
    {
        private readonly string _text;

        public ExprTree(string text)
        {
            _text = text;
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
