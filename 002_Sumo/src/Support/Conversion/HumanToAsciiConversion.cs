using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Sumo.Logic.Plants;
using Sumo.Logic.SystemCodes;

namespace Sumo.Support.Conversion
{
    /// <summary>
    /// Turns the names people type (units, pipes, models, symbols) into the ASCII identifiers the
    /// model and the core use. The system code's Sumoconv sheet gives the Human to ASCII
    /// replacements; any character that is still no letter, digit or underscore becomes the
    /// separator.
    /// </summary>
    static class HumanToAsciiConversion
    {
        private const string PlantPrefix = "Sumo__Plant__";

        // longest Human text first, so a longer match wins over a part of it
        private static List<KeyValuePair<string, string>> _conversions = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// The decimal separator of the user's culture, which NormalizeUserString turns into ".".
        /// </summary>
        public static string DecimalSeparator { get; set; }

        public static void Init(ISystemCode systemCode)
        {
            _conversions = systemCode.SumoConv
                .Where(kv => !string.IsNullOrEmpty(kv.Key))
                .OrderByDescending(kv => kv.Key.Length)
                .ToList();
        }

        /// <summary>
        /// A "&lt;&lt;" marker (VariableItem's connector names) puts the name after it in place of the
        /// name component before it: "Sumo__Plant__P1__&lt;&lt;Pipe3__Q" is "Sumo__Plant__Pipe3__Q".
        /// </summary>
        public static string Translate(string human, string separator)
        {
            if (human == null)
                return null;
            for (int marker = human.IndexOf("<<"); marker >= 0; marker = human.IndexOf("<<"))
            {
                string owner = human.Substring(0, marker).TrimEnd('_');
                int cut = Math.Max(owner.LastIndexOf("__"), owner.LastIndexOf(".."));
                human = (cut < 0 ? "" : owner.Substring(0, cut + 2)) + human.Substring(marker + 2);
            }
            foreach (var conversion in _conversions)
                human = human.Replace(conversion.Key, conversion.Value ?? "");
            var sb = new StringBuilder(human.Length);
            foreach (char c in human)
            {
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '_')
                    sb.Append(c);
                else
                    sb.Append(separator);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Text pasted by the user, with the decimal separator of the user's culture made ".".
        /// </summary>
        public static string NormalizeUserString(string data)
        {
            if (string.IsNullOrEmpty(DecimalSeparator) || DecimalSeparator == ".")
                return data;
            return data.Replace(DecimalSeparator, ".");
        }

        /// <summary>
        /// The core name of the unit, e.g. "Sumo__Plant__Tank1" (units inside units joined by "__").
        /// </summary>
        public static string SumoName(ProcUnit unit)
        {
            return Translate(PlantPrefix + unit.GetFullName(), "_");
        }

        public static string SumoName(ProcUnit unit, string symbol)
        {
            return SumoName(unit) + "__" + Translate(symbol, "_");
        }

        public static string SumoName(Pipe pipe)
        {
            return Translate(PlantPrefix + pipe.CalculatedSumoName, "_");
        }

        public static string SumoName(Pipe pipe, string symbol)
        {
            return SumoName(pipe) + "__" + Translate(symbol, "_");
        }

        /// <summary>
        /// A connector stands for its pipe when it has one, else for itself under its unit.
        /// </summary>
        public static string SumoName(Connector connector)
        {
            return Translate(PlantPrefix + connector.PipedName, "_");
        }

        public static string SumoName(Connector connector, string symbol)
        {
            return SumoName(connector) + "__" + Translate(symbol, "_");
        }
    }
}
