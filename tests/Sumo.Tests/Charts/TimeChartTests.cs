/*
 * Checks how time chart tabs behave in several cases. The axes dialog edits a copy of the chart,
 * and CommandCopyTimechartSettings copies that copy back onto the live chart and undoes it. A tab
 * reloaded from saved XML skips data for lines no longer listed. A clone keeps measured lines with
 * their points. X-axis window and fixed modes survive saving and zooming. Each test builds its own
 * tab in a disposable ChartProject and reaches dialog controls through the Field reflection
 * helper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Sumo.GUI.Charts.Timecharts;
using Sumo.GUI.Charts.Timecharts.Commands;
using Sumo.GUI.Charts.Timecharts.CustomCharts;
using Xunit;

namespace Sumo.Tests.Charts
{
    [Collection("Sumo program")]
    public class TimeChartTests
    {
        /// <summary>
        /// Reads a private instance field declared on the target's runtime type. GetField does not
        /// find private fields declared on a base class, so such a field returns null and GetValue
        /// throws. A field of another type makes the cast throw InvalidCastException.
        /// </summary>
        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        [Fact]
        public void AxesDialogEditsACloneWhichTheSettingsCommandAppliesAndUndoes()
        {
            using (ChartProject cp = new ChartProject())
            {
                TimeChartTab tab = new TimeChartTab(cp.Project, 10);
                TimeLine line = tab.Chart.AddSimulatedParameter(cp.Variable("SRT"), -1);
                AxesConfiguration dialog = new AxesConfiguration();

                // As a double click on the legend entry opens it: the lines page with that line.
                dialog.ApplyChart(tab.Chart.Chart, InitialPage.Lines, line);
                Field<TextBox>(dialog, "tb_yaxle").Text = "Sludge age";
                // Setting SelectedIndex from the enum value assumes the combo lists its items in
                // AutoMode order.
                Field<ComboBox>(dialog, "cb_autoxmax").SelectedIndex = (int)AutoMode.Window;
                Field<NumericUpDown>(dialog, "nud_linewidth").Value = 5;
                // Runs the OK handler directly instead of showing the dialog, which keeps the test
                // non-interactive.
                dialog.GetType().GetMethod("bt_ok_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, EventArgs.Empty });

                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                // The page opened by ApplyChart (index 2, the lines page) is still selected after
                // OK.
                Assert.Equal(2, Field<TabControl>(dialog, "tc_pages").SelectedIndex);
                // OK alone leaves the live chart untouched, because the dialog edited
                // ModifiedChart, not this chart.
                Assert.Equal("Value", tab.Chart.Chart.YAxle);
                // Source is the dialog's edited copy; target is the live chart, which Undo later
                // restores.
                CommandCopyTimechartSettings command = new CommandCopyTimechartSettings(cp.Project, dialog.ModifiedChart, tab.Chart.Chart);
                command.Execute();
                Assert.Equal("Sludge age", tab.Chart.Chart.YAxle);
                Assert.Equal(AutoMode.Window, tab.Chart.Chart.AutoXMax);
                Assert.Equal(5f, line.Line);
                command.Undo();
                Assert.Equal("Value", tab.Chart.Chart.YAxle);
                // 2 is the width the simulated line had before the dialog set it to 5.
                Assert.Equal(2f, line.Line);
            }
        }

        [Fact]
        public void PointsOfLinesTheChartNoLongerHasAreSkippedOnLoad()
        {
            using (ChartProject cp = new ChartProject())
            {
                TimeChartTab tab = new TimeChartTab(cp.Project, 10);
                TimeLine srt = tab.Chart.AddSimulatedParameter(cp.Variable("SRT"), -1);
                TimeLine hrt = tab.Chart.AddSimulatedParameter(cp.Variable("HRT"), -1);
                tab.Chart.Chart.AddDataPoint(srt, new PointD(1, 1));
                tab.Chart.Chart.AddDataPoint(hrt, new PointD(1, 2));
                // SRT gets one point and HRT gets two, so the reloaded HRT line can be checked for
                // exactly 2 points.
                tab.Chart.Chart.AddDataPoint(hrt, new PointD(2, 3));
                XmlNode node = ChartProject.Xml(sb => tab.ObjectXML(sb, ""));
                // The first line is gone from the saved settings, its points stay in the data file.
                XmlNode chart = node.FirstChild;
                // First throws if no child carries that name. A child without attributes, such as
                // a text node, would make n.Attributes null.
                chart.RemoveChild(chart.ChildNodes.Cast<XmlNode>().First(n => n.Attributes["name"].Value == "Sumo__Plant__SRT"));

                TimeChartTab read = new TimeChartTab(cp.Project, 10);
                read.FromXML(node);

                TimeLine line = read.Chart.Chart.TimeLines.Single();
                Assert.Equal("Sumo__Plant__HRT", line.Name);
                Assert.Equal(2, line.Points.Count);
                // The last point is the one added at (2, 3).
                Assert.Equal(3.0, line.Points.end.value.Y);
            }
        }

        [Fact]
        public void ACloneOfTheTabKeepsItsMeasuredLinesWithTheirPoints()
        {
            using (ChartProject cp = new ChartProject())
            {
                TimeChartTab tab = new TimeChartTab(cp.Project, 10);
                tab.Chart.AddSimulatedParameter(cp.Variable("SRT"), -1);
                TimeLine measured = new TimeLine { Name = "Measured SRT" };
                tab.Chart.AddMeasuredLine(measured);
                tab.Chart.Chart.AddDataPoint(measured, new PointD(1, 5));

                TimeChartTab clone = (TimeChartTab)tab.Clone();

                // The measured line is the only one expected to have no Reference; the simulated
                // SRT line carries one.
                TimeLine copy = clone.Chart.Chart.TimeLines.Single(l => l.Reference == null);
                Assert.Equal("Measured SRT", copy.Name);
                Assert.Equal(5.0, copy.Points.end.value.Y);
                // Two lines: the simulated SRT line and the measured copy.
                Assert.Equal(2, clone.Chart.Chart.TimeLines.Count);
            }
        }

        [Fact]
        public void WindowModeIsSavedAndZoomFixesTheXRange()
        {
            using (ChartProject cp = new ChartProject())
            {
                TimeChartTab tab = new TimeChartTab(cp.Project, 10);
                // A new tab starts in Growing mode; the test switches it to Window to show the
                // saved mode is read back.
                Assert.Equal(AutoMode.Growing, tab.Chart.Chart.AutoXMin);
                tab.Chart.Chart.AutoXMin = tab.Chart.Chart.AutoXMax = AutoMode.Window;
                tab.Chart.Chart.AutoXWindow = 3;

                TimeChartTab read = new TimeChartTab(cp.Project, 10);
                // Saves the tab to XML and loads it into a fresh tab, so both checks below read
                // restored values.
                read.FromXML(ChartProject.Xml(sb => tab.ObjectXML(sb, "")));
                Assert.Equal(AutoMode.Window, read.Chart.Chart.AutoXMax);
                Assert.Equal(3f, read.Chart.Chart.AutoXWindow);

                // A fixed (zoomed) X range is kept when autoscaling is switched on again.
                Sumo.GUI.Charts.Timecharts.TimeChart chart = read.Chart;
                chart.Chart.AutoXMin = chart.Chart.AutoXMax = AutoMode.Fixed;
                chart.Chart.MinX = 2;
                chart.Chart.MaxX = 4;
                // Switching autoscale back on must not replace the zoomed 2..4 range while both
                // ends are Fixed.
                chart.Chart.AutoScale = true;
                Assert.Equal(new[] { 2.0, 4.0 }, new[] { chart.Chart.MinX, chart.Chart.MaxX });
            }
        }
    }
}
