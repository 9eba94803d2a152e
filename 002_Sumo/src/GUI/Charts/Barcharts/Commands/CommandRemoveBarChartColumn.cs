/*
 * Undoable command that removes chosen columns from a bar chart. The constructor computes both end
 * states up front: the full column list and name map before removal, and the same pair with the
 * removed columns left out. Execute and redo install the reduced state and undo installs the full
 * one. Each time, both the chart's column list and the container's name-keyed column map are
 * rewritten so the two stay in step.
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
    class CommandRemoveBarChartColumn:ProjectModifyingCommand
    {
        private BarChartContainer _chart;
        private List<HistoColumn> _new = new List<HistoColumn>();
        private List<HistoColumn> _old = new List<HistoColumn>();
        private Dictionary<string, HistoColumn> _newc = new Dictionary<string, HistoColumn>();
        private Dictionary<string, HistoColumn> _oldc = new Dictionary<string, HistoColumn>();
        public CommandRemoveBarChartColumn(BasicProject project, BarChartContainer table, List<HistoColumn> remove)
            : base(project)
        {
            this._chart = table;
            _old.AddRange(_chart.Chart.Columns);
            foreach (HistoColumn c in _old)
            {
                // Dictionary.Add throws on a duplicate key, so two columns with the same name make
                // the constructor fail.
                _oldc.Add(c.Name, c);
                // HistoColumn does not override Equals, so Contains matches the same column
                // instance, not a column that merely has an equal name.
                if (!remove.Contains(c))
                {
                    _new.Add(c);
                    _newc.Add(c.Name, c);
                }
            }
        }
        protected override void doExecute()
        {
            _chart.Chart.Columns.Clear();
            _chart.Chart.Columns.AddRange(_new);
            _chart.Columns.Clear();
            foreach (KeyValuePair<string, HistoColumn> p in _newc)
            {
                _chart.Columns.Add(p.Key, p.Value);
            }
        }

        protected override void doUndo()
        {
            _chart.Chart.Columns.Clear();
            _chart.Chart.Columns.AddRange(_old);
            _chart.Columns.Clear();
            foreach (KeyValuePair<string, HistoColumn> p in _oldc)
            {
                _chart.Columns.Add(p.Key, p.Value);
            }
        }

        protected override void doRedo()
        {
            this.doExecute();
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_MONITOR_LABEL_COMMAND_REMOVE_TABLE_COLUMN");
        }
    }
}
