/*
 * Groups several commands into a single undo step. It also merges the connectors, pipes and units
 * reported by its name-manipulating members, so the whole group can be handled as one
 * INameManipulatingCommand.
 */
using System.Collections.Generic;
using Sumo.SumoExport;
using Sumo.Support.Undomanager;

namespace Sumo.Logic.Plants.Commands
{
    class NameManipulatingGroupCommand :
        GroupCommand,
        INameManipulatingCommand
    {
        public IEnumerable<Connector> AffectedConnectors { get { return _affectedconnectors; } }
        public IEnumerable<Pipe> AffectedPipes { get { return _affectedpipes; } }
        public IEnumerable<ProcUnit> AffectedUnits { get { return _affectedunits; } }

        /// <summary>
        /// HashSets keep each object once. If two grouped commands both touch pipe P, P still
        /// appears in the set only once.
        /// </summary>
        HashSet<Connector> _affectedconnectors = new HashSet<Connector>();
        HashSet<Pipe> _affectedpipes = new HashSet<Pipe>();
        HashSet<ProcUnit> _affectedunits = new HashSet<ProcUnit>();


        public NameManipulatingGroupCommand() : base() { }

        public override void AddCommand(ICommand command)
        {
            // Other commands are still added to the group below but contribute nothing to the
            // affected sets.
            if (command is INameManipulatingCommand)
            {
                INameManipulatingCommand c = command as INameManipulatingCommand;

                // The sets are filled when each command is added, so they reflect what that member
                // reported at that moment.
                foreach(Connector conn in c.AffectedConnectors )
                    _affectedconnectors.Add(conn);

                foreach(Pipe p in c.AffectedPipes)
                    _affectedpipes.Add(p);

                foreach (ProcUnit unit in c.AffectedUnits)
                    _affectedunits.Add(unit);
            }
            base.AddCommand(command);
        }
    }
}
