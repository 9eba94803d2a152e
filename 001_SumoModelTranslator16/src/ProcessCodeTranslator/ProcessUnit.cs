/*
 * Loads one process unit from a source workbook, links it into a tree of component units, and
 * turns its parameter and code sheets into expanded, namespaced rows. The constructor splits the
 * sheets into models, attributes, ports, handlings, structure, connections, code and parameters.
 * LoadComponents then builds child units recursively; AddComponent hands each child the parent's
 * attribute and handling defaults and the models listed in the parent's structure rows.
 * Expand(GroupedList...) runs parameters before code, stores the result under a key built from the
 * unit's path, and then recurses into the children. The parameter cache dictionary is shared by
 * reference across the whole tree.
 */
using ProcessCodeLexer;
using ProcessCodeReader;
using ProcessCodeTranslator.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Utl;

namespace ProcessCodeTranslator
{
    public sealed class ProcessUnit
    {
        /// <summary>
        /// Workbook this unit was read from. The second constructor gives it an empty source.
        /// </summary>
        readonly SourceCode sourceCode;
        /// <summary>
        /// Holds the models added through AddModel and is shared with every Expander and
        /// StateVariableCalculator this unit creates.
        /// </summary>
        readonly ExpansionSource modelController = new ExpansionSource();

        /// <summary>
        /// Rows of type Model from the Unit sheet. AddModel consumes them in order, one per added
        /// model.
        /// </summary>
        IList<SumoCode> unitModels;
        IList<SumoCode> unitAttributes;
        IList<SumoCode> unitPorts;
        IList<SumoCode> unitStateVariables;
        /// <summary>
        /// Handling rows grouped by their $info header. AddModel and SetHandlings replace this
        /// list.
        /// </summary>
        GroupedList<SumoCode> unitHandlings;

        /// <summary>
        /// Structure rows with no $type filter value. Each row naming a "Unit name" starts a
        /// component, and rows after it may carry more models for that component.
        /// </summary>
        IList<SumoCode> structure;
        IList<SumoCode> internalConnections;
        IList<SumoCode> externalConnections;

        IList<SumoCode> code;
        IList<SumoCode> parameters;

        /// <summary>
        /// Symbols defined by this unit's expanded parameter and code rows. The set is filled only
        /// by Expand(GroupedList...) and stays empty before that.
        /// </summary>
        HashSet<string> expandedSymbols = new HashSet<string>();

        /// <summary>
        /// Child units, in the order LoadComponents added them. The list is created on first
        /// access.
        /// </summary>
        readonly Lazy<List<ProcessUnit>> components = new Lazy<List<ProcessUnit>>();

        /// <summary>
        /// Maps a model name to its parameter symbols. The same instance is passed to every
        /// component, so all units in the tree read one cache.
        /// </summary>
        readonly Dictionary<string, HashSet<string>> parameterCache;
        private readonly ISumoLogger logger;

        /// <summary>
        /// Partitions the sheets of a workbook into the unit's row lists. A single filter object is
        /// reused, with only $type changed between queries.
        /// </summary>
        public ProcessUnit(SourceCode source, Dictionary<string, HashSet<string>> parameterCache, ISumoLogger logger)
        {
            sourceCode = source;
            this.parameterCache = parameterCache;
            this.logger = logger;

            CodeQueryFilter ruleDefinition = new CodeQueryFilter();
            ruleDefinition.SetProperty("$type", "Model");
            unitModels = sourceCode.GetFilteredCode("Unit", ruleDefinition);

            ruleDefinition.SetProperty("$type", "Attribute");
            unitAttributes = sourceCode.GetTaggedCode("Unit", ruleDefinition);

            ruleDefinition.SetProperty("$type", "AttributeGroup");
            // Attribute groups are grouped by $name. After the sheet checks, each group's rows are
            // appended after the single attributes, group by group.
            GroupedList<SumoCode> attributeGroups = sourceCode.GetGroupedCode("Unit", "$name", ruleDefinition);
            if (attributeGroups.GroupCount > 0)
            {
                UnitSheetChecks.CheckAttributeGroup(attributeGroups);
                foreach (string group in attributeGroups.GroupNames)
                {
                    ((List<SumoCode>)unitAttributes).AddRange(attributeGroups.GetRange(group));
                }
            }

            ruleDefinition.SetProperty("$type", "Port");
            unitPorts = sourceCode.GetFilteredCode("Unit", ruleDefinition);

            ruleDefinition.SetProperty("$type", "Internal connection");
            internalConnections = sourceCode.GetFilteredCode("Structure", ruleDefinition);

            ruleDefinition.SetProperty("$type", "External connection");
            externalConnections = sourceCode.GetFilteredCode("Structure", ruleDefinition);

            ruleDefinition.SetProperty("$type", "Handling");
            unitHandlings = sourceCode.GetGroupedCode("Unit", "$info", ruleDefinition);

            // A null $type filter selects the structure rows that feed GetComponentNames and
            // GetComponentModelCodes.
            ruleDefinition.SetProperty("$type", null);
            structure = sourceCode.GetFilteredCode("Structure", ruleDefinition);

            // Fresh filters are used for the Code and Parameters sheets, and these queries use the
            // NotEqual comparison against a null property value.
            ruleDefinition = new CodeQueryFilter();
            ruleDefinition.SetProperty("$info", null);
            code = sourceCode.GetTaggedCode("Code", ruleDefinition, SourceCodeExtension.NotEqual);

            ruleDefinition = new CodeQueryFilter();
            ruleDefinition.SetProperty("$name", null);
            parameters = sourceCode.GetTaggedCode("Parameters", ruleDefinition, SourceCodeExtension.NotEqual);

            // Reuses the $name filter from the Parameters query for the Components sheet; those
            // rows become the state variables.
            unitStateVariables = sourceCode.GetTaggedCode("Components", ruleDefinition, SourceCodeExtension.NotEqual);
        }

        /// <summary>
        /// Builds an empty unit whose lists are all List instances, so the Set and Add methods can
        /// fill it later.
        /// </summary>
        public ProcessUnit(Dictionary<string, HashSet<string>> parameterCache, ISumoLogger logger)
        {
            sourceCode = new SourceCode("");
            this.parameterCache = parameterCache;
            this.logger = logger;

            unitModels = new List<SumoCode>();
            unitAttributes = new List<SumoCode>();
            unitStateVariables = new List<SumoCode>();
            unitPorts = new List<SumoCode>();
            internalConnections = new List<SumoCode>();
            externalConnections = new List<SumoCode>();
            unitHandlings = new GroupedList<SumoCode>();
            structure = new List<SumoCode>();
            code = new List<SumoCode>();
            parameters = new List<SumoCode>();
        }

        public ProcessUnit Parent { get; private set; }

        /// <summary>
        /// Columns the decorator processes on expanded rows, passed to every ExecuteOn call in
        /// Expand.
        /// </summary>
        static string[] ExpandableColumns = new string[] { "Symbol", "Expression", "Condition", "Inputs", "Outputs", "Default" };

        /// <summary>
        /// Both counters are summed over the subtree. Expand adds the controller's hits and then
        /// each component's totals after that component has expanded.
        /// </summary>
        public int LexerCacheHits { get; private set; }
        public int SymbolCacheHits { get; private set; }

        public override string ToString()
        {
            return Messages.ProcessUnit + ": " + Name;
        }

        public string Name { get; set; }

        public string FileName { get { return sourceCode.FileName; } }

        /// <summary>
        /// Returns an empty string until a model has been added. IsModelParameter uses this name
        /// when no model name is given.
        /// </summary>
        public string DefaultModelName { get { return modelController.Count == 0 ? "" : modelController.Get().Name; } }

        /// <summary>
        /// Returns all model names
        /// </summary>
        public ISet<string> ModelNames { get { return new HashSet<string>(modelController.ModelNames); } }

        /// <summary>
        /// Returns a new list, so adding or removing items does not change the unit. The rows
        /// themselves are shared.
        /// </summary>
        public IList<SumoCode> GetAttributes()
        {
            return unitAttributes.ToList();
        }

        /// <summary>
        /// Rebuilds the grouped handlings into a new GroupedList, keeping group names and row
        /// order. The SumoCode rows are the same instances.
        /// </summary>
        public GroupedList<SumoCode> GetHandlings()
        {
            GroupedList<SumoCode> handlings = new GroupedList<SumoCode>();
            foreach (string handlingArea in unitHandlings.GroupNames)
            {
                handlings.AddRange(handlingArea, unitHandlings.GetRange(handlingArea));
            }
            return handlings;
        }

        /// <summary>
        /// Expands record rules in datasheet code sections
        /// </summary>
        public void Expand(string sheetName, List<SumoCode> accumulator, IPreProcess preprocessor)
        {
            // Each call creates its own calculator and expander, so no expansion state carries
            // over between sheets.
            StateVariableCalculator stateVariableCalculator = new StateVariableCalculator(unitStateVariables, modelController);
            Expander expander = new Expander(modelController, stateVariableCalculator, preprocessor);
            CodeQueryFilter ruleDefinition = new CodeQueryFilter();
            ruleDefinition.SetProperty("$name", null);
            // Selects the rows of the named sheet with the NotEqual comparison on $name against
            // null, in the same way the constructor reads Parameters.
            IList<SumoCode> results = sourceCode.GetTaggedCode(sheetName, ruleDefinition, SourceCodeExtension.NotEqual);
            try
            {
                // Regular rows go first and deferred rows second. The state variable calculation
                // runs only after both have filled the accumulator.
                expander.ExpandCodeLines(preprocessor, results, sheetName, accumulator, unitAttributes, unitHandlings);
                expander.ExpandDeferred(accumulator, unitAttributes, unitHandlings);

                stateVariableCalculator.Execute();

                EventAggregator.Instance.Publish(new ExpansionEvent { SheetName = sheetName, Expandable = this, Expansion = accumulator });
            }
            catch (GUIFriendlyException ex)
            {
                ex.Data[ExDataKey.ProcessUnit] = Name;
                throw;
            }
            catch (Exception ex)
            {
                throw new GUIFriendlyException(ex.Message, "@ERROR_SMT_EXPANDPROCESSUNIT", ExceptionSource.Sumo, ex)
                {
                    Data = { [ExDataKey.ProcessUnit] = Name, [ExDataKey.ExceptionMessage] = ex.Message }
                };
            }
        }

        /// <summary>
        /// Same steps as Expand(sheetName...), but it works on the Code rows held by the unit,
        /// which SetCode or AddCode may have replaced. The sheet name "Code" is attached to errors.
        /// </summary>
        public void ExpandCode(List<SumoCode> accumulator, IPreProcess preprocessor)
        {
            StateVariableCalculator stateVariableCalculator = new StateVariableCalculator(unitStateVariables, modelController);
            Expander expander = new Expander(modelController, stateVariableCalculator, preprocessor);
            try
            {
                expander.ExpandCodeLines(preprocessor, code, "Code", accumulator, unitAttributes, unitHandlings);
                expander.ExpandDeferred(accumulator, unitAttributes, unitHandlings);

                stateVariableCalculator.Execute();

                EventAggregator.Instance.Publish(new ExpansionEvent { SheetName = "Code", Expandable = this, Expansion = accumulator });
            }
            catch (GUIFriendlyException ex)
            {
                ex.Data[ExDataKey.ProcessUnit] = Name;
                ex.Data[ExDataKey.Sheet] = "Code";
                throw;
            }
            catch (Exception ex)
            {
                throw new GUIFriendlyException(ex.Message, "@ERROR_SMT_EXPANDPROCESSUNIT", ExceptionSource.Sumo, ex)
                {
                    Data = { [ExDataKey.ProcessUnit] = Name, [ExDataKey.Sheet] = "Code" }
                };
            }
        }

        public void ExpandParameters(List<SumoCode> accumulator, IPreProcess preprocessor)
        {
            // Parameters get no state variable calculator, so no state variable step runs for this
            // sheet.
            Expander expander = new Expander(modelController, null,  preprocessor);
            try 
            {
                expander.ExpandCodeLines(preprocessor, parameters, "Parameters", accumulator, unitAttributes, unitHandlings);
                expander.ExpandDeferred(accumulator, unitAttributes, unitHandlings);

                EventAggregator.Instance.Publish(new ExpansionEvent { SheetName = "Parameters", Expandable = this, Expansion = accumulator });
            }
            catch (GUIFriendlyException ex)
            {
                ex.Data[ExDataKey.ProcessUnit] = Name;
                ex.Data[ExDataKey.Sheet] = "Parameters";
                throw;
            }
            catch (Exception ex)
            {
                throw new GUIFriendlyException(ex.Message, "@ERROR_SMT_EXPANDPROCESSUNIT", ExceptionSource.Sumo, ex)
                {
                    Data = { [ExDataKey.Sheet] = "Parameters", [ExDataKey.ProcessUnit] = Name, [ExDataKey.ExceptionMessage] = ex.Message }
                };
            }
        }

        /// <summary>
        /// Full expansion of this unit, then its subtree. Parameters are expanded and decorated
        /// first, then code, and each phase's timings are logged. The decorated code rows come
        /// first and the parameter rows after them; together they are stored in the shared cache
        /// under CreateKey(), and every component is expanded in turn with the same cache.
        /// </summary>
        public void Expand(GroupedList<SumoCode> expansionCache, IPreProcess preprocessor, Decorator decorator)
        {
            Stopwatch stopwatch = new Stopwatch();
            logger.LogInfo("PCT", "Expanding process unit: " + this.Name);
            stopwatch.Start();

            List<SumoCode> parameterExpansion = new List<SumoCode>();
            ExpandParameters(parameterExpansion, preprocessor);

            stopwatch.Stop();
            string logString = "Parameters, exp: " + stopwatch.ElapsedMilliseconds;
            stopwatch.Restart();

            // Resets the symbol set to the parameter symbols. Code symbols are added after code
            // expansion, so ExpandedSymbolsContains reflects both sections only once this method
            // has run.
            expandedSymbols = new HashSet<string>(parameterExpansion.Select(p => p.GetProperty("Symbol")));
            HashSet<string> parameterExpansionDimensionSymbols = ToDimensionSymbols(parameterExpansion);

            // Marks each parameter symbol as array or scalar. Array rows must use a dimension
            // declared in the parameter expansion itself.
            Dictionary<string, bool> paramExpansionTagCache = ToArrayTagDictionary(parameterExpansion, parameterExpansionDimensionSymbols, "Parameters");

            // Stays empty if ExecuteOn throws. A user-facing error is tagged with the sheet name
            // and rethrown, so the empty value is not used.
            IList<SumoCode> expandedParameters = Empty<SumoCode>.Elements;
            try
            {
                expandedParameters = decorator.ExecuteOn(parameterExpansion, this, paramExpansionTagCache, ExpandableColumns);
            }
            catch (GUIFriendlyException ex)
            {
                ex.Data[ExDataKey.Sheet] = "Parameters";
                throw;
            }
            EventAggregator.Instance.Publish(new NamespacingEvent { SheetName = "Parameters", Expandable = this, Expansion = expandedParameters });

            stopwatch.Stop();
            logString += "ms NS: " + stopwatch.ElapsedMilliseconds + "ms";
            logger.LogInfo("PCT", logString);
            stopwatch.Restart();

            List<SumoCode> codeSectionExpansion = new List<SumoCode>();
            ExpandCode(codeSectionExpansion, preprocessor);

            stopwatch.Stop();

            logString = "Code, exp: " + stopwatch.ElapsedMilliseconds;
            stopwatch.Restart();

            expandedSymbols.UnionWith(codeSectionExpansion.Select(c => c.GetProperty("Symbol")));
            HashSet<string> codeSectionDimensionSymbols = ToDimensionSymbols(codeSectionExpansion);
            //required, as local dimensions can be used in parameters, or in global dimensions (one section was expanded before the other).
            IEnumerable<string> dimensionSymbolLookup = parameterExpansionDimensionSymbols.Union(codeSectionDimensionSymbols);

            // Array rows in code may reference dimensions from either section. The code flags are
            // then merged with the parameter flags from the first pass.
            Dictionary<string, bool> codeSectionArrayTagCache = ToArrayTagDictionary(codeSectionExpansion, dimensionSymbolLookup, "Code")
                                                                .MergeLeft(paramExpansionTagCache);

            IList<SumoCode> expandedCodeLines = Empty<SumoCode>.Elements;
            try
            {
                expandedCodeLines = decorator.ExecuteOn(codeSectionExpansion, this, codeSectionArrayTagCache, ExpandableColumns);
            }
            catch (GUIFriendlyException ex)
            {
                ex.Data[ExDataKey.Sheet] = "Code";
                throw;
            }

            EventAggregator.Instance.Publish(new NamespacingEvent { SheetName = "Code", Expandable = this, Expansion = expandedCodeLines });

            stopwatch.Stop();
            logString += "ms NS: " + stopwatch.ElapsedMilliseconds + "ms";
            logger.LogInfo("PCT", logString);

            // Records the controller's cache hits before any component expands, so each unit's own
            // hits are counted once.
            LexerCacheHits += modelController.CacheHits;

            // The key is built from the unit's path. For example, unit "Pump" under "Line" under
            // root "Plant" is stored as "Plant__Line__Pump".
            List<SumoCode> expansion = new List<SumoCode>(expandedCodeLines);
            expansion.AddRange(expandedParameters);

            expansionCache.AddRange(CreateKey(), expansion);

            EventAggregator.Instance.Publish(new FullExpansionEvent { Expandable = this, Expansion = expansion });

            // Children are expanded depth-first, after the parent's own entry is in the cache.
            // Their counter totals are added to this unit's counters.
            foreach (ProcessUnit component in components.Value)
            {
                component.Expand(expansionCache, preprocessor, decorator);
                this.LexerCacheHits += component.LexerCacheHits;
                this.SymbolCacheHits += component.SymbolCacheHits;
            }
        }

        /// <summary>
        /// Builds the component tree depth-first, following the structure rows of each unit.
        /// </summary>
        internal void LoadComponents(ProcessCode project, Configuration config)
        {
            foreach (Tuple<string, string> componentName in GetComponentNames())
            {
                // Item2 is the component's file name, resolved in the "Process units" folder of
                // the configuration. Item1 becomes the component's Name.
                string componentSourceCodeFile = config.GetFullFileName("Process units", componentName.Item2);
                if (componentSourceCodeFile == null)
                {
                    throw new GUIFriendlyException(Messages.FileError, "@ERROR_SMT_FILEERROR", ExceptionSource.ProcessCode)
                    {
                        Data = { [ExDataKey.ProcessUnit] = this.Name, [ExDataKey.File] = componentName.Item2 }
                    };
                }

                ProcessUnit component;
                try
                {
                    component = new ProcessUnit(project.GetSourceCode(componentSourceCodeFile), this.parameterCache, logger) { Name = componentName.Item1 };
                }
                catch (GUIFriendlyException ex)
                {
                    // The path is recorded with ".." separators, for example "Plant..Line..Pump",
                    // so the error shows where in the tree the load failed.
                    IList<ProcessUnit> parents = GetParents();
                    parents.Add(this);
                    string hierarchy = string.Join("..", parents.Select(p => p.Name));
                    ex.Data.Add(ExDataKey.ProcessUnit, hierarchy + ".." + componentName.Item1);
                    throw;
                }
                
                // AddComponent must run before the recursive call. It sets Parent and the
                // inherited models, which the child's own components and error paths rely on.
                AddComponent(component);
                component.LoadComponents(project, config);
            }
        }

        /// <summary>
        /// Searches this unit, then each child subtree in order, and returns the first unit whose
        /// Name matches, or null.
        /// </summary>
        internal ProcessUnit FindProcessUnit(string name)
        {
            if (this.Name == name)
            {
                return this;
            }

            foreach (ProcessUnit component in components.Value)
            {
                ProcessUnit result = component.FindProcessUnit(name);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        internal bool ExpandedSymbolsContains(string symbol)
        {
            return expandedSymbols.Contains(symbol);
        }

        /// <summary>
        /// Looks only at direct children, unlike FindProcessUnit.
        /// </summary>
        internal ProcessUnit FindProcessUnitLocal(string name)
        {
            return components.Value.FirstOrDefault(pu => pu.Name == name);
        }

        /// <summary>
        /// Checks only this unit's internal connection symbols and returns this unit or null.
        /// </summary>
        internal ProcessUnit FindInternalConnectionLocal(string name)
        {
            return internalConnections.Any(c => c.GetProperty("Symbol") == name) ? this : null;
        }

        /// <summary>
        /// Returns the first unit in a depth-first search whose internal connections contain the
        /// symbol, starting with this unit.
        /// </summary>
        internal ProcessUnit FindInternalConnection(string name)
        {
            if (internalConnections.FirstOrDefault(c => c.GetProperty("Symbol") == name) != null)
            {
                return this;
            }

            foreach (ProcessUnit component in components.Value)
            {
                ProcessUnit result = component.FindInternalConnection(name);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// An empty or null model name falls back to the default model. An unknown model name
        /// returns false, not an error.
        /// </summary>
        internal bool IsModelParameter(string modelName, string symbol)
        {
            if (string.IsNullOrEmpty(modelName))
            {
                modelName = DefaultModelName;
            }
            return parameterCache.ContainsKey(modelName) && parameterCache[modelName].Contains(symbol);
        }

        /// <summary>
        /// The nth call pairs the nth Model row with the given model. With two Model rows, a third
        /// call finds codeIndex 2 and throws the model count error with that count.
        /// </summary>
        public void AddModel(SourceCode model)
        {
            int codeIndex = modelController.Count;
            if (codeIndex >= unitModels.Count)
            {
                throw new GUIFriendlyException(Messages.ModelCountError, "@ERROR_SMT_MODELCOUNTERROR", ExceptionSource.ProcessCode)
                {
                    Data = { [ExDataKey.Count] = codeIndex, [ExDataKey.ProcessUnit] = this.FileName }
                };
            }

            SumoCode unitModel = unitModels[codeIndex];
            ValidateModel(unitModel, model.Name);
            string unitModelSymbol = unitModel.GetProperty("Symbol");
            // The model is registered under the row's Symbol, not under its own Name. This is the
            // key later passed to Get and GetStateVariables.
            modelController.Add(unitModelSymbol, model);

            // Handlings are expanded again with every model added so far, so handling rows that
            // refer to the new model take effect.
            unitHandlings = ExpandHandlings(model);
        }

        /// <summary>
        /// Expands each handling group on its own accumulator, so rows keep their group. No
        /// attributes or handlings are passed in, and the model's preprocessor is used.
        /// </summary>
        private GroupedList<SumoCode> ExpandHandlings(SourceCode model)
        {
            GroupedList<SumoCode> handlings = new GroupedList<SumoCode>();
            Expander expander = new Expander(modelController);

            foreach (string handlingArea in unitHandlings.GroupNames)
            {
                List<SumoCode> accumulator = new List<SumoCode>();
                expander.ExpandCodeLines(model.PreProcessor, unitHandlings.GetRange(handlingArea), "Unit", accumulator, null, null);
                handlings.AddRange(handlingArea, accumulator);
            }

            return handlings;
        }

        /// <summary>
        /// A Model row with no "Valid" list accepts any model. Otherwise the model name must appear
        /// among the normalized valid names.
        /// </summary>
        private void ValidateModel(SumoCode unitModel, string modelNameToValidate)
        {
            IEnumerable<string> validModelNames = GetValidModelNames(unitModel);
            if (!validModelNames.Any())
            {
                return;
            }

            if (validModelNames.Contains(modelNameToValidate))
            {
                return;
            }

            throw new GUIFriendlyException(Messages.ModelInvalid, "@ERROR_SMT_MODELINVALID", ExceptionSource.ProcessCode)
            {
                Data = { [ExDataKey.Model] = modelNameToValidate, [ExDataKey.CodeAlternative] = string.Join(','.ToString(), validModelNames), [ExDataKey.ProcessUnit] = Name }
            };
        }

        private IEnumerable<string> GetValidModelNames(SumoCode unitModel)
        {
            string validModelNames = unitModel.GetProperty("Valid");
            if (string.IsNullOrEmpty(validModelNames))
            {
                return Enumerable.Empty<string>();
            }

            // For example, "Model A; B" becomes "Model_A" and "B". Entries are trimmed and inner
            // spaces become underscores.
            return validModelNames.Split(';').Select(mn => mn.Trim().Replace(" ", "_")).ToList();
        }

        /// <summary>
        /// Checks whether the given source is the name of one of the models of this process unit.
        /// If this is the case, the model source's name willbe returned, else null.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public string ToModelName(string source)
        {
            // A registered model is looked up first and its name returned. Otherwise the source
            // counts only if it matches a normalized valid name of a Model row, and is returned as
            // given.
            SourceCode model = modelController.Get(source);
            if (model != null)
            {
                return model.Name;
            }
            bool valid = unitModels.SelectMany(um => GetValidModelNames(um),(um,name)=> name).Contains(source);
            if (!valid)
            {
                return null;
            }
            return source;
        }

        /// <summary>
        /// The check runs on this unit's own attributes even when source is null. Rows in source
        /// then give their "Default" values to attributes with the same Symbol.
        /// </summary>
        public void SetAttributes(IEnumerable<SumoCode> source)
        {
            try
            {
                UnitSheetChecks.CheckDefaultProperty(unitAttributes);
            }
            catch (GUIFriendlyException ex)
            {
                ex.Data.Add(Messages.ProcessUnit, Name);
                throw;
            }

            if (source == null)
            {
                return;
            }

            Substitution.MatchPropertyBySymbol(source, unitAttributes, "Default");
        }

        public void SetModels(IEnumerable<SumoCode> source)
        {
            if (source == null)
            {
                return;
            }

            // Replaces the rows that AddModel indexes into, so it must be called before models are
            // added for it to take effect.
            unitModels = source.ToList();
        }

        /// <summary>
        /// The default check runs on the current handlings first. Both sides then have their groups
        /// renamed by model id, so the group names match before Default values are copied by
        /// symbol.
        /// </summary>
        public void SetHandlings(GroupedList<SumoCode> source)
        {
            try
            {
                UnitSheetChecks.CheckDefaultProperty(unitHandlings);
            }
            catch (GUIFriendlyException ex)
            {
                ex.Data[ExDataKey.ProcessUnit] = Name;
                throw;
            }

            if (source == null)
            {
                return;
            }

            unitHandlings = modelController.RenameModelIdGroups(unitHandlings);
            source = modelController.RenameModelIdGroups(source);

            Substitution.MatchGroupedPropertyBySymbol(source, unitHandlings, "Default");
        }

        /// <summary>
        /// The Set methods copy the incoming rows into new lists, so later changes to the source
        /// sequence do not reach the unit.
        /// </summary>
        public void SetPorts(IEnumerable<SumoCode> source)
        {
            unitPorts = source.ToList();
        }

        public void SetStructure(IEnumerable<SumoCode> source)
        {
            structure = source.ToList();
        }

        public void SetInternalConnections(IEnumerable<SumoCode> source)
        {
            internalConnections = source.ToList();
        }

        public void SetExternalConnections(IEnumerable<SumoCode> source)
        {
            externalConnections = source.ToList();
        }

        public void SetCode(IEnumerable<SumoCode> source)
        {
            code = source.ToList();
        }

        /// <summary>
        /// Relies on code being a List&lt;SumoCode&gt;. Both constructors and SetCode provide one.
        /// </summary>
        public void AddCode(IEnumerable<SumoCode> source)
        {
            ((List<SumoCode>)code).AddRange(source);
        }

        public void SetParameters(IEnumerable<SumoCode> source)
        {
            parameters = source.ToList();
        }

        public void AddParameters(IEnumerable<SumoCode> source)
        {
            ((List<SumoCode>)parameters).AddRange(source);
        }

        /// <summary>
        /// Each structure row with a "Unit name" gives a pair of (unit name, "Unit component"
        /// file). Rows without a unit name are continuation rows and are skipped.
        /// </summary>
        public IList<Tuple<string, string>> GetComponentNames()
        {
            return structure.Select(c => new { Code = c, UnitName = c.GetProperty("Unit name") })
                            .Select(a => new { Unit = a, ComponentName = a.Code.GetProperty("Unit component") })
                            .Where(a => a.Unit.UnitName != null)
                            .Select(a => Tuple.Create(a.Unit.UnitName, a.ComponentName))
                            .ToList();
        }

        /// <summary>
        /// Walks up the Parent chain and reverses it, so the root comes first. For R→A→B, B returns
        /// [R, A] and R returns an empty list.
        /// </summary>
        public IList<ProcessUnit> GetParents()
        {
            List<ProcessUnit> result = new List<ProcessUnit>();
            for (ProcessUnit parent = this; parent.Parent != null; parent = parent.Parent)
            {
                result.Add(parent.Parent);
            }
            result.Reverse();
            return result;
        }

        /// <summary>
        /// Returns the top of the chain. On the root itself there are no parents, so the result is
        /// null.
        /// </summary>
        public ProcessUnit GetRoot()
        {
            return GetParents().FirstOrDefault();
        }

        public SumoCode GetPort(string portName)
        {
            return unitPorts.FirstOrDefault(p => p.GetProperty("Symbol") == portName);
        }

        /// <summary>
        /// Returns the first structure row for the component, plus the continuation rows after it.
        /// For rows [Pump, (no unit), (no unit), Valve], "Pump" yields its own row and the two
        /// continuation rows.
        /// </summary>
        public IList<SumoCode> GetComponentModelCodes(string puName)
        {
            List<SumoCode> componentModels = new List<SumoCode>();
            for (int i = 0; i < structure.Count; i++)
            {
                string foundPuName = structure[i].GetProperty("Unit name");
                if (puName != foundPuName)
                {
                    continue;
                }
                componentModels.Add(structure[i]);
                foundPuName = null;
                // Stops at a row with a non-blank $type, or after a row whose "Unit name" is not
                // null. A row whose unit name is empty is still added before the scan ends.
                for (int j = i + 1; j < structure.Count && foundPuName == null; j++)
                {
                    if (!string.IsNullOrWhiteSpace(structure[j].GetProperty("$type")))
                    {
                        break;
                    }

                    foundPuName = structure[j].GetProperty("Unit name");
                    if (string.IsNullOrEmpty(foundPuName))
                    {
                        componentModels.Add(structure[j]);
                    }
                }
                break;
            }
            return componentModels;
        }

        /// <summary>
        /// The port is qualified as "Name..port", for example "Pump..out", and the parent's
        /// internal connections are searched for it. The result pairs the connection Symbol with
        /// its "To" end. Parent must be set.
        /// </summary>
        public Tuple<string, string> FetchInternalConnectionByFrom(string portName)
        {
            string fromValue = Name + ".." + portName;
            SumoCode connection = Parent.internalConnections.FirstOrDefault(c => c.GetProperty("From") == fromValue);
            if (connection != null)
            {
                return Tuple.Create(connection.GetProperty("Symbol"), connection.GetProperty("To"));
            }
            return null;
        }

        public Tuple<string, string> FetchExternalConnectionByFrom(string portName)
        {
            string fromValue = Name + ".." + portName;
            SumoCode connection = Parent.externalConnections.FirstOrDefault(c => c.GetProperty("From") == fromValue);
            if (connection != null)
            {
                return Tuple.Create(connection.GetProperty("Symbol"), connection.GetProperty("To"));
            }
            return null;
        }

        /// <summary>
        /// Same as the From lookup, but it matches the "To" column and returns the "From" end.
        /// </summary>
        public Tuple<string, string> FetchInternalConnectionByTo(string portName)
        {
            string toValue = Name + ".." + portName;
            SumoCode connection = Parent.internalConnections.FirstOrDefault(c => c.GetProperty("To") == toValue);
            if (connection != null)
            {
                return Tuple.Create(connection.GetProperty("Symbol"), connection.GetProperty("From"));
            }
            return null;
        }

        public Tuple<string, string> FetchExternalConnectionByTo(string portName)
        {
            string toValue = Name + ".." + portName;
            SumoCode connection = Parent.externalConnections.FirstOrDefault(c => c.GetProperty("To") == toValue);
            if (connection != null)
            {
                return Tuple.Create(connection.GetProperty("Symbol"), connection.GetProperty("From"));
            }
            return null;
        }

        public string CreateKey()
        {
            List<string> parents = GetParents().Select(p => p.Name).ToList();
            parents.Add(Name);
            return string.Join("__", parents);
        }

        /// <summary>
        /// Attaches a child, gives it this unit's attributes and handlings as defaults, then adds
        /// the models named in its structure rows and applies per-model overrides from those rows.
        /// </summary>
        void AddComponent(ProcessUnit pu)
        {
            pu.Parent = this;
            components.Value.Add(pu);
            pu.SetAttributes(unitAttributes);
            pu.SetHandlings(unitHandlings);

            // The attribute names are read after the inherited defaults are applied, and from the
            // child's own attribute rows.
            ISet<string> attributeSymbols = pu.GetAttributeNames();

            foreach (SumoCode puModel in GetComponentModelCodes(pu.Name))
            {
                string modelName = puModel.GetProperty("Models");

                try
                {
                    // State variable names come from the parent's copy of the model. The child
                    // then gets the same model object as its next model.
                    ISet<string> stateVarSymbols = modelController.GetStateVariables(modelName);
                    pu.AddModel(modelController.Get(modelName));

                    List<SumoCode> moveToAttributes = new List<SumoCode>();
                    GroupedList<SumoCode> moveToHandlings = new GroupedList<SumoCode>();
                    // Every non-empty cell in the model row is treated as a default value for the
                    // symbol named by its column. One symbol can become both an attribute default
                    // and a handling.
                    foreach (string symbol in puModel.PropertyNames)
                    {
                        string defaultValue = puModel.GetProperty(symbol);
                        if (string.IsNullOrEmpty(defaultValue))
                        {
                            continue;
                        }

                        if (attributeSymbols.Contains(symbol))
                        {
                            SumoCode attribute = new SumoCode();
                            attribute.SetProperty("Symbol", symbol);
                            attribute.SetProperty("Default", defaultValue);
                            moveToAttributes.Add(attribute);
                        }

                        if (stateVarSymbols.Contains(symbol))
                        {
                            SumoCode mapping = new SumoCode();
                            mapping.SetProperty("Symbol", symbol);
                            mapping.SetProperty("Default", defaultValue);
                            // State variable defaults go into a handling group named after the
                            // model, for example "Scope(m1)", which SetHandlings then matches
                            // against the child's handlings.
                            string header = "Scope(" + modelName + ")";
                            mapping.SetProperty("$info", header);
                            moveToHandlings.Add(header, mapping);
                        }
                    }

                    // These overrides are applied after AddModel, so they are matched against
                    // handlings already expanded with the new model.
                    pu.SetAttributes(moveToAttributes);
                    pu.SetHandlings(moveToHandlings);
                }
                catch (GUIFriendlyException ex)
                {
                    ex.Data[ExDataKey.ParentProcessUnit] = FileName;
                    throw;
                }
            }
        }

        ISet<string> GetAttributeNames()
        {
            return new HashSet<string>(unitAttributes.Select(codeLine => codeLine.GetProperty("Symbol")));
        }

        /// <summary>
        /// Maps each symbol to whether it is an array. Array rows without a Symbol fall back to
        /// Inputs, then Outputs. An array row's first array rule must name a known dimension.
        /// </summary>
        Dictionary<string, bool> ToArrayTagDictionary(List<SumoCode> lst, IEnumerable<string> dimensionSymbolLookup, string sheetName)
        {
            Dictionary<string, bool> flagLookup = new Dictionary<string, bool>();
            foreach (SumoCode l in lst)
            {
                string varName = l.GetProperty("Symbol");
                bool isArray = !string.IsNullOrEmpty(l.GetProperty("$[]"));
                if (isArray)
                {
                    if (string.IsNullOrEmpty(varName))
                    {
                        varName = l.GetProperty("Inputs");
                    }
                    if (string.IsNullOrEmpty(varName))
                    {
                        varName = l.GetProperty("Outputs");
                    }
                    Rule rule = new Rule(l.GetProperty("Rule"), null, null);
                    string dimensionSymbol = rule.PeekFirstArrayRule().Trim(ProcessCodeLexer.Constants.Expansion.ArrayNotationChars);
                    if (!dimensionSymbolLookup.Contains(dimensionSymbol))
                    {
                        throw new GUIFriendlyException(Messages.DimensionNotFound, "@ERROR_SMT_DIMENSIONNOTFOUND", ExceptionSource.ProcessCode)
                        {
                            Data = { [ExDataKey.Row] = l.GetProperty("$row"), [ExDataKey.ProcessUnit] = Name, [ExDataKey.Sheet] = sheetName }
                        };
                    }
                }
                if (string.IsNullOrEmpty(varName))
                {
                    continue;
                }

                // Repeating a symbol with the same kind is allowed. Declaring "x" as a scalar and
                // then as an array throws the duplicate error for the second row.
                if (flagLookup.ContainsKey(varName) && flagLookup[varName] != isArray)
                {
                    throw new GUIFriendlyException(Messages.Duplicate, "@ERROR_SMT_DUPLICATE", ExceptionSource.ProcessCode)
                    {
                        Data = { [ExDataKey.Row] = l.GetProperty("$row"), [ExDataKey.Symbol] = varName, [ExDataKey.Code] = l.GetProperty("Expression"), [ExDataKey.ProcessUnit] = Name, [ExDataKey.Sheet] = sheetName }
                    };
                }
                flagLookup[varName] = isArray;
            }
            return flagLookup;
        }

        /// <summary>
        /// Collects the Symbol of each row whose $varType is "dim". A missing symbol is stored as
        /// an empty string.
        /// </summary>
        HashSet<string> ToDimensionSymbols(IEnumerable<SumoCode> codeLines)
        {
            return new HashSet<string>(codeLines.Where(cl => cl.GetProperty("$varType") == "dim").Select(cl => cl.GetProperty("Symbol") ?? ""));
        }
    }
}
