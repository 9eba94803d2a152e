/*
 * Expands one code line at a time. It checks the symbol and evaluates the rule's expression rules.
 * Then it returns the line as needing no expansion, defers it, or expands its symbol recursively
 * through SymbolExpander and then its properties through PropertyExpander. Deferred lines are kept
 * in the instance until ExpandDeferred runs with the code expanded so far. The same Expander
 * therefore carries state between calls: the deferred list and the set of expanded symbols.
 */
using System.Collections.Generic;
using System.Linq;
using ProcessCodeReader;
using Utl;

namespace ProcessCodeLexer
{
    /// <summary>
    /// Expands a symbol.
    /// </summary>
    public class Expander
    {
        /// <summary>
        /// Decides whether a symbol is expandable and is passed on to rule evaluation and to both
        /// sub-expanders.
        /// </summary>
        private readonly ExpansionSource modelController;
        private readonly IProcessStateVariable svCalculator;
        private readonly IPreProcess preprocessor;
        /// <summary>
        /// Filled by Expand when $defer is non-empty. The shown code only ever adds to it.
        /// </summary>
        private readonly List<SumoCode> deferredExpansions = new List<SumoCode>();
        /// <summary>
        /// Stays null until ExpandDeferred runs with pending lines, and is passed to
        /// PropertyExpander on every Expand.
        /// </summary>
        private HashSet<string> expandedSymbols;

        /// <summary>
        /// This constructor leaves preprocessor null. ExpandDeferred calls preprocessor whenever a
        /// deferred line expands to at least one line.
        /// </summary>
        public Expander(ExpansionSource xps)
        {
            this.modelController = xps;
            this.svCalculator = new DefaultSVCalculator();
        }

        public Expander(ExpansionSource xps, IProcessStateVariable svCalc, IPreProcess preprocessor)
        {
            this.modelController = xps;
            this.svCalculator = svCalc ?? new DefaultSVCalculator();
            this.preprocessor = preprocessor;
        }

        public IProcessStateVariable SVCalculator => svCalculator;

        public ISet<string> ExpandedSymbols => expandedSymbols;

        /// <summary>
        /// Clears $defer on each stored line before calling Expand again, so Expand doesn't defer
        /// it a second time. Lines whose first expanded Expression contains ¤ are expanded once
        /// more after all the others, with the marker removed. By then expandedSymbols already
        /// includes the other deferred results.
        /// </summary>
        public void ExpandDeferred(List<SumoCode> expandedCode, IList<SumoCode> attributes, GroupedList<SumoCode> handlings)
        {
            if (deferredExpansions.Count == 0)
                return;

            var symbols = expandedCode.Select(e => e.GetProperty("Symbol"));
            expandedSymbols = new HashSet<string>(symbols);
            var expandOnDidExpand = new List<SumoCode>();
            foreach (var defcl in deferredExpansions)
            {
                var rule = new Rule(defcl.GetProperty("Rule"), attributes, handlings);
                defcl.SetProperty("$defer", "");

                IList<SumoCode> expansion;
                Expand(defcl, rule, out expansion);
                if (expansion.Count == 0)
                {
                    continue;
                }

                if (expansion.First().GetProperty("Expression").Contains("¤"))
                {
                    expandOnDidExpand.Add(defcl);
                }
                else
                {
                    preprocessor.ExecuteOn(expansion, "Symbol", "Expression", "Default");
                    expandedSymbols.UnionWith(expansion.Select(e => e.GetProperty("Symbol")));
                    expandedCode.AddRange(expansion);
                }
            }

            expandOnDidExpand.ForEach((cl) => 
            {
                var rule = new Rule(cl.GetProperty("Rule"), attributes, handlings);
                IList<SumoCode> expansion;
                Expand(cl, rule, out expansion);
                foreach (var e in expansion)
                {
                    var expr = e.GetProperty("Expression");
                    expr = expr.Replace("¤", "");
                    e.SetProperty("Expression", expr);
                }
                preprocessor.ExecuteOn(expansion, "Symbol", "Expression", "Default");
                expandedCode.AddRange(expansion);
            });

        }

        public ExpansionStatus Expand(SumoCode source, Rule rule, out IList<SumoCode> expansion)
        {
            expansion = Utl.Empty<SumoCode>.Elements;

            // Symbol is used first, then Inputs, then Outputs. A line with none of these needs no
            // expansion.
            string symbol = source.GetProperty("Symbol") ?? source.GetProperty("Inputs") ?? source.GetProperty("Outputs");

            if (symbol == null)
            {
                return ExpansionStatus.NotNeeded;
            }

            // A symbol containing any whitespace character stops expansion with an exception
            // carrying the row and the symbol.
            if (symbol.ToCharArray().Any(c => char.IsWhiteSpace(c)))
            {
                throw new GUIFriendlyException("Whitespace in symbol", "@ERROR_SMT_WHITESPACEINSYMBOL", ExceptionSource.ProcessCode)
                {
                    Data = {
                        [ExDataKey.Row] = source.GetProperty("$row"),
                        [ExDataKey.Symbol] = symbol
                    }
                };
            }

            // Item1 is true when any model's pattern or a shorthand token matches the symbol.
            var check = modelController.IsExpandable(symbol);

            if (!check.Item1)
            {
                var eval = true;
                // Expression rules are evaluated again and again until EvaluateExpressionRules
                // returns false. This happens even when the symbol itself is not expandable.
                do
                {
                    eval = rule.EvaluateExpressionRules(source, modelController);
                }
                while (eval);

                return ExpansionStatus.NotNeeded;
            }

            var evaluate = true;
            do
            {
                evaluate = rule.EvaluateExpressionRules(source, modelController);
            }
            while (evaluate);

            rule.ExpandRuleArgs(modelController);
            // A deferred line reports Successful with an empty expansion.
            if (!string.IsNullOrEmpty(source.GetProperty("$defer")))
            {
                deferredExpansions.Add(source);
                return ExpansionStatus.Successful;
            }


            // Symbol expansion runs before property expansion, and consumed functions are removed
            // after each stage. An empty result skips property expansion.
            expansion = ExpandSymbolRec(source, rule);
            rule.RemoveConsumedFunctions();

            if (expansion.Count == 0)
            {
                return ExpansionStatus.Successful;
            }

            var pext = new PropertyExpander(modelController, preprocessor, rule, expandedSymbols);
            expansion = pext.ExpandAll(expansion);

            rule.RemoveConsumedFunctions();

            return ExpansionStatus.Successful;
        }

        /// <summary>
        /// Expands lines recursively until SymbolExpander reports NotNeeded, collecting the leaves
        /// in order. When every child yields an empty list, the children themselves are returned.
        /// </summary>
        private IList<SumoCode> ExpandSymbolRec(SumoCode source, Rule rule)
        {
            SymbolExpander expander = new SymbolExpander(source, modelController, svCalculator, rule);
            IList<SumoCode> expanded;
            switch (expander.Expand(out expanded))
            {
                case ExpansionStatus.NotNeeded: return expanded;
                default: break;
            }

            var final = new List<SumoCode>();
            foreach(var l in expanded){
                final.AddRange(ExpandSymbolRec(l, rule));
            }

            return final.Count > 0 ? final : expanded;
        }

        /// <summary>
        ///  ExpandMany takes any IList<T> and a function that returns ExpansionStatus for 
        ///  operations on an item of the IList<T>. The function is sent a item from the
        ///  list. ExpandMany returns ExpansionStatus.NotNeeded if the argument list is empty,
        ///  ExpansionStatus.Failed as soon as the expansion of an item fails, and
        ///  ExpansionStatus.Successful otherwise.
        /// </summary>
        /// <param name="expandables"></param>
        /// <param name="expandOne"></param>
        public static ExpansionStatus ExpandManyByProperty<T>(IList<T> expandables, System.Func<T, ExpansionStatus> expandOne)
        {
            if (expandables.Count == 0)
            {
                return ExpansionStatus.NotNeeded;
            }

            foreach (var ex in expandables)
            {
                var status = expandOne(ex);
                // Items after a failure are not visited. A NotNeeded item still counts toward
                // Successful.
                if (status == ExpansionStatus.Failed)
                {
                    return ExpansionStatus.Failed;
                }
            }

            return ExpansionStatus.Successful;
        }

        /// <summary>
        /// GetDefaultSVExpansion returns the list of SumoCode lines for the components with a default state variable value.
        /// </summary>
        /// <returns>A list of SumoCode where the symbol is the default state variable name.</returns>
        internal IList<SumoCode> GetDefaultSVExpansion()
        {
            // Uses only the first added model. First throws if no model was added.
            var source = modelController.Get();
            var sheetName = Expandable.ShorthandToSheetName("SV");

            return source.GetCode(sheetName);
        }

    }
}
