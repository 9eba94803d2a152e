/*
 * Rewrites a rule so that each part mentioning "Exempt" or "Only" with an expandable variable is
 * repeated once for every code line of the referenced model sheet. In each copy, the variable's
 * shorthand is replaced by that line's Symbol, and all parts are joined back into a single rule.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ProcessCodeReader;
using static ProcessCodeReader.SourceCodeExtension;

namespace ProcessCodeLexer
{
    class ExemptExpansion
    {
        private readonly ExpansionSource modelController;
        private readonly Rule rule;

        private ExemptExpansion(ExpansionSource modelController, Rule rule)
        {
            this.modelController = modelController;
            this.rule = rule;
        }

        /// <summary>
        /// Each call builds a fresh instance holding the source and the rule, so no state carries
        /// over from one call to the next.
        /// </summary>
        internal static Rule Expand(ExpansionSource modelController, Rule rule)
        {
            var exemptExpansion = new ExemptExpansion(modelController, rule);
            return exemptExpansion.Expand();
        }

        private Rule Expand()
        {
            var parts = new List<string>();
            foreach (var part in rule.Parts)
            {
                // Three kinds of part are copied through unchanged: parts without either keyword,
                // parts with no RegexArg match, and parts whose matched variable the source does
                // not report as expandable.
                if (!part.Contains("Exempt") && !part.Contains("Only"))
                {
                    parts.Add(part);
                    continue;
                }
                var mReferencedVariable = RegexArg.Match(part);
                if (!mReferencedVariable.Success)
                {
                    parts.Add(part);
                    continue;
                }
                var expandableResult = modelController.IsExpandable(mReferencedVariable.Value);
                if (!expandableResult.Item1)
                {
                    parts.Add(part);
                    continue;
                }
                string modelId = expandableResult.Item2;
                var expandable = mReferencedVariable.Value;
                string sheetName = Expandable.ExtractSheetName(expandable, modelController.GetModelPattern(modelId));
                var catalog = rule.Expand(modelController.Get(modelId), sheetName);
                // A variable containing "SV" narrows the sheet's catalog to its SV subset before
                // the copies are made.
                if (expandable.Contains("SV")) catalog = Expandable.GetSVSubset(catalog, expandable);
                string shorthand = Expandable.ExtractShorthand(expandable);
                foreach (SumoCode cl in catalog)
                {
                    // An empty catalog adds no copy, so the part drops out of the result entirely.
                    var replacement = RegexArg.Replace(part, expandable.Replace(shorthand, cl.GetProperty("Symbol")));
                    parts.Add(replacement);
                }
            }
            // Parts keep their original order, with the expanded copies standing where their
            // source part was.
            return new Rule(string.Join(";", parts), null, null);
        }
    }
}
