/*
 * Gives one column of a CodeArrayTable its own view. It shares the table's parent, symbol,
 * location, rows, header list and rules, and records which column it stands for. The constructor
 * puts the namespace in front of the headers' symbolic bounds and indexers. As a code surrounder
 * it wraps code in that column's loop header and tail. Reindex rewrites array indices in a
 * right-hand side to start at 0.
 */
using System.Collections.Generic;
using System.Linq;
using SumoModelTranslator16.Interfaces;
using System.Text;
using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace SumoModelTranslator16
{
    [ComVisible(false)]
    public class CodeArrayTableIndexed : CodeArrayTable, ICodeSurrounder
    {
        public int ColumnIndex { get; private set; }

        public CodeArrayTableIndexed(CodeArrayTable codeArrayTable, int index)
            : base()
        {
            // Parent is set first because namespacing the headers below resolves the namespace
            // through it.
            Parent = codeArrayTable.Parent;
            this.Symbol = codeArrayTable.Symbol;
            this.CodeLocation = codeArrayTable.CodeLocation;
            // The header list and its LoopExpression objects are shared with the source table, so
            // the namespacing below changes them for the table and for every other column's view.
            this.ExpressionHeaders = codeArrayTable.ExpressionHeaders;
            this.CodeArrayRows = codeArrayTable.CodeArrayRows;
            this.Rules = codeArrayTable.Rules;

            this.ColumnIndex = index;
            this.ApplyNamespacingToExpressionHeaders();
        }

        private void ApplyNamespacingToExpressionHeaders()
        {
            int numResult;

            foreach (var v in this.ExpressionHeaders)
            {
                //pre-check that it hasn't already been applied
                if (v.From.Contains(this.GetNamespace()) || v.To.Contains(this.GetNamespace()) || v.Indexer.Contains(this.GetNamespace()))
                {
                    // This leaves the whole method, not just this header, once any header is found
                    // already namespaced, so building a view for each column namespaces the shared
                    // headers only once.
                    return;
                }

                // Numeric bounds such as "1" stay as they are, while a name such as "n" gets the
                // namespace in front.
                if (!v.From.Equals(string.Empty) && !int.TryParse(v.From, out numResult))
                {
                    v.From = this.GetNamespace() + v.From;
                }
                if (!v.To.Equals(string.Empty) && !int.TryParse(v.To,out numResult ))
                {
                    v.To = this.GetNamespace() + v.To;
                }
                if (v.From.Equals(string.Empty) && v.To.Equals(string.Empty))
                {
                    // Indexers are namespaced only for columns without a range and only when they
                    // are not a plain integer. Each match of ModelCodeBase.IdentifierPattern gets
                    // the namespace prepended.
                    if (!int.TryParse(v.Indexer, out numResult))
                    {
                        var regex = ModelCodeBase.IdentifierPattern;
                        v.Indexer = regex.Replace(v.Indexer, ReplaceWithNamespacedIdentifier);
                    }
                }
            }
        }

        public string ReplaceWithNamespacedIdentifier(Match match)
        {
            return this.GetNamespace() + match.Value;
        }

        public int Level { get; private set; }

        public IList<LoopExpression> LoopExpressions
        {
            get
            {
                return this.ExpressionHeaders;
            }
        }

        public bool CreateLoopExpressions()
        {
            LoopExpression loopExpression = ExpressionHeaders.ElementAt(ColumnIndex);

            // True only when the column has both bounds, that is, a loop over a range.
            return (!loopExpression.From.Equals(string.Empty) && !loopExpression.To.Equals(string.Empty));
        }

        public void Surround(ISortableModelCode modelCode, ref StringBuilder strBuilder)
        {
            LoopExpression loopExpression = ExpressionHeaders.ElementAt(ColumnIndex);

            strBuilder.Append(loopExpression.CreateHeader());

            modelCode.ToCPPString(ref strBuilder);

            strBuilder.Append(loopExpression.CreateTail());
        }

        public string ReplaceIndexedIdentifier(Match match)
        {
            // Every header's indexer is prefixed with the namespace, and they are separated
            // by commas.
            string commaSeperatedIndexer = string.Join(",", LoopExpressions.Select(loopexp => this.GetNamespace() + loopexp.Indexer));
            
            commaSeperatedIndexer = Common.StringToCPP(commaSeperatedIndexer);
            
            // The indexers go between the brackets of the first "[]", so "x[]" becomes "x[" +
            // indexers + "]".
            return match.Value.Insert(match.Value.IndexOf("[]") + 1, commaSeperatedIndexer);
        }
        
        internal string GetIndexer()
        {
            return ExpressionHeaders.ElementAt(ColumnIndex).Indexer;
        }

        internal string Reindex(string rightHandSide)
        {
            var result = rightHandSide;
            // Numeric indices are always processed; symbolic ones only when this column has no
            // From bound.
            result = ModelCodeBase.ArrayNumberIndexerPattern.Replace(result, ReplaceNumericIndexer);
            if (ExpressionHeaders[ColumnIndex].From.Equals(string.Empty))
            {
                result = ModelCodeBase.ArrayStringIndexerPattern.Replace(result, ReplaceStringIndexer);
            }
            return result;
        }

        public string ReplaceNumericIndexer(Match match)
        {
            int matchNum, matchArrayElementIndexNum;
            // Brackets become spaces so TryParse can read the number. When the column's indexer is
            // also an integer, "[3]" becomes "[2]"; otherwise the match is returned unchanged.
            if (int.TryParse(match.Value.Replace('[',' ').Replace(']',' '),out matchNum) &&
                int.TryParse(LoopExpressions[ColumnIndex].Indexer, out matchArrayElementIndexNum))
            {
                return "[" + (matchNum - 1).ToString() + "]";
            }
            else
            {
                return match.Value;
            }
        }

        public string ReplaceStringIndexer(Match match)
        {
            string result = match.Value;
            int matchArrayElementIndexNum = match.Value.IndexOf("]");

            if (matchArrayElementIndexNum > -1)
            {
                // Puts "-1" before the first ']', so "[k]" becomes "[k-1]"; a match with no ']' is
                // left alone.
                result = result.Insert(matchArrayElementIndexNum, "-1");
            }
            return result;
        }


        public string Indent()
        {
            throw new NotImplementedException();
        }

        public string IndentBody()
        {
            throw new NotImplementedException();
        }
    }
}
