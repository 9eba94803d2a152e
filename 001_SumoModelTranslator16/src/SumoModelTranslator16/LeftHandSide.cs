using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using SumoModelTranslator16.Interfaces;

namespace SumoModelTranslator16
{
    /// <summary>
    /// The assigned side of a code line: its identifier, the rules it was written with, the code
    /// that surrounds it (loops, if blocks) and the component that gives its namespace.
    /// </summary>
    [ComVisible(false)]
    public class LeftHandSide
    {
        private static readonly Regex RegexExemptArg = new Regex(@"(?<=Exempt\().*(?=\))", RegexOptions.Compiled);

        public LeftHandSide(string symbol, ICodeSurrounder codeSurrounder, IList<string> rules, INamespaceProvider namespaceProvider, VariableType variableType, string unit = "")
        {
            Rules = rules ?? new List<string>();
            CodeSurrounder = codeSurrounder;
            NamespaceProvider = namespaceProvider;
            LeftHandSideIdentifier = new TypedIdentifier(symbol, Rules, namespaceProvider, variableType, unit);
        }

        public TypedIdentifier LeftHandSideIdentifier { get; set; }

        public ICodeSurrounder CodeSurrounder { get; set; }

        public IList<string> Rules { get; private set; }

        public INamespaceProvider NamespaceProvider { get; set; }

        /// <summary>
        /// The symbols named by "Exempt(...)" rules; expansion leaves them out.
        /// </summary>
        public IList<string> ExpansionExempts
        {
            get
            {
                return Rules.Select(r => RegexExemptArg.Match(r))
                    .Where(m => m.Success)
                    .Select(m => m.Value.Trim())
                    .ToList();
            }
        }

        public override string ToString()
        {
            return LeftHandSideIdentifier.Symbol;
        }
    }
}
