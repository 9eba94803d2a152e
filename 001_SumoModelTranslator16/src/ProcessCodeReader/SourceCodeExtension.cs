namespace ProcessCodeReader
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;
    using Constants;

    /// <summary>
    /// Comparers for source code queries and string/list helpers for tags and function arguments.
    /// </summary>
    public static class SourceCodeExtension
    {
        /// <summary>
        /// Matches the text between the first "(" and the last ")", e.g. "a;b" in "F(a;b)".
        /// </summary>
        public static Regex RegexArg = new Regex(Reader.Arg, RegexOptions.Compiled);

        private static Regex RegexXmlName = new Regex(Reader.XmlName, RegexOptions.Compiled);

        /// <summary>
        /// Query comparer selecting the tables whose header value differs from the filter value, so
        /// a filter value of null selects the tables that have the tag.
        /// </summary>
        public static bool NotEqual(string headerValue, string filterValue)
        {
            return headerValue != filterValue;
        }

        /// <summary>
        /// Tags are the properties the reader and the lexer add to code lines, e.g. "$row".
        /// </summary>
        public static bool IsTag(this string propertyName)
        {
            return !string.IsNullOrEmpty(propertyName) && propertyName[0] == Reader.TagChar;
        }

        /// <summary>
        /// E.g. "Codelocation(LoadBlock,setvalues)" gives "LoadBlock,setvalues"; text with no
        /// argument gives "".
        /// </summary>
        public static string ExtractArgument(this string source)
        {
            return RegexArg.Match(source).Value;
        }

        /// <summary>
        /// Writes the lines under parent, one element per value of the tag (named after the tag),
        /// each holding one "line" element per code line with the properties as attributes.
        /// </summary>
        public static void LinesToXml(this IList<SumoCode> codeLines, string tagName, XElement parent)
        {
            foreach (var group in codeLines.GroupBy(cl => cl.GetProperty(tagName) ?? Reader.DefaultTableGroup))
            {
                var groupElement = new XElement(ToXmlName(tagName), new XAttribute("value", group.Key));
                foreach (var codeLine in group)
                {
                    groupElement.Add(new XElement("line",
                        codeLine.PropertyNames.Select(pn => new XAttribute(ToXmlName(pn), codeLine.GetProperty(pn) ?? ""))));
                }

                parent.Add(groupElement);
            }
        }

        private static string ToXmlName(string name)
        {
            var xmlName = RegexXmlName.Replace(name, Reader.XmlNameReplacement);
            return char.IsLetter(xmlName[0]) || xmlName[0] == '_' ? xmlName : Reader.XmlNameReplacement + xmlName;
        }
    }
}
