/*
 * Builds a plant with one plant-wide parameter Q in a "Flows" table and sets up an
 * InputConstantsSetup panel connected to a drawing board. The test checks that the panel lists the
 * plant's tables when nothing is selected on the board. It then checks that a value edited in the
 * parameter grid is written back to the parameter as text.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Sumo.GUI.Basic.Drawingboards;
using Sumo.GUI.Basic.TableViews;
using Sumo.GUI.Basic.TableViews.Interfaces;
using Sumo.GUI.Panels.InputConfiguration;
using Sumo.Logic.Models;
using Sumo.Logic.Plants;
using Sumo.Support.DataManipulation;
using Sumo.Tests.Charts;
using Sumo.Translation;
using Xunit;

namespace Sumo.Tests.Gui
{
    /// <summary>
    /// The input constants panel as MainForm creates and sets it up, with the shared drawing board.
    /// </summary>
    [Collection("Gui")]
    public class InputTablesTests
    {
        [Fact]
        public void InputConstantsListThePlantsTablesAndAValueTypedIntoTheTableGoesToTheParameter()
        {
            using (var p = new ChartProject("X"))
            using (var window = new Form())
            {
                WorkingTable table = p.Project.PlantSetup.Plant;
                // A global model is set on the table before the panel is initialised.
                table.GlobalModel = new Model { Name = "none" };
                var flow = new Parameter { Name = "Influent flow", Symbol = "Q", SumoSymbol = "Q", Key = "Q", DefaultValue = "100", Value = "100", Unit = "m3/d", Rule = "", Comment = "" };
                // Q is linked to its collection and to the "Flows" table before it is added; that
                // table object is what the list box is expected to show.
                flow.Collection = table.PlantParameters;
                flow.Table = table.PlantParameters.GetParameterTable("Flows", true);
                table.PlantParameters.Add(flow);

                var board = new BasicDrawingBoard { Dock = DockStyle.Fill, AllowBasicUnitSelect = false, AllowPopupPanels = false, AllowRectangleUnitSelect = true };
                p.Environment.DrawingBoard = board;
                // The environment gets a UnitExpander before the board and the panel are
                // initialised.
                p.Environment.UnitExpander = new UnitExpander();
                board.Init(table);
                var panel = new InputConstantsSetup { Dock = DockStyle.Fill, Project = p.Project };
                window.Controls.Add(panel);
                panel.Init(table, p.Environment.Engine);
                // Connecting the board after Init lets the panel follow the board's selection.
                panel.ConnectBDBToPanel(board);
                window.Show();

                // nothing selected on the board: the plant-wide tables are listed
                board.PlantView.Ev_SelectionChanged();
                var tables = (ListBox)panel.Controls.Find("lb_partable", true).Single();
                Assert.Equal(new[] { "Flows" }, tables.Items.Cast<object>().Select(o => o.ToString()));
                Assert.Same(flow.Table, ((ParameterTableEntry)tables.Items[0]).Table);

                // the user types 250 into the Q row
                var row = TableViewParameter.FromParameter(flow);
                row.Value = 250;
                var grid = panel.Controls.Find("stv_parameters", true).Single();
                typeof(InputConstantsSetup).GetMethod("stv_parameters_ValueChanged", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(panel, new object[] { grid, new EventArgsTableParameterArgs<ITableViewParameter>(row) });

                // The number 250 reaches the parameter as the string "250".
                Assert.Equal("250", flow.Value);
            }
        }
    }
}
