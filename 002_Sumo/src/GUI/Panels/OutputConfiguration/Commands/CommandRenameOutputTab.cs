/*
 * Renames an output tab as an undoable command. It keeps the old and new captions and redraws the
 * tab control after each change.
 */
using System;
using Sumo.GUI.Basic.Panels;
using Sumo.GUI.Charts;
using Sumo.Logic.Projects.Interfaces;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Panels.OutputConfiguration.Commands
{
    class CommandRenameOutputTab : AbstractCommandTab
    {
        private string _newname, _oldname;

        public CommandRenameOutputTab(BasicProject project, OutputTab tab, DyPanelTC parent, String newname)
            : base(project, tab, parent)
        {
            _newname = newname;
            // The old caption is read at construction, so undo restores the name the tab had when
            // the command was built.
            _oldname = tab.Text;
        }


        protected override void doExecute()
        {
            tab.Text = _newname;
            parent.Refresh();
        }

        protected override void doUndo()
        {
            tab.Text = _oldname;
            parent.Refresh();
        }

        protected override void doRedo()
        {
            tab.Text = _newname;
            parent.Refresh();
        }

        public override string Message()
        {
            // Uses the tab's current text: the new name after execute or redo, and the old name
            // after undo.
            return LanguageSupport.Instance().Translate("@TR_MONITOR_LABEL_COMMAND_RENAME_TAB", new string[] { tab.Text });
        }
    }
}
