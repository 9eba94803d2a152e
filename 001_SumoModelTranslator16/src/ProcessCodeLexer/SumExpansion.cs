/*
 * Turns an expression and a sum or mul rule part into one expanded expression. The part's argument
 * names an expandable file and sheet, and the rule is expanded again against that sheet. The
 * expression is then repeated once per resulting code line, with the argument replaced by that
 * line's column value. The copies are wrapped in parentheses and joined with + or *. An empty
 * string signals that nothing was expanded.
 */
using System.Collections.Generic;
using System.Linq;
using ProcessCodeReader;
using Utl;

namespace ProcessCodeLexer
{
    internal class SumExpansion
    {
        private readonly string expression;
        private readonly string ruleText;
        private readonly ExpansionSource modelController;
        private readonly Rule rule;

        private SumExpansion(string expression, string ruleText, ExpansionSource modelController, Rule rule)
        {
            this.expression = expression;
            this.ruleText = ruleText;
            this.modelController = modelController;
            this.rule = rule;
        }

        internal static string Expand(string expression, string ruleText, ExpansionSource modelController,
            Rule rule)
        {
            var sumExpansion = new SumExpansion(expression, ruleText, modelController, rule);
            return sumExpansion.Expand();
        }

        private string Expand()
        {
            var expansionRule = SourceCodeExtension.RegexArg.Match(ruleText).Value; // get rid of Function(  and )
            // Item1 tells whether the argument is expandable, and Item2 gives the file name used
            // below.
            var isExpandable = modelController.IsExpandable(expansionRule);

            if (!isExpandable.Item1)
            {
                return ""; // an expandable must exist for this operation
            }

            var separator = Constants.Rule.RegexSum.IsMatch(ruleText) ? " + " :
                Constants.Rule.RegexMul.IsMatch(ruleText) ? " * " : "";
            if (string.IsNullOrEmpty(separator))
            {
                return "";
            }

            string columnHeader = null;
            var fileName = isExpandable.Item2;
            var sheetName = Expandable.ExtractSheetName(expansionRule, modelController.GetModelPattern(fileName),
                out columnHeader);
            // The column defaults to Symbol when the argument names none.
            columnHeader = columnHeader ?? "Symbol";

            // This call also marks the function part on the outer rule, which
            // EvaluateExpressionRules then removes.
            var expandableRule = rule.ExpandableFunctionArgToRule(expansionRule);
            // call Expand regardless of whether tags exist or not in the file, so name scope can be watiched
            var fileExpansion = expandableRule.Expand(modelController.Get(fileName), sheetName);

            // Sensitivity.SV returns the subset of $codes in need.
            if (expansionRule.Contains("SV"))
            {
                fileExpansion = Expandable.GetSVSubset(fileExpansion, expansionRule);
            }

            if (fileExpansion.Count == 0)
            {
                return "";
            }

            var concatenationList = new List<string>();
            foreach (var codeLine in fileExpansion)
            {
                // if the header is "Symbol", check to see if the sumo symbol should replace the symbol
                var ruleSymbol = codeLine.GetProperty(columnHeader);
                if (columnHeader == "Symbol" && expandableRule.HasSumoSymbol)
                {
                    ruleSymbol = expandableRule.ApplySumoSymbolTo(ruleSymbol, codeLine.GetProperty("$sumoSymbol"));
                }

                // For example, an expression a*X with argument X under sum, over lines whose
                // Symbol is S1 and S2, gives (a*S1) + (a*S2).
                concatenationList.Add(expression.Replace(expansionRule, ruleSymbol).WrapIn('(', ')'));
            }

            return string.Join(separator, concatenationList);
        }
    }
}
