using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace SumoModelTranslator16
{
    /// <summary>
    /// String helpers shared by the model classes: Sumo names to C++ names, rule parsing and
    /// expression rewriting.
    /// </summary>
    [ComVisible(false)]
    public static class Common
    {
        private static readonly Regex RegexSumoSymbolRule = new Regex(@"^SumoSymbol\((.*)\)$", RegexOptions.Compiled);
        private static readonly Regex RegexArrayRuleDimension = new Regex(@"(?<=\[)[a-zA-Z][.\w]*(?=\])", RegexOptions.Compiled);
        private static readonly Regex RegexInsert = new Regex(@"(?<=Insert\().*(?=\))", RegexOptions.Compiled);
        private static readonly Regex RegexNumber = new Regex(@"^[\d\.]+([eE][+-]?\d+)?$", RegexOptions.Compiled);

        /// <summary>
        /// Turns a Sumo name into a C++ name: every '.' and every blank becomes '_', so
        /// "Unit1..X" gives "Unit1__X".
        /// </summary>
        public static string StringToCPP(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return source;
            }
            return source.Replace('.', '_').Replace(' ', '_');
        }

        public static string CommaToUnderscore(string source)
        {
            return source?.Replace(',', '_');
        }

        /// <summary>
        /// Wraps a string value in double quotes, unless it is quoted already.
        /// </summary>
        public static string ConvertToQuotedString(string source)
        {
            if (source == null)
            {
                return "\"\"";
            }
            if (source.Length > 1 && source.StartsWith("\"") && source.EndsWith("\""))
            {
                return source;
            }
            return "\"" + source + "\"";
        }

        /// <summary>
        /// The dimension names of the array rules, in order: rules "[n][m]" and "Integer" give
        /// "n", "m".
        /// </summary>
        public static IList<string> GetArrayRules(IEnumerable<string> rules)
        {
            var result = new List<string>();
            if (rules == null)
            {
                return result;
            }
            foreach (var rule in rules.Where(r => r != null && ModelCodeBase.ArrayRulePattern.IsMatch(r)))
            {
                result.AddRange(RegexArrayRuleDimension.Matches(rule).Cast<Match>().Select(m => m.Value));
            }
            return result;
        }

        /// <summary>
        /// The argument of a "SumoSymbol(...)" rule, or "" when there is none.
        /// </summary>
        public static string GetSumoSymbol(IEnumerable<string> rules)
        {
            if (rules == null)
            {
                return "";
            }
            foreach (var rule in rules)
            {
                var match = RegexSumoSymbolRule.Match(rule?.Trim() ?? "");
                if (match.Success)
                {
                    return match.Groups[1].Value;
                }
            }
            return "";
        }

        /// <summary>
        /// The symbol without namespace and index: "Unit1..ASM1..X[i]" and "Unit1__X" give "X".
        /// </summary>
        public static string GetSymbol(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return source;
            }
            int bracket = source.IndexOf('[');
            if (bracket > 0)
            {
                source = source.Remove(bracket);
            }
            int start = Math.Max(source.LastIndexOf('.'), source.LastIndexOf("__", StringComparison.Ordinal) + 1);
            return start < 0 ? source : source.Substring(start + 1);
        }

        public static string GetCommaSeparatedList(IEnumerable<string> source)
        {
            return source == null ? "" : string.Join(",", source);
        }

        public static string ToString<T>(IEnumerable<T> source)
        {
            return string.Join(", ", source.Select(s => s.ToString()));
        }

        /// <summary>
        /// Writes the items as a C++ output chain, for example " << "x=" << x".
        /// </summary>
        public static string ToStringW<T>(IEnumerable<T> source)
        {
            return string.Concat(source.Select(s => " << \" " + s + "=\" << " + s));
        }

        public static Port GetPort(IEnumerable<Port> ports, string name)
        {
            return ports.FirstOrDefault(p => p.InternalName == name);
        }

        /// <summary>
        /// Puts the name the port was renamed to in place of its internal name.
        /// </summary>
        public static string PortReplacement(string source, Port port)
        {
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(port.RenamedTo))
            {
                return source;
            }
            return source.Replace(port.InternalName, port.RenamedTo);
        }

        /// <summary>
        /// The port of a port equilibrium parameter: "Inflow..equPAR" gives "Inflow".
        /// </summary>
        public static string GetPortForequPAR(string symbol)
        {
            return symbol.Remove(symbol.Length - "equPAR".Length).TrimEnd('.', '_');
        }

        public static string GetModelFromString(string source)
        {
            return ExcelParser.ModelParameterPattern.Match(source).Value;
        }

        public static string GetInsertId(string symbol)
        {
            return RegexInsert.Match(symbol).Value;
        }

        /// <summary>
        /// The equilibrium section of a model: the last part of its namespace, or the unit's C++
        /// name when the namespace has none.
        /// </summary>
        public static string GetEquilibriumSection(string nameSpace, string processUnitCppName)
        {
            string section = (nameSpace ?? "").TrimEnd('.');
            if (section.LastIndexOf('.') >= 0)
            {
                section = section.Substring(section.LastIndexOf('.') + 1);
            }
            return string.IsNullOrEmpty(section) ? processUnitCppName : section;
        }

        /// <summary>
        /// An empty or unknown handling text gives Dynamic, which changes nothing.
        /// </summary>
        public static Handling GetHandlingFromString(string source)
        {
            Handling result;
            if (string.IsNullOrWhiteSpace(source) || !Enum.TryParse(source.Trim(), true, out result))
            {
                return Handling.Dynamic;
            }
            return result;
        }

        /// <summary>
        /// A divisor that could be zero gets the small number added, so "a/b" gives
        /// "a/(b+Sumo__SmallNumber)".
        /// </summary>
        public static string SmallNumReplace(string divisor)
        {
            return "(" + divisor + "+Sumo__SmallNumber)";
        }

        /// <summary>
        /// Rewrites the operand right of every <paramref name="op"/> with <paramref name="extend"/>.
        /// With <paramref name="skipNumbers"/> a plain number is left as it is.
        /// </summary>
        public static string ExtendSecondParameter(string expression, char op, Func<string, string> extend, bool skipNumbers)
        {
            if (string.IsNullOrEmpty(expression) || expression.IndexOf(op) < 0)
            {
                return expression;
            }
            var result = new StringBuilder();
            int pos = 0;
            bool inString = false;
            while (pos < expression.Length)
            {
                char c = expression[pos];
                if (c == '"')
                {
                    inString = !inString;
                }
                if (c != op || inString)
                {
                    result.Append(c);
                    pos++;
                    continue;
                }
                result.Append(c);
                pos++;
                int start = pos;
                while (start < expression.Length && expression[start] == ' ')
                {
                    result.Append(' ');
                    start++;
                }
                int end = OperandEnd(expression, start);
                var operand = expression.Substring(start, end - start);
                result.Append(operand.Length == 0 || (skipNumbers && RegexNumber.IsMatch(operand)) ? operand : extend(operand));
                pos = end;
            }
            return result.ToString();
        }

        /// <summary>
        /// Turns every "a ^ b" into "fn(a, b)", for example "x^2+1" into "pow(x,2)+1". The
        /// operator binds to the right, so "a^b^c" gives "pow(a,pow(b,c))". With
        /// <paramref name="sheetSyntax"/> the arguments are separated by ';', as in the sheets.
        /// </summary>
        public static string InfixToPrefix(string expression, char op, string fn, bool sheetSyntax = false)
        {
            if (string.IsNullOrEmpty(expression))
            {
                return expression;
            }
            char separator = sheetSyntax ? ';' : ',';
            int opPos = expression.LastIndexOf(op);
            while (opPos >= 0)
            {
                int leftEnd = opPos;
                while (leftEnd > 0 && expression[leftEnd - 1] == ' ')
                {
                    leftEnd--;
                }
                int leftStart = OperandStart(expression, leftEnd);
                int rightStart = opPos + 1;
                while (rightStart < expression.Length && expression[rightStart] == ' ')
                {
                    rightStart++;
                }
                int rightEnd = OperandEnd(expression, rightStart);
                string left = expression.Substring(leftStart, leftEnd - leftStart);
                string right = expression.Substring(rightStart, rightEnd - rightStart);
                expression = expression.Substring(0, leftStart) + fn + "(" + left + separator + right + ")" + expression.Substring(rightEnd);
                opPos = expression.LastIndexOf(op);
            }
            return expression;
        }

        /// <summary>
        /// End of the operand starting at <paramref name="start"/>: a sign, then a name or number
        /// with its call arguments or indexes, or a group in parentheses.
        /// </summary>
        private static int OperandEnd(string s, int start)
        {
            int pos = start;
            if (pos < s.Length && (s[pos] == '-' || s[pos] == '+'))
            {
                pos++;
            }
            while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '_' || s[pos] == '.'
                || ((s[pos] == '-' || s[pos] == '+') && pos > start + 1 && (s[pos - 1] == 'e' || s[pos - 1] == 'E') && char.IsDigit(s[start]))))
            {
                pos++;
            }
            while (pos < s.Length && (s[pos] == '(' || s[pos] == '['))
            {
                pos = MatchingClose(s, pos) + 1;
            }
            return Math.Min(pos, s.Length);
        }

        private static int OperandStart(string s, int end)
        {
            int pos = end;
            while (pos > 0 && (s[pos - 1] == ')' || s[pos - 1] == ']'))
            {
                pos = MatchingOpen(s, pos - 1);
            }
            while (pos > 0 && (char.IsLetterOrDigit(s[pos - 1]) || s[pos - 1] == '_' || s[pos - 1] == '.'))
            {
                pos--;
            }
            return Math.Max(pos, 0);
        }

        private static int MatchingClose(string s, int open)
        {
            int depth = 0;
            for (int i = open; i < s.Length; i++)
            {
                if (s[i] == '(' || s[i] == '[') depth++;
                else if (s[i] == ')' || s[i] == ']') depth--;
                if (depth == 0) return i;
            }
            return s.Length - 1;
        }

        private static int MatchingOpen(string s, int close)
        {
            int depth = 0;
            for (int i = close; i >= 0; i--)
            {
                if (s[i] == ')' || s[i] == ']') depth++;
                else if (s[i] == '(' || s[i] == '[') depth--;
                if (depth == 0) return i;
            }
            return 0;
        }
    }
}
