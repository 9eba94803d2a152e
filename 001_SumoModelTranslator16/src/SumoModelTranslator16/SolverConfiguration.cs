using System.Collections.Generic;
using System.Runtime.InteropServices;
using SumoModelTranslator16.Interfaces;

namespace SumoModelTranslator16
{
    /// <summary>
    /// The codes a solver section solves and, at the same index, the target of each.
    /// </summary>
    [ComVisible(false)]
    public class SolverConfiguration
    {
        public SolverConfiguration()
        {
            Codes = new List<ISortableModelCode>();
            Targets = new List<string>();
        }

        public List<ISortableModelCode> Codes { get; set; }

        public List<string> Targets { get; set; }
    }
}
