using System.Runtime.InteropServices;

namespace SumoModelTranslator16
{
    /// <summary>
    /// One C++ for loop over an array dimension: indexer, first and last value (both inclusive,
    /// as in the sheets) and step.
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
        /// For indexer i from 1 to n: "for (int i = 1; i &lt;= n; i += 1)\n{\n".
        /// </summary>
        public string CreateHeader()
        {
            bool down = Step.StartsWith("-");
            string step = Step.TrimStart('+', '-');
            return string.Format("for (int {0} = {1}; {0} {2} {3}; {0} {4}= {5})\n{{\n",
                CPPIndexer, Common.StringToCPP(From), down ? ">=" : "<=", Common.StringToCPP(To), down ? "-" : "+", step);
        }

        public string CreateTail()
        {
            return "}\n";
        }

        public override string ToString()
        {
            return Indexer + "(" + From + " to " + To + ")";
        }
    }
}
