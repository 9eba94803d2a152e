/*
 * Moves one end point of a pipe as one undoable step. PipeSelection chooses which end, and both
 * positions come from the caller rather than from the pipe. Execute and redo move the chosen end
 * to _to, and undo moves it back to _from.
 */
using System.Drawing;

using Sumo.Logic.Projects;
using Sumo.Support.Conversion;
using Sumo.SumoExport;
using V1 = Sumo.Logic.Projects.V1;


namespace Sumo.Logic.Plants.Commands
{
    class DragPipePointCommand :
        ProjectModifyingCommand
    {
        /// <summary>
        /// These are public fields. Undo relies on _from being the point's position before the
        /// drag, because nothing here reads that position from the pipe.
        /// </summary>
        public PointF _from;
        public PointF _to;
        private Pipe _pipe;
        private PipeSelection _sel;


        public DragPipePointCommand(V1.BasicProject project, Pipe pipe, PipeSelection sel, PointF from, PointF to) : base(project)
        {
            _pipe = pipe;
            _sel = sel;
            _from = from;
            _to = to;
        }

        protected override void doExecute()
        {
            // A selection other than InputPoint or OutputPoint matches neither branch. In that
            // case execute, undo and redo all leave the pipe unchanged.
            if (_sel == PipeSelection.InputPoint)
            {
                _pipe.MoveInputPoint(_to);
            }
            else if (_sel == PipeSelection.OutputPoint)
            {
                _pipe.MoveOutputPoint(_to);
            }
        }

        protected override void doUndo()
        {
            if (_sel == PipeSelection.InputPoint)
            {
                _pipe.MoveInputPoint(_from);
            }
            else if (_sel == PipeSelection.OutputPoint)
            {
                _pipe.MoveOutputPoint(_from);
            }
        }

        protected override void doRedo()
        {
            if (_sel == PipeSelection.InputPoint)
            {
                _pipe.MoveInputPoint(_to);
            }
            else if (_sel == PipeSelection.OutputPoint)
            {
                _pipe.MoveOutputPoint(_to);
            }
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_MOVEPIPEPOINT", _pipe.Name);
        }
    }
}
