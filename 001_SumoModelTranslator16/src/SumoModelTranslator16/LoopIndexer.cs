/*
 * Rewrites indexed identifiers in model source text by filling their empty brackets with loop
 * indexer names, and collects the rewritten text across calls. ApplyRegTest stores the current
 * loops in a field that the regex callback ReplaceIndexedIdentifier reads, so the loops must be
 * set before any replacing. ToString returns everything appended so far.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SumoModelTranslator16
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class LoopIndexer
    {
        IList<LoopExpression> LoopExpressions;

        public void ApplyRegTest(IList<LoopExpression> loopExpressions, string source)
        {
            // With no loops, nothing is appended for this source; an empty output tells the
            // callers to keep their plain text.
            if (!loopExpressions.Any())
                return;

            LoopExpressions = loopExpressions;

            accumulator.Append(ModelCodeBase.IndexedIdentifierPattern.Replace(source, ReplaceIndexedIdentifier));
        }

        StringBuilder accumulator = new StringBuilder();

        public override string ToString()
        {
            return accumulator.ToString();
        }

        string ReplaceIndexedIdentifier(Match match)
        {
            StringBuilder arrayAccessor = new StringBuilder();
            // Each loop supplies From when To is empty and Indexer otherwise. For loops i, j, k
            // the builder gets "i][j][k" before Common.StringToCPP. That text is inserted after
            // the "[" of "x[]", whose own "]" closes it, giving the shape x[i][j][k]; a single
            // loop gives x[i].
            for (int i = 0; i < LoopExpressions.Count; i++)
            {
                var enumeratorName = string.IsNullOrEmpty(LoopExpressions[i].To) ? LoopExpressions[i].From : LoopExpressions[i].Indexer;

                if (i == 0)
                {
                    arrayAccessor.Append(enumeratorName) ;
                    if (LoopExpressions.Count > 1)
                        arrayAccessor.Append("]");
                }
                if (i > 0 && i < (LoopExpressions.Count - 1))
                    arrayAccessor.Append('[').Append(enumeratorName).Append("]");
                if (i == (LoopExpressions.Count - 1) && i >0)
                    arrayAccessor.Append('[').Append(enumeratorName);
            }

            var cppAccessor = Common.StringToCPP(arrayAccessor.ToString());

            return match.Value.Insert(match.Value.IndexOf("[]")+1, cppAccessor);
        }
    }
}
