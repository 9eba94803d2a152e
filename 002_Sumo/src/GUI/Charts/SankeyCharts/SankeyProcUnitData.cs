/*
 * Per-unit Sankey chart data: incoming and outgoing widths, arrow position and direction, and an
 * arrow width with a floor of 1.
 */
namespace Sumo.GUI.Charts.SankeyCharts {
    using Sumo.Support.Conversion;
    using Sumo.Support.DataManipulation;

    internal class SankeyProcUnitData
    {
        public const float _minWidth = 1f;

        public double WidthIn { get; set; }

        public double WidthOut { get; set; }

        public Vector2D ArrowDir { get; set; }

        /// <summary>
        /// Largest of 1, WidthIn and WidthOut: widths 0.4 and 0.2 give 1, and 5.5 and 3 give 5.5.
        /// </summary>
        public float ArrowWidth
        {
            get
            {
                return DConv.Max(new float[] { 1f, (float) this.WidthIn, (float) this.WidthOut });
            }
        }

        public Vector2D ArrowPos { get; set; }
    }
}
