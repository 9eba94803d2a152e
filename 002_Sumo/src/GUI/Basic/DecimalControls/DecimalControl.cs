/*
 * Draws one shared image stretched over the whole control and turns mouse clicks into two events:
 * a click in the right half raises MoreDecimals, any other click raises LessDecimals. The image is
 * loaded once, in the static constructor, and is shared by every instance.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Sumo.Support.DataManipulation;
using System.Resources;
using System.IO;
using Sumo.Properties;

namespace Sumo.GUI.Basic.DecimalControls
{
    partial class DecimalControl : UserControl
    {
        #region Variables

        public static Image DCImage;

        #endregion

        #region Construction       

        static DecimalControl()
        {
            DCImage = Image.FromStream(new MemoryStream(Resources.decimalcontrolppt));
        }

        public DecimalControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Public

        public event EventHandler MoreDecimals;
        public event EventHandler LessDecimals;

        public void SetHeightPreserveRato(int height)
        {
            // Width is scaled before Height is changed so the old height is still the divisor;
            // e.g. 40x20 set to height 30 gives width 40*30/20 = 60, and integer division
            // truncates.
            this.Width = (this.Width * height) / this.Height;
            this.Height = height;
        }
        #endregion

        #region Private

        private void DecimalControl_MouseClick(object sender, MouseEventArgs e)
        {
            // A click exactly on the middle column (e.g. X = 20 on a 40 wide control) is not
            // greater than half, so it raises LessDecimals.
            if (e.X > (this.Width /2))
            {
                if (MoreDecimals != null)
                    MoreDecimals(this, EventArgs.Empty);
            }
            else
            {
                if (LessDecimals != null)
                    LessDecimals(this, EventArgs.Empty);
            }
        }
        private void DecimalControl_Paint(object sender, PaintEventArgs e)
        {
            if (DCImage != null)
                GraphicsExpander.DrawImageSafe(e.Graphics,DCImage, 0, 0, this.Width, this.Height);
        }

        #endregion

    }
}
