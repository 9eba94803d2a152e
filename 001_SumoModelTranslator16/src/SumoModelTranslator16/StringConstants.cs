using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SumoModelTranslator16
{
    [ComVisible(false)]
    public static class StringConstants
    {
        /// <summary>
        /// The code blocks of a model, in the order they are written.
        /// </summary>
        public static readonly IList<string> CodeLocations = new List<string>
        {
            "LoadBlock", "ZeroTime", "DataComm", "Integrated", "Algebraic", "AlgebraicLoop", "Equilibrium", "Event", "Final", "SteadyState"
        };

        /// <summary>
        /// Names of the on/off model parameters a unit may set per model in its structure row. A
        /// rule naming one refers to the parameter of the unit's first model ("MODEL_1..name").
        /// The system code defines none.
        /// </summary>
        public static readonly IList<string> InheritParams = new List<string>();

        /// <summary>
        /// Loop indexers for the dimensions of an array, outermost first.
        /// </summary>
        public static readonly IList<string> _Indexers = new List<string> { "i", "j", "k", "l", "m", "n" };
    }
}
