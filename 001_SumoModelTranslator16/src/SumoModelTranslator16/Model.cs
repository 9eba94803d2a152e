/*
 * Holds one process model's parts (parameters, Gujer matrix, equilibrium matrices, measured
 * variables, state variables, species, function definitions and two code containers) and, for most
 * of them, points the part's Parent back at this model when it is assigned.
 * FillIntegratedModelCode adds these parts' code to a shared ModelCodeContainer, and the parent
 * process unit's "Reactive" attribute decides which parts are included. The Get...ToBeExpanded
 * methods take a generic left-hand symbol (SV, PAR or CVAR forms) and return the concrete state
 * variables, parameters or measured variables it stands for. ModelBase gives each instance a new
 * Guid and keeps a C++ form of Name in step with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using SumoModelTranslator16.Interfaces;

namespace SumoModelTranslator16
{
    /// <summary>
    /// Class encapsulating a model / process model
    /// </summary>
    [ComVisible(false)]
    public class Model : ModelBase, IModelCodeProvider, IProcessUnitComponent, INamespaceProvider, IProvideStateVariables
    {

        /// <summary>
        /// Backs both ParentProcessUnit and Parent; GetNamespace and GetContainerIntegratedModel
        /// dereference it, so it must be set before either is called.
        /// </summary>
        private ProcessUnit _componentOfProcessUnit;
        private Parameters _parameters;
        private GujerMatrix _gujerMatrix;
        private EquilibriumMatrix _equilibriumMatrix;
        private EquilibriumMatrix _equilibriumExtensionMatrix;
        private MeasuredVariables _measuredVariables;
        /// <summary>
        /// Keyed by int; the FunctionDefinitions getter fills in each entry's CPPSymbol lazily, at
        /// the first read made once the model sits in a process unit that has a parent.
        /// </summary>
        private UniqDictionary<int, FunctionDefinition> _functionDefinitions = new UniqDictionary<int, FunctionDefinition>();
        private CodeContainer _modelCode = new CodeContainer();
        private CodeContainer _algebraicSections = new CodeContainer();

        /// <summary>
        /// Matches "L", any one character, an optional character from the class, then "SV", so
        /// "L.xSV" and "L.SV" both match; GazSVPattern is the same with "G".
        /// </summary>
        public static Regex LiquidSVPattern = new Regex("L.[x|s|c]?SV", RegexOptions.Compiled);
        public static Regex GazSVPattern = new Regex("G.[x|s|c]?SV", RegexOptions.Compiled);

        public Parameters Parameters
        {
            get { return _parameters; }
            // Sets the new value's Parent, so the value must not be null; the EquilibriumMatrix,
            // EquilibriumExtensionMatrix, MeasuredVariables, ModelCode and AlgebraicSections
            // setters have the same rule.
            set
            {
                _parameters = value;
                _parameters.Parent = this;
            }
        }
        public GujerMatrix GujerMatrix
        {
            get { return _gujerMatrix; }
            set
            {
                _gujerMatrix = value;
                // Unlike the other part setters, a null Gujer matrix is accepted and only the
                // back-link is skipped.
                if (value == null) return;
                _gujerMatrix.Model = this;

            }
        }

        public EquilibriumMatrix EquilibriumMatrix
        {
            get { return _equilibriumMatrix; }
            set
            {
                _equilibriumMatrix = value;
                _equilibriumMatrix.Parent = this;
            }
        }

        public EquilibriumMatrix EquilibriumExtensionMatrix
        {
            get { return _equilibriumExtensionMatrix; }
            set
            {
                _equilibriumExtensionMatrix = value;
                _equilibriumExtensionMatrix.Parent = this;
            }
        }

        public ParentedList<StateVariable> StateVariables { get; set; }

        public ParentedList<IonicSpecies> Species { get; set; }

        public UniqDictionary<int, FunctionDefinition> FunctionDefinitions
        {
            get
            {
                var processUnitContainer = GetContainerProcessUnit();
                // Outside a process unit that itself has a parent, no namespace is built and the
                // definitions are returned unchanged.
                if (processUnitContainer == null || processUnitContainer.Parent == null) return _functionDefinitions;
                foreach (var kseFnDef in _functionDefinitions)
                {
                    // Definitions without a Symbol are skipped, and any that already have a
                    // CPPSymbol keep it, so each name is built at most once. Example: empty
                    // namespace, CPPName "ASM1", FunctionName "Monod" gives "ASM1__Monod".
                    if (string.IsNullOrEmpty(kseFnDef.Value.Symbol) ||
                        !string.IsNullOrEmpty(kseFnDef.Value.CPPSymbol)) continue;
                    var plantNameSpace = ExcelParser.PlantInstance
                        .ProcessUnits.FirstOrDefault();
                    var inst = plantNameSpace == null ? "" : plantNameSpace.GetNamespace();
                    // The namespace comes from the first process unit of the plant, not from this
                    // model's own unit; with no units it is empty and the name starts at CPPName.
                    // Its ".." separators become "__", as in every other C++ name.
                    kseFnDef.Value.CPPSymbol = string.Format("{0}{1}{2}{3}", Common.StringToCPP(inst), CPPName, "__", kseFnDef.Value.FunctionName);
                }
                return _functionDefinitions;
            }
            set { _functionDefinitions = value; }
        }

        public MeasuredVariables MeasuredVariables
        {
            get { return _measuredVariables; }
            set
            {
                _measuredVariables = value;
                _measuredVariables.Parent = this;
            }

        }

        public CodeContainer ModelCode
        {
            get { return _modelCode; }
            set
            {
                _modelCode = value;
                _modelCode.Parent = this;
            }
        }
        public CodeContainer AlgebraicSections
        {
            get { return _algebraicSections; }
            set
            {
                _algebraicSections = value;
                _algebraicSections.Parent = this;
            }
        }

        public bool IsIntegrated(string symbol)
        {
            // True when at least one state variable with this symbol has Integrated handling; an
            // unknown symbol gives false.
            return StateVariables.Any(sv => sv.Symbol == symbol && sv.Handling.Equals(Handling.Integrated));
        }

        /// <summary>
        /// Only applies the parameters' model-specific attribute inheritance, so Parameters must be
        /// set.
        /// </summary>
        public void FillIntegratedModelCodeForInheritance(ref ModelCodeContainer codeContainer)
        {
            Parameters.ApplyModelSpecificAttributeInheritance(codeContainer);

        }

        /// <summary>
        /// Measured-variable code (when present) and ModelCode are always added first. With a
        /// "Reactive" attribute that is true, each state variable, the algebraic sections and then
        /// the Gujer matrix (if any) follow; with the attribute false, the Gujer matrix is left
        /// out; without the attribute, only algebraic sections are added and state variables are
        /// skipped.
        /// </summary>
        public void FillIntegratedModelCode(ref ModelCodeContainer codeContainer)
        {
            if (MeasuredVariables != null)
                MeasuredVariables.FillIntegratedModelCode(ref codeContainer);
            ModelCode.FillIntegratedModelCode(ref codeContainer);            

            if (ParentProcessUnit.ContainsPUSpecificAttribute("Reactive"))
            {
                if (ParentProcessUnit.Reactive())
                {
                    foreach (var sv in StateVariables)
                        sv.FillIntegratedModelCode(ref codeContainer);

                    AlgebraicSections.FillIntegratedModelCode(ref codeContainer);

                    if (GujerMatrix == null)
                        return;
                    GujerMatrix.FillIntegratedModelCode(ref codeContainer);
                }
                else
                {
                    foreach (var sv in StateVariables)
                        sv.FillIntegratedModelCode(ref codeContainer);

                    AlgebraicSections.FillIntegratedModelCode(ref codeContainer);
                }
            }
            else
            {
                AlgebraicSections.FillIntegratedModelCode(ref codeContainer);
            }
        }
        private void FillEquilibriumMatrixCode(ref ModelCodeContainer codeContainer)
        {
            // Adds equilibrium code only when the containing unit's code has an equPAR entry and
            // the matrix has at least one row; both the unit and EquilibriumMatrix must be
            // non-null.
            if (GetContainerProcessUnit().ProcessUnitCode.ContainsequPAR() && EquilibriumMatrix.Rows.Count > 0)
            {
                EquilibriumMatrix.FillIntegratedModelCode(ref codeContainer);
            }
        }

        #region Parent implementation

        public ProcessUnit ParentProcessUnit
        {
            get { return _componentOfProcessUnit; }
            set { _componentOfProcessUnit = value; }
        }

        public INamespaceProvider Parent
        {
            get { return ParentProcessUnit; }
            // The setter ignores its value; the parent can only be changed through
            // ParentProcessUnit.
            set { }
        }

        public string GetNamespace()
        {
            return ParentProcessUnit.GetNamespace();
        }

        public IntegratedModel GetContainerIntegratedModel()
        {
            return ParentProcessUnit.GetContainerIntegratedModel();
        }

        public ProcessUnit GetContainerProcessUnit()
        {
            // Returns null while ParentProcessUnit is unset.
            return Parent as ProcessUnit;
        }
        #endregion Parent implementation

        internal StateVariable GetStateVariable(string stateVariable)
        {
            // Exact symbol match; returns null when no state variable has it.
            return StateVariables.FirstOrDefault(sv => sv.Symbol.Equals(stateVariable));
        }

        internal List<StateVariable> GetStateVariablesToBeExpanded(LeftHandSide lhs)
        {
            IEnumerable<StateVariable> sv = new List<StateVariable>();
            // Symbols without "SV" expand to nothing. Otherwise the four filters are chained
            // lazily and run together at ToList. Example: "L.xSV" with no handling rules keeps
            // liquid, particle-size x, Integrated state variables.
            if (!lhs.LeftHandSideIdentifier.CPPSymbol.Contains("SV"))
                return sv.ToList();
            sv = StateVariables.Select(sv1 => sv1);
            sv = SetParticleSizeFilter(sv, lhs.LeftHandSideIdentifier.CPPSymbol);
            sv = SetLiquidFilter(sv, lhs.LeftHandSideIdentifier.CPPSymbol);
            sv = SetGasFilter(sv, lhs.LeftHandSideIdentifier.CPPSymbol);
            sv = SetRuleFilter(sv, lhs.Rules);

            return sv.ToList();
        }

        private IEnumerable<StateVariable> SetParticleSizeFilter(
            IEnumerable<StateVariable> source, string symbol)
        {
            // Checks xSV, then sSV, then cSV, and the first hit wins; a bare "SV" keeps every
            // particle size.
            if (symbol.Contains("xSV"))
                return source.Where(sv => sv.ParticleSize == ParticleSize.x);
            if (symbol.Contains("sSV"))
                return source.Where(sv => sv.ParticleSize == ParticleSize.s);
            if (symbol.Contains("cSV"))
                return source.Where(sv => sv.ParticleSize == ParticleSize.c);
            return source;
        }

        private IEnumerable<StateVariable> SetLiquidFilter(
            IEnumerable<StateVariable> source, string symbol)
        {
            // Any match restricts the set to liquid-phase variables; without the liquid prefix the
            // phase is left open.
            if (LiquidSVPattern.Matches(symbol).Count > 0)
                return source.Where(sv => sv.Phase == Phase.L);
            
            return source;
        }
        private IEnumerable<StateVariable> SetGasFilter(
            IEnumerable<StateVariable> source, string symbol)
        {
            if (GazSVPattern.Matches(symbol).Count > 0)
                return source.Where(sv => sv.Phase == Phase.G);

            return source;
        }

        private IEnumerable<StateVariable> SetRuleFilter(
            IEnumerable<StateVariable> source, IEnumerable<string> rules)
        {
            // With none of Balancing, Set or Algebraic among the rules, only Integrated variables
            // are kept. Otherwise a variable is kept only when its own handling is named in the
            // rules, so Integrated ones need "Integrated" listed too. Example: rules {"Set"} keep
            // only Set variables.
            if (!rules.Contains(Handling.Balancing.ToString()) &&
                !rules.Contains(Handling.Set.ToString()) &&
                !rules.Contains("Algebraic"))
                return source.Where(sv => sv.Handling == Handling.Integrated);
            return source.Where(sv => ((sv.Handling == Handling.Balancing &&
                                        rules.Contains(Handling.Balancing.ToString())) ||
                                       (sv.Handling == Handling.Set &&
                                        rules.Contains(Handling.Set.ToString())) ||
                                       (sv.Handling == Handling.Algebraic &&
                                        rules.Contains("Algebraic")) ||
                                       (sv.Handling == Handling.Integrated &&
                                        rules.Contains(Handling.Integrated.ToString()))));
        }

        internal List<SimpleAssignment> GetMeasuredVarsToBeExpanded(TypedIdentifier typedIdentifier)
        {
            // The prefixed forms are tested first because each contains "CVAR"; a plain "CVAR"
            // returns all measured variables, and no match gives an empty list. MeasuredVariables
            // must be set whenever a CVAR form matches.
            if (typedIdentifier.CPPSymbol.Contains("kinCVAR"))
                return MeasuredVariables.GetMeasuredVariables(ParameterType.Kinetic);
            if (typedIdentifier.CPPSymbol.Contains("stoCVAR"))
                return MeasuredVariables.GetMeasuredVariables(ParameterType.Stoichiometric);
            if (typedIdentifier.CPPSymbol.Contains("equCVAR"))
                return MeasuredVariables.GetMeasuredVariables(ParameterType.Equilibrium);
            if (typedIdentifier.CPPSymbol.Contains("CVAR"))
                return MeasuredVariables.GetMeasuredVariables();
            return new List<SimpleAssignment>();
        }
        internal List<Parameter> GetParametersToBeExpanded(TypedIdentifier typedIdentifier)
        {
            // Same order as the CVAR lookup: "kinPAR", "stoPAR" and "equPAR" select a parameter
            // type, bare "PAR" returns all, anything else returns an empty list.
            if (typedIdentifier.CPPSymbol.Contains("kinPAR"))
                return Parameters.GetParameters(ParameterType.Kinetic);
            if (typedIdentifier.CPPSymbol.Contains("stoPAR"))
                return Parameters.GetParameters(ParameterType.Stoichiometric);
            if (typedIdentifier.CPPSymbol.Contains("equPAR"))
                return Parameters.GetParameters(ParameterType.Equilibrium);
            if (typedIdentifier.CPPSymbol.Contains("PAR"))
                return Parameters.GetParameters();
            return new List<Parameter>();
        }

        internal void OverrideSVHandlingFrom(ProcessUnit pUnit)
        {
            if (pUnit == null) return;
            // Finds the unit's extension entry keyed by this model's Name; when none exists, the
            // key check that follows ends the method without changes.
            var puModSpecificExtensions = pUnit.ModelSpecificExtensions.FirstOrDefault(kvp => kvp.Key == Name);
            if (string.IsNullOrEmpty(puModSpecificExtensions.Key)) return;
            // Each entry maps a state-variable symbol to a handling text. Empty texts are skipped,
            // a symbol the model does not have throws with the unit class and model name, and any
            // other entry overwrites that variable's Handling.
            foreach(var svInfo in puModSpecificExtensions.Value)
            {
                if (string.IsNullOrEmpty(svInfo.Value)) continue;
                var stateVariable = StateVariables.FirstOrDefault(msv => msv.Symbol == svInfo.Key);
                if (stateVariable == null) 
                    throw new Exception(string.Format(SmtMessages.SVPuHandlingOverrideError, svInfo.Key, pUnit.Class, Name));
                stateVariable.SetProperty("Handling", svInfo.Value);
            }
        }
    }

    [ComVisible(false)]
    public class ModelBase
    {
        private string _name = string.Empty;

        /// <summary>
        /// Kept in step with _name only through the Name setter.
        /// </summary>
        private string _cppName = string.Empty;
        public ModelBase()
        {
            // Each instance gets a fresh Guid, and Id cannot be reassigned from outside.
            Id = Guid.NewGuid();
        }

        public Guid Id { get; private set; }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                // Recomputed on every assignment, so CPPName always reflects the current Name.
                _cppName = Common.StringToCPP(_name);
            }
        }

        public string CPPName { get { return _cppName; } }
    }
}
