using System;
using System.Globalization;
using System.Xml;
using Sumo.Support.DataManipulation;

namespace Sumo.Support.Conversion
{
    /// <summary>
    /// Writes and reads the attributes of the project XML files. A tag is written open
    /// (StartXmlTag), its attributes follow (AddXmlParam), and the caller ends it with "&gt;" or
    /// "/&gt;"; CloseXmlTag writes the end tag. The readers give the default when the attribute is
    /// missing or does not parse.
    /// </summary>
    static class ProjectXmlHelper
    {
        public static void StartXmlTag(this IStringBuilder sb, string tag)
        {
            sb.Append("<" + tag);
        }

        public static void StartXmlTag(string tab, IStringBuilder sb, string tag)
        {
            sb.Append(tab);
            StartXmlTag(sb, tag);
        }

        public static void CloseXmlTag(this IStringBuilder sb, string tag)
        {
            sb.Append("</" + tag + ">\n");
        }

        /// <summary>
        /// Writes ' name="value"' with the value escaped for an XML attribute (null is written
        /// as "").
        /// </summary>
        public static void AddXmlParam(this IStringBuilder sb, string name, string value)
        {
            sb.Append(" " + name + "=\"" + Escape(value) + "\"");
        }

        private static string Escape(string value)
        {
            if (value == null)
                return "";
            return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;")
                .Replace("\"", "&quot;").Replace("'", "&apos;")
                .Replace("\n", "&#10;").Replace("\r", "&#13;").Replace("\t", "&#9;");
        }

        private static string Attribute(XmlNode node, string name)
        {
            if (node == null || node.Attributes == null)
                return null;
            XmlAttribute attr = node.Attributes[name];
            return attr == null ? null : attr.Value;
        }

        public static string ReadParamString(this XmlNode node, string name, string defaultValue)
        {
            return Attribute(node, name) ?? defaultValue;
        }

        public static int ReadParamInt(this XmlNode node, string name, int defaultValue)
        {
            int result;
            return int.TryParse(Attribute(node, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static long ReadParamLong(this XmlNode node, string name, long defaultValue)
        {
            long result;
            return long.TryParse(Attribute(node, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        /// <summary>
        /// Reads the invariant form that SumoConverter.ToString writes, "nan" included.
        /// </summary>
        public static double ReadParamDouble(this XmlNode node, string name, double defaultValue)
        {
            string value = Attribute(node, name);
            if (value != null && value.Trim().Equals("nan", StringComparison.OrdinalIgnoreCase))
                return double.NaN;
            double result;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static bool ReadParamBool(this XmlNode node, string name, bool defaultValue)
        {
            bool result;
            return bool.TryParse(Attribute(node, name), out result) ? result : defaultValue;
        }
    }
}
