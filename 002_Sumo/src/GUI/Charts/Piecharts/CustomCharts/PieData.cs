using System.Drawing;
using Sumo.Engine;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Charts.Piecharts.CustomCharts
{
    /// <summary>
    /// One slice of a PieChart: a simulated variable (with Reference) or a measured value.
    /// </summary>
    internal class PieData
    {
        public PieChart Parent { get; set; }
        public VariableItem Reference { get; set; }
        public string Name { get; set; }
        public string FormattedName { get; set; }
        public int ArrayIndex { get; set; }
        public Color Color { get; set; }
        public double Value { get; set; }
        public bool Visible { get; set; }
        /// <summary>
        /// Written by PieChart.Legend, read by the container for the checkbox and the hit test.
        /// </summary>
        public RectangleF LegendPosition { get; set; }
        public UnitConverter.Conversion UnitConversion { get; set; }

        public PieData()
        {
            Name = "";
            ArrayIndex = -1;
            Color = Color.Blue;
            Visible = true;
            LegendPosition = RectangleF.Empty;
        }

        /// <summary>
        /// Name shown in the legend and hover text; measured slices have only a Name.
        /// </summary>
        public string DisplayName
        {
            get { return string.IsNullOrEmpty(FormattedName) ? Name : FormattedName; }
        }

        /// <summary>
        /// Copies only appearance and visibility, like TimeLine.ApplyStyle.
        /// </summary>
        public void ApplyStyle(PieData data)
        {
            Color = data.Color;
            Visible = data.Visible;
        }

        public PieData Clone(PieChart newparent)
        {
            PieData pd = new PieData();
            pd.Parent = newparent;
            pd.Reference = Reference;
            pd.Name = Name;
            pd.FormattedName = FormattedName;
            pd.ArrayIndex = ArrayIndex;
            pd.Color = Color;
            pd.Value = Value;
            pd.Visible = Visible;
            pd.UnitConversion = UnitConversion;
            return pd;
        }
    }
}
