/*
 * Wraps an expression in Min or Max when the rule has a bound part. Only the first part containing
 * <= is used, and it wins over any part with >=. Expand returns the part it used, or null when
 * neither operator appears; in that case expanded is the expression unchanged.
 */
namespace ProcessCodeLexer.RuleHandling
{
    using System.Linq;

    /// <summary>
    /// Expansion is done when a rule part with a "&lt;=" or "&gt;=" bound is found on existing expression.
    /// Expression is expanded to Min and Max functions.
    /// </summary>
    internal class MinMaxExpansion
    {
        private const string MinOperator = "<=";
        private const string MaxOperator = ">=";
        private readonly string expression;
        private readonly Rule rule;

        private MinMaxExpansion(Rule rule, string expression)
        {
            this.rule = rule;
            this.expression = expression;
        }

        internal static string Expand(Rule rule, string expression, out string expanded)
        {
            var mxExpansion = new MinMaxExpansion(rule, expression);
            return mxExpansion.Expand(out expanded);
        }

        private string Expand(out string expanded)
        {
            expanded = expression;
            var minPart =
                rule.Parts.FirstOrDefault(p => p.Contains(MinOperator));
            if (minPart != null)
            {
                expanded = "Min(" + expression + ";";
                // Every '<=' in the part is removed, so expression x with part <=10 gives
                // Min(x;10).
                expanded += minPart.Replace(MinOperator, "") + ")";
                return minPart;
            }
            var maxParts = rule.Parts.FirstOrDefault(p => p.Contains(MaxOperator));
            if (maxParts != null)
            {
                expanded = "Max(" + expression + ";";
                expanded += maxParts.Replace(MaxOperator, "") + ")";
                return maxParts;
            }
            return null;
        }
    }
}
