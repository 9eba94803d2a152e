/*
 * Keeps expansion symbols as one string joined by semicolons, such as "i;j". Append adds a symbol
 * only when it is not already a part, and Split breaks the string back into parts. The Find
 * methods try the parts in order and stop at the first hit, so the order in which symbols were
 * joined sets their priority. The extension methods decide whether a code line is exempt by
 * checking its "$expSymbol", "Symbol" or "$sumoSymbol" property against a set the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProcessCodeReader;

namespace ProcessCodeLexer
{
    internal static class ExpansionSymbol
    {
        const string Separator = ";";
        const char SeparatorChar = ';';
        /// <summary>追加する式記号が既存のものに含まれていなければ「;」を使って繋げる</summary>
        /// <param name="target">既存の展開時に置き代わる式記号</param>
        /// <param name="source">追加式記号</param>
        /// <returns></returns>
        internal static string Append(string target, string source)
        {
            // Parts are compared whole, not as substrings. Appending "i" to "ij;k" still joins and
            // gives "ij;k;i", while appending "k" returns "ij;k" unchanged.
            if (Split(target).Contains(source))
            {
                return target;
            }
            // An empty target gives source alone, so no leading semicolon appears. Append("", "i")
            // gives "i", and Append("i", "j") gives "i;j".
            return string.IsNullOrEmpty(target) ? source : target + Separator + source;
        }

        internal static IEnumerable<string> Split(string source)
        {
            // Nothing is trimmed and empty entries are kept. "a;;b" yields "a", "" and "b".
            return source.Split(SeparatorChar);
        }
        
        /// <summary>
        /// 展開記号で検索（「;」が含まれる場合は順に検索して最初にヒットするのを返す）
        /// </summary>
        /// <param name="expansionSymbol"></param>
        /// <param name="expansionCodeLines">展開記号行</param>
        /// <returns></returns>
        internal static Tuple<SumoCode,string> FindBySymbol(string expansionSymbol, IList<SumoCode> expansionCodeLines)
        {
            // Symbol order beats line order. For "j;i", a line whose Symbol is j wins even if a
            // line for i comes earlier in the list. The result pairs the hit line with the symbol
            // that matched, or is null when no part matches.
            foreach(var symbol in Split(expansionSymbol))
            {
                SumoCode hitLine = expansionCodeLines.FirstOrDefault(item => item.GetProperty("Symbol") == symbol);
                if (hitLine != null)
                {
                    return Tuple.Create(hitLine, symbol);
                }
            }
            return null;
        }

        /// <summary>
        /// 記号プロパティで検索
        /// </summary>
        /// <param name="expansionSymbol"></param>
        /// <param name="codeLine"></param>
        /// <returns></returns>
        internal static string FindByProperty(string expansionSymbol, SumoCode codeLine)
        {
            foreach (var symbol in Split(expansionSymbol))
            {
                // Returns the first part that is itself one of the line's property names, or null.
                string hitName = codeLine.PropertyNames.FirstOrDefault(pn => pn == symbol);
                if (hitName != null)
                {
                    return hitName;
                }
            }
            return null;
        }

        internal static bool IsExemptMatch(this SumoCode codeLine, ISet<string> exempts)
        {
            // A null set means no line is exempt.
            if (exempts == null)
            {
                return false;
            }
            // True when any semicolon-separated part of the line's $expSymbol is in exempts.
            var expansionSymbols = (codeLine.GetProperty("$expSymbol") ?? "").Split(SeparatorChar);
            return exempts.Intersect(expansionSymbols).Any();
        }

        internal static bool SkipExemptMatch(this SumoCode codeLine, ISet<string> exempts)
        {
            if (exempts == null || !exempts.Any())
            {
                return false;
            }
            // With a non-empty set, the line is skipped when its Symbol is in the set; otherwise
            // its $sumoSymbol decides.
            var expansionSymbols = codeLine.GetProperty("Symbol");
            if(exempts.Contains(expansionSymbols))
            {
                return true;
            }
            expansionSymbols = codeLine.GetProperty("$sumoSymbol");
            return exempts.Contains(expansionSymbols);
        }

        internal static bool SkipNonExemptMatch(this SumoCode codeLine, ISet<string> nonExempts)
        {
            if (nonExempts == null || !nonExempts.Any())
            {
                return false;
            }
            // This is the mirror case. With a non-empty set, the line is skipped only when neither
            // its Symbol nor its $sumoSymbol is in the set.
            var expansionSymbols = codeLine.GetProperty("Symbol");
            if (!nonExempts.Contains(expansionSymbols))
            {
                expansionSymbols = codeLine.GetProperty("$sumoSymbol");
                return !nonExempts.Contains(expansionSymbols);
            }
            return false;
        }
    }
}
