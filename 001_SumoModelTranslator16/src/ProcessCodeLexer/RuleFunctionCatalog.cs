/*
 * Splits rule function texts such as F(a;b) into function names, single arguments and one-argument
 * forms F(a) and F(b), gathering the results from all inputs into three sets.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ProcessCodeReader;
using Utl;

namespace ProcessCodeLexer
{
    public class RuleFunctionCatalog
    {
        readonly HashSet<string> fnNames = new HashSet<string>();
        readonly HashSet<string> fnArgs = new HashSet<string>();
        readonly HashSet<string> functions = new HashSet<string>();

        public ISet<string> FunctionNames => fnNames;

        public ISet<string> Args => fnArgs;

        public ISet<string> Functions => functions;

        public static string ExtractFnName(string source)
        {
            var argStart = source.IndexOf('(');
            // Returns the text before the first '(', or an empty string when there is none; for
            // example, Only(X) gives Only.
            return argStart >= 0 ? source.Substring(0, argStart) : "";
        }

        public RuleFunctionCatalog(string ruleFunction)
        {
            ProcessOne(ruleFunction);
        }

        public RuleFunctionCatalog(IEnumerable<string> ruleFunctions)
        {
            foreach (var rf in ruleFunctions) ProcessOne(rf);
        }

        private void ProcessOne(string ruleFunction)
        {
            var fnName = ExtractFnName(ruleFunction);
            fnNames.Add(fnName);
            var fnRule = SourceCodeExtension.RegexArg.Match(ruleFunction).Value;

            foreach (Match m in RegexSumoArg.Matches(fnRule))
            {
                // Arguments are split on ';' and trimmed, so F(a; b) and F(a;b) give the same
                // entries, and duplicates collapse in the sets.
                var arg = m.Value.Trim();
                fnArgs.Add(arg);
                functions.Add($"{fnName}{arg.WrapIn('(', ')')}");
            }
        }

        public static Regex RegexSumoArg = new Regex(@"[^;]+", RegexOptions.Compiled);
    }
}
