/*
 * Renames an equation tab as an undoable command: the constructor records the old title, execute
 * and redo apply the new one, undo restores the old one, and each step refreshes the parent.
 */
using Sumo.Logic.Projects.V1;
using Sumo.Logic.Projects;
using Sumo.Support.Conversion;
using Sumo.GUI.Basic.EquationDefinitions;

namespace Sumo.GUI.Panels.PlantWide.Commands
{
    class RenamePlantwideTabCommand : PlantModifyingCommand
    {
        private PlantWideCode _parent;
        private EquationTab _tab;
        private string _old;
        private string _new;
        
        public RenamePlantwideTabCommand (BasicProject project, PlantWideCode parent, EquationTab tab, string title) : base (project)
        {
            _parent = parent;
            _tab = tab;
            // Read at construction, so undo restores the title the tab had when the command was
            // built, not when it ran.
            _old = tab.Title;
            _new = title;
        }

        protected override void doExecute ()
        {
            // Title and the shown Text both get the new value.
            _tab.Text = _tab.Title = _new;
            _parent.Refresh ();
        }

        protected override void doRedo ()
        {
            _tab.Text = _tab.Title = _new;
            _parent.Refresh ();
        }

        protected override void doUndo ()
        {
            _tab.Text = _tab.Title = _old;
            _parent.Refresh ();
        }

        public override string Message ()
        {
            return LanguageSupport.Instance().Translate("@TR_PLANTWIDE_UNDO_DELETETAB", new string[0]);
        }
    }
}
