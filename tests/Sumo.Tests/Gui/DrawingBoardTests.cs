/*
 * Drives a BasicDrawingBoard with mouse events on a plant of two units added through
 * AddUnitCommand. The test checks that a left-button drag moves only the grabbed unit, by the drag
 * offset. It also checks that connecting the two units' connectors creates no pipe. The board is
 * set up with the same flags and order of calls the test copies from its host window.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Sumo.GUI.Basic.Drawingboards;
using Sumo.Logic.Plants;
using Sumo.Logic.Plants.Commands;
using Sumo.Tests.Charts;
using Xunit;

namespace Sumo.Tests.Gui
{
    /// <summary>
    /// The drawing board as MainForm's SplashInit creates it, on a project whose engine runs on the
    /// core stand-in (which refuses every licence), driven with the mouse.
    /// </summary>
    [Collection("Gui")]
    public class DrawingBoardTests
    {
        /// <summary>
        /// Mouse handlers such as OnMouseDown are protected, so they are found by name through
        /// reflection and called with a single-click event. The coordinates are cut to whole
        /// pixels.
        /// </summary>
        private static void Mouse(Control c, string what, MouseButtons button, PointF at)
        {
            var e = new MouseEventArgs(button, 1, (int)at.X, (int)at.Y, 0);
            typeof(Control).GetMethod(what, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
        }

        /// <summary>
        /// Gives the unit an inlet at the middle of its left edge, (0, 0.5), and an outlet at the
        /// middle of its right edge, (1, 0.5), in relative coordinates. The position is set only
        /// after the unit has been added.
        /// </summary>
        private static ProcUnit Unit(ChartProject p, int id, string name, float left, float top)
        {
            var pu = new ProcUnit();
            pu.Identifier = id;
            pu.Name = name;
            pu.Connectors.Add(new Connector(pu, "in", "L", ConIO.Inp, new PointF(0, 0.5f)));
            pu.Connectors.Add(new Connector(pu, "out", "L", ConIO.Outp, new PointF(1, 0.5f)));
            // what WorkingTable.AddUnit runs for a unit dropped on the board
            new AddUnitCommand(p.Project, p.Project.PlantSetup.Plant, pu).Execute();
            pu.TopLeftLocation = new PointF(left, top);
            return pu;
        }

        [Fact]
        public void DraggingAUnitMovesItInTheWorkingTableButConnectingWaitsForTheLicence()
        {
            using (var p = new ChartProject("X"))
            using (var window = new Form { ClientSize = new Size(800, 600) })
            {
                WorkingTable table = p.Project.PlantSetup.Plant;
                var board = new BasicDrawingBoard
                {
                    Dock = DockStyle.Fill,
                    AllowBasicUnitSelect = false,
                    AllowPopupPanels = false,
                    AllowRectangleUnitSelect = true
                };
                window.Controls.Add(board);
                p.Environment.DrawingBoard = board;
                // The board is bound to the working table before moving is allowed and before the
                // window is shown.
                board.Init(table);
                board.AllowMoveElements = true;
                // Showing the window creates the control handles, so the mouse handlers run on a
                // live control.
                window.Show();

                ProcUnit tank = Unit(p, 1, "Tank", 100, 100);
                ProcUnit clarifier = Unit(p, 2, "Clarifier", 300, 100);

                // The press is aimed at the tank's centre, converted to picture-box coordinates,
                // so it hits the tank.
                PointF grab = board.PlantView.PictureBoxCoords(tank.Left + tank.Width / 2, tank.Top + tank.Height / 2);
                Mouse(board, "OnMouseDown", MouseButtons.Left, grab);
                // The drag passes through an intermediate point and is released at an offset of
                // (40, 60) from the grab point.
                Mouse(board, "OnMouseMove", MouseButtons.Left, new PointF(grab.X + 20, grab.Y + 10));
                Mouse(board, "OnMouseMove", MouseButtons.Left, new PointF(grab.X + 40, grab.Y + 60));
                Mouse(board, "OnMouseUp", MouseButtons.Left, new PointF(grab.X + 40, grab.Y + 60));

                // The table still holds the same unit object, moved in place rather than replaced.
                Assert.Same(tank, table.GetUnitByID(1));
                // 100 + 40 = 140 and 100 + 60 = 160: the expected values assume the picture-box
                // offset maps one to one onto plant coordinates.
                Assert.Equal(140f, tank.Left, 1);
                Assert.Equal(160f, tank.Top, 1);
                // The clarifier was not under the cursor and stays at its left of 300.
                Assert.Equal(300f, clarifier.Left, 1);

                // a pipe drawn from the tank's outlet to the clarifier's inlet goes through the undo
                // manager, which asks the licence
                Connector outlet = tank.Connectors.Find(c => c.OriginalName == "out");
                Connector inlet = clarifier.Connectors.Find(c => c.OriginalName == "in");
                table.Connect(outlet, inlet);
                // No pipe appears in the table or on the outlet connector.
                Assert.Empty(table.Pipes);
                Assert.Empty(outlet.Pipes);
            }
        }
    }
}
