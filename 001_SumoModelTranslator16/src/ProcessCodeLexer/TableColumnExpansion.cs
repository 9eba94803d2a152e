/*
 * Filters code lines by column values: a line is dropped when a column named after a rule function
 * holds a value that is not among the catalogued arguments. Functions seen as columns are then
 * removed from the caller's list, which ExpandByFunctionSyntax checks afterwards.
 */
using System.Collections.Generic;
using ProcessCodeReader;

namespace ProcessCodeLexer
{
    internal class TableColumnExpansion
    {
        private readonly RuleFunctionCatalog ruleFunction;
        private readonly HashSet<string> columnFunctionsIdentified = new HashSet<string>();

        private TableColumnExpansion(IList<string> ruleFunctions)
        {
            ruleFunction = new RuleFunctionCatalog(ruleFunctions);
        }

        public static IList<SumoCode> Expand(IList<string> ruleFunctions, IList<SumoCode> source)
        {
            var processor = new TableColumnExpansion(ruleFunctions);
            var expansion = processor.Expand(source);
            // Runs backwards so that RemoveAt does not shift entries still to be visited.
            for (var i = ruleFunctions.Count - 1; i >= 0; i--)
            {
                foreach (var fn in new RuleFunctionCatalog(new List<string> { ruleFunctions[i] }).FunctionNames)
                {
                    if (processor.columnFunctionsIdentified.Contains(fn))
                    {
                        ruleFunctions.RemoveAt(i);
                        break;
                    }
                }
            }
            return expansion;
        }

        private IList<SumoCode> Expand(IList<SumoCode> expansion)
        {
            var results = new List<SumoCode>();
            foreach (var codeLine in expansion)
            {
                var match = true;
                foreach (var fnName in ruleFunction.FunctionNames)
                {
                    var value = codeLine.GetProperty(fnName);
                    // Empty or missing columns never cause a line to be dropped.
                    if (!string.IsNullOrEmpty(value))
                    {
                        columnFunctionsIdentified.Add(fnName);
                        // Arguments are pooled across all functions, so a value valid for one
                        // function also passes for another. For example, with Region(N;S), a line
                        // with Region=N is kept and one with Region=E is dropped.
                        if (!ruleFunction.Args.Contains(value))
                        {
                            match = false;
                            break;
                        }
                    }
                }

                if (match)
                {
                    results.Add(codeLine);
                }
            }

            return results;
        }
    }
}
