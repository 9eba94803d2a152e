/*
 * Drives the line-by-line expansion of a sheet's code lines and checks the index notation of array
 * tables before each line is expanded. ExpandCodeLines numbers each line and parses its Rule,
 * drops lines the attributes reject, and tags the variable type and the array flag. It then
 * validates the indexes and either holds the line for a composite array or expands it. Unchanged
 * lines have their Symbol and Expression mapped through a table built from the default SV
 * expansion, then go through preprocessing and the SV calculator, while expanded lines are only
 * preprocessed. Validation failures raise GUIFriendlyException carrying the row and property name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ProcessCodeReader;
using Utl;
using ProcessCodeLexer.Constants;

namespace ProcessCodeLexer
{
    public static class LexerExtension
    {
        /// <summary>
        /// These are the properties the preprocessor rewrites on every line passed to the
        /// accumulator.
        /// </summary>
        private static readonly string[] PreProcessTargetProperties = { "Symbol", "Expression", "Default", "Condition" };

        #region インデックス処理
        public static string ExtractArrayIndex(SumoCode arrayBlock, string propertyName)
        {
            // Plain Expression and Default carry no index, so the result is empty. For "Default k"
            // (9 characters), the Expression attempt gives empty because the 10-character prefix
            // is not shorter than the name, so the Default attempt strips 7 characters and returns
            // "k".
            if (propertyName == "Expression" || propertyName == "Default") return "";
            var index = ExtractArrayIndexPart(arrayBlock, propertyName, "Expression");
            if (string.IsNullOrEmpty(index))
            {
                index = ExtractArrayIndexPart(arrayBlock, propertyName, "Default");
            }
            return index;
        }

        private static string ExtractArrayIndexPart(SumoCode arrayBlock, string propertyName, string prefix)
        {
            // Group 2 of the indexer pattern takes precedence. Otherwise the index is the trimmed
            // text after the prefix length.
            var m = Expansion.RegexArrayExpressionIndexer.Match(propertyName);
            if (m.Success)
            {
                return m.Groups[2].Value;
            }
            return prefix.Length >= propertyName.Length ? "" : propertyName.Substring(prefix.Length).Trim();
        }

        public static string ExtractIndexSymbol(SumoCode arrayBlock, out string propertyName)
        {
            propertyName = "";
            // Returns group 2 from the first Expression or Default property whose name matches the
            // indexer pattern, and reports that name through propertyName. When no name matches,
            // both the result and the name are empty.
            foreach (var pn in arrayBlock.PropertyNames.Where(pn => pn.StartsWith("Expression") || pn.StartsWith("Default")))
            {
                var m = Expansion.RegexArrayExpressionIndexer.Match(pn);
                if (m.Success)
                {
                    propertyName = pn;
                    return m.Groups[2].Value;
                }
            }
            return "";
        }

        private static string ExtractBoundarySymbol(string propertyName)
        {
            // Chains three matches: the indexer pattern on the name, the boundary pattern on its
            // group 3, then the first expression token in the boundary's group 4. Any failed step
            // gives empty.
            var m = Expansion.RegexArrayExpressionIndexer.Match(propertyName);
            if (!m.Success)
            {
                return "";
            }
            m = Expansion.RegexArrayBoundaries.Match(m.Groups[3].Value);
            if (!m.Success)
            {
                return "";
            }
            m = Constants.Rule.RegexExpressionTokens.Match(m.Groups[4].Value);
            return m.Success ? m.Value : "";
        }

        private static string PeekNakedArrayRule(this Rule rule)
        {
            var arrayRule = rule.PeekFirstArrayRule();
            if (string.IsNullOrEmpty(arrayRule ))
            {
                return arrayRule;
            }
            // Keeps the text after the last "..", so "1..N" gives "N". A rule that is only dots
            // splits to nothing, and the rule itself is kept.
            arrayRule = arrayRule.Split(new[] { ".." }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? arrayRule;
            return arrayRule;
        }

        private static void ValidateArrayTableIndexer(SumoCode codeLine, Rule rule)
        {
            // Only lines whose $type is Array are checked.
            if (codeLine.GetProperty("$type") != "Array") return;
            // This last range bound, stripped of array notation characters, is what
            // ValidateBoundaryUsage and ValidateIndexer compare against.
            string dimensionVariable = rule.PeekNakedArrayRule().Trim(Expansion.ArrayNotationChars);
            // ToList snapshots the names so that setting $indexes inside the loop does not change
            // the sequence being enumerated.
            foreach (var propertyName in codeLine.PropertyNames.Where(pn => pn.StartsWith("Expression") || pn.StartsWith("Default")).ToList())
            {
                var index = ExtractArrayIndex(codeLine, propertyName);
                ValidateEmptyIndex(codeLine, index, propertyName);
                // Function-style property names get their bracket usage and boundary checked and
                // their index stored in $indexes. Each such property overwrites $indexes, so the
                // last one wins. Other names go to ValidateIndexer.
                if (Constants.Rule.RegexExpressionFunctions.Match(propertyName).Success)
                {
                    ValidateIndexUsage(codeLine, index, propertyName);
                    ValidateBoundaryUsage(codeLine, dimensionVariable, propertyName);
                    codeLine.SetProperty("$indexes", index);
                    continue;
                }
                ValidateIndexer(codeLine, index, dimensionVariable, propertyName);
            }
        }


        private static void ValidateEmptyIndex(SumoCode codeLine, string index, string propertyName)
        {
            if (string.IsNullOrEmpty(index))
                throw new GUIFriendlyException(Messages.MissingIndexArrayTable, "@ERROR_SMT_MISSINGINDEXARRAYTABLE", ExceptionSource.ProcessCode)
                {
                    Data = {
                                [ExDataKey.Row] = codeLine.GetProperty("$row"),
                                [ExDataKey.PropertyName] = propertyName
                            }
                };
        }

        private static void ValidateIndexUsage(SumoCode codeLine, string index, string propertyName)
        {
            var code = codeLine.GetProperty(propertyName);
            var indexUsages = Expansion.RegexArrayIndexPart.Matches(code);
            if (indexUsages.Count == 0)
            {
                return;
            }
            // Distinct matches of the index-part pattern are collected, and any empty "[]" among
            // them is an error. Code with no matches passes.
            var usages = indexUsages.OfType<Match>().Select(m => m.Value).Distinct().ToList();
            if (usages.Contains("[]"))
            {
                throw new GUIFriendlyException(Messages.MissingIndexUsage, "@ERROR_SMT_MISSINGINDEXUSAGE", ExceptionSource.ProcessCode)
                {
                    Data = {
                                { ExDataKey.Row, codeLine.GetProperty("$row") },
                                { ExDataKey.PropertyName, propertyName },
                                { ExDataKey.Code, code }
                            }
                };
            }
        }

        private static void ValidateBoundaryUsage(SumoCode codeLine, string dimensionVariable, string propertyName)
        {
            // Lines without a Symbol skip the check. An empty boundary also passes; otherwise it
            // must equal dimensionVariable exactly.
            if (string.IsNullOrEmpty(codeLine.GetProperty("Symbol"))) return;
            var boundary = ExtractBoundarySymbol(propertyName);
            if (!string.IsNullOrEmpty(boundary) && boundary != dimensionVariable)
            {
                throw new GUIFriendlyException(Messages.ArrayBoundaryMismatch, "@ERROR_SMT_ARRAYBOUNDARYMISMATCH", ExceptionSource.ProcessCode)
                {
                    Data = {
                                [ExDataKey.Row] = codeLine.GetProperty("$row"),
                                [ExDataKey.PropertyName] = propertyName,
                                [ExDataKey.Code] = boundary,
                                [ExDataKey.CodeAlternative] = dimensionVariable
                            }
                };
            }
        }

        private static void ValidateIndexer(SumoCode codeLine, string index, string dimensionVariable, string propertyName)
        {
            int i = 0;
            // A plain integer such as "3" passes. So does any index containing the dimension
            // variable as a substring, so with dimension N both "N" and "N-1" pass.
            if (int.TryParse(index, out i))
            {
                return;
            }
            if (index.Contains(dimensionVariable))
            {
                return;
            }
            // The first distinct token of the index is reported as the mismatching code, next to
            // the dimension variable.
            var indexTokens = Constants.Rule.RegexExpressionTokens.Matches(index).OfType<Match>().Select(m => m.Value).Distinct();
            var token = indexTokens.First();
            throw new GUIFriendlyException(Messages.ArrayBoundaryMismatch, "@ERROR_SMT_ARRAYBOUNDARYMISMATCH", ExceptionSource.ProcessCode)
            {
                Data = {
                            [ExDataKey.Row] = codeLine.GetProperty("$row"),
                            [ExDataKey.PropertyName] = propertyName,
                            [ExDataKey.Code] = token,
                            [ExDataKey.CodeAlternative] = dimensionVariable
                        }
            };
        }
        #endregion

        #region 記号変換用テーブル

        public static Dictionary<string, string> ExtractToSumoSymbols(IList<SumoCode> codeLines)
        {
            var table = new Dictionary<string, string>();
            foreach (var line in codeLines)
            {
                // Each line's rule is parsed without attributes or handlings. Every symbol in its
                // ToSumoSymbols maps to that line's Symbol, and when two lines list the same
                // symbol the later line wins.
                var rule = new Rule(line.GetProperty("Rule"), (IList<SumoCode>)null, (GroupedList<SumoCode>)null);
                foreach (var sym in rule.ToSumoSymbols)
                {
                    table[sym] = line.GetProperty("Symbol");
                }
            }
            return table;
        }
        #endregion

        public static string ExtractIndexSymbol(this SumoCode arrayBlock)
        {
            // This serves callers that need only the index symbol and not the property name it
            // came from.
            string dummy = "";
            return ExtractIndexSymbol(arrayBlock,out dummy);
        }

        public static void ExpandCodeLines(this Expander exp, IPreProcess preprocessor, IList<SumoCode> source, string sheetName, List<SumoCode> expandedCodeAccumulator, IList<SumoCode> attributes = null, GroupedList<SumoCode> handlings = null)
        {
            // $line counts every source line from 1, including lines later dropped by the
            // attribute check, so the numbers stay tied to source position.
            var lineCounter = 0;
            // ca collects rows for a composite array and is replaced with a fresh instance after
            // each composite expansion.
            var ca = new CompositArray();
            // The table is built once per call and used only to rename lines whose expansion
            // leaves them unchanged.
            var toSumoTable = ExtractToSumoSymbols(exp.GetDefaultSVExpansion());
            foreach (var codeLine in source)
            {
                lineCounter += 1;
                codeLine.SetProperty("$line", lineCounter.ToString());
                Rule rule = new Rule(codeLine.GetProperty("Rule"), attributes, handlings);
                // Lines rejected by their attributes produce no output.
                if (!rule.ValidateByAttributes())
                {
                    continue;
                }
                rule.EvaluateMinMax(codeLine);
                if (sheetName == "Parameters")
                {
                    codeLine.SetProperty("$varType", "par");
                }
                // A Dimension variable type overrides the par tag set for the Parameters sheet,
                // because it is assigned second.
                if (rule.GetVariableType() == "Dimension")
                {
                    codeLine.SetProperty("$varType", "dim");
                }
                if (rule.IsArray)
                {
                    codeLine.SetProperty("$[]", "1");
                }
                //--- インデクスの検証
                ValidateArrayTableIndexer(codeLine, rule);

                // A true result means ca kept the line, so nothing is output for it yet. The next
                // line that ca does not take is expanded together with ca's collected rows.
                if (ca.AddRow(codeLine))
                {
                    continue;
                }

                IList<SumoCode> expandedLines;
                ExpansionStatus result;
                try
                {
                    if (ca.IsEmpty)
                    {
                        result = exp.Expand(codeLine, rule, out expandedLines);
                    }
                    else
                    {
                        result = ca.Expand(exp, codeLine, rule, out expandedLines);
                        ca = new CompositArray();
                    }
                }
                catch (GUIFriendlyException gex)
                {
                    // Known errors keep their message and only gain the row number.
                    gex.Data[ExDataKey.Row] = codeLine.GetProperty("$row");
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure is wrapped with the row and the original message, so
                    // callers see a single exception type.
                    throw new GUIFriendlyException(ex.Message, "@ERROR_SMT_EXPANDCODELINES", ExceptionSource.Sumo, ex)
                    {
                        Data = {
                                [ExDataKey.Row] = codeLine.GetProperty("$row"),
                                [ExDataKey.ExceptionMessage] = ex.Message
                            }
                    };
                }

                // Unchanged means the line itself is output after renaming and preprocessing.
                // Otherwise only the expander's lines are output, and an empty result outputs
                // nothing.
                if (result == ExpansionStatus.Unchanged)
                {
                    string sourceSumoSymbol = codeLine.GetProperty("Symbol");
                    string targetSumoSymbol;
                    // A line is renamed only when its Symbol is a key in the table, and its
                    // Expression is then rewritten with the same table. For example, Symbol x
                    // becomes the Symbol of the default line whose rule listed x.
                    if (!string.IsNullOrEmpty(sourceSumoSymbol) && toSumoTable.TryGetValue(sourceSumoSymbol, out targetSumoSymbol))
                    {
                        codeLine.SetProperty("Symbol", targetSumoSymbol);
                        var expression = codeLine.GetProperty("Expression");
                        codeLine.SetProperty("Expression", rule.ApplyExpressionSumoSymbolTo(expression, toSumoTable));
                    }

                    // C++ Code lines bypass preprocessing but still reach the SV calculator and
                    // the accumulator.
                    if (codeLine.GetProperty("$type") != "C++ Code")
                    {
                        preprocessor.ExecuteOn(codeLine, PreProcessTargetProperties);
                    }
                    if (!exp.SVCalculator.TryAsDerivative(codeLine))
                    {
                        exp.SVCalculator.TryAsCandidate(codeLine);
                    }
                    expandedCodeAccumulator.Add(codeLine);
                }
                else if (expandedLines.Count > 0)
                {
                    // Expanded lines are preprocessed as one batch and skip the renaming and SV
                    // calculator steps that unchanged lines receive.
                    preprocessor.ExecuteOn(expandedLines, PreProcessTargetProperties);
                    expandedCodeAccumulator.AddRange(expandedLines);
                    expandedLines = null; //--- GC対象にすること
                }
            }//--- end foreach
        }
    }
}
