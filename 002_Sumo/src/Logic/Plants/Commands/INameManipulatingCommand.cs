using System.Collections.Generic;

namespace Sumo.Logic.Plants.Commands
{
    using Sumo.SumoExport;              // REMOVABLE

    // Name manipulating commands -> affetced units will change color (+smart label)

    interface INameManipulatingCommand
    {
        /// <summary>
        /// Elements whose names the command changes, for colouring them again after it runs.
        /// </summary>
        IEnumerable<Pipe> AffectedPipes { get; }
        IEnumerable<Connector> AffectedConnectors { get; }
        IEnumerable<ProcUnit> AffectedUnits { get; }
    }
}
