/*
 * Adds an existing output tab to the tab control and to the current scenario's output list as an
 * undoable command. Undo removes the tab from both and reselects the tab that was active when the
 * command was built. Redo runs the add again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sumo.GUI.Charts;
using Sumo.Logic.Projects.V1;
using Sumo.GUI.Basic.Panels;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.Interfaces;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Panels.OutputConfiguration.Commands
{
    class CommandAddOutputTab : AbstractCommandTab
    {

        public CommandAddOutputTab(BasicProject project, OutputTab tab, DyPanelTC parent)
            : base(project, tab, parent)
        {

        }

        protected override void doExecute()
        {
            parent.TabPages.Add(tab);
            // The new tab is appended, so Count - 1 selects it.
            parent.SelectTab(parent.TabPages.Count - 1);
            // Redo reruns this method, so the check keeps Outputs from holding the same tab twice.
            if (!_project.CurrentScenario.ResultsData.Outputs.Contains(tab))
            {
                _project.CurrentScenario.ResultsData.Outputs.Add(tab);
            }

        }

        protected override void doUndo()
        {
            parent.TabPages.Remove(tab);
            parent.SelectTab(fallbackTab);
            if (_project.CurrentScenario.ResultsData.Outputs.Contains(tab))
            {
                _project.CurrentScenario.ResultsData.Outputs.Remove(tab);
            }
        }

        protected override void doRedo()
        {
            doExecute();
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_MONITOR_LABEL_COMMAND_ADD_TAB", new string[] { tab.Text });
        }
    }
}
