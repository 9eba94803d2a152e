/*
 * Implements an undoable command that adds slices to a pie chart for a list of variables. It takes
 * a snapshot of the slice list when constructed and another after execution. Undo and redo replace
 * the whole slice list with one of the two snapshots.
 */
using System.Collections.Generic;
using Sumo.GUI.Charts.Piecharts.CustomCharts;
using Sumo.Logic.Projects.V1;
using Sumo.Engine;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Charts.Piecharts.Commands
{
    /// <summary>
    /// Undoable command that adds a slice per variable (per element for arrays) to a pie chart.
    /// </summary>
    class CommandAddPieChartParameters : Sumo.Logic.Projects.ProjectModifyingCommand
    {
        PieChartContainer _chart;
        List<VariableItem> _variables;

        List<PieData> _oldData = new List<PieData>();
        List<PieData> _newData = new List<PieData>();

        public CommandAddPieChartParameters(BasicProject project, PieChartContainer chart, List<VariableItem> variables)
            : base(project)
        {
            _chart = chart;
            _variables = variables;
            // Taken at construction, so changes made between construction and execution are lost
            // on undo.
            _oldData.AddRange(_chart.Chart.Data);
        }

        protected override void doExecute()
        {
            foreach (VariableItem vi in _variables)
            {
                // Names already in the chart are skipped, as in CommandAddTimeChartParameters.
                if (vi.ReferredVariable != null && vi.ReferredVariable.Type == CType_e.REALARRAY)
                    for (int i = 0; i < vi.ReferredVariable.GetCurrentSize(0); i++)
                    {
                        // An array element is named "Name(i)"; for a current size of 3 in
                        // dimension 0 this checks "Name(0)" to "Name(2)".
                        if (_chart.ContainsParameter(vi.FullName + "(" + i.ToString() + ")") != null)
                            continue;

                        // Adds one slice for element i; scalars pass -1 below.
                        _chart.AddSimulatedParameter(vi, i);
                    }
                else if (_chart.ContainsParameter(vi.FullName) == null)
                    _chart.AddSimulatedParameter(vi, -1);
            }
            _newData.Clear();
            // The state after execution, which redo restores.
            _newData.AddRange(_chart.Chart.Data);
        }

        protected override void doUndo()
        {
            _chart.Chart.Data.Clear();
            _chart.Chart.Data.AddRange(_oldData);
            _chart.Chart.Fast = false;
        }

        protected override void doRedo()
        {
            _chart.Chart.Data.Clear();
            _chart.Chart.Data.AddRange(_newData);
            _chart.Chart.Fast = false;
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_MONITOR_LABEL_COMMAND_ADD_PARAMETER_TO_PIECHART");
        }
    }
}
