/*
 * Extends an identifier with the type information used during translation. The data type comes
 * from the rules through the Rules setter, and the value type from whether the symbol matches the
 * array pattern. The constructor rejects any array without a numeric index that also lacks an
 * array rule. Array dimension names taken from the rules are resolved to parameter values by
 * searching the model, the containing process unit and its child units through the Parent chain,
 * which also serves to find the enclosing SimpleAssignment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SumoModelTranslator16.Interfaces;
using Utl;

namespace SumoModelTranslator16
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TypedIdentifier : Identifier, ITypeInfoProvider
    {
        /// <summary>
        /// Public and reassigned by SetParent; InitialDimensions and GetContainerAssignement both
        /// walk from here.
        /// </summary>
        public INamespaceProvider Parent;
        public TypedIdentifier(string identifier, IList<string> rules, INamespaceProvider parent, VariableType variableType, string unit) : base(identifier)
        {
            ValueType = ValueType.SCALAR;
            DataType = DataType.REAL;

            // A null list skips the setter, so Rules stays empty and DataType stays REAL.
            if(rules!=null)
                Rules = rules;

            if (Symbol.Contains('[') && ModelCodeBase.SimpleArrayPattern.IsMatch(Symbol))
            {  
                ValueType = ValueType.ARRAY;
                // Arrays indexed by a number need no array rule. Any other array must have a rule
                // matching ArrayRulePattern, otherwise the error carries the symbol and the owning
                // unit's Class, or "<?>" when there is no unit.
                if(!ModelCodeBase.ArrayNumberIndexerPattern.IsMatch(Symbol))
                    if (!rules.Any(r => ModelCodeBase.ArrayRulePattern.IsMatch(r)))
                    {
                        var pu = parent == null ? null : parent.GetContainerProcessUnit();
                        var ex = new Utl.GUIFriendlyException("Missing array rule in identifier", "@ERROR_SMT_MISSINGARRAYRULE", Utl.ExceptionSource.ProcessCode)
                        {
                            Data = {
                                  { Utl.ExDataKey.Symbol, Symbol }, 
                                  { Utl.ExDataKey.ProcessUnit, pu == null ? "<?>" : pu.Class } 
                            }
                        };
                        throw ex;
                    }
            }
            // Computed from Rules after the array check, so it reflects the rules as finally
            // stored.
            _arrayDimensionVariables = Common.GetArrayRules(Rules);
            // Parent is stored only after the check, which is why the error path reads the parent
            // argument.
            Parent = parent;
            VariableType = variableType;
            Unit = unit;
        }

        public void SetSumoSymbol()
        {
            // Without a normalized namespace, SumoSymbol is left unchanged.
            if (string.IsNullOrEmpty(NormalizedNamespace))
                return;
            // The C++ form of the namespace is cut out of CPPVariableName. If Common.GetSumoSymbol
            // finds a name among the rules, that name replaces the part Common.GetSymbol picks
            // out; otherwise the cut name is used as is.
            var namespaceCPP = Common.StringToCPP(NormalizedNamespace);
            var sVar = CPPVariableName.Replace(namespaceCPP, "");
            var symbol = Common.GetSymbol(sVar);
            var sumoSymbol = Common.GetSumoSymbol(Rules);
            SumoSymbol = string.IsNullOrEmpty(sumoSymbol) ? sVar : sVar.Replace(symbol, sumoSymbol);
        }

        public void SetSumoSymbol(string sumoSymbol)
        {
            SumoSymbol = sumoSymbol;
        }

        private string unit = String.Empty;
        public string Unit
        {
            get { return unit; }
            set { unit = value; }
        }

        public string NormalizedNamespace { get; set; }

        private IList<string> _rules = new List<string>();
        public IList<string> Rules
        {
            get
            {
                return _rules;
            }
            set
            {
                if (value != null)
                {
                    _rules = value;
                }

                // Runs even when value is null, recomputing the type from the rules already held.
                SetTypeInfo();
            }
        }

       

        private void SetTypeInfo()
        {
            // The checks run in order, so "Integer" or "Dimension" wins over "Boolean", which wins
            // over "String". Rules {"Boolean","Integer"} give INT, no match leaves REAL, and
            // matching is on whole rule strings.
            DataType = DataType.REAL;
            if (Rules.Contains("Integer") || Rules.Contains("Dimension"))
            {
                DataType = DataType.INT;
                return;
            }
             
            if (Rules.Contains("Boolean"))
            {
                DataType = DataType.BOOL;
                return;
            }
               
            if (Rules.Contains("String"))
            {
                DataType = DataType.STRING;
                return;
            }
        }

        public DataType DataType { get; private set; }
        public ValueType ValueType  { get; private set; }

        private readonly IList<string> _arrayDimensionVariables = new List<string>() ;
        public IList<string> ArrayDimensionVariables
        {
            get
            {
                return _arrayDimensionVariables;
            }
        }

        public string Dimension { get; set; }

        public IList<string> InitialDimensions
        {
            get
            {
                IList<string> toReturn = new List<string>();
                // Without a containing process unit the result is empty.
                if (Parent.GetContainerProcessUnit() == null)
                    return toReturn;
                foreach (string dimension in _arrayDimensionVariables)
                {
                    // Every parameter whose Symbol equals the name adds its Value. Values come
                    // from the model three levels up, when that is a Model, and from the
                    // containing unit. A name found in both adds two values, and a missing one
                    // adds none.
                    bool found = false;
                    if (Parent.Parent.Parent is Model)
                        foreach (var paramContainer in (Parent.Parent.Parent as Model).Parameters.ParameterEntries)
                        {
                            var match = paramContainer.FirstOrDefault(p => p.Symbol.Equals(dimension));
                            if (match != null)
                            {
                                toReturn.Add(match.Value);
                                found = true;
                            }
                        }
                    foreach (var paramContainer in Parent.GetContainerProcessUnit().Parameters.ParameterEntries)
                    {
                        var match = paramContainer.FirstOrDefault(p => p.Symbol.Equals(dimension));
                        if (match != null)
                        {
                            toReturn.Add(match.Value);
                            found = true;
                        }
                    }
                    if (!found)
                        //try to solve the refference to a parameter of a sub process unit 
                        if (dimension.Contains("__"))
                        {
                            // A name like "pu__n" is split at the first "__": the child unit with
                            // CPPName "pu" is searched for a parameter with Symbol "n".
                            var ownedPUnit = Parent.GetContainerProcessUnit().ProcessUnits.FirstOrDefault(pu => pu.CPPName.Equals(dimension.Substring(0, dimension.IndexOf("__"))));
                            if (ownedPUnit != null)
                                foreach (var paramContainer in ownedPUnit.Parameters.ParameterEntries)
                                {
                                    var match = paramContainer.FirstOrDefault(p => p.Symbol.Equals(dimension.Substring(dimension.IndexOf("__")+2)));
                                    if (match != null)
                                    {
                                        toReturn.Add(match.Value);
                                        found = true;
                                    }
                                }
                        }

                }
                return toReturn;
            }
        }

        private VariableType _variableType;

        public VariableType VariableType
        {
            get
            {
                // Any CPPSymbol holding d, a name and dt, such as "dxdt", reports Derivative
                // whatever was stored. The pattern is unanchored, so it can also match inside a
                // longer name.
                if (Regex.Match(CPPSymbol, @"d[a-zA-Z_][.a-zA-Z0-9_]*dt").Success)
                    return VariableType.Derivative;
                return _variableType;
            }
            set { _variableType = value; }
        }

        #region Addressing

        public bool IsArrayIdentifier()
        {
            return Symbol.IsArray();
        }

        public bool IsIndexedIdentifier()
        {
            return Symbol.IsIndexedArray();
        }

        public string GetExtendedSymbol(string suffix)
        {
            return GetExtendedIdentifier(Symbol, suffix);
        }

        public string GetExtendedVariable(string suffix)
        {
            return GetExtendedIdentifier(CPPVariableName, suffix);
        }

        private string GetExtendedIdentifier(string id, string suffix)
        {
            if (this.ValueType != ValueType.ARRAY)
            {
                return id + suffix;
            }
            else
            {
                // Arrays get the suffix before the first '[', so "x[i]" with "_s" gives "x_s[i]";
                // scalars and bracketless ids just append it.
                int sp = id.IndexOf('[');
                if (sp >= 0)
                {
                    return ((id.Substring(0, sp) + suffix) + id.Substring(sp, id.Length - sp));
                }
                else
                {
                    return (id + suffix);
                }
            }
        }



        #endregion

        #region Implementation of SimpleAssignment child ids

        public SimpleAssignment GetContainerAssignement()
        {
            var root = Parent;
            // Walks up Parent to the nearest SimpleAssignment; reaching null or an IntegratedModel
            // returns null.
            while (root != null && !(root is IntegratedModel))
            {
                if (root is SimpleAssignment)
                    return (SimpleAssignment)root;
                root = root.Parent;
            }
            return null;
        }

        #endregion
    }

    internal static class TypedIdentifierExtensions
    {
        public static void SetParent(this IEnumerable<TypedIdentifier> source, INamespaceProvider parent)
        {
            foreach (var i in source)
            {
                i.Parent = parent;
            }
        }
    }
}
