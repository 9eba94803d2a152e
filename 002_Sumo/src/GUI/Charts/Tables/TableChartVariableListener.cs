/*
 * Writes engine updates for one variable into a single cell, chosen by row and column, and can
 * flag the owning table container for redraw.
 */
using System;

using Sumo.GUI.Basic.TableViews.OutputDescriptors;
using Sumo.Engine;
using Sumo.Engine.Interfaces;

namespace Sumo.GUI.Charts.Tables
{
	/// <summary>
	/// Listens for a single variable and updates a table cell correspondingly.
	/// </summary>
	internal class TableChartVariableListener : IVariablesListener
	{
        OutputRow _row;
        ColumnDescriptor _col;
        TableContainer _chart;

        public TableChartVariableListener(TableContainer table, OutputRow row, ColumnDescriptor column)
        {
            _col = column;
            _row = row;
            _chart = table;
        }

		#region IVariablesListener Members

		/// <summary>
		/// Only a system-state load flags the container for redraw; SetVariable changes the value
		/// and type without doing so.
		/// </summary>
		public void LoadSystemStateValue(double value)
		{
			_row.Cells[_col].Value = value;
            DrawAllowedNow();
		}

        public void SetVariable(double time, double value)
        {
            _row.Cells[_col].Value = value;
            _row.Cells[_col].Type = CType_e.REAL;
        }

        public void SetVariable(double time, string value)
        {
            _row.Cells[_col].StringValue = value;
            _row.Cells[_col].Type = CType_e.STRING;
        }

		/// <summary>
		/// NumOfTypes marks the cell as holding no value; TableTab.Reset uses the same marker.
		/// </summary>
		public void Empty()
		{
            _row.Cells[_col].Type = Sumo.Engine.CType_e.NumOfTypes;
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
