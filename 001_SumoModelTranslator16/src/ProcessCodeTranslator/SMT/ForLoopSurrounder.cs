/*
 * Wraps one translated statement in C++ for loops built from the first array rule of a Rule.
 * Create derives a single loop expression from that rule: the index defaults to a running indexer,
 * the start to "1", the end to the bracketed dimension, and the step comes from an optional
 * Step(...) part. Surround writes the loop headers, the statement and the tails. When the end is
 * empty, it only makes array indices zero-based. When the rule carried a sum, it emits an
 * initialisation followed by an accumulation, once per instance. The class also acts as a
 * namespace provider whose Namespace the caller sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ProcessCodeLexer;
using ProcessCodeTranslator.Constants;
using SumoModelTranslator16;
using SumoModelTranslator16.Interfaces;

namespace ProcessCodeTranslator.SMT
{
    internal class ForLoopSurrounder : ICodeSurrounder, INamespaceProvider
    {
        private ForLoopSurrounder()
        {
            LoopExpressions = new List<LoopExpression>();
        }

        /// <summary>
        /// RemoveArraySum runs before the array check, so hasSum is recorded even when no loop
        /// expression is created. With no array rule, the returned surrounder has an empty
        /// LoopExpressions list.
        /// </summary>
        public static ForLoopSurrounder Create(Rule rule, string indexSymbol, string from, string to)
        {
            var loopSurrounder = new ForLoopSurrounder();
            string arrayExpression = rule.PeekFirstArrayRule();
            loopSurrounder.hasSum = rule.RemoveArraySum();
            if (string.IsNullOrEmpty(arrayExpression))
            {
                return loopSurrounder;
            }
            indexSymbol = string.IsNullOrEmpty(indexSymbol) ? Decoration.RunningIndexers.First() : indexSymbol;
            from = string.IsNullOrEmpty(from) ? "1" : from;
            // With no explicit end, the rule "[n]" gives "n", so the loop runs from "1" to "n".
            to = string.IsNullOrEmpty(to) ? arrayExpression.Trim('[', ']') : to;

            string step = loopSurrounder.StepFrom(rule);

            var expression = new LoopExpression(indexSymbol, from, to);
            // The step is set only when some rule part contains Step(...).
            if (!string.IsNullOrEmpty(step))
            {
                expression.Step = step;
            }
            loopSurrounder.LoopExpressions.Add(expression);

            return loopSurrounder;
        }

        public int Level { get; private set; }

        public IList<LoopExpression> LoopExpressions { get; private set; }

        /// <summary>
        /// Group 2 is everything between "Step(" and the last ")" of the part.
        /// </summary>
        private static Regex regexStep = new Regex(@"(Step\()(.+)(\))", RegexOptions.Compiled);
        /// <summary>
        /// Matches a word followed by "[" that does not close at once, then the shortest text up to
        /// "]". The empty brackets in "x[]" therefore stay unchanged.
        /// </summary>
        private static Regex regexArrayIndex = new Regex(@"((\w+\[)(?!\]))(.+?)(\])", RegexOptions.Compiled);

        public bool CreateLoopExpressions()
        {
            return true;
        }

        public void Surround(ISortableModelCode modelCode, ref StringBuilder cppCode)
        {
            // First() throws if LoopExpressions is empty, so Surround needs a surrounder that
            // received a loop expression.
            if (string.IsNullOrEmpty(LoopExpressions.First().To))
            {
                // This is an empty dimension. To is empty as well, so the variable is a constant.
                var mc = modelCode as ModelCode;
                // Only ModelCode instances get their right side rewritten; other code is written
                // as it is.
                if (mc != null)
                {
                    var rightSide = mc.RightHandSide.RightHandSideString;
                    var replacement = ZeroIndexCorrection(rightSide);
                    mc.RightHandSide = new RightHandSide(replacement);
                }
                modelCode.ToCPPString(ref cppCode);
                return;
            }
            string innerCpp = "";
            string enclosing = "";
            // Collects the opening text and the closing text of every loop expression, in list
            // order.
            foreach (var expression in LoopExpressions)
            {
                innerCpp += expression.CreateHeader();
                enclosing += expression.CreateTail();
            }
            var symbolIdentifier = modelCode.GetLHSIdentifiers().FirstOrDefault();

            // A sum rule writes its own initialisation and accumulation statement, then returns
            // before the loop text above is appended.
            ISortableModelCode sumRule = ExecuteSumRule(modelCode, cppCode);
            if (sumRule != null)
            {
                sumRule.ToCPPString(ref cppCode);
                return;
            }

            cppCode.Append(innerCpp);
            modelCode.ToCPPString(ref cppCode);
            cppCode.Append(enclosing);
        }

        /// <summary>
        /// Shifts each array index down by one, so "a[i]+b[j]" becomes "a[i-1]+b[j-1]".
        /// </summary>
        public static string ZeroIndexCorrection(string expression)
        {
            return regexArrayIndex.Replace(expression, "$2$3-1$4");
        }
        /// <summary>
        /// Only the first call on a surrounder created with a sum produces a statement, because
        /// hasSum is cleared; later calls return null. The "= 0" initialisation is appended to the
        /// caller's StringBuilder, since the builder is a shared reference.
        /// </summary>
        private ISortableModelCode ExecuteSumRule(ISortableModelCode modelCode, StringBuilder cppCode)
        {
            var mc = modelCode as ModelCode;
            if (mc != null && hasSum)
            {
                hasSum = false;
                var lhs = mc.LeftHandSide;
                var initialize = new ModelCode(mc, "0");
                cppCode.Append(initialize.GetCPPString());
                var rightSide = mc.RightHandSide.RightHandSideString;
                // The accumulation adds the right side to the target's C++ symbol; for target
                // symbol S and right side "x[i]", the new right side is "S+x[i]".
                return new ModelCode(lhs, lhs.LeftHandSideIdentifier.CPPSymbol + '+' + rightSide, modelCode.CodeLocation.CodeBlockName, modelCode.CodeLocation.Section, mc.Parent);
            }

            return null;
        }

        /// <summary>
        /// Uses the first rule part that contains Step(...) and forces a leading sign: "Step(2)"
        /// gives "+2", "Step(-1)" stays "-1", and no match gives "". The regex needs at least one
        /// character inside, so expression[0] always exists.
        /// </summary>
        private string StepFrom(Rule rule)
        {
            var match = rule.Parts.Select(p => regexStep.Match(p)).FirstOrDefault(m => m.Success);
            if (match == null)
            {
                return "";
            }
            var expression = match.Groups[2].Value;
            if (expression[0] != '+' && expression[0] != '-')
            {
                return '+' + expression;
            }
            return expression;
        }

        private bool hasSum = false;

        public INamespaceProvider Parent { get; set; }

        public string GetNamespace()
        {
            return Namespace;
        }

        public string Namespace
        {
            get;
            set;
        }

        /// <summary>
        /// This surrounder has no containing model or process unit, and it adds no indentation.
        /// </summary>
        public IntegratedModel GetContainerIntegratedModel()
        {
            return null;
        }

        public SumoModelTranslator16.ProcessUnit GetContainerProcessUnit()
        {
            return null;
        }

        public string Indent()
        {
            return "";
        }

        public string IndentBody()
        {
            return "";
        }
    }
}
