// Stand-in for B83.ExpressionParser (formula evaluator, a small working replacement): the arithmetic is handed to System.Data's DataTable.Compute.
using System;
using System.Data;
using System.Globalization;

namespace B83.ExpressionParser
{
    public class Expression
    {
        readonly string text;

        internal Expression(string text)
        {
            this.text = text;
        }

        /// <summary>The value of the arithmetic (+ - * / % and parentheses); the game substitutes its variables into the text first.</summary>
        public double Value
        {
            get
            {
                using (var table = new DataTable())
                {
                    table.Locale = CultureInfo.InvariantCulture;
                    return Convert.ToDouble(table.Compute(text, null), CultureInfo.InvariantCulture);
                }
            }
        }
    }

    public class ExpressionParser
    {
        public Expression EvaluateExpression(string expression)
        {
            return new Expression(expression);
        }
    }
}
