using System.Collections.Generic;
using System.Data;

namespace Sumo.GUI.Charts.Interfaces
{
    /// <summary>
    /// This interface is to be implemented by SimulationResult in Sumo, or by a class in 
    /// OnlinePortal reading results by simulations_id.
    /// Is to be used by SeriesMgr to get the data for charts.
    /// </summary>
    interface IRunHost
    {
        /// <summary>
        /// The A and L variants return the same data as an array or a list; filter narrows the
        /// values.
        /// </summary>
        double[] AllValuesA(string run, string variable, string filter);
        List<double> AllValuesL(string run, string variable, string filter);
        DataTable AllValues(string run, string[] variables, string filter);
        double LatestValue(string run, string variable);
        double MinValue(string run, string variable, string filter);
        double MaxValue(string run, string variable, string filter);
        int ValueCount(string run);
    }
}
