/*
 * Builds a plant's whole model code and writes it out as one XML document with system settings,
 * variable definitions and code blocks. FillIntegratedModelCode first applies instance-level state
 * variable handling and optional plant-wide code. It then gathers code from the model and every
 * process unit into a fresh ModelCodeContainer, checks ports, translates and normalizes the code,
 * and optionally sorts it into algebraic loop sections. GenerateXMLDoc builds the result in memory
 * and is used by SaveModelCodeXMLToFile after it fills the code. StreamToXml writes the same kind
 * of document through an XmlWriter from the ModelCodeContainer and AlgebraicSolverSettings already
 * set, so code must be filled before it runs. Both writers poll the static
 * ExcelParser.IsXmlGenerationCanceled flag and stop when it is set.
 */
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;
using System.Xml;
using System.Text;
using System.Diagnostics;
using System.Text.RegularExpressions;
using SumoModelTranslator16.Utilities;
namespace SumoModelTranslator16
{
    // Utl names this namespace (ExcelParser, Common, ModelCodeHandler); global::Utl is the namespace Utl
    using Utl = SumoModelTranslator16;
    /// <summary>
    /// Top-level model: it is its own namespace parent and the root of the process unit tree, and
    /// it keeps the instance attributes, dimension overrides and the code container that both XML
    /// writers read.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class IntegratedModel : ModelBase, Interfaces.INamespaceProvider, Interfaces.IModelCodeProvider
    {
        /// <summary>
        /// Replaced as a whole by SetSvSubstitutions; while it is empty, ApplyInstanceSVHandling
        /// returns at once and no state variable handling is changed.
        /// </summary>
        CustomStateVariable[] instanceSvSubstitutions = new CustomStateVariable[] { };
        /// <summary>
        /// Kept as a list of pairs, not a dictionary: AddInstanceAttribute refuses a name already
        /// present, so each name holds one value, and every lookup is a linear, case-sensitive
        /// scan.
        /// </summary>
        readonly List<KeyValuePair<string, string>> instanceAttributes = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Maps a dimension-variable text to the dimension text written for arrays that use it;
        /// AddDimension overwrites earlier values, and a missing entry makes the writers fall back
        /// to the identifier's initial dimensions.
        /// </summary>
        readonly Dictionary<string, string> dimensionCatalog = new Dictionary<string, string>();
        /// <summary>
        /// Finds a bracketed name that starts with a letter, a sum(N) token and a handling word;
        /// for "[S] sum(1);Tail" group 1 is "[S]", group 2 "sum(1)" and group 3 "Tail".
        /// </summary>
        static Regex regexFullSumArray = new Regex(@"(\[[a-zA-Z][.\w]*\]).*(sum\(\d+\)).*(Equal|Head|Tail|Free)+", RegexOptions.Compiled);
        /// <summary>
        /// Same as the full pattern but without the handling word; AddParameterInfo uses it only
        /// when the full pattern fails, and then writes handling "Free".
        /// </summary>
        static Regex regexSumArray = new Regex(@"(\[[a-zA-Z][.\w]*\]).*(sum\(\d+\))", RegexOptions.Compiled);
        /// <summary>
        /// Accepts an optional minus, digits, an optional dot with more digits, and an optional
        /// exponent: "10", "-1.5" and "1.5e-3" match, while ".5", "1e" and symbol names do not.
        /// </summary>
        static Regex regexRealNum = new Regex(@"^-?\d+\.?\d*((e[+-]?)?\d+)?$", RegexOptions.Compiled);
        /// <summary>
        /// Cache of all function definitions; GetFunctionDefinitions fills it on first use, and
        /// FillIntegratedModelCode resets it to null so it is rebuilt from the current units.
        /// </summary>
        UniqDictionary<int, FunctionDefinition> AllFunctionDefs = null;

        /// <summary>
        /// These four fields are set by StreamCodeBlocks before any section is streamed and are
        /// read by BuildBlockSectionCDATA and StreamSolverSettings; they hold values for the
        /// current streaming run only.
        /// </summary>
        private Dictionary<string, string> xmlAlgebraicSections;
        /// <summary>
        /// Raw SolverAlg and StepperAlg parameter values, or "" when a parameter is missing; they
        /// are passed unchanged to the streamed integrated solver writer.
        /// </summary>
        private string xmlIntegratedSolverCode;
        private string xmlIntegratedStepperCode;
        private bool xmlIsPhOn;

        /// <summary>
        /// A missing or blank "pH" attribute means false; otherwise Boolean.TryParse must accept
        /// the text, so "true" or "False" work and "1" or "yes" throw.
        /// </summary>
        public bool GetPhCalculationEnabled()
        {
            bool result = false;
            string s = this.GetInstanceAttribute("pH");

            if (string.IsNullOrWhiteSpace(s))
            {
                return false;
            }

            // The thrown exception carries the property name and the raw text so the message can
            // show which value was rejected.
            if(!Boolean.TryParse(s, out result))
            {
                throw new global::Utl.GUIFriendlyException(string.Format("Invalid pH value"), "@ERROR_SMT_INVALIDPHVALUE", global::Utl.ExceptionSource.ProcessCode) { Data = { { global::Utl.ExDataKey.PropertyName, "pH" }, { global::Utl.ExDataKey.PropertyValue, s } } };
            }
            
            return result;
        }

        /// <summary>
        /// Returns "" when no "Gas phase" attribute exists; FillIntegratedModelCode turns this text
        /// into a Handling with Common.GetHandlingFromString.
        /// </summary>
        public string GasPhase
        {
            get
            {
                return this.GetInstanceAttribute("Gas phase");
            }
        } 

        /// <summary>
        /// Returns false and keeps the first value when the name already exists, so a later call
        /// cannot overwrite an attribute.
        /// </summary>
        public bool AddInstanceAttribute(string attrName, string attrValue)
        {
            if (this.InstanceAttributesContains(attrName))
            {
                return false;
            }
            this.instanceAttributes.Add(new KeyValuePair<string, string>(attrName, attrValue));
            return true;
        }

        public bool InstanceAttributesContains(string attrName)
        {
            foreach (KeyValuePair<string, string> item in this.instanceAttributes)
            {
                if (item.Key == attrName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A missing attribute and one stored with an empty value both give "", so callers cannot
        /// tell them apart.
        /// </summary>
        public string GetInstanceAttribute(string attrName)
        {
            foreach (KeyValuePair<string, string> item in this.instanceAttributes)
            {
                if (item.Key == attrName)
                {
                    return item.Value;
                }
            }
            return "";
        }

        CodeContainer _instanceCode = new CodeContainer();
        /// <summary>
        /// The setter links the new container's Parent to this model, so its code resolves its
        /// namespace through GetNamespace.
        /// </summary>
        public CodeContainer InstanceCode { get { return _instanceCode; } 
            set { _instanceCode = value; _instanceCode.Parent = this; }
        }
        public SystemSettings SystemSettings { get; set; }
        public ModelCodeContainer ModelCodeContainer { get; set; }
        /// <summary>
        /// Keyed by algebraic loop section name; FillIntegratedModelCode sets it to the sorter's
        /// result or to an empty dictionary, and both writers skip loop sections that have no entry
        /// here.
        /// </summary>
        public Dictionary<string, LoopSection> AlgebraicSolverSettings { get; set; }
        public IEnumerable<ProcessUnit> ProcessUnits { get; set; }
        Parameters _parameters = new Parameters();
        public Parameters Parameters
        {
            get { return _parameters; }
            // As with InstanceCode, assigning a new Parameters object re-links its Parent to this
            // model.
            set
            {
                _parameters = value;
                _parameters.Parent = this;
            }
        }

        /// <summary>
        /// ProcessUnits starts empty and ModelCodeContainer stays null until
        /// FillIntegratedModelCode creates one; the XML writers read the container, so it must be
        /// filled before they run.
        /// </summary>
        public IntegratedModel() 
        {
            ProcessUnits = new ProcessUnit[0];
            SystemSettings = new SystemSettings(this);
            ModelCodeContainer = null;
        }

        /// <summary>
        /// A later call for the same name replaces the value; for example AddDimension("n", "5")
        /// makes an array whose dimension variables read "n" get dimensions "5".
        /// </summary>
        public void AddDimension(string variableName, string value)
        {
            dimensionCatalog[variableName] = value;
        }

        /// <summary>
        /// System definitions are added first, then those of each unit in ProcessUnits order; every
        /// caller gets the same cached instance until the cache is reset.
        /// </summary>
        public UniqDictionary<int, FunctionDefinition> GetFunctionDefinitions() 
        {
            // This cache belongs to this model, so each translation, which builds its own model,
            // reads its own function definitions.
            if (AllFunctionDefs != null)
            {
                return AllFunctionDefs;
            }
            AllFunctionDefs = new UniqDictionary<int, FunctionDefinition>();
            foreach (KeyValuePair<int, FunctionDefinition> item in SystemSettings.FunctionDefinitions)
            {
                AllFunctionDefs.Add(item.Key, item.Value);
            }
            foreach (ProcessUnit pu in ProcessUnits)
            {
                foreach (KeyValuePair<int, FunctionDefinition> item in pu.FunctionDefinitions)
                {
                    AllFunctionDefs.Add(item.Key, item.Value);
                }
            }
            return AllFunctionDefs;
        }

        /// <summary>
        /// True when the name is a C++ function or keyword, or a function the system code or a
        /// unit defines, by its name or its C++ symbol.
        /// </summary>
        public bool IsFunction(string name)
        {
            // Scans the system and unit definitions on each call instead of using the cached
            // dictionary, so it also sees definitions added after the cache was built.
            return SystemSettings.CPPFunctions.Any(f => f.CPPName == name)
                || SystemSettings.FunctionDefinitions.Values.Concat(ProcessUnits.SelectMany(pu => pu.FunctionDefinitions.Values))
                    .Any(f => f.FunctionName == name || f.CPPSymbol == name);
        }

        /// <summary>
        /// Fills the code before building the document; the result is null when generation is
        /// cancelled part way.
        /// </summary>
        private XmlDocument GetModelCodeXML()
        {
            Utl.ExcelParser.Log("IntegratedModel.GetModelCodeXML() started");
            FillIntegratedModelCode();
            XmlDocument result = this.GenerateXMLDoc();
            Utl.ExcelParser.Log("IntegratedModel.GetModelCodeXML() ended");
            return result;
        }

        /// <summary>
        /// Builds the document in fixed order: system settings, variable definitions, a Functions
        /// block, one block per ModelCodeCont key, and finally the steady state solver.
        /// </summary>
        public XmlDocument GenerateXMLDoc()
        {
            // Runs on the container before any node is built, as StreamToXml does too.
            this.ModelCodeContainer.AddAlgebraicLoopError();

            XmlDocument xmldoc = new XmlDocument();
            XmlNode nodeModel = xmldoc.CreateElement("model");
            xmldoc.AppendChild(nodeModel);

            XmlNode nodeSystemSettings = xmldoc.CreateElement("systemsettings");
            nodeModel.AppendChild(nodeSystemSettings);
            // Must run before CreateSystemParameters so the AlgebraicModel and IntegratedModel
            // parameter values written below reflect the code that is present.
            this.SetCodeDependentSystemSettings();
            CreateSystemParameters(xmldoc, nodeSystemSettings);

            XmlNode nodeVariableDefinitions = xmldoc.CreateElement("variabledefinitions");
            nodeModel.AppendChild(nodeVariableDefinitions);
            this.CreateVariableDefinitions(this.ModelCodeContainer, xmldoc, nodeVariableDefinitions);

            XmlNode nodeCodeBlocks = xmldoc.CreateElement("codeblocks");
            nodeModel.AppendChild(nodeCodeBlocks);

            this.CreateFunctionDefinitions(xmldoc, nodeCodeBlocks);

            // All loop sections are rendered once up front so each root loop can inline the text
            // of the loops it calls by name.
            Dictionary<string, string> algebraicLoopSections = this.CreateAlgebraicSections(this.ModelCodeContainer);

            Utl.ExcelParser.Log("IntegratedModel.GetModelCodeXML() starting iteration");

            // Flattens every parameter list to find the solver and stepper choices; when either is
            // missing, the Integrated solver name keeps its settings value or "default".
            List<Parameter> systemParameters = this.SystemSettings.SystemParameters != null
                ? this.SystemSettings.SystemParameters.ParameterEntries.SelectMany((ParentedInfoTypeList<Parameter> paramList) => paramList).ToList()
                : new List<Parameter>();

            Parameter solverParam = systemParameters.FirstOrDefault(p => p.Symbol.Equals("SolverAlg"));
            Parameter stepperParam = systemParameters.FirstOrDefault(p => p.Symbol.Equals("StepperAlg"));

            // Read once here, so an invalid pH value throws before any block is written.
            bool isPHOn = this.GetPhCalculationEnabled();
            
            // Blocks are written in the key order of ModelCodeContainer.ModelCodeCont; a
            // cancellation at any point discards the whole document by returning null.
            foreach (string blockName in this.ModelCodeContainer.ModelCodeCont.Keys)
            {
                if (Utl.ExcelParser.IsXmlGenerationCanceled)
                {
                    return null;
                }
                Utl.ExcelParser.Log("IntegratedModel.GetModelCodeXML() Iterating on block: " + blockName);

                XmlNode nodeBlock = xmldoc.CreateElement("block");
                XmlAttribute blockNameAttr = xmldoc.CreateAttribute("name");
                blockNameAttr.Value = blockName;
                nodeBlock.Attributes.Append(blockNameAttr);
                nodeCodeBlocks.AppendChild(nodeBlock);

                foreach (string sectionName in this.ModelCodeContainer.ModelCodeCont[blockName].Keys)
                {
                    if (Utl.ExcelParser.IsXmlGenerationCanceled)
                    {
                        return null;
                    }
                    XmlNode nodeBlockSection = xmldoc.CreateElement("blocksection");
                    XmlAttribute blockSectionNameAttr = xmldoc.CreateAttribute("id");
                    blockSectionNameAttr.Value = sectionName;
                    nodeBlockSection.Attributes.Append(blockSectionNameAttr);
                    XmlNode nodeBlockCodeSection = xmldoc.CreateElement("code");
                    // The CDATA starts with a newline so the code text begins on its own line
                    // inside the code element.
                    XmlCDataSection block = xmldoc.CreateCDataSection("\n");

                    StringBuilder strBlock = new StringBuilder();
                    bool cppGenerated = false;

                    // AlgebraicLoop sections are not rendered from their own entries here; their
                    // code only arrives through inlining in the switch below.
                    if (blockName != "AlgebraicLoop")
                    {
                        foreach (Interfaces.ISortableModelCode cde in this.ModelCodeContainer.ModelCodeCont[blockName][sectionName])
                        {
                            cde.ToCPPString(ref strBlock);
                            cppGenerated = true;
                        }
                        // Every '[' and ']' in the generated text becomes '(' and ')', for example
                        // "x[2]" becomes "x(2)"; this applies to the whole text.
                        block.AppendData(strBlock.ToString().Replace("[", "(").Replace("]", ")"));
                    }

                    switch (blockName)
                    {
                        case "AlgebraicLoop":
                            // Only loop sections with a settings entry are written; a nested loop
                            // (one with a ParentLoop) is skipped because its code is inlined into
                            // the root loop's text.
                            if (this.AlgebraicSolverSettings.ContainsKey(sectionName) && this.AlgebraicSolverSettings[sectionName] != null)
                            {
                                if (this.AlgebraicSolverSettings[sectionName].ParentLoop != null)
                                {
                                    break; // for nested loops it only needed in the root invoker
                                }
                                nodeBlock.AppendChild(nodeBlockSection);
                                // The solver node comes from XmlAlgebraicLoopSolver, and the code
                                // element is placed inside it rather than directly under the
                                // blocksection.
                                XmlNode nodeSolver = new XmlAlgebraicLoopSolver(AlgebraicSolverSettings, sectionName, xmldoc).GenerateSolverNodeNew();

                                nodeSolver.AppendChild(nodeBlockCodeSection);
                                nodeBlockSection.AppendChild(nodeSolver);
                                // Adds the root loop's text with every nested call_AlgebraicLoop_
                                // call replaced by that loop's code.
                                block.AppendData(this.InlineAlgebraicLoopFunctionCall(algebraicLoopSections, sectionName));
                            }
                            break;
                        // The solver name starts as the SolverSettings entry for this block and
                        // section, or "default", and may be overridden below by the system
                        // parameters.
                        case "Integrated":
                            nodeBlock.AppendChild(nodeBlockSection);
                            XmlNode nodeSolverInt = xmldoc.CreateElement("solver");
                            XmlAttribute solverAttrIntType = xmldoc.CreateAttribute("type");
                            CodeLocation cLoc = new CodeLocation(blockName, sectionName);
                            solverAttrIntType.Value = "ode";
                            nodeSolverInt.Attributes.Append(solverAttrIntType);
                            XmlAttribute solverAttrIntName = xmldoc.CreateAttribute("name");
                            solverAttrIntName.Value = this.SystemSettings.SolverSettings.ContainsKey(cLoc) ? this.SystemSettings.SolverSettings[cLoc].Name : "default";
                            nodeSolverInt.Attributes.Append(solverAttrIntName);

                            // Pairs of (StepperAlg, SolverAlg) values choose name and stepper:
                            // (1,1) gives euler/fixed, (2,1) euler/double, (3,2) rk5/dp5, (4,4)
                            // bdf/bdf, (6,6) adams/adams and (7,7) radau/radau.
                            if (stepperParam != null && solverParam != null)
                            {
                                if (stepperParam.Value.Equals("1") && solverParam.Value.Equals("1"))
                                {
                                    solverAttrIntName.Value = "euler";
                                    XmlAttribute solverAttrIntStepper = xmldoc.CreateAttribute("stepper");
                                    solverAttrIntStepper.Value = "fixed";
                                    nodeSolverInt.Attributes.Append(solverAttrIntStepper);
                                }
                                else if (stepperParam.Value.Equals("2") && solverParam.Value.Equals("1"))
                                {
                                    solverAttrIntName.Value = "euler";
                                    XmlAttribute solverAttrIntStepper = xmldoc.CreateAttribute("stepper");
                                    solverAttrIntStepper.Value = "double";
                                    nodeSolverInt.Attributes.Append(solverAttrIntStepper);
                                }
                                else if (stepperParam.Value.Equals("3") && solverParam.Value.Equals("2"))
                                {
                                    solverAttrIntName.Value = "rk5";
                                    XmlAttribute solverAttrIntStepper = xmldoc.CreateAttribute("stepper");
                                    solverAttrIntStepper.Value = "dp5";
                                    nodeSolverInt.Attributes.Append(solverAttrIntStepper);
                                }
                                else if (stepperParam.Value.Equals("4") && solverParam.Value.Equals("4"))
                                {
                                    solverAttrIntName.Value = "bdf";
                                    XmlAttribute solverAttrIntStepper = xmldoc.CreateAttribute("stepper");
                                    solverAttrIntStepper.Value = "bdf";
                                    nodeSolverInt.Attributes.Append(solverAttrIntStepper);
                                }
                                else if (stepperParam.Value.Equals("6") && solverParam.Value.Equals("6"))
                                {
                                    solverAttrIntName.Value = "adams";
                                    XmlAttribute solverAttrIntStepper = xmldoc.CreateAttribute("stepper");
                                    solverAttrIntStepper.Value = "adams";
                                    nodeSolverInt.Attributes.Append(solverAttrIntStepper);
                                }
                                else if (stepperParam.Value.Equals("7") && solverParam.Value.Equals("7"))
                                {
                                    solverAttrIntName.Value = "radau";
                                    XmlAttribute solverAttrIntStepper = xmldoc.CreateAttribute("stepper");
                                    solverAttrIntStepper.Value = "radau";
                                    nodeSolverInt.Attributes.Append(solverAttrIntStepper);
                                }
                                else
                                {
                                    // Any other pair keeps the name chosen above, adds no stepper
                                    // attribute and only logs a warning.
                                    Utl.ExcelParser.Log("Warning: no solver settings!");
                                }
                            }

                            nodeBlockSection.AppendChild(nodeSolverInt);
                            nodeSolverInt.AppendChild(nodeBlockCodeSection);
                            break;

                        case "Equilibrium":
                            // With pH calculation off, the section node is never attached, so its
                            // rendered code is dropped from the document.
                            if (!isPHOn)
                                break;
                            nodeBlock.AppendChild(nodeBlockSection);
                            

                            // Without a solver configuration for this section, the blocksection is
                            // added without a solver or code child.
                            if (this.ModelCodeContainer.SolverConfig.ContainsKey("Equilibrium") && this.ModelCodeContainer.SolverConfig["Equilibrium"].ContainsKey(sectionName))
                            {
                            SolverConfiguration currentConfig = this.ModelCodeContainer.SolverConfig["Equilibrium"][sectionName];
                            // Target i is prefixed with the normalized namespace of code i's first
                            // left-hand identifier and passed through Common.StringToCPP, so Codes
                            // must not outnumber Targets.
                            List<string> nodeNames = currentConfig.Codes
                                    .Select((c, i) => Common.StringToCPP(c.GetLHSIdentifiers().First().NormalizedNamespace + currentConfig.Targets[i]))
                                    .ToList();

                            // Writes the new names back into the stored configuration, which
                            // XmlEquilibriumSolver then reads.
                            currentConfig.Targets = nodeNames;
                            XmlNode nodeEquSolver = new XmlEquilibriumSolver(ModelCodeContainer, sectionName, xmldoc).GenerateSolverNodeNew();
                            nodeEquSolver.AppendChild(nodeBlockCodeSection);
                            nodeBlockSection.AppendChild(nodeEquSolver);
                            }

                            break;
                        default:
                            nodeBlock.AppendChild(nodeBlockSection);
                            nodeBlockSection.AppendChild(nodeBlockCodeSection);
                            break;
                    }
                    // For sections whose node was not attached above, this code element is not in
                    // the tree, so the text goes nowhere.
                    nodeBlockCodeSection.AppendChild(block);
                }
            }

            if (Utl.ExcelParser.IsXmlGenerationCanceled)
            {
                return null;
            }
            Utl.ExcelParser.Log("IntegratedModel.GetModelCodeXML() steady state started.");
            // Create returns null when no steady state solver is needed; otherwise the document
            // must already hold a block named SteadyState, which comes from a ModelCodeCont key.
            XmlSteadyStateSolver sss = XmlSteadyStateSolver.Create(xmldoc);
            if (sss != null)
            {
                XmlNode node1 = xmldoc.DocumentElement.SelectSingleNode(string.Format("//{0}[@name='{1}']", "block", "SteadyState"));
                node1.Attributes.Append(xmldoc.CreateAttribute("name")).Value = "SteadyState";
                XmlNode nodeBlockSection = node1.AppendChild(xmldoc.CreateElement("blocksection"));
                nodeBlockSection.Attributes.Append(xmldoc.CreateAttribute("id")).Value = "1";
                XmlCDataSection blokc = nodeBlockSection.AppendChild(sss.GenerateSolverNode()).AppendChild(xmldoc.CreateElement("code")).AppendChild(xmldoc.CreateCDataSection("\n")) as XmlCDataSection;
                // The steady state code is a fixed call text, not taken from any section.
                blokc.AppendData("ode_Integrated_1(0, val, tmpderivative);");
            }

            return xmldoc;
        }

        /// <summary>
        /// Sets the AlgebraicModel and IntegratedModel parameters to "1" when the matching block
        /// has at least one code entry and to "0" otherwise; both writers call it before writing
        /// parameters.
        /// </summary>
        private void SetCodeDependentSystemSettings()
        {
            if (this.SystemSettings.SystemParameters == null)
            {
                Utl.ExcelParser.Log("Warning: No System parameters!");
                return;
            }

            // Matching entries are collected into a list first, then their values are assigned.
            this.SystemSettings.SystemParameters.ParameterEntries.SelectMany(pe => pe, (pe, p) => new { pe, p })
                .Where(a => a.p.Symbol == "AlgebraicModel" || a.p.Symbol == "IntegratedModel")
                .Select(a => a.p)
                .ToList()
                .ForEach(msp =>
                {
                    switch (msp.Symbol)
                    {
                        case "AlgebraicModel":
                            msp.Value = this.HasAlgebraicCode() ? "1" : "0";
                            break;
                        case "IntegratedModel":
                            msp.Value = this.HasItegratedCode() ? "1" : "0";
                            break;
                        default:
                            msp.Value = "0";
                            break;
                    }
                });
        }

        /// <summary>
        /// Indexes "Algebraic" directly, so ModelCodeCont must contain that key; the same holds for
        /// "Integrated" below.
        /// </summary>
        private bool HasAlgebraicCode()
        {
            return this.ModelCodeContainer.ModelCodeCont["Algebraic"].Values
                .Any(codeSection => codeSection.Any());
        }
        private bool HasItegratedCode()
        {
            return this.ModelCodeContainer.ModelCodeCont["Integrated"].Values
                .Any(codeSection => codeSection.Any());
        }

        /// <summary>
        /// Repeatedly replaces the first call_AlgebraicLoop_&lt;name&gt;(); with that loop's text
        /// until none are left; for example "a; call_AlgebraicLoop_B(); c;" with B = "b;" becomes
        /// "a; b; c;".
        /// </summary>
        private string InlineAlgebraicLoopFunctionCall(Dictionary<string, string> algebraicLoopSections, string section)
        {
            string strBlock = algebraicLoopSections[section];

            // Ends only when every call has been inlined: each call must be written exactly as
            // call_AlgebraicLoop_<name>();, each name must be a key of the dictionary, and loops
            // must not call one another in a cycle.
            while (strBlock.Contains("call_AlgebraicLoop_"))
            {
                int prefixIndex = strBlock.IndexOf("call_AlgebraicLoop_") + "call_AlgebraicLoop_".Length;
                int postFixLength = strBlock.IndexOf("(", prefixIndex) - prefixIndex;
                string loopName = strBlock.Substring(prefixIndex, postFixLength);

                // Replace swaps every occurrence of this call at once, and an inlined text may
                // bring in further calls, which the next pass handles.
                strBlock = strBlock.Replace("call_AlgebraicLoop_" + loopName + "();", algebraicLoopSections[loopName]);
            }
            return strBlock;
        }

        /// <summary>
        /// Returns an empty dictionary when there is no AlgebraicLoop block; otherwise one rendered
        /// text per section, with the same bracket replacement as other blocks.
        /// </summary>
        private Dictionary<string, string> CreateAlgebraicSections(ModelCodeContainer modelCodeContainer)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (!modelCodeContainer.ModelCodeCont.ContainsKey("AlgebraicLoop"))
            {
                return result;
            }

            foreach (string section in modelCodeContainer.ModelCodeCont["AlgebraicLoop"].Keys)
            {
                StringBuilder strBlock = new StringBuilder();

                foreach (Interfaces.ISortableModelCode cde in modelCodeContainer.ModelCodeCont["AlgebraicLoop"][section])
                {
                    cde.ToCPPString(ref strBlock);
                }
                // Dictionary.Add throws on a repeated key, but the section keys come from a
                // dictionary and are unique.
                result.Add(section, strBlock.ToString().Replace("[", "(").Replace("]", ")"));
            }
            return result;
        }

        /// <summary>
        /// Writes one Functions block before the model blocks; each definition becomes a
        /// blocksection with an id, a parameter element per constraint, a return element and its
        /// C++ code.
        /// </summary>
        private void CreateFunctionDefinitions(XmlDocument xmldoc, XmlNode codeBlocks)
        {
            Utl.ExcelParser.Log("IntegratedModel.CreateFunctionDefinitions(...) started");

            XmlNode nodeBlock = xmldoc.CreateElement("block");
            XmlAttribute blockNameAttr = xmldoc.CreateAttribute("name");
            blockNameAttr.Value = "Functions";
            nodeBlock.Attributes.Append(blockNameAttr);
            codeBlocks.AppendChild(nodeBlock);

            foreach (KeyValuePair<int, FunctionDefinition> funcDef in this.GetFunctionDefinitions())
            {
                XmlNode nodeBlockSection = xmldoc.CreateElement("blocksection");
                XmlAttribute blockSectionNameAttr = xmldoc.CreateAttribute("id");
                // The section id is the C++ symbol, so generated code refers to the function by
                // that name.
                blockSectionNameAttr.Value = funcDef.Value.CPPSymbol;
                nodeBlockSection.Attributes.Append(blockSectionNameAttr);
                nodeBlock.AppendChild(nodeBlockSection);

                foreach (ParameterConstraints pc in funcDef.Value.ParameterConstraints)
                {

                    XmlNode nodeParameterConstraint = xmldoc.CreateElement("parameter");
                    XmlAttribute name = xmldoc.CreateAttribute("name");
                    name.Value = pc.Name;
                    nodeParameterConstraint.Attributes.Append(name);
                    XmlAttribute valuetype = xmldoc.CreateAttribute("valuetype");
                    valuetype.Value = pc.ValueType.ToString();
                    nodeParameterConstraint.Attributes.Append(valuetype);
                    XmlAttribute datatype = xmldoc.CreateAttribute("datatype");
                    datatype.Value = pc.DataType.ToString();
                    nodeParameterConstraint.Attributes.Append(datatype);

                    nodeBlockSection.AppendChild(nodeParameterConstraint);
                }

                // The return element follows all parameter elements, so readers can take
                // parameters in constraint order.
                XmlNode nodeReturn = xmldoc.CreateElement("return");
                XmlAttribute valuetypeReturn = xmldoc.CreateAttribute("valuetype");
                valuetypeReturn.Value = funcDef.Value.ReturnValueType.ToString();
                nodeReturn.Attributes.Append(valuetypeReturn);
                XmlAttribute datatypeReturn = xmldoc.CreateAttribute("datatype");
                datatypeReturn.Value = funcDef.Value.ReturnDataType.ToString();
                nodeReturn.Attributes.Append(datatypeReturn);

                nodeBlockSection.AppendChild(nodeReturn);

                XmlNode nodeBlockCodeSection = xmldoc.CreateElement("code");
                XmlCDataSection block = xmldoc.CreateCDataSection("\n");
                block.AppendData(funcDef.Value.GetCPPExpression());
                nodeBlockSection.AppendChild(nodeBlockCodeSection);
                nodeBlockCodeSection.AppendChild(block);
            }
            Utl.ExcelParser.Log("IntegratedModel.CreateFunctionDefinitions(...) end.");
        }

        /// <summary>
        /// Writes one variable element per distinct C++ name; when several identifiers share a
        /// name, only the first one met in the set supplies the attributes.
        /// </summary>
        private void CreateVariableDefinitions(ModelCodeContainer codeContainer, XmlDocument xmldoc, XmlNode variabledefinitions)
        {
            Utl.ExcelParser.Log("IntegratedModel.CreateVariableDefinitions(...) started.");
            HashSet<TypedIdentifier> variables = codeContainer.GetAllIdentifiersWithReorderedDimensions();

            HashSet<string> distinctVariables = new HashSet<string>();
            List<Parameter> systemParameters = this.SystemSettings.SystemParameters != null
                ? this.SystemSettings.SystemParameters.GetParameters()
                : new List<Parameter>();

            foreach (TypedIdentifier id in variables)
            {
                if (distinctVariables.Contains(id.CPPVariableName))
                {
                    continue;
                }
                distinctVariables.Add(id.CPPVariableName);

                XmlNode nodeVariable = xmldoc.CreateElement("variable");
                XmlAttribute variableAttrCName = xmldoc.CreateAttribute("cname");
                variableAttrCName.Value = id.CPPVariableName;
                nodeVariable.Attributes.Append(variableAttrCName);

                //Set namespace
                XmlAttribute variableAttrNamespace = xmldoc.CreateAttribute("namespace");

                // For an identifier without parent, the namespace is the symbol's text before its
                // last "__": "Sumo__Plant__x" gives "Sumo__Plant", and a symbol without "__" gives
                // "".
                if (id.Parent == null) //system parameter is an exception where the parent belongs the top model
                {
                    variableAttrNamespace.Value = System.Text.RegularExpressions.Regex.Match(id.Symbol, @".*(?=__)").Value;
                }
                else
                {
                    // Otherwise the normalized namespace, or the parent's, with dots made
                    // underscores and trailing underscores trimmed: "Sumo.." becomes "Sumo__" and
                    // then "Sumo".
                    variableAttrNamespace.Value = (string.IsNullOrEmpty(id.NormalizedNamespace) ? id.Parent.GetNamespace() : id.NormalizedNamespace).Replace(".", "_").TrimEnd("_".ToCharArray());
                }
                nodeVariable.Attributes.Append(variableAttrNamespace);

                XmlAttribute variableAttrName = xmldoc.CreateAttribute("name");
                // Every occurrence of the namespace is removed from the C++ name and leading
                // underscores are trimmed: "Sumo__Plant__x" with namespace "Sumo__Plant" gives
                // "__x" and then "x".
                variableAttrName.Value = variableAttrCName.Value.Replace(variableAttrNamespace.Value, "").TrimStart(new char[] { '_' });
                nodeVariable.Attributes.Append(variableAttrName);

                XmlAttribute varableAttrDataType = xmldoc.CreateAttribute("datatype");
                varableAttrDataType.Value = id.DataType.ToString();
                // Arrays get the enum name of ValueType.ARRAY appended to their data type and two
                // extra attributes: dimension variables and dimensions.
                if (id.ValueType == ValueType.ARRAY)
                {
                    varableAttrDataType.Value += ValueType.ARRAY;
                    XmlAttribute variableAttrDimensionVariables = xmldoc.CreateAttribute("arrayDimensionVariables");
                    variableAttrDimensionVariables.Value = string.IsNullOrEmpty(id.Dimension) ? Utl.Common.GetCommaSeparatedList(id.ArrayDimensionVariables) : id.Dimension;
                    XmlAttribute variableAttrDimensions = xmldoc.CreateAttribute("dimensions");

                    string dimensions;
                    // The catalog is looked up with the whole dimension-variable text; a missing
                    // or empty entry falls back to the identifier's initial dimensions.
                    dimensionCatalog.TryGetValue(variableAttrDimensionVariables.Value, out dimensions);
                    variableAttrDimensions.Value = string.IsNullOrEmpty(dimensions) ? Utl.Common.GetCommaSeparatedList(id.InitialDimensions) : dimensions;
                    nodeVariable.Attributes.Append(variableAttrDimensions);
                    nodeVariable.Attributes.Append(variableAttrDimensionVariables);
                }
                nodeVariable.Attributes.Append(varableAttrDataType);

                XmlAttribute variableAttrType = xmldoc.CreateAttribute("type");
                variableAttrType.Value = id.VariableType.ToString();
                // Parameter limits and array rules are added before the type attribute, so they
                // come earlier in the element's attribute order.
                if (id.VariableType == VariableType.Parameter)
                {
                    AddParameterInfo(xmldoc, nodeVariable, id, systemParameters);
                }
                nodeVariable.Attributes.Append(variableAttrType);

                if (id.VariableType == VariableType.StateVariable)
                {
                    XmlAttribute variableAttrDependsOn = xmldoc.CreateAttribute("dependsOn");
                    // Uses the parent's namespace with dots made underscores and not trimmed, so
                    // parent namespace "Sumo.Plant." and name "x" give "Sumo_Plant_dx_dt".
                    var tmpNamespace = id.Parent == null 
                        ? variableAttrNamespace.Value 
                        : id.Parent.GetNamespace().Replace(".", "_");
                    variableAttrDependsOn.Value = tmpNamespace + "d" + variableAttrName.Value + "_dt";
                    nodeVariable.Attributes.Append(variableAttrDependsOn);
                }

                XmlNode nodeSumoSymbol = xmldoc.CreateElement("sumosymbol");
                // Falls back to the name attribute when no symbol is set; a set symbol is passed
                // through Common.CommaToUnderscore first.
                if (string.IsNullOrEmpty(id.SumoSymbol))
                {
                    nodeSumoSymbol.InnerText = variableAttrName.Value;
                }
                else
                {
                    nodeSumoSymbol.InnerText = Utl.Common.CommaToUnderscore(id.SumoSymbol);
                }
                nodeVariable.AppendChild(nodeSumoSymbol);

                XmlNode nodeFmtString = xmldoc.CreateElement("formatstring");
                nodeFmtString.InnerText = string.Empty;
                nodeVariable.AppendChild(nodeFmtString);

                XmlNode nodeUnit = xmldoc.CreateElement("unit");
                // A formatstring element is always written empty before the unit.
                nodeUnit.InnerText = UnitWorkaround(id);
                nodeVariable.AppendChild(nodeUnit);

                variabledefinitions.AppendChild(nodeVariable);
            }

            Utl.ExcelParser.Log("IntegratedModel.CreateVariableDefinitions(...) end.");
        }

        /// <summary>
        /// Adds llimit and hlimit attributes, and at most one array rule element, only for
        /// identifiers whose parent is a Parameter.
        /// </summary>
        private void AddParameterInfo(XmlDocument xmldoc, XmlNode variabledefinition, TypedIdentifier identifier, List<Parameter> sysParams)
        {
            Parameter parameter = identifier.Parent as Parameter;
            if (parameter == null)
            {
                return;
            }

            // Reads the namespace attribute that CreateVariableDefinitions appended earlier, so
            // that attribute must already be present.
            string namespaceValue = variabledefinition.Attributes.GetNamedItem("namespace").Value;

            // An empty limit still produces the attribute, with an empty value.
            string lowLimit = "";
            if (!string.IsNullOrEmpty(parameter.LowLimit))
            {
                // A numeric limit is copied as written; any other text is treated as a symbol.
                if (regexRealNum.IsMatch(parameter.LowLimit))
                {
                    lowLimit = parameter.LowLimit;
                }
                else
                {
                    // A limit symbol that names a system parameter becomes its C++ symbol;
                    // otherwise it is qualified as namespace + "__" + symbol, so "Kmax" in
                    // "Sumo__Plant" gives "Sumo__Plant__Kmax".
                    Parameter findLlSp = sysParams.FirstOrDefault(p => p.Symbol == parameter.LowLimit);
                    lowLimit = findLlSp == null ? namespaceValue + "__" + parameter.LowLimit : findLlSp.CPPSymbol;
                }
            }
            XmlAttribute variableAttrLlimit = variabledefinition.Attributes.Append(xmldoc.CreateAttribute("llimit"));
            variableAttrLlimit.Value = lowLimit;

            string highLimit = "";
            if (!string.IsNullOrEmpty(parameter.HighLimit))
            {
                if (regexRealNum.IsMatch(parameter.HighLimit))
                {
                    highLimit = parameter.HighLimit;
                }
                else
                {
                    Parameter findHlSp = sysParams.FirstOrDefault(p => p.Symbol == parameter.HighLimit);
                    highLimit = findHlSp == null ? namespaceValue + "__" + parameter.HighLimit : findHlSp.CPPSymbol;
                }
            }

            XmlAttribute variableAttrHlimit = variabledefinition.Attributes.Append(xmldoc.CreateAttribute("hlimit"));
            variableAttrHlimit.Value = highLimit;

            // Rules are joined with ";" so one pattern can span several rules: ["[S] sum(1)",
            // "Tail"] becomes "[S] sum(1);Tail", giving rule "sum(1)" with handling "Tail".
            if (identifier.Rules.Any())
            {
                string ruleList = string.Join(";", identifier.Rules);

                // A full match wins and returns, so the sum-only pattern is tried only when no
                // handling word follows.
                Match match1 = regexFullSumArray.Match(ruleList);
                if (match1.Success && match1.Groups.Count == 4)
                {
                    XmlElement arrayRuleElement = xmldoc.CreateElement("array");
                    arrayRuleElement.Attributes.Append(xmldoc.CreateAttribute("rule")).Value = match1.Groups[2].Value;
                    arrayRuleElement.Attributes.Append(xmldoc.CreateAttribute("handling")).Value = match1.Groups[3].Value;
                    variabledefinition.AppendChild(arrayRuleElement);
                    return;
                }

                Match match2 = regexSumArray.Match(ruleList);
                if (match2.Success && match2.Groups.Count == 3)
                {
                    XmlElement arrayRuleElement = xmldoc.CreateElement("array");
                    arrayRuleElement.Attributes.Append(xmldoc.CreateAttribute("rule")).Value = match2.Groups[2].Value;
                    arrayRuleElement.Attributes.Append(xmldoc.CreateAttribute("handling")).Value = "Free";
                    variabledefinition.AppendChild(arrayRuleElement);
                }
            }  

        }

        /// <summary>
        /// Returns the identifier's unit or "", unless its parent is a SimpleAssignment with a unit
        /// that does not contain "MODEL."; in that case the assignment's unit is used.
        /// </summary>
        private static string UnitWorkaround(TypedIdentifier id) 
        {
            string value = string.IsNullOrEmpty(id.Unit) ? "" : id.Unit;
            if (id.Parent == null)
            {
                return value;
            }
            SimpleAssignment assignment = id.Parent as SimpleAssignment;
            if (assignment != null && !string.IsNullOrEmpty(assignment.Unit))
            {
                if (assignment.Unit.Contains("MODEL."))
                {
                    return value;
                }
                return assignment.Unit;
            }
            return value;
        }

        /// <summary>
        /// Writes one systemparameter element per parameter with C++ name, namespace, name, data
        /// type and value; nothing is written when there are no system parameters.
        /// </summary>
        private void CreateSystemParameters(XmlDocument xmldoc, XmlNode systemsettings)
        {
            if (this.SystemSettings.SystemParameters == null)
            {
                return;
            }
            Utl.ExcelParser.Log("IntegratedModel.CreateSystemParameters(...) started.");

            foreach (ParentedInfoTypeList<Parameter> paramList in this.SystemSettings.SystemParameters.ParameterEntries)
            {
                foreach (Parameter p in paramList)
                {
                    XmlNode nodeSystemParameter = xmldoc.CreateElement("systemparameter");
                    XmlAttribute idAttrCname = xmldoc.CreateAttribute("cname");
                    // Leading dots are dropped and the rest is joined to the model namespace with
                    // dots made underscores: "SolverAlg" gives "Sumo__SolverAlg".
                    idAttrCname.Value = (this.GetNamespace() + p.Symbol.TrimStart(".".ToCharArray())).Replace(".", "_");
                    if (nodeSystemParameter.Attributes != null) nodeSystemParameter.Attributes.Append(idAttrCname);

                    XmlAttribute variableAttrNamespace = xmldoc.CreateAttribute("namespace");
                    // The namespace is "Sumo..", which becomes "Sumo__" and then "Sumo" after
                    // trailing underscores are trimmed.
                    variableAttrNamespace.Value = this.GetNamespace().Replace(".", "_").TrimEnd("_".ToCharArray());
                    if (nodeSystemParameter.Attributes != null) nodeSystemParameter.Attributes.Append(variableAttrNamespace);

                    XmlAttribute variableAttrName = xmldoc.CreateAttribute("name");
                    variableAttrName.Value = p.Symbol.TrimStart(".".ToCharArray()).Replace(".", "_");
                    if (nodeSystemParameter.Attributes != null) nodeSystemParameter.Attributes.Append(variableAttrName);

                    XmlAttribute valueAttrDatatype = xmldoc.CreateAttribute("datatype");
                    valueAttrDatatype.Value = p.DataType.ToString();
                    // As for variables, array parameters get the ARRAY enum name appended to their
                    // data type.
                    if (p.ValueType == ValueType.ARRAY)
                    {
                        valueAttrDatatype.Value += ValueType.ARRAY.ToString();
                    }
                    if (nodeSystemParameter.Attributes != null) nodeSystemParameter.Attributes.Append(valueAttrDatatype);

                    XmlAttribute idAttrValue = xmldoc.CreateAttribute("value");
                    idAttrValue.Value = p.Value;
                    if (nodeSystemParameter.Attributes != null) nodeSystemParameter.Attributes.Append(idAttrValue);

                    systemsettings.AppendChild(nodeSystemParameter);
                }
            }

            Utl.ExcelParser.Log("IntegratedModel.CreateSystemParameters(...) end.");
        }

        /// <summary>
        /// Clears the cancel flag before and after generation, so a cancel request only affects
        /// this run.
        /// </summary>
        public void SaveModelCodeXMLToFile(string fileName)
        {
            Utl.ExcelParser.IsXmlGenerationCanceled = false;
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.ConformanceLevel = ConformanceLevel.Document;
            settings.OmitXmlDeclaration = false;
            settings.CloseOutput = true;
            settings.Indent = true;
            settings.IndentChars = "  ";
            settings.NewLineHandling = NewLineHandling.Replace;

            // Fills the code and builds the document, or returns null when cancelled.
            XmlDocument xdoc = this.GetModelCodeXML();

            // On cancellation nothing is written, so an existing file at that path keeps its
            // content.
            Utl.ExcelParser.IsXmlGenerationCanceled = false;
            if (xdoc == null)
            {
                Utl.ExcelParser.Log();
                Utl.ExcelParser.Log("XML generation aborted!");
                return;
            }

            // File.CreateText creates or overwrites the file; the document content is written
            // through an indenting writer using two spaces.
            using (StreamWriter sw = File.CreateText(fileName))
            {
                using (XmlWriter writer = XmlWriter.Create(sw, settings))
                {
                    xdoc.WriteContentTo(writer);
                }
            }
        }

        /// <summary>
        /// Writes the same kind of document as GenerateXMLDoc straight to the file through an
        /// XmlWriter, using the code already in ModelCodeContainer without filling it first.
        /// </summary>
        public void StreamToXml(string fileName)
        {
            Utl.ExcelParser.IsXmlGenerationCanceled = false;
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.ConformanceLevel = ConformanceLevel.Document;
            settings.OmitXmlDeclaration = false;
            settings.CloseOutput = true;
            settings.Indent = true;
            settings.NewLineHandling = NewLineHandling.Replace;

            using (XmlWriter xml = XmlWriter.Create(fileName, settings))
            {
                // Records the Sort setting as a comment at the top of the output.
                xml.WriteComment($"Translator settings: sort = {SystemSettings.Sort}");
                xml.WriteStartElement("model");

                // Runs on the container before any block is streamed, as GenerateXMLDoc does.
                this.ModelCodeContainer.AddAlgebraicLoopError();

                AddSystemSettings(xml);
                AddVariables(xml);
                AddCodeBlocks(xml);

                xml.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the system settings element and logs how long it took; the flag parameters are
        /// updated first so they match the code.
        /// </summary>
        private void AddSystemSettings(XmlWriter xml)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            xml.WriteStartElement("systemsettings");
            SetCodeDependentSystemSettings();
            StreamSystemParameters(xml);
            xml.WriteEndElement();
            sw.Stop();
            Utl.ExcelParser.Log("Xml system parameters created - " + sw.ElapsedMilliseconds + "ms.");
        }

        /// <summary>
        /// Writes all variable definitions inside one element and logs the elapsed time.
        /// </summary>
        private void AddVariables(XmlWriter xml)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            xml.WriteStartElement("variabledefinitions");
            this.StreamVariableDefinitions(ModelCodeContainer, xml);
            xml.WriteEndElement();
            sw.Stop();
            Utl.ExcelParser.Log("Xml variables created - " + sw.ElapsedMilliseconds + "ms.");
        }

        /// <summary>
        /// Function definitions come before the model code blocks inside codeblocks, matching the
        /// order GenerateXMLDoc uses.
        /// </summary>
        private void AddCodeBlocks(XmlWriter xml)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            xml.WriteStartElement("codeblocks");
            this.StreamFunctionDefinitions(xml);
            this.StreamCodeBlocks(xml);
            xml.WriteEndElement();
            sw.Stop();
            Utl.ExcelParser.Log("Xml Code blocks created - " + sw.ElapsedMilliseconds + "ms.");
        }

        /// <summary>
        /// Unlike CreateSystemParameters, the symbol is used as is: "SolverAlg" still gives C++
        /// name "Sumo__SolverAlg", but a symbol with dots keeps them.
        /// </summary>
        private void StreamSystemParameters(XmlWriter xml)
        {
            // The namespace text is computed once for all parameters: "Sumo.." becomes "Sumo__"
            // for C++ names and "Sumo" for the namespace attribute.
            string namespaceValueNoDot = this.GetNamespace().Replace(".", "_");
            string namespaceValue = namespaceValueNoDot.TrimEnd('_');

            if (this.SystemSettings.SystemParameters == null)
            {
                return;
            }
            foreach (ParentedInfoTypeList<Parameter> paramList in this.SystemSettings.SystemParameters.ParameterEntries)
            {
                foreach (Parameter p in paramList)
                {
                    // Node
                    SumoXmlStream.WriteNode(xml, "systemparameter", new KeyValuePair<string, string>[]
                    {
                        new KeyValuePair<string, string>("cname", namespaceValueNoDot + p.Symbol),
                        new KeyValuePair<string, string>("namespace", namespaceValue),
                        new KeyValuePair<string, string>("name", p.Symbol),
                        new KeyValuePair<string, string>("datatype", p.ValueType == ValueType.ARRAY ? p.DataType.ToString() + ValueType.ARRAY.ToString() : p.DataType.ToString()),
                        new KeyValuePair<string, string>("value", p.Value),
                    });
                }
            }
        }

        /// <summary>
        /// Streams one variable element per distinct C++ name; unlike CreateVariableDefinitions it
        /// adds no limits or array rules and writes the symbol unchanged.
        /// </summary>
        private void StreamVariableDefinitions(ModelCodeContainer codeContainer, XmlWriter xml)
        {
            HashSet<string> distinctVariables = new HashSet<string>();
            List<KeyValuePair<string, string>> attributes = new List<KeyValuePair<string, string>>();
            StringBuilder sb = new StringBuilder();

            // Identifiers are copied into a list before iteration; the first identifier met for
            // each C++ name supplies that name's attributes.
            foreach (TypedIdentifier id in codeContainer.GetAllIdentifiersWithReorderedDimensions().ToList())
            {
                if (distinctVariables.Contains(id.CPPVariableName))
                {
                    continue;
                }

                distinctVariables.Add(id.CPPVariableName);
                attributes.Clear();

                // Attributes
                attributes.Add(SumoXmlStream.CreateAttribute("cname", id.CPPVariableName));

                // Only ".." becomes "__", and the parent's namespace is used when no normalized
                // one exists, so an identifier without a normalized namespace must have a parent.
                string namespaceValue = (string.IsNullOrEmpty(id.NormalizedNamespace) ? id.Parent.GetNamespace() : id.NormalizedNamespace).Replace("..", "__");
                // The namespace is removed before trailing underscores are trimmed: namespace
                // "Sumo..Plant.." becomes "Sumo__Plant__", and name "Sumo__Plant__x" becomes "x".
                string variableName = id.CPPVariableName.Replace(namespaceValue, "");
                namespaceValue = namespaceValue.TrimEnd('_');

                attributes.Add(SumoXmlStream.CreateAttribute("namespace", namespaceValue));
                attributes.Add(SumoXmlStream.CreateAttribute("name", variableName));

                if (id.ValueType == ValueType.ARRAY)
                {
                    // An array must have at least one dimension variable or a GUIFriendlyException
                    // names it; only the first variable is used to look up the catalog.
                    string dimensionVariable = id.ArrayDimensionVariables.FirstOrDefault();
                    if (string.IsNullOrEmpty(dimensionVariable))
                    {
                        throw new global::Utl.GUIFriendlyException($"Missing array dimension of identifier", "@ERROR_SMT_MISSINGARRAYDIMENSIONIDENTIFIER", global::Utl.ExceptionSource.ProcessCode) { Data = { { global::Utl.ExDataKey.Symbol, id.CPPVariableName } } };
                    }

                    string replacementDimensions;
                    // A missing or empty catalog entry falls back to the identifier's initial
                    // dimensions.
                    this.dimensionCatalog.TryGetValue(dimensionVariable, out replacementDimensions);
                    string dimensions = string.IsNullOrEmpty(replacementDimensions) ?
                                        Common.GetCommaSeparatedList(id.InitialDimensions) :
                                        replacementDimensions;

                    attributes.Add(SumoXmlStream.CreateAttribute("dimensions", dimensions));
                    attributes.Add(SumoXmlStream.CreateAttribute("arrayDimensionVariables", Common.GetCommaSeparatedList(id.ArrayDimensionVariables)));
                    attributes.Add(SumoXmlStream.CreateAttribute("datatype", id.DataType.ToString() + ValueType.ARRAY.ToString()));
                }
                else
                {
                    attributes.Add(SumoXmlStream.CreateAttribute("datatype", id.DataType.ToString()));
                }

                attributes.Add(SumoXmlStream.CreateAttribute("type", id.VariableType.ToString()));

                if (id.VariableType == VariableType.StateVariable)
                {
                    // Builds namespace + "__d" + name + "_dt", so namespace "Sumo__Plant" and name
                    // "x" give "Sumo__Plant__dx_dt".
                    sb.Clear()
                        .Append(namespaceValue)
                        .Append("__")
                        .Append("d")
                        .Append(variableName)
                        .Append("_dt");
                    attributes.Add(SumoXmlStream.CreateAttribute("dependsOn", sb.ToString()));
                }

                // Attributes are written on the start tag, then the sumosymbol, formatstring and
                // unit children, and the element is closed at the end.
                SumoXmlStream.WriteStartNode(xml, "variable", attributes);

                // Elements
                xml.WriteElementString("sumosymbol", string.IsNullOrEmpty(id.SumoSymbol) ? variableName : id.SumoSymbol);
                xml.WriteElementString("formatstring", "");
                xml.WriteElementString("unit", UnitWorkaround(id));

                xml.WriteEndElement();
            }
        }

        /// <summary>
        /// Mirrors CreateFunctionDefinitions: one Functions block, one blocksection per definition,
        /// then parameter, return and code elements.
        /// </summary>
        private void StreamFunctionDefinitions(XmlWriter xml)
        {
            SumoXmlStream.WriteStartNode(xml, "block", new KeyValuePair<string, string>[]
            {
                SumoXmlStream.CreateAttribute("name", "Functions")
            });

            List<KeyValuePair<string, string>> attributes = new List<KeyValuePair<string, string>>();

            foreach (KeyValuePair<int, FunctionDefinition> funcDef in this.GetFunctionDefinitions())
            {
                SumoXmlStream.WriteStartNode(xml, "blocksection", new KeyValuePair<string, string>[]
                {
                    SumoXmlStream.CreateAttribute("id", funcDef.Value.CPPSymbol)
                });

                attributes.Clear();

                foreach (ParameterConstraints pc in funcDef.Value.ParameterConstraints)
                {
                    SumoXmlStream.WriteNode(xml, "parameter", new KeyValuePair<string, string>[]
                    {
                        SumoXmlStream.CreateAttribute("name", pc.Name),
                        SumoXmlStream.CreateAttribute("valuetype", pc.ValueType.ToString()),
                        SumoXmlStream.CreateAttribute("datatype", pc.DataType.ToString()),
                    });
                }

                SumoXmlStream.WriteNode(xml, "return", new KeyValuePair<string, string>[]
                {
                    SumoXmlStream.CreateAttribute("valuetype", funcDef.Value.ReturnValueType.ToString()),
                    SumoXmlStream.CreateAttribute("datatype", funcDef.Value.ReturnDataType.ToString()),
                });

                xml.WriteStartElement("code");
                // The CDATA starts with a platform newline so the function code begins on its own
                // line.
                xml.WriteCData(Environment.NewLine + funcDef.Value.GetCPPExpression());
                xml.WriteEndElement();

                xml.WriteEndElement();
            }

            xml.WriteEndElement();
        }

        /// <summary>
        /// Caches the loop texts, solver codes and pH flag, then writes one block per ModelCodeCont
        /// key; SteadyState is handled specially and every other block section by section.
        /// </summary>
        private void StreamCodeBlocks(XmlWriter xml)
        {
            // The loop texts must be built before any section is streamed, because
            // BuildBlockSectionCDATA inlines from this dictionary.
            xmlAlgebraicSections = this.CreateAlgebraicSections(this.ModelCodeContainer);

            List<Parameter> systemParameters = this.SystemSettings.SystemParameters != null
                ? this.SystemSettings.SystemParameters.ParameterEntries.SelectMany((paramList) => paramList).ToList()
                : new List<Parameter>();
            Parameter solverParam = systemParameters.FirstOrDefault(p => p.Symbol.Equals("SolverAlg"));
            xmlIntegratedSolverCode = (solverParam == null ? "" : solverParam.Value);

            Parameter stepperParam = systemParameters.FirstOrDefault(p => p.Symbol.Equals("StepperAlg"));
            xmlIntegratedStepperCode = (stepperParam == null ? "" : stepperParam.Value);
            // Read once here, so an invalid pH value throws before the first block.
            xmlIsPhOn = this.GetPhCalculationEnabled();

            foreach (string blockName in this.ModelCodeContainer.ModelCodeCont.Keys)
            {
                // Checked once per block; on cancel the method returns after the previous block
                // was closed.
                if (Utl.ExcelParser.IsXmlGenerationCanceled)
                {
                    return;
                }
                SumoXmlStream.WriteStartNode(xml, "block", new KeyValuePair<string, string>[]
                {
                    SumoXmlStream.CreateAttribute("name", blockName)
                });

                // The SteadyState block is written from its own solver writer rather than from its
                // sections, with a fixed call to the integrated ODE code.
                if (blockName == "SteadyState")
                {
                    var sss = new SumoXmlStreamSteadyStateSolver(this.ModelCodeContainer, @"ode_Integrated_1(0, val, tmpderivative);", xml);
                    if (sss.HasValues)
                    {
                        // A section with id "1" is written only when the solver has values;
                        // otherwise the block element stays empty.
                        SumoXmlStream.WriteStartNode(xml, "blocksection", new KeyValuePair<string, string>[]
                        {
                            SumoXmlStream.CreateAttribute("id", "1")
                        });

                        sss.StreamToXml();

                        xml.WriteEndElement();
                    }
                }
                else
                {

                    foreach (string sectionName in this.ModelCodeContainer.ModelCodeCont[blockName].Keys)
                    {
                        this.StreamBlockSection(xml, blockName, sectionName);
                    }
                }

                xml.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes one blocksection whose content depends on the block kind; nested or unconfigured
        /// algebraic loops are skipped before anything is written.
        /// </summary>
        private void StreamBlockSection(XmlWriter xml, string block, string section)
        {
            if (block == "AlgebraicLoop")
            {
                // A loop section needs a settings entry and no ParentLoop; nested loops appear
                // only inlined in their root loop's code.
                if (!this.AlgebraicSolverSettings.ContainsKey(section) || this.AlgebraicSolverSettings[section] == null || this.AlgebraicSolverSettings[section].ParentLoop != null)
                {
                    return; // for nested loops it only needed in the root invoker
                }
            }

            SumoXmlStream.WriteStartNode(xml, "blocksection", new KeyValuePair<string, string>[]
            {
                    SumoXmlStream.CreateAttribute("id", section)
            });

            // Code is built before the solver writer runs, since every branch below needs the
            // finished text.
            string blockSection = this.BuildBlockSectionCDATA(block, section);
            this.StreamSolverSettings(xml, block, section, blockSection);

            xml.WriteEndElement();
        }

        /// <summary>
        /// Chooses the writer by block name; Equilibrium without pH or without a solver
        /// configuration writes nothing, leaving the blocksection empty.
        /// </summary>
        private void StreamSolverSettings(XmlWriter xml, string block, string section, string code)
        {
            switch (block)
            {
                case "AlgebraicLoop":
                    var als = new SumoXmlStreamAlgebraicSolver(AlgebraicSolverSettings, section, code, xml);
                    als.StreamToXml();
                    break;
                case "Integrated":
                    // Receives the raw solver and stepper codes cached by StreamCodeBlocks,
                    // together with the section code.
                    var sss = new SumoXmlStreamIntegratedSolver(xmlIntegratedSolverCode, xmlIntegratedStepperCode, code, xml);
                    sss.StreamToXml();
                    break;
                case "Equilibrium":
                    if (xmlIsPhOn && this.ModelCodeContainer.SolverConfig.ContainsKey("Equilibrium") && this.ModelCodeContainer.SolverConfig["Equilibrium"].ContainsKey(section))
                    {
                        var ess = new SumoXmlStreamEquSolver(ModelCodeContainer, section, code, xml);
                        ess.StreamToXml();
                    }
                    break;
                default:
                    xml.WriteStartElement("code");
                    xml.WriteCData(Environment.NewLine + code);
                    xml.WriteEndElement();
                    break;
            }
        }

        /// <summary>
        /// For loop sections it wraps the inlined loop text in start and end marker comments; for
        /// others it renders every code entry in order; in both cases brackets become parentheses.
        /// </summary>
        private string BuildBlockSectionCDATA(string block, string section)
        {
            StringBuilder sb = new StringBuilder();

            if (block == "AlgebraicLoop")
            {
                sb.Append("// algebraic loop start");
                sb.Append("\n");
                // Depends on xmlAlgebraicSections being set by StreamCodeBlocks in the same run.
                sb.Append(this.InlineAlgebraicLoopFunctionCall(xmlAlgebraicSections, section));
                sb.Append("// algebraic loop end");
                sb.Append("\n");
            }
            else
            {
                foreach (Interfaces.ISortableModelCode cde in this.ModelCodeContainer.ModelCodeCont[block][section])
                {
                    cde.ToCPPString(ref sb);
                }
            }

            return sb.ToString().Replace("[", "(").Replace("]", ")");
        }

        /// <summary>
        /// The sequence is copied into an array at once; the substitutions apply at the next
        /// FillIntegratedModelCode.
        /// </summary>
        public void SetSvSubstitutions(IEnumerable<CustomStateVariable> svSubstitutions)
        {
            instanceSvSubstitutions = svSubstitutions.ToArray();
        }

        /// <summary>
        /// Rebuilds the model code from scratch; the order of steps matters, since each later step
        /// works on what the earlier ones produced.
        /// </summary>
        private void FillIntegratedModelCode()
        {
            if (Utl.ExcelParser.IsXmlGenerationCanceled)
            {
                return;
            }
            // Makes this model the one published by ExcelParser.PlantInstance before any unit code
            // is processed.
            Utl.ExcelParser.PlantInstance = this;
            // Clears the function definition cache so it is rebuilt after the plant-wide code and
            // units are in place.
            AllFunctionDefs = null;
            // Gas phase and substitution handling are applied to the state variables before any
            // unit writes its code.
            Handling instanceGasPhaseHandling = Common.GetHandlingFromString(this.GasPhase);
            this.ApplyInstanceLevelSVHandlingRec(this.ProcessUnits, instanceGasPhaseHandling);
            // May replace the first root unit's code and add parameters, so it must run before
            // code is collected.
            this.IncludePlantWideCode();
            Utl.ExcelParser.Log("IntegratedModel.FillIntegratedModelCode() started");
            // A new container replaces any earlier one, so repeated calls do not collect code
            // twice.
            ModelCodeContainer modelCodeContainer = new ModelCodeContainer(this);
            this.ModelCodeContainer = modelCodeContainer;

            // The model's own code goes in first: instance code, system settings, then parameters.
            this.FillIntegratedModelCode(ref modelCodeContainer);

            //before clarifying the dependencies between the process units
            this.CheckPortsOfProcessUnits(this.ProcessUnits);

            // Each root unit then adds its code to the same container.
            foreach (ProcessUnit pu in this.ProcessUnits)
            {
                pu.FillIntegratedModelCode(ref modelCodeContainer);
            }

            // Translation and normalization take the container by reference, and the property is
            // set again afterwards.
            Utl.ModelCodeHandler.TranslateToCPP(ref modelCodeContainer, this.GetFunctionDefinitions(), this.SystemSettings);

            Utl.ModelCodeHandler.NormalizeCodeEntries(ref modelCodeContainer);

            this.ModelCodeContainer = modelCodeContainer;

            // Identity assignments are removed after normalization and before sorting, so the
            // sorter never sees them.
            this.RemoveIdentityAssignments();

            // With Sort off the settings are empty, so both writers skip every algebraic loop
            // section.
            this.AlgebraicSolverSettings = this.SystemSettings.Sort
                                ? new ModelCodeSorter.Sorter().ModelCodeSort(modelCodeContainer, this.GetFunctionDefinitions(), this.SystemSettings)
                                : new Dictionary<string, LoopSection>();

            // Units are copied into connections after sorting, using the final container's
            // identifiers.
            this.FillMissingConnectionUnits(modelCodeContainer);

            this.ModelCodeContainer = modelCodeContainer;

            Utl.ExcelParser.Log("IntegratedModel.FillIntegratedModelCode() ended");
        }

        /// <summary>
        /// Walks the unit tree depth first: an unconnected input port throws with the unit and port
        /// names, and an unconnected output port is renamed.
        /// </summary>
        void CheckPortsOfProcessUnits(IEnumerable<ProcessUnit> source) 
        {
            foreach (var pu in source)
            {
                foreach (var port in pu.Ports)
                {
                    //if the port is an input one (being the input of child)
                    if (port.Direction == ConnectionDirection.Input && string.IsNullOrEmpty(port.RenamedTo))
                    {
                        throw new global::Utl.GUIFriendlyException($"Unconnected input port", "@ERROR_SMT_UNCONNECTEDINPUTPORT", global::Utl.ExceptionSource.ProcessCode) { Data = { { global::Utl.ExDataKey.ProcessUnit, pu.Name }, { global::Utl.ExDataKey.Code, port.InternalName } } };
                    }
                    else if (port.Direction == ConnectionDirection.Output && string.IsNullOrEmpty(port.RenamedTo))
                    {
                        // An unconnected output is named unit C++ name + internal name; for
                        // example "R1_" and "Out" give "R1_Out".
                        port.SetRenamedTo(pu.CPPName + port.InternalName);
                    }
                       
                }
                // Recursion covers nested units, so every port in the tree is checked before any
                // code depends on it.
                CheckPortsOfProcessUnits(pu.ProcessUnits);
            }
        }


        /// <summary>
        /// Walks the unit tree depth first, applying gas phase handling, then named substitutions,
        /// then the model's own override for each unit.
        /// </summary>
        private void ApplyInstanceLevelSVHandlingRec(IEnumerable<ProcessUnit> pUnits, Handling instanceGasPhaseHandling)
        {
            foreach (ProcessUnit pUnit in pUnits)
            {
                // Gas phase handling runs first, so a named substitution for the same state
                // variable replaces it.
                this.ApplyInstanceGasPhaseHandling(pUnit, instanceGasPhaseHandling);
                this.ApplyInstanceSVHandling(pUnit);

                // Called after both instance-level changes so it sees their values.
                if (pUnit.Model != null)
                {
                    pUnit.Model.OverrideSVHandlingFrom(pUnit);
                }

                this.ApplyInstanceLevelSVHandlingRec(pUnit.ProcessUnits, instanceGasPhaseHandling);
            }
        }

        /// <summary>
        /// Dynamic handling, or a unit without a model, leaves everything unchanged; any other
        /// value is set on every gas phase state variable of the unit's model.
        /// </summary>
        private void ApplyInstanceGasPhaseHandling(ProcessUnit pUnit, Handling instanceGasPhaseHandling)
        {
            if (pUnit.Model == null || instanceGasPhaseHandling == Handling.Dynamic)
            {
                return;
            }
            IEnumerable<StateVariable> gSVs = pUnit.Model.StateVariables.Where(sv => sv.Phase == Phase.G);

            foreach (StateVariable gSV in gSVs)
            {
                gSV.SetProperty("Handling", instanceGasPhaseHandling.ToString());
            }
        }

        /// <summary>
        /// Sets Handling on the state variable whose symbol and model name match a substitution;
        /// entries with empty handling or no matching variable are ignored.
        /// </summary>
        private void ApplyInstanceSVHandling(ProcessUnit pUnit)
        {
            if (pUnit.Model == null || !this.instanceSvSubstitutions.Any())
            {
                return;
            }

            foreach (CustomStateVariable isv in this.instanceSvSubstitutions)
            {
                if (string.IsNullOrEmpty(isv.SvHandling))
                {
                    continue;
                }
                // When several substitutions match the same variable, the last one in the array
                // wins.
                StateVariable sv = pUnit.Model.StateVariables.FirstOrDefault(msv => msv.Symbol == isv.Name && pUnit.Model.Name == isv.ModelName);
                sv?.SetProperty("Handling", isv.SvHandling);
            }
        }

        /// <summary>
        /// Each connection without a unit takes the unit of the identifier whose C++ symbol is the
        /// connection's first right-hand identifier; if none is found, the unit stays unset.
        /// </summary>
        void FillMissingConnectionUnits(ModelCodeContainer codeContainer)
        {
            List<Interfaces.ISortableModelCode> connectionsWithoutUnit = codeContainer.GetModelCodesOfConnectionsWithoutUnits();
            Dictionary<string, TypedIdentifier> lhIdCatalog = codeContainer.GetLhIdCatalog();

            foreach (Interfaces.ISortableModelCode connWithoutUnit in connectionsWithoutUnit)
            {
                TypedIdentifier connLhId = connWithoutUnit.GetLHSIdentifiers().First();
                Identifier rhsIdentifier = connWithoutUnit.GetRHSIdentifiers().First();

                TypedIdentifier rhTypedId;
                // First() on both sides means each such connection must have at least one left and
                // one right identifier.
                if (lhIdCatalog.TryGetValue(rhsIdentifier.CPPSymbol, out rhTypedId))
                {
                    connLhId.Unit = rhTypedId.Unit;
                }
            }
        }

        /// <summary>
        /// Removes entries with one identifier on each side and the same symbol on both, such as "x
        /// = x"; CppCode entries are kept.
        /// </summary>
        void RemoveIdentityAssignments()
        {
            this.ModelCodeContainer.ModelCodeCont // for each block 
                .SelectMany(block => block.Value) // for each section
                .SelectMany(section => section.Value) // for each code node
                .Select(modelCode => new { modelCode, lhIds = modelCode.GetLHSIdentifiers(), rhIds = modelCode.GetRHSIdentifiers() })
                .Where(a => !(a.modelCode is CppCode) && a.lhIds.Count == 1 && a.lhIds.Count == a.rhIds.Count && a.lhIds.First().Symbol == a.rhIds.First().Symbol)
                .Select(a => a.modelCode)
                .ToList()
                .ForEach(modelCode => this.ModelCodeContainer.ModelCodeCont[modelCode.CodeLocation.CodeBlockName][modelCode.CodeLocation.Section].Remove(modelCode));
        }

        /// <summary>
        /// Merges an optional plant-wide code file into the first root unit; with no path
        /// configured or no units it does nothing.
        /// </summary>
        void IncludePlantWideCode() 
        {
            string extraCodeFile = FolderConfiguration.PlantWideCodeFilePath;
            if (string.IsNullOrEmpty(extraCodeFile))
            {
                return;
            }
            // A configured path that does not exist is an error even when there are no units.
            if (!File.Exists(extraCodeFile))
            {
                throw new Exception("Can't find the plant wide code file: " + extraCodeFile);
            }
            if (!this.ProcessUnits.Any())
            {
                return;
            }

            try
            {

                // The file's code becomes the base, and the unit's own assignments are cloned and
                // its if blocks appended after the file's entries.
                CodeContainer commonCode = Utl.ExcelParser.GetCodeFromFile(extraCodeFile);
                ProcessUnit firstRoot = this.ProcessUnits.First();
                foreach (AssignmentBlock assignment in firstRoot.ProcessUnitCode.AssignmentBlocks)
                {
                    commonCode.AssignmentBlocks.Add(assignment.Clone());
                }
                foreach (IfBlock ifBlock in firstRoot.ProcessUnitCode.IfBlocks)
                {
                    commonCode.IfBlocks.Add(ifBlock);
                }
                // The first root unit's code is replaced by the merged container.
                firstRoot.ProcessUnitCode = commonCode;

                // add the parameters as well
                firstRoot.Parameters.ParameterEntries.AddRange(Utl.ExcelParser.GetParametersFromFile(extraCodeFile).ParameterEntries);
            }
            catch (Exception ex) 
            {
                // Any failure above is rethrown with the file path and the inner message only.
                throw new Exception($"Can't create code entries from the plant class file {extraCodeFile} sheet {"Code"}. Detailed exception is: {ex.Message}");
            }
        }

        void ApplyConnections()
        {
            // Map ProcessUnits' internal ports to the corresponding external ports
            // of each leaf child unit
            // External ports have been defined by parent units, internal ports by child units
            foreach (ProcessUnit childUnit in this.ProcessUnits)
            {
                childUnit.MapExternalConnections();
            }

            // Resolve links in between process units
            foreach (ProcessUnit unit in this.ProcessUnits)
            {
                unit.ApplyInternalConnections();
            }
        }

        /// <summary>
        /// The model is its own parent and ignores assignment, so namespace lookups through parents
        /// end here.
        /// </summary>
        public Interfaces.INamespaceProvider Parent { get { return this; } set { } }

        public string GetNamespace()
        {
            // Dots become underscores in generated names, so this root namespace becomes "Sumo__"
            // as a prefix and "Sumo" once trailing underscores are trimmed.
            return "Sumo..";
        }

        public IntegratedModel GetContainerIntegratedModel()
        {
            return this;
        }

        /// <summary>
        /// The root model is not inside any process unit.
        /// </summary>
        public ProcessUnit GetContainerProcessUnit()
        {
            return null;
        }

        /// <summary>
        /// Collects the model's own code in fixed order: instance code, then system settings, then
        /// parameters.
        /// </summary>
        public void FillIntegratedModelCode(ref ModelCodeContainer codeContainer)
        {
            this.InstanceCode.FillIntegratedModelCode(ref codeContainer);
            this.SystemSettings.FillIntegratedModelCode(ref codeContainer);
            this.Parameters.FillIntegratedModelCode(ref codeContainer);
        }
    }
}
