using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Sumo.Tests.Translator;
using Xunit;

namespace Sumo.Tests.Data
{
    /// <summary>
    /// The shipped language file (002_Sumo/langGUI.tsv) against the keys the code names.
    /// </summary>
    public class LanguageFileTests
    {
        // A C# string literal (verbatim, regular) or something that may hold quotes without being one: a comment or a
        // char literal. Only the string literals' contents are searched for keys.
        private static readonly Regex Token = new Regex("@\"(?<s>(?:[^\"]|\"\")*)\"|\"(?<s>(?:[^\"\\\\\\n]|\\\\.)*)\"|//[^\\n]*|/\\*[\\s\\S]*?\\*/|'(?:[^'\\\\\\n]|\\\\.)+'");
        private static readonly Regex Key = new Regex("@[A-Z][A-Z0-9_]*");

        /// <summary>
        /// Every "@KEY" in a string literal of the .cs sources of both parts (Designer files included) has exactly one
        /// row with an English text in langGUI.tsv, so no key shows up raw on a screen. Keys ending in "_" are prefixes
        /// the code completes, and "@FILE_" keys are the texts the process code files bring (AddFileBasedLanguage).
        /// </summary>
        [Fact]
        public void EveryKeyTheCodeNamesHasARow()
        {
            var root = Path.GetFullPath(Path.Combine(ProcessCodeTree.ShippedBuildFolder, "..", ".."));
            var keys = new SortedSet<string>(
                new[] { "001_SumoModelTranslator16", "002_Sumo" }
                    .SelectMany(part => Directory.GetFiles(Path.Combine(root, part, "src"), "*.cs", SearchOption.AllDirectories))
                    .SelectMany(file => Token.Matches(File.ReadAllText(file)).Cast<Match>())
                    .Where(token => token.Groups["s"].Success)
                    .SelectMany(token => Key.Matches(token.Groups["s"].Value).Cast<Match>().Select(k => k.Value))
                    .Where(key => !key.EndsWith("_") && !key.StartsWith("@FILE_")));

            // read as LanguageSupport reads it: the first row names the languages, then a key and its texts per row
            var rows = File.ReadAllLines(Path.Combine(root, "002_Sumo", "langGUI.tsv")).Skip(1)
                .Select(line => line.Split('\t')).Where(cells => cells[0].Trim().Length > 0).ToList();
            var withText = new HashSet<string>(rows.Where(cells => cells.Length > 1 && cells[1].Length > 0).Select(cells => cells[0].Trim()));
            var missing = keys.Where(key => !withText.Contains(key)).ToList();
            var twice = rows.GroupBy(cells => cells[0].Trim()).Where(g => g.Count() > 1).Select(g => g.Key).ToList();

            Assert.True(keys.Count > 400, "found only " + keys.Count + " keys in the sources");
            Assert.True(missing.Count == 0 && twice.Count == 0,
                "keys without a text in langGUI.tsv: " + string.Join(", ", missing) + "; keys with more than one row: " + string.Join(", ", twice));
        }
    }
}
