/*
 * Collects array rows that have no symbol of their own and, when a sum row is expanded, gives each
 * of them the sum row's symbol. It expands them with the same Expander and groups the results by
 * symbol. It then writes into the sum row, or into each row of its expansion, the sum of the
 * matching rows' Expression and Default properties. AddRow must be called for the rows before
 * Expand. Expand changes the Symbol property of the stored rows themselves on every call.
 */
using ProcessCodeReader;
using System.Collections.Generic;
using System.Linq;
using Utl;

namespace ProcessCodeLexer
{
    /// <summary>
    /// A CompositArray defines a single symbol, whose expansion is a sum of expandables.
    /// </summary>
    internal class CompositArray
    {
        /// <summary>
        /// Rows accepted by AddRow. Each has $type Array and, when added, an empty Symbol, which
        /// Expand later fills in.
        /// </summary>
        private List<SumoCode> rows = new List<SumoCode>();
        internal bool IsEmpty => rows.Count == 0;

        /// <summary>
        /// Keeps the row only when its $type is exactly Array and its Symbol is null or empty. The
        /// return value tells the caller whether the row was taken.
        /// </summary>
        internal bool AddRow(SumoCode codeLine)
        {
            if (codeLine.GetProperty("$type") != "Array")
            {
                return false;
            }
            if (string.IsNullOrEmpty(codeLine.GetProperty("Symbol")))
            {
                rows.Add(codeLine);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Expands the sum row first and returns that status as the result. It then expands every
        /// stored row under a rule created from that row's own Rule property. Rows that need no
        /// expansion are grouped under the sum row's symbol, and expanded rows are grouped under
        /// their own Symbol values.
        /// </summary>
        internal ExpansionStatus Expand(Expander exp, SumoCode sumRow, Rule rule, out IList<SumoCode> expansion)
        {
            Utl.GroupedList<SumoCode> expArrays = new Utl.GroupedList<SumoCode>();
            string symbol = sumRow.GetProperty("Symbol");
            var expStatus = exp.Expand(sumRow, rule, out expansion);

            foreach (SumoCode arrayRow in rows)
            {
                // Writes into the stored row, so after this call its Symbol is no longer empty.
                // The next Expand call overwrites it again.
                arrayRow.SetProperty("Symbol", symbol);
                Rule arrayRowRule = rule.CreateFrom(arrayRow.GetProperty("Rule"));
                IList<SumoCode> expArrayRows;
                var status = exp.Expand(arrayRow, arrayRowRule, out expArrayRows);
                if (status == ExpansionStatus.NotNeeded)
                {
                    expArrays.Add(symbol, arrayRow);
                }
                else
                    if (expArrayRows.Count > 0)
                    {
                        foreach (var expArrayRow in expArrayRows)
                        {
                            var symbols = expArrayRow.GetProperty("Symbol");
                            expArrays.Add(symbols, expArrayRow);
                        }
                    }
            }

            // NotNeeded means the sum row stayed one line, so it receives the rows grouped under
            // its own symbol. Otherwise each expanded sum row is matched by its own symbol. For
            // example, if sum row X expands to X_a and X_b, X_a gets only the rows grouped under
            // X_a.
            switch (expStatus)
            {
                case ExpansionStatus.NotNeeded:
                    {
                        var expandedArrayRows = expArrays.GetRange(symbol);
                        ArraySum(sumRow, expandedArrayRows);
                    }
                    break;
                default:
                    {
                        foreach (var arraySumRow in expansion)
                        {
                            var symbols = arraySumRow.GetProperty("Symbol");
                            var expandedArrayRows = expArrays.GetRange(symbols);
                            ArraySum(arraySumRow, expandedArrayRows);
                        }
                    }
                    break;
            }
            return expStatus;
        }


        /// <summary>
        /// For each property whose name starts with Expression or Default, joins the non-empty
        /// values from all given rows with '+'. Each value is first wrapped by WrapIn with '(' and
        /// ')'. An empty list leaves the sum row unchanged.
        /// </summary>
        private static void ArraySum(SumoCode expandedSumRow, IList<SumoCode> expandedArrayRows)
        {
            if (expandedArrayRows.Count == 0)
                return;

            Dictionary<string, List<string>> subexpressions = new Dictionary<string, List<string>>();
            foreach (var expanded in expandedArrayRows)
            {
                // Each row's non-empty $indexes overwrites the sum row's value, so the last
                // non-empty one wins.
                var arrays = expanded.GetProperty("$indexes");
                if (!string.IsNullOrEmpty(arrays))
                {
                    expandedSumRow.SetProperty("$indexes", arrays);
                }

                foreach (var propertyName in expanded.PropertyNames.Where(pn => pn.StartsWith("Expression") || pn.StartsWith("Default")))
                {
                    // The key is created even when every value is empty, so such a property ends
                    // up set to an empty string by the join.
                    if (!subexpressions.Keys.Contains(propertyName))
                    {
                        subexpressions[propertyName] = new List<string>();
                    }

                    var expr = expanded.GetProperty(propertyName);
                    if (!string.IsNullOrEmpty(expr))
                    {
                        subexpressions[propertyName].Add(expr.WrapIn('(', ')'));
                    }
                }
            }

            foreach (var key in subexpressions.Keys)
            {
                expandedSumRow.SetProperty(key, string.Join("+", subexpressions[key]));
            }
        }
    }
}
