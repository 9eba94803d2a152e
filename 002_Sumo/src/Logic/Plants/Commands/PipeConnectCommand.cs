/*
 * Connects a pipe between two connectors as one undoable step. Execute and redo add the pipe to
 * both connectors' Pipes and to the table's Pipes under its Identifier. Undo removes the table
 * entry and disposes the pipe. The pipe's Input and Output must already be set when the command is
 * built, because the constructor, Message and every step read them.
 */
using System.Collections.Generic;

using Sumo.Logic.Projects;
using Sumo.Support.Conversion;
using V1 = Sumo.Logic.Projects.V1;

namespace Sumo.Logic.Plants.Commands
{
    class PipeConnectCommand :
        Projects.PlantModifyingCommand,
        INameManipulatingCommand
    {
        private Pipe _pipe;
        private WorkingTable _table;

        public IEnumerable<Connector> AffectedConnectors { get { return _affectedconnectors; } }
        public IEnumerable<Pipe> AffectedPipes { get { return _affectedpipes; } }
        public IEnumerable<ProcUnit> AffectedUnits { get { return _affectedunits; } }

        List<Connector> _affectedconnectors = new List<Connector>();
        List<Pipe> _affectedpipes = new List<Pipe>();
        List<ProcUnit> _affectedunits = new List<ProcUnit>();


        public PipeConnectCommand(V1.BasicProject project, WorkingTable table, Pipe pipe) : base(project)
        {
            _pipe = pipe;
            _table = table;

            // Only the two end connectors are listed as affected. The pipe list stays empty.
            _affectedconnectors.Add(pipe.Input);
            _affectedconnectors.Add(pipe.Output);
        }

        protected override void doExecute()
        {
            _pipe.Input.Pipes.Add(_pipe);
            _pipe.Output.Pipes.Add(_pipe);
            // The table entry is added last, after both connectors hold the pipe.
            _table.Pipes.Add(_pipe.Identifier, _pipe);
        }

        protected override void doUndo()
        {
            _table.Pipes.Remove(_pipe.Identifier);
            // Undo disposes of the pipe, which also removes it from its connectors' pipe lists.
            // Redo then adds the same pipe back to both.
            _pipe.Dispose();
        }

        protected override void doRedo()
        {
            _pipe.Input.Pipes.Add(_pipe);
            _pipe.Output.Pipes.Add(_pipe);
            _table.Pipes.Add(_pipe.Identifier, _pipe);
        }

        public override string Message()
        {
            // The message names the units that own each end, read through each connector's Owner.
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_PIPECONNECT", _pipe.Input.Owner.Name, _pipe.Output.Owner.Name);
        }
    }
}
