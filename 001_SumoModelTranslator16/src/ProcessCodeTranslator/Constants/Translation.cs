/*
 * Tokens for translating Sumo syntax into C++: argument separators, concentration and activity
 * brackets with their identifier prefixes, power notation, code-block delimiters and the names of
 * code sections.
 */
namespace ProcessCodeTranslator.Constants
{
    public class Translation
    {
        public const string DefaultRoot = "Root";
        /// <summary>
        /// Sumo separates function arguments with ';', whereas the generated C++ uses the ','
        /// below.
        /// </summary>
        public const char SumoArgSeparator = ';';
        public const char CppArgSeparator = ',';
        public const string IdInnerSeparator = ",";
        public const string SnakeCaseSeparator = "_";
        public const char ConcOpen = '[';
        public const char ConcClose = ']';
        public const char ActOpen = '(';
        public const char ActClose = ')';
        public const string ConcPrefix = "conc_";
        public const string ActPrefix = "act_";
        public const string Power = "pow";
        public const char PowerSign = '^';
        /// <summary>
        /// Both block delimiters end in CRLF, so each brace sits on its own line.
        /// </summary>
        public const string CppCodeBlockStart = "{\r\n";
        public const string CppCodeBlockEnd = "}\r\n";
        public const string LoadBlock = "LoadBlock";
        public const string SetValuesSection = "setvalues";
        public const string CodeLocation = "Codelocation(";
        public const string DefaultCodeSection = "1";
        /// <summary>
        /// Unlike its neighbours, this is a static field rather than a const, so its value can be
        /// reassigned at runtime.
        /// </summary>
        public static string Plantwide = "$plantwide";
        public const string ZeroTime = "ZeroTime";
        public const string Equilibrium = "Equilibrium";
        public const string Event = "Event";
    }
}
