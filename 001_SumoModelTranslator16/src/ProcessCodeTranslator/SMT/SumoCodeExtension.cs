/*
 * Turns SumoCode rows, which are property bags read from the sheets, into sortable model code.
 * ToModelCode handles one line: it builds a namespace parent and picks the left and right sides by
 * $type and $varType. It makes array indices zero-based and, when the Rule holds an array rule,
 * adds a ForLoopSurrounder and wraps the code in a block. ToArrayModelCode splits a line's
 * Expression* or Default* properties into ranges, each with its own surrounder and unsorted block,
 * collected in one outer block. The variable type comes from $varType, with a fallback by code
 * block name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ProcessCodeLexer;
using ProcessCodeReader;
using ProcessCodeTranslator.Constants;
using SumoModelTranslator16.Interfaces;
using Utl;
using SumoModelTranslator16;

namespace ProcessCodeTranslator.SMT
{

    static class SumoCodeExtension
    {
        /// <summary>
        /// Lines in these two code blocks default to algebraic; every other block defaults to
        /// system state.
        /// </summary>
        private const string DataComm = "DataComm";
        private const string Final = "Final";

        /// <summary>
        /// An unknown or missing $varType gives Undefined; the lookup is case-sensitive, so "sv"
        /// gives StateVariable but "SV" gives Undefined.
        /// </summary>
        internal static VariableType GetVariableType(this SumoCode source)
        {
            string varType = source.GetProperty("$varType");
            VariableType result;
            if (!string.IsNullOrEmpty(varType) && varTypeConversion.TryGetValue(varType, out result))
            {
                return result;
            }
            return VariableType.Undefined;
        }

        /// <summary>
        /// Same lookup as above, except that a missing or unknown $varType falls back to the block
        /// name: a line in "Final" becomes Algebraic.
        /// </summary>
        internal static VariableType GetVariableType(this SumoCode source, string codeBlockName)
        {
            
            string varType = source.GetProperty("$varType");
            VariableType result;
            if (!string.IsNullOrEmpty(varType) && varTypeConversion.TryGetValue(varType, out result))
            {
                return result;
            }
            return GetVariableTypeByBlock(codeBlockName);
        }

        internal static VariableType GetVariableTypeByBlock(string block)
        {
            switch (block)
            {
                case DataComm:
                case Final:
                    return VariableType.Algebraic;
                default:
                    return VariableType.SystemState;
            }
        }

        /// <summary>
        /// $ns is joined directly to Target with no separator, so $ns "A__" and Target "x" give
        /// "A__x"; any separator must already end $ns.
        /// </summary>
        internal static string GetAlgebraicLoopTarget(this SumoCode source)
        {
            string target = source.GetProperty("Target");
            if (string.IsNullOrEmpty(target))
            {
                return "";
            }
            return source.GetProperty("$ns") + target;
        }

        /// <summary>
        /// The steps run in a fixed order: parent, sides, then surrounder. ExtractSides may throw
        /// GUIFriendlyException before any code is built. Both sides are made zero-based, so "X[i]"
        /// is written as "X[i-1]".
        /// </summary>
        internal static ISortableModelCode ToModelCode(this SumoCode codeLine, string codeBlockName,
            string codeSectionName)
        {
            var codeComponentParent = codeLine.CreateParent();
            var sides = codeLine.ExtractSides();

            IList<string> rules;
            var surrounder = codeLine.CreateLoopSurrounder(out rules);

            var leftHandSide = new LeftHandSide(
                ForLoopSurrounder.ZeroIndexCorrection(sides.Item1),
                surrounder,
                rules,
                codeComponentParent,
                codeLine.GetVariableType(codeBlockName),
                codeLine.GetProperty("Unit"));
            var symbol = codeLine.GetProperty("$sumoSymbol");
            leftHandSide.LeftHandSideIdentifier.SetSumoSymbol(symbol);
            var modelCode = new ModelCode(
                leftHandSide,
                ForLoopSurrounder.ZeroIndexCorrection(sides.Item2),
                codeBlockName, codeSectionName, codeComponentParent);
            // Keeps the source line with the generated code.
            modelCode.UserInfo = codeLine;

            // With an array rule, the surrounder becomes the left side's surrounder, its namespace
            // provider and the code's parent. The code is then wrapped in a single-item block that
            // may break algebraic loops; without an array rule, the bare ModelCode is returned.
            if (surrounder != null)
            {
                modelCode.LeftHandSide.CodeSurrounder = surrounder;
                modelCode.LeftHandSide.NamespaceProvider = surrounder;
                modelCode.Parent = surrounder;
                var block = new ModelCodeBlock(new List<ISortableModelCode>() {modelCode}, null, codeComponentParent,
                    new CodeLocation(codeBlockName, codeSectionName))
                {
                    CanBeLoopbreaker = true
                };
                return block;
            }
            return modelCode;
        }

        internal static ISortableModelCode ToArrayModelCode(this SumoCode codeLine, string codeBlockName,
           string codeSectionName)
        {
            var indexSymbol = codeLine.ExtractIndexSymbol();
            var rule = new Rule(codeLine.GetProperty("Rule"));
            // The dimension is the first array rule with the array notation characters trimmed
            // from both ends.
            var dimension = rule.PeekFirstArrayRule().Trim(ProcessCodeLexer.Constants.Expansion.ArrayNotationChars);

            string codeComponentNamespace = codeLine.GetProperty("$ns");
            var codeComponentParent = new EmptyParent(codeComponentNamespace);
            // Parameters take their ranges from Default* properties; every other type takes them
            // from Expression* properties.
            var isParameter = codeLine.GetProperty("$varType") == "par";

            var arrayInfoset = ExtractArrayExpression(codeLine, isParameter);

            var fragments = new List<ISortableModelCode>();

            foreach (var arrayRange in arrayInfoset)
            {
                var from = arrayRange.GetProperty(indexFrom);
                int unused;
                // Running indexers and integer literals are kept as bounds. Any other bound has
                // each identifier replaced by the dimension name, so with dimension "n", "m-1"
                // becomes "n-1". A null bound stays null and lets ForLoopSurrounder.Create apply
                // its own default.
                if (from != null && !Decoration.RunningIndexers.Contains(from) && !int.TryParse(from, out unused))
                {
                    // this is a user variable which needs to be normalized
                    from = Decoration.RegexDimensionVariable.Replace(from, dimension);
                }
                var to = arrayRange.GetProperty(indexTo);
                if (to != null && !Decoration.RunningIndexers.Contains(to) && !int.TryParse(to, out unused))
                {
                    // this is a user variable which needs to be normalized
                    to = Decoration.RegexDimensionVariable.Replace(to, dimension);
                }

                // Each range gets its own surrounder built from the same Rule, with the line's
                // namespace. The dimension is recorded on its loop expression when one exists.
                var surrounder = ForLoopSurrounder.Create(rule, indexSymbol, from, to);
                surrounder.Namespace = codeComponentNamespace;
                if (surrounder.LoopExpressions.Any())
                {
                    surrounder.LoopExpressions.First().Dimension = dimension;
                }
                
                var leftHandSide = new LeftHandSide(
                    codeLine.GetProperty("Symbol"),  // ignore the index provided in the array expansion sheet, use the detail provided in the surrounder
                    surrounder,
                    rule.Parts.ToList(),
                    codeComponentParent,
                    codeLine.GetVariableType(codeBlockName),
                    codeLine.GetProperty("Unit"));

                var symbol = arrayRange.GetProperty("$sumoSymbol");
                leftHandSide.LeftHandSideIdentifier.SetSumoSymbol(symbol);
                var modelCode = new ModelCode(
                    leftHandSide,
                    isParameter ? arrayRange.GetProperty("Default") : arrayRange.GetProperty("Expression"),
                    codeBlockName, codeSectionName, surrounder);
                // The inner block is not sorted and carries the index symbol, so its statement
                // stays with its own loop.
                var block = new ModelCodeBlock(
                    new List<ISortableModelCode>() { modelCode },
                    null,
                    codeComponentParent)
                {
                    CodeLocation = new CodeLocation(codeBlockName, codeSectionName),
                    ArrayIndexer = indexSymbol,
                    SortingMode = SortingMode.NoSort
                };
                fragments.Add(block);
            }
            // The outer block keeps the ranges in property order because it is not sorted; only
            // this outer block may break algebraic loops.
            var collection = new ModelCodeBlock(
                    fragments,
                    null,
                    codeComponentParent)
            {
                CodeLocation = new CodeLocation(codeBlockName, codeSectionName),
                ArrayIndexer = indexSymbol,
                SortingMode = SortingMode.NoSort,
                CanBeLoopbreaker = true
            };
   
            return collection;
        }

        /// <summary>
        /// Creates one SumoCode per matching property, holding the Symbol and the value under the
        /// plain key "Default" or "Expression". The bounds are read from the property name itself
        /// and stored under $from and $to. A name like "Expression i" gives only $from = "i". A
        /// plain "Expression" matches neither pattern and leaves both bounds unset, so the loop
        /// defaults apply.
        /// </summary>
        private static IList<SumoCode> ExtractArrayExpression(SumoCode arrayBlock, bool isPar)
        {
            List<SumoCode> result = new List<SumoCode>();
            var selectedItems = (isPar ? arrayBlock.PropertyNames.Where(pn => pn.StartsWith("Default")).ToList()
                : arrayBlock.PropertyNames.Where(pn => pn.StartsWith("Expression")).ToList());
            foreach (var item in selectedItems)
            {
                var expansionElement = new SumoCode();
                expansionElement.SetProperty("Symbol", arrayBlock.GetProperty("Symbol"));
                expansionElement.SetProperty(isPar ? "Default" : "Expression", arrayBlock.GetProperty(item));
                result.Add(expansionElement);
                var match = ProcessCodeLexer.Constants.Expansion.RegexArrayExpressionIndexer.Match(item);
                if (match.Success)
                {
                    match = ProcessCodeLexer.Constants.Expansion.RegexArrayBoundaries.Match(match.Groups[3].Value);
                    if (match.Success)
                    {
                        expansionElement.SetProperty(indexFrom, match.Groups[2].Value);
                        expansionElement.SetProperty(indexTo, match.Groups[4].Value);
                    }
                }
                else
                {
                    match = Decoration.RegexArrayExpression.Match(item);
                    if (match.Success)
                    {
                        expansionElement.SetProperty(indexFrom, match.Groups[2].Value);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The sides depend on the line kind. Newton-Raphson lines use Symbol and Value.
        /// SolverConfiguration lines use Symbol and the namespaced Target. All other lines depend
        /// on $varType: "par" reads Default, "dim" reads Default and falls back to Expression,
        /// "const" reads Value, and every other type reads Expression.
        /// </summary>
        private static Tuple<string, string> ExtractSides(this SumoCode codeLine)
        {
            string modelCodeType = codeLine.GetProperty("$type");

            switch (modelCodeType)
            {
                case "Newton-Raphson":
                    {
                        return Tuple.Create<string, string>(codeLine.GetProperty("Symbol"),
                            codeLine.GetProperty("Value"));
                    }
                case "SolverConfiguration":
                    {
                        string symbol = codeLine.GetProperty("Symbol");
                        return Tuple.Create<string, string>(symbol, GetAlgebraicLoopTarget(codeLine));
                    }
                default:
                    {
                        string symbol = codeLine.GetProperty("Symbol");
                        string rightHandString = "";
                        switch (codeLine.GetProperty("$varType"))
                        {
                            case "par":
                                rightHandString = codeLine.GetProperty("Default");
                                break;
                            case "dim":
                                rightHandString = codeLine.GetProperty("Default");
                                if (string.IsNullOrEmpty(rightHandString))
                                {
                                    rightHandString = codeLine.GetProperty("Expression");
                                }
                                break;
                            case "const":
                                // Constants move into their own namespace: the symbol "k" becomes
                                // "Sumo__Constant__k".
                                symbol = Constants.Decoration.ConstantNamespace + symbol;
                                rightHandString = codeLine.GetProperty("Value");
                                break;
                            default:
                                rightHandString = codeLine.GetProperty("Expression");
                                break;
                        }
                        // Only this branch checks for empty sides. The exception carries the
                        // source row and process unit in its Data so the message can point at the
                        // sheet.
                        if (string.IsNullOrEmpty(symbol))
                        {
                            throw new GUIFriendlyException(Messages.LefthandsideError,
                                "@ERROR_LEFTHANDSIDEERROR",
                                ExceptionSource.ProcessCode)
                            { Data = { [ExDataKey.Row] = codeLine.GetProperty("$row"), 
                                       [ExDataKey.ProcessUnit]=codeLine.GetProperty("$pu") } };
                        }
                        if (string.IsNullOrEmpty(rightHandString))
                        {
                            throw new GUIFriendlyException(Messages.RighthandsideError,
                                "@ERROR_RIGHTHANDSIDEERROR",
                                ExceptionSource.ProcessCode)
                            { Data = { [ExDataKey.Row] = codeLine.GetProperty("$row"), 
                                       [ExDataKey.ProcessUnit]=codeLine.GetProperty("$pu") } };
                        }
                        return Tuple.Create<string, string>(symbol, rightHandString);
                    }
            }
        }

        /// <summary>
        /// Returns null when the rule has no array rule. Otherwise "[n]" gives an end and a
        /// dimension of "n", with the index and start left to Create's defaults. The rule parts are
        /// returned in both cases.
        /// </summary>
        private static ForLoopSurrounder CreateLoopSurrounder(this SumoCode codeLine, out IList<string> rules)
        {
            var symbol = codeLine.GetProperty("Symbol");
            ForLoopSurrounder surrounder = null;
            var rule = new Rule(codeLine.GetProperty("Rule"));
            var arrayExpression = rule.PeekFirstArrayRule();
            if (!string.IsNullOrEmpty(arrayExpression))
            {
                var to = arrayExpression.Trim('[', ']');
                surrounder = ForLoopSurrounder.Create(rule, "", "", to);
                surrounder.Namespace = codeLine.GetProperty("$ns");
                surrounder.LoopExpressions.First().Dimension = to;
            }
            rules = rule.Parts.ToList();
            return surrounder;
        }

        /// <summary>
        /// Newton-Raphson lines get an NREntry that carries their Symbol, Target, Value and
        /// optional bounds, and is itself parented on the namespace parent.
        /// </summary>
        private static INamespaceProvider CreateParent(this SumoCode codeLine)
        {
            var emptyParent = new EmptyParent(codeLine.GetProperty("$ns"));
            if (codeLine.GetProperty("$type") == "Newton-Raphson")
            {
                var nrParent = new NREntry(codeLine.GetProperty("Symbol"),
                    codeLine.GetProperty("Target"), 
                    codeLine.GetProperty("Value"))
                {
                    Minimum = codeLine.GetProperty("Minimum"),
                    Maximum = codeLine.GetProperty("Maximum"),
                    Parent = emptyParent
                };
                return nrParent;
            }
            return emptyParent;
        }

        /// <summary>
        /// Keys that ExtractArrayExpression writes and ToArrayModelCode reads back; the "$" prefix
        /// marks them as generated rather than sheet columns.
        /// </summary>
        static string indexFrom = "$from";
        static string indexTo = "$to";

        /// <summary>
        /// Maps sheet $varType codes to variable types; keys are matched case-sensitively.
        /// </summary>
        static Dictionary<string, VariableType> varTypeConversion = new Dictionary<string, VariableType>()
        {
            {"par", VariableType.Parameter},
            {"dt", VariableType.Derivative},
            {"sv", VariableType.StateVariable},
            {"alg", VariableType.Algebraic},
            {"dim", VariableType.Dimension},
            {"sys", VariableType.SystemState},
            {"const", VariableType.Constant}
        };
    }
}

namespace ProcessCodeTranslator.Events
{
    /// <summary>
    /// Event data carrying the sheet name, the process unit being expanded and the resulting rows.
    /// </summary>
    public class ExpansionEvent : SumoEvent
    {
        public string SheetName { get; set; }
        public ProcessUnit Expandable { get; set; }
        public IEnumerable<SumoCode> Expansion { get; set; }
    }

    /// <summary>
    /// Like ExpansionEvent, but without a sheet name.
    /// </summary>
    public class FullExpansionEvent : SumoEvent
    {
        public ProcessUnit Expandable { get; set; }
        public IEnumerable<SumoCode> Expansion { get; set; }
    }

    /// <summary>
    /// Has the same data as ExpansionEvent but is a distinct event type.
    /// </summary>
    public class NamespacingEvent : SumoEvent
    {
        public string SheetName { get; set; }
        public ProcessUnit Expandable { get; set; }
        public IEnumerable<SumoCode> Expansion { get; set; }
    }
}
