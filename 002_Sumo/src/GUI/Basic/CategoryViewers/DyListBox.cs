/*
 * Owner-draws a list box so that each item can be bold and coloured as the IsBoldItem subscriber
 * chooses. It also highlights the selected item in light blue and shortens text that does not fit.
 * For each item the draw handler raises IsBoldItem with the index and defaults of not bold and
 * ForeColor. It then paints the background and draws the text with whatever font and colour the
 * handler left in the arguments.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Sumo.Support.EventArguments;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Basic.CategoryViewers
{
    [DesignerCategory("GUI")]
    class DyListBox : ListBox
    {
        public Font BoldFont;

        public event EventHandler<BoldItemEventArgs> IsBoldItem;

        public DyListBox()
        {
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.DrawItem += DyListBox_DrawItem;
            this.BoldFont = new Font(this.Font, FontStyle.Bold);
        }

        void DyListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Skips indexes outside the item list, such as -1, which ListBox passes when it has no
            // items.
            if (e.Index < 0 || e.Index >= this.Items.Count)
            {
                return;
            }

            Font fnt = this.Font; 

            BoldItemEventArgs a = new BoldItemEventArgs(e.Index, false, this.ForeColor);

            if (IsBoldItem != null)
            {
                IsBoldItem(this, a);

                if (a.Bold)
                {
                    fnt = this.BoldFont;
                }
            }

            if (e.State.HasFlag(DrawItemState.Selected))
            {
                _br.Color = Color.LightBlue;
                e.Graphics.FillRectangle(_br, e.Bounds);
            }
            else
            {
                _br.Color = this.BackColor;
                e.Graphics.FillRectangle(_br, e.Bounds);
            }

            _br.Color = a.Color;

            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Near;
            sf.LineAlignment = StringAlignment.Center;

            // Text wider than the item's bounds is cut to fit and ends in "…".
            string str = DConv.LimitLength(e.Graphics, fnt, this.Items[e.Index].ToString(), e.Bounds.Width, "…");

            e.Graphics.DrawString(str, fnt, _br, e.Bounds, sf);
        }


        /// <summary>
        /// One brush is shared by every instance; its colour is reset before each fill and each
        /// draw.
        /// </summary>
        private static SolidBrush _br = new SolidBrush(Color.Black);
    }
}
