using System.Collections.Generic;

namespace Sumo.Logic.Projects.Interfaces
{
    using Sumo.Logic.Plants;

    /// <summary>
    /// Input tables grouped per process unit.
    /// </summary>
    interface IInputSetup
    {
        // Due to complexity of some data structures we store composer with their own
        // .FromXML() and .ObjectXML()
        Dictionary<Sumo.Logic.Plants.ProcUnit, List<Sumo.Logic.Plants.InputDataTable>> InputTables { get; set; }
    }
}
