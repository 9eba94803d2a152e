/*
 * Tests the output setup panel on a ChartProject. Join creates and wires the panel, tab commands
 * are built and executed directly, and private menu handlers are reached by reflection. The first
 * test adds one tab of each of six kinds and fills each with the SRT and HRT variables. It then
 * clones every tab and renames and deletes one, checking after each step that the scenario's
 * output list and the tab control hold the same tabs in the same order. The second test pastes
 * measured data through the import dialog into a time chart and into a table, checking how values,
 * blank cells and unknown symbols are taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Sumo.GUI.Basic.Panels;
using Sumo.GUI.Basic.TableViews.OutputDescriptors;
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
using Sumo.GUI.Charts.Timecharts.CustomCharts;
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
        /// <summary>
        /// The panel is set on the environment before Init, and its project is assigned after Init,
        /// with no second Init argument.
        /// </summary>
        private static Monitor Join(ChartProject cp)
        {
            Monitor monitor = new Monitor();
            cp.Environment.OutputSetup = monitor;
            monitor.Init(cp.Environment.WorkingTable, null, cp.Environment.Engine);
            monitor.Project = cp.Project;
            return monitor;
        }

        /// <summary>
        /// Calls a private event handler with the panel as sender and empty event arguments.
        /// </summary>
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
                // The scenario's output list that the tab commands keep in step with the tab
                // control.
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
                // tabs and drops line up by index: drops[i] fills tabs[i] right after the add has
                // made it the selected tab.
                OutputTab[] tabs = { table, time, xy, pie, bar, sankey };
                // each is dropped on while shown, right after its add selects it
                Action[] drops =
                {
                    () => new CommandAddTableParameters(cp.Project, table, new VariableItemsArgs(vars)).Execute(),
                    () => new CommandAddTimeChartParameters(cp.Project, time.Chart, vars).Execute(),
                    () =>
                    {
                        // The XY chart takes its first variable (SRT) through its own drop
                        // handler, which the clone check shows becomes the X axis; HRT is then
                        // added as a plotted line.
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
                // Six tabs in add order, in both the tab control and the output list; the last one
                // added stays selected.
                Assert.Equal(tabs, tc.TabPages.Cast<OutputTab>());
                Assert.Equal(tabs, outputs);
                Assert.Same(sankey, tc.SelectedTab);

                // clones carry the dropped variables and come after the tabs
                var clones = new List<OutputTab>();
                foreach (OutputTab tab in tabs)
                {
                    // A clone is selected when added, which is how it is read back; clones go
                    // after all originals, giving 12 outputs.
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
                // The bar clone is compared by the row keys of its source, not by fixed names.
                Assert.Equal(bar.Chart.Rows.Keys, ((BarChartTab)clones[4]).Chart.Rows.Keys);
                Assert.Equal("HRT", ((SankeyTab)clones[5]).Chart.SankeySymbol);

                var rename = new CommandRenameOutputTab(cp.Project, time, tc, "Flows");
                rename.Execute();
                Assert.Equal("Flows", time.Text);
                // Undo restores the earlier title; only the difference from "Flows" is checked.
                rename.Undo();
                Assert.NotEqual("Flows", time.Text);
                rename.Redo();
                Assert.Equal("Flows", time.Text);

                var delete = new CommandDeleteOutputTab(cp.Project, pie, tc);
                delete.Execute();
                Assert.DoesNotContain(pie, outputs);
                Assert.DoesNotContain(pie, tc.TabPages.Cast<OutputTab>());
                // Undo puts the deleted tab back at the end of the output list, not at its old
                // index, and selects it. Redo then leaves 11 outputs, still in the tab control's
                // order.
                delete.Undo();
                Assert.Same(pie, outputs.Last());
                Assert.Same(pie, tc.SelectedTab);
                delete.Redo();
                Assert.Equal(11, outputs.Count);
                Assert.Equal(outputs, tc.TabPages.Cast<OutputTab>());

            }
        }

        /// <summary>
        /// Runs one of the panel's menu handlers that opens a dialog, and answers the dialog as a
        /// user would: pastes the clipboard into it and presses OK.
        /// </summary>
        private static void AnswerDialog(Monitor monitor, string handler, string clipboard)
        {
            // WinForms clipboard calls need an STA thread, and SetText rejects null or empty text.
            Clipboard.SetText(clipboard);
            // The dialog's paste button reads the clipboard just set, and OK applies the import to
            // the selected tab.
            JobsProgram.AnswerDialog(() => Invoke(monitor, handler), dialog =>
            {
                ((Button)dialog.Controls.Find("bt_paste", true).Single()).PerformClick();
                ((Button)dialog.Controls.Find("bt_ok", true).Single()).PerformClick();
            });
        }

        [Fact]
        public void MeasuredDataIsImportedIntoATimeChartAndATable()
        {
            using (ChartProject cp = new ChartProject("SRT"))
            using (Form window = new Form())
            {
                Monitor monitor = Join(cp);
                window.Controls.Add(monitor);
                window.Show();
                DyPanelTC tc = monitor.GetChartTabs();
                var time = new TimeChartTab(cp.Project, 10);
                var table = new TableTab(cp.Project.PlantSetup.Plant, cp.Environment.Engine);
                new CommandAddOutputTab(cp.Project, time, tc).Execute();
                new CommandAddOutputTab(cp.Project, table, tc).Execute();
                var srt = VariableItem.Create(cp.Environment.Engine, cp.Project.PlantSetup.Plant, "Sumo__Plant__SRT");
                // The table already has an SRT row before the import, so the import has a known
                // symbol to match.
                new CommandAddTableParameters(cp.Project, table, new VariableItemsArgs(new List<VariableItem> { srt })).Execute();

                // a time series pasted into the import window becomes a measured line
                tc.SelectTab(0);
                // The pasted text has a header naming the line, a blank line, and three rows, one
                // of them with a non-numeric value. The first and last points of the resulting
                // line carry 1.5 (time 0) and 2.5 (time 3).
                AnswerDialog(monitor, "importMenuItem_Click", "time\tSRT_lab\n\n0\t1.5\n2\tx\n3\t2.5\n");
                TimeLine line = time.Chart.Chart.TimeLines.Single();
                Assert.Equal("SRT_lab", line.Name);
                Assert.Equal(new[] { 1.5, 2.5 }, new[] { line.Points.start.value.Y, line.Points.end.value.Y });

                // a table of values by symbol becomes measured columns: a known row takes its values,
                // an unknown symbol gets a measured row, an empty cell stays empty
                tc.SelectTab(1);
                // The header gives the symbol column, two day columns and a unit column. SRT
                // matches the existing row and takes 10 and 11. TSS is unknown and becomes a
                // second, measured row with 3 and an empty cell, and its unit is taken from the
                // last column.
                AnswerDialog(monitor, "importMenuItem_Click", "symbol\tDay 1\tDay 2\tunit\nSRT\t10\t11\td\nTSS\t3\t\tmg/L\n");
                // The two new columns are appended at the end, their titles suffixed with "
                // (Measured)".
                Assert.Equal(new[] { "Day 1 (Measured)", "Day 2 (Measured)" }, table.Chart.Columns.Skip(table.Chart.Columns.Count - 2).Select(c => c.Title));
                var day1 = table.Chart.Columns[table.Chart.Columns.Count - 2];
                var day2 = table.Chart.Columns.Last();
                Assert.Equal(2, table.Chart.Rows.Count);
                OutputRow measured = table.Chart.Rows[1];
                Assert.Equal(new[] { 10.0, 11.0 }, new[] { table.Chart.Rows[0].Cells[day1].Value, table.Chart.Rows[0].Cells[day2].Value });
                Assert.Equal(3.0, measured.Cells[day1].Value);
                Assert.Equal(CType_e.REAL, measured.Cells[day1].Type);
                // The empty cell is not a real value; its type is left at NumOfTypes.
                Assert.Equal(CType_e.NumOfTypes, measured.Cells[day2].Type);
                Assert.Equal("mg/L", measured.CurrentUnit);
            }
        }
    }
}
