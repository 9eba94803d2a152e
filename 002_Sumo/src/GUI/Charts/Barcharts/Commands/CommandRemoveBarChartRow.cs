/*
 * Undoable command that removes chosen rows from a bar chart by storing the row list before and
 * after removal at construction. Execute and redo install the reduced list and undo installs the
 * original one; the remaining rows keep their old order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;
using Sumo.GUI.Charts.Barcharts.CustomCharts;

namespace Sumo.GUI.Charts.Barcharts.Commands
{
    class CommandRemoveBarChartRow:ProjectModifyingCommand
    {
        private BarChartContainer _chart;
        private List<HistoRow> _new = new List<HistoRow>();
        private List<HistoRow> _old = new List<HistoRow>();
        public CommandRemoveBarChartRow(BasicProject project, BarChartContainer table, List<HistoRow> remove)
            : base(project)
        {
            this._chart = table;
            _old.AddRange(_chart.Chart.Rows);
            foreach (HistoRow c in _old)
            {
                // HistoRow does not override Equals, so only the very row instances passed in are
                // dropped; an empty remove list leaves the rows unchanged.
                if (!remove.Contains(c))
                {
                    _new.Add(c);
                }
            }
        }
        protected override void doExecute()
        {
            _chart.Chart.Rows.Clear();
            _chart.Chart.Rows.AddRange(_new);
        }

        protected override void doUndo()
        {
            _chart.Chart.Rows.Clear();
            _chart.Chart.Rows.AddRange(_old);
        }

        protected override void doRedo()
        {
            _chart.Chart.Rows.Clear();
            _chart.Chart.Rows.AddRange(_new);
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_MONITOR_LABEL_COMMAND_REMOVE_TABLE_ROW");
        }
    }
}
