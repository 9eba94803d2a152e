/*
 * Holds a fragment of C++ that is emitted verbatim, together with the input and output identifiers
 * declared for it. Sorting sees the outputs as the left-hand side and the inputs as the right-hand
 * side. NormalizeCode prefixes those identifiers with their parent's namespace, and it runs once
 * per instance. It rewrites only the identifiers, never the Code text. ToCPPString appends the
 * text, and ReplaceRightHandSideEquationVariable is the only edit made to it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using SumoModelTranslator16.Interfaces;

namespace SumoModelTranslator16
{
    /// <summary>
    /// A piece of C++ written as it is. Its declared inputs and outputs are what sorting sees.
    /// </summary>
    [ComVisible(false)]
    public class CppCode : ISortableModelCode
    {
        /// <summary>
        /// GetLHSIdentifiers returns this list itself, so a caller that changes the returned list
        /// changes the outputs.
        /// </summary>
        private readonly List<TypedIdentifier> outputs = new List<TypedIdentifier>();
        private readonly List<TypedIdentifier> inputs = new List<TypedIdentifier>();
        private bool codeNormalized;

        public string Code { get; set; }

        public CodeLocation CodeLocation { get; set; }

        public void AddInput(TypedIdentifier input)
        {
            inputs.Add(input);
        }

        public void AddOutput(TypedIdentifier output)
        {
            outputs.Add(output);
        }

        public IList<TypedIdentifier> GetLHSIdentifiers()
        {
            return outputs;
        }

        public IList<Identifier> GetRHSIdentifiers()
        {
            // Returns a new list of the inputs cast to their base type, so changes to the result
            // do not reach the inputs.
            return inputs.Cast<Identifier>().ToList();
        }

        public void ToCPPString(ref StringBuilder strBuilder)
        {
            strBuilder.Append(Code);
            // Adds a newline when the code lacks one, so the next fragment starts on its own line;
            // null or empty code adds nothing.
            if (!string.IsNullOrEmpty(Code) && !Code.EndsWith("\n"))
            {
                strBuilder.Append("\n");
            }
        }

        /// <summary>
        /// Inputs and outputs get the namespace of the component they were declared in, once.
        /// </summary>
        public void NormalizeCode()
        {
            // After the first run the flag makes further calls do nothing, so NormalizedNamespace
            // and SetSumoSymbol are not redone.
            if (codeNormalized)
            {
                return;
            }
            foreach (var id in outputs.Concat(inputs))
            {
                // An identifier without a parent keeps its symbol and gets no normalized
                // namespace.
                if (id.Parent == null)
                {
                    continue;
                }
                var nameSpace = id.Parent.GetNamespace();
                // A symbol that already starts with the namespace is left alone; with namespace
                // "A", "b" becomes "Ab" and "Ab" stays "Ab".
                if (!id.Symbol.StartsWith(nameSpace))
                {
                    id.Symbol = nameSpace + id.Symbol;
                }
                id.NormalizedNamespace = nameSpace;
                // Called after Symbol and NormalizedNamespace are set, so it sees the prefixed
                // symbol.
                id.SetSumoSymbol();
            }
            codeNormalized = true;
        }

        public bool CanBeLoopbreaker
        {
            get { return false; }
        }

        public bool IsExtendable
        {
            get { return false; }
        }

        public bool IsCodeNestingExpression
        {
            get { return false; }
        }

        public void ReplaceRightHandSideEquationVariable(string from, string to)
        {
            // Plain text replacement over the whole code: every occurrence changes, including
            // inside longer words, so "a" to "b" turns "ab" into "bb".
            Code = Code.Replace(from, to);
        }

        public override string ToString()
        {
            return Code;
        }
    }
}
