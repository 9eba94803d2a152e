/*
 * Result settings: the StopTime and DataComm strings plus a list of output project elements.
 */
using System.Collections.Generic;

namespace Sumo.Logic.Projects.Interfaces
{
    interface IResultsData
    {
        string StopTime { get; set; }
        string DataComm { get; set; }
        List<BasicProjectElement> Outputs { get; set; }
    }
}
