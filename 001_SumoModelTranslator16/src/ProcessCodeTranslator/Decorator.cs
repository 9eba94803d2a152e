/*
 * Rewrites the symbol references inside properties of process-code items so each name carries the
 * namespace it resolves to in a given process unit. A Decorator is built from SystemSettings,
 * which GetSystemSettings reads from the system sheets, and keeps only the names of functions,
 * pure functions, constants and parameters as lookup sets. The public ExecuteOn clones each item,
 * rewrites its array rule, then passes each requested property value through Decorate, which runs
 * DecorateFunctions, DecorateArrays and DecorateTokens in that order. The symbol lookup handed to
 * ExecuteOn is held in a field only for that call, so the private steps can read it.
 */
namespace ProcessCodeTranslator
{
    using SumoModelTranslator16;
    using ProcessCodeReader;
    using Utl;
    using ProcessCodeLexer;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    public sealed class Decorator
    {
        /// <summary>
        /// Produced by GetSystemSettings; the constructor reduces each list to a set of names and
        /// keeps nothing else.
        /// </summary>
        public struct SystemSettings
        {
            public IList<FunctionDefinition> Functions;
            public IList<CPPFunction> PureFunctions;
            public IList<SumoCode> Constants;
            public IList<SumoCode> Parameters;
        }

        /// <summary>
        /// Matched exactly and case-sensitively against tokens whose namespace has been removed;
        /// pure functions are keyed by their CPPName, and DecorateFunctions leaves them as written.
        /// </summary>
        private readonly HashSet<string> pureFunctions;
        private readonly HashSet<string> functions;
        private readonly HashSet<string> constants;
        private readonly HashSet<string> parameters;
        /// <summary>
        /// Non-null only during the public ExecuteOn; DecorateArrays reads it without a null check,
        /// so the decoration steps must be reached through that method, and two concurrent
        /// ExecuteOn calls on one instance would share it.
        /// </summary>
        private IDictionary<string, bool> symbolLookup;

        /// <summary>
        /// Duplicate names collapse into one set entry; a null list, as in a default
        /// SystemSettings, makes Select throw.
        /// </summary>
        public Decorator(SystemSettings sysSettings)
        {
            constants = new HashSet<string>(sysSettings.Constants.Select(c => c.GetProperty("Symbol")));
            parameters = new HashSet<string>(sysSettings.Parameters.Select(p => p.GetProperty("Symbol")));
            pureFunctions = new HashSet<string>(sysSettings.PureFunctions.Select(pf => pf.CPPName));
            functions = new HashSet<string>();
            foreach (var fd in sysSettings.Functions)
            {
                functions.Add(fd.FunctionName);
            }
        }

        /// <summary>
        /// Splits the "Functions" sheet on the "$info" property: rows matching "Pure" become
        /// CPPFunction entries built from Symbol and Name, and rows selected with NotEqual become
        /// FunctionDefinition entries built from Symbol and Expression. Constants and the "System
        /// settings" sheet go through GetSysParameters, and the constants are then tagged with
        /// "$info" set to "Constants".
        /// </summary>
        public static SystemSettings GetSystemSettings(SourceCode systemCode, IPreProcess preprocessor)
        {
            SystemSettings settings = default(SystemSettings);

            var codeQueryFilter = new CodeQueryFilter();
            codeQueryFilter.SetProperty("$info", "Pure");

            var taggedContent = systemCode.GetTaggedCode<SumoCode>("Functions", codeQueryFilter);

            settings.PureFunctions = taggedContent.Select(pf => new CPPFunction(pf.GetProperty("Symbol"), pf.GetProperty("Name"))).ToList();

            taggedContent = systemCode.GetTaggedCode<SumoCode>("Functions", codeQueryFilter, SourceCodeExtension.NotEqual);
            settings.Functions = taggedContent.Select(fn => new FunctionDefinition(fn.GetProperty("Symbol"), fn.GetProperty("Expression"), new SMT.EmptyParent(""))).ToList();

            settings.Constants = GetSysParameters(systemCode, preprocessor, "Constants");
            PrepareConstants(settings.Constants, "$info", "Constants");

            settings.Parameters = GetSysParameters(systemCode, preprocessor, "System settings");

            return settings;
        }

        /// <summary>
        /// Returns one decorated clone per source item, in the same order. symbolLookup is stored
        /// in the field first because DecorateArrays and DecorateTokens read the field, not a
        /// parameter.
        /// </summary>
        public IList<T> ExecuteOn<T>(IList<T> source, ProcessUnit context, IDictionary<string, bool> symbolLookup, params string[] requestedPropertyNames) where T : IProvideSumoProperty<string>, IClone<T>
        {
            this.symbolLookup = symbolLookup;

            List<T> decorated = source.Select(o => ExecuteOn(o, context, requestedPropertyNames)).ToList();

            // Cleared after the pass so the field holds a lookup only while a pass runs.
            this.symbolLookup = null;

            return decorated;
        }

        /// <summary>
        /// Throws a GUIFriendlyException when no property name is requested. Otherwise it clones
        /// the item, stamps $pu with the unit name, rewrites the Rule's first array rule, and
        /// decorates each selected property; empty or missing values are left as they are.
        /// </summary>
        private T ExecuteOn<T>(T source, ProcessUnit context, params string[] requestedPropertyNames) where T : IProvideSumoProperty<string>, IClone<T>
        {
            if (!requestedPropertyNames.Any())
            {
                throw new GUIFriendlyException(Messages.PropertyError, "@ERROR_SMT_ZEROEXPANDED", ExceptionSource.Sumo);
            }

            T decorated = source.Clone();

            decorated.SetProperty("$pu",context.Name);
            CheckArray(context, decorated);

            var propertyNames = GetPropertyNamesToBeDecorated(requestedPropertyNames, decorated);

            foreach (var name in propertyNames)
            {
                var value = decorated.GetProperty(name);
                if (!string.IsNullOrEmpty(value))
                {
                    // $model and $indexes are read from the clone; the comma-separated names in
                    // $indexes are copied undecorated by DecorateTokens.
                    var modelName = decorated.GetProperty("$model");
                    var arrayIndexes = decorated.GetProperty("$indexes");
                    try
                    {
                        string fnNameSpace;
                        string nameSpace;
                        string nameSpaceTail;

                        // Decoration runs on replacer.Replaced, and Restore is applied only after
                        // the clean-up below, so the regex, ';' and space rewrites act on the
                        // replaced text, not on what Restore puts back.
                        var replacer = new StringLiteralReplacer(value);

                        var decoratedValue = Decorate(replacer.Replaced, context, modelName, arrayIndexes, out fnNameSpace, out nameSpace, out nameSpaceTail);
                        // Every RegexPostProcess match becomes '_', then each ';' becomes ',' and
                        // all spaces are dropped.
                        decoratedValue = Constants.Decoration.RegexPostProcess.Replace(decoratedValue, "_");
                        decoratedValue = decoratedValue.Replace(';', ',');
                        decoratedValue = decoratedValue.Replace(" ", "");

                        decoratedValue = replacer.Restore(decoratedValue);

                        decorated.SetProperty(name, decoratedValue);

                        // Only these three properties set $pipe and $ns, and only when Decorate
                        // reports a non-empty value, so an earlier value survives an empty one.
                        if (name == "Symbol" || name == "Inputs" || name == "Outputs")
                        {
                            if (!string.IsNullOrEmpty(nameSpaceTail))
                                decorated.SetProperty("$pipe", nameSpaceTail);
                            if (!string.IsNullOrEmpty(nameSpace))
                                decorated.SetProperty("$ns", nameSpace);
                        }
                    }
                    catch (GUIFriendlyException ex)
                    {
                        // Adds row, property name, value and unit to the existing exception's Data
                        // and rethrows with throw; so the original stack trace is kept.
                        ex.Data[ExDataKey.Row] = decorated.GetProperty("$row");
                        ex.Data[ExDataKey.PropertyName] = name;
                        ex.Data[ExDataKey.PropertyValue] = value;
                        ex.Data[ExDataKey.ProcessUnit] = context.Name;
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is wrapped as a namespace error with the original as
                        // inner exception and its message in Data; no row is recorded here, unlike
                        // the branch above.
                        var gfex = new GUIFriendlyException(Messages.NamespaceError, "@ERROR_SMT_NAMESPACEERROR", ExceptionSource.Sumo, ex);
                        gfex.Data[ExDataKey.PropertyName] = name;
                        gfex.Data[ExDataKey.PropertyValue] = value;
                        gfex.Data[ExDataKey.ProcessUnit] = context.Name;
                        gfex.Data[ExDataKey.ExceptionMessage] = ex.Message;
                        throw gfex;
                    }
                }
            }

            return decorated;
        }

        /// <summary>
        /// Selects every non-tag property whose name starts with a requested name, so requesting
        /// "Input" picks both "Input" and "Inputs"; a property matching two requested prefixes is
        /// listed, and decorated, twice. For an item of $type "C++ Code", a requested "Expression"
        /// is skipped.
        /// </summary>
        private static List<string> GetPropertyNamesToBeDecorated<T>(string[] requestedPropertyNames, T decorated) where T : IProvideSumoProperty<string>, IClone<T>
        {
            var propertyNamesToBeDecorated = new List<string>();
            var allPropertyNames = decorated.PropertyNames.Where(pn => !SourceCodeExtension.IsTag(pn)).ToList();
            var type = decorated.GetProperty("$type");
            foreach (var rpn in requestedPropertyNames)
            {
                /* Don't decorate the actual C++ code */
                if (type == "C++ Code" && rpn == "Expression") continue;
                propertyNamesToBeDecorated.AddRange(allPropertyNames.Where(upn => upn.StartsWith(rpn)));
            }

            return propertyNamesToBeDecorated;
        }


        /// <summary>
        /// When the item has a Rule, its first array rule is popped, decorated in this unit with no
        /// model name or indexes, and added back with ExtendWith; the namespace outputs are
        /// discarded. No Rule, or no array rule, leaves the item untouched.
        /// </summary>
        private void CheckArray<T>(ProcessUnit context, T decorated) where T : IProvideSumoProperty<string>, IClone<T>
        {
            string fnNameSpace;
            string nameSpace;
            string nameSpaceTail;
            string ruleValue = decorated.GetProperty("Rule");
            if (!string.IsNullOrEmpty(ruleValue))
            {
                var rule = new Rule(ruleValue);
                var head = rule.PopFirstArrayRule();
                if (!string.IsNullOrEmpty(head))
                {
                    head = Decorate(head, context, "" /*don't need it here*/, "" /*don't need it here*/, out fnNameSpace, out nameSpace, out nameSpaceTail);
                    rule.ExtendWith(head);
                    decorated.SetProperty("Rule", rule.ToString());
                }
            }
        }

        /// <summary>
        /// Rewrites each row of the sheet in place and returns the rows read: Symbol goes through
        /// the preprocessor, and $varType and $ns become const and "Sumo__Constant__" for the
        /// "Constants" sheet, par and "Sumo__" for any other sheet.
        /// </summary>
        private static IList<SumoCode> GetSysParameters(SourceCode systemCode, IPreProcess preprocessor, string sheetName)
        {
            var parameters = systemCode.GetCode(sheetName);
            foreach (var parameter in parameters)
            {
                var parSymb = parameter.GetProperty("Symbol");
                parameter.SetProperty("Symbol", preprocessor.Replace(parSymb));
                parameter.SetProperty("$varType", sheetName == "Constants" ? "const" : "par");
                parameter.SetProperty("$ns", sheetName == "Constants" ? "Sumo__Constant__" : "Sumo__");
            }

            return parameters;
        }

        private static void PrepareConstants(IList<SumoCode> constants, string tagName, string tagValue)
        {
            foreach (var constant in constants)
            {
                constant.SetProperty(tagName, tagValue);
            }
        }

        private bool IsSystemFunction(string source)
        {
            return functions.Contains(source);
        }

        private bool IsPureFunction(string source)
        {
            return pureFunctions.Contains(source);
        }

        /// <summary>
        /// Callers pass names with any namespace already removed.
        /// </summary>
        private bool IsConstant(string source)
        {
            return constants.Contains(source);
        }

        private bool IsSystemParameter(string source)
        {
            return parameters.Contains(source);
        }

        /// <summary>
        /// Function calls found by RegexExpressionFunctions are first reduced to bare names, and
        /// that bare list is passed on so the later steps skip those names. nameSpace and
        /// nameSpaceTail come from the token step unless the array step reports a non-empty value,
        /// which wins; fnNameSpace is returned separately.
        /// </summary>
        private string Decorate(string source, ProcessUnit context, string modelName, string arrayIndexes, out string fnNameSpace, out string nameSpace, out string nameSpaceTail)
        {
            var result = ToNakedFunction(source, ProcessCodeLexer.Constants.Rule.RegexExpressionFunctions.Matches(source).OfType<Match>().Select(m => m.Value).ToList());
            source = result.Item1;
            var nakedFunctions = result.Item2;

            // Runs first; the "Sumo__" it adds to system functions contains "__", a mark
            // DecorateTokens copies unchanged.
            var fn = DecorateFunctions(source, nakedFunctions, context, out fnNameSpace);

            string nsSource;
            string nsPipeName;
            fn = DecorateArrays(fn, nakedFunctions, context, modelName, out nsSource, out nsPipeName);

            var name = DecorateTokens(fn, nakedFunctions, context, modelName, arrayIndexes, out nameSpace, out nameSpaceTail);

            if (!string.IsNullOrEmpty(nsSource))
            {
                nameSpace = nsSource;
            }

            if (!string.IsNullOrEmpty(nsPipeName))
            {
                nameSpaceTail = nsPipeName;
            }

            return name;
        }

        /// <summary>
        /// Removes the RegexNamespace part from each function match and replaces every occurrence
        /// of the full match in source with the bare name; returns the new source and the bare
        /// names in match order, duplicates kept.
        /// </summary>
        private Tuple<string, List<string>> ToNakedFunction(string source, List<string> functions)
        {
            var nakedFunctions = new List<string>();
            foreach (var fn in functions)
            {
                var nakedFunction = ProcessCodeLexer.Constants.Expansion.RegexNamespace.Replace(fn, "");
                nakedFunctions.Add(nakedFunction);

                if (fn != nakedFunction)
                {
                    source = source.Replace(fn, nakedFunction);
                }
            }

            return Tuple.Create(source, nakedFunctions);
        }

        /// <summary>
        /// Walks the function names in match order with cursor ix, replacing one occurrence per
        /// entry, so two calls of one function use two entries. System functions get "Sumo__", and
        /// other non-pure functions are decorated by the unit with no model name. nameSpace ends as
        /// the value from the last function replaced, or null if none.
        /// </summary>
        private string DecorateFunctions(string text, IList<string> functions, ProcessUnit context, out string nameSpace)
        {
            
            string res = "";
            int ix = 0;
            nameSpace = null;
            foreach (var fn in functions)
            {
                if (IsPureFunction(fn))
                    continue;

                var j = text.IndexOf(fn, ix);
                // The loop moves to the next occurrence until one is followed by '(', so a
                // variable sharing a function's name is left alone; a name with no such occurrence
                // from ix on is skipped.
                while (j != -1 && (j + fn.Length >= text.Length || text[j + fn.Length] != '('))
                {
                    j = text.IndexOf(fn, j + fn.Length);
                }

                if (j == -1)
                    continue;

                var expFn = "";

                if (IsSystemFunction(fn))
                {
                    nameSpace = "Sumo__";
                    expFn = nameSpace + fn;
                }
                else
                {
                    string tailSpace;
                    expFn = context.Decorate(fn, null, out nameSpace, out tailSpace);
                }

                // Copies the text since the previous replacement, then the decorated name; ix
                // moves past the original name so the next search starts after it.
                res += text.Substring(ix, j - ix) + expFn;
                ix = j + fn.Length;
            }

            // Appends the tail; e.g. "g(x)+1" with system function g: j is 0, res becomes
            // "Sumo__g", ix is 1, and the tail gives "Sumo__g(x)+1".
            if (ix < text.Length)
                res += text.Substring(ix, text.Length - ix);

            // res is empty only when text is empty, so this fallback returns the input unchanged.
            if (res != "")
                return res;

            return text;            
        }


        /// <summary>
        /// Tokens come from RegexArrayTokens run on the ReduceForTokenize output, minus the bare
        /// function names, and each is located in source from the cursor on. Only tokens with a
        /// RegexArrayIndexPart match change: the index part is cut off, the bare name may be
        /// decorated, and the index part is appended again.
        /// </summary>
        private string DecorateArrays(string source, List<string> functions, ProcessUnit context, string modelName, out string nameSpace, out string pipeName)
        {
            
            string res = "";
            int ix = 0;
            nameSpace = null;
            pipeName = null;
            //Decorate array tokens
            foreach (var v in ProcessCodeLexer.Constants.Rule.RegexArrayTokens.Matches(source.ReduceForTokenize()).OfType<Match>().Select(m => m.Value).Where(v => !functions.Contains(v)).ToList())
            {
                var j = source.IndexOf(v, ix);
                var vn = v;

                string indexes = "";
                var indexMatch = ProcessCodeLexer.Constants.Expansion.RegexArrayIndexPart.Match(v);

                if (indexMatch.Success)
                {
                    indexes = indexMatch.Value;
                    var withoutIndexes = v.Replace(indexes, "");
                    var isModelParameter = false;
                    bool found = false;
                    // Array symbols are looked up with a trailing "[]"; a hit makes the unit
                    // decorate the name with the model name and skips the checks below.
                    symbolLookup.TryGetValue(withoutIndexes + "[]", out found);
                    isModelParameter = found;
                    
                    var namespaceMatch = ProcessCodeLexer.Constants.Expansion.RegexNamespace.Match(withoutIndexes);
                    var noNameSpaceToken = withoutIndexes;

                    if (namespaceMatch.Success)
                    {
                        noNameSpaceToken = withoutIndexes.Replace(namespaceMatch.Value, "");
                    }
                    
                     
                    // Without a hit, names already expanded in this unit stay bare; otherwise,
                    // after these lines, isModelParameter means "decorate", true only when the
                    // name is neither a model parameter, a system parameter nor a constant.
                    if (!isModelParameter)
                    {
                        if (context.ExpandedSymbolsContains(noNameSpaceToken))
                        {
                            isModelParameter = false;
                        }
                        else
                        {
                            isModelParameter = context.IsModelParameter(modelName, noNameSpaceToken) || IsSystemParameter(noNameSpaceToken);
                            var isConstant = IsConstant(noNameSpaceToken);
                            isModelParameter = !isModelParameter && !isConstant;

                        }
                    }

                    // The unit decorates withoutIndexes, namespace included, and nameSpace and
                    // pipeName keep the values of the last array token decorated.
                    vn = isModelParameter ? context.Decorate(withoutIndexes, modelName, out nameSpace, out pipeName) + indexes : withoutIndexes + indexes;

                }

                res += source.Substring(ix, j - ix) + vn;
                ix = j + v.Length;
            }

            if (ix < source.Length)
                res += source.Substring(ix, source.Length - ix);

            return res;

        }

        /// <summary>
        /// Uses RegexExpressionTokens on the reduced source, excludes the bare function names, and
        /// walks source with a cursor like the other steps. nameSpace and pipeName keep the values
        /// from the last token that set them.
        /// </summary>
        private string DecorateTokens(string source, IList<string> functions, ProcessUnit context, string modelName, string arrayIndexes, out string nameSpace, out string pipeName)
        {
            string res = "";
            int ix = 0;
            nameSpace = null;
            pipeName = null;
            foreach (var token in ProcessCodeLexer.Constants.Rule.RegexExpressionTokens.Matches(source.ReduceForTokenize()).OfType<Match>()
                                     .Select(m => m.Value)
                                     .Where(v => !functions.Contains(v)).ToList())
            {
                var j = source.IndexOf(token, ix);

                // Index names from $indexes and tokens already containing "__" are copied as they
                // are; with arrayIndexes "i,j", a token "i" is never decorated.
                if (SplitIndexes(arrayIndexes).Contains(token) || token.Contains("__"))
                {
                    res += source.Substring(ix, j - ix) + token;
                    ix = j + token.Length;
                    continue;
                }


                var vnn = token;
               
                var vn = ProcessCodeLexer.Constants.Expansion.RegexNamespace.Replace(token, "");

                
                // Constants are checked before system parameters, so a name in both sets is
                // treated as a constant. If symbolLookup holds the token as written, namespace
                // included, the unit decorates it; otherwise constant "k" becomes
                // "Sumo__Constant__k". System parameters follow the same rule with "Sumo__", and
                // every other token is decorated by the unit.
                if (IsConstant(vn))
                {
                    if (symbolLookup != null && symbolLookup.Keys.Any(es => es == token))
                    {
                        vnn = context.Decorate(token, modelName, out nameSpace, out pipeName);
                    }
                    else
                    {
                        nameSpace = "Sumo__Constant__";
                        vnn = nameSpace + vn;
                    }
                }
                else if (IsSystemParameter(vn))
                {
                    if (symbolLookup != null && symbolLookup.Keys.Any(es => es == token))
                    {
                        vnn = context.Decorate(token, modelName, out nameSpace, out pipeName);
                    }
                    else
                    {
                        nameSpace = "Sumo__";
                        vnn = nameSpace + vn;
                    }
                }
                else
                {
                    vnn = context.Decorate(token, modelName, out nameSpace, out pipeName);
                }



                res += source.Substring(ix, j - ix) + vnn;
                ix = j + token.Length;
            }

            if (ix < source.Length)
                res += source.Substring(ix, source.Length - ix);

            return res;
        }

        /// <summary>
        /// Splits on commas without trimming, so "i, j" yields "i" and " j"; null or empty gives an
        /// empty list.
        /// </summary>
        private IList<string> SplitIndexes(string source)
        {
            if (string.IsNullOrEmpty(source))
                return Empty<string>.Elements;

            return source.Split(new char[]{','});

        }

    }
}
