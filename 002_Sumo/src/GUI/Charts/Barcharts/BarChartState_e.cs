/*
 * Interaction states of a bar chart: idle, a column selected, or a column being dragged.
 */
using System.Windows.Forms;

namespace Sumo.GUI.Charts.Barcharts
{
    using Sumo.GUI.Basic.VariableTrees;
    using Sumo.GUI.Basic.Panels;
    using Sumo.GUI.Charts.Barcharts.CustomCharts;
    using Sumo.Logic.Projects.V1;

    enum BarChartState_e { None, ColumnSelected, ColumnDrag }
}
