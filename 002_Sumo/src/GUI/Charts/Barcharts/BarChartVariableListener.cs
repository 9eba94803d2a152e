using Sumo.GUI.Charts.Barcharts.CustomCharts;
using Sumo.Engine.Interfaces;

namespace Sumo.GUI.Charts.Barcharts
{
    /// <summary>
    /// Listens for a single variable and updates one bar (row and column) of the bar chart.
    /// </summary>
    internal class BarChartVariableListener : IVariablesListener
    {
        HistoRow _row;
        HistoColumn _col;
        BarChartContainer _chart;

        public BarChartVariableListener(HistoRow row, HistoColumn column, BarChartContainer chart)
        {
            _row = row;
            _col = column;
            _chart = chart;
        }

        #region IVariablesListener Members

        public void LoadSystemStateValue(double value)
        {
            _row.Cells[_col] = value;
            DrawAllowedNow();
        }

        public void SetVariable(double time, double value)
        {
            _row.Cells[_col] = value;
        }

        public void SetVariable(double time, string value)
        {
        }

        public void Empty()
        {
            // 0 is the value a new cell starts with.
            _row.Cells[_col] = 0;
        }

        public void DrawAllowedNow()
        {
            _chart.Redraw = true;
        }

        public bool GetAlways()
        {
            return false;
        }

        #endregion
    }
}
