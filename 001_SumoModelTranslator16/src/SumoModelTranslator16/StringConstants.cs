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
        /// The on/off attributes a unit sets per model: inherit the kinetic, stoichiometric or
        /// equilibrium parameters of the parent unit's model. A rule naming one refers to the
        /// unit's first model ("MODEL_1..InheritkinPAR").
        /// </summary>
        public static readonly IList<string> InheritParams = new List<string> { "InheritkinPAR", "InheritstoPAR", "InheritequPAR" };

        /// <summary>
        /// Loop indexers for the dimensions of an array, outermost first.
        /// </summary>
        public static readonly IList<string> _Indexers = new List<string> { "i", "j", "k", "l", "m", "n" };
    }
}
