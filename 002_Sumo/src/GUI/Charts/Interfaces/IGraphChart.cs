using System.Windows.Forms;
using System.IO;
using System.Drawing;

namespace Sumo.GUI.Charts.Interfaces
{
    using Sumo.GUI.Charts.Timecharts.CustomCharts;

    interface IGraphChart
    {
        float Width { get; set; }
        float Height { get; set; }
        Font Font { get; set; }
        Color ForeColor { get; set; }
        Color BackColor { get; set; }
        bool AutoScale { get; set; }

        /// <summary>
        /// Coordinates are local to the chart, before any rotation.
        /// </summary>
        void Paint(System.Drawing.Graphics gr, float X0, float Y0); // will be in local coordinates, not worrying if and when rotated
        void Legend(System.Drawing.Graphics gr, float X0, float Y0);
        SizeF LegendSize(System.Drawing.Graphics gr);
        string RCode(); // produces script as string, filenames as need be 
        void SaveToFile(string filename);
        void LoadFromStream(StreamReader sr);
        string Pointing(float x, float y);
    }
}
