/*
 * Expands the placeholders inside each property of a list of code lines, using catalogs of code
 * lines taken from models. ExpandAll walks every line and property and stores the line, property
 * name and value in fields that the helpers read and overwrite. Expand splits a value into
 * model-syntax and shorthand placeholders, and one handler per placeholder fetches a cached
 * catalog. ProcessExpansion then picks the matching catalog line through ExpansionSymbol and
 * writes the substituted value back onto the line. Passing a non-null symbol lookup switches on
 * deferred mode, where empty expression values become "0" and sum terms are checked against the
 * lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ProcessCodeReader;
using Utl;

namespace ProcessCodeLexer
{
    public class PropertyExpander
    {
        private readonly ExpansionSource modelController;
        private readonly SimplePreprocessor simplePreprocessor;
        private readonly IPreProcess preprocessor;
        private readonly Rule rule;
        private readonly HashSet<string> symbolLookup;
        /// <summary>
        /// Catalog cache keyed by model name and sheet name joined with "/", so each sheet is
        /// expanded by the rule only once per expander.
        /// </summary>
        private Dictionary<string, IList<SumoCode>> expansionCatalog = new Dictionary<string, IList<SumoCode>>();
        static Regex regexSumTokens = new Regex(@"[a-zA-Z\[][\w,.+-\[\]]*", RegexOptions.Compiled);
        /// <summary>
        /// Working state for the property being expanded; the helpers rely on ExpandAll having set
        /// it first, and ProcessExpansion overwrites the value.
        /// </summary>
        private SumoCode currentCodeLine;
        private string currentPropertyName;
        private string currentPropertyValue;
        /// <summary>
        /// Values from these columns are inserted verbatim, without preprocessing or array and
        /// namespace decoration.
        /// </summary>
        private static readonly HashSet<string> skipColumnNames = new HashSet<string> { "Name", "Unit" };

        public PropertyExpander(ExpansionSource modelController, IPreProcess preprocessor, Rule rule, HashSet<string> symbolLookup)
        {
            // The simple preprocessor only turns commas into underscores; SmartPreprocess picks it
            // for text without '['.
            simplePreprocessor = new SimplePreprocessor(new Dictionary<string, string>() { { ",", "_" } });
            this.modelController = modelController;
            this.preprocessor = preprocessor;
            // The rule is cloned so catalog expansion runs on this expander's own copy.
            this.rule = rule.Clone();
            this.symbolLookup = symbolLookup;
        }

        /// <summary>
        /// Deferred mode is chosen purely by supplying a symbol lookup, which ReplaceSumTerms then
        /// reads.
        /// </summary>
        private bool IsDeferred => symbolLookup != null;

        public IList<SumoCode> ExpandAll(IList<SumoCode> expansion)
        {
            // An empty input returns the shared empty list instead of a new one.
            if (expansion.Count == 0) return Empty<SumoCode>.Elements;
            var result = new List<SumoCode>();
            // Property names come from the first line only, so all lines are expected to share
            // them; Symbol, the comment column and tags are never expanded.
            var propNames = expansion.First().PropertyNames
                .Where(pn => pn != "Symbol" && pn != "Principle/comment" && !pn.IsTag())
                .ToList();
            foreach (var cl in expansion)
            {
                bool allSuccessful = true;
                currentCodeLine = cl;
                foreach (var pn in propNames)
                {
                    currentPropertyName = pn;
                    currentPropertyValue = cl.GetProperty(pn);
                    // The unexpanded Name is saved first because expansion rewrites the Name
                    // property in place.
                    if (pn == "Name") cl.SetProperty("$originalName", currentPropertyValue);
                    // The first failed property drops the whole line from the result, but
                    // properties already expanded on it keep their new values because lines are
                    // changed in place.
                    if (Expand() == ExpansionStatus.Failed)
                    {
                        allSuccessful = false;
                        break;
                    }
                }
                if (allSuccessful) result.Add(cl);
            }
            return result;
        }

        private ExpansionStatus Expand()
        {
            // Model-syntax placeholders are cut out of a copy of the value so the shorthand scan
            // works only on what remains; model syntax is expanded before shorthand.
            var modelExpandables = modelController.GetModelSyntaxSubstrings(currentPropertyValue);
            var shorthandExpandables = currentPropertyValue;
            foreach (var modelExpandable in modelExpandables)
                shorthandExpandables = shorthandExpandables.Replace(modelExpandable.Value, "");

            // Expand by model syntax expandables
            if (Expander.ExpandManyByProperty(modelExpandables, ExpandOneByModelSyntax)
                == ExpansionStatus.Failed)
                return ExpansionStatus.Failed;
            // Expand by shorthand expandables
            return Expander.ExpandManyByProperty(Expandable.GetShorthandExpandables(shorthandExpandables),
                ExpandOneByShorthand);
        }

        private IList<SumoCode> GetExpansionCatalog(SourceCode model, string sheetName)
        {
            var key = model.Name + "/" + sheetName;
            if (!expansionCatalog.TryGetValue(key, out var clCatalog))
            {
                // A sheet that expands to nothing is cached as an empty list as well; both
                // handlers treat an empty catalog as an error.
                clCatalog = rule.Expand(model, sheetName);
                expansionCatalog[key] = clCatalog;
            }
            return clCatalog;
        }

        private ExpansionStatus ExpandOneByModelSyntax(Expandable.ModelSyntax modelSyntaxExpandable)
        {
            var subExpandable = modelSyntaxExpandable.Value;
            var modelId = modelSyntaxExpandable.ModelId;
            var sheetName = Expandable.ShorthandToSheetName(modelSyntaxExpandable.SheetName);
            var colName = modelSyntaxExpandable.ColumnName;
            try
            {
                var expModel = modelController.Get(modelId);
                var expCatalog = GetExpansionCatalog(expModel, sheetName);
                // Unlike in ExemptExpansion, an empty catalog is an error here, and it is reported
                // with the context the catch below attaches.
                if (expCatalog.Count == 0) throw new GUIFriendlyException(Messages.ExpansionError, "@ERROR_SMT_EXPANSIONERROR", ExceptionSource.ProcessCode);
                return ProcessExpansion(subExpandable, expCatalog, colName, expModel.Name);
            }
            catch (GUIFriendlyException ex)
            {
                // Errors already meant for the user get the property and sheet context attached
                // and are rethrown with their stack intact; any other exception is wrapped with
                // the same context plus the row number and original message.
                ex.Data[ExDataKey.PropertyName] = currentPropertyName;
                ex.Data[ExDataKey.PropertyValue] = currentPropertyValue;
                ex.Data[ExDataKey.PropertyPart] = subExpandable;
                ex.Data[ExDataKey.Sheet] = sheetName;
                throw;
            }
            catch (Exception ex)
            {
                throw new GUIFriendlyException(Messages.LexerExpansionError, "@ERROR_SMT_LEXEREXPANSIONERROR", ExceptionSource.Sumo, ex)
                {
                    Data =
                    {
                        { Messages.PropertyName, currentPropertyName },
                        { Messages.PropertyValue, currentPropertyValue },
                        { Messages.PropertyPart, subExpandable },
                        { Messages.Sheet, sheetName },
                        { Messages.RowNumber, currentCodeLine.GetProperty("$row") },
                        { Messages.ExceptionMessage, ex.Message }
                    }
                };
            }
        }
        
        private ExpansionStatus ExpandOneByShorthand(string subExpandable)
        {
            // Any shorthand containing "SV" maps to the SV sheet and is narrowed to that subset.
            // Shorthand always resolves against the default model and matches on the Symbol
            // column.
            var hasSVPrefix = subExpandable.Contains("SV");
            var sheetName = Expandable.ShorthandToSheetName(hasSVPrefix ? "SV" : subExpandable);
            try
            {
                var expModel = modelController.Get();
                var expCatalog = GetExpansionCatalog(expModel, sheetName);
                if (expCatalog.Count == 0) throw new GUIFriendlyException(Messages.ExpansionError, "@ERROR_SMT_EXPANSIONERROR", ExceptionSource.ProcessCode);
                if (hasSVPrefix) expCatalog = Expandable.GetSVSubset(expCatalog, subExpandable);
                return ProcessExpansion(subExpandable, expCatalog, "Symbol", expModel.Name);
            }
            catch (GUIFriendlyException ex)
            {
                ex.Data[ExDataKey.PropertyName] = currentPropertyName;
                ex.Data[ExDataKey.PropertyValue] = currentPropertyValue;
                ex.Data[ExDataKey.PropertyPart] = subExpandable;
                ex.Data[ExDataKey.Sheet] = sheetName;
                throw;
            }
            catch (Exception ex)
            {
                throw new GUIFriendlyException(Messages.LexerExpansionError, "@ERROR_SMT_LEXEREXPANSIONERROR", ExceptionSource.Sumo, ex)
                {
                    Data =
                    {
                        [ExDataKey.PropertyName] = currentPropertyName,
                        [ExDataKey.PropertyValue] = currentPropertyValue,
                        [ExDataKey.PropertyPart] = subExpandable,
                        [ExDataKey.Sheet] = sheetName,
                        [ExDataKey.Row] = currentCodeLine.GetProperty("$row"),
                        [ExDataKey.ExceptionMessage] = ex.Message
                    }
                };
            }
        }

        private ExpansionStatus ProcessExpansion(string subExpandable, IList<SumoCode> expansionCodeLines, string colName,
            string modelName)
        {
            // The line's $expSymbol selects the catalog line, and a non-empty $[] property marks
            // the line as an array expression.
            var expansionSymbol = currentCodeLine.GetProperty("$expSymbol");
            var isArrayExpression = !string.IsNullOrEmpty(currentCodeLine.GetProperty("$[]"));
            var arrayPart = "";
            var mColArrayIndex = Constants.Expansion.RegexArrayIndexPart.Match(colName);
            // The matched index part is removed from the column name and kept as arrayPart, to be
            // appended to each token of the value later; the bare "[]" index is only accepted on
            // array lines.
            if (mColArrayIndex.Success)
            {
                arrayPart = mColArrayIndex.Value;
                colName = colName.Replace(arrayPart, "");

                if (!isArrayExpression && arrayPart == "[]")
                    throw new GUIFriendlyException("Array notation not allowed in non array code line.", "@ERROR_SMT_ARRAYNOTATION", ExceptionSource.ProcessCode);
            }
            Tuple<SumoCode, string> item;
            // When the column name itself holds a shorthand, the real column is read from the
            // found catalog line. In both branches, finding no catalog line fails the property
            // instead of throwing.
            if (Expandable.ExtractShorthand(colName) != null)
            {
                item = ExpansionSymbol.FindBySymbol(expansionSymbol, expansionCodeLines);
                if (item == null) return ExpansionStatus.Failed;
                colName = ExpansionSymbol.FindByProperty(expansionSymbol, item.Item1);
                if (string.IsNullOrEmpty(colName)) return ExpansionStatus.Failed;
            }
            else
            {
                item = ExpansionSymbol.FindBySymbol(expansionSymbol, expansionCodeLines);
                if (item == null) return ExpansionStatus.Failed;
            }
            // The column must exist on the first catalog line, otherwise the expansion is an
            // error.
            if (!expansionCodeLines.FirstOrDefault().PropertyNames.Contains(colName))
                throw new GUIFriendlyException(Messages.ExpansionError, "@ERROR_SMT_EXPANSIONERROR", ExceptionSource.ProcessCode);

            currentCodeLine.SetProperty("$model", modelName);
            var expCodeLine = item.Item1;
            var expansion = expCodeLine.GetProperty(colName);
            // An empty value in an existing column fails the line for Expression properties,
            // except in deferred mode, where "0" is used instead.
            if (string.IsNullOrEmpty(expansion) && expCodeLine.PropertyNames.Contains(colName) && currentPropertyName.Contains("Expression"))
            {
                if (!IsDeferred) return ExpansionStatus.Failed;
                expansion = "0";
            }
            // Name and Unit values are inserted as they are; other values are preprocessed, and
            // each of their tokens gets the namespace prefix and the array part.
            if (!string.IsNullOrEmpty(expansion) && !skipColumnNames.Any(scn => colName == scn))
            {
                expansion = preprocessor.Replace(expansion);
                var mNamespace = Constants.Expansion.RegexNamespace.Match(subExpandable);
                expansion = ProcessComplexExpression(expansion, arrayPart, mNamespace.Success ? mNamespace.Value : "");
            }
            // The substituted text becomes the working value, so later placeholders of the same
            // property are replaced within it.
            currentPropertyValue = GetReplacement(expansionCodeLines, subExpandable, expansion);
            // In deferred mode, expression sums are checked against the column name including its
            // array part.
            if (IsDeferred && currentPropertyName.Contains("Expression"))
                currentPropertyValue = ReplaceSumTerms(currentPropertyValue, colName + arrayPart);
            currentCodeLine.SetProperty(currentPropertyName, currentPropertyValue);
            return ExpansionStatus.Successful;
        }

        /// <summary>Uses the presence of '[' to decide whether the original Udef preprocessor
        /// or SuMo's SimplePreprocessor to use.</summary>
        /// <param name="source">The source string that needs preprocessing.</param>
        /// <returns>Preprocessed string.</returns>
        private string SmartPreprocess(string source)
        {
            return source.Contains('[')
                ? preprocessor.Replace(source)
                : simplePreprocessor.Replace(source);
        }

        private string ReplaceSumTerms(string sumExpression, string colName)
        {
            var replaced = "";
            // The cleaned text from TokenizeSum is discarded and replacements act on the original
            // expression; the tokens come without duplicates, model syntax or function names.
            var tokens = TokenizeSum(sumExpression, out replaced);
            replaced = sumExpression;
            var isArrayExpression = !string.IsNullOrEmpty(currentCodeLine.GetProperty("$[]"));
            foreach (var token in tokens)
            {
                // For the Symbol column, every token the lookup does not know after preprocessing
                // is replaced by "0".
                if (colName == "Symbol")
                {
                    if (!symbolLookup.Contains(SmartPreprocess(token)))
                        replaced = replaced.Replace(token, "0");
                }
                else if (token == colName)
                {
                    // an external symbol is left as it is
                    if (symbolLookup.Contains(SmartPreprocess(token))) break;
                    // Only the token's first occurrence is inspected. If '¤' precedes it, every
                    // occurrence becomes "0"; otherwise every occurrence gets a '¤' prefix. So for
                    // column "A", two passes turn "A" into "¤A" and then "¤0". Math.Max stops a
                    // token at position 0 from reading index -1.
                    var indexPrevChar = Math.Max(0, sumExpression.IndexOf(token) - 1);
                    replaced = sumExpression[indexPrevChar] == '¤'
                        ? replaced.Replace(token, "0")
                        : replaced.Replace(token, '¤' + token);
                    // The loop ends once the column token is handled, whether or not it was
                    // changed.
                    break;
                }
            }
            return replaced;
        }

        private string ProcessComplexExpression(string source, string arrayPart, string namespacePrefix)
        {
            // With neither an array part nor a namespace prefix, there is nothing to decorate.
            if (string.IsNullOrEmpty(arrayPart) && string.IsNullOrEmpty(namespacePrefix)) return source;
            var replaced = "";
            int cumLength = 0;
            var tokens = TokenizeExpansionExcludeFn(source);
            foreach (var token in tokens)
            {
                // cumLength marks the end of the previous token, so repeated tokens map to
                // successive occurrences and the text between them is copied unchanged; for
                // example, "a*b" with array part "[i]" becomes "a[i]*b[i]" if a and b are its
                // tokens.
                int tokenIndex = source.IndexOf(token, cumLength);
                var rep = namespacePrefix + token + arrayPart;
                replaced += source.Substring(cumLength, tokenIndex - cumLength) + rep;
                cumLength = tokenIndex + token.Length;
            }
            // Text after the last token is appended unchanged.
            if (cumLength < source.Length) replaced += source.Substring(cumLength, source.Length - cumLength);
            return replaced;
        }

        private string GetReplacement(IList<SumoCode> expansionCodeLines, string subExpandable, string expansion)
        {
            var propValue = currentPropertyValue;
            // A model-syntax placeholder is replaced wherever it occurs in the value.
            if (modelController.GetModelSyntaxSubstrings(subExpandable).Any())
                return propValue.Replace(subExpandable, expansion);
            var expSymbols = expansionCodeLines.Select(cl => cl.GetProperty("Symbol")).ToList();
            string replaced = "";
            int cumLength = 0;
            var tokens = TokenizeExpansion(propValue);
            foreach (var token in tokens)
            {
                //                'replaced        source        '
                //                'cumLength   ->tokenIndex              '
                //                '             ->cumLength  ->tokenIndex'
                int tokenIndex = propValue.IndexOf(token, cumLength);
                string rep = null;
                // Tokens that already contain a catalog Symbol are kept; in the others, each
                // occurrence of the placeholder is replaced by the expansion.
                foreach (var symbol in expSymbols)
                    if (token.Contains(symbol))
                    {
                        rep = token;
                        break;
                    }
                if (rep == null) rep = token.Replace(subExpandable, expansion);
                replaced += propValue.Substring(cumLength, tokenIndex - cumLength) + rep;
                cumLength = tokenIndex + token.Length;
            }
            if (cumLength < propValue.Length) replaced += propValue.Substring(cumLength, propValue.Length - cumLength);
            return replaced;
        }

        private List<string> TokenizeSum(string source, out string replaced)
        {
            // Remove scientific notation
            replaced = Constants.Rule.RegexSciNum.Replace(source, "");
            // Function names and the current value's model-syntax substrings are excluded, and
            // Except also drops duplicate tokens, so each distinct term is handled only once.
            var functions = Constants.Rule.RegexExpressionFunctions.Matches(replaced).OfType<Match>()
                .Select(m => m.Value).Distinct().ToList();
            var modelExpandables = modelController.GetModelSyntaxSubstrings(currentPropertyValue).Select(m => m.Value).ToList();
            return regexSumTokens.Matches(replaced).OfType<Match>().Select(m => m.Value)
                .Except(modelExpandables).Except(functions)
                .ToList();
        }

        private List<string> TokenizeExpansionExcludeFn(string source)
        {
            var replaced = Constants.Rule.RegexSciNum.Replace(source, "");
            var functions = Constants.Rule.RegexExpressionFunctions.Matches(replaced).OfType<Match>()
                .Select(m => m.Value).Distinct().ToList();
            // Unlike TokenizeSum, this keeps order and repeats, because ProcessComplexExpression
            // walks the tokens in sequence through the source.
            var tokens = Constants.Rule.RegexExpressionTokens.Matches(replaced).OfType<Match>()
                .Select(m => m.Value).Where(v => !functions.Contains(v)).ToList();
            return tokens;
        }

        private List<string> TokenizeExpansion(string source)
        {
            var replaced = Constants.Rule.RegexSciNum.Replace(source, "");
            // Function names are kept here, so GetReplacement sees every token in order, repeats
            // included.
            return Constants.Rule.RegexExpressionTokens.Matches(replaced).OfType<Match>()
                .Select(m => m.Value).ToList();
        }
    }
}
