using System.Collections.Generic;

namespace Sumo.Logic.Projects
{
    using Sumo.Logic.Projects.Interfaces;

    /// <summary>
    /// Stop time, data communication interval and output tabs of a scenario.
    /// </summary>
    class BasicResultsData : IResultsData
    {
        public string StopTime { get; set; }
        public string DataComm { get; set; }
        public List<BasicProjectElement> Outputs { get; set; }

        public BasicResultsData()
        {
            StopTime = "";
            DataComm = "";
            Outputs = new List<BasicProjectElement>();
        }
    }
}
