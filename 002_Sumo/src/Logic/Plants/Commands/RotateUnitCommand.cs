/*
 * Rotates a process unit by a signed amount as one undoable step, and undo subtracts that same
 * amount again.
 */
using Sumo.Logic.Projects;
using Sumo.Support.Conversion;
using Sumo.Logic.Plants;
using V1 = Sumo.Logic.Projects.V1;

namespace Sumo.Logic.Plants.Commands
{
    class RotateUnitCommand :
        ProjectModifyingCommand
    {
        private ProcUnit _unit;
        private int _val;

        public RotateUnitCommand(V1.BasicProject project, ProcUnit unit, int val) : base(project)
        {
            _unit = unit;
            _val = val;
        }

        protected override void doExecute()
        {
            // The amount is added to the current value, not set. With Rotates at 1 and _val at 1,
            // execute gives 2 and undo gives 1 again.
            _unit.Rotates += _val;
        }

        protected override void doRedo()
        {
            _unit.Rotates += _val;
        }

        protected override void doUndo()
        {
            _unit.Rotates -= _val;
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_ROTATE", _unit.Name);
        }
    }
}
