/*
 * Event data for a drag of drawing-board objects. Each public constructor fills exactly one of the
 * three lists and leaves the other two empty but never null, so a handler can tell the kind of
 * object from which list has items.
 */
using System;
using System.Collections.Generic;
using Sumo.Logic.Plants;

namespace Sumo.Support.EventArguments
{
    /// <summary>
    /// The drawing board objects being dragged: units, connectors or pipes (the lists of the
    /// other kinds are empty).
    /// </summary>
    class DropDrawingboardObjectArgs : EventArgs
    {
        public List<ProcUnit> ProcUnits { get; private set; }

        public List<Connector> Connectors { get; private set; }

        public List<Pipe> Pipes { get; private set; }

        /// <summary>
        /// Private, so every instance comes through a public constructor. An empty enumerable still
        /// yields three empty, non-null lists.
        /// </summary>
        private DropDrawingboardObjectArgs()
        {
            ProcUnits = new List<ProcUnit>();
            Connectors = new List<Connector>();
            Pipes = new List<Pipe>();
        }

        public DropDrawingboardObjectArgs(ProcUnit unit)
            : this()
        {
            ProcUnits.Add(unit);
        }

        public DropDrawingboardObjectArgs(IEnumerable<ProcUnit> units)
            : this()
        {
            ProcUnits.AddRange(units);
        }

        public DropDrawingboardObjectArgs(Connector connector)
            : this()
        {
            Connectors.Add(connector);
        }

        public DropDrawingboardObjectArgs(Pipe pipe)
            : this()
        {
            Pipes.Add(pipe);
        }
    }
}
