/*
 * Shared naming tokens for ports, namespaces and C++ separators, plus compiled regular expressions
 * used when rewriting expressions and array properties.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ProcessCodeTranslator.Constants
{
    public class Decoration
    {
        public const string PortIn = "in";
        public const string PortOut = "out";
        public const string FunctionName = "FnName";
        public const string PureFunction = "Pure";
        public const string CppSeparator = "__";
        public const string NamespaceSeparator = "..";
        public const string SumoName = "Sumo";
        public const string DefaultNamespace = "Sumo__";
        public const string ConstantNamespace = "Sumo__Constant__";
        public const string Parent = "Parent..";
        public const string Root = "Root..";
        public const string CppNamespace = "NAMESPACE__";
        public const string NamespaceProperty = "$ns";
        public const string ProcessUnitProperty = "$pu";
        public const string PipeNameProperty = "$pipe";

        /// <summary>
        /// Matches a dot that is not followed by a digit, so the dot in "a.b" matches but the
        /// decimal point in "1.5" does not.
        /// </summary>
        public static Regex RegexPostProcess = new Regex(@"\.(?!\d)", RegexOptions.Compiled);
        /// <summary>
        /// Group 1 is the keyword "Expression" or "Default" with its trailing whitespace, and group
        /// 2 is the next word; for the property name "Expression i", group 2 is "i".
        /// </summary>
        public static Regex RegexArrayExpression = new Regex(@"((?:Expression|Default)\s+)(\w+)", RegexOptions.Compiled);
        /// <summary>
        /// Matches every identifier that starts with a letter; SumoCodeExtension replaces each
        /// match with the dimension name.
        /// </summary>
        public static Regex RegexDimensionVariable = new Regex(@"[a-zA-Z]\w*", RegexOptions.Compiled);
        /// <summary>
        /// Array bounds that equal one of these names are kept as loop indices and are not renamed.
        /// ForLoopSurrounder falls back to the first element when no index symbol is given.
        /// </summary>
        public static HashSet<string> RunningIndexers = new HashSet<string>() { "i", "j"};
    }
}
