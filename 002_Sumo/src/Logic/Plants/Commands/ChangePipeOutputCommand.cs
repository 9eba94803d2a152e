/*
 * Moves a pipe's output end to another connector as one undoable step. Both sides of the link
 * change together: the pipe's Output property and the Pipes collection of the old and the new
 * connector. The old connector is captured when the command is built. Execute and redo are
 * identical, and undo reverses the three steps.
 */
using System.Collections.Generic;

using Sumo.Logic.Projects;
using Sumo.Support.Conversion;
using V1 = Sumo.Logic.Projects.V1;

namespace Sumo.Logic.Plants.Commands
{
    class ChangePipeOutputCommand :
        PlantModifyingCommand,
        INameManipulatingCommand
    {
        Pipe _pipe;
        Connector _conn;
        Connector _old;

        public IEnumerable<Connector> AffectedConnectors { get { return _affectedconnectors; } }
        public IEnumerable<Pipe> AffectedPipes { get { return _affectedpipes; } }
        public IEnumerable<ProcUnit> AffectedUnits { get { return _affectedunits; } }

        List<Connector> _affectedconnectors = new List<Connector>();
        List<Pipe> _affectedpipes = new List<Pipe>();
        List<ProcUnit> _affectedunits = new List<ProcUnit>();

        public ChangePipeOutputCommand(V1.BasicProject project, Pipe pipe, Connector conn) : base(project)
        {
            _pipe = pipe;
            _conn = conn;
            // Captured at construction, so undo restores the output that was current when the
            // command was created, not when it ran.
            _old = pipe.Output;
            // Read before the change, so the Output entry is the old output. For a pipe from A to
            // B moved to C, the list is A, B, C.
            _affectedconnectors.Add(_pipe.Input);
            _affectedconnectors.Add(_pipe.Output);
            _affectedconnectors.Add(conn);
            _affectedpipes.Add(pipe);
        }

        protected override void doExecute()
        {
            _pipe.Output = _conn;
            _old.Pipes.Remove(_pipe);
            _conn.Pipes.Add(_pipe);
        }

        protected override void doRedo()
        {
            _pipe.Output = _conn;
            _old.Pipes.Remove(_pipe);
            _conn.Pipes.Add(_pipe);
        }

        protected override void doUndo()
        {
            _pipe.Output = _old;
            _old.Pipes.Add(_pipe);
            _conn.Pipes.Remove(_pipe);
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_CHANGEPIPEOUTPUT", _pipe.Name);
        }
    }
}
