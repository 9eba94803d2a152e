/*
 * Translates grouped worksheet code rows (SumoCode) into model code held in one IntegratedModel,
 * and exports that model as XML. The constructor loads the function, parameter and constant
 * catalogs into the model. CreateModelCode then clones each row once per code location, rewriting
 * $info to "Block;Section", and sends rows by their $type to builders for arrays, if blocks, C++
 * code, Newton-Raphson, unsorted and solver-configuration tables, or to a plain-row path when
 * $type is absent. The builders depend on that "Block;Section" form, and on codeSections, which
 * each expansion refills for event-call checks. When sorting is on, the filled container goes to
 * Sorter, and GenerateXmlDoc or StreamXmlDoc add instance attributes before writing the model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using SystemSettings = ProcessCodeTranslator.Decorator.SystemSettings;
using ModelCodeSorter;
using ProcessCodeLexer;
using ProcessCodeReader;
using ProcessCodeTranslator.SMT;
using SumoModelTranslator16;
using SumoModelTranslator16.Interfaces;
using SumoModelTranslator16.Utilities;
using Utl;

namespace ProcessCodeTranslator
{
    /// <summary>
    /// Interface between the application and the Translator plugin
    /// </summary>
    public class SMTMediator
    {
        /// <summary>
        /// Caches parsed code locations per raw $info text with spaces removed, so a repeated
        /// location string is parsed once. Entries are never removed, and a hit returns the same
        /// list instance.
        /// </summary>
        private readonly Dictionary<string, List<RawCodeLocation>> codeLocationCache = new Dictionary<string, List<RawCodeLocation>>();
        /// <summary>
        /// The single model that every method fills; the constructor also publishes it through
        /// ExcelParser.PlantInstance.
        /// </summary>
        private readonly IntegratedModel plant = new IntegratedModel();
        /// <summary>
        /// Holds the sections produced by the latest ToSingleCodeLocationLines call. AddEventCall
        /// checks call names against it, so it only covers the code group currently being
        /// translated.
        /// </summary>
        private HashSet<string> codeSections = new HashSet<string>();

        /// <summary>
        /// Publishes the model to ExcelParser before the catalogs are loaded; sort decides whether
        /// CreateModelCode runs the Sorter.
        /// </summary>
        public SMTMediator(SystemSettings sysSettings, bool sort)
        {
            ExcelParser.PlantInstance = plant;
            plant.SystemSettings.Sort = sort;
            InitPlantInstance(sysSettings);
        }

        #region Buffered code location conversion

        /// <summary>
        /// Parses an $info value into block/section pairs. "Constants", and any text not starting
        /// with "Codelocation(", map to one LoadBlock/setvalues location. Otherwise each
        /// RegexSumoArg match in the extracted argument is split at its first comma: a match such
        /// as "Dynamic,start" gives block Dynamic and section start, and a match with no comma gets
        /// section "1".
        /// </summary>
        public static List<RawCodeLocation> ToCodeLocations(string source)
        {
            if (source == "Constants" || !source.StartsWith("Codelocation("))
            {
                return new List<RawCodeLocation> { new RawCodeLocation("LoadBlock", "setvalues") };
            }

            var parsedLocations = new List<RawCodeLocation>();
            source = source.ExtractArgument();
            foreach (Match match in RuleFunctionCatalog.RegexSumoArg.Matches(source))
            {
                // Only the first comma splits; everything after it, including further commas,
                // becomes the section.
                var pos = match.Value.IndexOf(',');

                parsedLocations.Add(pos < 0
                    ? new RawCodeLocation(match.Value, "1")
                    : new RawCodeLocation(match.Value.Substring(0, pos), match.Value.Substring(pos + 1, match.Value.Length - pos - 1)));
            }

            return parsedLocations;
        }

        /// <summary>
        /// A block of "1" becomes LoadBlock/setvalues whatever the section; otherwise a null or
        /// empty section becomes "1".
        /// </summary>
        public struct RawCodeLocation
        {
            public RawCodeLocation(string block, string section)
            {
                CodeBlock = block == "1" ? "LoadBlock" : block;
                CodeSection = block == "1" ? "setvalues" : string.IsNullOrEmpty(section) ? "1" : section;
            }

            public string CodeBlock;
            public string CodeSection;
        }

        /// <summary>
        /// Returns the cached list and counts the hit when the key is known; otherwise it parses
        /// the key and stores the result.
        /// </summary>
        private List<RawCodeLocation> FetchCodeLocations(string key)
        {
            List<RawCodeLocation> codeLocs;
            if (codeLocationCache.TryGetValue(key, out codeLocs))
            {
                CodeLocationCacheHits++;
                return codeLocs;
            }

            codeLocs = ToCodeLocations(key);
            codeLocationCache.Add(key, codeLocs);
            return codeLocs;
        }

        /// <summary>
        /// Counts lookups served from codeLocationCache since construction; misses are not counted.
        /// </summary>
        public int CodeLocationCacheHits { get; private set; }
        #endregion

        /// <summary>
        /// Replaces the container, so each call starts from empty model code. Each group name is
        /// expanded and translated on its own, which also resets codeSections per group. Without
        /// sorting, the method returns before AlgebraicSolverSettings is touched.
        /// </summary>
        internal void CreateModelCode(GroupedList<SumoCode> sumoCode)
        {
            plant.ModelCodeContainer = new ModelCodeContainer(plant);
            foreach (var type in sumoCode.GroupNames)
            {
                var codeLines = sumoCode.GetRange(type);
                CodeLinesToModelCode(ToSingleCodeLocationLines(codeLines));
            }

            if (!plant.SystemSettings.Sort)
            {
                return;
            }

            // Sorter orders the whole container using the plant's function definitions and
            // settings, and returns the loop sections for the algebraic solver.
            plant.AlgebraicSolverSettings = plant.SystemSettings.Sort
                ? new Sorter().ModelCodeSort(plant.ModelCodeContainer, plant.GetFunctionDefinitions(), plant.SystemSettings)
                : new Dictionary<string, LoopSection>();
        }

        /// <summary>
        /// Emits one clone per code location of each row, with $info rewritten to "Block;Section";
        /// the builders later split $info on ';' and need both parts. A row without $info defaults
        /// to "1", which maps to LoadBlock;setvalues. codeSections is rebuilt here from the
        /// sections produced.
        /// </summary>
        private IList<SumoCode> ToSingleCodeLocationLines(IList<SumoCode> source)
        {
            codeSections = new HashSet<string>();
            var tagged = new List<SumoCode>();

            foreach (var sumoCode in source)
            {
                // Spaces are stripped so that "Codelocation(A, b)" and "Codelocation(A,b)" share
                // one cache entry and parse the same way.
                var codeLocation = (sumoCode.GetProperty("$info") ?? "1").Replace(" ", "");

                foreach (var rawCodeLocation in FetchCodeLocations(codeLocation))
                {
                    codeSections.Add(rawCodeLocation.CodeSection);
                    // Cloning leaves the source row untouched, so each location gets its own
                    // $info.
                    var clone = sumoCode.Clone();
                    clone.SetProperty("$info", rawCodeLocation.CodeBlock + ';' + rawCodeLocation.CodeSection);
                    tagged.Add(clone);
                }
            }
            return tagged;
        }

        /// <summary>
        /// Registers each row's Symbol and Default as an instance attribute on the plant, then
        /// builds the XML document in memory.
        /// </summary>
        internal XmlDocument GenerateXmlDoc(IList<SumoCode> instanceAttributes)
        {
            foreach (var instAttribute in instanceAttributes)
            {
                plant.AddInstanceAttribute(instAttribute.GetProperty("Symbol"), instAttribute.GetProperty("Default"));
            }
            return plant.GenerateXMLDoc();
        }

        /// <summary>
        /// Registers attributes as GenerateXmlDoc does, but the plant writes the XML to fileName
        /// instead of returning a document.
        /// </summary>
        internal void StreamXmlDoc(IList<SumoCode> instanceAttributes, string fileName)
        {
            foreach (var instAttribute in instanceAttributes)
            {
                plant.AddInstanceAttribute(instAttribute.GetProperty("Symbol"), instAttribute.GetProperty("Default"));
            }
            plant.StreamToXml(fileName);
        }

        /// <summary>
        /// Initialize the Excel Parser component with information obtained from data catalog worksheets
        /// </summary>
        private void InitPlantInstance(SystemSettings sysSettings)
        {
            InitFunctions(sysSettings);
            InitPureFunctions(sysSettings);
            InitSystemParameters(sysSettings);
            InitSystemConstants(sysSettings);
        }

        private void InitSystemConstants(SystemSettings sysSettings)
        {
            // Each Constants row becomes a Parameter whose Parent is the new Constants object. All
            // rows go into one ParentedInfoTypeList, stored as a single entry. The Select is lazy
            // and runs during AddRange.
            var sysConstants = new SumoModelTranslator16.Constants();
            var loadedConstants = sysSettings.Constants.Select(
                p => new Parameter(p.GetProperty("Symbol"), p.GetProperty("Name"), p.GetProperty("Value"), p.GetProperty("Unit"), p.GetProperty("Low limit"), p.GetProperty("High limit"), p.GetProperty("Rule").ToRules()) { Parent = sysConstants });

            var constant = new ParentedInfoTypeList<Parameter>(sysConstants);
            constant.AddRange(loadedConstants);
            sysConstants.ParameterEntries.Add(constant);

            plant.SystemSettings.Constants = sysConstants;
        }

        private void InitSystemParameters(SystemSettings sysSettings)
        {
            // Builds the Parameters sheet rows the same way as InitSystemConstants and stores them
            // as SystemParameters.
            var sysParameters = new Parameters();
            var loadedParameters = sysSettings.Parameters.Select(
                p => new Parameter(p.GetProperty("Symbol"), p.GetProperty("Name"), p.GetProperty("Value"), p.GetProperty("Unit"), p.GetProperty("Low limit"), p.GetProperty("High limit"), p.GetProperty("Rule").ToRules()) { Parent = sysParameters });

            var parameter = new ParentedInfoTypeList<Parameter>(sysParameters);
            parameter.AddRange(loadedParameters);
            sysParameters.ParameterEntries.Add(parameter);

            plant.SystemSettings.SystemParameters = sysParameters;
        }

        private void InitPureFunctions(SystemSettings settings)
        {
            // Appends the pure functions to the existing CPPFunctions list rather than replacing
            // it.
            plant.SystemSettings.CPPFunctions.AddRange(settings.PureFunctions);
        }

        /// <summary>
        /// Adding library function models to the IntegratedModel instance
        /// </summary>
        private void InitFunctions(SystemSettings sysSettings)
        {
            // Gives each library function the C++ symbol "Sumo__" plus its name and the plant as
            // parent, and stores it under its hash code.
            foreach (var function in sysSettings.Functions)
            {
                function.CPPSymbol = "Sumo__" + function.FunctionName;
                function.Parent = plant;
                plant.SystemSettings.FunctionDefinitions.Add(function.GetHashCode(), function);
            }
        }

        /// <summary>
        /// Grabbing ModelCode input from the worksheets
        /// </summary>
        private void CodeLinesToModelCode(IList<SumoCode> taggedSource)
        {
            // Groups rows by ($type, $name). A group with a $type goes to the table builders; rows
            // with no $type go through the plain-row path.
            foreach (var cg in GetCodeGroups(taggedSource, "$type"))
            {
                if (cg.FilterKey != null)
                {
                    ProcessTableTypes(cg.CodeLines, cg.FilterKey);
                }
                else
                {
                    ProcessEmptyTableTypes(cg.CodeLines);
                }
            }
        }

        /// <summary>
        /// Holds one group of rows together with the grouping values it shares.
        /// </summary>
        struct CodeGroup
        {
            public string FilterKey;
            public string NameKey;
            public IEnumerable<SumoCode> CodeLines;
        }

        /// <summary>
        /// filterTag chooses the first grouping value: "$type" for dispatch, and "$info" for the
        /// location groups in the unsorted and plain-row paths.
        /// </summary>
        private IEnumerable<CodeGroup> GetCodeGroups(IEnumerable<SumoCode> taggedSource, string filterTag)
        {
            return taggedSource.GroupBy(cl => new FilterNamePair<string, string>(cl.GetProperty(filterTag), cl.GetProperty("$name"))).Select(clGroup => new CodeGroup { FilterKey = clGroup.Key.Filter, NameKey = clGroup.Key.Name, CodeLines = clGroup });
        }

        private void ProcessTableTypes(IEnumerable<SumoCode> codeLines, string type)
        {
            // An empty group adds nothing.
            if (!codeLines.Any())
            {
                return;
            }

            // A $type value other than these six adds no model code.
            switch (type)
            {
                case "Array":
                    ProcessArrayBlock(codeLines);
                    break;
                case "if block":
                    ProcessIfBlock(codeLines);
                    break;
                case "C++ Code":
                    ProcessCppBlock(codeLines);
                    break;
                case "Newton-Raphson":
                    ProcessNRBlock(codeLines);
                    break;
                case "Unsorted":
                    ProcessUnsortedBlock(codeLines);
                    break;
                case "SolverConfiguration":
                    ProcessAlgebraicLoop(codeLines);
                    break;
            }
        }

        #region Model code for sheets with CodeLocatedVariables

        /// <summary>
        /// Turns each row into an array model code, filed under that row's own block and section.
        /// </summary>
        private void ProcessArrayBlock(IEnumerable<SumoCode> codeLines)
        {
            foreach (var line in codeLines)
            {
                var codeSection = line.GetProperty("$info").Split(';');
                var codeBlock = codeSection[0];
                var section = codeSection[1];
                plant.ModelCodeContainer.Add(codeBlock, section, line.ToArrayModelCode(codeBlock, section));
            }
        }

        /// <summary>
        /// Takes the level from the digits after "Operator" in the property name: "Operator 2"
        /// gives 2, while "Operator" alone or unparseable text gives 0, which becomes 1.
        /// </summary>
        private struct IfNode
        {
            public IfNode(string keyWordPropertyName, string keyWord, string condition)
            {
                int lvl;
                int.TryParse(keyWordPropertyName.Substring("Operator".Length).Trim(), out lvl);
                Level = lvl == 0 ? 1 : lvl;
                KeyWord = keyWord;
                Condition = condition;
                Code = null;
            }

            public string KeyWord;
            public string Condition;
            public int Level;
            public ModelCodeBlock Code;
        }

        /// <summary>
        /// Parses the same way as IfNode: "Operator3" gives 3, and a name with no number gives 1.
        /// </summary>
        private int LevelFrom(string keyWordPropertyName)
        {
            int level;
            int.TryParse(keyWordPropertyName.Substring("Operator".Length).Trim(), out level);
            return level != 0 ? level : 1;
        }

        /// <summary>
        /// Builds one nested if tree from the rows in order and files it under the first row's
        /// block and section. A row with a non-empty Operator* property opens a block at that
        /// property's level. Any other row becomes code in the block opened most recently, or in
        /// the top container if no keyword has come yet. Levels 1, 2, 2, 1 give: A under the top; a
        /// container inside A holding B; B' beside B in that container; then A' beside A under the
        /// top.
        /// </summary>
        private void ProcessIfBlock(IEnumerable<SumoCode> codeLines)
        {
            var codeSection = codeLines.First().GetProperty("$info").Split(';');
            var codeBlock = codeSection[0];
            var section = codeSection[1];

            // rootIfCode tracks the block opened most recently; parentIfCode keeps the top
            // container, which is given its surrounder and stored at the end.
            var rootIfCode = new ModelCodeBlock(new List<ISortableModelCode>(), null, new EmptyParent(null), new CodeLocation(codeBlock, section));
            var parentIfCode = rootIfCode;
            parentIfCode.SortingMode = SortingMode.SortOnlyChildren;

            foreach (var codeLine in codeLines)
            {
                // The first Operator-prefixed property that has a value decides whether this row
                // is a keyword row.
                var keyWordProperty = codeLine.PropertyNames.FirstOrDefault(pn => pn.StartsWith("Operator") && !string.IsNullOrEmpty(codeLine.GetProperty(pn)));
                if (keyWordProperty != null)
                {
                    var surrounder = IfSubBlockSurrounder.Create(codeLine.GetProperty(keyWordProperty), codeLine.GetProperty("Condition"), LevelFrom(keyWordProperty));
                    var ns = new EmptyParent(codeLine.GetProperty("$ns"));
                    var currentIfCode = new ModelCodeBlock(new List<ISortableModelCode>(), surrounder, ns);
                    // This is true only for the first keyword row, because every keyword row
                    // leaves rootIfCode pointing at a block that has a surrounder.
                    if (rootIfCode.CodeSurrounder == null)
                    {
                        currentIfCode.Parent = rootIfCode;
                    }
                    else if (surrounder.Level == rootIfCode.CodeSurrounder.Level)
                    {
                        // At the same level, such as an else after an if, the new block becomes a
                        // sibling of the current one.
                        currentIfCode.Parent = rootIfCode.Parent;
                    }
                    else if (surrounder.Level > rootIfCode.CodeSurrounder.Level)
                    {
                        // At a deeper level, a container with no surrounder is added inside the
                        // current block and the new block goes into it.
                        var newLevelIfCode = new ModelCodeBlock(new List<ISortableModelCode>(), null, rootIfCode, new CodeLocation(codeBlock, section));
                        newLevelIfCode.SortingMode = SortingMode.SortOnlyChildren;
                        rootIfCode.ModelCodes.Add(newLevelIfCode);
                        rootIfCode = newLevelIfCode;
                        currentIfCode.Parent = rootIfCode;
                    }
                    else
                    {
                        // At a shallower level, each level of difference climbs two parents
                        // (block, then its container, then the enclosing block). The new block
                        // then becomes a sibling of the block reached. Going from level 3 to level
                        // 1 climbs twice.
                        var stepIfCode = rootIfCode;
                        for (var i = rootIfCode.CodeSurrounder.Level - surrounder.Level; i > 0; i--)
                        {
                            stepIfCode = (ModelCodeBlock)stepIfCode.Parent.Parent;
                        }

                        currentIfCode.Parent = stepIfCode.Parent;
                    }
                    ((ModelCodeBlock)currentIfCode.Parent).ModelCodes.Add(currentIfCode);
                    // The new block receives the following non-keyword rows and is the reference
                    // for the next level comparison.
                    rootIfCode = currentIfCode;
                }
                else
                {
                    var modelCode = codeLine.ToModelCode(codeBlock, section);
                    rootIfCode.ModelCodes.Add(modelCode);
                }
            }

            // Set only after the loop, because the first keyword row is recognised by the top
            // container's surrounder still being null.
            parentIfCode.CodeSurrounder = new IfBlockSurrounder();
            plant.ModelCodeContainer.Add(parentIfCode.CodeLocation.CodeBlockName, parentIfCode.CodeLocation.Section, parentIfCode);
        }

        private void ProcessCppBlock(IEnumerable<SumoCode> codeLines)
        {
            // This local set hides the field and collects every "Block;Section" value in the
            // group; codeSection is the first row's location.
            var codeSections = new HashSet<string>();
            var inputs = new List<CppInfo>();
            var outputs = new List<CppInfo>();
            var codeSection = codeLines.First().GetProperty("$info");
            // Borrows a builder from SumoStringBuilderCache; GetStringAndRelease below returns it
            // to the cache.
            var cppCode = SumoStringBuilderCache.Acquire(16);
            string ns = null;

            foreach (var line in codeLines)
            {
                var section = line.GetProperty("$info");
                codeSections.Add(section);
                // Only rows at the first row's location supply code and variables. Rows at other
                // locations only add their location, and later receive the same code.
                if (section != codeSection)
                {
                    continue;
                }
                var expression = line.GetProperty("Expression");
                cppCode.AppendLine(expression);

                var inputVariableValue = line.GetProperty("Inputs");
                // A row may declare an input, an output, or both; each records the row's unit,
                // type, namespace and rule parts. ns ends up as the $ns of the last row that
                // declared either.
                if (!string.IsNullOrEmpty(inputVariableValue))
                {
                    ns = line.GetProperty("$ns");
                    var rule = new Rule(line.GetProperty("Rule"));
                    inputs.Add(new CppInfo
                    {
                        Variable = inputVariableValue,
                        Unit = line.GetProperty("Unit"),
                        Type = line.GetVariableType(),
                        Namespace = new EmptyParent(ns),
                        Rules = rule.Parts.ToList()
                    });
                }

                var outputVariableValue = line.GetProperty("Outputs");

                if (string.IsNullOrEmpty(outputVariableValue))
                {
                    continue;
                }

                ns = line.GetProperty("$ns");
                var r = new Rule(line.GetProperty("Rule"));
                outputs.Add(new CppInfo
                {
                    Variable = outputVariableValue,
                    Unit = line.GetProperty("Unit"),
                    Type = line.GetVariableType(),
                    Namespace = new EmptyParent(ns),
                    Rules = r.Parts.ToList()
                });
            }

            var code = SumoStringBuilderCache.GetStringAndRelease(cppCode);
            // Every "NAMESPACE__" becomes that last namespace; if no variables were declared, ns
            // stays null and string.Replace removes the placeholder.
            code = code.Replace("NAMESPACE__", ns);

            // Creates one CppCode per distinct location, all sharing the same code text and
            // variable lists; ModelCodeFactory throws unless the location has exactly one ';'.
            foreach (var section in codeSections)
            {
                var modelCode = ModelCodeFactory<CppCode>.Create(section);
                modelCode.Code = code;
                foreach (var input in inputs)
                {
                    // An Undefined type falls back to the type implied by this copy's block name.
                    modelCode.AddInput(
                        new TypedIdentifier(input.Variable, input.Rules, input.Namespace, ((input.Type == VariableType.Undefined) ? SumoCodeExtension.GetVariableTypeByBlock(modelCode.CodeLocation.CodeBlockName) : input.Type), input.Unit));
                }
                foreach (var output in outputs)
                {
                    modelCode.AddOutput(
                        new TypedIdentifier(output.Variable, output.Rules, output.Namespace, ((output.Type == VariableType.Undefined) ? SumoCodeExtension.GetVariableTypeByBlock(modelCode.CodeLocation.CodeBlockName) : output.Type), output.Unit));
                }

                plant.ModelCodeContainer.Add(modelCode.CodeLocation.CodeBlockName, modelCode.CodeLocation.Section, modelCode);
            }
        }

        /// <summary>
        /// Uses only rows whose block name contains "Equilibrium". Each is filed under "ZeroTime"
        /// and "1", and is also registered in the solver configuration for its block, keyed by
        /// $pipe, or by $pu when $pipe is empty.
        /// </summary>
        private void ProcessNRBlock(IEnumerable<SumoCode> codeLines)
        {
            foreach (var codeLine in codeLines)
            {
                var target = codeLine.GetProperty("$info").Split(';')[0];
                if (!target.Contains("Equilibrium"))
                {
                    continue;
                }

                var section = "ZeroTime";
                var block = "1";

                var modelCode = codeLine.ToModelCode(section, block);
                plant.ModelCodeContainer.Add(section, block, modelCode);

                var pipe = codeLine.GetProperty("$pipe");
                var pu = codeLine.GetProperty("$pu");
                plant.ModelCodeContainer.AddToSolverConfiguration(target, string.IsNullOrEmpty(pipe) ? pu : pipe, modelCode, codeLine.GetAlgebraicLoopTarget());
            }
        }

        private void ProcessUnsortedBlock(IEnumerable<SumoCode> codeLines)
        {
            // Regroups rows by ($info, $name); each group becomes one block marked NoSort.
            var codeGroups = GetCodeGroups(codeLines, "$info").ToList();
            var currentLoopGroup = new List<ISortableModelCode>();

            foreach (var group in codeGroups)
            {
                var codeBlock = string.Empty;
                var section = string.Empty;
                ModelCodeBlock modelCode;

                foreach (var codeLine in group.CodeLines)
                {
                    // block and section are overwritten per row, so the block takes the location
                    // of the group's last row. This call also registers dimension rows.
                    PrepareModelCode(codeLine, out codeBlock, out section);
                    var line = codeLine.ToModelCode(codeBlock, section);
                    currentLoopGroup.Add(line);
                }

                modelCode = new ModelCodeBlock(currentLoopGroup, null, new EmptyParent(null), new CodeLocation(codeBlock, section)) { SortingMode = SortingMode.NoSort };

                plant.ModelCodeContainer.Add(codeBlock, section, modelCode);
                currentLoopGroup.Clear();
            }
        }

        /// <summary>
        /// Turns each row into its own single-line block plus an algebraic-loop configuration
        /// entry.
        /// </summary>
        private void ProcessAlgebraicLoop(IEnumerable<SumoCode> codeLines)
        {
            foreach (var codeLine in codeLines)
            {
                var block = string.Empty;
                var targetSection = string.Empty;
                // The decorated section from PrepareModelCode names the target section in the
                // configuration, while the block itself is filed under the raw section from $info.
                PrepareModelCode(codeLine, out block, out targetSection);

                var section = codeLine.GetProperty("$info").Split(';')[1];

                var modelCode = new ModelCodeBlock(new List<ISortableModelCode>(), null, new EmptyParent(null), new CodeLocation(block, section));
                var line = codeLine.ToModelCode(block, section);
                modelCode.ModelCodes.Add(line);
                plant.ModelCodeContainer.Add(block, section, modelCode);
                plant.ModelCodeContainer.AddAlgebraicLoopConfig(line, new AlgebraicLoopConfiguration.ConfigurationData
                {
                    SectionName = targetSection,
                    Target = codeLine.GetAlgebraicLoopTarget(),
                    Value = codeLine.GetProperty("Value"),
                    Minimum = codeLine.GetProperty("Minimum"),
                    Maximum = codeLine.GetProperty("Maximum")
                });
            }
        }

        /// <summary>
        /// Handles rows with no $type one at a time, grouped by ($info, $name). Dimensions are
        /// registered, Call rows become event calls, and all other rows are added as ordinary model
        /// code at their location.
        /// </summary>
        private void ProcessEmptyTableTypes(IEnumerable<SumoCode> codeLines)
        {
            foreach (var cg in GetCodeGroups(codeLines, "$info"))
            {
                foreach (var codeLine in cg.CodeLines)
                {
                    var block = string.Empty;
                    var section = string.Empty;

                    PrepareModelCode(codeLine, out block, out section);

                    if (AddEventCall(codeLine, block, section))
                    {
                        continue;
                    }

                    var modelCode = codeLine.ToModelCode(block, section);
                    plant.ModelCodeContainer.Add(block, section, modelCode);
                }
            }

        }

        #endregion

        /// <summary>
        /// Registers any dimension before working out the location; both steps only read the row.
        /// </summary>
        private void PrepareModelCode(SumoCode codeLine, out string block, out string section)
        {
            ProcessDimension(codeLine);
            ProcessCodeLocation(codeLine, out block, out section);
        }

        private void ProcessDimension(SumoCode codeLine)
        {
            // Only rows whose $varType is "dim" register a dimension, using Default as its value,
            // or Expression when Default is empty.
            if (codeLine.GetProperty("$varType") != "dim")
            {
                return;
            }
            var dimension = codeLine.GetProperty("Default");

            if (string.IsNullOrEmpty(dimension))
            {
                dimension = codeLine.GetProperty("Expression");
            }
            plant.AddDimension(codeLine.GetProperty("Symbol"), dimension);
        }

        /// <summary>
        /// For the Equilibrium block, the section comes from $pipe, or from $pu when $pipe is
        /// empty, instead of from $info. For example, $info "Equilibrium;1" with an empty $pipe and
        /// $pu "3" gives section "3", which is then decorated.
        /// </summary>
        private static void ProcessCodeLocation(SumoCode codeLine, out string block, out string section)
        {
            var codeSection = codeLine.GetProperty("$info").Split(';');
            block = codeSection[0];
            var isEquilibrium = block == "Equilibrium";

            var pipeUnitSectionIndex = codeLine.GetProperty("$pu");
            var pipeSegment = codeLine.GetProperty("$pipe");
            section = isEquilibrium
                ? string.IsNullOrEmpty(pipeSegment) ? pipeUnitSectionIndex : pipeSegment
                : codeSection[1];

            section = DecorateSection(codeLine, block, section);
        }

        /// <summary>
        /// Event blocks prefix the section with $ns, and this check comes first. Otherwise only
        /// SolverConfiguration rows change. Their section becomes the Symbol without array notation
        /// characters, unless a Rule part starting with "Section" exists; in that case it is $ns
        /// plus that part's RegexArg match.
        /// </summary>
        private static string DecorateSection(SumoCode codeLine, string block, string section)
        {
            if (block == "Event")
            {
                return codeLine.GetProperty("$ns") + section;
            }

            if (codeLine.GetProperty("$type") != "SolverConfiguration")
            {
                return section;
            }

            var ruleText = codeLine.GetProperty("Rule");
            if (string.IsNullOrEmpty(ruleText))
            {
                return codeLine.GetProperty("Symbol").Trim(ProcessCodeLexer.Constants.Expansion.ArrayNotationChars);
            }

            var rule = new Rule(ruleText);
            var sectionPart = rule.Parts.FirstOrDefault(p => p.StartsWith("Section"));
            if (string.IsNullOrEmpty(sectionPart))
            {
                return codeLine.GetProperty("Symbol").Trim(ProcessCodeLexer.Constants.Expansion.ArrayNotationChars);
            }

            return codeLine.GetProperty("$ns") + SourceCodeExtension.RegexArg.Match(sectionPart).Value;
        }

        /// <summary>
        /// Returns false when the rule has no "Call" part, so the caller adds the row as normal
        /// code. For a Call row, the target name is the Symbol with $ns removed: $ns "U1_" and
        /// Symbol "U1_Reset" give "Reset". That name must be a section produced by the current
        /// group's expansion; otherwise the exception carries the block, section and name.
        /// </summary>
        private bool AddEventCall(SumoCode codeLine, string block, string section)
        {
            var rule = new Rule(codeLine.GetProperty("Rule"));
            if (!rule.Parts.Contains("Call"))
            {
                return false;
            }

            var ns = codeLine.GetProperty("$ns");
            var symbol = codeLine.GetProperty("Symbol");
            var name = symbol.Replace(ns, "");

            if (!codeSections.Contains(name))
            {
                var ex = new GUIFriendlyException("Event call function name does not match a code section", "@ERROR_SMT_EVENTCALLCODESECTION", ExceptionSource.Sumo);
                ex.Data[ExDataKey.Block] = block;
                ex.Data[ExDataKey.Section] = section;
                ex.Data.Add(Messages.Symbol, name);
                throw ex;
            }

            // Files the event call at the caller's block and decorated section.
            var call = new EventCall { Symbol = symbol, Expression = codeLine.GetProperty("Expression"), Block = block, Section = section };

            plant.ModelCodeContainer.Add(block, section, call.ToModelCode());
            return true;
        }

        /// <summary>
        /// Builds a T from a "Block;Section" key; any other number of ';'-separated parts throws,
        /// with the key in the exception data.
        /// </summary>
        private static class ModelCodeFactory<T> where T : ISortableModelCode, new()
        {
            internal static T Create(string key)
            {
                var keys = key.Split(';');

                if (keys.Length != 2)
                {
                    throw new GUIFriendlyException("Invalid code block or code section from code location key", "@ERROR_SMT_INVALIDCODELOC", ExceptionSource.ProcessCode)
                    {
                        Data = { [ExDataKey.Symbol] = key }
                    };
                }

                var result = new T
                {
                    CodeLocation = new CodeLocation(keys[0], keys[1])
                };
                return result;
            }
        }

        /// <summary>
        /// Holds the details of one variable from a C++ table row; every location's copy receives
        /// them.
        /// </summary>
        private struct CppInfo
        {
            public string Variable;
            public VariableType Type;
            public INamespaceProvider Namespace;
            public string Unit;
            public IList<string> Rules;
        }
    }

    internal class StringLiteralReplacer
    {
        private const string KeyTemplate = "@@";
        internal string Replaced { get; private set;}
        private readonly Dictionary<string, string> literalCatalog = new Dictionary<string, string>();

        internal StringLiteralReplacer(string original)
        {
            Replaced = original;
            // Keys are numbered from 1 in match order.
            var i = 1;

            foreach (Match m in StringLiterals.Matches(original))
            {
                var key = KeyTemplate + i;
                var text = m.Value;
                // Replace swaps every occurrence, so when a repeated literal's own match comes up
                // it is already gone. Its key is catalogued but never appears in Replaced.
                Replaced = Replaced.Replace(text, key);
                literalCatalog[key] = text;
                i++;
            }
        }

        internal string Restore(string source)
        {
            var restored = source;

            // Keys are restored longest first, so "@@1" cannot match the start of "@@10"; an
            // input with ten or more literals depends on that order.
            foreach (var key in literalCatalog.Keys.OrderByDescending(k => k.Length))
            {
                restored = restored.Replace(key, literalCatalog[key]);
            }
            return restored;
        }

        /// <summary>
        /// A literal is a double quote, any run of non-quote characters and the next double quote.
        /// There is no escape handling, so \" ends a literal.
        /// </summary>
        static Regex StringLiterals = new Regex(@"\""[^\""]*\""", RegexOptions.Compiled);
    }
}
