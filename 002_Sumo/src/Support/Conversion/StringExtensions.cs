namespace Sumo.Support.Conversion
{
    /// <summary>
    /// Extension forms of the SumoConverter and DConv conversions, for strings read from process
    /// code.
    /// </summary>
    static class StringExtensions
    {
        public static string ToSafeString(this string s, string defaultValue)
        {
            return DConv.ToSafeString(s, defaultValue);
        }

        public static int ToInt(this string s)
        {
            return SumoConverter.ToInt(s);
        }

        public static int ToInt(this string s, int defaultValue)
        {
            return SumoConverter.ToInt(s, defaultValue);
        }

        /// <summary>
        /// NaN when s is no number.
        /// </summary>
        public static double ToDouble(this string s)
        {
            return SumoConverter.ToDouble(s);
        }

        public static string ToUpperFirst(this string s)
        {
            if (string.IsNullOrEmpty(s))
                return string.Empty;
            return char.ToUpperInvariant(s[0]) + s.Substring(1);
        }
    }
}
