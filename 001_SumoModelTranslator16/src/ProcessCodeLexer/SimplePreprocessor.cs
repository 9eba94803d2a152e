/*
 * Rewrites text by running DefaultPreProcessor first and then applying each key-to-value
 * replacement from the dictionary in turn.
 */
using ProcessCodeReader;
using System.Collections.Generic;
using System.Linq;

namespace ProcessCodeLexer
{
    public class SimplePreprocessor
    {
        readonly Dictionary<string, string> replacements;

        public SimplePreprocessor(Dictionary<string, string> replacements)
        {
            this.replacements = replacements;
        }

        /// <summary>
        /// The dictionary step turns commas and periods into underscores, so a.b,c becomes a_b_c.
        /// </summary>
        public static SimplePreprocessor Default { get; } = new SimplePreprocessor(new Dictionary<string, string>
        {
            {",", "_"}, {".", "_"}
        });

        public string Replace(string source)
        {
            source = new DefaultPreProcessor().Replace(source);
            return replacements.Aggregate(source, (current, replacement) => current.Replace(replacement.Key, replacement.Value));
        }

        public bool Contains(string key) => replacements.ContainsKey(key);
    }
}
