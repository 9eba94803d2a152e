using System.Collections.Generic;
using System.Runtime.InteropServices;
using SumoModelTranslator16.Interfaces;

namespace SumoModelTranslator16
{
    /// <summary>
    /// One parameter (or constant) line: symbol, name, value, unit, limits and rules.
    /// </summary>
    [ComVisible(false)]
    public class Parameter : INamespaceProvider, ITypeInfoProvider
    {
        private IList<string> _rules = new List<string>();

        public Parameter(string symbol, string name, string value, string unit, string lowLimit, string highLimit, IList<string> rules)
        {
            Symbol = symbol;
            Name = name;
            Value = value;
            Unit = unit;
            LowLimit = lowLimit;
            HighLimit = highLimit;
            Rules = rules;
        }

        public string Symbol { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string Unit { get; set; }
        public string LowLimit { get; set; }
        public string HighLimit { get; set; }

        /// <summary>
        /// Null keeps an empty list. The rules decide the data type ("Integer" and "Dimension"
        /// give INT, then "Boolean" BOOL, then "String" STRING) and an array rule makes it ARRAY.
        /// </summary>
        public IList<string> Rules
        {
            get { return _rules; }
            set { _rules = value ?? new List<string>(); }
        }

        public string CPPSymbol
        {
            get { return Common.StringToCPP((Parent == null ? "" : Parent.GetNamespace()) + Symbol); }
        }

        /// <summary>
        /// The C++ symbol without its index part.
        /// </summary>
        public string ScalarCPPSymbol
        {
            get
            {
                var cppSymbol = CPPSymbol;
                int index = cppSymbol.IndexOf('[');
                return index < 0 ? cppSymbol : cppSymbol.Remove(index);
            }
        }

        public DataType DataType
        {
            get
            {
                if (Rules.Contains("Integer") || Rules.Contains("Dimension"))
                    return DataType.INT;
                if (Rules.Contains("Boolean"))
                    return DataType.BOOL;
                if (Rules.Contains("String"))
                    return DataType.STRING;
                return DataType.REAL;
            }
        }

        public ValueType ValueType
        {
            get { return ArrayDimensionVariables.Count > 0 ? ValueType.ARRAY : ValueType.SCALAR; }
        }

        public IList<string> ArrayDimensionVariables
        {
            get { return Common.GetArrayRules(Rules); }
        }

        public IList<string> InitialDimensions
        {
            get { return new List<string>(); }
        }

        /// <summary>
        /// Dimensions are set in the dimensions section of the load block, every other parameter
        /// in its setvalues section.
        /// </summary>
        internal bool IsDimension
        {
            get { return Rules.Contains("Dimension"); }
        }

        #region INamespaceProvider Members

        public INamespaceProvider Parent { get; set; }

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

        #endregion

        /// <summary>
        /// The load block line that gives the parameter its value.
        /// </summary>
        internal ModelCode ToModelCode(VariableType variableType)
        {
            var section = IsDimension ? "dimensions" : "setvalues";
            var lhs = new LeftHandSide(Symbol, null, new List<string>(Rules), this, IsDimension ? VariableType.Dimension : variableType, Unit);
            return new ModelCode(lhs, Value, new CodeLocation("LoadBlock", section), this);
        }
    }
}
