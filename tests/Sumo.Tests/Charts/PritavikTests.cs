/*
 * Drives the PRITAVIK plugin through its private import and clear steps on a plant with one tank.
 * Call reaches the private methods in the order an import runs them: read the input file, read the
 * output file, then upgrade each chart. The test then checks three results: the measured input
 * value replaces the tank parameter, the output values add a measured time line and a table
 * column, and clearing removes all three. Before clearing, the test builds fresh input setups and
 * a main form, because the clear handler refreshes them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Sumo.Engine;
using Sumo.GUI.Charts.Tables;
using Sumo.GUI.Charts.Tables.Commands;
using Sumo.GUI.Charts.Timecharts;
using Sumo.GUI.Charts.Timecharts.CustomCharts;
using Sumo.GUI.Main;
using Sumo.GUI.Panels.InputConfiguration;
using Sumo.Logic.Models;
using Sumo.Logic.Plants;
using Sumo.Logic.Plants.Commands;
using Sumo.Plugins.PRITAVIK;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Xunit;

namespace Sumo.Tests.Charts
{
    /// <summary>
    /// xUnit never runs this class in parallel with other classes in the same named collection.
    /// </summary>
    [Collection("Sumo program")]
    public class PritavikTests
    {
        /// <summary>
        /// Looks up a non-public instance method by name and invokes it. A renamed method makes
        /// GetMethod return null, so the call fails with NullReferenceException. Overloads with
        /// that name make it throw AmbiguousMatchException. Any exception thrown inside the method
        /// arrives wrapped in TargetInvocationException.
        /// </summary>
        private static object Call(PRITAVIKMain plugin, string method, params object[] args)
        {
            return typeof(PRITAVIKMain).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugin, args);
        }

        [Fact]
        public void ImportsAnInputAndAnOutputTsvIntoParametersAndChartsAndClearsThemAgain()
        {
            // Both using blocks release the project and the host panel even when an assertion
            // fails.
            using (ChartProject cp = new ChartProject("Tank__V", "Tank__SRT"))
            using (Panel host = new Panel())
            {
                WorkingTable plant = cp.Project.PlantSetup.Plant;
                plant.GlobalModel = new Model { Name = "ASM" };
                ProcUnit tank = new ProcUnit();
                tank.Shared.MultiPU = new MultiProcessUnit { CompName = "Tank" };
                tank.Name = "Tank";
                tank.Identifier = plant.NextPID;
                tank.Parameters = new ParameterCollection("unitparameters", "@FILE_UNIT_");
                // Value and DefaultValue both start at 1000. So the check for 1000 after clearing
                // shows that the imported 250 was reset, not left in place.
                Parameter volume = new Parameter { Key = "V", Symbol = "V", Unit = "m3", Value = "1000", DefaultValue = "1000", SumoName = "Sumo__Plant__Tank__V" };
                volume.SumoSymbol = null;
                volume.Collection = tank.Parameters;
                tank.Parameters.Add(volume);
                new AddUnitCommand(cp.Project, plant, tank).Execute();

                TimeChartTab timechart = new TimeChartTab(cp.Project, 10);
                // Kept in srt so that later checks can tell the simulated line from the measured
                // one the import adds.
                TimeLine srt = timechart.Chart.AddSimulatedParameter(VariableItem.Create(null, plant, "Sumo__Plant__Tank__SRT"), -1);
                TableTab table = new TableTab(plant, cp.Environment.Engine);
                host.Controls.Add(table);
                new CommandAddTableParameters(cp.Project, table, new VariableItemsArgs(new List<VariableItem> { VariableItem.Create(null, plant, "Sumo__Plant__Tank__SRT") })).Execute();
                // Column count before the import; the import should add one column, and clearing
                // should bring the count back to this number.
                int tablecolumns = table.Chart.Columns.Count;

                string scenario = Path.Combine(cp.Folder, "scenario");
                Directory.CreateDirectory(scenario);
                // Row 1 headers (unit..parameter), row 2 units; a time that is no number marks the
                // steady-state row, numeric times are samples.
                File.WriteAllText(Path.Combine(scenario, "input1.tsv"), "Time\tTank..V\n-\tm3\nsteady\t250\n");
                // One steady row (7) and two numeric samples at times 1 and 2. The test expects
                // these to give a measured line with 2 points and a table cell holding 7.
                File.WriteAllText(Path.Combine(scenario, "output1.tsv"), "Time\tTank..SRT\n-\td\nsteady\t7\n1\t5\n2\t6\n");

                PRITAVIKMain plugin = new PRITAVIKMain();
                // Init binds the plugin to the project; the private reads below run only after it.
                plugin.Init(cp.Project);
                // What Import does with the chosen scenario folder.
                Call(plugin, "ReadInputFile", Path.Combine(scenario, "input1.tsv"));
                Call(plugin, "ReadOutputFile", Path.Combine(scenario, "output1.tsv"));
                Call(plugin, "UpgradeChart", timechart);
                Call(plugin, "UpgradeChart", table);

                Assert.Equal("250", volume.Value);
                TimeLine measured = timechart.Chart.Chart.TimeLines.Single(t => t != srt);
                Assert.Equal("Measured " + srt.FormattedName, measured.Name);
                Assert.Equal(2, measured.Points.Count);
                Assert.Equal(tablecolumns + 1, table.Chart.Columns.Count);
                Assert.Equal(7.0, table.Chart.Rows.Single().Cells[table.Chart.Columns.Last()].Value);

                // Clear imported values, which also refreshes the input panels and the main form.
                cp.Environment.InputConstants = new InputConstantsSetup();
                cp.Environment.InputConstants.Init(plant, cp.Environment.Engine);
                cp.Environment.InputSetup = new InputDynamicSetup();
                cp.Environment.InputSetup.Init(plant, cp.Environment.Engine);
                // The main form is only refreshed: its Form part is built, its own setup (panels,
                // engine, licence) is not.
                MainForm mainform = (MainForm)FormatterServices.GetUninitializedObject(typeof(MainForm));
                typeof(Form).GetConstructor(Type.EmptyTypes).Invoke(mainform, null);
                typeof(PRITAVIKMain).GetField("_mainform", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(plugin, mainform);
                // A click handler called directly with a null sender and empty event args.
                Call(plugin, "mi_clear_Click", null, EventArgs.Empty);

                Assert.Equal("1000", volume.Value);
                // Same, not Equal: the simulated line must be the very instance created before the
                // import, not a rebuilt copy.
                Assert.Same(srt, timechart.Chart.Chart.TimeLines.Single());
                Assert.Equal(tablecolumns, table.Chart.Columns.Count);
            }
        }
    }
}
