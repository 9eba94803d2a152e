/*
 * Decides which code lines become state variables. The constructor indexes lines by their symbol,
 * with trailing brackets removed. It takes the Components lines whose Handling is Integrated from
 * model.Get(), plus the given process-unit lines. TryAsDerivative records d…_dt symbols and tags
 * them dt. Each TryAsCandidate overload tags a qualifying line sys and keeps it by symbol. Execute
 * must run after these calls: it sets sv on each candidate whose symbol is the inner part of a
 * recorded derivative.
 */
namespace ProcessCodeLexer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using ProcessCodeReader;

    public class StateVariableCalculator : IProcessStateVariable
    {
        #region Data

        /// <summary>
        /// Holds the last line seen for each symbol, so a repeated symbol replaces the earlier
        /// line, and only that last line can be upgraded.
        /// </summary>
        private readonly Dictionary<string, SumoCode> candidates = new Dictionary<string, SumoCode>();
        /// <summary>
        /// A set, so a derivative seen twice is resolved once.
        /// </summary>
        private readonly HashSet<string> derivatives = new HashSet<string>();
        /// <summary>
        /// The process-unit lines are added after the component lines, so they win on a shared
        /// symbol.
        /// </summary>
        private readonly Dictionary<string, SumoCode> stateVariables =
            new Dictionary<string, SumoCode>();

        #endregion

        #region Constructor

        public StateVariableCalculator(
            IEnumerable<SumoCode> processUnitSVs,
            ExpansionSource model)
        {
            var candidateCodeLines = model.Get().GetCode("Components")
                .Where(cl => cl.GetProperty("Handling") == "Integrated").ToList();
            candidateCodeLines.AddRange(processUnitSVs);
            candidateCodeLines.ForEach(cl => this.stateVariables[ScalarSymbol(cl)] = cl);
        }

        private static bool IsDerivative(string symbol)
        {
            if (string.IsNullOrWhiteSpace(symbol)) return false;
            // Trailing brackets are stripped, so dX_dt[] is tested as dX_dt.
            var unSubscriptedSymbol = symbol.TrimEnd(Constants.Expansion.ArrayNotationChars);
            return Constants.Expansion.RegexDerivativeParts.Match(unSubscriptedSymbol).Success;
        }

        #endregion

        #region Calculator Implementation

        public bool TryAsDerivative(SumoCode codeLine)
        {
            var scalarSymbol = ScalarSymbol(codeLine);

            if (IsDerivative(scalarSymbol))
            {
                codeLine.SetProperty("$varType", "dt");
                this.derivatives.Add(scalarSymbol);
                return true;
            }
            return false;
        }

        public bool TryAsCandidate(SumoCode codeLine)
        {
            var scalarSymbol = ScalarSymbol(codeLine);

            if (this.stateVariables.TryGetValue(scalarSymbol, out var svCodeLine))
            {
                // The line must match a registered state variable, whose non-tag properties fill
                // gaps on the line.
                SetMissingPropertiesFromSV(codeLine, svCodeLine);
                codeLine.SetProperty("$varType", "sys");
                this.candidates[scalarSymbol] = codeLine;
                return true;
            }

            return false;
        }

        public bool TryAsCandidate(SumoCode codeLine, SumoCode expansion)
        {
            var scalarSymbol = ScalarSymbol(codeLine);

            // This overload ignores the registered set and goes by the expansion line's Handling
            // alone.
            if (expansion.GetProperty("Handling") == "Integrated")
            {
                codeLine.SetProperty("$varType", "sys");
                this.candidates[scalarSymbol] = codeLine;
                return true;
            }
            return false;
        }

        public void Execute()
        {
            foreach (var derivative in this.derivatives)
            {
                // dX_dt gives X; a candidate stored under X becomes sv, whatever it was tagged
                // before.
                var symbolStr = ExtractVariableSymbolFrom(derivative);

                if (!string.IsNullOrEmpty(symbolStr))
                {
                    SumoCode svCandidate = null;

                    if (this.candidates.TryGetValue(symbolStr, out svCandidate))
                    {
                        svCandidate.SetProperty("$varType", "sv");
                    }
                }
            }
        }

        #endregion

        #region Implementation details

        private static string ExtractVariableSymbolFrom(string derivative)
        {
            var derParts = Constants.Expansion.RegexDerivativeParts.Match(derivative);
            return derParts.Success ? derParts.Groups[2].Value : "";
        }

        private static string ScalarSymbol(SumoCode codeLine)
        {
            return codeLine.GetProperty("Symbol")?.TrimEnd(Constants.Expansion.ArrayNotationChars)??"";
        }

        private static void SetMissingPropertiesFromSV(SumoCode codeLine, SumoCode svCodeLine)
        {
            var sumoCodeLineProperties = svCodeLine.PropertyNames.ToList();
            // Only names the code line lacks are taken, so its existing values are never
            // overwritten; names for which IsTag is true are skipped.
            var missingPropertyNames =
                sumoCodeLineProperties.Except(codeLine.PropertyNames)
                    .Where(p => !p.IsTag()).ToList();
            missingPropertyNames.ForEach(p => codeLine.SetProperty(p, svCodeLine.GetProperty(p)));
        }

        #endregion
    }
}
