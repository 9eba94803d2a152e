/*
 * Parts of a table chart that a pointer position can hit, including headers, lines and cells.
 */
using System.Windows.Forms;

namespace Sumo.GUI.Charts.Tables.CustomCharts
{
    using Sumo.GUI.Basic.Drawingboards;
    using Sumo.Logic.Projects.V1;

    enum TableChartHitEnum
    {
        None, NameColumn, UnitColumn, ColumnHeader, ColumnLine,
        HeaderRowLine, NameHeader, UnitHeader, Cell
    }
}
