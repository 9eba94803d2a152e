/*
 * Interaction states of a table chart: selecting headers, cells or rows, or dragging lines,
 * columns or rows.
 */
using System.Windows.Forms;

using CodersLab.Windows.Controls;

namespace Sumo.GUI.Charts.Tables
{
    using Sumo.GUI.Basic.Drawingboards;
    using Sumo.GUI.Basic.Panels;
    using Sumo.GUI.Charts.Tables.CustomCharts;
    using Sumo.Logic.Projects.V1;

    enum TableState
    {
        None, ColumnHeaderSelect, ColumnLineDrag, NameColumnLineDrag,
        UnitColumnLineDrag, HeaderRowLineDrag, ColumnDrag, CellSelect
        , RowHeaderSelect, RowDrag
    }

}
