/*
 * Recognises two kinds of expandable symbol in process code. The first is a shorthand token such
 * as PAR, CVAR, SPC or a state-variable form built around SV. The second is model syntax matched
 * by a per-model regular expression that the caller supplies. Some methods test a single string,
 * others list every occurrence in it, and others map a token to a worksheet name. GetSVSubset
 * filters code lines by the phase and particle-size qualifiers of an SV token.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Utl;

namespace ProcessCodeLexer
{
    /// <summary>
    /// Expandable is a part of the ProcessCodeLexer library.
    /// The class controls handling of syntactic sugar.
    /// An expandable is either shorthand notation, e.g. PAR, or creator notation, e.g. "ModelName"."Worksheet"."ColumnName".
    /// </summary>
    public static class Expandable
    {
        /// <summary>
        /// Matches a shorthand token only when no letter or digit follows it, so PARX is rejected
        /// while PAR+1 matches. SV may have an optional character-and-dot prefix and one lowercase
        /// letter before it, as in L.xSV.
        /// </summary>
        private static Regex regexShorthand = new Regex("(PAR|CVAR|([L|G|S]\\.)?([x|c|s])?SV|SPC)(?![a-zA-Z0-9])", RegexOptions.Compiled);
        /// <summary>
        /// Group 1 holds the prefix with its dot and group 2 the lowercase letter. It is used to
        /// reduce a shorthand match to its SV part.
        /// </summary>
        private static Regex regexSV = new Regex(@"([L|G|S]\.)?([x|c|s])?SV", RegexOptions.Compiled);
        /// <summary>
        /// Non-greedy, so each pair of double quotes is a separate match.
        /// </summary>
        private static Regex regexQuoted = new Regex("\".*?\"", RegexOptions.Compiled);
        private static Dictionary<string, string> shorthandSheetNames = new Dictionary<string, string>
        {
            {"PAR","Parameters" },
            {"CVAR","Calculated variables"},
            {"SV", "Components" },
            {"SPC", "Species" }
        };

        /// <summary>
        /// Replaces spaces inside quoted model syntax so that pattern parts accepting only word
        /// characters, such as a column name, still match. It is turned back into a space in the
        /// results.
        /// </summary>
        private const string SpaceReplacePattern = "_q_Q_q_";

        /// <summary>
        /// An empty source or pattern is false before any check. Otherwise a shorthand token alone
        /// is enough, and only then is the model pattern tried.
        /// </summary>
        public static bool IsExpandable(string source, string modelPattern)
        {
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(modelPattern))
            {
                return false;
            }

            if (Expandable.ExtractShorthand(source) != null)
            {
                return true;
            }
            return Regex.Match(source, modelPattern).Success;
        }

        public static bool IsModelExpandable(string source, string modelPattern)
        {
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(modelPattern))
            {
                return false;
            }
            return Regex.Match(source, modelPattern).Success;
        }

        /// <summary>
        /// Returns null when no shorthand matches. Otherwise regexSV is run on the whole source,
        /// and its match is returned if found; if not, the shorthand match is returned.
        /// </summary>
        public static string ExtractShorthand(this string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }
            var match = regexShorthand.Match(source);
            if (match.Success)
            {
                var matchSV = regexSV.Match(source);
                return matchSV.Success ? matchSV.Value : match.Value;
            }
            return null;
        }

        /// <summary>
        /// Maps only the four exact keys. Anything else, including L.xSV, is returned unchanged.
        /// </summary>
        public static string ShorthandToSheetName(this string source)
        {
            string sheetName = null;
            if (shorthandSheetNames.TryGetValue(source, out sheetName))
            {
                return sheetName;
            }

            return source;
        }

        /// <summary>
        /// ModelSyntax is a tuple of symbol string, model Id, sheet name and column name.
        /// </summary>
        public struct ModelSyntax
        {
            public string Value;
            public string ModelId;
            public string SheetName;
            public string ColumnName;
        }

        /// <summary>
        /// ExtractSheetName returns the name of the worksheet from a single expandable.
        /// </summary>
        /// <param name="source">Input string source</param>
        /// <returns></returns>
        public static string ExtractSheetName(string source, string modelPattern)
        {
            string columnName;
            return ExtractSheetName(source, modelPattern, out columnName);
        }
        /// <summary>
        /// Takes the sheet and column from the first model-syntax match, if any; an empty list
        /// gives a default struct whose Value is null. It then returns the mapped name when the
        /// source or sheet contains a shorthand key, so cSV yields Components. With no key and no
        /// model match the result is null.
        /// </summary>
        public static string ExtractSheetName(string source, string modelPattern, out string columnName)
        {
            columnName = null;
            var modelSyntaxExp = Expandable.GetModelSyntaxExpandables(source, modelPattern).FirstOrDefault();
            if (modelSyntaxExp.Value != null)
            {
                columnName = modelSyntaxExp.ColumnName;
                source = modelSyntaxExp.SheetName;
            }

            foreach (var sh in shorthandSheetNames.Keys)
            {
                if (source.Contains(sh))
                {
                    return shorthandSheetNames[sh];
                }
            }
            if (modelSyntaxExp.Value == null)
            {
                return null;
            }
            return source;
        }

        /// <summary>
        /// GetShorthandExpandables extracts shorthand expandables in the given source.
        /// </summary>
        /// <param name="source">The string to extract expandable symbols from</param>
        /// <returns>A list of shorthand expandable strings</returns>
        public static IList<string> GetShorthandExpandables(string source)
        {
            // Empty input gives the shared empty list instead of a new one.
            if (string.IsNullOrEmpty(source))
            {
                return Utl.Empty<string>.Elements;
            }
            // The set merges repeated tokens. Sorting by descending length places longer forms
            // such as L.xSV before SV.
            var hs = new HashSet<string>();
            foreach (Match m in regexShorthand.Matches(source))
            {
                string sh = m.Value.Trim();
                var matchSV = regexSV.Match(sh);
                hs.Add(matchSV.Success ? matchSV.Value : sh);
            }
            return hs.OrderByDescending(sh => sh.Length).ToList();
        }

        /// <summary>
        /// Collects quoted occurrences first, then unquoted ones in what remains of the source.
        /// </summary>
        public static IList<ModelSyntax> GetModelSyntaxExpandables(string source, string modelPattern)
        {
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(modelPattern))
            {
                return Utl.Empty<ModelSyntax>.Elements;
            }

            var list = new List<ModelSyntax>();

            foreach (Match m in regexQuoted.Matches(source))
            {
                // Quotes are stripped and spaces replaced before matching. Value still holds the
                // quoted text.
                Match match = Regex.Match(m.Value.Trim('"').Replace(" ", SpaceReplacePattern), modelPattern);
                if (match.Success)
                {
                    list.Add(new ModelSyntax
                    {
                        Value = m.Value.Replace(SpaceReplacePattern, " "),
                        ModelId = ModelidFromMatch(match),
                        SheetName = SheetNameFromMatch(match).Replace(SpaceReplacePattern, " "),
                        ColumnName = ColumnNameFromMatch(match).Replace(SpaceReplacePattern, " ") + ArrayNotationFromMatch(match)
                    });
                    // Removes the quoted text so the second loop doesn't report the same
                    // occurrence again.
                    source = source.Replace(m.Value, "");
                }
            }

            foreach (Match m in Regex.Matches(source, modelPattern))
            {
                list.Add(new ModelSyntax
                {
                    Value = m.Value,
                    ModelId = ModelidFromMatch(m),
                    SheetName = SheetNameFromMatch(m),
                    ColumnName = ColumnNameFromMatch(m) + ArrayNotationFromMatch(m)
                });
            }
            return list;
        }

        /// <summary>
        /// Group numbers follow the pattern built in ExpansionSource.Add: 3 is the model id, 4 the
        /// sheet, 5 the column, and 6 the last captured array part.
        /// </summary>
        private static string ModelidFromMatch(this Match match) => match.Groups[3].Value;
        private static string SheetNameFromMatch(this Match match) => match.Groups[4].Value;
        private static string ColumnNameFromMatch(this Match match) => match.Groups[5].Value;
        private static string ArrayNotationFromMatch(this Match match) => match.Groups[6].Value;

        /// <summary>
        /// Returns the lines that match the qualifiers of sv. If sv contains no SV form, the result
        /// is an empty list.
        /// </summary>
        public static IList<T> GetSVSubset<T>(IList<T> source, string sv) where T : ProcessCodeReader.IProvideSumoProperty<string>
        {
            Match match = regexSV.Match(sv);
            if (match.Success)
            {
                // each match in sv could be
                // match.Groups[0] == entire match (i.e. 1sv, ssv)
                // match.Groups[1] == {L|G|S} (i.e. {L|G|S}sv)
                // match.Groups[2] == {x|c|s} (i.e. {x|c|s}sv)

                return source.Where(s => IsMatchingSV(s, match)).ToList();
            }
            return Utl.Empty<T>.Elements;
        }

        private static bool IsMatchingSV(ProcessCodeReader.IProvideSumoProperty<string> source, Match matchSV)
        {
            // Counts the whole match plus each optional group that took part: 1 means plain SV, 2
            // means one qualifier, and 3 means both.
            int matchedGroups = GetGroupSuccessCount(matchSV.Groups);

            switch (matchedGroups)
            {
                case 1: return true;
                case 2:
                    {
                        // With one qualifier, a matched group 1 means a phase compared with Phase.
                        // Otherwise the letter, upper-cased, is compared with Particle size, so
                        // cSV keeps only lines whose Particle size is C.
                        bool nonPhase = matchSV.Groups[1].Success;
                        string prop = nonPhase ? "Phase" : "Particle size";


                        string testValue = nonPhase ? matchSV.Groups[1].Value.Trim('.') : matchSV.Groups[2].Value.ToUpper();
                        return source.GetProperty(prop) == testValue;
                    }
                case 3:
                    {
                        // For L.xSV, only lines with Phase L and Particle size X are kept.
                        string phase = matchSV.Groups[1].Value.Trim('.');
                        string psize = matchSV.Groups[2].Value.ToUpper();
                        return source.GetProperty("Phase") == phase && source.GetProperty("Particle size") == psize;
                    }
            }
            return true;//ssv, sv
        }

        private static int GetGroupSuccessCount(GroupCollection source)
        {
            return source.OfType<Group>().Count(g => g.Success);
        }
    }
}
