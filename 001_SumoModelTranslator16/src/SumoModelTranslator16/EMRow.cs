/*
 * Holds one row of an equilibrium matrix: its symbol, name, value, unit, decimals, comment, rule
 * strings and per-element entries. It can also produce an independent copy of itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace SumoModelTranslator16 {
    [ComVisible(false)]
    public class EMRow : ICloneable {
        public string Symbol { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string Unit { get; set; }
        public string Decimals { get; set; }

        private List<String> _rules = new List<string>();

        public List<String> Rules {
            get { return _rules; }
            set { _rules = value; }
        }

        public string Comment { get; set; }
        private IList<EMRowElement> _rowElements = new List<EMRowElement>();

        /// <summary>
        /// Only Name and Symbol start as empty strings. Value, Unit, Decimals and Comment stay null
        /// until set. An empty Symbol lets EquilibriumMatrix call Symbol.Equals on rows that never
        /// set one.
        /// </summary>
        public EMRow() {
            Name = string.Empty;
            Symbol = string.Empty;
        }

        public IList<EMRowElement> RowElements {
            get { return _rowElements; }
            set { _rowElements = value; }
        }

        /// <summary>
        /// The copy gets its own Rules list and a Clone of each row element, so adding to or
        /// removing from either list on the copy leaves this row untouched. The string properties
        /// are shared, which is harmless because strings are immutable.
        /// </summary>
        public object Clone() {
            EMRow newEmRow = new EMRow();
            newEmRow.Symbol = Symbol;
            newEmRow.Name = Name;
            newEmRow.Value = Value;
            newEmRow.Unit = Unit;
            newEmRow.Decimals = Decimals;
            newEmRow.Comment = Comment;
            newEmRow.Rules = this.Rules.ToList<string>();

            foreach (EMRowElement rowElement in RowElements)
            {
                newEmRow.RowElements.Add((EMRowElement) rowElement.Clone());
            }

            return newEmRow;
        }
    }

}
