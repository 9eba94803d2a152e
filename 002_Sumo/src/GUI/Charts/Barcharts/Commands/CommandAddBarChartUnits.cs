/*
 * Undoable command that adds dropped process units, connectors and pipes to a bar chart as
 * columns. The constructor snapshots the chart's column list. Execute adds the units through the
 * container, snapshots the resulting columns, then fires the container's state-loaded handler and
 * asks for a repaint. Undo and redo restore one of the two snapshots instead of repeating the add
 * calls.
 */
using System.Collections.Generic;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;
using Sumo.Support.EventArguments;
using Sumo.GUI.Charts.Barcharts.CustomCharts;

namespace Sumo.GUI.Charts.Barcharts.Commands
{
    class CommandAddBarChartUnits:ProjectModifyingCommand
    {
        private BarChartContainer _table;
        private DropDrawingboardObjectArgs _ddoa;
        private List<HistoColumn> _oldcolumns = new List<HistoColumn>();
        private List<HistoColumn> _newcolumns = new List<HistoColumn>();
        public CommandAddBarChartUnits(BasicProject project, BarChartContainer table, DropDrawingboardObjectArgs ddoa)
            : base(project)
        {
            _table = table;
            _ddoa = ddoa;
            _oldcolumns = new List<HistoColumn>();
            _newcolumns = new List<HistoColumn>();
            // Taken before any execute, so undo returns exactly to the columns present when the
            // command was built.
            _oldcolumns.AddRange(table.Chart.Columns);
        }

        protected override void doExecute()
        {
            // A unit with a display port is added with that port, otherwise with no port;
            // connectors pass their owning unit and pipes pass only their output.
            foreach (Sumo.Logic.Plants.ProcUnit u in this._ddoa.ProcUnits)
            {
                if (u.DisplayPort != null)
                {
                    _table.AddUnit(u, u.DisplayPort);
                }
                else
                {
                    _table.AddUnit(u, null);
                }
            }
            foreach (Sumo.Logic.Plants.Connector c in this._ddoa.Connectors)
            {
                _table.AddUnit(c.Owner, c);
            }
            foreach (Sumo.Logic.Plants.Pipe p in this._ddoa.Pipes)
            {
                _table.AddUnit(null, p.Output);
            }
            // Cleared first so that a repeated execute stores only the latest column list instead
            // of appending to the earlier one.
            _newcolumns.Clear();
            _newcolumns.AddRange(_table.Chart.Columns);
            _table.Engine_SystemStateLoaded(this, new StringEventArgs("addparameter"));
            _table.PleaseRefresh();
        }

        protected override void doUndo()
        {
            _table.Chart.Columns.Clear();
            _table.Chart.Columns.AddRange(_oldcolumns);
            _table.PleaseRefresh();
        }

        protected override void doRedo()
        {
            _table.Chart.Columns.Clear();
            _table.Chart.Columns.AddRange(_newcolumns);
            _table.PleaseRefresh();
            _table.Engine_SystemStateLoaded(this, new StringEventArgs("addparameter"));
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_MONITOR_LABEL_COMMAND_ADD_UNITS_TO_TABLE");
        }
    }
}
