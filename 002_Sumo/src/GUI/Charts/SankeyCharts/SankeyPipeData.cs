/*
 * Holds a native value, a calculated value and the generated pipe for one Sankey chart pipe.
 */
namespace Sumo.GUI.Charts.SankeyCharts {
    using Sumo.Logic.Plants;

    internal class SankeyPipeData
    {
        public double NativeValue { get; set; }

        public double CalculatedValue { get; set; }

        public Pipe GeneratedPipe { get; set; }
    }
}
