/*
 * Keeps the arguments of a rule's FromSumoSymbols and ToSumoSymbol parts and uses them to rewrite
 * expressions and symbols. Each catalog stays null when the rule has no such parts, and the
 * matching set then comes back empty.
 */
using System.Collections.Generic;
using System.Linq;
using Utl;

namespace ProcessCodeLexer
{
    internal class SumoSymbolReplacement
    {
        RuleFunctionCatalog expressionRuleFunctions;
        RuleFunctionCatalog symbolRuleFunctions;

        internal SumoSymbolReplacement(Rule rule)
        {
            if (rule.HasExpressionSumoSymbol)
            {
                var parts = rule.Parts.Where(p => p.Contains("FromSumoSymbols")).ToList();
                expressionRuleFunctions = new RuleFunctionCatalog(parts);
            }

            if (rule.HasSumoSymbol)
            {
                var parts = rule.Parts.Where(p => p.Contains("ToSumoSymbol")).ToList();
                symbolRuleFunctions = new RuleFunctionCatalog(parts);
            }
        }

        public ISet<string> ToSumoSymbols => symbolRuleFunctions?.Args ?? new HashSet<string>();

        public ISet<string> FromSumoSymbols => expressionRuleFunctions?.Args ?? new HashSet<string>();

        internal string ReplaceExpression(string source, Dictionary<string, string> toSumoSymbols)
        {
            foreach (var sym in FromSumoSymbols)
            {
                var ruleToReplace = "";
                // Each argument that is found in the text and present in the map is replaced, and
                // later replacements see the results of earlier ones.
                if (source.Contains(sym) && toSumoSymbols.TryGetValue(sym, out ruleToReplace))
                {
                    source = source.Replace(sym, ruleToReplace);
                }
            }

            return source;
        }

        internal string ReplaceSymbol(string source, string sumoSymbol)
        {
            // Only the first markup found, in set order, is replaced; for example, markup M in
            // AM_1 with sumo symbol Z gives AZ_1.
            foreach (var markup in ToSumoSymbols)
            {
                if (source.Contains(markup))
                {
                    source = source.Replace(markup, sumoSymbol);
                    break;
                }
            }

            return source;
        }
    }
}
