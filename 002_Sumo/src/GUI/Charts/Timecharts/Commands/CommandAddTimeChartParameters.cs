/*
 * Undoable command that adds simulated parameters for a list of variables to a time chart,
 * skipping any the chart already contains. It keeps two snapshots of the chart's time-line list,
 * one taken when the command is built and one taken after execute. Undo and redo each replace the
 * list's contents with one of these snapshots.
 */
using System;
using System.Collections.Generic;
using Sumo.GUI.Charts.Timecharts.CustomCharts;
using Sumo.Logic.Projects.V1;
using Sumo.Engine;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Charts.Timecharts.Commands
{
    class CommandAddTimeChartParameters : Sumo.Logic.Projects.ProjectModifyingCommand
    {
        TimeChart _chart;
        List<VariableItem> _variables;

        List<TimeLine> _oldLines = new List<TimeLine>();
        List<TimeLine> _newLines = new List<TimeLine>();

        public CommandAddTimeChartParameters(BasicProject project, TimeChart chart, List<VariableItem> variables)
            : base(project)
        {
            _chart = chart;
            _variables = variables;
            // The before-state is captured at construction, so undo restores the lines as they
            // were when the command was built.
            _oldLines.AddRange(_chart.Chart.TimeLines);
        }

        protected override void doExecute()
        {
            foreach (VariableItem vi in _variables)
            {
                // A real-array variable adds one entry per element of dimension 0, named like
                // "Var(0)" and "Var(1)". Any other variable adds a single entry with index -1.
                if (vi.ReferredVariable != null && vi.ReferredVariable.Type == CType_e.REALARRAY)
                    for (int i = 0; i < vi.ReferredVariable.GetCurrentSize(0); i++)
                    {
                        string name2add = vi.FullName + "(" + i.ToString() + ")";

                        if (_chart.ContainsParameter(name2add) != null)
                            continue;

                        _chart.AddSimulatedParameter(vi, i);
                    }
                else if (_chart.ContainsParameter(vi.FullName) == null)
                    _chart.AddSimulatedParameter(vi, -1);

            }
            // The after-state is captured here so that redo restores exactly the lines that
            // execute produced.
            _newLines.Clear();
            _newLines.AddRange(_chart.Chart.TimeLines);
        }

        protected override void doUndo()
        {
            _chart.Chart.TimeLines.Clear();
            _chart.Chart.TimeLines.AddRange(_oldLines);
        }

        protected override void doRedo()
        {
            _chart.Chart.TimeLines.Clear();
            _chart.Chart.TimeLines.AddRange(_newLines);
        }
        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_MONITOR_LABEL_COMMAND_ADD_PARAMETER_TO_TIMECHART");
        }
    }
}
