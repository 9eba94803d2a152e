/*
 * Extension methods that parse and pick apart the translator's text forms: numbers and booleans,
 * array brackets, loop ranges, semicolon-separated rule lists with parenthesised arguments, code
 * location specs and MODEL_ prefixed symbol names. Most of them work by splitting on delimiter
 * characters rather than by full parsing. ToRules relies on ToRuleParameters to shield
 * parenthesised arguments from its split, and ToCodeLocations relies on GetFnParams and the
 * private ToCodeLocation. Invalid solver or code location names and empty parameter lists throw
 * plain exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SumoModelTranslator16
{
    public static class StringExtensions
    {
        #region Constants

        /// <summary>
        /// Matches a name followed directly by empty brackets, so "x[]" matches but "x[i]" does
        /// not.
        /// </summary>
        static Regex ArrayIdentifier = new Regex("[a-zA-Z_]\\w*\\[\\]", RegexOptions.Compiled);
        /// <summary>
        /// Matches every character except ASCII letters, digits, backslash, slash and '#'.
        /// </summary>
        static Regex SafeFileName = new Regex(@"[^a-zA-Z0-9\\\/#]", RegexOptions.Compiled);

        #endregion

        #region Data Conversion

        public static double ToDouble(this string source)
        {
            // The invariant culture makes "1.5" parse the same under any current culture; text
            // that is not a number throws.
            return double.Parse(source,
                System.Globalization.NumberStyles.Float,
                (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture);
        }

        public static bool ToBool(this string source, bool defaultValue = false)
        {
            var result = false;
            // Only "true" or "false", in any case, parse; anything else, null included, yields
            // defaultValue.
            if (bool.TryParse(source, out result))
                return result;

            return defaultValue;
        }

        #endregion

        #region SMT Extensions

        /// <summary>
        /// Returns true if the string contains the array identifier.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static bool IsArray(this string source)
        {
            return ArrayIdentifier.IsMatch(source);
        }

        /// <summary>
        /// Returns true if the string containts an array elemnt identifier
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static bool IsIndexedArray(this string source)
        {
            // Splitting on both bracket characters turns "a[i]" into "a","i","" (true) and "a[]"
            // into "a","","" (false); a name without brackets yields one part and false.
            var subParts = source.Split("[]".ToCharArray());
            return subParts.Length > 2 && subParts[1] != "";
        }

        public static IEnumerable<string> ToArrayIndexers(this string source)
        {
            // The name before the brackets is returned too, so "a[i][j]" yields "a", "i", "j".
            return source.Split("[]".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Where(s => !string.IsNullOrWhiteSpace(s));
        }

        public static Tuple<string, string> ToArrayIndexRange(this string source)
        {
            // Replaces each whole word "to", leaving names intact, before splitting. For example "(1 to
            // n)" reversed gives ("1","n"); a single word gives empty strings, and "for i" gives
            // ("i","").
            source = Regex.Replace(source, @"\bto\b", ",");
            var sRev = source.Split(",()".ToCharArray()).Where(p => !string.IsNullOrWhiteSpace(p)).Reverse().ToArray();

            if (sRev.Length == 1)
            {
                var vals = sRev[0].Split(new[] { ' ' });
                if (vals.Length==1)
                    return new Tuple<string, string>("", "");
                return new Tuple<string, string>(vals.Last(), "");
            }


            // With more than two parts only the last two count: "(a, 1 to n)" yields ("1","n").
            return new Tuple<string, string>(sRev[1].Trim(), sRev[0].Trim());
        }


        /// <summary>
        /// Splits rules on ';' without breaking parenthesised arguments. For "Array(1;n); Integer",
        /// "(1;n)" is first masked as "(p0)"; the text then splits into "Array(p0)" and "Integer",
        /// and "Array(1;n)" is restored. Null or empty input gives an empty list.
        /// </summary>
        public static List<string> ToRules(this string source)
        {
            if (string.IsNullOrEmpty(source))
                return new List<string>();

            var ruleParameters = source.ToRuleParameters();

            foreach (var paramPair in ruleParameters)
            {
                source = source.Replace(string.Format("({0})", paramPair.Value), string.Format("({0})", paramPair.Key));
            }

            var tempRules = source.Split(';').Select(
                 r =>
                 {
                     string rule = r.Trim();
                     if (!StringConstants.InheritParams.Any(p => p == rule))
                         return rule;

                     // A rule equal to an entry of StringConstants.InheritParams is returned with
                     // "MODEL_1.." in front.
                     return string.Format("{0}{1}{2}", "MODEL_1", "..", rule);
                 }).ToList();

            var toReturn = new List<string>();
            foreach (var rule in tempRules)
            {
                var newRule = rule;
                foreach (var paramPair in ruleParameters)
                {
                    var oldParam = string.Format("({0})", paramPair.Key);
                    if (newRule.Contains(oldParam))
                    {
                        newRule = newRule.Replace(oldParam, string.Format("({0})", paramPair.Value));
                        // Every key found is put back, so a rule with two argument lists
                        // gets both restored.
                        continue;
                    }
                }
                toReturn.Add(newRule);
            }
            return toReturn;
        }

        public static IReadOnlyDictionary<string,string> ToRuleParameters(this string source)
        {
            // Takes the text after each '(' up to the next ')', skips empty "()", and numbers the
            // lists p0, p1, ... in order of appearance. Duplicate lists get separate keys, and
            // with nested parentheses only the part up to the first ')' is kept.
            return source.Split('(')
                         .Select(p => new { p, paramList = p.Split(')').FirstOrDefault() })
                         .Where(a => a.p.Contains(")") && !string.IsNullOrEmpty(a.paramList))
                         .Select(a => a.paramList)
                         .Select((p, i) => new { ParameterList = p, Index = i })
                         .ToDictionary(k => string.Format("p{0}", k.Index), v => v.ParameterList);
        }

        public static CodeLocation ToSolverCodeLocation(this string source)
        {
            // Input such as "Integrated#2" gives ("Integrated","2"), and without '#' the order is
            // "1". A name holding both words maps to Integrated, because that check runs first.
            var codeLocation = source.Split('#');
            var entryPoint = codeLocation[0];
            var order = (codeLocation.Length > 1) ? codeLocation[1].Trim() : "1";

            if (entryPoint.Contains("Integrated"))
                return new CodeLocation("Integrated", order);

            if (entryPoint.Contains("Algebraic"))
                return new CodeLocation("Algebraic", order);

            throw new Exception(string.Format("The systemcode/systemsettings contains an invalid solver code location: {0}", entryPoint));
        }

        public static IReadOnlyList<CodeLocation> ToCodeLocations(this string source)
        {
            // Only text starting with the exact, case-sensitive prefix "Codelocation" is read; any
            // other text gives an empty list. "Codelocation(A, 2; B)" gives entries for "A, 2" and
            // " B", each parsed by ToCodeLocation.
            if (!source.StartsWith("Codelocation"))
                return new List<CodeLocation>();

            var result = GetFnParams(source).Split(';');

            if (result.Length == 1)
                return new List<CodeLocation>() { result[0].ToCodeLocation() };

            return result.Select(b => b.ToCodeLocation()).ToList();
        }

        private static CodeLocation ToCodeLocation(this string source)
        {
            // The name before the first comma must be listed in StringConstants.CodeLocations,
            // otherwise this throws; the order after the comma defaults to "1".
            var codeLocation = source.Split(',');
            var entryPoint = codeLocation[0].Trim();
            var order = (codeLocation.Length > 1) ? codeLocation[1].Trim() : "1";

            if (StringConstants.CodeLocations.Contains(entryPoint))
                return new CodeLocation(entryPoint, order);

            throw new Exception(string.Format("Invalid code block name: {0}", entryPoint));
        }

        public static string GetFnParams(this string source)
        {
            // Returns the trimmed text between the first '(' and the first ')', so "f( a, b )"
            // gives "a, b". A missing ')', or one before '(', clamps the length to zero, and the
            // empty result throws.
            var s = source.IndexOf("(") + 1;
            var e = source.IndexOf(")");
            var l = Math.Max(0, e - s);
            var result = source.Substring(s, l).Trim();
            if (string.IsNullOrEmpty(result))
                throw new Exception(string.Format("Invalid parameter syntax: {0}", source));
            return result;
        }

        public static string ExtractSvAttributeName(this string symbol)
        {
            // Returns the text between "MODEL_" and the first later "_SV", so "MODEL_x_y_SV" gives
            // "x_y". Without either marker the result is empty.
            if (!symbol.StartsWith("MODEL_", false, System.Globalization.CultureInfo.InvariantCulture))
                return String.Empty;

            // Cut front "MODEL_"...
            var s = "MODEL_".Length;
            var i = symbol.IndexOf("_SV", s, StringComparison.InvariantCulture);
            if (i < 0)
                return String.Empty;

            var partialResult = symbol.Substring(s, i - s);
            return partialResult;
        }

        public static string ExtractParAttributeName(this string symbol)
        {
            // Works like ExtractSvAttributeName but ends at the first "_PAR".
            if (!symbol.StartsWith("MODEL_", false, System.Globalization.CultureInfo.InvariantCulture))
                return String.Empty;


            var s = "MODEL_".Length;
            var i = symbol.IndexOf("_PAR", s, StringComparison.InvariantCulture);
            if (i < 0)
                return String.Empty;

            return symbol.Substring(s, i - s);
        }

        public static string GetSubStringLimitedBy(this string source, char begin, char end, out int beginPos, out int endPos)
        {
            endPos = 0;

            beginPos = source.IndexOf(begin);
            if (beginPos < 0)
                return null;

            // For "a(bc)d" with '(' and ')' this returns "bc", with beginPos 1 and endPos 4. When
            // begin is missing, endPos stays 0 and null is returned.
            endPos = source.IndexOf(end, beginPos + 1);
            if (endPos < 0)
                return null;

            // Uses the first 'end' after 'begin', so the same character may serve as both
            // delimiters.
            return source.Substring(beginPos + 1, (endPos - beginPos) - 1);
        }

        public static string ToSafePath(this string source)
        {
            // For example, "a b.c" becomes "a_b_c".
            return SafeFileName.Replace(source, "_");
        }

        #endregion
    }
}
