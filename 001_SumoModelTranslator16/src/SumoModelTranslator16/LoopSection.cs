using System.Collections.Generic;
using System.Runtime.InteropServices;
using SumoModelTranslator16.Interfaces;
using SumoModelTranslator16.Utilities;

namespace SumoModelTranslator16
{
    /// <summary>
    /// An algebraic loop found by the sorter: its loop breaker code, the loops nested in it and
    /// the solver settings (initial value, bounds, target) the user gave for it.
    /// </summary>
    [ComVisible(false)]
    public class LoopSection
    {
        public LoopSection()
        {
            ChildLoops = new List<LoopSection>();
            AllInheritantLoops = new List<LoopSection>();
        }

        public string LoopID { get; set; }

        public LoopSection ParentLoop { get; set; }

        /// <summary>
        /// The loops directly nested in this one.
        /// </summary>
        public List<LoopSection> ChildLoops { get; private set; }

        /// <summary>
        /// Every loop nested in this one, at any depth.
        /// </summary>
        public List<LoopSection> AllInheritantLoops { get; private set; }

        public ISortableModelCode LoopBreaker { get; set; }

        public string LoopBreakerValue { get; set; }
        public string LoopBreakerMinValue { get; set; }
        public string LoopBreakerMaxValue { get; set; }
        public string Target { get; set; }

        /// <summary>
        /// True when the loop breaker comes from a SolverConfiguration table, false when the
        /// sorter chose it.
        /// </summary>
        public bool UserDefined { get; set; }

        /// <summary>
        /// Takes the settings of a configured loop breaker; a loop with no configuration (no
        /// section name) is one the sorter found and keeps the defaults.
        /// </summary>
        public void Init(AlgebraicLoopConfiguration.ConfigurationData config)
        {
            UserDefined = !string.IsNullOrEmpty(config.SectionName);
            Target = config.Target;
            LoopBreakerValue = config.Value;
            LoopBreakerMinValue = config.Minimum;
            LoopBreakerMaxValue = config.Maximum;
        }
    }
}
