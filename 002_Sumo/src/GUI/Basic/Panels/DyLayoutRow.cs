/*
 * Pairs a control with its row height before DPI scaling, as stacked by
 * DyVerticalLayout.UpdateLayout.
 */
using System.Windows.Forms;

namespace Sumo.GUI.Basic.Panels
{
    class DyLayoutRow
    {
        public Control Control { get; set; }
        public int UnscaledHeight { get; set; }

        public DyLayoutRow(Control c, int unscaledHeight)
        {
            UnscaledHeight = unscaledHeight;
            Control = c;
        }

    }
}
