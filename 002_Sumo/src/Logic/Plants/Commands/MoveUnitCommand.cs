/*
 * Moves a process unit to a new position as one undoable step. Both the start and the end point
 * are supplied by the caller.
 */
using System.Drawing;
using Sumo.Logic.Projects;
using Sumo.Support.Conversion;
using V1 = Sumo.Logic.Projects.V1;

namespace Sumo.Logic.Plants.Commands
{
    class MoveUnitCommand :
        Projects.ProjectModifyingCommand
    {
        public PointF _from;
        public PointF _to;
        public ProcUnit _unit;

        public MoveUnitCommand(V1.BasicProject project, ProcUnit unit, PointF from, PointF to) : base(project)
        {
            _unit = unit;
            _from = from;
            _to = to;
        }

        protected override void doExecute()
        {
            // X maps to Left and Y maps to Top. A move from (10,20) to (40,50) sets Left 40 and
            // Top 50, and undo sets 10 and 20.
            _unit.Left = _to.X;
            _unit.Top = _to.Y;
        }

        protected override void doUndo()
        {
            _unit.Left = _from.X;
            _unit.Top = _from.Y;
        }

        protected override void doRedo()
        {
            _unit.Left = _to.X;
            _unit.Top = _to.Y;
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_MOVEUNIT", _unit.Name);
        }
    }
}
