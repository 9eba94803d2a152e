/*
 * Implements an undoable command that removes chosen slices from a pie chart. The kept list is
 * worked out once in the constructor. Execute and redo set the chart to that list, and undo
 * restores the full list taken at construction.
 */
using System.Collections.Generic;
using Sumo.GUI.Charts.Piecharts.CustomCharts;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Charts.Piecharts.Commands
{
    /// <summary>
    /// Undoable removal of slices from a pie chart; the kept slices stay in their order.
    /// </summary>
    class CommandRemovePieChartParameters : Sumo.Logic.Projects.ProjectModifyingCommand
    {
        PieChartContainer _chart;

        List<PieData> _oldData = new List<PieData>();
        List<PieData> _newData = new List<PieData>();

        public CommandRemovePieChartParameters(BasicProject project, PieChartContainer chart, List<PieData> dataToRemove)
            : base(project)
        {
            _chart = chart;
            // Both lists are fixed here, so execute only swaps the data.
            _oldData.AddRange(_chart.Chart.Data);

            // Slices are matched with List.Contains, and items to remove that are not in the chart
            // are ignored.
            foreach (PieData pd in _oldData)
                if (!dataToRemove.Contains(pd))
                    _newData.Add(pd);
        }

        protected override void doExecute()
        {
            _chart.Chart.Data.Clear();
            _chart.Chart.Data.AddRange(_newData);
            _chart.Chart.Fast = false;
        }

        protected override void doUndo()
        {
            _chart.Chart.Data.Clear();
            _chart.Chart.Data.AddRange(_oldData);
            _chart.Chart.Fast = false;
        }

        protected override void doRedo()
        {
            // Redo sets the same kept list as execute.
            doExecute();
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_MONITOR_LABEL_COMMAND_REMOVE_PIECHART_PARAMETERS");
        }
    }
}
