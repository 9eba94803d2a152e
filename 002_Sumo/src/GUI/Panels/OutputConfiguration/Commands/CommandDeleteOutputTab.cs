/*
 * Removes an output tab from the tab control and the current scenario's outputs as an undoable
 * command. Undo appends the tab back to both and selects it. Redo deletes it again.
 */
using System.Collections.Generic;
using Sumo.GUI.Charts;
using Sumo.Logic.Projects.V1;
using Sumo.GUI.Basic.Panels;
using Sumo.Logic.Projects.Interfaces;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Panels.OutputConfiguration.Commands
{
    class CommandDeleteOutputTab : AbstractCommandTab
    {

        public CommandDeleteOutputTab(BasicProject project, OutputTab tab, DyPanelTC parent)
            : base(project, tab, parent)
        {
            
        }

        protected override void doExecute()
        {
            parent.TabPages.Remove(tab);
            _project.CurrentScenario.ResultsData.Outputs.Remove(tab);
            // After removal, the last remaining tab is selected, not the neighbour of the removed
            // one.
            parent.SelectTab(parent.TabPages.Count - 1);
            parent.Refresh();
        }

        protected override void doUndo()
        {
            // The tab is appended at the end, so undoing a delete does not restore its former
            // position.
            parent.TabPages.Add(tab);
            parent.SelectTab(parent.TabPages.Count - 1);
            _project.CurrentScenario.ResultsData.Outputs.Add(tab);
        }

        protected override void doRedo()
        {
            doExecute();
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_MONITOR_LABEL_COMMAND_DELETE_TAB", new string[] { tab.Text });
        }
    }
}
