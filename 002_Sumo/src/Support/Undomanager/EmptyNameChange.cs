/*
 * A command that changes nothing, yet reports through INameManipulatingCommand every pipe and unit
 * of the given working table as affected, and no connectors. Execute, Undo, Redo and Message are
 * all empty, so running it contributes only this report of affected elements.
 */
using System.Collections.Generic;
using Sumo.Support.Conversion;
using Sumo.Logic.Plants;
using Sumo.Logic.Plants.Commands;

namespace Sumo.Support.Undomanager
{
    class EmptyNameChange : UndoableCommandBase, INameManipulatingCommand
    {
        public IEnumerable<Connector> AffectedConnectors
        {
            // Returns a fresh empty list on each call.
            get { return new List<Connector>(); }
        }
        public IEnumerable<Pipe> AffectedPipes
        {
            get { return _table.Pipes.Values; }
        }
        public IEnumerable<ProcUnit> AffectedUnits
        {
            get { return _table.Units.Values; }
        }
        public EmptyNameChange(WorkingTable table)
        {
            _table = table;
        }
        public override string Message()
        {
            return "";
        }
        protected override void doExecute()
        {
        }
        protected override void doUndo()
        {
        }
        protected override void doRedo()
        {
        }

        private WorkingTable _table;
    }
}
