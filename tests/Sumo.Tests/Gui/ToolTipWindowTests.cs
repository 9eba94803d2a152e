using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Sumo.GUI.Basic.ToolTips;
using Xunit;

namespace Sumo.Tests.Gui
{
    [Collection("Gui")]
    public class ToolTipWindowTests
    {
        private static void Pump(int ms)
        {
            for (int i = 0; i < ms / 10; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void ToolTipStaysWhileTheCursorIsInItsAreaAndHidesWhenItLeaves()
        {
            Cursor.Position = new Point(200, 200);
            Pump(50);
            Point at = Cursor.Position;
            // the area in the caller's coordinates, where the cursor stands at (20,20)
            ToolTipWindow.ShowToolTip("Tank", "Q = 3", 10, 10, 30, 30, 20, 20);
            Pump(300);
            Assert.True(ToolTipWindow.IsVisible);
            ToolTipWindow.UpdateToolTip("Tank", "Q = 4");
            Assert.True(ToolTipWindow.IsVisible);

            Cursor.Position = new Point(at.X + 50, at.Y + 50);
            Pump(400);
            Assert.False(ToolTipWindow.IsVisible);
        }
    }
}
