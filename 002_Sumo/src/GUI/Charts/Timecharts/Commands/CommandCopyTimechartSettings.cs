/*
 * Undoable command that copies axis, scaling, font, colour and per-line style settings from one
 * time chart onto another. Undo uses a reset clone of the target taken at construction. Execute
 * and redo use the source chart object itself. ApplySettings always writes onto the target chart.
 */
using Sumo.GUI.Charts.Timecharts.CustomCharts;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Charts.Timecharts.Commands
{
    class CommandCopyTimechartSettings : ProjectModifyingCommand
    {
        Sumo.GUI.Charts.Timecharts.CustomCharts.TimeChart _old;
        Sumo.GUI.Charts.Timecharts.CustomCharts.TimeChart _new;

        Sumo.GUI.Charts.Timecharts.CustomCharts.TimeChart _chart;

        public CommandCopyTimechartSettings(BasicProject project, Sumo.GUI.Charts.Timecharts.CustomCharts.TimeChart from, Sumo.GUI.Charts.Timecharts.CustomCharts.TimeChart to)
            : base(project)
        {

            // The target is cloned before anything changes, so undo can put back its earlier
            // settings.
            _old = to.Clone();
            _old.Reset();
            // The source object is held directly, not copied, so redo applies whatever settings
            // the source has at that moment.
            _new = from;
            _new.Reset();
            _chart = to;
        }

        /// <summary>
        /// Copies every setting from the given chart onto _chart, which is always the target.
        /// </summary>
        protected void ApplySettings(Sumo.GUI.Charts.Timecharts.CustomCharts.TimeChart tc)
        {
            _chart.XAxle = tc.XAxle;
            _chart.YAxle = tc.YAxle;
            _chart.SplitX = tc.SplitX;
            _chart.SplitY = tc.SplitY;
            _chart.Font = tc.Font;
            _chart.XFormat.Decimals = tc.XFormat.Decimals;
            _chart.YFormat.Decimals = tc.YFormat.Decimals;
            _chart.ForeColor = tc.ForeColor;
            _chart.BackColor = tc.BackColor;

            _chart.AutoXMax = tc.AutoXMax;
            _chart.AutoYMax = tc.AutoYMax;
            _chart.AutoXMin = tc.AutoXMin;
            _chart.AutoYMin = tc.AutoYMin;
            _chart.AutoXWindow = tc.AutoXWindow;
            _chart.MaxX = tc.MaxX;
            _chart.MaxY = tc.MaxY;
            _chart.MinX = tc.MinX;
            _chart.MinY = tc.MinY;
            _chart.AutoScale = tc.AutoScale;

            // Styles are matched by position: line i of the target takes the style of line i of
            // the source. The source must therefore have at least as many lines as the target.
            for (int i = 0; i < _chart.TimeLines.Count; i++)
            {
                _chart.TimeLines[i].Color = tc.TimeLines[i].Color;
                _chart.TimeLines[i].Line = tc.TimeLines[i].Line;
                _chart.TimeLines[i].PointStyle = tc.TimeLines[i].PointStyle;
                _chart.TimeLines[i].PRadius = tc.TimeLines[i].PRadius;
            }
        }

        protected override void doExecute()
        {
            ApplySettings(_new);
        }

        protected override void doRedo()
        {
            ApplySettings(_new);
        }

        protected override void doUndo()
        {
            ApplySettings(_old);
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_MONITOR_LABEL_COMMAND_MODIFY_TIMECHART_SETTINGS");
        }
    }
}
