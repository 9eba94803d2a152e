/*
 * Drives the drawing board and its panel against the plant JobsProgram draws: Board builds a shown
 * window holding both, and each test then edits units and pipes through the board's own handlers
 * or through command objects. Private fields and handlers are reached by name through Member and
 * Call, so a renamed field or handler only fails when the test runs. Undoable edits go to
 * JobsProgram.Run with one check for the state the command sets and one for the state undo must
 * bring back. The last test needs no window and works on the table alone.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Sumo.GUI.Basic.CategoryViewers;
using Sumo.GUI.Basic.Drawingboards;
using Sumo.GUI.Basic.Drawingboards.Commands;
using Sumo.GUI.Panels.PlantConfiguration;
using Sumo.GUI.Panels.PlantConfiguration.Commands;
using Sumo.Logic.Plants;
using Sumo.Logic.Plants.Commands;
using Sumo.SumoExport;
using Xunit;

namespace Sumo.Tests.Jobs
{
    /// <summary>
    /// Job 2, drawing the plant: the drawing board panel and the board as MainForm.SplashInit and
    /// setProjectToTabs join them, on the default project. The board's undo manager asks the
    /// licence (the core stand-in refuses), so each edit is made with the command the board makes
    /// and run through its own Execute, Undo and Redo.
    /// </summary>
    public class DrawPlantJobsTests
    {
        /// <summary>
        /// GetField returns null for an unknown name, so a renamed field surfaces here as a
        /// NullReferenceException.
        /// </summary>
        private static object Member(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// Invokes a private instance method, usually an event handler; an exception thrown inside
        /// it arrives wrapped in a TargetInvocationException.
        /// </summary>
        private static void Call(object o, string name, params object[] args)
        {
            o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        /// <summary>
        /// The caller owns the returned window and disposes it; the panel is only reachable through
        /// it.
        /// </summary>
        private static (DrawingBoard, BasicDrawingBoard, Form) Board(JobsProgram p)
        {
            // The fixed client size sets the area the docked controls fill, and with it the
            // board's Width and Height the search check halves to find the view centre.
            var window = new Form { ClientSize = new Size(1000, 700) };
            var board = new BasicDrawingBoard
            {
                Dock = DockStyle.Fill,
                AllowBasicUnitSelect = false,
                AllowPopupPanels = false,
                AllowRectangleUnitSelect = true
            };
            var panel = new DrawingBoard { Dock = DockStyle.Fill };
            window.Controls.Add(panel);
            // The board is registered on the environment and given the table before it is joined
            // to the panel and the panel is initialised.
            p.Environment.DrawingBoard = board;
            board.Init(p.Table);
            panel.ConnectBDBToPanel(board);
            panel.Init(p.Table);
            // Fills the panel's toolbox (cv_toolbox), which the first test reads its Tank from
            // under the Bioreactors category.
            panel.FillCategoryViewer();
            // Showing the window lays out the controls, so the board's size and screen position
            // used by the drag and search checks are real.
            window.Show();
            return (panel, board, window);
        }

        [Fact]
        public void UnitsDroppedFromThePaletteAreMovedMirroredNamedLabelledSpreadAndFound()
        {
            using (var p = new JobsProgram())
            {
                var (panel, board, window) = Board(p);
                // Nested inside the program's using, so the window closes before the program is
                // disposed.
                using (window)
                {
                    WorkingTable table = p.Table;
                    // Gives Influent1, Tank1 and Effluent1 joined by Pipe1 and Pipe2; the counts
                    // below start from these three units.
                    p.DrawPlant();
                    ProcUnit tank1 = table.GetUnitByVisibleName("Tank1");

                    // a tank dragged from the toolbox onto the board (the panel's drag handlers)
                    var toolbox = (CategoryViewer)Member(panel, "cv_toolbox");
                    // Single fails if the Bioreactors category offers no Tank or more than one.
                    ObjectSelectedEventArgs offered = toolbox.Categories["Bioreactors"].Objects.Single(o => ((ProcUnit)o.Object).Shared.CompName == "Tank");
                    // DragEventArgs carries screen coordinates, so the board point (400, 300) is
                    // converted; the board maps it back and the same point through TableCoords
                    // gives the expected centre.
                    Point at = board.PointToScreen(new Point(400, 300));
                    var drag = new DragEventArgs(new DataObject(offered), 0, at.X, at.Y, DragDropEffects.Move, DragDropEffects.None);
                    // The handlers run in the order WinForms raises them during a drag, with the
                    // same event arguments each time.
                    Call(panel, "pn_DragEnter", board, drag);
                    Call(panel, "pn_DragOver", board, drag);
                    Call(panel, "pn_DragDrop", board, drag);
                    // The three drawn units plus the dropped one.
                    Assert.Equal(4, table.Units.Count);
                    ProcUnit tank = table.Units.Values.Single(u => u != tank1 && u.Shared.CompName == "Tank");
                    // named after its component, the first one of its kind added by the board
                    Assert.Equal("Tank", tank.Name);
                    PointF centre = board.PlantView.TableCoords(400, 300);
                    // A precision of 0 compares to whole table units, leaving room for rounding in
                    // the coordinate mapping.
                    Assert.Equal(centre.X, tank.Left + tank.Width / 2, 0);
                    Assert.Equal(centre.Y, tank.Top + tank.Height / 2, 0);

                    // moved (PlantView.StopMoveSelectedUnits records where it stood)
                    PointF from = tank.TopLeftLocation;
                    // The unit is moved first and the command gets the old and new positions, so
                    // its Execute re-applies a move already made.
                    tank.TopLeftLocation = new PointF(from.X + 50, from.Y - 20);
                    JobsProgram.Run(new MoveUnitCommand(p.Project, tank, from, tank.TopLeftLocation),
                        () => Assert.Equal(new PointF(from.X + 50, from.Y - 20), tank.TopLeftLocation),
                        () => Assert.Equal(from, tank.TopLeftLocation));

                    // mirrored (mi_horizontalmirror_Click): inlet and outlet change sides, as the
                    // board lays them out when it paints
                    Connector inlet = tank.GetConnector("in");
                    Connector outlet = tank.GetConnector("out");
                    // Refresh paints at once, and the board lays connectors out while painting, so
                    // AbsPos is current before and after each mirror.
                    board.Refresh();
                    Assert.True(inlet.AbsPos.X < outlet.AbsPos.X);
                    JobsProgram.Run(new MirrorUnitCommand(p.Project, tank, false),
                        () =>
                        {
                            board.Refresh();
                            Assert.True(inlet.AbsPos.X > outlet.AbsPos.X);
                        },
                        () =>
                        {
                            board.Refresh();
                            Assert.True(inlet.AbsPos.X < outlet.AbsPos.X);
                        });

                    // name shown or hidden (mi_showname_Click), label given (EnterOnTextBox)
                    bool shown = tank.ShowName;
                    JobsProgram.Run(new ShowUnitNameCommand(p.Project, tank, !shown),
                        () => Assert.Equal(!shown, tank.ShowName),
                        () => Assert.Equal(shown, tank.ShowName));
                    string label = tank.Label.Text;
                    // Checked first so that a rejected label fails here, apart from the command.
                    Assert.Equal(AllowedNameResult.Valid, table.AllowedLabel("Second tank", tank));
                    JobsProgram.Run(new ChangeUnitLabelCommand(p.Project, tank, "Second tank", true),
                        () => Assert.Equal("Second tank", tank.VisibleName),
                        () => Assert.Equal(label, tank.Label.Text));

                    // spread evenly along the board (mi_hdistribute_Click on the selected units)
                    ProcUnit influent = table.GetUnitByVisibleName("Influent1");
                    ProcUnit effluent = table.GetUnitByVisibleName("Effluent1");
                    // Example: left edges at 0, 40 and 600; only Tank1 may move, and equal gaps
                    // put it midway in the free space between the outer two.
                    influent.TopLeftLocation = new PointF(0, 50);
                    tank1.TopLeftLocation = new PointF(40, 80);
                    effluent.TopLeftLocation = new PointF(600, 60);
                    board.PlantView.ClearUnitSelection();
                    // Added out of left-to-right order, so the outer units are found by position,
                    // not by selection order.
                    board.PlantView.AddRangeToSelection(new[] { effluent, influent, tank1 });
                    // Free space between the right edge of a and the left edge of b.
                    float Gap(ProcUnit a, ProcUnit b) => b.Left - (a.Left + a.Width);
                    JobsProgram.Run(new DistributeProcUnits(p.Project, board.PlantView.SelectedUnits, true),
                        () =>
                        {
                            Assert.Equal(Gap(influent, tank1), Gap(tank1, effluent), 2);
                            Assert.Equal(new PointF(0, 50), influent.TopLeftLocation);
                            Assert.Equal(new PointF(600, 60), effluent.TopLeftLocation);
                            // Top stays at 80: the horizontal spread leaves the vertical position
                            // alone.
                            Assert.Equal(80f, tank1.Top);
                        },
                        () => Assert.Equal(new PointF(40, 80), tank1.TopLeftLocation));

                    // find a unit (Edit > find, Enter in the search box): the view centres on it
                    board.ActivateSearchField();
                    var search = (ComboBox)Member(board, "cb_search");
                    // Lower case "second" finds the label "Second tank".
                    search.Text = "second";
                    // The typed text is handled on KeyUp before Enter on KeyDown runs the search.
                    Call(board, "cb_search_KeyUp", search, new KeyEventArgs(Keys.D));
                    Call(board, "cb_search_KeyDown", search, new KeyEventArgs(Keys.Return));
                    // The view centre in table coordinates is the board's middle pixel mapped back
                    // through TableCoords.
                    PointF viewCentre = board.PlantView.TableCoords(board.Width / 2f, board.Height / 2f);
                    Assert.Equal(tank.Location.X, viewCentre.X, 0);
                    Assert.Equal(tank.Location.Y, viewCentre.Y, 0);
                }
            }
        }

        [Fact]
        public void PipesAreReroutedRenamedAndWidenedAndSelectedUnitsCopiedPastedAndDeleted()
        {
            using (var p = new JobsProgram())
            {
                var (panel, board, window) = Board(p);
                using (window)
                {
                    WorkingTable table = p.Table;
                    p.DrawPlant();
                    ProcUnit influent = table.GetUnitByVisibleName("Influent1");
                    ProcUnit tank1 = table.GetUnitByVisibleName("Tank1");
                    ProcUnit effluent = table.GetUnitByVisibleName("Effluent1");
                    // An unconnected second tank that receives the rerouted pipe ends.
                    ProcUnit tank2 = p.Draw("Tank", "Tank2");
                    Pipe pipe1 = table.Pipes.Values.Single(x => x.Name == "Pipe1");
                    Pipe pipe2 = table.Pipes.Values.Single(x => x.Name == "Pipe2");

                    // an end of a pipe dropped on another connector (MsUp_PipeReconnectInput/Output)
                    JobsProgram.Run(new ChangePipeInputCommand(p.Project, pipe1, tank2.GetConnector("in")),
                        () =>
                        {
                            Assert.Same(tank2, pipe1.Input.Owner);
                            Assert.Empty(tank1.GetConnector("in").Pipes);
                            Assert.Contains(pipe1, tank2.GetConnector("in").Pipes);
                        },
                        () =>
                        {
                            Assert.Same(tank1, pipe1.Input.Owner);
                            Assert.Empty(tank2.GetConnector("in").Pipes);
                        });
                    // After this Tank2 sits between Influent1 and Effluent1, which the copy below
                    // relies on.
                    JobsProgram.Run(new ChangePipeOutputCommand(p.Project, pipe2, tank2.GetConnector("out")),
                        () => Assert.Equal(new[] { pipe2 }, tank2.GetConnector("out").Pipes),
                        () => Assert.Equal(new[] { pipe2 }, tank1.GetConnector("out").Pipes));

                    // a pipe end dragged along its port (MsUp_PipePointDragEnd); the board lays the
                    // pipe out when it paints
                    board.Refresh();
                    PointF start = pipe1.InputPoint;
                    JobsProgram.Run(new DragPipePointCommand(p.Project, pipe1, PipeSelection.InputPoint, start, new PointF(start.X - 30, start.Y)),
                        () =>
                        {
                            board.Refresh();
                            Assert.Equal(start.X - 30, pipe1.InputPoint.X, 0);
                        },
                        () =>
                        {
                            board.Refresh();
                            Assert.Equal(start, pipe1.InputPoint);
                        });

                    // renamed, labelled and widened (ChangePipeName, EnterOnTextBox, ChangePipeWidth)
                    Assert.Equal(AllowedNameResult.Valid, table.AllowedName("Feed", pipe1));
                    JobsProgram.Run(new ChangePipeNameCommand(p.Project, pipe1, "Feed", table.GlobalModel),
                        () => Assert.Equal("Feed", pipe1.Name),
                        () => Assert.Equal("Pipe1", pipe1.Name));
                    string label = pipe1.Label.Text;
                    JobsProgram.Run(new ChangePipeLabelCommand(p.Project, pipe1, "Raw water", true),
                        () => Assert.Equal("Raw water", pipe1.VisibleName),
                        () => Assert.Equal(label, pipe1.Label.Text));
                    // its name shown (the pipe menu's show name, not an undoable step)
                    bool shown = pipe1.ShowName;
                    board.PlantView.SelectedPipe = pipe1;
                    ((ToolStripMenuItem)Member(board, "mi_showpipename")).PerformClick();
                    Assert.Equal(!shown, pipe1.ShowName);
                    float width = pipe1.PipeStyle.Width;
                    // The wider pipe is what the paste below is expected to carry over.
                    JobsProgram.Run(new ChangePipeWidthCommand(p.Project, pipe1, width + 3),
                        () => Assert.Equal(width + 3, pipe1.PipeStyle.Width),
                        () => Assert.Equal(width, pipe1.PipeStyle.Width));

                    // select all (Edit > select all), then copy and paste the influent and the tank it
                    // now feeds
                    board.PlantView.SelectAll();
                    // Both sides are sorted by Identifier, so only membership is compared.
                    Assert.Equal(new[] { influent, tank1, effluent, tank2 }.OrderBy(u => u.Identifier), board.PlantView.SelectedUnits.OrderBy(u => u.Identifier));
                    board.PlantView.ClearUnitSelection();
                    board.PlantView.AddUnitToSelection(influent);
                    board.PlantView.AddUnitToSelection(tank2);
                    board.PlantView.ClipboardCopyUnits();
                    // The pasted units become the selection, which is read next and later deleted.
                    board.PlantView.ClipboardPasteUnits();
                    ProcUnit[] pasted = board.PlantView.SelectedUnits.ToArray();
                    // loaded under the component's name (the copied ones are taken), then numbered
                    Assert.Equal(new[] { "Influent_1_1", "Tank_1_1" }, pasted.Select(u => u.Name).OrderBy(n => n));
                    ProcUnit pastedTank = pasted.Single(u => u.Name == "Tank_1_1");
                    // Example: the pasted tank stands 10 table units to the right of Tank2, within
                    // 1.
                    Assert.Equal(tank2.Left + 10, pastedTank.Left, 1);
                    // the pipe between the copied units comes along with its width, under
                    // the first free pipe name, numbered, and its label made unique
                    Pipe pastedPipe = pastedTank.GetConnector("in").Pipes.Single();
                    Assert.Equal("Pipe1_1", pastedPipe.Name);
                    Assert.Equal("Raw water2", pastedPipe.Label.Text);
                    Assert.Equal(width + 3, pastedPipe.PipeStyle.Width);
                    Assert.Equal("Influent_1_1", pastedPipe.Output.Owner.Name);
                    // Four units plus two pasted; three pipes with the pasted one.
                    Assert.Equal(6, table.Units.Count);
                    Assert.Equal(3, table.Pipes.Count);

                    // delete the pasted units (Edit > delete selected): their pipe goes with them
                    board.PlantView.RemoveSelected();
                    Assert.Equal(4, table.Units.Count);
                    Assert.Null(table.GetUnitByID(pastedTank.Identifier));
                    // The original pipes remain, sorted by Identifier for the comparison.
                    Assert.Equal(new[] { pipe1, pipe2 }, table.Pipes.Values.OrderBy(x => x.Identifier));
                }
            }
        }

        [Fact]
        public void ChangingAUnitToAPrototypeWithoutOneOfItsPortsLeavesTheUnitItsPipesAndTheTable()
        {
            using (var p = new JobsProgram())
            {
                // The command works on the table alone, so no board or window is built.
                p.DrawPlant();
                ProcUnit tank = p.Table.GetUnitByVisibleName("Tank1");
                Pipe pipe2 = p.Table.Pipes.Values.Single(x => x.Name == "Pipe2");
                // the command the board makes for a chosen unit (DrawingBoard.AttributeClicked_Manual); the effluent
                // has no "out" port
                var cmd = new ChangeProcessUnitCommand(p.Project, tank, UnitPalette.Instance().Units["Effluent"], false, null);

                cmd.Execute();
                // With the port missing the change is refused: the same unit object stays in the
                // table and Pipe2 still starts on it.
                Assert.True(cmd.WasIncompatible);
                Assert.Same(tank, p.Table.GetUnitByID(tank.Identifier));
                Assert.Same(tank, pipe2.Output.Owner);
                // Undo after a refused change must leave the name, the unit count and the pipe as
                // they were.
                cmd.Undo();
                Assert.Equal("Tank1", tank.Name);
                Assert.Equal(3, p.Table.Units.Count);
                Assert.Contains(pipe2, tank.GetConnector("out").Pipes);
            }
        }
    }
}
