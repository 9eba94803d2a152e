/*
 * Event argument that carries one ProcUnit, fixed at construction, to event handlers.
 */
using System;

namespace Sumo.Logic.Plants
{
    class ProcUnitEventArgs : EventArgs
    {
        public ProcUnit ProcUnit { get; private set; }
        public ProcUnitEventArgs(ProcUnit procunit)
        {
            ProcUnit = procunit;
        }
    }
}
