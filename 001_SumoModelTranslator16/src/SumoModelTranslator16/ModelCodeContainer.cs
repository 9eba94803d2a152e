/*
 * Gathers a model's generated code fragments into a two-level map of code location, then section,
 * then an ordered list of fragments, alongside per-block solver sections and algebraic loop
 * settings. The constructor creates one empty section map for every entry in
 * StringConstants.CodeLocations, so later calls that index a location directly depend on that name
 * being in the list. Add creates sections on demand, and Append copies another container through
 * Add, so its side effects apply to appended code too. The query methods walk every location,
 * section and fragment to collect left-hand-side identifiers. AddAlgebraicLoopError and
 * GetAllIdentifiersWithReorderedDimensions change the container in place, moving fragments between
 * sections and changing identifier types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SumoModelTranslator16.Interfaces;

namespace SumoModelTranslator16
{
    public class ModelCodeContainer
    {
        /// <summary>
        /// Read by AddAlgebraicLoopError, which takes loop breaker settings from its
        /// AlgebraicSolverSettings and writes new loop breakers back into them.
        /// </summary>
        public IntegratedModel IntegratedModel { get; set; }

        //Location , List of pieces of code
        public Dictionary<string, Dictionary<string, List<ISortableModelCode>>> ModelCodeCont { get; set; }

        /// <summary>
        /// Block name, then section name, then the solver entry for that section; entries are
        /// created on demand by AddToSolverConfiguration.
        /// </summary>
        public Dictionary<string, Dictionary<string, SolverConfiguration>> SolverConfig { get; set; }

        /// <summary>
        /// Returns the same instance as the public field below, so changes through either one are
        /// seen by both.
        /// </summary>
        public Utilities.AlgebraicLoopConfiguration AlgebraicLoopConfig
        {
            get { return algebraicLoopConfig; }
        }
        public Utilities.AlgebraicLoopConfiguration algebraicLoopConfig =
            new Utilities.AlgebraicLoopConfiguration();


        /// <summary>
        /// Every code location gets its own empty section map here. LoadBlock also gets its
        /// dimensions and setvalues sections up front, because
        /// GetAllIdentifiersWithReorderedDimensions indexes both without checking that they exist.
        /// </summary>
        public ModelCodeContainer(IntegratedModel integratedModel)
        {
            IntegratedModel = integratedModel;
            ModelCodeCont = new Dictionary<string, Dictionary<string, List<ISortableModelCode>>>();
            SolverConfig = new Dictionary<string, Dictionary<string, SolverConfiguration>>();

            foreach (var location in StringConstants.CodeLocations)
            {
                ModelCodeCont[location] = new Dictionary<string, List<ISortableModelCode>>();

                if (location.Equals("LoadBlock"))
                {
                    ModelCodeCont[location]["dimensions"] = new List<ISortableModelCode>();
                    ModelCodeCont[location]["setvalues"] = new List<ISortableModelCode>();
                }
            }
        }

        /// <summary>
        /// Passes straight to the shared loop configuration; IsPreferredLoopBreaker and
        /// GetLoopConfig read back what is registered here.
        /// </summary>
        public void AddAlgebraicLoopConfig(ISortableModelCode modelCode, Utilities.AlgebraicLoopConfiguration.ConfigurationData cfgData)
        {
            algebraicLoopConfig.Add(modelCode, cfgData);
        }

		public bool IsPreferredLoopBreaker(ISortableModelCode modelCode)
		{
			return algebraicLoopConfig.Contains(modelCode);
		}

		public Utilities.AlgebraicLoopConfiguration.ConfigurationData GetLoopConfig(ISortableModelCode loopBreaker)
		{
			return algebraicLoopConfig.GetConfigData(loopBreaker);
		}
                
        /// <summary>
        /// Creates the block and section entries on first use and then appends, so repeated calls
        /// with the same block and section add to one entry. The code and its target are added
        /// together, so the item at index i of Codes pairs with the item at index i of Targets.
        /// </summary>
        public void AddToSolverConfiguration(string block, string section, ISortableModelCode modelCode, string target)
        {
            if (!SolverConfig.ContainsKey(block))
            {
                SolverConfig[block] = new Dictionary<string, SolverConfiguration>();
            }

            if (!SolverConfig[block].ContainsKey(section))
            {
                SolverConfig[block][section] = new SolverConfiguration();
            }

            SolverConfig[block][section].Codes.Add(modelCode);
            SolverConfig[block][section].Targets.Add(target);
        }

        /// <summary>
        /// A missing block or section yields a new empty list, so anything added to that list is
        /// lost. When the section exists, the stored Codes list itself is returned, and changes to
        /// it alter the configuration.
        /// </summary>
        public List<ISortableModelCode> GetSolverConfigCodes(string block, string section)
        {
            Dictionary<string, SolverConfiguration> solverSections = null;
            if (!SolverConfig.TryGetValue(block, out solverSections))
            {
                return new List<ISortableModelCode>();
            }
            
            SolverConfiguration solverBlock = null;
            if (!solverSections.TryGetValue(section, out solverBlock))
            {
                return new List<ISortableModelCode>();
            }

            return solverBlock.Codes;
        }

        /// <summary>
        /// The location must already be a key, because ModelCodeCont[blockName] throws
        /// KeyNotFoundException for unknown names. Only the section is created here.
        /// </summary>
        public void Add(string blockName, string section, ISortableModelCode modelCode)
        {
            if (ModelCodeCont == null)
            {
                return;
            }
            
            if (!ModelCodeCont[blockName].ContainsKey(section))
            {
                ModelCodeCont[blockName][section] = new List<ISortableModelCode>();

                // The first time an Equilibrium section appears, a call to it is also added to
                // section "1" of Integrated and of Algebraic, if those sections exist. The call's
                // parent comes from the first left-hand-side identifier of the fragment that
                // opened the section, so that fragment must have one, or First() throws.
                if (blockName.Equals("Equilibrium"))
                {
                    string integrated = "Integrated";
                    string algebraic = "Algebraic";
                    string one = "1";

                    CodeLocation callLocationIntegrated = new CodeLocation(integrated, one);
                    if (ModelCodeCont[integrated].ContainsKey(one))
                    {
                        ModelCodeCont[integrated][one].Add(new EquilibriumCall(section, modelCode.GetLHSIdentifiers().First().Parent, callLocationIntegrated));
                    }
                    CodeLocation callLocationAlgebraic = new CodeLocation(algebraic, one);
                    if (ModelCodeCont[algebraic].ContainsKey(one))
                    {
                        ModelCodeCont[algebraic][one].Add(new EquilibriumCall(section, modelCode.GetLHSIdentifiers().First().Parent, callLocationAlgebraic));
                    }

                }

            }

            ModelCodeCont[blockName][section].Add(modelCode);
        }
        
        /// <summary>
        /// Goes through Add rather than copying lists, so the location rules and the Equilibrium
        /// call creation run for each appended fragment. Sections already in this container are
        /// appended to, not replaced.
        /// </summary>
        public void Append(ModelCodeContainer source)
        {
            foreach (string location in source.ModelCodeCont.Keys)
            {
                foreach (string section in source.ModelCodeCont[location].Keys)   
                {
                    foreach (ISortableModelCode modelCode in source.ModelCodeCont[location][section])
                    {
                        Add(location, section, modelCode);
                    }
                }
            }
        }

        /// <summary>
        /// Each matching fragment is removed and a new ModelCode is added at the end of the
        /// section, with the new symbol and the old right-hand side, location and parent. The
        /// matches are copied with ToList first so the section list can be changed inside the loop.
        /// The method returns at the first match that is not a ModelCode.
        /// </summary>
        internal void ChangeLHSSymbol(string blockName, string section, string symbol, string changeTo)
        {
            if (!ModelCodeCont[blockName].ContainsKey(section))
            {
                return;
            }

            foreach (ISortableModelCode modelCode in ModelCodeCont[blockName][section].Where(mc => mc.GetLHSIdentifiers()[0].Symbol.Equals(symbol)).ToList())
            {
                if (!(modelCode is ModelCode))
                {
                    return;
                }

                ModelCode mc = modelCode as ModelCode;

                ModelCodeCont[blockName][section].Remove(modelCode);
                ModelCodeCont[blockName][section].Add(new ModelCode(new LeftHandSide(changeTo, mc.LeftHandSide.CodeSurrounder, mc.LeftHandSide.Rules, mc.LeftHandSide.NamespaceProvider, mc.LeftHandSide.LeftHandSideIdentifier.VariableType, mc.LeftHandSide.LeftHandSideIdentifier.Unit), mc.RightHandSide.RightHandSideString, mc.CodeLocation, mc.Parent));
                
            }
        }

        /// <summary>
        /// Flattens the left-hand-side identifiers of one section and drops duplicates as
        /// TypedIdentifierComparer judges them, keeping the order in which they first appear.
        /// </summary>
        internal List<TypedIdentifier> GetAllIdentifiers(string blockName, string sectionName)
        {
            return ModelCodeCont[blockName][sectionName].SelectMany(modelCode => modelCode.GetLHSIdentifiers(), (modelCode, id) => id).Distinct(new TypedIdentifierComparer()).ToList();
        }

        /// <summary>
        /// Uses a HashSet without a custom comparer, so duplicates are removed by the identifiers'
        /// own equality, not by TypedIdentifierComparer.
        /// </summary>
        internal ISet<TypedIdentifier> GetIdentifiersOf(string blockName, string sectionName)
        {
            ISet<TypedIdentifier> identifiers = new HashSet<TypedIdentifier>();

            foreach (ISortableModelCode modelCode in ModelCodeCont[blockName][sectionName])
            {
                foreach (TypedIdentifier id in modelCode.GetLHSIdentifiers())
                {
                    identifiers.Add(id);
                }
            }

            return identifiers;
        }

        /// <summary>
        /// Goes through every location and section and keeps only identifiers typed as
        /// StateVariable.
        /// </summary>
        internal ISet<TypedIdentifier> GetSVIdentifiers()
        {
            ISet<TypedIdentifier> identifiers = new HashSet<TypedIdentifier>();

            foreach (string blockName in ModelCodeCont.Keys)
            {
                foreach (string sectionName in ModelCodeCont[blockName].Keys)
                {
                    foreach (var modelCode in ModelCodeCont[blockName][sectionName])
                    {
                        foreach (TypedIdentifier id in modelCode.GetLHSIdentifiers())
                        {
                            if (id.VariableType == VariableType.StateVariable)
                            {
                                identifiers.Add(id);
                            }
                        }
                    }
                }
            }

            return identifiers;
        }

        /// <summary>
        /// Builds a lookup from CPPSymbol to identifier. ToDictionary throws ArgumentException if
        /// two identifiers that the comparer keeps apart share a CPPSymbol.
        /// </summary>
        internal Dictionary<string, TypedIdentifier> GetLhIdCatalog()
        {            
            return ModelCodeCont.SelectMany(block => block.Value, (block, section) => new { block, section })
                                .SelectMany(a => a.section.Value, (a, modelCode) => new { modelCode })
                                .SelectMany(a => a.modelCode.GetLHSIdentifiers(), (a, id) => id)
                                .Distinct(new TypedIdentifierComparer()).ToDictionary(id => id.CPPSymbol, id => id);
        }

		/// <summary>
		/// A fragment is returned only if it is an INamespaceProvider whose Parent is a Connection.
		/// It is added once for each of its identifiers whose Unit is null or empty, so a fragment
		/// with two unitless identifiers appears twice.
		/// </summary>
		internal List<ISortableModelCode> GetModelCodesOfConnectionsWithoutUnits()
		{
			return ModelCodeCont.SelectMany(block => block.Value, (block, section) => new { block, section })
				.SelectMany(a => a.section.Value, (a, modelCode) => new { modelCode })
				.SelectMany(a => a.modelCode.GetLHSIdentifiers(), (a, id) => new { a, id })
				.Select(a => new { a, conn = a.a.modelCode is INamespaceProvider ? ((INamespaceProvider)a.a.modelCode).Parent as Connection : null })
				.Where(a => a.conn != null && String.IsNullOrEmpty(a.a.id.Unit))
				.Select(a => a.a.a.modelCode).ToList();
		}

		internal List<ISortableModelCode> GetAllModelCodes(){
			return ModelCodeCont.SelectMany(block => block.Value, (block, section) => new { block, section })
				.SelectMany(a => a.section.Value, (a, modelCode) => modelCode).ToList();
		}

        /// <summary>
        /// Moves fragments out of LoadBlock setvalues and into dimensions, then retypes
        /// identifiers; the change is made in place, so calling this has lasting effects on the
        /// container.
        /// </summary>
        internal HashSet<TypedIdentifier> GetAllIdentifiersWithReorderedDimensions()
        {
            HashSet<string> arrayDimensionVars = GetDimensionalVariables();

            // reorder loadblock contexts
            string codeLocation = "LoadBlock";
            string setvaluesSection = "setvalues";
            string dimensionsSection = "dimensions";

            List<ISortableModelCode> codes = ModelCodeCont[codeLocation][setvaluesSection];
            // Only ModelCode entries are picked, and only those whose left-hand CPPSymbol names a
            // dimension of some array identifier.
            List<ModelCode> reorderedSetvaluesContext = codes.OfType<ModelCode>().Where(mc => arrayDimensionVars.Contains(mc.LeftHandSide.LeftHandSideIdentifier.CPPSymbol)).ToList();

            List<ISortableModelCode> dimensionsSubsection = ModelCodeCont[codeLocation][dimensionsSection];
            List<string> existingDimensions = dimensionsSubsection.OfType<ModelCode>().Select(mc => mc.LeftHandSide.LeftHandSideIdentifier.CPPSymbol).ToList();

            // A fragment whose symbol is already in dimensions is not added again, but it is still
            // removed from setvalues. The list being looped over is a separate copy, so removing
            // from codes here does not break the loop.
            foreach (var mc in reorderedSetvaluesContext)
            {
                 // add modelcode to dimensions subsection
                if (!existingDimensions.Contains(mc.LeftHandSide.LeftHandSideIdentifier.CPPSymbol))
                {
                    dimensionsSubsection.Add(mc);
                }
                
                // destroy modelcode which is assigned to dimensions and remove it from setvalues
                codes.Remove(mc);
            }

            // change variable types in order to declare dimension variables properly in CppFileContext
            HashSet<TypedIdentifier> allIds = new HashSet<TypedIdentifier>(new TypedIdentifierComparer());

            // Each identifier is retyped before it is collected, and the set uses
            // TypedIdentifierComparer, so the returned set holds the new types.
            foreach (string blockName in ModelCodeCont.Keys)
            {
                foreach (string sectionName in ModelCodeCont[blockName].Keys)
                {
                    foreach (var modelCode in ModelCodeCont[blockName][sectionName])
                    {
                        foreach (TypedIdentifier id in modelCode.GetLHSIdentifiers())
                        {
                            SetIdVariableType(id, arrayDimensionVars);
                            allIds.Add(id);
                        }
                    }
                }
            }

            return allIds;
        }

        /// <summary>
        /// Retypes one identifier. A name found among the dimension variables becomes Dimension.
        /// Otherwise, a StateVariable whose container process unit lacks the "Reactive" attribute
        /// becomes Parameter. Any other identifier, or one with no process unit, is left as it is.
        /// For example, a StateVariable in a unit without "Reactive" becomes Parameter, and one in
        /// a "Reactive" unit stays StateVariable.
        /// </summary>
        private void SetIdVariableType(TypedIdentifier id, HashSet<string> dimensionVars)
        {
            // Matching uses CPPVariableName here, while the reordering above compares CPPSymbol.
            if (dimensionVars.Contains(id.CPPVariableName))
            {
                id.VariableType = VariableType.Dimension;
                return;
            }

            if (id.VariableType != VariableType.StateVariable)
            {
                return;
            }

            ProcessUnit processUnit = id.Parent.GetContainerProcessUnit();

            if (processUnit == null)
            {
                return;
            }

            if (!processUnit.ContainsPUSpecificAttribute("Reactive"))
            {
                id.VariableType = VariableType.Parameter;
            }
        }

        /// <summary>
        /// Collects the ArrayDimensionVariables of every ARRAY identifier in all locations; the set
        /// removes names shared by several arrays.
        /// </summary>
        internal HashSet<string> GetDimensionalVariables()
        {
            HashSet<string> arrayDimensionVars = new HashSet<string>();

            foreach (string blockName in ModelCodeCont.Keys)
            {
                foreach (string sectionName in ModelCodeCont[blockName].Keys)
                {
                    foreach (var modelCode in ModelCodeCont[blockName][sectionName])
                    {
                        foreach (TypedIdentifier id in modelCode.GetLHSIdentifiers())
                        {
                            if (id.ValueType == ValueType.ARRAY)
                            {
                                arrayDimensionVars.UnionWith(id.ArrayDimensionVariables);
                            }
                        }
                    }
                }
            }

            return arrayDimensionVars;
        }

        /// <summary>
        /// Rewrites loop breakers in two passes. Breakers that are not user-defined get an error
        /// equation and an initialization. User-defined breakers that are plain ModelCode are only
        /// moved to LoadBlock initialization.
        /// </summary>
        internal void AddAlgebraicLoopError()
        {
            if (!ModelCodeCont.ContainsKey("AlgebraicLoop"))
            {
                return;
            }

            // no loopbreaker, nothing to do here...
            if (this.IntegratedModel.AlgebraicSolverSettings == null)
            {
                return;
            }

            // list of all loopbreaker idenifiers
            var loopBreakers = this.IntegratedModel.AlgebraicSolverSettings.Where(item => item.Value.UserDefined == false).SelectMany(item => item.Value.LoopBreaker.GetLHSIdentifiers(), (item, lbId) => new { Section = item.Key, Id = lbId }).ToList();
            
            // create an error for all loopbreakers
            foreach (var cb in ModelCodeCont["AlgebraicLoop"].SelectMany(item => item.Value, (item, mc) => new { item, mc }).Where(a => (a.mc is ModelCode || a.mc is ModelCodeBlock || a.mc is CppCode) && loopBreakers.Any(lb => lb.Section == a.item.Key && a.mc.GetLHSIdentifiers().First().CPPVariableName == lb.Id.CPPVariableName)).Select(a => new { Section = a.item.Key, ModelCode = a.mc }).ToList())
            {
                // This check is separate from the if/else below. ModelCode goes to
                // AddErrorModelCode, CppCode is extended in place, and ModelCodeBlock is rewritten
                // entry by entry.
                if (cb.ModelCode is ModelCode)
                {
                    AddErrorModelCode((ModelCode)cb.ModelCode, cb.Section);
                }
                if (cb.ModelCode is CppCode)
                {
                    ExtendCppCodeWithError((CppCode)cb.ModelCode);
                }
                // for its sake...
                else if (cb.ModelCode is ModelCodeBlock)
                {
                    CreateErrorModelCodeRec((ModelCodeBlock)cb.ModelCode, cb.Section);
                }

            }

            // list of all user defined loopbreaker identifiers
            loopBreakers = this.IntegratedModel.AlgebraicSolverSettings.Where(item => item.Value.UserDefined == true).SelectMany(item => item.Value.LoopBreaker.GetLHSIdentifiers(), (item, lbId) => new { Section = item.Key, Id = lbId }).ToList();

            // create a default value given by the loadblock for all the remaining loopbreakers
            foreach (var cb in ModelCodeCont["AlgebraicLoop"].SelectMany(item => item.Value, (item, mc) => new { item, mc }).Where(a => (a.mc is ModelCode || a.mc is ModelCodeBlock || a.mc is CppCode) && loopBreakers.Any(lb => lb.Section == a.item.Key && a.mc.GetLHSIdentifiers().First().CPPVariableName == lb.Id.CPPVariableName)).Select(a => new { Section = a.item.Key, ModelCode = a.mc }).ToList())
            {
                // extract loopbreaker condition
                if (cb.ModelCode is ModelCode)
                {
                    ConvertToInitialization((ModelCode)cb.ModelCode, cb.Section);
                }
            }
        }
        
        /// <summary>
        /// The error fragment must be built before ConvertToInitialization runs, because that call
        /// replaces the right-hand side that the error equation reads. The new fragment then
        /// becomes the section's loop breaker in the solver settings and is added to the same
        /// AlgebraicLoop section.
        /// </summary>
        private void AddErrorModelCode(ModelCode algebraicLoopModelCode, string codeBlockSection)
        {
            // remove identifier from declaration
            ModelCode modelCodeWithError = CreateErrorModelCodeFrom(algebraicLoopModelCode);

            // move to load block as initialization
            this.ConvertToInitialization(algebraicLoopModelCode, codeBlockSection);

            // change informations in this.IntegratedModel.AlgebraicSolverSettings
            this.IntegratedModel.AlgebraicSolverSettings[codeBlockSection].LoopBreaker = modelCodeWithError;

            // add to algebraic ModelCodeCont
            ModelCodeCont["AlgebraicLoop"][codeBlockSection].Add(modelCodeWithError);
        }

        /// <summary>
        /// Builds a new entry list. Each ModelCode is replaced by its error version, and the
        /// original is sent to LoadBlock initialization. For a nested block, the nested entries are
        /// rewritten first and then placed directly into this list, which flattens the nesting.
        /// Entries of other types are not put into the new list.
        /// </summary>
        private void CreateErrorModelCodeRec(ModelCodeBlock algebraicLoopModelCodeBlock, string codeBlockSection)
        {
            List<ISortableModelCode> ModelCodes = new List<ISortableModelCode>();
            foreach (var modelCode in algebraicLoopModelCodeBlock.ModelCodes)
            {
                if (modelCode is ModelCode == false)
                {

                    if (modelCode is ModelCodeBlock)
                    {                        
                        CreateErrorModelCodeRec((ModelCodeBlock)modelCode, codeBlockSection);
                        ModelCodes.AddRange(((ModelCodeBlock)modelCode).ModelCodes);
                    }
                    continue;
                }

                // remove identifier from declaration
                ModelCodes.Add(CreateErrorModelCodeFrom((ModelCode)modelCode));

                // move to load block as initialization
                this.ConvertToInitialization((ModelCode)modelCode, codeBlockSection);
            }

            algebraicLoopModelCodeBlock.ModelCodes = ModelCodes;
        }

        /// <summary>
        /// Makes a residual equation from an assignment. The symbol is extended with "_error", and
        /// the right-hand side is the left side minus the old right side in parentheses. For
        /// example, with CPPLeftHandSide "x" and right-hand side "a*b", the new right-hand side is
        /// "x - (a*b)". Surrounder, rules, namespace, variable type, unit, location and parent are
        /// copied over.
        /// </summary>
        private ModelCode CreateErrorModelCodeFrom(ModelCode modelCode)
        {
            LeftHandSide lhs = modelCode.LeftHandSide;
            return new ModelCode(new LeftHandSide(lhs.LeftHandSideIdentifier.GetExtendedSymbol("_error"), lhs.CodeSurrounder, lhs.Rules, lhs.NamespaceProvider, lhs.LeftHandSideIdentifier.VariableType, lhs.LeftHandSideIdentifier.Unit), string.Format("{0} - ({1})", modelCode.CPPLeftHandSide, modelCode.RightHandSide.RightHandSideString), modelCode.CodeLocation, modelCode.Parent);
        }

        /// <summary>
        /// Changes the given fragment object itself and does not copy it. The object leaves its
        /// AlgebraicLoop section, gets the loop breaker default as its right-hand side, and is
        /// appended to LoadBlock "loopbreakers", which is created the first time it is needed.
        /// </summary>
        private void ConvertToInitialization(ModelCode modelCode, string oldSection)
        {
            // remove from algebraic model code container
            this.ModelCodeCont["AlgebraicLoop"][oldSection].Remove(modelCode);

            // replace rhs by default value
            modelCode.RightHandSide = new RightHandSide("Sumo__LoopBreakerDefault");

            // locate model code into load block initialization
            modelCode.CodeLocation = new CodeLocation("LoadBlock", "loopbreakers");

            if (!ModelCodeCont["LoadBlock"].ContainsKey("loopbreakers"))
            {
                ModelCodeCont["LoadBlock"]["loopbreakers"] = new List<ISortableModelCode>();
            }

            // add to model code container
            this.ModelCodeCont["LoadBlock"]["loopbreakers"].Add(modelCode);
        }

        /// <summary>
        /// For each left-hand identifier, makes a "_prev" variable holding the value before the
        /// code runs and an "_error" variable holding the change. An ARRAY identifier is declared
        /// as pvtarray and any other as pvt.
        /// </summary>
        private void ExtendCppCodeWithError(CppCode cppCode)
        {
            // introduce new variables
            var infos = cppCode.GetLHSIdentifiers().Select(lhs => new { lhs = lhs, ErrorLefthandSideVar = lhs.GetExtendedVariable("_error"), PrevLefthandSideVar = lhs.GetExtendedVariable("_prev") }).ToArray();
            
            // edit cppcode
            if (infos.Length == 0)
            {
                return;
            }

            string splitter = ";\n";
            
            // introduce storing into the beginning of cpp code
            cppCode.Code = cppCode.Code.Insert(1, string.Join(splitter, infos.Select(ei => string.Format(ei.lhs.ValueType == ValueType.ARRAY ? "pvtarray {0} = {1}" : "pvt {0} = {1}", ei.PrevLefthandSideVar, ei.lhs.CPPVariableName))) + splitter);

            // The difference lines are added after the existing code, so they use the values the
            // code has just computed. For the example above, with error variable E, the text added
            // is "E = v - P;\n".
            cppCode.Code = cppCode.Code +
                string.Join(splitter, infos.Select(ei => string.Format("{0} = {1} - {2}", ei.ErrorLefthandSideVar, ei.lhs.CPPVariableName, ei.PrevLefthandSideVar))) + splitter;

            // introduce error ids
            foreach (var info in infos)
            {
                // Renaming the identifiers to their "_error" symbols makes later lookups by
                // left-hand identifier find the error values, not the original variables.
                info.lhs.Symbol = info.lhs.GetExtendedSymbol("_error");
            }
        }
    }
}
