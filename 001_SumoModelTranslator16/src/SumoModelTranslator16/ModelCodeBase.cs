/*
 * Rewrites the names found in model expressions into namespace-qualified C++ references, and is
 * meant to be used as a MatchEvaluator during regex replacement. AddNamespace first tries
 * AddFnNamespace, which maps model-level and system-level function names to their C++ symbols.
 * When that returns null, it falls back to AddSymbolNamespace, which qualifies model parameters,
 * system parameters and general equation symbols. Every namespace lookup goes through Parent, so
 * Parent must be set before any of these calls. The lookup sets and function caches are static and
 * are shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SumoModelTranslator16.Interfaces;

namespace SumoModelTranslator16
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ModelCodeBase : INamespaceProvider
    {
        /// <summary>
        /// These compiled patterns are static and shared by all instances; none of them holds
        /// per-model state.
        /// </summary>
        public static Regex SimpleArrayPattern = new Regex(@"\w\[.*\]", RegexOptions.Compiled);
        public static Regex ArrayRulePattern = new Regex(@"\[[a-zA-Z][.\w]*\]", RegexOptions.Compiled);
        public static Regex ArrayIndexIdentifier = new Regex(@"(?<=\[)[a-zA-Z_]+[\w\.]*(?=\])", RegexOptions.Compiled);
        /// <summary>
        /// Matches a bracketed name indexer with optional integer offsets, for example [i+1] or
        /// [Layer.n-2].
        /// </summary>
        public static Regex ArrayStringIndexerPattern = new Regex(@"[[][|-]{0,1}[a-zA-Z_]+[.a-zA-Z0-9_]*([+|-][0-9]+)*[]]", RegexOptions.Compiled);
        /// <summary>
        /// Matches a bracket that holds only whitespace, digits, '|', '+' or '-', for example [3]
        /// or [ 2+1 ].
        /// </summary>
        public static Regex ArrayNumberIndexerPattern = new Regex(@"\[[\s\d|+|-]+\]", RegexOptions.Compiled);
        public static Regex IdentifierWithBracket = new Regex(@"[a-zA-Z_][.a-zA-Z0-9_]*[[]?", RegexOptions.Compiled);
        /// <summary>
        /// The lookahead accepts an identifier only if an even number of double quotes follows it
        /// up to the end of the text, so names inside a quoted literal are skipped; in a == "b", a
        /// matches and b does not.
        /// </summary>
        public static Regex IdentifierPatternNoString = new Regex(@"([a-zA-Z_]+[.a-zA-Z0-9_]*)(?=(?:[^\""]*\""[^\""]*\"")*[^\""]$)", RegexOptions.Compiled);
        public static Regex IdentifierPattern = new Regex(@"[a-zA-Z][\w\.]*", RegexOptions.Compiled);
        /// <summary>
        /// An identifier matches only when the next character is not '(' and not an identifier
        /// character, so in exp(x) only x matches and exp is left out.
        /// </summary>
        public static Regex IdentifierPatternNotFn = new Regex(@"([_a-zA-Z][a-zA-Z\._0-9]*)([^(a-zA-Z\._0-9]|$)", RegexOptions.Compiled);
        public static Regex IndexedIdentifierPattern = new Regex(@"[a-zA-Z_][.a-zA-Z0-9_]*[[]]", RegexOptions.Compiled); 
        /// <summary>
        /// Matches derivative names of the form d&lt;name&gt;_dt, for example dX_dt.
        /// </summary>
        public static Regex DerivateIdentifierPattern = new Regex(@"d[a-zA-Z_][.a-zA-Z0-9_]*_dt", RegexOptions.Compiled); 
        /// <summary>
        /// Maps each model name to its kinetic, stoichiometric and equilibrium parameter symbols;
        /// once a model name has an entry, InsertModelNamespaceInParameters reuses it without
        /// rereading that model's parameters.
        /// </summary>
        protected static Dictionary<string, HashSet<string>> ModelParamSymbols = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// Holds the function definitions of the model most recently looked up, so function
        /// lookups resolve against the current model's definitions.
        /// </summary>
        private static UniqDictionary<int, FunctionDefinition> ModelFuncs;

        /// <summary>
        /// Backing field shared by ModelComponent and Parent; every INamespaceProvider call below
        /// is delegated to it.
        /// </summary>
        INamespaceProvider modelComponent;

        /// <summary>
        /// Holds the container's function definitions; the reference is replaced only when the
        /// container returns a different dictionary instance.
        /// </summary>
        private static UniqDictionary<int, FunctionDefinition> SysFuncs;
        /// <summary>
        /// Filled only while empty, so both name sets keep whatever the first container model
        /// supplied, for all instances.
        /// </summary>
        private static HashSet<string> SysParameterNames = new HashSet<string>();
        private static HashSet<string> SysCppFuncNames = new HashSet<string>();

        /// <summary>
        /// The namespace for a model being processed. This differs from model to model and from expression to expression; it resolves
        /// the context in which macro variables are computed (the namespace depends on the in - and outwards facing connections of a
        /// given context node.
        /// </summary>
        protected string _normalizedNamespace;
        protected INamespaceProvider ModelComponent
        {
            get { return modelComponent; }
            set { modelComponent = value; }
        }

        public RightHandSide RightHandSide { get; set; }

        //==========================================================================

        /// <summary>
        /// Resolves references to fully qualified Symbol names.
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        public string AddSymbolNamespace(Match match)
        {
            var symbolToReplace = match.Value;
            // Without a container integrated model no namespace can be resolved, so the symbol
            // comes back unchanged.
            var containerIntegratedModel = GetContainerIntegratedModel();

            if (containerIntegratedModel == null)  
            {
                return symbolToReplace;
            }

            // Model parameters are tried first; an empty result means the symbol is not a kinetic,
            // stoichiometric or equilibrium parameter of the resolved model.
            var replacement = InsertModelNamespaceInParameters(symbolToReplace);
            if (replacement.Contains("Parent"))
            {
                // A non-empty replacement implies a process unit was found, so pu is set here; the
                // unit's own "CPPName..Parent.." prefix is stripped, turning "U1..Parent..M..k"
                // into "M..k" for CPPName U1.
                var pu = GetContainerProcessUnit();
                replacement = replacement.Replace($"{pu.CPPName}..Parent..", "");
            }
            if (!string.IsNullOrEmpty(replacement))
            {
                return replacement;
            }

            if (!SysParameterNames.Any())
            {
                SysParameterNames.UnionWith(containerIntegratedModel.SystemSettings.SystemParameters.ParameterEntries.SelectMany(paramList=>paramList, (paramList,param)=>param.Symbol));                 
            }

            // symbol is a system parameter
            if(SysParameterNames.Contains(symbolToReplace))
            {
                return containerIntegratedModel.GetNamespace() + symbolToReplace;
            }

            // handle series expansion
            if (symbolToReplace == "E" || symbolToReplace == "e")
            {
                return symbolToReplace;
            }                       

            // handle arrays 
            if (Parent is CodeArrayTable && (Parent as CodeArrayTable).ContainsIndexer(symbolToReplace) )
            {
                return symbolToReplace;
            }

            // final case - general equation symbol
            symbolToReplace = GetConnectionAwareNamespace(symbolToReplace) + symbolToReplace;
            var modelId = ExcelParser.ModelParameterPattern.Match(symbolToReplace).Value;
            if (string.IsNullOrEmpty(modelId)) return symbolToReplace;

            symbolToReplace = symbolToReplace.Replace(modelId + "..", "");
            return symbolToReplace;
        }

        /// <summary>
        /// Resolves references to C library functions.
        /// </summary>
        public string AddNamespace(Match match)
        {
            // Function names take priority; AddFnNamespace returns null only for names that are
            // not known functions and not reserved constants.
            return AddFnNamespace(match) ?? AddSymbolNamespace(match);
        }

        private string AddFnNamespace(Match match)
        {
            var symbolToReplace = match.Value;
            var containerIntegratedModel = GetContainerIntegratedModel();

            if (containerIntegratedModel == null)
            {
                return symbolToReplace;
            }

            if (!SysCppFuncNames.Any())
            {
                SysCppFuncNames.UnionWith(containerIntegratedModel.SystemSettings.CPPFunctions.Select(cppFn => cppFn.CPPName));
            }

            // hack for skipping std function names
            if (SysCppFuncNames.Contains(symbolToReplace))
            {
                return symbolToReplace;
            }

            // Functions defined by the process unit's model are checked before system-wide
            // functions, so a model function shadows a system function of the same name.
            var mod = GetModel();

            if (mod != null)
            {
                // The cache is refreshed whenever a different model is processed.
                if (ModelFuncs != mod.FunctionDefinitions)
                {
                    ModelFuncs = mod.FunctionDefinitions;
                }

                var fdefs = ModelFuncs.FirstOrDefault(fd => fd.Value.FunctionName == symbolToReplace);
                // FirstOrDefault yields a default pair whose Key is 0 when nothing matches, so Key
                // 0 is read as "not found".
                if( fdefs.Key != 0)
                {
                    return fdefs.Value.CPPSymbol;
                }                
            }

            if (SysFuncs != containerIntegratedModel.GetFunctionDefinitions())
            {
                SysFuncs = containerIntegratedModel.GetFunctionDefinitions();
            }

            var sysfdefs = SysFuncs.FirstOrDefault(fd => fd.Value.FunctionName == symbolToReplace);
            if (sysfdefs.Key != 0)
            {
                return sysfdefs.Value.CPPSymbol;
            }

            // These three reserved constant names pass through unqualified.
            if (symbolToReplace == "Sumo__BigReal" || symbolToReplace == "Sumo__BigInteger" || symbolToReplace == "Sumo__SmallNumber")
            {
                return symbolToReplace;
            }

            // Null tells AddNamespace to fall back to symbol resolution.
            return null;
        }

        private Model GetModel()
        {
            var pu = GetContainerProcessUnit();
            return pu?.Model;
        }

        /// <summary>
        /// Identifies parameters by their model reference id and inserts the model namespace if necessary (external model reference).
        /// </summary>
        /// <param name="source"></param>
        /// <returns>Returns the symbol unchanged if no parameter is found. Returns a fullly qualified reference to a model parameter otherwise.</returns>
        protected string InsertModelNamespaceInParameters(string source)
        {
            // Replacement of parameter symbols makes sense only within a ProcessUnit context, as only this
            // type of condig file contains references to model parameters
            var pu = GetContainerProcessUnit(); 
            // An empty string, not the source, signals to AddSymbolNamespace that no parameter was
            // found.
            if(pu == null)
            {
                return "";
            }
                        
            var model = pu.Model;
            var modelName = model.Name;
            
            // The namespace is derived from the original symbol, before source is rewritten below.
            var connectionAwareNamespace = GetConnectionAwareNamespace(source);
            // The model id is looked for in the symbol first, then in its connection-aware
            // namespace.
            var modelId = ExcelParser.ModelParameterPattern.Match(source).Value;
            if(string.IsNullOrEmpty(modelId))
            {
                modelId = ExcelParser.ModelParameterPattern.Match(connectionAwareNamespace).Value;
            }

            // With an id, the lookup switches to that model, and the id is replaced by the model's
            // C++ name in whichever string contained it.
            if(!string.IsNullOrEmpty(modelId))
            {
                model = pu.GetModelById(modelId);
                modelName = model.Name;
                if (source.Contains(modelId))
                {
                    source = source.Replace(modelId, Common.StringToCPP(modelName));
                }
                else
                {
                    connectionAwareNamespace = connectionAwareNamespace.Replace(modelId, Common.StringToCPP(modelName));
                }
            }
            else if (!source.Contains(modelName))
            {
                if (source.Contains("Parent"))
                {
                    source = source.Replace("Parent", $"Parent..{Common.StringToCPP(modelName)}");
                }
                else  // Handle series expansion
                {
                    source = $"{Common.StringToCPP(modelName)}..{source}";
                }
            }

            HashSet<string> modelParams;
            if (!ModelParamSymbols.TryGetValue(modelName, out modelParams))
            {
                modelParams = new HashSet<string>();
                modelParams.UnionWith(model.Parameters.ParameterEntries.SelectMany(
                    paramList => paramList, (paramList, param) => new { paramList, param })
                                   .Where(a => a.paramList.Type == ParameterType.Kinetic
                                               || a.paramList.Type == ParameterType.Stoichiometric
                                               || a.paramList.Type == ParameterType.Equilibrium)
                                    .Select(a => a.param.Symbol).Distinct());

                ModelParamSymbols.Add(model.Name, modelParams);
            }


            // The qualified source is reduced to its bare symbol for the membership test; symbols
            // outside the cached set yield "".
            var nakedSymbol = Common.GetSymbol(source);
            if (!modelParams.Any(s => s == nakedSymbol))
            {
                return "";
            }

            return connectionAwareNamespace + source;
        }

        protected string GetConnectionAwareNamespace(string symbol)
        {
            // The default is the component's own namespace; the result is also left in
            // _normalizedNamespace as a side effect.
            _normalizedNamespace = GetNamespace();
            var pu = GetContainerProcessUnit();
            if (pu == null)
            {
                return _normalizedNamespace;
            }

            //find an external connection if any
            foreach (var port in pu.Ports)
            {
                if (symbol.StartsWith(port.InternalName + "..", false, System.Globalization.CultureInfo.InvariantCulture) ||
                    symbol.Contains( ".." + port.InternalName + ".."))  // port external connection
                {
                    _normalizedNamespace = port.Direction == ConnectionDirection.Input ? FindInToConnections(pu, port.InternalName) : FindInFromConnections(pu, port.InternalName);
                } 
            }
            return _normalizedNamespace;
        }

        /// <summary>
        /// Climbs parent process units recursively while the parent has a connection into this
        /// unit's port; at the top, or when none is found, it returns namespace + port + "..", for
        /// example "A..in.." for namespace "A.." and port in.
        /// </summary>
        private string FindInToConnections(ProcessUnit pu, string portName)
        {
            var parentPu = pu.Parent as ProcessUnit;
            if (parentPu == null)
            {
                return pu.GetNamespace() + portName + "..";
            }

            Connection partner = parentPu.Connections.ConnectionEntries.FirstOrDefault(c => c.ToPort == pu.Name + ".." + portName && c.ToPortInternalName == portName);
            if (partner == null)
            { 
                return pu.GetNamespace() + portName + "..";
            }
            return FindInToConnections(parentPu, partner.CPPName);
        }

        private string FindInFromConnections(ProcessUnit pu, string portName)
        {
            var parentPu = pu.Parent as ProcessUnit;
            // Stops at the top level or when the unit lacks the port.
            if (parentPu == null || !pu.PortsContains(portName))
            { 
                return pu.GetNamespace()+ portName + "..";
            }

            var partner = parentPu.Connections.GetConnection(pu.Name + ".." + portName, portName);
            if (partner == null)
            {
                // With no connection in the parent, the path is built from the parent namespace,
                // this unit's CPPName and the port.
                return parentPu.GetNamespace() + pu.CPPName + ".." + portName + "..";
            }
            return FindInFromConnections(parentPu, partner.CPPName);
        }

        #region INamespaceProvider Members

        /// <summary>
        /// These members only forward to Parent, so calling any of them while Parent is null throws
        /// a NullReferenceException.
        /// </summary>
        public INamespaceProvider Parent
        {
            get { return ModelComponent; }
            set { ModelComponent = value; }
        }

        public string GetNamespace()
        {
            return Parent.GetNamespace();
        }

        public IntegratedModel GetContainerIntegratedModel()
        {
            return Parent.GetContainerIntegratedModel();
        }

        public ProcessUnit GetContainerProcessUnit()
        {
            return Parent.GetContainerProcessUnit();
        }

        public object UserInfo { get; set; }

        #endregion
    }
}
