/*
 * Represents one "left = right" assignment, along with its code location and the namespace
 * provider that owns it. The ApplyExpansion overloads turn a generic left-hand token (an SV, PAR
 * or CVAR form) into the symbol of one concrete state variable, parameter or measured variable,
 * and rewrite the right-hand side to match. NormalizeCode then runs only once: namespace
 * insertion, then namespace prefixes on the left and right sides, each with port names removed.
 * The sortable-code members expose the identifiers that each side defines or reads. GetCPPString
 * and ToCPPString emit the C++ statement, adding an optional debug print and loop wrapping when
 * the parent supplies loop expressions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using SumoModelTranslator16.Interfaces;

namespace SumoModelTranslator16
{
    /// <summary>
    /// Tabular code expression
    /// </summary>
    [ComVisible(false)]
    public class ModelCode : ModelCodeBase, ISortableModelCode
    {

        public CodeLocation CodeLocation { get; set; }
        public LeftHandSide LeftHandSide { get; set; }

        public string CPPLeftHandSide
        {
            // Passes the identifier's CPPSymbol through StringToCPP, so it is the form used in the
            // emitted statement.
            get { return Common.StringToCPP(LeftHandSide.LeftHandSideIdentifier.CPPSymbol); }
        }

        public VariableType VariableType
        {
            get { return LeftHandSide.LeftHandSideIdentifier.VariableType; }
        }

        public bool IsComment
        {
            get
            {
                // The length check guards Substring; symbols shorter than two characters are never
                // comments.
                if (LeftHandSide.LeftHandSideIdentifier.Symbol.Length > 1)
                {
                    if ((LeftHandSide.LeftHandSideIdentifier.Symbol.Substring(0, 2).Equals("//") ||
                         (LeftHandSide.LeftHandSideIdentifier.Symbol.Substring(0, 2).Equals("/*"))))
                        return true;
                }
                return false;                
            }
        }
        /// <summary>
        /// Matches an optional "L." or "G." (each taken from a character class), an optional
        /// character, then "SV", so a whole token such as "L.xSV" or "SV" is swapped for a concrete
        /// symbol.
        /// </summary>
        public static Regex LiquidOrGasSVPattern = new Regex("([L|G][.])?[x|s|c]?SV", RegexOptions.Compiled);
        /// <summary>
        /// The optional kin/sto/equ prefix is part of the match, so "kinPAR" is replaced whole
        /// instead of leaving "kin" behind; the CVAR pattern works the same way.
        /// </summary>
        public static Regex ksePARPattern = new Regex("(kin|sto|equ)?PAR", RegexOptions.Compiled);
        public static Regex kseCVARPattern = new Regex("(kin|sto|equ)?CVAR", RegexOptions.Compiled);
        /// <summary>
        /// Set only by the copying constructor below, when the left side is X_prev and the right
        /// side is exactly X; it then holds X for GetRHSIdentifiers.
        /// </summary>
        private readonly string _isPreviusValueSaver = string.Empty;

        public ModelCode(LeftHandSide lhs, string rhsText, string codeBlock, string codeSection, INamespaceProvider parent)
        {
            // Stores the given LeftHandSide object itself, and leaves IsExtendable and
            // IsCodeNestingExpression false.
            LeftHandSide = lhs;
            RightHandSide = new RightHandSide(rhsText);
            CodeLocation = new CodeLocation(codeBlock, codeSection);
            Parent = parent;
        }

        /// <summary>
        /// Used to create a new ModelCode instance with copied data from the source object, 
        /// but with a new rightHandSideString.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="rhsText"></param>
        public ModelCode(ModelCode source, string rhsText)
        {
            // The LeftHandSide object is shared with source, so replacing its identifier (as
            // ApplyExpansion does) changes both instances; only CodeLocation is copied.
            LeftHandSide = source.LeftHandSide;
            RightHandSide = new RightHandSide(rhsText);
            CodeLocation = new CodeLocation(source.CodeLocation.CodeBlockName, source.CodeLocation.Section);
            Parent = source.Parent;
        }
        public ModelCode(LeftHandSide leftHandSide, string rightHandSide, CodeLocation codeLocation, INamespaceProvider modelComponent)
        {
            // Builds a new LeftHandSide from the template's parts, so later expansion of this
            // instance leaves the template untouched.
            LeftHandSide = new LeftHandSide(leftHandSide.LeftHandSideIdentifier.Symbol,
                leftHandSide.CodeSurrounder, leftHandSide.Rules, leftHandSide.NamespaceProvider, leftHandSide.LeftHandSideIdentifier.VariableType, leftHandSide.LeftHandSideIdentifier.Unit);
            // When a parameter's left side has STRING type, the right-hand text is quoted before
            // it is parsed.
            if (LeftHandSide.LeftHandSideIdentifier.DataType == DataType.STRING && LeftHandSide.NamespaceProvider is Parameter)
            {
                rightHandSide = Common.ConvertToQuotedString(rightHandSide);
            }
            RightHandSide = new RightHandSide(rightHandSide);
            CodeLocation = new CodeLocation(codeLocation.CodeBlockName, codeLocation.Section);
            Parent = modelComponent;
            IsExtendable = LeftHandSide.LeftHandSideIdentifier.IsExtendable ||
                           RightHandSide.IsExtendable;
            // Reads Parent.Parent, so modelComponent must not be null.
            IsCodeNestingExpression = LeftHandSide.LeftHandSideIdentifier.IsCodeNestingExpression && 
                                        Parent.Parent is CodeContainer;
            if (LeftHandSide.LeftHandSideIdentifier.Symbol.Contains("_prev"))
            {
                // Example: left "T_prev" with right "T" stores "T"; a right side of "T+1" stores
                // nothing.
                var lhsSymbol = LeftHandSide.LeftHandSideIdentifier.Symbol.Replace("_prev", string.Empty);
                if (RightHandSide.RightHandSideString.Equals(lhsSymbol))
                    _isPreviusValueSaver = LeftHandSide.LeftHandSideIdentifier.Symbol.Replace("_prev", string.Empty);
            }
        } 

        public override string ToString()
        {
            return LeftHandSide.LeftHandSideIdentifier.Symbol + " = " + RightHandSide + "\n";
        }

        internal void ApplyExpansion(StateVariable stateVariable)
        {
            var containsSumoSymbol = false;
            // The sumo symbol comes from the variable's rules and falls back to the plain symbol
            // when the rules give none.
            var sumoSymbol = Common.GetSumoSymbol(stateVariable.Rules);
            var lhsSymbol = LeftHandSide.LeftHandSideIdentifier.Symbol;

            if (string.IsNullOrEmpty(sumoSymbol))
                sumoSymbol = stateVariable.Symbol;

            // A "SumoSymbol" left side is first reduced by GetFnParams, and its token is then
            // replaced with the sumo symbol instead of the plain one.
            if (lhsSymbol.Contains("SumoSymbol"))
            {
                containsSumoSymbol = true;
                lhsSymbol = lhsSymbol.GetFnParams();
            }

            // Example: "L.xSV_init" with variable "XB" becomes "XB_init"; the new identifier takes
            // the variable's unit.
            LeftHandSide.LeftHandSideIdentifier = new TypedIdentifier(LiquidOrGasSVPattern.Replace(lhsSymbol,
                containsSumoSymbol 
                ? sumoSymbol 
                : stateVariable.Symbol), LeftHandSide.Rules,
                LeftHandSide.NamespaceProvider,
                LeftHandSide.LeftHandSideIdentifier.VariableType,
                stateVariable.Unit);
            // Value expansion runs before the SV tokens on the right side are replaced with the
            // variable's symbol.
            if (RightHandSide.ContainsValueExtension())
                RightHandSide.ApplyValueExpansion(stateVariable);
            RightHandSide = new RightHandSide(LiquidOrGasSVPattern.Replace(RightHandSide.RightHandSideString, stateVariable.Symbol));
        }

        internal void ApplyExpansion(Parameter param)
        {
            var containsSumoSymbol = false;
            var lhsSymbol = LeftHandSide.LeftHandSideIdentifier.Symbol;
            var paramSymbol = param.Symbol;
            var sumoSymbol = Common.GetSumoSymbol(param.Rules);

            if (string.IsNullOrEmpty(sumoSymbol))
                sumoSymbol = paramSymbol;

            if (lhsSymbol.Contains("SumoSymbol"))
            {
                containsSumoSymbol = true;
                lhsSymbol = lhsSymbol.GetFnParams();
            }

            // Unless the left side contains "MODEL_", a parameter whose grandparent is a Model
            // inside a ProcessUnit gets its symbol prefixed with the first item of the unit's
            // lookup for that model plus "..", and its sumo symbol prefixed with the model name
            // and "__". Example: model "ASM1", sumo symbol "mu" gives "ASM1__mu".
            if (!lhsSymbol.Contains("MODEL_"))
            {
                var model = param.Parent.Parent as Model;
                var processUnit = param.Parent.Parent.Parent as ProcessUnit;
                if (processUnit != null && model != null)
                {
                    paramSymbol = processUnit.GetModelByName(model.Name).Item1 + ".." + paramSymbol;
                    sumoSymbol = model.Name + "__" + sumoSymbol;
                }
            }

            LeftHandSide.LeftHandSideIdentifier = new TypedIdentifier(ksePARPattern.Replace(lhsSymbol,
                containsSumoSymbol 
                ? sumoSymbol 
                : paramSymbol), LeftHandSide.Rules,
                LeftHandSide.NamespaceProvider,
                LeftHandSide.LeftHandSideIdentifier.VariableType,
                param.Unit);
            if (RightHandSide.ContainsValueExtension())
                RightHandSide.ApplyValueExpansion(param);
            // The right side receives the bare param.Symbol, not the prefixed form used on the
            // left side.
            RightHandSide = new RightHandSide(ksePARPattern.Replace(RightHandSide.RightHandSideString, param.Symbol));
        }

        internal void ApplyExpansion(SimpleAssignment assignment)
        {
            var containsSumoSymbol = false;
            // Trailing brackets are trimmed, e.g. "Q[]" becomes "Q".
            var measVarSymbol = assignment.Symbol.TrimEnd("[]".ToCharArray());
            var sumoSymbol = Common.GetSumoSymbol(assignment.Rules);
            var lhsSymbol = LeftHandSide.LeftHandSideIdentifier.Symbol;

            if (string.IsNullOrEmpty(sumoSymbol))
                sumoSymbol = measVarSymbol;

            if (lhsSymbol.Contains("SumoSymbol"))
            {
                containsSumoSymbol = true;
                lhsSymbol = lhsSymbol.GetFnParams();
            }

            // The assignment's unit replaces the current one only when the current unit contains
            // "MODEL."; the left-side Unit must not be null. No value expansion is applied on this
            // path.
            var hasModelUnitDefinition = LeftHandSide.LeftHandSideIdentifier.Unit.Contains("MODEL.");

            LeftHandSide.LeftHandSideIdentifier = new TypedIdentifier(kseCVARPattern.Replace(lhsSymbol,
                containsSumoSymbol 
                ? sumoSymbol 
                : measVarSymbol), LeftHandSide.Rules,
                LeftHandSide.NamespaceProvider,
                LeftHandSide.LeftHandSideIdentifier.VariableType,
                hasModelUnitDefinition ? assignment.Unit : LeftHandSide.LeftHandSideIdentifier.Unit
                );
            RightHandSide = new RightHandSide(kseCVARPattern.Replace(RightHandSide.RightHandSideString, assignment.Symbol.TrimEnd("[]".ToCharArray())));
        }

        #region Code normalization
        private bool _codeNormalized;
        /// <summary>
        /// Does the code normalziation.
        /// </summary>
        public void NormalizeCode()
        {
            // The flag makes repeat calls do nothing. The steps run in this order so that the
            // inserted prefix is already present when namespaces are added.
            if (_codeNormalized) { return; }
            ApplyInsertRule();
            AddLhsNamespace();
            AddRhsNamespace();
            _codeNormalized = true;
        }

        private void ApplyInsertRule()
        {
            var assignment = LeftHandSide.LeftHandSideIdentifier.GetContainerAssignement();
            // No container assignment, or one with an empty insertion string, leaves both sides
            // unchanged.
            if (assignment == null || string.IsNullOrEmpty(assignment.NamespaceInsertionString)) 
                return;
            var strSymbol = LeftHandSide.LeftHandSideIdentifier.Symbol;
            LeftHandSide.LeftHandSideIdentifier.Symbol = assignment.NamespaceInsertionString + strSymbol;
            // Wrapping in '+' gives identifiers at the start and end a delimiter for the
            // lookbehind and lookahead; the wrapping is trimmed afterwards. Example: insertion
            // "A.", right side "x*y" becomes "+A.x*A.y+", then "A.x*A.y".
            var rhs = string.Format("+{0}+", RightHandSide.RightHandSideString);
            foreach (var id in RightHandSide.ListOfCPPIdentifiers)
            {
                // regex pattern to select symbol with any of following characters preceding it +,-,*,/ or ( OR an empty space 
                // or any of following characters following it +,-,*,/ or ) OR an empty space
                var regPattern = @"(?<=[\*|\+|\-|/|(|\[|,|<|>|=])" + id.Symbol + @"(?=[\*|\+|\-|/|(|)|\[|\]|,|<|>|=])";
                rhs = Regex.Replace(rhs, regPattern, assignment.NamespaceInsertionString + id);
            }
            RightHandSide = new RightHandSide(rhs.Trim(new[] { '+' }));
        }

        #endregion Code normalization
        private void AddLhsNamespace()
        {
            var typedIdentifier = LeftHandSide.LeftHandSideIdentifier;
            // Rewrites each identifier in the left symbol through AddSymbolNamespace, strips port
            // names, stores the normalized namespace on the identifier, then resets its sumo
            // symbol from the new name.
            var symbol = IdentifierPattern.Replace(typedIdentifier.Symbol, AddSymbolNamespace);
            typedIdentifier.Symbol = RemovePortName(symbol);
            typedIdentifier.NormalizedNamespace = this._normalizedNamespace;
            typedIdentifier.SetSumoSymbol();
        }

        private void AddRhsNamespace()
        {
            var rhs = RightHandSide.RightHandSideString;
            // A right side with string literals is rewritten with the string-excluding pattern
            // only when it also holds C++ identifiers, and a trailing newline is ensured first.
            // With literals but no identifiers, only the port names are removed.
            if (RightHandSide.ListOfStringValues.Any())
            {
                if (RightHandSide.ListOfCPPIdentifiers.Any())
                {
                    if (rhs.ToCharArray().Last() != '\n') rhs += '\n';
                    rhs = IdentifierPatternNoString.Replace(rhs, AddNamespace);
                }
            }
            else
            {
                rhs = IdentifierPattern.Replace(rhs, AddNamespace);
            }
            RightHandSide = new RightHandSide(RemovePortName(rhs));
        }

        private string RemovePortName(string source)
        {
            // Outside a process unit the text is returned unchanged.
            var processUnit = GetContainerProcessUnit();
            if (processUnit == null) return source;
            foreach (var port in processUnit.Ports)
            {
                // Example: with a port named "in", "Unit..in..X" becomes "Unit..X".
                source = source.Replace(".." + port.InternalName + "..", "..");
            }

            return source;
        }

        #region ISortableModelCode Members
        /// <summary>
        /// Returns a list of LHS TypedIdentifiers.
        /// </summary>
        /// <returns></returns>
        public IList<TypedIdentifier> GetLHSIdentifiers()
        {
            return new List<TypedIdentifier> { LeftHandSide.LeftHandSideIdentifier };
        }

        /// <summary>
        /// Returns a list of RHS CPP identifiers.
        /// </summary>
        /// <returns></returns>
        public IList<Identifier> GetRHSIdentifiers()
        {
            // For a previous-value saver such as "T_prev = T", identifiers containing "T" are
            // dropped, so sorting does not treat T as an input of this statement.
            if (!string.IsNullOrEmpty(_isPreviusValueSaver))
            {
                IList<Identifier> ids = RightHandSide.ListOfCPPIdentifiers
                    .Where(rh => !rh.Symbol.Contains(_isPreviusValueSaver))
                    .ToList();
                return ids;
            }
            return RightHandSide.ListOfCPPIdentifiers;
        }

        /// <summary>
        /// Returns associated code location.
        /// </summary>
        /// <returns></returns>
        public CodeLocation GetCodeLocation()
        {
            return CodeLocation;
        }

        public void ToCPPString(ref StringBuilder strBuilder)
        {
            var codeSurrounder = LeftHandSide.CodeSurrounder;
            // With no surrounder, the plain statement is appended. Otherwise, on the first call
            // where CreateLoopExpressions succeeds, the surrounder writes the code and the flag is
            // set, so any later call appends the plain statement.
            if (codeSurrounder == null)
                strBuilder.Append(GetCPPString());
            else if ((!isSurroundPerformed) && codeSurrounder.CreateLoopExpressions())
            {
                isSurroundPerformed = true;
                codeSurrounder.Surround(this, ref strBuilder);
            }
            else
                strBuilder.Append(GetCPPString());
        }
        #endregion ISortableModelCode Members
        bool isSurroundPerformed = false;
        public bool IsExtendable { get; private set; }
        public bool IsCodeNestingExpression { get; private set; }

        public bool CanBeLoopbreaker
        {
            // Always true for a single assignment.
            get { return true; }
        }

        public void ReplaceRightHandSideEquationVariable(string from, string to)
        {
             // Plain substring replacement on the C++ right side, so every occurrence of from
             // changes, including inside longer names.
             RightHandSide = new RightHandSide(RightHandSide.CPPRightHandSide.Replace(from, to));
        }

        public string GetCPPString()
        {
            // Builds "lhs = rhs;\n". ExcelParser.PlantInstance must be set, because its debug
            // setting is read next and, when true, adds a print of time, block name and value.
            string result = string.Format("{0}{1}{2}{3}{4}", CPPLeftHandSide, 
                " = ", RightHandSide.CPPRightHandSide, ";", "\n");
            if (ExcelParser.PlantInstance.SystemSettings.Debug)
                result += "cout << \"Sumo__Time: \" << Sumo__Time << \"\\t\" << \"" + CodeLocation.CodeBlockName + ": " + CPPLeftHandSide + " = \" << " + RightHandSide.CPPRightHandSide + " << endl;\n";
            // Inside an IfBlock, the loop expressions of every conditional code across all entries
            // are applied to the statement; for any other surrounding parent only that parent's
            // expressions are used. When the indexer produces text, it replaces the statement;
            // otherwise the plain statement is kept.
            if (Parent is IfBlock)
            {
                var assignments = ((IfBlock) Parent).IfBlockEntries.SelectMany(e => e.ConditionalCodes, (e, a) => a)
                    .ToList();
                var loopIndexer = new LoopIndexer();
                foreach(var assignment in assignments)
                    loopIndexer.ApplyRegTest(assignment.LoopExpressions, result);
                var omLoops = loopIndexer.ToString();
                if (omLoops.Length > 0)
                    result = omLoops;
            }
            else if (Parent is ICodeSurrounder)
            {
                var loopIndexer = new LoopIndexer();
                loopIndexer.ApplyRegTest(((ICodeSurrounder)Parent).LoopExpressions, result);
                var omLoops = loopIndexer.ToString();
                if (omLoops.Length > 0)
                    result = omLoops;
            }
            return result;
        }
    }
}
