/*
 * Removes a pipe from the plant as one undoable step, the reverse of connecting it. Execute
 * unlinks the pipe from both end connectors, removes it from the table by Identifier and disposes
 * it. Undo adds the same pipe object back to both connectors and to the table, and redo repeats
 * execute.
 */
using System.Collections.Generic;

using Sumo.Logic.Projects;
using Sumo.Support.Conversion;
using V1 = Sumo.Logic.Projects.V1;

namespace Sumo.Logic.Plants.Commands
{
    class PipeDisconnectCommand :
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

        public PipeDisconnectCommand(V1.BasicProject project, WorkingTable table, Pipe pipe) : base(project)
        {
            _pipe = pipe;
            _table = table;
            // The pipe and both end connectors are reported so that a group command can collect
            // them.
            _affectedpipes.Add(pipe);
            _affectedconnectors.Add(pipe.Input);
            _affectedconnectors.Add(pipe.Output);
        }


        protected override void doExecute()
        {
            _pipe.Input.Pipes.Remove(_pipe);
            _pipe.Output.Pipes.Remove(_pipe);
            _table.Pipes.Remove(_pipe.Identifier);
            _pipe.Dispose();
        }


        protected override void doUndo()
        {
            // Undo reads Input and Output from the pipe after it was disposed, so those properties
            // must still hold its ends after Dispose.
            _pipe.Input.Pipes.Add(_pipe);
            _pipe.Output.Pipes.Add(_pipe);
            _table.Pipes.Add(_pipe.Identifier, _pipe);
        }


        protected override void doRedo()
        {
            // Redo runs the whole execute, including Dispose, each time it is applied.
            doExecute();
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_PIPEDISCONNECT", _pipe.Input.Owner.Name, _pipe.Output.Owner.Name);
        }
    }
}
