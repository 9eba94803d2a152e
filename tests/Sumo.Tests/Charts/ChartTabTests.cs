/*
 * Round-trip tests for the chart tabs. Each test builds a tab inside a ChartProject and fills it
 * through a command, a drop or direct calls. It then writes the tab with ObjectXML, reads that XML
 * into a fresh tab with FromXML and compares the two. The tests also pin the root element name for
 * each kind of tab. The Sankey test first paints onto an off-screen bitmap and checks the pipe
 * flow drawn from the engine value.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Sumo.Engine;
using Sumo.GUI.Charts.Barcharts;
using Sumo.GUI.Charts.Barcharts.Commands;
using Sumo.GUI.Charts.Piecharts;
using Sumo.GUI.Charts.Piecharts.Commands;
using Sumo.GUI.Charts.SankeyCharts;
using Sumo.Logic.Plants;
using Sumo.GUI.Charts.Tables;
using Sumo.GUI.Charts.Tables.Commands;
using Sumo.GUI.Charts.Timecharts;
using Sumo.GUI.Charts.Timecharts.Commands;
using Sumo.GUI.Charts.Timecharts.CustomCharts;
using Sumo.Support.EventArguments;
using Xunit;

namespace Sumo.Tests.Charts
{
    // The program\'s singletons (undo manager, variables pool, palettes) are shared, so these run one at a time.
    [Collection("Sumo program")]
    public class ChartTabTests
    {
        [Fact]
        public void TimeChartTabWithLinesAndPointsIsWrittenAndReadBack()
        {
            using (ChartProject cp = new ChartProject())
            {
                TimeChartTab tab = new TimeChartTab(cp.Project, 10);
                tab.Text = "Flows";
                // The read line is expected as Sumo__Plant__SRT, so the variable passed here is
                // the plant's SRT under that full name.
                TimeLine srt = tab.Chart.AddSimulatedParameter(cp.Variable("SRT"), -1);
                srt.Color = Color.FromArgb(255, 10, 20, 30);
                // Two points make start and end differ, so the last assert checks both ends of the
                // point list: (1, 2.5) and (2, 3.5).
                tab.Chart.Chart.AddDataPoint(srt, new PointD(1, 2.5));
                tab.Chart.Chart.AddDataPoint(srt, new PointD(2, 3.5));
                // Set here so the read-back assert can show that the split value travels through
                // the XML.
                tab.Chart.Chart.SplitX = 4;

                // ChartProject.Xml runs the writer callback and returns the written root node,
                // which the read tab then parses.
                XmlNode node = ChartProject.Xml(sb => tab.ObjectXML(sb, ""));
                TimeChartTab read = new TimeChartTab(cp.Project, 10);
                read.FromXML(node);

                Assert.Equal("timecharttab", node.Name);
                Assert.Equal("Flows", read.Text);
                Assert.Equal(4, read.Chart.Chart.SplitX);
                TimeLine line = read.Chart.Chart.TimeLines.Single();
                Assert.Equal("Sumo__Plant__SRT", line.Name);
                Assert.Equal(Color.FromArgb(255, 10, 20, 30), line.Color);
                // Compared as one flat array in the order start X, start Y, end X, end Y.
                Assert.Equal(new[] { 1.0, 2.5, 2.0, 3.5 }, new[] { line.Points.start.value.X, line.Points.start.value.Y, line.Points.end.value.X, line.Points.end.value.Y });
            }
        }
    
        [Fact]
        public void XYChartTabTakesItsXVariableFromTheFirstDropAndReadsBackBoth()
        {
            using (ChartProject cp = new ChartProject())
            {
                XYChartTab tab = new XYChartTab(cp.Project, 10);
                // The X variable comes from the drop path. Per the test's name, the first dropped
                // variable becomes the X axis.
                DataObject data = new DataObject(new VariableItemsArgs(new List<VariableItem> { cp.Variable("SRT") }));
                tab.ExecuteDrop(new DragEventArgs(data, 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move));
                // HRT is added by command after the drop, so after reading back, SRT is the X axis
                // and HRT is the only time line.
                new CommandAddTimeChartParameters(cp.Project, tab.Chart, new List<VariableItem> { cp.Variable("HRT") }).Execute();

                XmlNode node = ChartProject.Xml(sb => tab.ObjectXML(sb, ""));
                XYChartTab read = new XYChartTab(cp.Project, 10);
                read.FromXML(node);

                Assert.Equal("xycharttab", node.Name);
                Assert.Equal("Sumo__Plant__SRT", read.Chart.SumoNameXAxle.FullName);
                Assert.Equal(new[] { "Sumo__Plant__HRT" }, read.Chart.Chart.TimeLines.Select(t => t.Name).ToArray());
            }
        }

        [Fact]
        public void TableTabRowsAreWrittenAndReadBack()
        {
            using (ChartProject cp = new ChartProject("SRT", "HRT"))
            using (Panel host = new Panel())
            {
                TableTab tab = new TableTab(cp.Project.PlantSetup.Plant, cp.Environment.Engine);
                host.Controls.Add(tab);
                // The rows are added in the order SRT, then HRT, and the read-back must keep that
                // order.
                new CommandAddTableParameters(cp.Project, tab, new VariableItemsArgs(new List<VariableItem> { cp.Variable("SRT"), cp.Variable("HRT") })).Execute();

                XmlNode node = ChartProject.Xml(sb => tab.ObjectXML(sb, ""));
                TableTab read = new TableTab(cp.Project.PlantSetup.Plant, cp.Environment.Engine);
                read.FromXML(node);

                Assert.Equal("tabletab", node.Name);
                Assert.Equal(new[] { "Sumo__Plant__SRT", "Sumo__Plant__HRT" }, read.Chart.Rows.Select(r => r.Variable.FullName).ToArray());
            }
        }

        [Fact]
        public void BarChartTabColumnsAndRowsAreWrittenAndReadBack()
        {
            using (ChartProject cp = new ChartProject())
            {
                BarChartTab tab = new BarChartTab(cp.Project.PlantSetup.Plant, cp.Environment.Engine);
                new CommandAddBarChartParameters(cp.Project, tab.Chart, new List<VariableItem> { cp.Variable("SRT") }).Execute();

                XmlNode node = ChartProject.Xml(sb => tab.ObjectXML(sb, ""));
                BarChartTab read = new BarChartTab(cp.Project.PlantSetup.Plant, cp.Environment.Engine);
                read.FromXML(node);

                Assert.Equal("barcharttab", node.Name);
                // Keys are compared as arrays, so both the set and the order of columns and rows
                // must survive the round trip.
                Assert.Equal(tab.Chart.Columns.Keys.ToArray(), read.Chart.Columns.Keys.ToArray());
                Assert.Equal(tab.Chart.Rows.Keys.ToArray(), read.Chart.Rows.Keys.ToArray());
                // Guards against both row collections being empty, in which case the equality
                // above would pass trivially.
                Assert.NotEmpty(read.Chart.Rows);
            }
        }

        [Fact]
        public void PieChartTabSlicesAreWrittenAndReadBack()
        {
            using (ChartProject cp = new ChartProject())
            {
                PieChartTab tab = new PieChartTab(cp.Project);
                new CommandAddPieChartParameters(cp.Project, tab.Chart, new List<VariableItem> { cp.Variable("SRT"), cp.Variable("HRT") }).Execute();
                // Index 1 is the HRT slice. Giving it a value lets the read-back show that slice
                // values are stored along with their names.
                tab.Chart.Chart.Data[1].Value = 4.5;

                XmlNode node = ChartProject.Xml(sb => tab.ObjectXML(sb, ""));
                PieChartTab read = new PieChartTab(cp.Project);
                read.FromXML(node);

                Assert.Equal("piecharttab", node.Name);
                Assert.Equal(new[] { "Sumo__Plant__SRT", "Sumo__Plant__HRT" }, read.Chart.Chart.Data.Select(d => d.Name).ToArray());
                Assert.Equal(4.5, read.Chart.Chart.Data[1].Value);
            }
        }

        [Fact]
        public void SankeyTabTakesItsSymbolFromTheDroppedVariableDrawsThePipeFlowAndReadsBack()
        {
            using (ChartProject cp = new ChartProject("Pipe3__Q"))
            using (Bitmap image = new Bitmap(300, 300))
            using (Graphics g = Graphics.FromImage(image))
            {
                // The two numbers match the loop helper in the plugin tests, where the second one
                // is the output count. A then has one output and B none, so Connect joins A's
                // output to B.
                ProcUnit a = cp.AddUnit("A", 0, 1);
                ProcUnit b = cp.AddUnit("B", 1, 0);
                Pipe pipe = cp.Connect(a, b);
                // The port whose direction the unit's arrow takes, which the palette sets.
                a.SankeyPort = a.Connectors[0];
                b.SankeyPort = b.Connectors[0];
                // The flow variable below is addressed by this pipe name, so the test stops here
                // if the pipe is named otherwise.
                Assert.Equal("Pipe3", pipe.Name);
                SankeyTab tab = new SankeyTab(cp.Project);
                VariableItem flow = VariableItem.Create(cp.Environment.Engine, cp.Project.PlantSetup.Plant, "Sumo__Plant__Pipe3__Q");
                // The dropped flow variable is what gives the chart its SankeySymbol and MUnit,
                // which are checked on the read-back tab.
                tab.ExecuteDrop(new DragEventArgs(new DataObject(new VariableItemsArgs(new List<VariableItem> { flow })), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move));
                // The value is set after the drop and before painting, so the paint sees 40.
                cp.Set("Pipe3__Q", 40);

                tab.Chart.paintUnitsAndPipes(g);

                // PipeData is checked only after the paint call, holding the engine value of 40
                // for the created pipe.
                Assert.Equal(40.0, tab.Chart.PipeData[pipe].NativeValue);
                XmlNode node = ChartProject.Xml(sb => tab.ObjectXML(sb, ""));
                SankeyTab read = new SankeyTab(cp.Project);
                read.FromXML(node);
                Assert.Equal("sankeytab", node.Name);
                Assert.Equal("Q", read.Chart.SankeySymbol);
                Assert.Equal("d", read.Chart.MUnit);
            }
        }
    }
}
