/*
 * Undoable command that moves one bar chart column from one index to another. Execute performs the
 * move on the live list, snapshots the result, fires the container's state-loaded handler and
 * requests a repaint. Undo restores the column order captured at construction, and redo restores
 * the snapshot taken by execute.
 */
using System.Collections.Generic;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;
using Sumo.Support.EventArguments;
using Sumo.GUI.Charts.Barcharts.CustomCharts;

namespace Sumo.GUI.Charts.Barcharts.Commands
{
    class CommandReorderBarchartColumns:ProjectModifyingCommand
    {
        private BarChartContainer _table;
        private int _oldindex;
        private int _newindex;
        private List<HistoColumn> _oldcolumns = new List<HistoColumn>();
        private List<HistoColumn> _newcolumns = new List<HistoColumn>();
        public CommandReorderBarchartColumns(BasicProject project, BarChartContainer table, int oldindex, int newindex)
            : base(project)
        {
            _table = table;

            _oldcolumns = new List<HistoColumn>();
            _newcolumns = new List<HistoColumn>();
            _oldcolumns.AddRange(table.Chart.Columns);
            _oldindex = oldindex;
            _newindex = newindex;
        }

        protected override void doExecute()
        {
            // Remove comes before insert, so the new index counts positions in the shortened list:
            // with columns A,B,C,D, old index 0 and new index 2 give B,C,A,D.
            HistoColumn c = _table.Chart.Columns[_oldindex];
            _table.Chart.Columns.RemoveAt(_oldindex);
            _table.Chart.Columns.Insert(_newindex, c);
            // Redo copies this snapshot instead of moving the column again, so it does not depend
            // on the indexes still being valid.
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
            return LanguageSupport.Instance().Translate("@TR_BARCHART_UNDO_REORDERCOLUMNS");
        }

    }
}
