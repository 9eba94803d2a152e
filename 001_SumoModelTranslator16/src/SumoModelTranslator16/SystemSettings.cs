/*
 * Holds the settings shared across a translation: sort, expand and debug flags, system parameters
 * with a symbol-to-value catalogue, constants, function definitions, per-location solver settings
 * and the list of C++ functions. Namespace and container lookups are forwarded to the provider
 * passed to the constructor, which the Parent setter never replaces. Several setters do more than
 * store a value: they link children back to this object, rebuild the catalogue, fill missing C++
 * symbols or add the C++ keyword list. These values must therefore be assigned through the
 * properties.
 */
using System.Collections.Generic;
using System.Linq;
using SumoModelTranslator16.Interfaces;
using Utl;
using System;
namespace SumoModelTranslator16
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SystemSettings : INamespaceProvider, IModelCodeProvider
    {
        #region Fields

        private readonly INamespaceProvider _integratedModel;
        private Parameters _systemParameters;
        private Dictionary<string, string> _sysParamCatalogue;
        private Constants _constants;

        /// <summary>
        /// Replaced in the constructor by the list from SetUpCppKeywords.
        /// </summary>
        private readonly IList<CPPFunction> _cppKeywords = new List<CPPFunction>();

        #endregion

        #region Implementation of ISumoBase
        public SystemSettings(INamespaceProvider integratedModel)
        {
            SolverSettings = new Dictionary<CodeLocation, Solver>();
            _integratedModel = integratedModel;
            // Sort and Expand start on, and Debug starts off.
            Sort = true;
            Expand = true;
            Debug = false;
            _cppKeywords = SetUpCppKeywords();
        }

        private IList<CPPFunction> SetUpCppKeywords()
        {
            // Keyword names that every list assigned to CPPFunctions is extended with.
            var list = new List<CPPFunction>();
            list.Add(new CPPFunction("for", "for loop"));
            list.Add(new CPPFunction("if", "if condition"));
            list.Add(new CPPFunction("else", "else keyword"));
            list.Add(new CPPFunction("while", "while loop"));
            list.Add(new CPPFunction("switch", "switch"));
            list.Add(new CPPFunction("break", "break"));
            list.Add(new CPPFunction("continue", "continue"));
            list.Add(new CPPFunction("int", "int"));
            list.Add(new CPPFunction("float", "float"));
            list.Add(new CPPFunction("real", "real"));
            list.Add(new CPPFunction("char", "char"));
            list.Add(new CPPFunction("do", "do"));
            list.Add(new CPPFunction("bool", "bool"));
            list.Add(new CPPFunction("catch", "catch"));
            list.Add(new CPPFunction("continue", "continue"));
            list.Add(new CPPFunction("double", "double"));
            list.Add(new CPPFunction("false", "false"));
            list.Add(new CPPFunction("true", "true"));
            list.Add(new CPPFunction("goto", "goto"));
            list.Add(new CPPFunction("long", "long"));
            list.Add(new CPPFunction("return", "return"));
            list.Add(new CPPFunction("or", "or"));
            list.Add(new CPPFunction("sizeof", "sizeof"));
            list.Add(new CPPFunction("throw", "throw"));
            list.Add(new CPPFunction("try", "try"));
            return list;
        }

        public bool Sort { get; set; }

        /// <summary>
        /// Expand array assignments to individual elements
        /// </summary>
        public bool Expand { get; set; }

        public bool Debug { get; set; }

        public Parameters SystemParameters
        {
            get
            {
                return _systemParameters;
            }
            set
            {
                // Assigning null throws NullReferenceException when Parent is set.
                _systemParameters = value;
                _systemParameters.Parent = this;
                // Parameter groups are flattened into one Symbol-to-Value map; a symbol repeated
                // in any group makes ToDictionary throw ArgumentException.
                _sysParamCatalogue = value.ParameterEntries.SelectMany(pe => pe).ToDictionary(m => m.Symbol,
                    m => m.Value);
            }
        }

        /// <summary>
        /// Null until SystemParameters has been assigned.
        /// </summary>
        public Dictionary<string, string> SysParamCatalogue
        {
            get
            {
                return _sysParamCatalogue;
            }
        }

       

        public Constants Constants
        {
            get
            {
                return _constants;
            }
            set
            {
                _constants = value;
                _constants.Parent = this;
            }
        }

        private UniqDictionary<int, FunctionDefinition> _functionDefinitions = new UniqDictionary<int, FunctionDefinition>();

        public UniqDictionary<int, FunctionDefinition> FunctionDefinitions
        {
            get
            {
                return _functionDefinitions;
            }
            set
            {
                _functionDefinitions = value;
                // Each definition with a Symbol but no CPPSymbol gets GetNamespace's result
                // followed by its FunctionName; for example, namespace "N" and function "f" give
                // "Nf". Definitions that already have a CPPSymbol keep it, and the assigned
                // definitions themselves are changed.
                foreach (var function in _functionDefinitions)
                {
                    if (function.Value.CPPSymbol==null ||function.Value.CPPSymbol.Equals(String.Empty))
                    {
                        if (function.Value.Symbol != null && !function.Value.Symbol.Equals(String.Empty))
                            function.Value.CPPSymbol = this.GetNamespace() + function.Value.FunctionName;
                    }
                }

            }
        }

        public IDictionary<CodeLocation, Solver> SolverSettings { get; set; }

        private List<CPPFunction> _cppFunctions = new List<CPPFunction>();
        public List<CPPFunction> CPPFunctions
        {
            get
            {
                return _cppFunctions;
            }
            set
            {
                _cppFunctions = value;
                // The assigned list object itself gains the keywords, and each assignment appends
                // them again. The initial empty list has no keywords until a list is assigned.
                _cppFunctions.AddRange(_cppKeywords);
            }
        }

        public INamespaceProvider Parent
        {
            get
            {
                return _integratedModel;
            }
            // Ignores the value, so Parent stays the constructor's provider.
            set
            {
            }
        }

        public string GetNamespace()
        {
          return this.Parent.GetNamespace();
        }

        public IntegratedModel GetContainerIntegratedModel()
        {
            return this.Parent.GetContainerIntegratedModel();
        }

        public ProcessUnit GetContainerProcessUnit()
        {
            return this.Parent.GetContainerProcessUnit();
        }

        /// <summary>
        /// Constants must be assigned first, otherwise this throws NullReferenceException.
        /// </summary>
        public void FillIntegratedModelCode(ref ModelCodeContainer codeContainer)
        {
            this.Constants.FillIntegratedModelCode(ref codeContainer);
        }
        #endregion
    }
}
