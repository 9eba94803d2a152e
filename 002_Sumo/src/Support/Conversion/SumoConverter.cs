using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Sumo.Support.Conversion
{
    /// <summary>
    /// This class converts various datatypes and classes to/from Strings 
    /// </summary>
    /// <!--Convention is 'ToString'-->
    internal class SumoConverter
    {
        /// <summary>
        /// Several variables can be expressed in the code with different forms.
        /// e.g. ∞, -∞, -inf, inf, infinity, +inf, pi
        /// </summary>
        public static Dictionary<string, double> KnownValues { get; private set; }

        /// <summary>
        /// Allows the system settings to be part of double conversion!
        /// </summary>
        public static Sumo.Support.DataManipulation.ParameterCollection SystemSettings { get; set; }

        /// <summary>
        /// "nan" is the only value registered here. Other spellings are resolved by double.Parse.
        /// </summary>
        static SumoConverter()
        {
            KnownValues = new Dictionary<string, double>();
            KnownValues["nan"] = double.NaN;
        }
        /// <summary>
        /// This method converts the SUMO formatted time to a DateTime Object
        /// </summary>
        /// <param name="time">Format = 20030205T043211 which represents 5th of February 2003 at 4:32 and 11 seconds</param>
        /// <returns>A new DateTime object with the correct time.</returns>
        public static DateTime FromCoreDate(string time)
        {
            // The CoreDateTime pattern must capture year, month, day, hour, minute and second as
            // groups 1 to 6, in that order.
            Match m = Support.DataManipulation.Constants.Core.CoreDateTime.Match(time);
            if (m != null && m.Success)
            {
                DateTime t = DateTime.MinValue;
                try
                {
                    t = new DateTime(
                            Convert.ToInt32(m.Groups[1].Value),
                            Convert.ToInt32(m.Groups[2].Value),
                            Convert.ToInt32(m.Groups[3].Value),
                            Convert.ToInt32(m.Groups[4].Value),
                            Convert.ToInt32(m.Groups[5].Value),
                            Convert.ToInt32(m.Groups[6].Value));
                }
                catch (Exception)
                {

                    // An out-of-range field, such as month 13, or a non-numeric group yields
                    // DateTime.MinValue instead of an exception. Callers must therefore treat
                    // MinValue as "no date".
                    t = DateTime.MinValue;
                }
                return t;
            }
            else
                return DateTime.MinValue;
        }

        #region double
        /// <summary>
        /// This method converts a string to a double
        /// </summary>
        /// <param name="data">The string to convert</param>
        /// <returns>A double value, conversion of data</returns>
        public static double ToDouble(string data)
        {
            if (string.IsNullOrEmpty(data))
                return double.NaN;
            else
                data = data.Replace(',', '.').Trim();

            // A symbol naming a system setting is replaced by that setting's value, parsed
            // recursively. A setting whose value names itself would recurse without end.
            if (SystemSettings != null && SystemSettings.ParameterBySymbol.ContainsKey(data))
                return ToDouble(SystemSettings.ParameterBySymbol[data].Value);

            if (KnownValues.ContainsKey(data.ToLowerInvariant()))
                return KnownValues[data.ToLowerInvariant()];
            try
            {
                // The invariant culture is tried first so that point-decimal text parses the same
                // on every machine. The current culture is only a fallback.
                return double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                try
                {
                    return double.Parse(data);
                }
                catch (Exception)
                {

                    // NaN signals failure. A literal "nan" input is therefore indistinguishable
                    // from unparseable text.
                    return double.NaN;
                }
            }
        }
        /// <summary>
        /// This method converts a string to a double
        /// </summary>
        /// <param name="data">The string to convert</param>
        /// <param name="fallbackvalue">The value to return if the string does not represent a double</param>
        /// <returns>A double value, conversion of data</returns>
        public static double ToDouble(string data, double fallbackvalue)
        {
            double res = ToDouble(data);
            // A genuine NaN input, such as "nan", also returns the fallback value.
            if (double.IsNaN(res))
                return fallbackvalue;
            else
                return res;
        }

        /// <summary>
        /// This method converts a string to a double
        /// </summary>
        /// <param name="value">The string to convert</param>
        /// <param name="parsed">If the method succes, this contains the parsed double, else the double value is set to 0</param>
        /// <returns>A boolean indicating the success status of the convertion of value</returns>
        public static bool DoubleTryParse(string value, out double parsed)
        {
            try
            {
                parsed = ToDouble(value);

                // Parseable text that evaluates to NaN, such as "nan", is reported as failure, but
                // parsed still holds NaN rather than 0.
                if (double.IsNaN(parsed))
                    return false;
                return true;
            }
            catch (Exception)
            {
                parsed = 0;
                return false;
            }
        }

        /// <summary>
        /// This method converts a double to a string
        /// </summary>
        /// <param name="data">The double to convert</param>
        /// <returns>A string containing the converted double</returns>
        public static string ToString(double data)
        {
            if (double.IsNaN(data))
                return "nan";
            else
                return data.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        #endregion

        #region int
        /// <summary>
        /// This method converts a string to an int
        /// </summary>
        /// <param name="data">The string to convert</param>
        /// <returns>An int value, conversion of data</returns>
        public static int ToInt(string data)
        {
            // Conversion uses the current culture. Null returns 0, and other invalid text throws.
            return Convert.ToInt32(data);
        }
        /// <summary>
        /// This method converts a string to an int
        /// </summary>
        /// <param name="data">The string to convert</param>
        /// <param name="defaultvalue">The value to return if the string does not represent an int</param>
        /// <returns>An int value, conversion of data</returns>
        public static int ToInt(string data, int defaultvalue)
        {
            if (string.IsNullOrEmpty(data))
                return defaultvalue;
            try
            {
                return Convert.ToInt32(data);

            }
            catch (Exception)
            {
                return defaultvalue;
            }
        }
        #endregion
        #region bool
        /// <summary>
        /// This method converts a string to a bool
        /// </summary>
        /// <param name="data">The string to convert.</param>
        /// <returns>A bool value that represents the string</returns>
        public static bool ToBool(string data)
        {
            if (string.IsNullOrEmpty(data))
                return false;
            // Only the first character counts: "true", "T" and "towel" are all true, and anything
            // else, including "1" and "yes", is false.
            return (data[0] == 't' || data[0] == 'T');
        }
        #endregion

    }
}
