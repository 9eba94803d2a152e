/*
 * Per-port Sankey chart data: arrow direction, width, source port and generated port, with a sort
 * key.
 */
namespace Sumo.GUI.Charts.SankeyCharts {
    using Sumo.Logic.Plants;
    using Sumo.Support.DataManipulation;
    using System;

    internal class SankeyPortData : IComparable
    {
        public Vector2D ArrowDir { get; set; }

        public float CompareValue { get; set; }

        public float Width { get; set; }

        public Connector Port { get; set; }

        public Connector GeneratedPort { get; set; }

        /// <summary>
        /// Sorts ascending by CompareValue; obj must be a non-null SankeyPortData, or the cast
        /// yields null and the access throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareValue.CompareTo((obj as SankeyPortData).CompareValue);
        }
    }
}
