/*
 * Undoable command that adds an equation tab to a tab control and selects it. Only the first
 * execute calls Init on the tab; redo re-adds and reselects the same, already initialised tab
 * instance, and undo only removes it from the tab pages.
 */
using System.Collections.Generic;
using Sumo.Logic.Projects;
using Sumo.GUI.Basic.Panels;
using Sumo.GUI.Basic.EquationDefinitions;
using Sumo.Logic.Projects.V1;

namespace Sumo.GUI.Basic.EquationDefinitions.Commands
{
    class CommandAddEquationTab : PlantModifyingCommand
    {
        DyPanelTC _parent;
        EquationTab _tab;

        public CommandAddEquationTab(BasicProject project, EquationTab tab, DyPanelTC parent)
            : base(project)
        {
            this._tab = tab;
            this._parent = parent;
        }

#region Plant modifying methods

        protected override void doExecute()
        {
            _parent.TabPages.Add(_tab);
            _tab.Init();
            // The new tab was appended last, so Count - 1 is its index; with three pages after
            // adding, index 2 is selected.
            _parent.SelectTab(_parent.TabPages.Count - 1);
        }

        protected override void doUndo()
        {
            _parent.TabPages.Remove(_tab);
        }

        protected override void doRedo()
        {
            _parent.TabPages.Add(_tab);
            _parent.SelectTab(_parent.TabPages.Count - 1);
        }

        public override string Message()
        {
            return Sumo.Support.Conversion.LanguageSupport.Instance().Translate("@TR_PLANTWIDE_UNDO_ADD_TAB", _tab.Text);
        }

#endregion
    }
}
