/*
 * Turns a code line whose Symbol points at a table into one code line per table row. Expand tries
 * model syntax first, then a shorthand. Either path loads a model, lets the rule pick lines from a
 * sheet and passes them to ProcessExpansion. ProcessExpansion clones the original line for each
 * row that has a value in the chosen column and puts that value into the symbol. It sets a
 * variable type through the IProcessStateVariable calculator and merges the row's Rule with this
 * expander's copy of the rule. Failures surface as GUIFriendlyException carrying sheet and symbol.
 */
namespace ProcessCodeLexer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Constants;
    using ProcessCodeReader;
    using Utl;
    using Expansion = Constants.Expansion;

    public class SymbolExpander
    {
        private readonly SumoCode expandable;
        private readonly ExpansionSource modelController;
        private readonly IProcessStateVariable svCalculator;
        private readonly Rule rule;

        public SymbolExpander(
            SumoCode expandable, 
            ExpansionSource modelController,
            IProcessStateVariable svCalc,
            Rule rule)
        {
            this.expandable = expandable;
            this.modelController = modelController;
            this.svCalculator = svCalc ?? new DefaultSVCalculator();
            this.rule = rule.Clone();
        } 

        public ExpansionStatus Expand(out IList<SumoCode> expansion)
        {
            expansion = Empty<SumoCode>.Elements;
            var symbol = expandable.GetProperty("Symbol");

            var modelSyntaxExpandable = 
                modelController.GetModelSyntaxSubstrings(symbol).FirstOrDefault();
            // Only the first model-syntax substring is used; the shorthand path runs only when its
            // Value is null.
            if (modelSyntaxExpandable.Value != null)
            {
                // Successful is returned even if the rule produced no lines, in which case
                // expansion is empty.
                expansion = ExpandOneByModelSyntax(modelSyntaxExpandable);
                return ExpansionStatus.Successful;
            }

            var subExpandable = symbol.ExtractShorthand();
            if (subExpandable != null)
            {
                expansion = ExpandOneByShorthand(subExpandable);
                return ExpansionStatus.Successful;
            }

            return ExpansionStatus.NotNeeded;
        }

        private IList<SumoCode> ExpandOneByModelSyntax(
            Expandable.ModelSyntax modelSyntaxExpandable)
        {
            var subExpandable = modelSyntaxExpandable.Value;
            // The model syntax names its own model and column; the shorthand path uses the
            // parameterless Get() model and the Symbol column.
            var modelId = modelSyntaxExpandable.ModelId;
            var sheetName = modelSyntaxExpandable.SheetName.ShorthandToSheetName();
            var colName = modelSyntaxExpandable.ColumnName;

            try
            {
                var model = modelController.Get(modelId);
                var expansionCodeLines = rule.Expand(model, sheetName);
                if (expansionCodeLines.Count == 0) return expansionCodeLines;//Nothing to do

                return ProcessExpansion(subExpandable, expansionCodeLines, colName, model.Name);
            }
            catch (GUIFriendlyException gex)
            {
                // An existing GUIFriendlyException gets sheet and symbol attached and is rethrown
                // with its stack intact.
                gex.Data[ExDataKey.Sheet] = sheetName;
                gex.Data[ExDataKey.Symbol] = expandable.GetProperty("Symbol");
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is wrapped, with sheet, symbol, row and the inner message
                // put into Data.
                throw new GUIFriendlyException(
                    Messages.LexerExpansionError,
                    "@ERROR_SMT_LEXEREXPANSIONERROR",
                    ExceptionSource.Sumo,
                    ex)
                {
                    Data =
                    {
                        [ExDataKey.Sheet] = sheetName,
                        [ExDataKey.Symbol] = expandable.GetProperty("Symbol"),
                        [ExDataKey.Row] = expandable.GetProperty("$row"),
                        [ExDataKey.ExceptionMessage] = ex.Message
                    }
                };
            }
        }

        private IList<SumoCode> ExpandOneByShorthand(string subExpandable)
        {
            // Any shorthand containing SV reads the SV sheet; GetSVSubset then narrows the rows
            // using the full shorthand.
            var isSVExpansion = subExpandable.Contains(Expansion.SV);
            var sheetName = (isSVExpansion ? Expansion.SV : subExpandable).ShorthandToSheetName();
            try
            {
                var model = modelController.Get();
                var expansionCodeLines = rule.Expand(model, sheetName);
                if (expansionCodeLines.Count == 0) return expansionCodeLines;//Nothing to do
                if (isSVExpansion)
                    expansionCodeLines =
                        Expandable.GetSVSubset(expansionCodeLines, subExpandable);

                return ProcessExpansion(subExpandable, expansionCodeLines, "Symbol", model.Name);
            }
            catch (GUIFriendlyException gex)
            {
                gex.Data[ExDataKey.Sheet] = sheetName;
                gex.Data[ExDataKey.Symbol] = expandable.GetProperty("Symbol");
                throw;
            }
            catch (Exception ex)
            {
                throw new GUIFriendlyException(
                   Messages.LexerExpansionError,
                   "@ERROR_SMT_LEXEREXPANSIONERROR",
                   ExceptionSource.Sumo,
                   ex)
                {
                    Data =
                    {
                        [ExDataKey.Sheet] = sheetName,
                        [ExDataKey.Symbol] = expandable.GetProperty("Symbol"),
                        [ExDataKey.Row] = expandable.GetProperty("$row"),
                        [ExDataKey.ExceptionMessage] = ex.Message
                    }
                };
            }
        }

        private IList<SumoCode> ProcessExpansion(
            string subExpandable,
            IList<SumoCode> expansionCodeLines,
            string colName,
            string modelName)
        {
            var symbolStr = expandable.GetProperty("Symbol");
            var arrayIndexPart = "";
            // For the substring B1..F1..r[i], the index part is [i].
            var arrayIndexMatch =
                Expansion.RegexArrayIndexPart.Match(subExpandable);//Somthing like [0...(i-1)]
            if (arrayIndexMatch.Success)
            {
                arrayIndexPart = arrayIndexMatch.Value;
                // The index part is cut out of the column name before rows are read; for the
                // Symbol column this changes nothing.
                colName = colName.Replace(arrayIndexPart, "");
            }
                

            var result = new List<SumoCode>();
            foreach (var expansion in expansionCodeLines)
            {
                // Rows with no value in the column produce no line, so the result may be shorter
                // than the rule's output, or empty.
                if (string.IsNullOrEmpty(expansion.GetProperty(colName))) continue;

                // Each output line starts as a full clone of the original and records the model
                // name and the untouched original symbol.
                var item = expandable.Clone();
                item.SetProperty("$model", modelName);
                item.SetProperty(Expansion.OriginalSymbol, symbolStr);
                if (!string.IsNullOrEmpty(expansion.GetProperty("$name")))
                    item.SetProperty(Expansion.ExpansionTableName, expansion.GetProperty("$name"));
                var expValue = expansion.GetProperty(colName);
                var sumoSymbol = expansion.GetProperty(Expansion.SumoSymbol);
                if (!string.IsNullOrEmpty(sumoSymbol))
                {
                    // Puts the row's $sumoSymbol in place of the substring and runs the
                    // preprocessor. Keeps the text after the first '__' if one is present, without
                    // trailing brackets, so A__B[] gives B.
                    var replaced = symbolStr.Replace(subExpandable, sumoSymbol);
                    replaced = SimplePreprocessor.Default.Replace(replaced);
                    var splitted = replaced.Split(new[] { Expansion.CppNamespaceSeparator },
                        StringSplitOptions.RemoveEmptyEntries);
                    item.SetProperty(Expansion.SumoSymbol,
                        (splitted.Length > 1 ? splitted[1] : splitted[0])
                            .TrimEnd(Expansion.ArrayNotationChars));
                }
                    

                if (!string.IsNullOrEmpty(expValue))
                {
                    var nsMatch = 
                        Expansion.RegexNamespace.Match(subExpandable);//Somthing like B1..F1.. in B1..F1..r
                    // With substring B1..F1..r[i] and row value X, the result is B1..F1..X[i].
                    expValue = ProcessComplexExpression(
                        expValue, 
                        arrayIndexPart, 
                        nsMatch.Success ? nsMatch.Value : ""
                        );
                }
                
                // string.Replace changes every occurrence of the substring in the symbol, not only
                // the first.
                var elementSymbol = symbolStr.Replace(subExpandable, expValue);
                item.SetProperty("Symbol", elementSymbol);

                InitExpandable(item, expansion);

                var expSymbol = item.GetProperty(Expansion.ExpansionSymbol);
                // A missing $expSymbol is treated as empty before the row's Symbol is appended.
                expSymbol = ExpansionSymbol.Append(
                    expSymbol == null ? "" : expSymbol, expansion.GetProperty("Symbol"));

                // The row's own Rule is merged with this expander's rule and stored on the new
                // line as text.
                var combinedRule = rule.UnionWith(expansion.GetProperty("Rule"));

                item.SetProperty(Expansion.ExpansionSymbol, expSymbol);
                item.SetProperty("Rule", combinedRule.ToString());
                result.Add(item);
            }
            return result;
        }

        private string ProcessComplexExpression(string source, string arrayPart, string namespacePrefix)
        {
            // With neither a prefix nor an index part, the value is kept as it is.
            if (string.IsNullOrEmpty(arrayPart) && string.IsNullOrEmpty(namespacePrefix)) return source;

            var result = "";
            var index = 0;
            // parts holds only source, so the loop runs once and the result is prefix + source +
            // arrayPart.
            var parts = new List<string> {source};

            foreach (var part in parts)
            {
                var matchIndex = source.IndexOf(part, index);
                var replacement =
                    $"{namespacePrefix}{part}{arrayPart}";
                result += source.Substring(index, matchIndex - index) +
                          replacement; // Not efficient, long strings will be copied multiple times
                index = matchIndex + part.Length;
            }
            return result;
        }

        private void InitExpandable(SumoCode expandable, SumoCode expansion)
        {
            SetVariableType(expandable, expansion);
            SetMissingPropertiesFromNRExpansion(expandable, expansion);
        }

        private void SetVariableType(SumoCode expandable, SumoCode expansion)
        {
            // A $varType already on the line is kept.
            if (expandable.GetProperty("$varType") != null) return;

            // Next come the calculator's derivative and candidate checks. Algebraic rows then get
            // alg, and anything left falls back to sys.
            if (this.svCalculator.TryAsDerivative(expandable)) return;
            if (this.svCalculator.TryAsCandidate(expandable, expansion)) return;

            if (expansion.GetProperty("Handling") == "Algebraic")
            {
                expandable.SetProperty("$varType", SumoVariableTypes.Algebraic);
                return;
            }

            expandable.SetProperty("$varType", SumoVariableTypes.SystemState);
        }

        /// <summary>
        /// For the entire expansion if sheet name is Newton-Raphson or Solver Configuration. Any other 
        /// properties are matched from Newton-Raphson to the expandable.
        /// </summary>
        private static void SetMissingPropertiesFromNRExpansion(
            SumoCode expandable, SumoCode expansion)
        {
            var sheetName = expansion.GetProperty("$type");
            if (sheetName == "Newton-Raphson" || sheetName == "SolverConfiguration")
            {
                expandable.SetProperty("$type", sheetName);
                // On array lines ($[] equal to "1"), a copied Target gets '[]' appended, so T
                // becomes T[].
                var arrayExpandable = expandable.GetProperty("$[]") == "1";
                var missingPropertyNames =
                    expansion.PropertyNames.ToList()
                        .Except(expandable.PropertyNames)
                        .Where(p => !p.IsTag())
                        .ToList();
                missingPropertyNames.ForEach(
                    pName => expandable.SetProperty(pName,
                        arrayExpandable && pName == "Target"
                        ? expansion.GetProperty(pName) + "[]"
                        : expansion.GetProperty(pName)));
            }
        }
    }
}
