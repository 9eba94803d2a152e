/*
 * Clones an output tab once, when the command is built, and adds that copy to the tab control and
 * the scenario outputs. Undo removes the copy and reselects the tab that was active before. Redo
 * re-adds the same copy instance instead of cloning again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sumo.GUI.Charts;
using Sumo.Logic.Projects.V1;
using Sumo.GUI.Basic.Panels;
using Sumo.Logic.Projects.Interfaces;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Panels.OutputConfiguration.Commands
{
    class CommandCloneOutputTab : AbstractCommandTab
    {
        OutputTab _clone;

        public CommandCloneOutputTab(BasicProject project, OutputTab tab, DyPanelTC parent)
            : base(project, tab, parent)
        {
            // Cloning here rather than in doExecute means undo and redo act on one instance, and
            // Message can name the copy.
            _clone = (OutputTab) tab.Clone();
        }

        protected override void doExecute()
        {
            parent.TabPages.Add(_clone);
            parent.SelectTab(parent.TabPages.Count - 1);
            _project.CurrentScenario.ResultsData.Outputs.Add(_clone);
            _clone.Refresh();
        }

        protected override void doUndo()
        {
            parent.TabPages.Remove(_clone);
            parent.SelectTab(fallbackTab);
            _project.CurrentScenario.ResultsData.Outputs.Remove(_clone);
        }

        protected override void doRedo()
        {
            if (_clone != null)
            {
                parent.TabPages.Add(_clone);
                parent.SelectTab(parent.TabPages.Count - 1);
                // Guards against a second entry if the copy is still in the output list.
                if (!_project.CurrentScenario.ResultsData.Outputs.Contains(_clone))
                {
                    _project.CurrentScenario.ResultsData.Outputs.Add(_clone);
                }
            }
            else
            {
                doExecute();
            }
        }

        public override string Message()
        {
            // Passes the source tab's text and then the copy's text to the translation.
            return LanguageSupport.Instance().Translate("@TR_MONITOR_LABEL_COMMAND_CLONE_TAB" , new String[] {tab.Text , _clone.Text});
        }
    }
}
