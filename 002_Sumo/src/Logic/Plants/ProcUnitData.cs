using System;
using System.Drawing;
using System.Linq;

using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.DataManipulation.BinaryLogic;

namespace Sumo.Logic.Plants {
    /// <summary>
    /// An image of a process unit together with the condition for showing it.
    /// </summary>
    internal class PUImageEntry {
        /// <summary>
        /// Gets or sets the symbol.
        /// </summary>
        /// <value>The symbol.</value>
        public string Symbol { get; set; }
        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        /// <value>The image.</value>
        public Image Image { get; set; }
        /// <summary>
        /// Gets or sets the condition.
        /// </summary>
        /// <value>The condition.</value>
        public ILogicMethod Condition { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PUImageEntry" /> class.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        /// <param name="image">The image.</param>
        /// <param name="condition">The condition.</param>
        public PUImageEntry(string symbol, Image image, ILogicMethod condition) {
            this.Symbol = symbol;
            this.Image = image;
            this.Condition = condition;
        }
    }


    /// <summary>
    /// Return true if both model attributes fit to the specified binary operator
    /// </summary>
    class PUImageEntryCondition : ILogicMethod {
        /// <summary>
        /// Creates a new condition.
        /// </summary>
        /// <param name="env">The environment.</param>
        /// <param name="a">The left SUMO symbol.</param>
        /// <param name="op">How a and b are compared.</param>
        /// <param name="b">The right SUMO symbol.</param>
        public PUImageEntryCondition(Projects.BasicEnvironment env, string a, BinaryOperator op, string b) {
            this._env = env;
            this._a = a;
            this._b = b;
            this._op = op;
        }

        /// <summary>
        /// Gets value from the psuedo engine.
        /// </summary>
        /// <param name="pu">The pu.</param>
        /// <param name="sumosymbol">The sumosymbol.</param>
        /// <returns></returns>
        double GetValueFromEngine(ProcUnit pu, string sumosymbol) {
            // The symbol is turned into the unit specific engine name; when no such variable
            // exists the symbol itself is read as a number, so a literal like "5" can be compared.
            string name = HumanToAsciiConversion.SumoName(pu, sumosymbol);
            if (this._env.Engine.Core.VariablesBySumoSymbols.ContainsKey(name)) {
                return this._env.Engine.GetCurrentValue(this._env.Engine.Core.VariablesBySumoSymbols[name].FullName);
            } else {
                return SumoConverter.ToDouble(sumosymbol, 0);
            }
        }
        /// <summary>
        /// Gets value from the parameters.
        /// </summary>
        /// <param name="pu">The pu.</param>
        /// <param name="sumosymbol">The sumosymbol.</param>
        /// <returns></returns>
        double GetValueFromParameters(ProcUnit pu, string sumosymbol) {
            // Without a loaded model values come from the unit's parameters, again falling back to
            // reading the symbol as a number, with 0 when that fails.
            if (pu.Parameters.ParameterBySumoSymbol.ContainsKey(sumosymbol)) {
                return SumoConverter.ToDouble(pu.Parameters.ParameterBySumoSymbol[sumosymbol].Value, 0);
            } else {
                return SumoConverter.ToDouble(sumosymbol, 0);
            }
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        public bool GetValue(object parameter) {
            ProcUnit pu = (ProcUnit)parameter;
            // Both sides are read from the same source, chosen by whether a model is loaded at the
            // time of the call.
            double a = this._env.Engine.IsModelLoaded ? this.GetValueFromEngine(pu, this._a) : this.GetValueFromParameters(pu, this._a);
            double b = this._env.Engine.IsModelLoaded ? this.GetValueFromEngine(pu, this._b) : this.GetValueFromParameters(pu, this._b);
            switch (this._op) {
                case BinaryOperator.Less:
                    return a < b;
                case BinaryOperator.LessOrEqual:
                    return a <= b;
                case BinaryOperator.Equal:
                    // Exact floating point equality; values from computation rarely match a
                    // literal exactly.
                    return a == b;
                case BinaryOperator.Greater:
                    return a > b;
                case BinaryOperator.GreaterOrEqual:
                    return a >= b;
                case BinaryOperator.NotEqual:
                    return a != b;

                default:
                    // Reached only for an operator value not covered above.
                    throw new Exception("PUImageEntryCondition misses an operator:" + this._op.ToString());
            }
        }

        string _a;
        string _b;
        Projects.BasicEnvironment _env;
        BinaryOperator _op;
    }

    /// <summary>
    /// True if the model's loaded state is as given.
    /// </summary>
    class PUImageEntryConditionLoadedState : ILogicMethod {
        Projects.BasicEnvironment _env;
        bool _loaded;

        public PUImageEntryConditionLoadedState(Projects.BasicEnvironment env, bool loaded) {
            this._env = env;
            this._loaded = loaded;
        }

        public bool GetValue(object parameter = null) {
            return this._env.Engine.IsModelLoaded == this._loaded;
        }
    }

    /// <summary>
    /// Checks if parameter exists
    /// </summary>
    class PUImageEntryConditionParameterCheck : ILogicMethod {
        Projects.BasicEnvironment _env;
        string _sumosymbol;

        public PUImageEntryConditionParameterCheck(Projects.BasicEnvironment env, string sumosymbol) {
            this._sumosymbol = sumosymbol;
            this._env = env;
        }

        public bool GetValue(object parameter) {
            ProcUnit pu = (ProcUnit)parameter;
            return pu.Parameters.ParameterBySumoSymbol.ContainsKey(_sumosymbol);
        }
    }

    /// <summary>
    /// Checks if variable exists.
    /// </summary>
    internal class PUImageEntryConditionVariableCheck : ILogicMethod {
        Projects.BasicEnvironment _env;
        string _sumosymbol;

        public PUImageEntryConditionVariableCheck(Projects.BasicEnvironment env, string sumosymbol) {
            this._sumosymbol = sumosymbol;
            this._env = env;
        }

        public bool GetValue(object parameter) {
            ProcUnit pu = (ProcUnit)parameter;

            // A parameter with the symbol counts even without a loaded model; engine variables are
            // only checked while a model is loaded.
            if (pu.Parameters.ParameterBySumoSymbol.ContainsKey(this._sumosymbol)) {
                return true;
            } else if (this._env.Engine.IsModelLoaded) {
                string name = HumanToAsciiConversion.SumoName(pu, this._sumosymbol);
                return this._env.Engine.Core.VariablesBySumoSymbols.ContainsKey(name);
            }
            return false;
        }
    }

    /// <summary>
    /// Static collection of operators
    /// </summary>
    internal static class BinaryOperatorExpander {
        public static BinaryOperator FromString(string str) {
            switch (str) {
                case "<": return BinaryOperator.Less;
                case "<=": return BinaryOperator.LessOrEqual;
                // Several spellings map to one operator, for example "=" and "==" both to Equal,
                // and "!=", "/=" and "<>" to NotEqual; anything else throws.
                case "=":
                case "==": return BinaryOperator.Equal;
                case ">": return BinaryOperator.Greater;
                case ">=": return BinaryOperator.GreaterOrEqual;
                case "!=":
                case "/=":
                case "<>": return BinaryOperator.NotEqual;
                default:
                    throw new ArgumentException("'" + str + "' is not a valid binary operator");
            }
        }
    }

}
