/*
 * Undoable command that removes selected time lines from a chart. The constructor builds the full
 * before-list and the filtered after-list. Execute and redo install the after-list, undo
 * reinstalls the before-list, and each of these steps sets the chart's Fast flag to false.
 */
using System;
using System.Collections.Generic;
using Sumo.GUI.Charts.Timecharts.CustomCharts;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Charts.Timecharts.Commands
{
    class CommandRemoveTimeChartParameters : Sumo.Logic.Projects.ProjectModifyingCommand
    {
        TimeChart _chart;

        List<TimeLine> _oldLines = new List<TimeLine>();
        List<TimeLine> _newLines = new List<TimeLine>();

        bool _removeone = false;

        public CommandRemoveTimeChartParameters(BasicProject project, TimeChart chart, List<TimeLine> linesToRemove)
            : base(project)
        {
            _chart = chart;
            _removeone = linesToRemove.Count == 1;
            // The before-list holds the chart's lines at construction time, not at execution time.
            _oldLines.AddRange(_chart.Chart.TimeLines);

            // Lines are kept or dropped by list membership. Entries in linesToRemove that are not
            // in the chart have no effect.
            foreach (TimeLine tl in _oldLines)
                if (!linesToRemove.Contains(tl))
                    _newLines.Add(tl);
        }

        protected override void doExecute()
        {
            _chart.Chart.TimeLines.Clear();
            _chart.Chart.TimeLines.AddRange(_newLines);
            _chart.Chart.Fast = false;
        }

        protected override void doUndo()
        {
            _chart.Chart.TimeLines.Clear();
            _chart.Chart.TimeLines.AddRange(_oldLines);
            _chart.Chart.Fast = false;
        }

        protected override void doRedo()
        {
            _chart.Chart.TimeLines.Clear();
            _chart.Chart.TimeLines.AddRange(_newLines);
            _chart.Chart.Fast= false;
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate(_removeone ? "@TR_MONITOR_LABEL_COMMAND_REMOVE_TIMECHART_PARAMETERS" : "@TR_MONITOR_LABEL_COMMAND_REMOVE_TIMECHART_PARAMETERS");
        }
    }
}
