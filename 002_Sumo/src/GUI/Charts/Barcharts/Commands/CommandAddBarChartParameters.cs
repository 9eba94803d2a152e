/*
 * Undoable command that adds a list of variables as parameters to a bar chart container: execute
 * and redo add each variable in list order, undo removes the same variables, and Message supplies
 * the translated undo label.
 */
using System.Collections.Generic;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;
using Sumo.Support.EventArguments;
using Sumo.Engine;

namespace Sumo.GUI.Charts.Barcharts.Commands
{
    class CommandAddBarChartParameters:ProjectModifyingCommand
    {
        private BarChartContainer table;
        private List<VariableItem> variables;
        public CommandAddBarChartParameters(BasicProject project, BarChartContainer table, List<VariableItem> variables)
            : base(project)
        {
            this.table = table;
            // The list is kept by reference, so undo and redo act on whatever it holds when they
            // run, not on a copy taken here.
            this.variables = variables;
        }

        protected override void doExecute()
        {
            foreach (VariableItem variable in variables)
            {
                table.AddParameter(variable);
            }
        }

        protected override void doUndo()
        {
            foreach (VariableItem variable in variables)
            {
                table.RemoveParameter(variable);
            }
        }

        protected override void doRedo()
        {
            this.doExecute();
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_MONITOR_LABEL_COMMAND_ADD_PARAMETER_TO_TABLE");
        }
    }
}
