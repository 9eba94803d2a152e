/*
 * Holds one rule as a set of text parts and expands code lines from a model sheet against it.
 * Expand gets candidate lines from ExpandByFunctionSyntax, which narrows them first by table
 * headers and then by column values, and applies handling overrides along the way. Expand then
 * filters each line by the Exempt and Only parts and by the line's own rule, which is built
 * through CreateFrom and checked with ValidateByAttributes. The Evaluate methods rewrite a code
 * line's Expression and write the reduced rule text back to its Rule property. Function parts that
 * expansion consumes are collected in markedToDelete and leave parts only when
 * RemoveConsumedFunctions runs.
 */
using System.Collections.Generic;
using System.Linq;
using ProcessCodeReader;
using Utl;

namespace ProcessCodeLexer
{
    public sealed class Rule : RuleBase, IClone<Rule>
    {
        /// <summary>
        /// Attribute definitions whose Symbol and Default properties decide in ValidateByAttributes
        /// whether a part, or its Non- form, passes. They are shared by reference with every rule
        /// made through CreateFrom, UnionWith, RuleFrom and Clone.
        /// </summary>
        private IList<SumoCode> attributes;
        /// <summary>
        /// Handling overrides grouped by scope key. ProcessHandlings reads them with a model-scope
        /// key built from the model name and with Scope(Instance).
        /// </summary>
        private GroupedList<SumoCode> handlings;

        private bool isArray;
        private bool hasExpressionSumoSymbol;
        private bool hasSumoSymbol;
        /// <summary>
        /// Null when the rule had no parts at construction, and in rules made by Clone. The Apply
        /// methods then fall back to plain results.
        /// </summary>
        private SumoSymbolReplacement sumoSymbolReplacement;

        /// <summary>
        /// Function parts consumed by ExpandableFunctionArgToRule or by table expansion. They stay
        /// in parts until RemoveConsumedFunctions runs.
        /// </summary>
        readonly HashSet<string> markedToDelete = new HashSet<string>();

        public Rule(string source, IList<SumoCode> attributes = null, GroupedList<SumoCode> handlings = null) : base(source)
        {
            this.attributes = attributes;
            this.handlings = handlings;

            // A catalogued function with several arguments adds one part per argument; for
            // example, F(a;b) adds F(a) and F(b).
            if (multiArgFunctions != null)
            {
                var metaCatalog = new RuleFunctionCatalog(multiArgFunctions);
                this.parts.UnionWith(metaCatalog.Functions);
            }

            // With no parts, the three flags stay false and sumoSymbolReplacement stays null.
            if (this.parts.Count == 0) return;

            this.isArray = !string.IsNullOrEmpty(PeekFirstArrayRule());
            this.hasExpressionSumoSymbol = parts.Any(p => p.Contains("FromSumoSymbols"));
            this.hasSumoSymbol = parts.Any(p => p.Contains("ToSumoSymbol"));

            // Created last because its constructor reads Parts and the two symbol flags set just
            // above.
            sumoSymbolReplacement = new SumoSymbolReplacement(this);

        }

        private Rule(Rule source) : base("")
        {
            this.attributes = source.attributes;
            this.handlings = source.handlings;

            if (source.parts.Count == 0) return;
            // Because the clone has its own set, removals made on it by ValidateByAttributes,
            // RemoveArraySum and the other methods leave the source rule unchanged.
            this.parts = new HashSet<string>(source.parts); // copy it, don't reference to original
            this.isArray = source.isArray;
            this.hasSumoSymbol = source.hasSumoSymbol;
            this.hasExpressionSumoSymbol = source.hasExpressionSumoSymbol;
        }

        public Rule CreateFrom(string source) => new Rule(source, attributes, handlings);

        /// <summary>
        /// Builds a new rule from this rule's text and the extra source joined by ';', leaving this
        /// rule unchanged.
        /// </summary>
        public Rule UnionWith(string source) => new Rule(ToString() + ";" + source, attributes, handlings);

        public IReadOnlyList<string> Parts => ToList();

        public bool IsArray => isArray;

        public bool HasExpressionSumoSymbol => hasExpressionSumoSymbol;

        public bool HasSumoSymbol => hasSumoSymbol;

        public ISet<string> ToSumoSymbols => sumoSymbolReplacement?.ToSumoSymbols ?? new HashSet<string>();

        public ISet<string> FromSumoSymbols => sumoSymbolReplacement?.FromSumoSymbols ?? new HashSet<string>();

        public Rule ExpandableFunctionArgToRule(string expandableArg)
        {
            // Modifies the function for the purpose of expanding the syntax.  
            // This partial expansion is used only to generate the Cartesian Product, and will not go into the code line.  

            var fnRule = GetFunctionSyntaxParts().FirstOrDefault(p => p.Contains(expandableArg));
            // When no function part holds the argument, the rule itself is returned and nothing is
            // marked.
            if (string.IsNullOrEmpty(fnRule))
            {
                return this;
            }

            // The part is marked rather than removed, so it is dropped only when
            // RemoveConsumedFunctions runs after a successful expansion.
            this.markedToDelete.Add(fnRule);

            return RuleFrom(fnRule);
        }

        private Rule RuleFrom(string fnRule)
        {
            // already confirmed : 1. Expandable(arg) only. no others args present with 
            // another surrounding layer of Expandable() function.
            var singleArg = SourceCodeExtension.RegexArg.Match(fnRule).Value.Split(':');
            // Both no colon and more than one colon raise the syntax error, which carries the
            // offending part.
            if (singleArg.Length != 2)
            {
                throw new GUIFriendlyException("Syntax Error in rule", "@ERROR_SMT_SYNTAXERRORINRULE", ExceptionSource.ProcessCode)
                {
                    Data =
                    {
                        [ExDataKey.PropertyName] = "Rule",
                        [ExDataKey.PropertyValue] = fnRule
                    }
                };
            }
            return new Rule(SourceCodeExtension.RegexArg.Replace(fnRule, singleArg[1]), attributes, handlings);
        }

        public IList<string> GetFunctionSyntaxParts()
        {
            // Parts that start with a keyword such as Exempt, Only, sum or ToSumoSymbol are left
            // out, so only selecting functions remain.
            return parts
               .Where(p => RegexFunction.IsMatch(p) && !functionKeywords.Any(kw => p.StartsWith(kw)))
               .ToList();
        }

        public void RemoveConsumedFunctions()
        {
            // Clears the marks as well, so each mark is applied only once.
            parts.RemoveWhere(p => markedToDelete.Contains(p));
            markedToDelete.Clear();
        }

        public bool ValidateByAttributes()
        {
            // no parts from rule to begin with, or attributes have no criteria
            if (!parts.Any() || attributes == null || !attributes.Any()) return true;

            var attributeSymbols = new List<string>();
            foreach (var a in attributes) attributeSymbols.Add(a.GetProperty("Symbol"));

            var attributedParts = new List<string>();
            // A part counts as attributed when, with every Non- removed, it equals some attribute
            // Symbol. This guarantees that attributes.First below always finds a match.
            foreach (var p in parts) if (attributeSymbols.Contains(p.Replace("Non-", ""))) attributedParts.Add(p);

            var attributesConditionsMet = true;
            foreach (var r in attributedParts)
            {
                // Attributed parts are removed from this rule, so the unknown-part check below
                // sees only the rest; validation therefore changes the rule.
                parts.Remove(r);
                var strippedRule = r.Replace("Non-", "");
                var defaultTF = attributes.First(a => a.GetProperty("Symbol") == strippedRule).GetProperty("Default").ToBooly();
                // A plain part contributes the attribute's Default and a Non- part contributes its
                // negation. For example, with Default true, X passes and Non-X fails, and a single
                // failure makes the whole result false.
                attributesConditionsMet &= strippedRule.Length == r.Length ? defaultTF.Value : !defaultTF.Value;
            }

            // if the part(s) that remain(ed) are not known, don't allow.
            var ruleConditionsMet = true;
            foreach (var p in parts)
            {
                // Array parts, function calls and the listed keywords are accepted; the first part
                // that is none of these rejects the rule.
                if (RegexArray.Match(p).Success) continue;
                if (p.Contains('(') && RegexFunction.IsMatch(p)) continue;

                if (p == "Call" || p == "sum" || p == "Section" || p == "Damping" ||
                    p.Contains("Dimension") || p.Contains("Integer") || p.Contains("Boolean") ||
                    p.Contains("String") || p == "one" || p.Contains("Non-")) continue;

                ruleConditionsMet = false;
                break;
            }

            return attributesConditionsMet && ruleConditionsMet;
        }

        public string GetVariableType()
        {
            // The checks run in this order, so a rule holding both Dimension and Integer reports
            // Dimension. The result is null when none of the four is present.
            if (parts.Contains("Dimension")) return "Dimension";
            if (parts.Contains("Integer")) return "Integer";
            if (parts.Contains("Boolean")) return "Boolean";
            if (parts.Contains("String")) return "String";

            return null;
        }

        public bool RemoveArraySum()
        {
            // True only if a sum part was present and has been removed.
            return parts.Remove("sum");
        }

        public void EvaluateMinMax(SumoCode source)
        {
            var expression = source.GetProperty("Expression");
            if (string.IsNullOrEmpty(expression))
            {
                return;
            }

            string minMaxLesserRule;
            // A non-null result names the part that was handled, and the out value then becomes
            // the new Expression.
            var minMaxGreaterRule = RuleHandling.MinMaxExpansion.Expand(this, expression, out minMaxLesserRule);
            if (minMaxGreaterRule != null)
            {
                parts.Remove(minMaxGreaterRule);
                expression = minMaxLesserRule;
                source.SetProperty("Expression", expression);
                source.SetProperty("Rule", ToString()); // reflect the change in rules into the source
            }
        }

        public bool EvaluateExpressionRules(SumoCode source, ExpansionSource modelController)
        {
            var expression = source.GetProperty("Expression");
            if (string.IsNullOrEmpty(expression)) return false;

            // Only the first sum or mul part is expanded per call.
            var ruleText = parts.FirstOrDefault(p => Constants.Rule.RegexSum.IsMatch(p) || Constants.Rule.RegexMul.IsMatch(p));
            if (ruleText == null) return false;

            // An empty result means nothing could be expanded, and both the line and the rule are
            // left as they were.
            var paste = SumExpansion.Expand(expression, ruleText, modelController, this);

            if (!string.IsNullOrEmpty(paste))
            {
                parts.Remove(ruleText);
                // Drops the function part that SumExpansion marked through
                // ExpandableFunctionArgToRule.
                RemoveConsumedFunctions();
                source.SetProperty("Expression", paste);
                source.SetProperty("$defer", "1");  // the expression is deferred to expand the expression
                source.SetProperty("Rule", ToString()); // reflect the change in rules into the source
                return true;
            }

            return false;
        }

        public void ExpandRuleArgs(ExpansionSource modelController)
        {
            // Passes this rule to ExemptExpansion and imports the returned result back into it.
            Import(ExemptExpansion.Expand(modelController, this));
        }

        internal void AddSumoSymbolTo(SumoCode source)
        {
            if (parts.Count == 0) return;

            // Only the first ToSumoSymbol part is applied. The Rule property is written after that
            // part is removed but before its argument is extracted.
            string symbolTag = parts.FirstOrDefault(p => p.Contains("ToSumoSymbol"));
            if (symbolTag != null)
            {
                parts.Remove(symbolTag);
                source.SetProperty("Rule", ToString()); // reflect the rule change from removing the ToSymbol() function
                symbolTag = SourceCodeExtension.RegexArg.Match(symbolTag).Value;
                source.SetProperty("$sumoSymbol", symbolTag);
            }
        }

        internal string ApplySumoSymbolTo(string symbol, string sumoSymbol)
        {
            // An empty sumo symbol keeps the symbol unchanged; without a replacement object, the
            // sumo symbol replaces the symbol as a whole.
            if (string.IsNullOrEmpty(sumoSymbol)) return symbol;
            return sumoSymbolReplacement == null ? sumoSymbol : sumoSymbolReplacement.ReplaceSymbol(symbol, sumoSymbol);
        }

        internal string ApplyExpressionSumoSymbolTo(string expression, Dictionary<string, string> toSumoSymbols)
        {
            return sumoSymbolReplacement == null ? expression : sumoSymbolReplacement.ReplaceExpression(expression, toSumoSymbols);
        }

        internal ISet<string> GenerateExempts()
        {
            var exemptCodeSheets = new HashSet<string>();
            // Collects the arguments of every part whose text contains Exempt; Expand passes them
            // to SkipExemptMatch.
            foreach (var p in parts)
            {
                if (p.Contains("Exempt"))
                {
                    exemptCodeSheets.Add(SourceCodeExtension.RegexArg.Match(p).Value);
                }
            }
            return exemptCodeSheets;
        }

        internal ISet<string> GenerateNonExempts()
        {
            var nonExemptCodeSheets = new HashSet<string>();
            // Collects the arguments of every part whose text contains Only; Expand passes them to
            // SkipNonExemptMatch.
            foreach (var p in parts)
            {
                if (p.Contains("Only"))
                {
                    nonExemptCodeSheets.Add(SourceCodeExtension.RegexArg.Match(p).Value);
                }
            }
            return nonExemptCodeSheets;
        }

        public IList<SumoCode> Expand(SourceCode model, string sheetName)
        {
            IList<SumoCode> expansion;
            // Errors already meant for display keep their type and gain the model name. Any other
            // error is wrapped, carrying the model name and its message.
            try { expansion = ExpandByFunctionSyntax(model, sheetName); }
            catch (GUIFriendlyException e)
            {
                e.Data[ExDataKey.Model] = model.Name;
                throw;
            }
            catch (System.Exception e)
            {
                throw new GUIFriendlyException(e.Message, "@ERROR_SMT_MODELERROR", ExceptionSource.Sumo)
                {
                    Data =
                    {
                        [ExDataKey.Model] = model.Name,
                        [ExDataKey.ExceptionMessage] = e.Message
                    }
                };
            }

            var results = new List<SumoCode>();
            var exMatch = GenerateExempts();
            var nonExMatch = GenerateNonExempts();

            foreach (var codeLine in expansion)
            {
                // Each line is checked against the exemptions both before and after its own rule
                // may add a $sumoSymbol.
                if (ExpansionSymbol.SkipExemptMatch(codeLine, exMatch)) continue;
                if (ExpansionSymbol.SkipNonExemptMatch(codeLine, nonExMatch)) continue;

                var expressionRule = codeLine.GetProperty("Rule");
                // Lines without their own rule are kept without attribute validation.
                if (string.IsNullOrEmpty(expressionRule))
                {
                    results.Add(codeLine);
                    continue;
                }
                // Each line's rule is validated separately and shares this rule's attributes and
                // handlings.
                var singleRule = CreateFrom(expressionRule);
                if (singleRule.ValidateByAttributes()) // $module, $rhs, $lhs....
                {
                    singleRule.AddSumoSymbolTo(codeLine);
                    if (ExpansionSymbol.SkipExemptMatch(codeLine, exMatch)) continue; // In case the symbol is added by a setter in attribute, entre exemption check only
                    if (ExpansionSymbol.SkipNonExemptMatch(codeLine, nonExMatch)) continue;
                    results.Add(codeLine);
                }
            }

            return results;
        }

        private IList<SumoCode> ExpandByFunctionSyntax(SourceCode model, string sheetName)
        {
            var filter = new CodeQueryFilter();
            filter.SetProperty("$name", null); // selection criteria

            IList<string> ruleFunctions = GetFunctionSyntaxParts().Where(part => !part.Contains(':')).ToList();   // remove the AbsoluteLength type functions
            if (ruleFunctions.Count == 0)
            {
                // With no selecting functions, every tagged line of the sheet goes through the
                // handling overrides.
                return ProcessHandlings(model.GetTaggedCode<SumoCode>(sheetName, filter, SourceCodeExtension.NotEqual), model.Name);
            }

            var tables = model.GetTablesOf(sheetName);
            if (tables.Count == 0)
            {
                // When there are functions but the sheet has no tables, no lines are returned.
                return Utl.Empty<SumoCode>.Elements;
            }

            var ruleCache = ruleFunctions.ToList();
            // Removes from ruleFunctions every function whose name appeared in a table header.
            var tableExpansion = TableHeaderExpansion.Expand(ref ruleFunctions, tables);

            if (ruleFunctions.Count == 0)
            {
                // Headers satisfied every function, so all of them are marked for removal from the
                // rule.
                markedToDelete.UnionWith(ruleCache);
                return ProcessHandlings(tableExpansion, model.Name);
            }

            // there were no Tables in this sheet or no rule function (e.g., ValueScenario) not matching with table headers
            // Expand the rule with all tags in this sheet
            if (!tableExpansion.Any())
            {
                tableExpansion = model.GetTaggedCode<SumoCode>(sheetName, filter, SourceCodeExtension.NotEqual);
            }

            tableExpansion = ProcessHandlings(tableExpansion, model.Name);
            // Keeps the lines whose column values match the remaining functions' arguments, and
            // removes from ruleFunctions each function whose name appeared as a column.
            tableExpansion = TableColumnExpansion.Expand(ruleFunctions, tableExpansion);

            if (ruleFunctions.Count == 0)
            {
                // Both branches return the same list; the only difference is the marking.
                markedToDelete.UnionWith(ruleCache);
                return tableExpansion;
            }

            return tableExpansion;
        }

        private IList<SumoCode> ProcessHandlings(IList<SumoCode> expansion, string modelName)
        {
            IList<SumoCode> modelHandlings = Utl.Empty<SumoCode>.Elements;
            IList<SumoCode> instanceHandlings = Utl.Empty<SumoCode>.Elements;
            if (handlings != null)
            {
                // Builds the model-scope key by putting the model name in place of the argument of
                // Scope(arg).
                var modelArgScope = SourceCodeExtension.RegexArg.Replace("Scope(arg)", modelName);
                modelHandlings = handlings.GetRange(modelArgScope);
                instanceHandlings = handlings.GetRange("Scope(Instance)");
            }

            // Instance overrides run after model overrides, so for the same symbol the instance
            // Default wins.
            ReplaceHandlings(expansion, modelHandlings);
            ReplaceHandlings(expansion, instanceHandlings);

            // Balancing lines are dropped only after the overrides, so an override can bring a
            // line into the result or remove it.
            return expansion.Where(e => e.GetProperty("Handling") != "Balancing").ToList();
        }

        private static void ReplaceHandlings(IList<SumoCode> expansion, IList<SumoCode> handlingOverrides)
        {
            if (handlingOverrides == null || !handlingOverrides.Any()) return;
            foreach (var codeLine in expansion)
            {
                // Only the first override whose Symbol matches is used.
                var handlingOverride = handlingOverrides.FirstOrDefault(ho => ho.GetProperty("Symbol") == codeLine.GetProperty("Symbol"));
                if (handlingOverride != null)
                {
                    codeLine.SetProperty("Handling", handlingOverride.GetProperty("Default"));
                }
            }
        }

        /// <summary>
        /// GetFunctionSyntaxParts matches these keywords by prefix.
        /// </summary>
        private static readonly HashSet<string> functionKeywords = new HashSet<string>{"Exempt", "Only", "sum", "mul", "ToSumoSymbol", "Section"};
        /// <summary>
        /// The clone shares attributes and handlings and copies parts, but starts with no symbol
        /// replacement and no marks.
        /// </summary>
        public Rule Clone() => new Rule(this);
    }
}
