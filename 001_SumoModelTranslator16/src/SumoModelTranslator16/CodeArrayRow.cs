/*
 * Holds one row of an array table, whose cells are expressions keyed by column header.
 * ExtendExpressions aligns the row to a shared set of columns, and CreateExpressionHeaders turns
 * the column headers into loop expressions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace SumoModelTranslator16
{
    [ComVisible(false)]
    public class CodeArrayRow
    {
        public string Symbol { get; set; }

        public string Name { get; set; }

        public IList<string> Expressions { get; set; }
        public Dictionary<string, string> ExpressionsWithColumn { get; set; }

        public IList<string> Rules { get; set; }
        
        public string Unit { get; set; }
        
        public string Comment { get; set; }

        public CodeArrayRow()
        {
            Expressions = new List<string>();
            ExpressionsWithColumn = new Dictionary<string, string>();
        }

        public IEnumerable<LoopExpression> CreateExpressionHeaders()
        {
            return ExpressionsWithColumn.Select(expCell => {
                // Header parse example: "Expression i (1 to n)" gives "i (1 to n)" and indexer
                // "i". The parentheses are then removed and "to" becomes the split point, giving
                // from "1" and to "n". A header with no "(" is all indexer, with empty From and
                // To.
                var header = expCell.Key.Replace("Expression", string.Empty).Trim();

                string indexer, from = string.Empty, to = string.Empty;

                if (header.Contains("("))
                {
                    indexer = new string(header.Remove(header.IndexOf("(")).Trim().ToCharArray());

                    var fromTo = header.Substring(header.IndexOf("("), header.Length - header.IndexOf("(")).Replace("(",string.Empty).Replace(")",string.Empty).Trim().Replace("to", ";").Split(new char[]{';'});
                    from = fromTo[0].Trim();
                    to = fromTo[1].Trim();
                }
                else
                {
                    indexer = new string(header.Trim().ToCharArray());
                }

                return new LoopExpression(indexer, from, to);
            });
        }

        public void ExtendExpressions(IEnumerable<string> allExpressionColumns)
        {
            var temp = "";
            // Columns the row lacks get an empty string, and ToDictionary throws if
            // allExpressionColumns holds a duplicate.
            ExpressionsWithColumn = allExpressionColumns.ToDictionary(k => k, v => (ExpressionsWithColumn.TryGetValue(v, out temp) ? temp : ""));
            Expressions = ExpressionsWithColumn.Values.ToList();
        }
    }
}
