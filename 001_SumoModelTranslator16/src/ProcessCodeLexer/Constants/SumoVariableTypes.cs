// ReSharper disable once CheckNamespace

namespace ProcessCodeLexer.Constants
{
    public class SumoVariableTypes
    {
        /// <summary>
        /// Values written to the "$varType" property.
        /// </summary>
        public const string Parameter = "par";
        /// <summary>
        /// Basically symbols that start with 'd'.
        /// Not to be confused with St.Var.
        /// </summary>
        public const string Derivative = "dt";
        /// <summary>
        /// SV is not derivative and defined balancing.
        /// </summary>
        public const string StateVariable = "sv";
        /// <summary>
        /// Set when an expansion's Handling is "Algebraic".
        /// </summary>
        public const string Algebraic = "alg";
        public const string Dimension = "dim";
        /// <summary>
        /// Fallback type for expanded symbols, and the interim type of state-variable candidates.
        /// </summary>
        public const string SystemState = "sys";
        public const string Constant = "const";
    }
}
