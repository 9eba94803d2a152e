using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ProcessCodeLexer
{
    /// <summary>
    /// The parts of a rule text. Parts are separated by ";" outside brackets, e.g. "[n];sum;F(a;b)"
    /// gives "[n]", "sum" and "F(a;b)". A function with more than one argument is kept apart in
    /// multiArgFunctions for the derived rule to split.
    /// </summary>
    public abstract class RuleBase
    {
        public const char PartSeparator = ';';

        /// <summary>
        /// A part of the form Name(arguments).
        /// </summary>
        public static Regex RegexFunction = new Regex(@"^[^()\[\]]+\(.*\)$", RegexOptions.Compiled);

        /// <summary>
        /// An array part such as "[n]", or "[B1..n]" after namespacing.
        /// </summary>
        public static Regex RegexArray = new Regex(@"^\[[^\[\]]+\]$", RegexOptions.Compiled);

        protected HashSet<string> parts = new HashSet<string>();

        /// <summary>
        /// Functions with arguments separated by ";", or null when the rule text has none.
        /// </summary>
        protected IList<string> multiArgFunctions;

        protected RuleBase(string source)
        {
            foreach (var part in SplitParts(source))
            {
                if (RegexFunction.IsMatch(part) && part.IndexOf(PartSeparator) >= 0)
                {
                    if (multiArgFunctions == null)
                    {
                        multiArgFunctions = new List<string>();
                    }

                    multiArgFunctions.Add(part);
                    continue;
                }

                parts.Add(part);
            }
        }

        private static IEnumerable<string> SplitParts(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                yield break;
            }

            int depth = 0;
            int start = 0;
            for (int i = 0; i <= source.Length; i++)
            {
                if (i == source.Length || (source[i] == PartSeparator && depth == 0))
                {
                    var part = source.Substring(start, i - start).Trim();
                    if (part.Length > 0)
                    {
                        yield return part;
                    }

                    start = i + 1;
                    continue;
                }

                if (source[i] == '(' || source[i] == '[')
                {
                    depth++;
                }
                else if ((source[i] == ')' || source[i] == ']') && depth > 0)
                {
                    depth--;
                }
            }
        }

        /// <summary>
        /// Takes over the parts of another rule in place of its own.
        /// </summary>
        public void Import(RuleBase source)
        {
            parts = new HashSet<string>(source.parts);
        }

        /// <summary>
        /// The first array part, or "" when the rule has none.
        /// </summary>
        public string PeekFirstArrayRule()
        {
            return parts.FirstOrDefault(p => RegexArray.IsMatch(p)) ?? "";
        }

        /// <summary>
        /// Removes the first array part and returns it ("" when the rule has none).
        /// </summary>
        public string PopFirstArrayRule()
        {
            var arrayRule = PeekFirstArrayRule();
            parts.Remove(arrayRule);
            return arrayRule;
        }

        public void ExtendWith(string part)
        {
            parts.Add(part);
        }

        public IReadOnlyList<string> ToList()
        {
            return parts.ToList();
        }

        /// <summary>
        /// The rule text: the parts joined with ";".
        /// </summary>
        public override string ToString()
        {
            return string.Join(PartSeparator.ToString(), parts);
        }
    }
}
