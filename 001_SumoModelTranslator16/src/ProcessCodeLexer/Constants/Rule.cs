/*
 * Groups the keywords of rule text and the regular expressions used to pull tokens out of
 * expressions. The Handling values match the strings that StateVariableCalculator and
 * SymbolExpander test literally, such as Integrated and Algebraic.
 */
namespace ProcessCodeLexer.Constants
{
    using System.Text.RegularExpressions;

    public class Rule
    {
        public const char ArgSeparator = ':';
        public const string Negate = "Non-";
        public const string ToSumoSymbol = "ToSumoSymbol";
        public const string FromSumoSymbols = "FromSumoSymbols";
        public const string Exempt = "Exempt";
        public const string Only = "Only";
        public const string Sum = "sum";
        public const string Mul = "mul";
        public const string One = "one";
        public const string Damping = "Damping";
        public const string Event = "Event";
        public const string Call = "Call";
        public const string EventCall = "call_Event_";
        public const string EventNow = "Now";
        public const string Section = "Section";
        public const string Handling = "Handling";
        public const string HandlingSet = "Set";
        public const string HandlingIntegrated = "Integrated";
        public const string HandlingAlgebraic = "Algebraic";
        public const string Balancing = "Balancing";
        public const string HandlingScope = "Scope(arg)";
        public const string InstanceScope = "Scope(Instance)";
        public const string Dimension = "Dimension";
        public const string Integer = "Integer";
        public const string Boolean = "Boolean";
        public const string String = "String";

        /// <summary>
        /// Dots count as part of a name, so B1.F1.r is returned as one token.
        /// </summary>
        public static Regex RegexExpressionTokens =
            new Regex(@"[_a-zA-Z][\w.]*", RegexOptions.Compiled);
        /// <summary>
        /// The '(' must follow the name directly: Min(x) yields Min, but Min (x) yields nothing.
        /// </summary>
        public static Regex RegexExpressionFunctions =
            new Regex(@"[_a-zA-Z][\w.]*(?=\()", RegexOptions.Compiled);
        /// <summary>
        /// The '[' is required, so plain names do not match; for r[i+1], group 1 is r and group 2
        /// is [i+1].
        /// </summary>
        public static Regex RegexArrayTokens =
            new Regex(@"([_a-zA-Z][\w.]*)(\[[\w\s\.\+|\-|\*|/]*\]*)", RegexOptions.Compiled);
        /// <summary>
        /// The exponent is required, so 1.5e-3 matches and 1.5 does not.
        /// </summary>
        public static Regex RegexSciNum =
            new Regex(@"[\d]+(\.[\d]+)?[E|e][+|-]?([\d]+)+", RegexOptions.Compiled);
        /// <summary>
        /// The greedy .+ runs to the last ')' on the line, so in sum(a)+f(b) the match is
        /// sum(a)+f(b).
        /// </summary>
        public static Regex RegexSum =
            new Regex("sum\\(.+\\)", RegexOptions.Compiled);
        public static Regex RegexMul =
            new Regex("mul\\(.+\\)", RegexOptions.Compiled);

    }
}
