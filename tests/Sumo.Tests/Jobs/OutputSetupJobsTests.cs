using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Sumo.GUI.Basic.Panels;
using Sumo.GUI.Charts;
using Sumo.GUI.Charts.Barcharts;
using Sumo.GUI.Charts.Barcharts.Commands;
using Sumo.GUI.Charts.Piecharts;
using Sumo.GUI.Charts.Piecharts.Commands;
using Sumo.GUI.Charts.SankeyCharts;
using Sumo.GUI.Charts.Tables;
using Sumo.GUI.Charts.Tables.Commands;
using Sumo.GUI.Charts.Timecharts;
using Sumo.GUI.Charts.Timecharts.Commands;
using Sumo.GUI.Panels.OutputConfiguration;
using Sumo.GUI.Panels.OutputConfiguration.Commands;
using Sumo.Engine;
using Sumo.Logic.Plants;
using Sumo.Support.EventArguments;
using Sumo.Tests.Charts;
using Xunit;

namespace Sumo.Tests.Jobs
{
    /// <summary>
    /// The output setup panel (Monitor) joined to a project as MainForm joins it, its tab commands run
    /// through their own Execute/Undo/Redo (UndoManager would ask the licence).
    /// </summary>
    [Collection("Sumo program")]
    public class OutputSetupJobsTests
    {
        private static Monitor Join(ChartProject cp)
        {
            Monitor monitor = new Monitor();
            cp.Environment.OutputSetup = monitor;
            monitor.Init(cp.Environment.WorkingTable, null, cp.Environment.Engine);
            monitor.Project = cp.Project;
            return monitor;
        }

        private static void Invoke(Monitor monitor, string handler)
        {
            typeof(Monitor).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(monitor, new object[] { monitor, EventArgs.Empty });
        }

        [Fact]
        public void EachTabTypeIsAddedFilledClonedRenamedAndDeletedWithUndoAndRedo()
        {
            using (ChartProject cp = new ChartProject("SRT", "HRT"))
            using (Form window = new Form())
            {
                Monitor monitor = Join(cp);
                window.Controls.Add(monitor);
                DyPanelTC tc = monitor.GetChartTabs();
                var outputs = cp.Project.CurrentScenario.ResultsData.Outputs;
                // as the variable tree hands them on, resolved in the loaded model
                var vars = new[] { "SRT", "HRT" }.Select(v => VariableItem.Create(cp.Environment.Engine, cp.Project.PlantSetup.Plant, "Sumo__Plant__" + v)).ToList();

                // the tabs the six add buttons create, each filled by the command its drop runs
                var table = new TableTab(cp.Project.PlantSetup.Plant, cp.Environment.Engine);
                var time = new TimeChartTab(cp.Project, 10);
                var xy = new XYChartTab(cp.Project, 10);
                var pie = new PieChartTab(cp.Project);
                var bar = new BarChartTab(cp.Project.PlantSetup.Plant, cp.Environment.Engine);
                var sankey = new SankeyTab(cp.Project);
                OutputTab[] tabs = { table, time, xy, pie, bar, sankey };
                // each is dropped on while shown, right after its add selects it
                Action[] drops =
                {
                    () => new CommandAddTableParameters(cp.Project, table, new VariableItemsArgs(vars)).Execute(),
                    () => new CommandAddTimeChartParameters(cp.Project, time.Chart, vars).Execute(),
                    () =>
                    {
                        xy.ExecuteDrop(new DragEventArgs(new DataObject(new VariableItemsArgs(vars.Take(1).ToList())), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move));
                        new CommandAddTimeChartParameters(cp.Project, xy.Chart, vars.Skip(1).ToList()).Execute();
                    },
                    () => new CommandAddPieChartParameters(cp.Project, pie.Chart, vars).Execute(),
                    () => new CommandAddBarChartParameters(cp.Project, bar.Chart, vars).Execute(),
                    () => sankey.ExecuteDrop(new DragEventArgs(new DataObject(new VariableItemsArgs(vars.Skip(1).ToList())), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move)),
                };
                for (int i = 0; i < tabs.Length; i++)
                {
                    new CommandAddOutputTab(cp.Project, tabs[i], tc).Execute();
                    Assert.Same(tabs[i], tc.SelectedTab);
                    drops[i]();
                }
                Assert.Equal(tabs, tc.TabPages.Cast<OutputTab>());
                Assert.Equal(tabs, outputs);
                Assert.Same(sankey, tc.SelectedTab);

                // clones carry the dropped variables and come after the tabs
                var clones = new List<OutputTab>();
                foreach (OutputTab tab in tabs)
                {
                    var clone = new CommandCloneOutputTab(cp.Project, tab, tc);
                    clone.Execute();
                    clones.Add((OutputTab)tc.SelectedTab);
                }
                Assert.Equal(tabs.Concat(clones), outputs);
                Assert.All(clones, c => Assert.DoesNotContain(c, tabs));
                Assert.Equal(new[] { "Sumo__Plant__SRT", "Sumo__Plant__HRT" }, ((TableTab)clones[0]).Chart.Rows.Select(r => r.Variable.FullName));
                Assert.Equal(new[] { "Sumo__Plant__SRT", "Sumo__Plant__HRT" }, ((TimeChartTab)clones[1]).Chart.Chart.TimeLines.Select(l => l.Name));
                Assert.Equal("Sumo__Plant__SRT", ((XYChartTab)clones[2]).Chart.SumoNameXAxle.FullName);
                Assert.Equal(new[] { "Sumo__Plant__SRT", "Sumo__Plant__HRT" }, ((PieChartTab)clones[3]).Chart.Chart.Data.Select(d => d.Name));
                Assert.Equal(bar.Chart.Rows.Keys, ((BarChartTab)clones[4]).Chart.Rows.Keys);
                Assert.Equal("HRT", ((SankeyTab)clones[5]).Chart.SankeySymbol);

                var rename = new CommandRenameOutputTab(cp.Project, time, tc, "Flows");
                rename.Execute();
                Assert.Equal("Flows", time.Text);
                rename.Undo();
                Assert.NotEqual("Flows", time.Text);
                rename.Redo();
                Assert.Equal("Flows", time.Text);

                var delete = new CommandDeleteOutputTab(cp.Project, pie, tc);
                delete.Execute();
                Assert.DoesNotContain(pie, outputs);
                Assert.DoesNotContain(pie, tc.TabPages.Cast<OutputTab>());
                delete.Undo();
                Assert.Same(pie, outputs.Last());
                Assert.Same(pie, tc.SelectedTab);
                delete.Redo();
                Assert.Equal(11, outputs.Count);
                Assert.Equal(outputs, tc.TabPages.Cast<OutputTab>());

            }
        }
    }
}
