/*
 * Stacks the controls held in Rows from top to bottom inside a scroll area, scaling each row
 * height by the DPI factor and stretching every control to the client width. Callers fill Rows and
 * then call UpdateLayout; nothing in this class reruns the layout by itself.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Constants = Sumo.Support.DataManipulation.Constants;

namespace Sumo.GUI.Basic.Panels
{
    class DyVerticalLayout : DyScrollArea
    {
        public List<DyLayoutRow> Rows { get; private set; }

        public int LayoutPaddingLeft { get; set; }
        public int LayoutPaddingRight { get; set; }
        public int LayoutPaddingBetween { get; set; }

        public DyVerticalLayout()
        {
            Rows = new List<DyLayoutRow>();
            LayoutPaddingBetween = 5;
            LayoutPaddingLeft = 5;
            LayoutPaddingRight = 5;
            SetAutoScrollMargin(0, 5);
            AutoVertical = true;
            AutoHorizontal = false;
        }

        public void UpdateLayout()
        {
            this.SuspendLayout();
            // The stack starts shifted up by AutoVerticalVal, and ypos then advances by one scaled
            // row height plus LayoutPaddingBetween per row.
            int ypos = -AutoVerticalVal + LayoutPaddingRight;
            int rows = 0;
            foreach (var row in Rows)
            {
                // Example: UnscaledHeight 30 with DPIScale 1.5 gives 45 pixels. Rows with a null
                // Control still advance ypos below, so they leave an empty slot.
                int height = (int)(row.UnscaledHeight * Constants.DPI.DPIScale);
                if (row.Control != null)
                {
                    row.Control.Dock = DockStyle.None;
                    if (rows < Rows.Count - 1)
                    {
                        row.Control.Top = ypos;
                    }
                    else
                    {
                        // The last row is pinned to the bottom when there is room. Example: Height
                        // 400, row height 50 and padding 5 give totalbottom 340, so a ypos of 200
                        // becomes 340 while a ypos of 380 stays 380.
                        int totalbottom = (this.Height - height - 2 * LayoutPaddingBetween);
                        row.Control.Top = totalbottom > ypos ? totalbottom : ypos;
                    }

                    row.Control.Left = LayoutPaddingLeft;
                    row.Control.Height = height;
                }

                ypos += height + LayoutPaddingBetween;
                rows++;
            }

            UpdateScrollbar();

            // Widths are set only after UpdateScrollbar, so that the VerticalScrollBar.Visible
            // check below is made after the new positions are in place.
            int widthppp = this.ClientRectangle.Width - LayoutPaddingLeft - LayoutPaddingRight;

            if (VerticalScrollBar.Visible)
            {
                widthppp -= VerticalScrollBar.Width;
            }

            foreach (var row in Rows)
            {

                if (row.Control != null)
                {
                    row.Control.Width = widthppp;
                }
            }
            ResumeLayout();
        }


    }
}
