/*
 * Checks that bar, pie and table charts pick up engine values once they are registered as
 * listeners. Each tab gets its variables through its add command and then calls RegisterListeners.
 * After the values are set, a single PollListenerValues call must deliver SRT 12.5 to the bar row,
 * SRT and HRT (12.5 and 0.25, in that order) to the pie slices, and HRT 0.25 to the table row.
 */
using System.Collections.Generic;
using System.Linq;
using Sumo.Engine;
using Sumo.GUI.Charts.Barcharts;
using Sumo.GUI.Charts.Barcharts.Commands;
using Sumo.GUI.Charts.Piecharts;
using Sumo.GUI.Charts.Piecharts.Commands;
using Sumo.GUI.Charts.Tables;
using Sumo.GUI.Charts.Tables.Commands;
using Sumo.Support.EventArguments;
using System.Windows.Forms;
using Xunit;

namespace Sumo.Tests.Charts
{
    // The program\'s singletons (undo manager, variables pool, palettes) are shared, so these run one at a time.
    [Collection("Sumo program")]
    public class ListenerTests
    {
        [Fact]
        public void BarPieAndTableChartsTakeTheEngineValueOfTheirVariables()
        {
            using (ChartProject cp = new ChartProject("SRT", "HRT"))
            using (Panel host = new Panel())
            {
                BarChartTab bar = new BarChartTab(cp.Project.PlantSetup.Plant, cp.Environment.Engine);
                new CommandAddBarChartParameters(cp.Project, bar.Chart, new List<VariableItem> { cp.Variable("SRT") }).Execute();
                PieChartTab pie = new PieChartTab(cp.Project);
                new CommandAddPieChartParameters(cp.Project, pie.Chart, new List<VariableItem> { cp.Variable("SRT"), cp.Variable("HRT") }).Execute();
                TableTab table = new TableTab(cp.Project.PlantSetup.Plant, cp.Environment.Engine);
                host.Controls.Add(table);
                new CommandAddTableParameters(cp.Project, table, new VariableItemsArgs(new List<VariableItem> { cp.Variable("HRT") })).Execute();
                bar.RegisterListeners();
                pie.RegisterListeners();
                table.RegisterListeners();

                // The two variables get distinct values, so each assert shows which variable a
                // chart took its number from.
                cp.Set("SRT", 12.5);
                cp.Set("HRT", 0.25);
                cp.Environment.Engine.PollListenerValues();

                Assert.Equal(12.5, bar.Chart.Chart.Rows.Single().Cells.Values.Single());
                Assert.Equal(new[] { 12.5, 0.25 }, pie.Chart.Chart.Data.Select(d => d.Value).ToArray());
                Assert.Equal(0.25, table.Chart.Rows.Single().Cells.Values.Single().Value);
                // All three Redraw flags must be true, which shows the poll also marks each chart
                // for repaint rather than only updating its data.
                Assert.True(bar.Chart.Redraw && pie.Chart.Redraw && table.Chart.Redraw);
            }
        }
    }
}
