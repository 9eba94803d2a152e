namespace ProcessCodeTranslator
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using ProcessCodeLexer;
    using ProcessCodeReader;
    using SumoModelTranslator16;
    using SumoModelTranslator16.Interfaces;
    using Utl;
    using DependencyCache = System.Collections.Generic.Dictionary<string, System.Collections.Generic.HashSet<string>>;

    /// <summary>
    /// The main class of process code module. Encapsulates configuration
    /// and provides methods to parse all project files for code.
    /// </summary>
    public sealed class Translator : ITranslateProcessCode
    {
        #region fields and props
        /// <summary>
        /// We need Excel sheet file paths.
        /// </summary>
        private readonly Configuration config = new Configuration();

        private readonly DependencyCache parameterCache =
            new DependencyCache();

        private readonly ISumoLogger logger;
        private ProcessCode project;

        /// <summary>
        /// Session model cache.
        /// </summary>
        private ExpansionSource modelController = new ExpansionSource();

        private Decorator decorator;

        private SourceCode systemCode;

        private SourceCode plantInstance;

        private IPreProcess preproc = new DefaultPreProcessor();

        private IList<SumoCode> plantInstanceAttributes = Empty<SumoCode>.Elements;

        private GroupedList<SumoCode> plantInstanceHandlings = new GroupedList<SumoCode>();

        private ProcessUnit root;

        /// <summary>
        /// Instance constructor is called only from the factory methods.
        /// Created object is not really ready for any use.
        /// At the minimum, SMT configuration file still must be parsed.
        /// </summary>
        /// <param name="logger"></param>
        private Translator(ISumoLogger logger)
        {
            this.logger = logger;
            SumoModelTranslator16.ExcelParser.SetLogger(logger);
            this.project = new ProcessCode(logger);
        }

        /// <summary>
        /// Gets or sets a value indicating whether we cancel at the next opportunity?
        /// </summary>
        public bool IsCanceled { get; set; }

        /// <summary>
        /// Gets or sets the filename of the plant instance sheet.
        /// </summary>
        /// <value>The filename of the plant instance sheet.</value>
        public string PlantFileName { get; private set; }

        /// <summary>
        /// Gets the name of the plant instance. Could still be empty
        /// if the root process unit instance has not been created yet.
        /// </summary>
        /// <value>The name of the plant instance sheet.</value>
        public string PlantName => root != null ? this.root.Name : "";

        /// <summary>
        /// Gets the generated runtime root process unit.
        /// This process unit will contain all subunits if everything worked well.
        /// </summary>
        /// <value>The plant instance.</value>
        public ProcessUnit PlantClass => root;

        #endregion

        #region factory methods

        /// <summary>
        /// Builds a translator for a plant instance file. The order matters: the plant file and
        /// search paths must be known before the system code is parsed, and the system code sets up
        /// the preprocessor that AddModel then uses to check model species while the Unit sheet is
        /// parsed.
        /// </summary>
        public static ITranslateProcessCode CreateFromExe(string plantFileName, ISet<string> searchPathEntries, ISumoLogger logger, bool noSort)
        {
            // Instantiation of Translator actually sets up SMT engine.
            Translator translator = new Translator(logger)
            {
                PlantFileName = plantFileName
            };

            // The plant file is registered before any path lookup, so that config can resolve
            // names relative to it.
            translator.config.SetPlantFile(plantFileName);
            translator.AddSearchPath(searchPathEntries);

            // This has to run before ParseUnit. Otherwise preproc is still the
            // DefaultPreProcessor, and the species check in AddModel would be skipped.
            translator.ParseSystemCode();

            if (noSort)
            {
                translator.DisableSorting();
            }

            // Read plant instance file
            translator.plantInstance = translator.project.GetSourceCode(plantFileName);

            // ParseUnit registers the models of the Unit sheet in modelController. CreateRoot then
            // hands them to the root, so these two calls cannot be swapped.
            try
            {
                // throws Utl.GUIFriendlyException
                var instance = translator.ParseUnit(translator.plantInstance);
                translator.CreateRoot(instance.Item1, instance.Item2, null);
            }
            catch (GUIFriendlyException guiEx)
            {
                // custom data holder describes f.ex the name of the thing we're dealing with here.
                guiEx.Data[ExDataKey.PlantInstance] = translator.PlantName;
                // The exception is rethrown with its stack kept. PlantName is empty if root was
                // not created before the failure.
                throw;
            }
            return translator;
        }

        /// <summary>
        /// Minimal init as an entry point. We need different paths to configure the start of things.
        /// </summary>
        /// <param name="searchPathEntries"></param>
        /// <param name="logger"></param>
        /// <returns></returns>
        public static ITranslateProcessCode Create(ISet<string> searchPathEntries, ISumoLogger logger)
        {
            // This path has no plant instance file, so plantInstance stays null and the global
            // attributes and handlings come only from the setters.
            Translator translator = new Translator(logger);
            translator.AddSearchPath(searchPathEntries);
            translator.ParseSystemCode();
            return translator;
        }

        /// <summary>
        /// We need to decouple SC and RC for some uses.
        /// </summary>
        /// <param name="searchPathEntries"></param>
        /// <param name="processCode"></param>
        /// <returns></returns>
        public static ITranslateProcessCode CreateWithoutSystemCode(ISet<string> searchPathEntries, ProcessCode processCode)
        {
            // The system code is never parsed here. preproc and decorator stay at their defaults,
            // so SerializeToXml and GetSystemCode cannot be used on this instance.
            Translator translator = new Translator(processCode.Logger)
            {
                project = processCode
            };
            translator.AddSearchPath(searchPathEntries);
            return translator;
        }

        /// <summary>
        /// Returns a <see cref="string" /> that represents this instance.
        /// </summary>
        /// <returns>A
        /// <see cref="string" />
        /// that represents this instance.</returns>
        public override string ToString()
        {
            return Messages.Instance + ": " + PlantName;
        }

        #endregion

        #region init

        /// <summary>
        /// Reads the system code and sets up the preprocessor and the decorator.
        /// </summary>
        private void ParseSystemCode()
        {
            // Species replacements come from the system code. Without this file no preprocessor
            // can be built, so construction fails here.
            string systemCodePath = config.GetFullFileName("System files", "systemcode");
            if (string.IsNullOrEmpty(systemCodePath))
            {
                throw new GUIFriendlyException(Messages.FileError, "@ERROR_SMT_SYSTEMCODEFILE", ExceptionSource.ProcessCode);
            }

            systemCode = this.project.GetSourceCode(systemCodePath);
            Dictionary<string, string> speciesList = TranslatorExtension.CreateReplacements(systemCode);
            // A comma inside a symbol is rewritten to an underscore, on top of the species and
            // converter replacements.
            speciesList[","] = "_";
            preproc = new PreProcessor(speciesList);

            // The project is given the same preprocessor, so that source code read after this
            // point is preprocessed in the same way.
            this.project.SetPreprocessor(preproc);
            decorator = new Decorator(Decorator.GetSystemSettings(systemCode, preproc));
        }

        /// <summary>
        /// Builds a new root process unit and replaces any previous one. An empty unitName gives an
        /// unnamed unit that has no source. Otherwise the name is looked up first under plant
        /// classes and then under process units, and an error is thrown if neither has it.
        /// processUnitSetup runs before the models, attributes and handlings are applied, so
        /// SetAttributes and SetHandlings below overwrite what it set.
        /// </summary>
        public ProcessUnit CreateRoot(string name, string unitName, Action<ProcessUnit> processUnitSetup)
        {
            if (string.IsNullOrEmpty(unitName))
            {
                // Unnamed plant case
                root = new ProcessUnit(parameterCache, logger);
            }
            else
            {
                // Plant classes take precedence over process units that have the same name.
                string unitPath = config.GetFullFileName("Plant classes", unitName);
                if (string.IsNullOrEmpty(unitPath))
                {
                    unitPath = config.GetFullFileName("Process units", unitName);
                }

                if (string.IsNullOrEmpty(unitPath))
                {
                    var ex = new GUIFriendlyException(Messages.FileError, "@ERROR_SMT_FILEERROR", ExceptionSource.ProcessCode);
                    ex.Data[ExDataKey.File] = unitName;
                    throw ex;
                }

                SourceCode modelSource = this.project.GetSourceCode(unitPath);
                root = new ProcessUnit(modelSource, parameterCache, logger);
            }

            root.Name = string.IsNullOrEmpty(name) ? "Root" : name;
            processUnitSetup?.Invoke(root);

            // Add all collected models to the PU. These were collected from the plant instance
            // when it was parsed.
            this.InitModelParameterCache();

            foreach (string id in modelController.ModelIds)
            {
                try
                {
                    root.AddModel(modelController.Get(id));
                }
                catch (GUIFriendlyException ex)
                {
                    ex.Data[ExDataKey.ParentProcessUnit] = PlantFileName;
                    throw;
                }
            }

            // GetGlobalAttributes and GetGlobalHandlings replace the setup callback's values only
            // when a plant instance is loaded, or when the global fields were set. Otherwise they
            // reapply the global defaults.
            root.SetAttributes(this.GetGlobalAttributes());
            root.SetHandlings(this.GetGlobalHandlings());
            // Components are loaded last, after the models, attributes and handlings are present
            // on the unit.
            this.LoadProcessUnit(root);

            return root;
        }

        /// <summary>
        /// We need to find a process unit based on the search path input when doing single PU operations.
        /// </summary>
        /// <param name="name">Name of the file.</param>
        /// <returns>A found process unit, or null upon searching for nothing.</returns>
        public ProcessUnit FindProcessUnit(string name)
        {
            // Throws if no root has been created yet.
            return this.root.FindProcessUnit(name);
        }

        public void LoadProcessUnit(ProcessUnit pu)
        {
            pu.LoadComponents(this.project, config);
        }

        public IList<SumoCode> GetSystemCode(string sheetName)
        {
            return systemCode.GetCode(sheetName);
        }

        public IPreProcess GetPreprocessor()
        {
            return preproc;
        }

        /// <summary>
        /// Expands a single code line against only the given model. The state variable calculator
        /// gets no code, so only the model's own data is used.
        /// </summary>
        public ExpansionStatus ExpandSymbol(SumoCode codeLine, string modelId, string modelName, Rule rule, out IList<SumoCode> expansion)
        {
            // the models need to be added again if a new request is done with the same session.
            this.AddModelWithCheck(modelId, modelName);

            SymbolExpander expander = new SymbolExpander(
                    codeLine,
                    modelController,
                    new StateVariableCalculator(Enumerable.Empty<SumoCode>(), modelController),
                    rule);

            return expander.Expand(out expansion);
        }

        /// <summary>
        /// This uses a fresh DefaultPreProcessor rather than preproc, so no species replacements
        /// are applied to the properties.
        /// </summary>
        public IList<SumoCode> ExpandProperties(SumoCode codeLine, string modelId, string modelName, Rule rule, HashSet<string> symbols)
        {
            // the models need to be added again if a new request is done with the same session.
            this.AddModelWithCheck(modelId, modelName);

            PropertyExpander propEx = new PropertyExpander(modelController, new DefaultPreProcessor(), rule, symbols);
            return propEx.ExpandAll(new List<SumoCode>() { codeLine });
        }

        /// <summary>
        /// Gets the code lines from one model.
        /// </summary>
        /// <param name="modelName">The name of the model.</param>
        /// <param name="sheetName">The sheet name: "Code" or "Parameters".</param>
        public IList<SumoCode> GetModelCode(string modelName, string sheetName)
        {
            // Keeps only the lines whose $name property differs from null, which are the tagged
            // lines.
            CodeQueryFilter filter = new CodeQueryFilter();
            filter.SetProperty("$name", null);
            return modelController.GetByName(modelName).GetTaggedCode(sheetName, filter, SourceCodeExtension.NotEqual);
        }

        public void AddModel(string modelId, string modelName)
        {
            string modelPath = config.GetFullFileName("Model base", modelName);
            if (string.IsNullOrEmpty(modelPath))
            {
                throw new GUIFriendlyException(Messages.FileError, "@ERROR_SMT_FILEERROR", ExceptionSource.ProcessCode)
                { Data = { [ExDataKey.File] = modelName } };
            }

            // The species check runs only with the engine preprocessor, because the default one
            // has no species set.
            SourceCode modelSource = this.project.GetSourceCode(modelPath);

            // The default translator does not have a defined set of species. Model verification,
            // therefore, can only make sense with the real engine implementation.
            if (!(this.preproc is DefaultPreProcessor))
            {
                // This function may throw an exception if models are not matching with the engine.
                VerifyModelSpecies(modelSource);
            }

            // Spaces are replaced in the model name, for example "Base model" becomes
            // "Base_model".
            modelSource.Name = modelName.Replace(" ", "_");
            modelController.Add(modelId, modelSource);
        }

        private void VerifyModelSpecies(SourceCode model)
        {
            // Check if model species match with the current species in the preprocessor.
            // the preprocessor should be set before configuring the models.
            foreach (SumoCode line in model.GetCode("Species"))
            {
                string symbol = line.GetProperty("Symbol") ?? "";
                if (!preproc.Contains(symbol))
                {
                    throw new GUIFriendlyException(Messages.SpeciesError, "@ERROR_SMT_SPECIESERROR", ExceptionSource.ProcessCode)
                    { Data = { [ExDataKey.Symbol] = symbol } };
                }
            }
        }

        /// <summary>
        /// When the model name is already loaded, nothing is done. Otherwise the whole model cache
        /// is replaced, which drops every other model, so the session holds only the model added
        /// here.
        /// </summary>
        public void AddModelWithCheck(string modelId, string modelName)
        {
            if (modelController.ModelNames.Contains(modelName))
            {
                return;
            }

            this.modelController = new ExpansionSource();
            this.AddModel(modelId, modelName);
        }

        /// <summary>
        /// Sets the global attributes.
        /// </summary>
        /// <param name="attributes">The attributes.</param>
        public void SetGlobalAttributes(IList<SumoCode> attributes)
        {
            this.plantInstanceAttributes = attributes;
        }

        /// <summary>
        /// Sets the global handlings.
        /// </summary>
        /// <param name="handlings">The handlings.</param>
        public void SetGlobalHandlings(GroupedList<SumoCode> handlings)
        {
            this.plantInstanceHandlings = handlings;
        }

        /// <summary>
        /// Adds the given entries to the configuration search paths.
        /// </summary>
        /// <param name="searchPathEntries">The directory URI or some other identifier addition.</param>
        public void AddSearchPath(ISet<string> searchPathEntries)
        {
            if (searchPathEntries == null)
            {
                return;
            }

            foreach (string pathEntry in searchPathEntries)
            {
                config.AddSearchPaths(pathEntry);
            }
        }

        /// <summary>
        /// Needs root to exist. It is called after CreateRoot. The file is first removed from the
        /// project so that a reload parses it again instead of returning the cached copy.
        /// </summary>
        public void SetPlantwideCode(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            // Old plantwide code is removed (in case of reload).
            this.project.RemoveSourceCode(fileName);

            SourceCode source = this.project.GetSourceCode(fileName);

            // Make copy of plantwide code and set plantwide property.
            CodeQueryFilter filter = new CodeQueryFilter();
            filter.SetProperty("$name", null);
            // Plantwide code is marked with the plantwide property on each line, and the same mark
            // goes on the parameters.
            this.root.AddCode(source.GetTaggedCode("Code", filter, SourceCodeExtension.NotEqual)
                .MarkPlantwideCode());
            this.root.AddParameters(
                    source.GetTaggedCode("Parameters", filter, SourceCodeExtension.NotEqual)
                    .MarkPlantwideCode());
        }

        /// <summary>
        /// Returns a lexer's source code data structure so that it can be manipulated for making changes.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public SourceCode GetSourceCode(string fileName)
        {
            return this.project.GetSourceCode(fileName);
        }

        /// <summary>
        /// Gets the already parsed source code from the lexer.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public SourceCode PeekSourceCode(string fileName)
        {
            return this.project.PeekSourceCode(fileName);
        }

        public void RemoveSourceCode(string fileName)
        {
            this.project.RemoveSourceCode(fileName);
        }

        #endregion init

        /// <summary>
        /// Serializes the code tree with attached logical connection information into an xml file format.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        public void SerializeToXml(string fileName)
        {
            // The full tree expansion fills expansionCache per unit. The constants are added after
            // expansion, under their own group, and the mediator then builds and writes the model
            // code. An empty fileName falls back to the default output path.
            var expansionCache = new GroupedList<SumoCode>();
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            root.Expand(expansionCache, this.preproc, this.decorator);
            stopwatch.Stop();

            this.logger.LogInfo("PCT", string.Format("Cache hits, Lexer: {0}, pu symbol: {1}", root.LexerCacheHits, root.SymbolCacheHits));
            this.logger.LogInfo("PCT", string.Format(
                "Expanded code count: {0}, total code lines {1}, time: {2}ms",
                expansionCache.GroupCount,
                expansionCache.TotalListCount,
                stopwatch.ElapsedMilliseconds));

            // The settings are read again from the system code. Only the constants are added to
            // the output, and the sort flag comes from config.NoSort.
            Decorator.SystemSettings settings = Decorator.GetSystemSettings(systemCode, preproc);

            // The constants need to be placed in the unit instance code.
            expansionCache.AddRange("Constants", settings.Constants);
            SMTMediator mediator = new SMTMediator(settings, !this.config.NoSort);
            mediator.CreateModelCode(expansionCache);
            mediator.StreamXmlDoc(this.plantInstanceAttributes, string.IsNullOrEmpty(fileName) ? this.config.DefaultOutputPath : fileName);
        }

        public void DisableSorting()
        {
            this.config.NoSort = true;
        }

        /// <summary>
        /// Just does <see cref="ProcessUnit.Expand(string, List{SumoCode}, IPreProcess)"/> for debug purposes.
        /// </summary>
        internal IList<SumoCode> Expand(string sheetName)
        {
            var expansion = new List<SumoCode>();
            this.root.Expand(sheetName, expansion, this.preproc);
            return expansion;
        }

        internal GroupedList<SumoCode> Expand()
        {
            var result = new GroupedList<SumoCode>();

            // To get 'code tuples' we should expand code differently
            var code = new List<SumoCode>();
            root.ExpandCode(code, this.preproc);
            result.AddRange("Code", code);

            // For parameter code expansion, we use something else.
            code = new List<SumoCode>();
            root.ExpandParameters(code, this.preproc);
            result.AddRange("Parameters", code);

            return result;
        }

        internal GroupedList<SumoCode> ExpandCode()
        {
            var result = new GroupedList<SumoCode>();

            // To get 'code tuples' we should expand code differently
            var code = new List<SumoCode>();
            root.ExpandCode(code, this.preproc);
            result.AddRange("Code", code);
            return result;
        }

        internal GroupedList<SumoCode> ExpandParameters()
        {
            var result = new GroupedList<SumoCode>();

            // For parameter code expansion, we use something else.
            var code = new List<SumoCode>();
            root.ExpandParameters(code, this.preproc);
            result.AddRange("Parameters", code);

            return result;
        }

        /// <summary>
        /// Gets the global attributes. If a plant instance sheet is loaded, they are
        /// read from its Unit sheet, together with the attribute groups; otherwise the
        /// attributes that were set before are returned.
        /// </summary>
        /// <returns></returns>
        private IList<SumoCode> GetGlobalAttributes()
        {
            // When a plant instance is loaded, the attributes are read again from its Unit sheet
            // on every call, so anything set with SetGlobalAttributes is replaced.
            if (this.plantInstance != null)
            {
                CodeQueryFilter cqf = new CodeQueryFilter();
                cqf.SetProperty("$type", "Attribute");

                this.plantInstanceAttributes = this.plantInstance.GetTaggedCode("Unit", cqf);

                // There can be multiple belonging to a separate group determined by $name field at $type=AttributeGroup line.
                // Logic:
                // 1. GetGroup all AttributeGroups
                // 2. Check that all of them got exactly one TRUE (boolean) flag attached.
                // 3. Add this list to save result.
                cqf.SetProperty("$type", "AttributeGroup");
                GroupedList<SumoCode> attributeGroups = this.plantInstance.GetGroupedCode("Unit", "$name", cqf);
                // Each group must have exactly one true Default, otherwise an exception is thrown.
                // The cast assumes GetTaggedCode returned a List.
                if (attributeGroups.GroupCount > 0)
                {
                    UnitSheetChecks.CheckAttributeGroup(attributeGroups);
                    foreach (string group in attributeGroups.GroupNames)
                    {
                        ((List<SumoCode>)this.plantInstanceAttributes).AddRange(attributeGroups.GetRange(group));
                    }
                }
            }

            return this.plantInstanceAttributes;
        }

        /// <summary>
        /// This only concerns Unit code sheet!
        /// </summary>
        /// <returns>The global handling.</returns>
        private GroupedList<SumoCode> GetGlobalHandlings()
        {
            // Handlings are expanded here because IsHandled needs the expanded lines when the tree
            // is loaded. Each $info group keeps its own name in the result.
            var result = new GroupedList<SumoCode>();
            if (this.plantInstance != null)
            {
                CodeQueryFilter qf = new CodeQueryFilter();
                qf.SetProperty("$type", "Handling");
                this.plantInstanceHandlings = this.plantInstance.GetGroupedCode("Unit", "$info", qf);
            }

            // The Expander is built from the models present at this moment, so the models must be
            // added before CreateRoot reaches this call.
            Expander ex = new Expander(modelController, null, preproc);

            // Handlings are expanded (after init of Unit sheet) when this method is called from ProcessCode.
            // IsHandled() needs this data so lets do the work here instead of expanding handlings from output.
            // Writing handlings out is still needed.
            foreach (string group in plantInstanceHandlings.GroupNames)
            {
                List<SumoCode> expanded = new List<SumoCode>();
                ex.ExpandCodeLines(preproc, this.plantInstanceHandlings.GetRange(group), "Unit", expanded);
                result.AddRange(group, expanded);
            }

            return result;
        }

        /// <summary>
        /// A model name is cached only once. A later model with the same name keeps the symbols of
        /// the first one.
        /// </summary>
        private void InitModelParameterCache()
        {
            // (re)Initialize model cache when building a new tree
            foreach (string modelName in this.modelController.ModelNames)
            {
                // Process unit can take models from different process unit instances.
                // Therefore, we need to make sure that each model cache is initialized.
                if (!this.parameterCache.Keys.Contains(modelName))
                {
                    IList<SumoCode> parameters = this.modelController.GetByName(modelName).GetCode("Parameters");
                    // The parameter symbols are preprocessed in place, so the cache holds the
                    // replaced forms that expansion will compare against.
                    this.preproc.ExecuteOn(parameters, new[] { "Symbol" });
                    var symbols = parameters.Select(codeLine => codeLine.GetProperty("Symbol")).ToList();

                    this.parameterCache.Add(modelName, new HashSet<string>(symbols));
                }
            }
        }

        /// <summary>
        /// Exports the expansion cache to an XML file (for debug purposes).
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="expansionCache">The expansion cache.</param>
        public static void ToXml(string fileName, GroupedList<SumoCode> expansionCache)
        {
            // One processunit element is written for each group, with the lines keyed by $info.
            XElement root = new XElement("model");
            XDocument doc = new XDocument(new XComment("Code listing"), root);
            foreach (string name in expansionCache.GroupNames)
            {
                XElement elements = new XElement("processunit");
                elements.Add(new XAttribute("name", name));
                root.Add(elements);

                expansionCache.GetRange(name).LinesToXml("$info", elements);
            }

            var settings = new XmlWriterSettings { Indent = true };
            using (var writer = XmlWriter.Create(fileName, settings))
            {
                doc.WriteTo(writer);
            }
        }

        public static void ToXml(string fileName, IList<SumoCode> codeLines)
        {
            XElement root = new XElement("model");
            XDocument doc = new XDocument(new XComment("Code listing"), root);

            codeLines.LinesToXml("$info", root);

            var settings = new XmlWriterSettings { Indent = true };
            using (var writer = XmlWriter.Create(fileName, settings))
            {
                doc.WriteTo(writer);
            }
        }

        /// <summary>
        /// Writes all contents of doc into correct XML formatted file.
        /// </summary>
        /// <param name="doc"></param>
        private void ToXml(string fileName, XmlDocument doc)
        {
            // An empty fileName falls back to config's default output path.
            var settings = new XmlWriterSettings { Indent = true };
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = this.config.DefaultOutputPath;
            }

            using (var writer = XmlWriter.Create(fileName, settings))
            {
                doc.WriteTo(writer);
            }
        }
    }

    /// <summary>
    /// Extensions (making PlantUnit code into plant code)
    /// </summary>
    internal static class PlantwideExtensions
    {
        /// <summary>
        /// Marks the plantwide code.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        internal static IList<SumoCode> MarkPlantwideCode(this IList<SumoCode> source)
        {
            // The lines are changed in place and the same list is returned, so callers see the
            // mark on the shared objects.
            foreach (var line in source)
            {
                line.SetProperty(Constants.Translation.Plantwide, "1");
            }

            return source;
        }
    }

    /// <summary>
    /// Extension methods for parsing and expanding with a translator.
    /// </summary>
    public static class TranslatorExtension
    {
        /// <summary>
        /// Registers every Model line of the Unit sheet in the translator and returns the Symbol
        /// and Class of the first Instance line. A missing Instance line is an error, and that
        /// check runs before any model is added.
        /// </summary>
        public static Tuple<string, string> ParseUnit(this Translator translator, SourceCode plantWorkbook)
        {
            CodeQueryFilter cqf = new CodeQueryFilter();
            cqf.SetProperty("$type", "Model");

            // Process the code of the root (from Unit -sheet)
            // With this convention, the root of the process unit tree is
            // the Unit sheet of the plant instance file.
            var source = plantWorkbook.GetFilteredCode("Unit", cqf);
            cqf.SetProperty("$type", "Instance");
            SumoCode rootline = plantWorkbook.GetFilteredCode("Unit", cqf).FirstOrDefault();

            if (rootline == null)
            {
                throw new GUIFriendlyException(Messages.InstanceError, "@ERROR_SMT_INSTANCEERROR", ExceptionSource.ProcessCode)
                { Data = { [ExDataKey.PlantInstance] = plantWorkbook.FileName, [ExDataKey.Sheet] = "Unit" } };
            }

            // Add the models from context (plant instance);
            foreach (var line in source)
            {
                // Symbol is used as the model id and Value as the model file name.
                translator.AddModel(line.GetProperty("Symbol"), line.GetProperty("Value"));
            }

            return Tuple.Create(rootline.GetProperty("Symbol"), rootline.GetProperty("Class"));
        }

        /// <summary>
        /// This method will not be used with the Excel editor...
        /// </summary>
        /// <param name="translator">The translator.</param>
        /// <param name="unitName">Name of the process unit.</param>
        /// <param name="modelId">The model identifier.</param>
        /// <param name="modelName">The model name.</param>
        /// <param name="sheetName">Name of the sheet.</param>
        /// <returns></returns>
        public static IList<SumoCode> ExpandProcessUnit(this ITranslateProcessCode translator, string unitName, string modelId, string modelName, string sheetName, IEnumerable<SumoCode> attributes, GroupedList<SumoCode> handlings)
        {
            // the models need to be added again if a new request is done with the same session.
            translator.AddModelWithCheck(modelId, modelName);
            translator.CreateRoot("", unitName, pu =>
            {
                pu.SetAttributes(attributes);
                pu.SetHandlings(handlings);
            });

            // These helpers cast to Translator, so they only work with this implementation.
            return ((Translator)translator).Expand(sheetName);
        }

        /// <summary>
        /// This method of expanding is used by editor for plantwide code expansion.
        /// </summary>
        /// <param name="translator">The translator.</param>
        /// <param name="plantwideFile">The plantwide file.</param>
        /// <param name="modelId">The model identifier.</param>
        /// <param name="modelName">The model name.</param>
        /// <param name="sheetName">Name of the sheet.</param>
        /// <param name="attributes">The attributes.</param>
        /// <param name="handlings">The handlings.</param>
        /// <returns></returns>
        public static IList<SumoCode> ExpandPlantwide(this ITranslateProcessCode translator, string plantwideFile, string modelId, string modelName, string sheetName, IEnumerable<SumoCode> attributes, GroupedList<SumoCode> handlings)
        {
            // the models need to be added again if a new request is done with the same session.
            translator.AddModelWithCheck(modelId, modelName);
            // The plantwide root gets a single placeholder Model line with the symbol MODEL.
            // SetPlantwideCode needs the root that was just created.
            ProcessUnit pu = translator.CreateRoot("Plant", "", p =>
            {
                SumoCode model = new SumoCode();
                model.SetProperty("Symbol", "MODEL");
                model.SetProperty("$type", "Model");
                p.SetModels(new List<SumoCode> { model });
                p.SetAttributes(attributes);
                p.SetHandlings(handlings);
            });

            translator.SetPlantwideCode(plantwideFile);

            List<SumoCode> expansion = new List<SumoCode>();
            pu.ExpandParameters(expansion, translator.GetPreprocessor());
            return expansion;
        }

        public static GroupedList<SumoCode> ExpandProcessUnit(this ITranslateProcessCode translator, string unitName, string modelId, string modelName, IEnumerable<SumoCode> attributes, GroupedList<SumoCode> handlings)
        {
            // the models need to be added again if a new request is done with the same session.
            translator.AddModelWithCheck(modelId, modelName);
            translator.CreateRoot("", unitName,
                pu =>
                {
                    pu.SetAttributes(attributes);
                    pu.SetHandlings(handlings);
                });

            return ((Translator)translator).Expand();
        }

        public static GroupedList<SumoCode> ExpandProcessUnitCode(this ITranslateProcessCode translator, string unitName, string modelId, string modelName, IEnumerable<SumoCode> attributes, GroupedList<SumoCode> handlings)
        {
            // the models need to be added again if a new request is done with the same session.
            translator.AddModelWithCheck(modelId, modelName);
            translator.CreateRoot("", unitName,
                pu =>
                {
                    pu.SetAttributes(attributes);
                    pu.SetHandlings(handlings);
                });

            return ((Translator)translator).ExpandCode();
        }

        public static GroupedList<SumoCode> ExpandProcessUnitParameters(this ITranslateProcessCode translator, string name, string unitName, string modelId, string modelName, IEnumerable<SumoCode> attributes, GroupedList<SumoCode> handlings)
        {
            // the models need to be added again if a new request is done with the same session.
            translator.AddModelWithCheck(modelId, modelName);
            translator.CreateRoot(name, unitName,
                pu =>
                {
                    pu.SetAttributes(attributes);
                    pu.SetHandlings(handlings);
                });

            return ((Translator)translator).ExpandParameters();
        }

        /// <summary>
        /// Builds the replacement table. Converter entries go in first. Then each species symbol
        /// gets two entries: in brackets it maps to conc_ plus the ASCII name, and in parentheses
        /// to act_ plus the ASCII name. For example, with Symbol X and ASCII x, "[X]" maps to
        /// "conc_x" and "(X)" maps to "act_x". A species whose key is the same as a converter key
        /// overwrites it.
        /// </summary>
        public static Dictionary<string, string> CreateReplacements(SourceCode source)
        {
            var species = source.GetCode("Species")
                .Select(o => new
                {
                    Human = o.GetProperty("Symbol"),
                    Ascii = o.GetProperty("ASCII")
                }).ToList();

            var converter = source.GetCode("Sumoconv")
                .Select(o => new
                {
                    Human = o.GetProperty("Human"),
                    Ascii = o.GetProperty("ASCII")
                }).ToList();

            var speciesList = new Dictionary<string, string>(species.Count + converter.Count);

            foreach (var n in converter)
            {
                speciesList[n.Human] = n.Ascii;
            }

            foreach (var s in species)
            {
                string bracket = s.Human.WrapIn('[', ']');
                speciesList[bracket] = "conc_" + s.Ascii;
                string parch = s.Human.WrapIn('(', ')');
                speciesList[parch] = "act_" + s.Ascii;
            }

            return speciesList;
        }
    }

    internal static class UnitSheetChecks
    {
        /// <summary>
        /// Every line must have a non-empty Default. The first line without one throws an error
        /// that carries its symbol, type and row.
        /// </summary>
        internal static void CheckDefaultProperty(IList<SumoCode> source)
        {
            foreach (SumoCode code in source)
            {
                if (string.IsNullOrEmpty(code.GetProperty("Default")))
                {
                    throw new GUIFriendlyException(Messages.DefaultMissing, "@ERROR_SMT_DEFAULTMISSING", ExceptionSource.ProcessCode)
                    {
                        Data =
                        {
                            [ExDataKey.Symbol] = code.GetProperty("Symbol"),
                            [ExDataKey.Code] = code.GetProperty("$type"),
                            [ExDataKey.Row] = code.GetProperty("$row"),
                            [ExDataKey.Sheet] = "Unit"
                        }
                    };
                }
            }
        }

        internal static void CheckDefaultProperty(GroupedList<SumoCode> source)
        {
            foreach (string group in source.GroupNames)
            {
                CheckDefaultProperty(source.GetRange(group));
            }
        }

        internal static void CheckAttributeGroup(GroupedList<SumoCode> source)
        {
            foreach (string group in source.GroupNames)
            {
                CheckAttributeGroup(source.GetRange(group));
            }
        }

        /// <summary>
        /// Checks if the attribute group match the syntax.
        /// Exactly one attribute of the group must be set to true.
        /// </summary>
        /// <param name="source"></param>
        private static void CheckAttributeGroup(IList<SumoCode> source)
        {
            // The row of the first line that has a non-empty $row names the group in the error.
            // Every Default must parse as a bool, and exactly one of them must be true, so an
            // empty group also fails.
            int count = 0;
            string row = "";
            foreach (SumoCode line in source)
            {
                string attr = line.GetProperty("Default");

                if (row == "")
                {
                    row = line.GetProperty("$row");
                }

                if (!bool.TryParse(attr, out bool result))
                {
                    throw new GUIFriendlyException(Messages.DefaultInvalid, "@ERROR_SMT_DEFAULTINVALID", ExceptionSource.ProcessCode)
                    {
                        Data =
                        {
                            [ExDataKey.Symbol] = line.GetProperty("Symbol"),
                            [ExDataKey.Code] = line.GetProperty("$type"),
                            [ExDataKey.Row] = line.GetProperty("$row"),
                            [ExDataKey.Sheet] = "Unit"
                        }
                    };
                }

                count += result ? 1 : 0;
            }

            if (count != 1)
            {
                throw new GUIFriendlyException(Messages.AttributeGroupInvalid, "@ERROR_SMT_ATTRIBUTEGROUPINVALID", ExceptionSource.ProcessCode)
                {
                    Data =
                    {
                        [ExDataKey.Row] = row,
                        [ExDataKey.Sheet] = "Unit"
                    }
                };
            }
        }
    }
}
