/*
 * Holds the separators, markers and compiled regular expressions the lexer uses to recognise and
 * rewrite expandable symbols. The $-prefixed strings serve as property keys on code lines:
 * SymbolExpander writes SumoSymbol, ExpansionSymbol, OriginalSymbol and ExpansionTableName onto
 * each expanded line. StateVariableCalculator uses ArrayNotationChars and RegexDerivativeParts to
 * spot derivatives.
 */
namespace ProcessCodeLexer.Constants
{
    using System.Text.RegularExpressions;

    public class Expansion
    {
        public const string CppNamespaceSeparator = "__";
        public const char Separator = '.';
        public const string NamespaceSeparator = ".."; // scope separator
        public const string TokenNotFoundMarker = "¤";
        /// <summary>
        /// Each scope starts with a letter and ends in '..', and the group repeats, so in B1..F1..r
        /// one match takes B1..F1.. as a whole.
        /// </summary>
        public const string NamespacePattern = @"([a-zA-Z][\w]*\.\.)+";

        /// <summary>
        /// Pattern for a complete namespace with all '.' and the properties.
        /// </summary>
        public const string RawModelPattern = @"\.(\w+[\w\s]*)\.(\w+|\[\w*[\+|\-]*\])(\[[\w\s\.\+|\-|\*|/]*\])*";

        public const string SV = "SV";
        public const string ParameterSheet = "Parameters";
        public const string ComponentsSheet = "Components";
        public const string ArrayNotation = "[]";
        public const string SumoSymbol = "$sumoSymbol";
        public const string ExpansionSymbol = "$expSymbol";
        public const string ExpansionTableName = "$expTable";
        public const string OriginalSymbol = "$original";
        public const string OriginalName = "$originalName";
        public const string DeferExpansion = "$defer";
        public const string LateBoundModelName = "$model";
        public const string Array = "$[]";
        public const string ArrayIndexer = "$indexes";
        public const string ArrayExpandable = "$exp[]";
        public const string VariableType = "$varType";
        public const string LineNumber = "$line";
        public const string NamespaceProperty = "$ns";

        /// <summary>
        /// TrimEnd with these strips any trailing mix of '[' and ']', so x[] becomes x.
        /// </summary>
        public static char[] ArrayNotationChars = ArrayNotation.ToCharArray();

        public static Regex RegexNamespace = new Regex(NamespacePattern, RegexOptions.Compiled);

        // Somthing like [0...(i-1)]
        public static Regex RegexArrayIndexPart = 
            new Regex(@"(?<=[\w\]])\[[\w\s\.\+|\-|\*|/]*\]*", RegexOptions.Compiled);

        /// <summary>
        /// For (1 to n-1), group 2 is 1 and group 4 is n-1.
        /// </summary>
        public static Regex RegexArrayBoundaries =
            new Regex(@"(\()(\w+[\+|\-]*\w*)(\s*to\s*)(\w+[\+|\-]*\w*)(\))", RegexOptions.Compiled);

        public static Regex RegexArrayExpressionIndexer = new Regex(
            @"((?:Expression|Default)\s*)(\w+)(\(.*\))", RegexOptions.Compiled);

        /// <summary>
        /// Greedy, so group 2 runs from the first 'd' to the last '_dt': dS_NH_dt gives S_NH.
        /// </summary>
        public static Regex RegexDerivativeParts = new Regex(@"(d)(.+)(_dt)", RegexOptions.Compiled);
    }
}
