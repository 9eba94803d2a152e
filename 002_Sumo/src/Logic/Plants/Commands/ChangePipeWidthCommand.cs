/*
 * Sets a pipe's drawn width as one undoable step. The width before the change is read from
 * PipeStyle in the constructor, and undo writes it back.
 */
using Sumo.Logic.Projects;
using Sumo.Support.Conversion;
using V1 = Sumo.Logic.Projects.V1;

namespace Sumo.Logic.Plants.Commands
{
    class ChangePipeWidthCommand :
        ProjectModifyingCommand
    {
        private Pipe _pipe;
        private float _old;
        private float _new;

        public ChangePipeWidthCommand(V1.BasicProject project, Pipe pipe, float width) : base(project)
        {
            _pipe = pipe;
            // Read at construction, so create the command before the style is changed. Otherwise
            // undo restores the already-changed width.
            _old = pipe.PipeStyle.Width;
            _new = width;
        }

        protected override void doExecute()
        {
            _pipe.PipeStyle.Width = _new;
        }

        protected override void doRedo()
        {
            _pipe.PipeStyle.Width = _new;
        }

        protected override void doUndo()
        {
            _pipe.PipeStyle.Width = _old;
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_CHANGEPIPEWIDTH", _pipe.Name);
        }
    }
}
