using System.Collections.Generic;

namespace Sumo.Plugins.PRITAVIK
{
    /// <summary>
    /// One time-series output, kept as (time, value) pairs and named by its core name plus an
    /// optional array index.
    /// </summary>
    class DynamicOutputEntry
    {
        /// <summary>
        /// The times and values
        /// </summary>
        public List<KeyValuePair<double, double>> TimedValues { get; private set; }

        /// <summary>
        /// The core name, before it is resolved to index.
        /// </summary>
        public string CoreName { get; set; }

        /// <summary>
        /// The resolved index. It will set to -1 when there is no array
        /// </summary>
        public int ArrayIndex { get; set; }

        public DynamicOutputEntry()
        {
            TimedValues = new List<KeyValuePair<double,double>>();
        }
    }
}
