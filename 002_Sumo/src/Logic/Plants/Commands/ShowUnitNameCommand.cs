/*
 * Shows or hides a process unit's name as one undoable step. The previous setting is captured when
 * the command is built.
 */
using Sumo.Logic.Projects;
using Sumo.Support.Conversion;
using V1 = Sumo.Logic.Projects.V1;

namespace Sumo.Logic.Plants.Commands
{
    class ShowUnitNameCommand :
        Projects.ProjectModifyingCommand
    {
        private ProcUnit _unit;
        private bool _show;
        private bool _old;

        public ShowUnitNameCommand(V1.BasicProject project, ProcUnit unit, bool show) : base(project)
        {
            _unit = unit;
            _show = show;
            // Read at construction. Undo restores this value even if ShowName changed again before
            // execute.
            _old = unit.ShowName;
        }

        protected override void doExecute()
        {
            _unit.ShowName = _show;
        }

        protected override void doRedo()
        {
            _unit.ShowName = _show;
        }

        protected override void doUndo()
        {
            _unit.ShowName = _old;
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_SHOWNAME", _unit.Name);
        }
    }
}
