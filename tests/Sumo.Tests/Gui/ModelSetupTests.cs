/*
 * Parses a small system code with one hidden model option and sets up a ModelSetup panel with
 * those options and a drawing board. Two units are added and one is selected. An edited value is
 * then sent through the private change handler of the local parameter table. The test checks that
 * the value becomes a custom parameter of the selected unit only, while the model's own parameter
 * keeps its value. The system code file is deleted in finally.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Sumo.GUI.Basic.Drawingboards;
using Sumo.GUI.Basic.TableViews;
using Sumo.GUI.Basic.TableViews.Interfaces;
using Sumo.GUI.Panels.ModelConfiguration;
using Sumo.Logic.Models;
using Sumo.Logic.Plants;
using Sumo.Logic.Plants.Commands;
using Sumo.Logic.SystemCodes;
using Sumo.Support.DataManipulation;
using Sumo.Support.Initialization;
using Sumo.Tests.Charts;
using Sumo.Translation;
using Xunit;
using static Sumo.Tests.Reader.TestWorkbook;

namespace Sumo.Tests.Gui
{
    /// <summary>
    /// The model setup panel as MainForm creates and sets it up: the system code's model options and
    /// the shared drawing board.
    /// </summary>
    [Collection("Gui")]
    public class ModelSetupTests
    {
        [Fact]
        public void AValueTypedIntoTheLocalTableBecomesTheSelectedUnitsOwnParameter()
        {
            // The Model options sheet holds a single option, ADV, with the rule "hidden".
            string systemcode = Write(
                Sheet("Sumoconv", new string[] { }, new[] { null, "Names" }, new[] { "Human", "ASCII" }, new[] { "µ", "u" }),
                Sheet("Model options", new string[] { }, new[] { null, "Options" }, new[] { "Symbol", "Name", "Value", "Rule", "Condition" },
                    new[] { "ADV", "Advanced", "advancedmodel", "hidden" }));
            try
            {
                GlobalSumo.Settings.SetSettings(null);
                ISystemCode sys = new SystemCodeParser().Parse(systemcode);
                using (var p = new ChartProject("X"))
                using (var window = new Form())
                {
                    WorkingTable table = p.Project.PlantSetup.Plant;
                    var mu = new Parameter { Name = "Growth rate", Symbol = "mu", SumoSymbol = "mu", Key = "mu", DefaultValue = "6", Value = "6", Unit = "1/d" };
                    var model = new Model { Name = "ASM" };
                    // The model gets its own collection named "ASM"; mu is linked to it and to its
                    // "Kinetics" table before it is added.
                    model.Parameters = new ParameterCollection("ASM", "");
                    mu.Collection = model.Parameters;
                    mu.Table = model.Parameters.GetParameterTable("Kinetics", true);
                    model.Parameters.Add(mu);

                    var board = new BasicDrawingBoard { Dock = DockStyle.Fill, AllowBasicUnitSelect = false, AllowPopupPanels = false, AllowRectangleUnitSelect = true };
                    p.Environment.DrawingBoard = board;
                    p.Environment.UnitExpander = new UnitExpander();
                    board.Init(table);
                    var panel = new ModelSetup { Dock = DockStyle.Fill, Project = p.Project };
                    window.Controls.Add(panel);
                    // The panel is initialised with the parsed model options. The global model is
                    // assigned only after the board is connected and before the window is shown.
                    panel.Init(table, p.Environment.Engine, sys.ModelOptions);
                    panel.ConnectBDBToPanel(board);
                    table.GlobalModel = model;
                    window.Show();

                    var tank = new ProcUnit { Identifier = 1, Name = "Tank" };
                    new AddUnitCommand(p.Project, table, tank).Execute();
                    var other = new ProcUnit { Identifier = 2, Name = "Other" };
                    new AddUnitCommand(p.Project, table, other).Execute();
                    // Only the tank is selected, so the edit must reach the tank and not the other
                    // unit.
                    board.PlantView.AddUnitToSelection(tank);

                    // the local table shows a copy of the model's parameter; the user types 4.5
                    var row = TableViewParameter.FromParameter(mu.Clone());
                    row.Value = 4.5;
                    // The local table is a private field read by reflection and passed as the
                    // sender, as if that table had raised the event.
                    object local = typeof(ModelSetup).GetField("stv_localparameters", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
                    typeof(ModelSetup).GetMethod("stv_tableView_ValueChanged", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(panel, new object[] { local, new EventArgsTableParameterArgs<ITableViewParameter>(row) });

                    // The unit's custom parameters are keyed by the model's own parameter object
                    // mu, and the value is stored as the string "4.5".
                    Assert.Equal("4.5", tank.CustomParameters[mu].Value);
                    // The name joins Sumo, Plant, the unit name, the model name and the symbol
                    // with double underscores.
                    Assert.Equal("Sumo__Plant__Tank__ASM__mu", tank.CustomParameters[mu].SumoName);
                    // The unselected unit gets no custom entry.
                    Assert.False(other.CustomParameters.ContainsKey(mu));
                    Assert.Equal("6", mu.Value);
                }
            }
            finally
            {
                File.Delete(systemcode);
            }
        }
    }
}
