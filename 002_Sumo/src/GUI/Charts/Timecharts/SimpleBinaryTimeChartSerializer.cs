using System.IO;
using Sumo.GUI.Charts.Timecharts.CustomCharts;
using Sumo.Logic.Projects.V1;

namespace Sumo.GUI.Charts.Timecharts
{
    /// <summary>
    /// Writes the points of every line of a time chart into a binary file: the line count, then
    /// per line its name, point count and the (x, y) pairs as doubles. Loading adds the points to
    /// the chart's line of the same name; lines the chart no longer has are skipped.
    /// </summary>
    class SimpleBinaryTimeChartSerializer : ITimeChartSerializer
    {
        void ITimeChartSerializer.Save(CustomCharts.TimeChart chart, BasicProject project, string filename)
        {
            using (BinaryWriter bw = new BinaryWriter(File.Create(filename)))
            {
                bw.Write(chart.TimeLines.Count);
                foreach (TimeLine tl in chart.TimeLines)
                {
                    bw.Write(tl.Name ?? "");
                    // Count is read first, so points added while writing are left out.
                    int n = tl.Points.Count;
                    bw.Write(n);
                    PointDListNode node = tl.Points.start;
                    for (int i = 0; i < n && node != null; i++, node = node.next)
                    {
                        bw.Write(node.value.X);
                        bw.Write(node.value.Y);
                    }
                }
            }
        }

        void ITimeChartSerializer.Load(CustomCharts.TimeChart chart, BasicProject project, string filename)
        {
            // A chart saved without points has no data file yet.
            if (!File.Exists(filename))
                return;

            using (BinaryReader br = new BinaryReader(File.OpenRead(filename)))
            {
                int lines = br.ReadInt32();
                for (int l = 0; l < lines; l++)
                {
                    TimeLine tl = chart.FindTimelineByName(br.ReadString());
                    int n = br.ReadInt32();
                    for (int i = 0; i < n; i++)
                    {
                        PointD p = new PointD(br.ReadDouble(), br.ReadDouble());
                        if (tl != null)
                            chart.AddDataPoint(tl, p);
                    }
                }
            }
            chart.Fast = false;
        }
    }
}
