/*
 * One row of an output table: per-column cells keyed by their ColumnDescriptor, plus the unit and
 * formatting state that descriptors read when rendering.
 */
using System.Collections.Generic;
using Sumo.Support.Conversion;
using Sumo.Engine;

namespace Sumo.GUI.Basic.TableViews.OutputDescriptors
{
    class OutputRow
    {
        public Dictionary<ColumnDescriptor, OutputCell> Cells
        {
            get;
            private set;
        }

        public string NativeUnit
        {
            get;
            set;
        }

        public string CurrentUnit
        {
            get;
            set;
        }

        public VariableItem Variable
        {
            get;
            set;
        }

        public IFormatter Formatter
        {
            get;
            set;
        }

        public string FormattedName
        {
            get;
            set;
        }

        public OutputRow(VariableItem var)
        {
            Cells = new Dictionary<ColumnDescriptor, OutputCell>();
            Variable = var;
            // Decimals come from the variable, so var must not be null here.
            Formatter = new DecimalFormatter(var.PreferredDecimals);
            NativeUnit = "?";
            // This sentinel means the converter's current unit for NativeUnit; UnitDescriptor
            // resolves it and writes it back when system default is chosen.
            CurrentUnit = "!!SystemDefault!!";
        }

        public OutputRow()
        {
            Cells = new Dictionary<ColumnDescriptor, OutputCell>();
            Formatter = new DecimalFormatter(0);
            NativeUnit = "?";
            CurrentUnit = "!!SystemDefault!!";
        }

        public float StartY { get; set; }
        public float EndY { get; set; }
    }
}
