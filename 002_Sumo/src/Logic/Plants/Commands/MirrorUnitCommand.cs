/*
 * Mirrors a process unit along one axis as one undoable step, with the axis chosen by the vertical
 * flag.
 */
using Sumo.Logic.Projects;
using Sumo.Support.Conversion;
using V1 = Sumo.Logic.Projects.V1;

namespace Sumo.Logic.Plants.Commands
{
    class MirrorUnitCommand :
        ProjectModifyingCommand
    {
        private ProcUnit _unit;
        private bool _vertical;

        public MirrorUnitCommand(V1.BasicProject project, ProcUnit unit, bool vertical) : base(project)
        {
            _unit = unit;
            _vertical = vertical;
        }

        protected override void doExecute()
        {
            _unit.Mirror(_vertical);
        }

        protected override void doRedo()
        {
            _unit.Mirror(_vertical);
        }

        protected override void doUndo()
        {
            // Undo calls the same Mirror as execute. It relies on a second mirror along the same
            // axis restoring the unit's original state.
            _unit.Mirror(_vertical);
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_MIRROR", _unit.Name);
        }
    }
}
