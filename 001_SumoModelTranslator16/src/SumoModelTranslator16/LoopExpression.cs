using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using SumoModelTranslator16.Interfaces;

namespace SumoModelTranslator16
{
    /// <summary>
    /// One C++ for loop over an array dimension: indexer, first and last value (both inclusive
    /// and counted from 1, as in the sheets) and step.
    /// </summary>
    [ComVisible(false)]
    public class LoopExpression
    {
        public LoopExpression(string indexer, string from, string to)
        {
            Indexer = indexer ?? string.Empty;
            From = from ?? string.Empty;
            To = to ?? string.Empty;
            Step = "+1";
        }

        public string Indexer { get; set; }
        public string From { get; set; }
        public string To { get; set; }

        /// <summary>
        /// A signed step, "+1" by default; a negative step counts down to To.
        /// </summary>
        public string Step { get; set; }

        /// <summary>
        /// The dimension the loop runs over.
        /// </summary>
        public string Dimension { get; set; }

        public string CPPIndexer
        {
            get { return Common.StringToCPP(Indexer); }
        }

        /// <summary>
        /// The sheets count from 1 and C++ from 0, so the loop runs over the C++ indexes of the
        /// range: indexer i from 1 to n gives "for (int i = 0; i &lt; n; i += 1)\n{\n". A negative
        /// step counts down from From - 1 to To - 1.
        /// </summary>
        public string CreateHeader()
        {
            bool down = Step.StartsWith("-");
            string step = Step.TrimStart('+', '-');
            string condition = down ? ">= " + ZeroBased(To) : "< " + Common.StringToCPP(To);
            return string.Format("for (int {0} = {1}; {0} {2}; {0} {3}= {4})\n{{\n",
                CPPIndexer, ZeroBased(From), condition, down ? "-" : "+", step);
        }

        private static string ZeroBased(string index)
        {
            int number;
            return int.TryParse(index, out number) ? (number - 1).ToString() : Common.StringToCPP(index) + "-1";
        }

        public string CreateTail()
        {
            return "}\n";
        }

        /// <summary>
        /// One loop per dimension of the array rules, in the namespace ns: "[n][m]" loops i over
        /// n and j over m.
        /// </summary>
        public static List<LoopExpression> ForArrayRules(IEnumerable<string> rules, string ns)
        {
            return Common.GetArrayRules(rules).Select((dimension, index) => new LoopExpression(StringConstants._Indexers.ElementAt(index), "1", ns + dimension)).ToList();
        }

        /// <summary>
        /// Writes the model code inside the loops: every header, the code, every tail.
        /// </summary>
        public static void Surround(IEnumerable<LoopExpression> loops, ISortableModelCode modelCode, ref StringBuilder strBuilder)
        {
            string header = "";
            string tail = "";
            foreach (LoopExpression le in loops)
            {
                header += le.CreateHeader();
                tail += le.CreateTail();
            }
            strBuilder.Append(header);
            modelCode.ToCPPString(ref strBuilder);
            strBuilder.Append(tail);
        }

        public override string ToString()
        {
            return Indexer + "(" + From + " to " + To + ")";
        }
    }
}
