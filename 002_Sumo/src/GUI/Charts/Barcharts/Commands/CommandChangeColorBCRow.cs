/*
 * Undoable command that sets the color of one bar chart row and remembers the row's color at
 * construction so undo can restore it; execute and redo both apply the new color.
 */
using System.Drawing;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.GUI.Charts.Barcharts.CustomCharts;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Charts.Barcharts.Commands
{
    class CommandChangeColorBCRow:ProjectModifyingCommand
    {
        private BarChartContainer _chart;
        private HistoRow _row;
        private Color _old;
        private Color _new;
        public CommandChangeColorBCRow(BasicProject project, BarChartContainer chart, HistoRow row, Color color)
            : base(project)
        {
            this._chart = chart;
            this._row = row;
            // Read here rather than in execute, so the color restored is the one shown when the
            // command was created.
            this._old = this._row.Color;
            this._new = color;
        }
        protected override void doExecute()
        {
            _row.Color = _new;
        }

        protected override void doRedo()
        {
            _row.Color = _new;
        }

        protected override void doUndo()
        {
            _row.Color = _old;
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_MONITOR_UNDO_BARCHART_ROW_CHANGECOLOR",_row.FormattedName);
        }
    }
}
