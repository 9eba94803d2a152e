/*
 * Provides helpers for the translator: a runner that launches an external executable and returns
 * its captured standard output; static folder settings; types that turn function calls and
 * function definitions into C++ text; and the row types GMRow and GMRowElement. In
 * FolderConfiguration, setting PlantInstanceDefinition sets ProcessCodePath to the folder two
 * levels up, and that setter in turn rebuilds SystemFilesPath and ModelBasePath. So
 * PlantInstanceDefinition must be set before GetOutputFileName is called. FunctionDefinition and
 * GMRow rewrite their expressions as they are assigned, converting '^' through InfixToPrefix,
 * turning ';' separators into commas and adding an explicit '+' to unsigned exponents.
 */
namespace SumoModelTranslator16
{
    /// <summary>
    /// Runs one command with a list of quoted arguments. ClearArgs lets the same runner be reused
    /// with a new argument list.
    /// </summary>
    internal class ExternalRunner
    {
        private readonly string Command;
        private readonly System.Collections.Generic.List<string> Arguments;
        public ExternalRunner(string Command)
        {
            this.Command = Command;
            this.Arguments = new System.Collections.Generic.List<string>();
        }
        public void AddArg(string argument)
        {
            // Each argument is wrapped in double quotes so that a path containing spaces reaches
            // the process as a single argument.
            this.Arguments.Add("\"" + argument + "\"");
        }
        public void ClearArgs()
        {
            this.Arguments.Clear();
        }
        public string Run()
        {
            return this.ExecuteCommand();
        }

        private string ExecuteCommand()
        {
            try
            {
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                startInfo.RedirectStandardOutput = true;
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.FileName = this.Command;
                // Arguments are joined with single spaces in the order they were added.
                startInfo.Arguments = string.Join<string>(" ", this.Arguments.ToArray());
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo = startInfo;
                process.Start();
                // The output is read to the end and returned as one string. Any exception raised
                // while starting or reading is rethrown as an ApplicationException that carries
                // the original as its inner exception.
                string res = process.StandardOutput.ReadToEnd();
                return res;
            }
            catch (System.Exception e)
            {
                throw new System.ApplicationException("External executable command run failed", e);
            }
        }
    }


    public static class FolderConfiguration
    {
        /// <summary>
        /// Every path starts as an empty string, except AdditionalModelBasePath, which stays null
        /// until AdditionalProcessCodePath is assigned.
        /// </summary>
        static FolderConfiguration()
        {
            _plantInstanceDefinition = "";
            _additionalProcessCodePath = "";
            _processCodePath = "";
            ModelBasePath = "";
            PlantWideCodeFilePath = "";
            SystemFilesPath = "";
        }
        public static string SystemFilesPath { get; set; }
        public static string ModelBasePath { get; set; }
        public static string AdditionalModelBasePath { get; set; }
        public static string PlantWideCodeFilePath { get; set; }

        private static string _plantInstanceDefinition;
        public static string PlantInstanceDefinition
        {
            get
            {
                return _plantInstanceDefinition;
            }
            set
            {
                _plantInstanceDefinition = value;
                // GetParent gives the folder that holds the definition file, and .Parent goes one
                // level higher. For example, "C:\proj\defs\plant.xlsx" yields "C:\proj\". If that
                // higher folder does not exist, ProcessCodePath keeps its previous value.
                System.IO.DirectoryInfo parent = System.IO.Directory.GetParent(_plantInstanceDefinition).Parent;
                if (parent != null)
                    ProcessCodePath = parent.FullName + System.IO.Path.DirectorySeparatorChar;
            }
        }

        private static string _additionalProcessCodePath;
        private static string _processCodePath;
        public static string ProcessCodePath
        {
            get { return _processCodePath; }
            set
            {
                _processCodePath = value;
                // The value is expected to end with a separator, because the subfolder names are
                // appended directly. For example, "C:\proj\" gives "C:\proj\System files\" and
                // "C:\proj\Model base\".
                SystemFilesPath = _processCodePath + "System files" + System.IO.Path.DirectorySeparatorChar;
                ModelBasePath = _processCodePath + "Model base" + System.IO.Path.DirectorySeparatorChar;
            }
        }
        public static string AdditionalProcessCodePath
        {
            get { return _additionalProcessCodePath; }
            set
            {
                _additionalProcessCodePath = value;
                // A null or empty value clears AdditionalModelBasePath to an empty string instead
                // of building a path from it.
                if (string.IsNullOrEmpty(_additionalProcessCodePath))
                {
                    AdditionalModelBasePath = "";
                    return;
                }

                AdditionalModelBasePath = _additionalProcessCodePath + "Model base" + System.IO.Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// When the plant definition file is absent, logs the message, the missing path and an
        /// example, then returns false.
        /// </summary>
        private static bool CheckPlantInstanceDefinition()
        {
            if (!System.IO.File.Exists(PlantInstanceDefinition))
            {
                ExcelParser.Log(SmtMessages.PlantInstanceDefinitionNotFound + PlantInstanceDefinition, 1);
                ExcelParser.Log(1);
                ExcelParser.Log(Utl.Messages.Example, 1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null when the definition file is missing or the output path cannot be
        /// represented as a file path; otherwise returns the path, which may be the default one.
        /// </summary>
        public static string GetOutputFileName(string cmdOutput)
        {
            if (!CheckPlantInstanceDefinition())
                return null;
            if (string.IsNullOrEmpty(cmdOutput))
            {
                string name = System.IO.Path.GetFileNameWithoutExtension(PlantInstanceDefinition);
                // Default output goes next to the process code. For example, plant.xlsx under
                // "C:\proj\defs\" becomes "C:\proj\plant.xml".
                cmdOutput = ProcessCodePath + name + ".xml";
            }
            try
            {
                // The FileInfo is created only so that its constructor rejects a malformed path.
                // The file does not need to exist.
                System.IO.FileInfo fInfo = new System.IO.FileInfo(cmdOutput);
                return cmdOutput;
            }
            catch (System.Exception ex)
            {
                ExcelParser.Log(SmtMessages.InvalidOutputFile + cmdOutput, 1);
                ExcelParser.Log(1);
                ExcelParser.Log(ex.Message, 1);
                ExcelParser.Log(1);
                ExcelParser.Log(Utl.Messages.Example, 1);
            }
            return null;
        }
    }
}
namespace SumoModelTranslator16
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using SumoModelTranslator16.Interfaces;

    /// <summary>
    /// Wraps a simple assignment so the sorter sees that assignment's identifiers on each side, but
    /// emits the code as a bare call, name(p1,p2);.
    /// </summary>
    public class FunctionCall : ISortableModelCode
    {
        private readonly ModelCode assignmentModelCode;
        private readonly string functionName;
        private readonly string[] functionParameters;

        public FunctionCall(SimpleAssignment source, string name, string[] parameters)
        {
            // The variable type of the left-hand side comes from the name of the code block the
            // source assignment sits in.
            VariableType varType = SimpleAssignment.VarTypeFromCodeBlock(source.CodeLocation.CodeBlockName);

            this.assignmentModelCode = new ModelCode(new LeftHandSide(source.Symbol, source,
                source.Rules, source, varType, source.Unit), source.Expression, source.CodeLocation, source);

            this.functionName = name;
            this.functionParameters = parameters;
        }

        public IList<TypedIdentifier> GetLHSIdentifiers()
        {
            return assignmentModelCode.GetLHSIdentifiers();
        }

        public IList<Identifier> GetRHSIdentifiers()
        {
            return assignmentModelCode.GetRHSIdentifiers();
        }

        public void ToCPPString(ref StringBuilder strBuilder)
        {
            strBuilder.Append(this.ToString());
        }

        public void NormalizeCode()
        {
        }

        public bool IsExtendable
        {
            get { return false; }
        }

        public bool IsCodeNestingExpression
        {
            get { return false; }
        }

        public CodeLocation CodeLocation { get; set; }

        public bool CanBeLoopbreaker
        {
            get { return false; }
        }

        /// <summary>
        /// Calls cannot have variables renamed in them; any attempt throws NotSupportedException.
        /// </summary>
        public void ReplaceRightHandSideEquationVariable(string from, string to)
        {
            throw new NotSupportedException();
        }

        public override string ToString()
        {
            return string.Format("{0}({1});\n", this.functionName, string.Join(",", this.functionParameters));
        }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public struct CPPFunction
    {
        public string CPPName;
        public string Description;
        public CPPFunction(string cppName, string description)
        {
            CPPName = cppName;
            Description = description;
        }
    }

    /// <summary>
    /// A dictionary in which adding an existing key is silently ignored, so the first value stored
    /// for a key wins.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class UniqDictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue>
    {
        public UniqDictionary()
        {
        }

        public UniqDictionary(IDictionary<TKey, TValue> source)
            : base(source)
        {
        }

        /// <summary>
        /// Because Add is hidden with new rather than overridden, a call made through a Dictionary
        /// or IDictionary reference still uses the base Add, which throws on a duplicate key.
        /// </summary>
        public new void Add(TKey key, TValue value)
        {
            if (!this.ContainsKey(key))
            {
                base.Add(key, value);
            }
        }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public struct ParameterConstraints
    {
        public string Name;
        public ValueType ValueType;
        public DataType DataType;
        public ParameterConstraints(string name, ValueType vType, DataType dType)
        {
            Name = name;
            ValueType = vType;
            DataType = dType;
        }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class FunctionDefinition : SumoModelTranslator16.Interfaces.INamespaceProvider
    {
        public static System.Text.RegularExpressions.Regex MethodPattern = new System.Text.RegularExpressions.Regex(@"[a-zA-Z_][.a-zA-Z0-9_]*[(]", System.Text.RegularExpressions.RegexOptions.Compiled);
        private Interfaces.INamespaceProvider _modelComponent;
        public IList<ParameterConstraints> ParameterConstraints = new List<ParameterConstraints>();
        public ValueType ReturnValueType;
        public DataType ReturnDataType;
        private string _symbol;
        private string _cppSymbol;
        private string _expression;

        /// <summary>
        /// Parses a symbol such as "REAL[] f(REAL a; INT[] b)" into the name f, an ARRAY/REAL
        /// return type, a REAL scalar parameter a and an INT array parameter b.
        /// </summary>
        public FunctionDefinition(string symbol, string expression, Interfaces.INamespaceProvider parent)
        {
            Symbol = symbol.Trim();
            Expression = expression;
            // This second assignment runs the setter on text that already starts with "return", so
            // only the exponent rewrite runs again. Because the pattern needs digits right after
            // the exponent letter, an inserted '+' is never doubled.
            Expression = Common.InfixToPrefix(Expression, '^', "pow");
            _modelComponent = parent;

            string[] resultParameters = GetParameterDefinitionFromString(Symbol);
            // A bare prefix such as "f", with no type word, leaves FunctionName as the Symbol
            // setter set it and defaults the return type to a REAL scalar.
            if (resultParameters[0] != null && resultParameters[0] != string.Empty)
            {
                string[] resultType = resultParameters[0].Split(' ');
                if (resultType.Count() > 1)
                {
                    ReturnValueType = GetValueTypeFromString(resultType[0]);
                    ReturnDataType = GetDataTypeFromString(resultType[0]);
                    FunctionName = resultType[1];
                }
                else
                {
                    ReturnValueType = ValueType.SCALAR;
                    ReturnDataType = DataType.REAL;
                }
            }
            else
            {
                ReturnValueType = ValueType.SCALAR;
                ReturnDataType = DataType.REAL;
            }

            // Parameters are separated by ';'. A one-word entry is a REAL scalar named by that
            // word; otherwise the first word is the type and the second is the name.
            List<string> paramList = resultParameters[1].Split(';').ToList();

            List<string> parameters = new List<string>();
            paramList.ForEach(delegate(string param)
            {
                parameters.Add(param.Trim());
            });
            foreach (string parameter in parameters)
            {
                ParameterConstraints pConstraints = new ParameterConstraints();
                string[] pDefinition = parameter.Split(' ');
                if (!pDefinition.Any())
                    return;
                if (pDefinition.Count() == 1)
                {
                    pConstraints.Name = new string(pDefinition[0].ToCharArray());
                    pConstraints.DataType = DataType.REAL;
                    pConstraints.ValueType = ValueType.SCALAR;
                }
                else
                {
                    pConstraints.Name = new string(pDefinition[1].ToCharArray());
                    pConstraints.DataType = GetDataTypeFromString(pDefinition[0]);
                    pConstraints.ValueType = GetValueTypeFromString(pDefinition[0]);
                }
                ParameterConstraints.Add(pConstraints);
            }
        }

        private string GetSymbolForMatch()
        {
            // Returns the name before '(', without any return type prefix. A symbol without '('
            // returns an empty string, so it never matches a call name.
            string head = Symbol.Substring(0, Math.Max(0, Symbol.IndexOf("("))).Trim();
            // For example, "REAL[] f(a)" gives the head "REAL[] f", and the text after its last
            // space is "f".
            return head.Substring(head.LastIndexOf(' ') + 1);
        }

        private string[] GetParameterDefinitionFromString(string str)
        {
            // Finds the first '(' that is not directly followed by ')' and returns the text before
            // it together with the text inside the outer parentheses. "f()" and symbols with no
            // parentheses give two empty strings.
            for (int i = 0; i < str.Length - 1; i++)
            {
                if (str[i] == '(' && str[i + 1] != ')')
                {
                    string value = str.Substring(i, str.Length - i);
                    if (value.Length > 0 && value[0] == '(')
                    {
                        value = value.Substring(1);
                    }
                    if (value.Length > 0 && value[value.Length - 1] == ')')
                    {
                        value = value.Substring(0, value.Length - 1);
                    }
                    return new string[] { new string(str.Substring(0, i).ToCharArray()), new string(value.ToCharArray()) };
                }
            }
            return new string[] { string.Empty, string.Empty };
        }

        private DataType GetDataTypeFromString(string word)
        {
            // Matching uses a case-sensitive Contains against the enum member names, checked in
            // the order BOOL, INT, REAL, STRING. Anything else, including lowercase names, falls
            // back to REAL.
            if (word.Contains(DataType.BOOL.ToString()))
            {
                return DataType.BOOL;
            }
            else if (word.Contains(DataType.INT.ToString()))
            {
                return DataType.INT;
            }
            else if (word.Contains(DataType.REAL.ToString()))
            {
                return DataType.REAL;
            }
            else if (word.Contains(DataType.STRING.ToString()))
            {
                return DataType.STRING;
            }

            return DataType.REAL;
        }

        private ValueType GetValueTypeFromString(string word)
        {
            // A "[]" anywhere in the type word makes the value an array.
            if (word.Contains("[]"))
            {
                return ValueType.ARRAY;
            }
            return ValueType.SCALAR;
        }

        public string Symbol
        {
            get { return _symbol; }
            set
            {
                _symbol = value;
                // FunctionName is set only when '(' appears after the first character. The
                // constructor may later replace it with the name that follows a return type.
                if (_symbol.IndexOf("(") > 0)
                    FunctionName = _symbol.Substring(0, _symbol.IndexOf("("));

            }
        }

        public string FunctionName { get; private set; }

        public string CPPSymbol
        {
            get
            {
                return _cppSymbol;
            }
            set
            {
                _cppSymbol = value;
                // Everything from '(' onward is cut off before the C++ conversion, so only the
                // function name remains.
                if (_cppSymbol.IndexOf("(") > 0)
                    _cppSymbol = _cppSymbol.Remove(_cppSymbol.IndexOf("("));
                _cppSymbol = Common.StringToCPP(_cppSymbol);
            }
        }

        public string Name { get; set; }

        public string Unit { get; set; }

        public string Expression
        {
            get
            {
                return _expression;
            }
            set
            {
                _expression = value;
                _expression = GMRow.ScientificNr2Pattern.Replace(_expression, InsertPlusSign);
                // Text that already starts with "return" is kept after the exponent rewrite.
                if (_expression.StartsWith("return"))
                {
                    return;
                }
                // A single-line expression is treated as one returned value, with ';' argument
                // separators turned into commas. For example, "max(a;b)" becomes "return
                // max(a,b);". Multi-line bodies are left unchanged.
                if (!_expression.Contains("\n"))
                {
                    _expression = _expression.Replace(";", ",");
                    _expression = "return " + _expression + ";";
                }
            }
        }

        public string InsertPlusSign(Match match)
        {
            string s = match.Value;
            // The '+' goes straight after the exponent letter, so "1.5e3" becomes "1.5e+3".
            int index = match.Value.IndexOf("e");
            if (index < 0)
                index = match.Value.IndexOf("E");

            s = s.Insert(index + 1, "+");
            return s;

        }

        /// <summary>
        /// Evaluator for MethodPattern matches such as "f(". A call whose text contains "Sumo" is
        /// returned unchanged.
        /// </summary>
        public string ApplyNamespaceToMethod(System.Text.RegularExpressions.Match match)
        {
            if (match.Value.Contains("Sumo"))
            {
                return match.Value;
            }

            Model containerModel = this.GetContainerModel();
            if (containerModel != null)
            {

                // A function defined in the enclosing Model is prefixed with the namespace of that
                // definition's owner. Otherwise the integrated model's system function definitions
                // are checked, and those calls get the integrated model's namespace. Any other
                // call is returned as it was.
                if (containerModel.FunctionDefinitions.Any(f => f.Value.GetSymbolForMatch() == match.Value.TrimEnd('(')))
                {
                    // This picks the definition whose name matches the call. When there is none, the call is
                    // left without a namespace prefix and is only passed through StringToCPP.
                    var fd = containerModel.FunctionDefinitions.FirstOrDefault(f => f.Value.GetSymbolForMatch() == match.Value.TrimEnd('(')).Value;
                    return Common.StringToCPP((fd == null ? "" : fd._modelComponent.GetNamespace()) + match.Value);
                }
            }

            // This step is reached when the definition has no enclosing Model, or when that Model
            // defines no function of this name.
            if (GetContainerIntegratedModel().SystemSettings.FunctionDefinitions.Any(f => f.Value.GetSymbolForMatch().Equals(match.Value.TrimEnd('('))))
            {
                return Common.StringToCPP(GetContainerIntegratedModel().GetNamespace() + match.Value);
            }


            return match.Value;
        }

        public string ApplyNamespaceToConstants(System.Text.RegularExpressions.Match match)
        {
            // Only identifiers listed among the system constants get the constants' namespace
            // prefix; every other identifier passes through.
            if (!GetContainerIntegratedModel().SystemSettings.Constants.ContainsParameter(match.Value))
            {
                return match.Value;
            }
            return Common.StringToCPP(GetContainerIntegratedModel().SystemSettings.Constants.GetNamespace() + match.Value);
        }

        internal string GetCPPExpression()
        {
            // Calls are qualified first, then identifiers that name system constants. The constant
            // pass is skipped when no constants exist.
            string cppExpression = MethodPattern.Replace(_expression, new System.Text.RegularExpressions.MatchEvaluator(ApplyNamespaceToMethod));
            if (GetContainerIntegratedModel().SystemSettings.Constants != null)
            {
                cppExpression = ModelCodeBase.IdentifierPattern.Replace(cppExpression, new System.Text.RegularExpressions.MatchEvaluator(ApplyNamespaceToConstants));
            }
            return cppExpression;
        }

        public override int GetHashCode()
        {
            // Two definitions whose parents are of the same type and that share a symbol and an
            // expression produce the same hash.
            return (Parent == null ? "" : Parent.GetType().Name).GetHashCode() ^ Symbol.GetHashCode() ^ Expression.GetHashCode();
        }

        private Model GetContainerModel()
        {
            // Walks up the Parent chain. Reaching an IntegratedModel before any Model returns
            // null, so system-level definitions fall through to the system function lookup.
            Interfaces.INamespaceProvider candidate = Parent;
            while (true)
            {
                if (candidate is IntegratedModel)
                {
                    return null;
                }

                if (candidate is Model)
                {
                    return candidate as Model;
                }

                candidate = candidate.Parent;
            }
        }

        public Interfaces.INamespaceProvider Parent
        {
            get
            {
                return _modelComponent;
            }
            set
            {
                _modelComponent = value;
            }
        }

        /// <summary>
        /// Namespace and container lookups are all delegated to the parent component.
        /// </summary>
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
    }

    /// <summary>
    /// A rowelement describes a floating point value that is added to the value of another state variable on a specific row.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class GMRowElement : Interfaces.ITypeInfoProvider
    {
        /// <summary>
        /// The symbol of the quantity that this rowElement double is to be added to.
        /// </summary>
        public string StateVariable;

        /// <summary>
        /// The factor that the value of this quantity should be multiplied with before being added to the state variable.
        /// </summary>
        public string Expression;
        public GMRowElement(string stateVariable, string expression)
        {
            // Commas inside the state variable and the expression become underscores before '^' is
            // converted.
            StateVariable = stateVariable.Replace(",", "_");
            Expression = expression.Replace(",", "_");
            Expression = Common.InfixToPrefix(Expression, '^', "pow");
        }

        public DataType DataType
        {
            get { return DataType.REAL; }
        }
        public ValueType ValueType
        {
            get { return ValueType.SCALAR; }
        }
        public IList<string> ArrayDimensionVariables
        {
            // Each call returns a new empty list, because row elements have no array dimensions.
            get { return new List<string>(); }
        }
        public IList<string> InitialDimensions
        {
            get { return new List<string>(); }
        }
    }

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class GMRow
    {
        /// <summary>
        /// Matches only unsigned exponents, for example "2E3" but not "2E-3", so numbers that
        /// already have a sign are left alone.
        /// </summary>
        public static System.Text.RegularExpressions.Regex ScientificNr2Pattern = new Regex("[0-9]+(\\.[0-9]+)?[E|e]([0-9]+)+", System.Text.RegularExpressions.RegexOptions.Compiled);

        public string Symbol { get; set; }
        public string Name { get; set; }
        public IList<GMRowElement> RowElements { get; set; }
        private string _rateExpression = string.Empty;
        public GMRow()
        {
            RowElements = new List<GMRowElement>();
            Name = string.Empty;
            Symbol = string.Empty;
        }

        public string RateExpression
        {
            get
            {
                return _rateExpression;
            }
            set
            {
                // Commas are turned into underscores before semicolons are turned into commas, so
                // ';' argument separators survive as commas. For example, "min(k,1;2E3)" becomes
                // "min(k_1,2E+3)".
                _rateExpression = value;
                _rateExpression = _rateExpression.Replace(",", "_");
                _rateExpression = _rateExpression.Replace(";", ",");
                _rateExpression = Common.InfixToPrefix(_rateExpression, '^', "pow");
                _rateExpression = ScientificNr2Pattern.Replace(_rateExpression, InsertPlusSign);
            }
        }

        public int RowIndex { get; set; }

        public string InsertPlusSign(Match match)
        {
            string s = match.Value;
            int index = match.Value.IndexOf("e");
            if (index < 0)
                index = match.Value.IndexOf("E");

            s = s.Insert(index + 1, "+");
            return s;
        }

        /// <summary>
        /// The stored rate expression is copied directly into the field, bypassing the setter so it
        /// is not rewritten twice. RowElements are not copied, so the clone starts with an empty
        /// element list.
        /// </summary>
        public GMRow Clone()
        {
            return new GMRow()
            {
                Name = this.Name,
                Symbol = this.Symbol,
                RowIndex = this.RowIndex,
                _rateExpression = this._rateExpression
            };
        }
    }
}
