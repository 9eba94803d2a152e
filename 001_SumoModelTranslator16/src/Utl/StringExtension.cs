/*
 * String helpers for finding the first digit, normalising numbers and booleans, and wrapping text.
 */
using System;
using System.Globalization;

namespace Utl
{
    public static class StringExtension
    {
        const NumberStyles DoubleStyle = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent;

        public static int FirstNumberIndex(this string source)
        {
            for (int i = 0; i < source.Length; i++)
            {
                if (Char.IsNumber(source[i]))
                    return i;
            }

            // A string with no digit yields -1.
            return -1;
        }

        public static string ToSumoPrecision(this string source)
        {
            // Accepts sign, decimal point and exponent in invariant culture, but no thousands
            // separators or surrounding spaces; a parsed value is rewritten by double.ToString,
            // e.g. 1.50 becomes 1.5 and 1e3 becomes 1000, while other text is returned as is.
            double value = 0;
            // clean out excess precision in numbers
            if(double.TryParse(source, DoubleStyle, CultureInfo.InvariantCulture, out value))
                source = value.ToString(CultureInfo.InvariantCulture);
            
            return source;
        }

        public static bool? ToBooly(this string source)
        {
            bool value = false;
            // Only true and false, in any letter case, give a value; anything else, including
            // null, gives null.
            if (bool.TryParse(source, out value))
                return value;

            return null;
        }

        public static string WrapIn(this string source, char open, char close)
        {
            char[] chars = new char[source.Length + 2];
            
            for (int i = 0; i < source.Length; i++)
                chars[i + 1] = source[i];

            chars[0] = open;
            chars[chars.Length - 1] = close;

            return new String(chars);
        }
    }
}
