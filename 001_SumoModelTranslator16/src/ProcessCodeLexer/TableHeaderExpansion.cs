/*
 * Selects code lines from sheet tables whose header names a rule function with one of its
 * arguments, such as Region(N). Every header value is checked. A name match only records the
 * function as identified, while an exact match of a one-argument form adds all of the table's
 * lines, tagged with the header's $type, $name and the matched header value. Identified functions
 * are removed from the caller's list through the ref parameter, leaving the others for
 * TableColumnExpansion.
 */
using System.Collections.Generic;
using System.Linq;
using ProcessCodeReader;

namespace ProcessCodeLexer
{
    internal class TableHeaderExpansion
    {
        private readonly RuleFunctionCatalog ruleFunction;
        private readonly IList<SumoTable> sheetTables;
        
        readonly HashSet<string> functionNamesIdentified = new HashSet<string>();

        private TableHeaderExpansion(IList<string> ruleFunctions, IList<SumoTable> sheetTables)
        {
            ruleFunction = new RuleFunctionCatalog(ruleFunctions);
            this.sheetTables = sheetTables;
        }

        internal static IList<SumoCode> Expand(ref IList<string> ruleFunctions, IList<SumoTable> sheetTables)
        {
            var processor = new TableHeaderExpansion(ruleFunctions, sheetTables);
            var expansion = processor.Expand();
            foreach (var fnName in processor.functionNamesIdentified)
            {
                // A new list replaces the caller's. Entries are dropped by prefix, so any function
                // text starting with an identified name is removed.
                ruleFunctions = ruleFunctions.Where(rf => !rf.StartsWith(fnName)).ToList();
            }
            return expansion;
        }

        private IList<SumoCode> Expand()
        {
            var results = new List<SumoCode>();
            foreach (var t in sheetTables)
            {
                results.AddRange(ProcessTableHeader(t));
            }
            return results;
        }

        private IEnumerable<SumoCode> ProcessTableHeader(SumoTable table)
        {
            var results = new List<SumoCode>();
            // process the table headers
            foreach (var headerProperty in table.Header.PropertyNames)
            {
                var headerValue = table.Header.GetProperty(headerProperty);
                var fnName = RuleFunctionCatalog.ExtractFnName(headerValue);
                // A header such as Region(W) identifies Region even when W is not a listed
                // argument, so Region leaves the list without adding any lines.
                if (ruleFunction.FunctionNames.Contains(fnName))
                {
                    functionNamesIdentified.Add(fnName);
                }

                // A table is added once for each header that matches.
                if (ruleFunction.Functions.Contains(headerValue))
                {
                    var tableCode = table.GetCodeLines();
                    TagExpansionCodeLines(table, headerProperty, headerValue, tableCode);

                    results.AddRange(tableCode);
                }
            }

            return results;
        }

        private static void TagExpansionCodeLines(SumoTable table, string headerProperty, string headerValue, IList<SumoCode> tableCode)
        {
            foreach (var tl in tableCode)
            {
                var headerType = table.Header.GetProperty("$type");
                if (headerType != null)
                {
                    // For tables with headers that do not match the tags in the code lines
                    tl.SetProperty("$type", headerType);
                }

                var headerName = table.Header.GetProperty("$name");
                if (headerName != null)
                {
                    tl.SetProperty("$name", headerName);
                }
                // The header value is written into each line under the header's property name.
                tl.SetProperty(headerProperty, headerValue);
            }
        }
    }
}
