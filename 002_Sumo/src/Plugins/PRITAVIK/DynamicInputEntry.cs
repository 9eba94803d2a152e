using System;
using System.Collections.Generic;
using Sumo.Support.DataManipulation;
using Sumo.Logic.Models;

namespace Sumo.Plugins.PRITAVIK
{
    /// <summary>
    /// Holds one time-series input column while it is being gathered, before InitializeDataTable
    /// copies it into the owner's data table.
    /// </summary>
    class DynamicInputEntry
    {
        /// <summary>
        /// The owner of this entry, which is the families stack to 
        /// which it belongs.
        /// </summary>
        public DynamicTableEntry Owner { get; set; }

        /// <summary>
        /// The index of the column within the owner table
        /// </summary>
        public int ColumnIndex { get; set; }

        /// <summary>
        /// The parameter, which contains the symbol and multiplier
        /// </summary>
        public Parameter Parameter { get; set; }

        /// <summary>
        /// The full parsed name, with Model, Array index, etc.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// The list of values in the correct order, without the
        /// time value
        /// </summary>
        public List<double> Values { get; private set; }

        /// <summary>
        /// Values starts empty and is filled in time order so that Values[j] lines up with
        /// Owner.Times[j].
        /// </summary>
        public DynamicInputEntry()
        {
            Values = new List<double>();
        }
    }
}
