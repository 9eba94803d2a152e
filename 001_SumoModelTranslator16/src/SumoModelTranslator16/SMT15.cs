/*
 * Models one unit of a plant hierarchy, read from spreadsheet structure rows, and translates
 * expression text into the CPP form used in generated model code. A ProcessUnit is a tree node:
 * Parent links upward for namespaces and the integrated model, ProcessUnits holds children, and
 * most passes (port renaming, external mapping, function collection, code filling) handle the unit
 * first and then recurse into each child. Models, ModelIds and ModelNames are parallel lists
 * matched by index, filled by SetModelInfo and SetModels and read back by the lookup methods.
 * RightHandSide collects the string literals and identifiers of one expression when it is built,
 * and can later swap extendable identifiers for concrete values.
 */
using System.Linq;
using XLSXLib;

namespace SumoModelTranslator16 {
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ProcessUnit : ModelBase, SumoModelTranslator16.Interfaces.IModelCodeProvider, SumoModelTranslator16.Interfaces.INamespaceProvider, SumoModelTranslator16.Interfaces.IProvideStateVariables {
        public string Class { get; set; }
        public System.Collections.Generic.IList<Port> Ports { get; set; }

        /// <summary>
        /// Linear scan with exact, case-sensitive comparison on InternalName.
        /// </summary>
        internal bool PortsContains(string name) {
            for ( int a = 0; a < Ports.Count; a++ ) {
                if ( Ports[a].InternalName == name ) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The index counts only ports of the requested direction: with ports [In A, Out B, In C],
        /// index 1 for In returns C. If there are fewer matching ports than index + 1, it throws.
        /// </summary>
        internal string GetConnectionPortAt(int index, ConnectionDirection direction) {
            int a = 0;
            foreach ( Port port in Ports ) {
                if ( port.Direction == direction ) {
                    if ( a == index ) {
                        return port.InternalName;
                    }

                    a++;
                }
            }

            throw new System.Exception("Inconsistent port definition");
        }

        /// <summary>
        /// Rebuilt by SetConnections and read by MapExternalConnections.
        /// </summary>
        public System.Collections.Generic.IList<ExternalConnectionMapping> ExternalConnectionMappings { get; set; }

        /// <summary>
        /// Flags such as "Reactive". OverridePuSpecificAttributes replaces the whole dictionary
        /// through this setter.
        /// </summary>
        public System.Collections.Generic.IDictionary<string, bool> PUSpecificAttributes {
            get {
                return _puSpecificAttributes;
            }

            set {
                _puSpecificAttributes = value;
            }
        }

        /// <summary>
        /// Keyed by model name, then attribute. OverrideModelSpecificAttributes indexes the outer
        /// dictionary directly, so an inner dictionary must already exist for each model name it
        /// touches, or Dictionary throws KeyNotFoundException.
        /// </summary>
        public System.Collections.Generic.IDictionary<string, System.Collections.Generic.IDictionary<string, bool>> ModelSpecificAttributes {
            get;
            set;
        }

        public System.Collections.Generic.IDictionary<string, System.Collections.Generic.IDictionary<string, string>> ModelSpecificExtensions {
            get;
            set;
        }

        /// <summary>
        /// Parallel to Models and ModelNames by position; GetModelByName returns ModelIds[a]
        /// together with Models[a].
        /// </summary>
        public System.Collections.Generic.IList<string> ModelIds { get; set; }
        private System.Collections.Generic.IDictionary<string, bool> _puSpecificAttributes = new System.Collections.Generic.Dictionary<string, bool>();

        public System.Collections.Generic.IList<string> ModelNames {
            get {
                return modelNames;
            }
        }
        private System.Collections.Generic.List<string> modelNames = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Keeps a copy of the names and appends one new Model per name to Models. Models is not
        /// cleared first, so a second call adds to the models already there.
        /// </summary>
        public void SetModels(System.Collections.Generic.IList<string> modelNames) {
            this.modelNames = System.Linq.Enumerable.ToList(modelNames);
            foreach ( string modelName in modelNames ) {
                Model model = ExcelParser.CreateModel(modelName);
                model.ParentProcessUnit = this;
                Models.Add(model);
            }
        }

        /// <summary>
        /// An unknown id makes IndexOf return -1, and Math.Max turns that into 0, so the first
        /// model is returned instead of an error. This throws if Models is empty.
        /// </summary>
        public Model GetModelById(string modelId) {
            return Models[System.Math.Max(ModelIds.IndexOf(modelId), 0)];
        }

        /// <summary>
        /// Stored names pass through Common.StringToCPP before the comparison, so callers must pass
        /// the converted name. On a miss, the exception carries the model and unit names in Data.
        /// </summary>
        public System.Tuple<string, Model> GetModelByName(string modelName) {
            for ( int a = 0; a < modelNames.Count; a++ ) {
                if ( Common.StringToCPP(modelNames[a]) == modelName ) {
                    return System.Tuple.Create(ModelIds[a], Models[a]);
                }
            }

            throw new global::Utl.GUIFriendlyException("Cannot find model in process unit", "@ERROR_SMT_CANNOTFINDMODELINPU", global::Utl.ExceptionSource.ProcessCode) {
                       Data = { [global::Utl.ExDataKey.Model] = modelName, [global::Utl.ExDataKey.ProcessUnit] = Name }
                   };
        }

        public System.Collections.Generic.IList<Model> Models { get; private set; }
        /// <summary>
        /// First model, or null when the unit has none.
        /// </summary>
        public Model Model {
            get {
                return Models.FirstOrDefault();
            }
        }

        public ParentedList<StateVariable> StateVariables { get; set; }
        /// <summary>
        /// The Connections field initializer cannot set a Parent, so the constructor sets it here.
        /// </summary>
        public ProcessUnit() {
            ProcessUnits = new System.Collections.Generic.List<ProcessUnit>();
            ModelIds = new System.Collections.Generic.List<string>();
            Models = new System.Collections.Generic.List<Model>();
            ModelSpecificAttributes = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IDictionary<string, bool>>();
            ModelSpecificExtensions = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IDictionary<string, string>>();
            ExternalConnectionMappings = new System.Collections.Generic.List<ExternalConnectionMapping>();
            Ports = new System.Collections.Generic.List<Port>();
            _Connections.Parent = this;
        }

        /// <summary>
        /// Child units. FunctionDefinitions, FillIntegratedModelCode, ApplyInternalConnections and
        /// MapExternalConnections all recurse through this.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ProcessUnit> ProcessUnits { get; set; }

        public ConnectionList Connections {
            get {
                return _Connections;
            }

            set {
                _Connections = value;
                _Connections.Parent = this;
            }
        }

        public Parameters Parameters {
            get {
                return _parameters;
            }

            set {
                _parameters = value;
                _parameters.Parent = this;
            }
        }

        /// <summary>
        /// Builds a new dictionary on every get: the first model's definitions, then each child's
        /// definitions, gathered recursively.
        /// </summary>
        public UniqDictionary<int, FunctionDefinition> FunctionDefinitions {
            get {
                UniqDictionary<int, FunctionDefinition> functionDefinitions = new UniqDictionary<int, FunctionDefinition>();
                if ( Model != null ) {
                    foreach ( System.Collections.Generic.KeyValuePair<int, FunctionDefinition> functionDefinition in Model.FunctionDefinitions ) {
                        functionDefinitions.Add(functionDefinition.Key, functionDefinition.Value);
                    }
                }

                foreach ( ProcessUnit processUnit in ProcessUnits ) {
                    foreach ( System.Collections.Generic.KeyValuePair<int, FunctionDefinition> functionDefinition in processUnit.FunctionDefinitions ) {
                        functionDefinitions.Add(functionDefinition.Key, functionDefinition.Value);
                    }
                }

                return functionDefinitions;
            }
        }

        private ConnectionList _Connections = new ConnectionList();
        private Parameters _parameters = new Parameters();
        private CodeContainer _processUnitCode = new CodeContainer();
        public CodeContainer ProcessUnitCode {
            get {
                return _processUnitCode;
            }

            set {
                _processUnitCode = value;
                _processUnitCode.Parent = this;
            }
        }

        /// <summary>
        /// True only when the key exists and its value is true. FillIntegratedModelCode and
        /// GetRateArraysDefinition test only for the key, so "Reactive" set to false still counts
        /// there.
        /// </summary>
        internal bool Reactive() {
            if ( ContainsPUSpecificAttribute("Reactive") && _puSpecificAttributes["Reactive"] ) {
                return true;
            } else {
                return false;
            }
        }

        public bool ContainsPUSpecificAttribute(string attribute) {
            return _puSpecificAttributes.ContainsKey(attribute);
        }

        /// <summary>
        /// Does nothing once generation is cancelled. Otherwise it emits, in order: state variables
        /// (when the key "Reactive" is present), the unit's own code, every child, parameters,
        /// connections, the first model's code (only for a unit with no children), and finally
        /// inheritance code from a freshly created Model for each name.
        /// </summary>
        public void FillIntegratedModelCode(ref ModelCodeContainer codeContainer) {
            if ( ExcelParser.IsXmlGenerationCanceled ) {
                return;
            }

            // Runs before any code is emitted, so the rules it puts on the model's state
            // variables, Gujer matrix and measured variables are already in place.
            SetUpArrayDimensions();
            if ( ContainsPUSpecificAttribute("Reactive") ) {
                foreach ( StateVariable stateVariable in StateVariables ) {
                    stateVariable.FillIntegratedModelCode(ref codeContainer);
                }
            }

            ProcessUnitCode.FillIntegratedModelCode(ref codeContainer);
            foreach ( ProcessUnit childProcessUnit in ProcessUnits ) {
                childProcessUnit.FillIntegratedModelCode(ref codeContainer);
            }

            Parameters.FillIntegratedModelCode(ref codeContainer);
            Connections.FillIntegratedModelCode(ref codeContainer);
            // Model code is emitted only by leaf units.
            if ( Model != null && !ProcessUnits.Any() ) {
                Model.FillIntegratedModelCode(ref codeContainer);
            }

            // These are new Model instances, not the entries in Models. Each takes its
            // state-variable handling from this unit before writing.
            foreach ( string modelName in ModelNames ) {
                Model model = ExcelParser.CreateModel(modelName);
                model.ParentProcessUnit = this;
                model.Parent = this;
                model.OverrideSVHandlingFrom(this);
                model.FillIntegratedModelCodeForInheritance(ref codeContainer);
            }
        }

        /// <summary>
        /// Set after the first run, so dimensions are set up at most once per instance.
        /// </summary>
        private bool _dimensionsSetUp;
        private void SetUpArrayDimensions() {
            if ( _dimensionsSetUp ) {
                return;
            }

            // A non-null definition needs Model to be non-null, because Model is dereferenced
            // below.
            SimpleAssignment rateArraysDefinition = GetRateArraysDefinition();
            if ( rateArraysDefinition != null ) {
                foreach ( StateVariable sv in Model.StateVariables ) {
                    sv.Rules = rateArraysDefinition.Rules;
                }

                Model.GujerMatrix.SetUpArrayDimensions(rateArraysDefinition);
                // The "Reactive" rule is dropped before the rules are passed to the measured
                // variables.
                var rules = Model.GujerMatrix.Rules.Where(rule => rule != "Reactive").ToList();
                Model.MeasuredVariables.ApplyRules(rules);
            }

            _dimensionsSetUp = true;
        }

        private bool _definesRateArraysChecked;
        private SimpleAssignment _codeDefinition;
        /// <summary>
        /// Scans the "Integrated" code blocks for the first assignment whose Symbol contains the
        /// substring "rate" (case-sensitive) and that has at least one array rule, then caches the
        /// result. Without the key "Reactive" it returns null and leaves the checked flag unset, so
        /// the search runs again on the next call.
        /// </summary>
        private SimpleAssignment GetRateArraysDefinition() {
            if ( _definesRateArraysChecked ) {
                return _codeDefinition;
            }

            if ( !ContainsPUSpecificAttribute("Reactive") ) {
                return _codeDefinition;
            }

            System.Collections.Generic.IList<AssignmentBlock> globeAssignmentBlocks = _processUnitCode.AssignmentBlocks.Where(ce => ce.CodeLocation.CodeBlockName.Equals("Integrated")).ToList();
            foreach ( AssignmentBlock assignmentBlock in globeAssignmentBlocks ) {
                foreach ( SimpleAssignment simpleAssignment in assignmentBlock.Assignments ) {
                    if ( simpleAssignment.Symbol.Contains("rate") && Common.GetArrayRules(simpleAssignment.Rules).Count > 0 ) {
                        _definesRateArraysChecked = true;
                        _codeDefinition = simpleAssignment;
                        return _codeDefinition;
                    }
                }
            }

            _definesRateArraysChecked = true;
            return _codeDefinition;
        }

        /// <summary>
        /// Null marks the root unit.
        /// </summary>
        public SumoModelTranslator16.Interfaces.INamespaceProvider Parent { get; set; }
        /// <summary>
        /// The root returns "", and each lower level appends its CPPName and "..": a child A gives
        /// "A..", and A's child B gives "A..B..".
        /// </summary>
        public string GetNamespace() {
            if ( Parent == null ) {
                return "";
            }

            return Parent.GetNamespace() + CPPName + "..";
        }

        /// <summary>
        /// Delegates upward, so it needs a non-null Parent; a root ProcessUnit would throw here.
        /// </summary>
        public IntegratedModel GetContainerIntegratedModel() {
            return Parent.GetContainerIntegratedModel();
        }

        public ProcessUnit GetContainerProcessUnit() {
            return this;
        }

        /// <summary>
        /// First, each port without a rename gets Name + InternalName; for example, unit "PU1" with
        /// port "In" gives "PU1In". The Contains tests only decide whether Common.PortReplacement
        /// runs on parameter symbols, assignments and array tables. If-block conditions are always
        /// passed through it. Children are processed after all of this unit's ports.
        /// </summary>
        internal void ApplyInternalConnections() {
            foreach ( Port port in Ports ) {
                if ( string.IsNullOrEmpty(port.RenamedTo) ) {
                    port.SetRenamedTo(Name + port.InternalName);
                }

                foreach ( ParentedInfoTypeList<Parameter> fileParameters in Parameters.ParameterEntries ) {
                    foreach ( Parameter parameter in fileParameters ) {
                        if ( parameter.Symbol.Contains(port.InternalName) ) {
                            parameter.Symbol = Common.PortReplacement(parameter.Symbol, port);
                        }
                    }
                }

                foreach ( AssignmentBlock ab in ProcessUnitCode.AssignmentBlocks ) {
                    foreach ( SimpleAssignment assignment in ab.Assignments ) {
                        if ( assignment.Symbol.Contains(port.InternalName) ) {
                            assignment.Symbol = Common.PortReplacement(assignment.Symbol, port);
                        }

                        if ( assignment.Expression.Contains(port.InternalName) ) {
                            assignment.Expression = Common.PortReplacement(assignment.Expression, port);
                        }
                    }
                }

                foreach ( CodeArrayTable arrayTable in ProcessUnitCode.ArrayTables ) {
                    foreach ( CodeArrayRow arrayRow in arrayTable.CodeArrayRows ) {
                        if ( arrayTable.Symbol.Contains(port.InternalName) ) {
                            arrayTable.Symbol = Common.PortReplacement(arrayTable.Symbol, port);
                        }

                        for ( int a = 0; a < arrayRow.Expressions.Count; a++ ) {
                            if ( arrayRow.Expressions[a].Contains(port.InternalName) ) {
                                arrayRow.Expressions[a] = Common.PortReplacement(arrayRow.Expressions[a], port);
                            }
                        }
                    }
                }

                foreach ( IfBlock ib in ProcessUnitCode.IfBlocks ) {
                    foreach ( IfBlockEntry ibe in ib.IfBlockEntries ) {
                        ibe.Condition = Common.PortReplacement(ibe.Condition, port);
                        foreach ( SimpleAssignment assignment in ibe.ConditionalCodes ) {
                            if ( assignment.Symbol.Contains(port.InternalName) ) {
                                assignment.Symbol = Common.PortReplacement(assignment.Symbol, port);
                            }

                            if ( assignment.Expression.Contains(port.InternalName) ) {
                                assignment.Expression = Common.PortReplacement(assignment.Expression, port);
                            }
                        }

                        foreach ( CodeArrayRow arrayCode in ibe.ConditionalArrayCodes ) {
                            for ( int a = 0; a < arrayCode.Expressions.Count; a++ ) {
                                if ( arrayCode.Expressions[a].Contains(port.InternalName) ) {
                                    arrayCode.Expressions[a] = Common.PortReplacement(arrayCode.Expressions[a], port);
                                }
                            }
                        }
                    }
                }
            }

            foreach ( ProcessUnit processUnit in ProcessUnits ) {
                processUnit.ApplyInternalConnections();
            }
        }

        /// <summary>
        /// Copies the outer port's RenamedTo onto the matching inner port of the child, and only
        /// when both ports are found and the outer name is non-empty. The parent runs before its
        /// children, so a name set here reaches a child's ports before that child maps its own
        /// external connections, and it travels down several levels.
        /// </summary>
        internal void MapExternalConnections() {
            foreach ( ExternalConnectionMapping exm in ExternalConnectionMappings ) {
                Port externalPort = Common.GetPort(Ports, exm.ExternalPortName);
                Port internalPort = Common.GetPort(exm.InternalProcessUnit.Ports, ExcelParser.GetConnectionPlaceholderName(exm.InternalPUAndPortName));
                if ( externalPort != null && internalPort != null && !externalPort.RenamedTo.Equals(string.Empty) ) {
                    internalPort.SetRenamedTo(externalPort.RenamedTo);
                }
            }

            foreach ( ProcessUnit pu in ProcessUnits ) {
                pu.MapExternalConnections();
            }
        }

        /// <summary>
        /// Only units whose Parent is a ProcessUnit take part. Non-"NO_MODEL" rows get local ids
        /// MODEL_1, MODEL_2, … in order, and each row's id is looked up in the parent's ModelIds to
        /// borrow the parent's model name. For example, rows [MODEL_2, NO_MODEL, MODEL_1] give the
        /// local MODEL_1 → parent name[1] and MODEL_2 → parent name[0].
        /// </summary>
        internal void SetModelInfo(System.Collections.Generic.List<System.Collections.Generic.IDictionary<string, XLSXLib.CustomCell>> structureRows) {
            if ( Parent == null ) {
                return;
            }

            ProcessUnit parentProcessUnit = Parent as ProcessUnit;
            if ( parentProcessUnit == null ) {
                return;
            }

            int modelIndex = 1;
            System.Collections.Generic.IEnumerable<string> modelIDs = structureRows.Select(r => r.GetContent("MODELS"));
            System.Collections.Generic.List<string> ModelIdentifiers = new System.Collections.Generic.List<string>();
            foreach ( string modelId in modelIDs ) {
                if ( modelId == "NO_MODEL" ) {
                    continue;
                }

                ModelIds.Add(string.Format("{0}{1}", "MODEL_", modelIndex++));
                int index = parentProcessUnit.ModelIds.IndexOf(modelId);
                if ( index == -1 ) {
                    // A row that names a model id the parent lacks stops the whole pass.
                    throw new System.Exception(string.Format(SmtMessages.ModelNumberMismatch, Class, parentProcessUnit.Class));
                }

                ModelIdentifiers.Add(parentProcessUnit.ModelNames[index]);
            }

            SetModels(ModelIdentifiers);
        }

        /// <summary>
        /// Only keys that already exist are kept; row columns with no matching key are ignored.
        /// When the row has the column, its value goes through ToBool with the current value as the
        /// argument; otherwise the current value is kept. The result is a new dictionary.
        /// </summary>
        internal void OverridePuSpecificAttributes(System.Collections.Generic.IDictionary<string, XLSXLib.CustomCell> structureRow) {
            PUSpecificAttributes = PUSpecificAttributes.ToDictionary(attr => attr.Key, attr => structureRow.ContainsKey(attr.Key) ? structureRow[attr.Key].UnformattedValue.ToBool(attr.Value) : attr.Value);
        }

        /// <summary>
        /// Rows are paired with ModelNames strictly by position, so there must be no more rows than
        /// model names. Each cell right of the MODELS column is stored as a bool attribute if its
        /// key is in InheritParams (with false as the ToBool argument), or otherwise as a raw
        /// string extension.
        /// </summary>
        internal void OverrideModelSpecificAttributes(System.Collections.Generic.List<System.Collections.Generic.IDictionary<string, XLSXLib.CustomCell>> structureRows) {
            if ( !ModelIds.Any() ) {
                return;
            }

            int modelNameIndex = 0;
            foreach ( System.Collections.Generic.IDictionary<string, XLSXLib.CustomCell> structureRow in structureRows ) {
                var currentCell = structureRow.GetCell("MODELS");
                string modelName = ModelNames[modelNameIndex++];
                int modelColumIndex = currentCell.GetColumnNumber();
                var extensions = structureRow.Where(cellInfo => cellInfo.Value.GetColumnNumber() > modelColumIndex).ToList();
                extensions.ForEach(cellInfo => {
                    if ( StringConstants.InheritParams.Contains(cellInfo.Key) ) {
                        ModelSpecificAttributes[modelName][cellInfo.Key] = cellInfo.Value.UnformattedValue.ToBool(false);
                    } else {
                        ModelSpecificExtensions[modelName][cellInfo.Key] = cellInfo.Value.UnformattedValue;
                    }
                });
            }
        }

        /// <summary>
        /// Union drops duplicates by Connection equality. When an external connection's Name equals
        /// its FromPort, the outer port is on the From side, so the inner unit and port come from
        /// the To side; otherwise they come from the From side.
        /// </summary>
        internal void SetConnections(System.Collections.Generic.List<Connection> internalConnections, System.Collections.Generic.List<Connection> externalConnections) {
            Connections = new ConnectionList();
            Connections.ConnectionEntries = internalConnections.Union(externalConnections).ToList();
            Connections.Parent = this;
            ExternalConnectionMappings = externalConnections.Select(xc => new ExternalConnectionMapping { InternalProcessUnit = xc.Name == xc.FromPort ? xc.ToPU : xc.FromPU, ExternalPortName = xc.Name, InternalPUAndPortName = xc.Name == xc.FromPort ? xc.ToPort : xc.FromPort }).ToList();
        }

        /// <summary>
        /// The text before the first ".." names a direct child. For example, "Tank..Out" returns
        /// the child named "Tank", and this unit is returned when there is no such child.
        /// </summary>
        internal ProcessUnit ComponentFromConnection(string connectionName) {
            string componentName = NameFromConnection(connectionName);
            ProcessUnit associatedProcessUnit = ProcessUnits.FirstOrDefault(pu => pu.Name == componentName);
            if ( associatedProcessUnit != null ) {
                return associatedProcessUnit;
            }

            return this;
        }

        /// <summary>
        /// Split always returns at least one element, so a name without ".." comes back whole.
        /// </summary>
        public string NameFromConnection(string connectionName) {
            return connectionName.Split(new[] { ".." }, System.StringSplitOptions.None)[0];
        }

        /// <summary>
        /// "NO_MODEL" maps to an empty name; other ids resolve through ModelIndexFrom and may
        /// throw.
        /// </summary>
        public string ModelNameFrom(string modelId) {
            if ( modelId == "NO_MODEL" ) {
                return "";
            }

            return ModelNames[ModelIndexFrom(modelId)];
        }

        /// <summary>
        /// With ModelIds present, the index is the id's position. Without them, TrimStart strips
        /// any leading characters from the set M, O, D, E, L, _, and the 1-based number is made
        /// 0-based: "MODEL_3" gives 2. A parse failure leaves 0, which becomes -1, and so does
        /// "MODEL_0"; both throw.
        /// </summary>
        public int ModelIndexFrom(string modelId) {
            int index = -1;
            if ( ModelIds.Any() ) {
                index = ModelIds.IndexOf(modelId);
            } else {
                int.TryParse(modelId.TrimStart("MODEL_".ToCharArray()), out index);
                index--;
            }

            if ( index < 0 ) {
                ProcessUnit parentProcessUnit = Parent as ProcessUnit;
                throw new System.Exception(string.Format(SmtMessages.ModelNumberMismatch, Class, parentProcessUnit == null ? "-" : parentProcessUnit.Class));
            }

            return index;
        }
    }

    /// <summary>
    /// Holds one expression as written and its translated CPP text, and both change when value
    /// expansion is applied.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class RightHandSide {
        public string RightHandSideString { get; private set; }
        public string CPPRightHandSide { get; private set; }
        public System.Collections.Generic.IList<Identifier> ListOfCPPIdentifiers { get; set; }
        public System.Collections.Generic.IList<string> ListOfStringValues { get; set; }
        /// <summary>
        /// Selects identifiers whose CPPSymbol contains "SV" or "PAR" (case-sensitive). The list is
        /// built again on each access, but it holds the same Identifier objects, so changes made
        /// through it persist.
        /// </summary>
        public System.Collections.Generic.IList<Identifier> ListOfExtendableCPPIdentifiers {
            get {
                return ListOfCPPIdentifiers.Where(id => id.CPPSymbol.Contains("SV") || id.CPPSymbol.Contains("PAR")).ToList();
            }
        }
        public bool IsExtendable {
            get { return ListOfExtendableCPPIdentifiers.Count > 0; }
        }
        /// <summary>
        /// Matches one double-quoted run that contains no inner quote.
        /// </summary>
        public static System.Text.RegularExpressions.Regex StringValueValuePattern = new System.Text.RegularExpressions.Regex("\"[^\"]*\"", System.Text.RegularExpressions.RegexOptions.Compiled);
        public RightHandSide(string rightHandSide) {
            ListOfStringValues = new System.Collections.Generic.List<string>();
            ListOfCPPIdentifiers = new System.Collections.Generic.List<Identifier>();
            RightHandSideString = rightHandSide;
            TranslateToCPP();
        }

        /// <summary>
        /// Shares the source's identifier list object, so expansion through one instance also
        /// changes the other's identifiers. String values start empty here and are not copied.
        /// </summary>
        public RightHandSide(RightHandSide rightHandSide) {
            ListOfStringValues = new System.Collections.Generic.List<string>();
            RightHandSideString = rightHandSide.RightHandSideString;
            CPPRightHandSide = rightHandSide.CPPRightHandSide;
            ListOfCPPIdentifiers = rightHandSide.ListOfCPPIdentifiers;
        }

        public RightHandSide() {
            ListOfStringValues = new System.Collections.Generic.List<string>();
            ListOfCPPIdentifiers = new System.Collections.Generic.List<Identifier>();
            RightHandSideString = string.Empty;
            CPPRightHandSide = string.Empty;
        }

        /// <summary>
        /// String literals are collected with their quotes stripped. A whole expression that is a
        /// single literal stops the translation there, leaving the identifier list as it was.
        /// Otherwise dotted identifiers become underscored, then identifiers are collected from the
        /// translated text, excluding literal contents, a lone E or e, and names PlantInstance
        /// reports as functions. Each name appears once.
        /// </summary>
        private void TranslateToCPP() {
            CPPRightHandSide = RightHandSideString;
            CPPRightHandSide = Common.ExtendSecondParameter(CPPRightHandSide, '/', Common.SmallNumReplace, true);
            ListOfStringValues.Clear();
            System.Text.RegularExpressions.MatchCollection matchCollection;
            foreach ( System.Text.RegularExpressions.Match match in StringValueValuePattern.Matches(CPPRightHandSide) ) {
                ListOfStringValues.Add(StripStringValue(match.Value));
            }

            if ( SkipCPPIdentifierIfSameStringValue() ) {
                return;
            }

            CPPRightHandSide = ModelCodeBase.IdentifierPattern.Replace(CPPRightHandSide, ReplaceIdentifier);
            matchCollection = ModelCodeBase.IdentifierPattern.Matches(CPPRightHandSide);
            ListOfCPPIdentifiers = matchCollection
                .OfType<System.Text.RegularExpressions.Match>()
                .Where(m => !ListOfStringValues.Contains(m.Value) && m.Value.ToUpper() != "E" && !ExcelParser.PlantInstance.IsFunction(m.Value))
                .Select(m => m.Value)
                .Distinct()
                .Select(id => new Identifier(id))
                .ToList();
        }

        /// <summary>
        /// True only with exactly one literal that equals the whole text after stripping: `"abc"`
        /// qualifies, while `"a" + "b"` has two literals and does not.
        /// </summary>
        private bool SkipCPPIdentifierIfSameStringValue() {
            string rhs = StripStringValue(CPPRightHandSide);
            if ( ListOfStringValues.Count == 1 && rhs == ListOfStringValues.First() ) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes every quote character, not only those at the ends, and trims both before and
        /// after.
        /// </summary>
        private string StripStringValue(string value) {
            return value.Trim().Replace("\"", string.Empty).Trim();
        }

        /// <summary>
        /// A lone E or e is returned unchanged; every other match has each dot replaced by an
        /// underscore, so x.y becomes x_y.
        /// </summary>
        public string ReplaceIdentifier(System.Text.RegularExpressions.Match match) {
            if ( match.Value.Equals("E") || match.Value.Equals("e") ) {
                return match.Value;
            } else {
                return match.Value.Replace(".", "_");
            }
        }

        /// <summary>
        /// Returns the rightHandSide String.
        /// </summary>
        public override string ToString() {
            return RightHandSideString;
        }

        internal string ToCPPString() {
            return CPPRightHandSide;
        }

        internal bool ContainsValueExtension() {
            return ListOfExtendableCPPIdentifiers.Any(ec => ec.IsExtendable && ec.IsValueExtension);
        }

        /// <summary>
        /// Each extendable identifier's CPPSymbol is replaced everywhere in the CPP text by the
        /// state-variable property named by its ValueExtension, with commas turned into dots.
        /// RightHandSideString is then overwritten with the CPP text, so ToString returns the
        /// expanded form from then on.
        /// </summary>
        internal void ApplyValueExpansion(StateVariable stateVariable) {
            foreach ( Identifier extendableCppId in ListOfExtendableCPPIdentifiers ) {
                if ( extendableCppId.IsExtendable ) {
                    string valueReplacement = stateVariable.GetProperty(extendableCppId.ValueExtension).Replace(",", ".");
                    CPPRightHandSide = CPPRightHandSide.Replace(extendableCppId.CPPSymbol, valueReplacement);
                    extendableCppId.SetCppSymbol(valueReplacement);
                    RightHandSideString = CPPRightHandSide;
                    extendableCppId.Symbol = valueReplacement;
                }
            }
        }

        /// <summary>
        /// With ValueExtension "Default", the parameter's value is substituted. Any other extension
        /// puts back the identifier's own CPPSymbol, with commas turned into dots, but
        /// RightHandSideString is still overwritten with the CPP text.
        /// </summary>
        internal void ApplyValueExpansion(Parameter parameter) {
            foreach ( Identifier extendableCppId in ListOfExtendableCPPIdentifiers ) {
                if ( extendableCppId.IsExtendable ) {
                    string valueReplacement = (extendableCppId.ValueExtension == "Default" ? parameter.Value : extendableCppId.CPPSymbol).Replace(",", ".");
                    CPPRightHandSide = CPPRightHandSide.Replace(extendableCppId.CPPSymbol, valueReplacement);
                    extendableCppId.SetCppSymbol(valueReplacement);
                    RightHandSideString = CPPRightHandSide;
                    extendableCppId.Symbol = valueReplacement;
                }
            }
        }
    }
}
