/*
 * Lays out up to four child controls in a two-by-two grid whose column and row boundaries are
 * stored as fractions of the control's size, so the grid keeps its proportions on resize. Every
 * slot and split setter calls Reposition, which computes all child bounds from those fractions.
 * Dragging runs through the mouse handlers: MouseDown near a boundary shows a thin preview panel,
 * MouseMove moves it with clamping in SetSplitters, and MouseUp converts its pixel position back
 * to a fraction, lays the grid out again, repaints and raises SplitterMoved. Two arrow buttons
 * move the row boundary to fixed fractions.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Sumo.Support.Logging;

namespace Sumo.GUI.Basic.Panels
{
    /// <summary>
    /// The FourPanel Control is a container with 4 control attachment points.
    /// The user may relatively control the splitter and the application will keep the splitter's
    /// position.
    /// The main application of this is to create a dynamic and functional window layout for Sumo.
    /// </summary>
    class FourPanelControl : UserControl
    {
        /// <summary>
        /// Fractions of Width and Height at which the column and row boundaries lie; 0.5 puts them
        /// in the middle.
        /// </summary>
        private float _horizontalSplit = 0.5f;
        private float _verticalSplit = 0.5f;

        /// <summary>
        /// Each panel stops _marginSplit pixels short of a boundary, leaving a 10-pixel gap, and
        /// the same value is the grab tolerance for dragging; _marginPanel is the margin to the
        /// outer edges.
        /// </summary>
        private int _marginSplit = 5;
        private int _marginPanel = 10;
        private Pen _pn = new Pen(Color.Black, 2);
        private SolidBrush _br = new SolidBrush(Color.Black);
        private Control _topleft = null;
        private Control _topright = null;
        private Control _bottomleft = null;
        private Control _bottomright = null;
        /// <summary>
        /// Set while Reposition runs, so that a nested call returns at once instead of starting a
        /// second pass.
        /// </summary>
        private bool _donotreposition = false;
        private int _refcount = 0;

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// pn_horizontal is a 1-pixel-wide preview line for the column boundary and pn_vertical a
        /// 1-pixel-high one for the row boundary; both are visible only during a drag.
        /// </summary>
        private Panel pn_horizontal;
        private Panel pn_vertical;
        private PictureBox pb_up;
        private PictureBox pb_down;

        /// <summary>
        /// Control for Panel 1 (top-left)
        /// </summary>
        public Control TopLeft
        {
            get
            {
                return _topleft;
            }
            set
            {
                // The old control is removed from Controls before the slot is replaced, and null
                // just empties the slot. Docking is switched off because Reposition sets the
                // bounds by hand, and a dock style would override them.
                if (_topleft != null)
                {
                    this.Controls.Remove(_topleft);
                }
                _topleft = value;
                if (value != null)
                {
                    _topleft.Dock = System.Windows.Forms.DockStyle.None;
                    Controls.Add(_topleft);
                }
                Reposition();
            }
        }

        /// <summary>
        /// Control for Panel 2 (top-right)
        /// </summary>
        public Control TopRight
        {
            get
            {
                return _topright;
            }
            set
            {
                // Same replace-and-undock pattern as TopLeft.
                if (_topright != null)
                {
                    this.Controls.Remove(_topright);
                }
                _topright = value;
                if (value != null)
                {
                    _topright.Dock = System.Windows.Forms.DockStyle.None;
                    this.Controls.Add(_topright);
                }
                Reposition();
            }
        }

        /// <summary>
        /// Control for Panel 3 (bottom-left)
        /// </summary>
        public Control BottomLeft
        {
            get
            {
                return _bottomleft;
            }
            set
            {
                // Same replace-and-undock pattern as TopLeft.
                if (_bottomleft != null)
                {
                    this.Controls.Remove(_bottomleft);
                }
                _bottomleft = value;
                if (value != null)
                {
                    _bottomleft.Dock = System.Windows.Forms.DockStyle.None;
                    this.Controls.Add(_bottomleft);
                }
                Reposition();
            }
        }

        /// <summary>
        /// Control for Panel 4 (bottom-right)
        /// </summary>
        public Control BottomRight
        {
            get
            {
                return _bottomright;
            }
            set
            {
                // Same replace-and-undock pattern as TopLeft.
                if (_bottomright != null)
                {
                    this.Controls.Remove(_bottomright);
                }
                _bottomright = value;
                if (value != null)
                {

                    _bottomright.Dock = System.Windows.Forms.DockStyle.None;
                    this.Controls.Add(_bottomright);
                }
                Reposition();
            }
        }

        /// <summary>
        /// The relative distance of the splitter from the
        /// left edge of the Container ([0,1])
        /// </summary>
        public float HorizontalSplit
        {
            get { return _horizontalSplit; }
            set
            {
                // The fraction is stored as given and applied immediately through Reposition.
                _horizontalSplit = value;
                Reposition();
            }
        }

        /// <summary>
        /// The relative distance of the splitter from the
        /// top edge of the Container ([0,1])
        /// </summary>
        public float VerticalSplit
        {
            get { return _verticalSplit; }
            set
            {
                // The fraction is stored as given and applied immediately through Reposition.
                _verticalSplit = value;
                Reposition();
            }
        }

        /// <summary>
        /// Minimum physical size of the panels in pixels.
        /// </summary>
        public int MinSize { get; set; }

        /// <summary>
        /// Color for the top section of the page.
        /// </summary>
        public Color PanelsBackTop { get; set; }

        /// <summary>
        /// Color for the bottom section of the page.
        /// </summary>
        public Color PanelsBackBottom { get; set; }

        /// <summary>
        /// The event that is fired when the splitter position changes.
        /// The event is fired by a mouse that stops pressing the left button
        /// (mouse up event).
        /// </summary>
        public event EventHandler SplitterMoved;


        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Composited painting double-buffers the control together with its children, which
                // reduces flicker while the panels move.
                cp.ExStyle |= 0x02000000;    // Turn on WS_EX_COMPOSITED
                return cp;
            }
        }
        /// <summary>
        /// A Simple Constructor
        /// </summary>
        public FourPanelControl()
        {
            // The preview lines created by InitializeComponent start hidden; MouseDown shows them
            // only when a press lands near a boundary.
            InitializeComponent();
            this.pn_horizontal.Visible = false;
            this.pn_vertical.Visible = false;
            this.MinSize = 50;
            DoubleBuffered = true;
            PanelsBackTop = Color.LightBlue;
            PanelsBackBottom = Color.White;
        }

        /// <summary>
        /// Sets the splitter's relative position given a
        /// new splitter in pixel units
        /// </summary>
        /// <param name="mousex">The new X coordinate</param>
        /// <param name="mousey">The new Y coordinate</param>
        protected void SetSplitters(int mousex, int mousey)
        {
            // The pointer is clamped so that each panel keeps at least MinSize plus the outer
            // margin. Example: Width 400, MinSize 50 and _marginPanel 10 limit x to 60..340, so 20
            // becomes 60 and 380 becomes 340.
            int x = mousex;
            int y = mousey;
            if (x < MinSize + _marginPanel)
            {
                x = MinSize + _marginPanel;
            }
            else if (x > Width - MinSize - _marginPanel)
            {
                x = Width - MinSize - _marginPanel;
            }

            if (y < MinSize + _marginPanel)
            {
                y = MinSize + _marginPanel;
            }
            else if (y > this.Height - MinSize - _marginPanel)
            {
                y = this.Height - MinSize - _marginPanel;
            }
            // Only the preview lines move here; the stored fractions change in MouseUp.
            this.pn_horizontal.Left = x;
            this.pn_vertical.Top = y;
        }


        /// <summary>
        /// Reposition the controls given a new relative splitter position
        /// </summary>
        protected void Reposition()
        {

            if (_donotreposition)
            {
                return;
            }

            // The flag is cleared again at the end, so later calls, including the next resize, go
            // through.
            _donotreposition = true;

            SuspendLayout();
            int h = this.Height;
            // Example: Width 400, Height 300 and both fractions at 0.5 give boundaries at 200 and
            // 150. TopLeft is then placed at 10,10 with size 185 by 135, TopRight at x 205 with
            // width 185, and the bottom row at y 155 with height 135.
            int horizontalPos = (int)(this.Width * _horizontalSplit);
            int verticalPos = (int)(h * _verticalSplit);
            if (_topleft != null)
            {
                _topleft.Left = _marginPanel;
                _topleft.Top = _marginPanel;
                _topleft.Width = horizontalPos - _marginSplit - _marginPanel;
                _topleft.Height = verticalPos - _marginSplit - _marginPanel;
            }
            if (_topright != null)
            {
                _topright.Left = horizontalPos + _marginSplit;
                _topright.Top = _marginPanel;
                _topright.Width = Width - horizontalPos - _marginSplit - _marginPanel;
                _topright.Height = verticalPos - _marginSplit - _marginPanel;
            }
            if (_bottomleft != null)
            {
                _bottomleft.Left = _marginPanel;
                _bottomleft.Top = verticalPos + _marginSplit;
                _bottomleft.Width = horizontalPos - _marginSplit - _marginPanel;
                _bottomleft.Height = h - verticalPos - _marginSplit - _marginPanel;

            }
            if (_bottomright != null)
            {
                _bottomright.Left = horizontalPos + _marginSplit;
                _bottomright.Top = verticalPos + _marginSplit;
                _bottomright.Width = Width - horizontalPos - _marginSplit - _marginPanel;
                _bottomright.Height = h - verticalPos - _marginSplit - _marginPanel;
            }

            // The arrow buttons sit at the right edge, pb_up just above the row gap and pb_down
            // just below it, and they are raised together with the preview lines so the child
            // panels never cover them. Example: verticalPos 150 and a 20-pixel button give
            // pb_up.Top 125 and pb_down.Top 155.
            pb_up.BringToFront();
            pb_down.BringToFront();
            pb_up.Left = pb_down.Left = this.Width - pb_up.Width - _marginPanel;
            pb_up.Top = verticalPos - _marginSplit - pb_up.Height;
            pb_down.Top = verticalPos + _marginSplit;
            pn_horizontal.BringToFront();
            pn_vertical.BringToFront();
            ResumeLayout();

            _donotreposition = false;
        }

        private void FourPanel_Resize(object sender, EventArgs e)
        {
            try
            {
                // Every resize lays the grid out again from the stored fractions and repaints the
                // gradient, which depends on Height. Exceptions are logged and reported in a
                // message box instead of leaving the event handler.
                Reposition();
                RefreshBackground();
            }
            catch (Exception ex)
            {
                SumoLogger.LogError(LogCategory.GUI_OPERATION, "Resize Error");
                SumoLogger.LogException(ex);
                SumoMessageBox.Show("Resize error occured. Please send the log to support@vendor.example (logs are found at View->Directories->Logs)");
            }
        }

        private void FourPanelTabControl_MouseDown(object sender, MouseEventArgs e)
        {
            int h = this.Height;
            // Presses at e.Y of 0 or less are ignored. A preview line is shown only when the press
            // falls strictly within _marginSplit of the current boundary. Example: a boundary at
            // 200 with _marginSplit 5 accepts X from 196 to 204. A press at the crossing shows
            // both lines.
            if (e.Button == System.Windows.Forms.MouseButtons.Left && e.Y > 0)
            {
                int horizontalPos = (int)(Width * _horizontalSplit);
                int verticalPos = (int)(h * _verticalSplit);
                this.pn_horizontal.Top = 0;
                this.pn_horizontal.Left = e.X;
                this.pn_horizontal.Height = Height;
                this.pn_horizontal.Visible = e.X > horizontalPos - _marginSplit && e.X < horizontalPos + _marginSplit;
                this.pn_vertical.Top = e.Y;
                this.pn_vertical.Width = Width;
                this.pn_vertical.Left = 0;
                this.pn_vertical.Visible = e.Y > verticalPos - _marginSplit && e.Y < verticalPos + _marginSplit;
            }
        }

        private void FourPanelTabControl_MouseUp(object sender, MouseEventArgs e)
        {
            int h = this.Height;
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Nothing happens unless MouseDown showed a preview line. SetSplitters clamps the
                // release point first, and then only the axis whose line is visible is turned back
                // into a fraction. Example: pn_horizontal.Left 300 in a 400-wide control gives
                // 0.75.
                if (this.pn_vertical.Visible || this.pn_horizontal.Visible)
                {
                    SetSplitters(e.X, e.Y);
                    if (this.pn_horizontal.Visible)
                    {
                        this._horizontalSplit = (float)this.pn_horizontal.Left / (float)Width;
                    }
                    if (this.pn_vertical.Visible)
                    {
                        this._verticalSplit = (float)this.pn_vertical.Top / (float)h;
                    }
                    // The previews are hidden and the background repainted after the new layout,
                    // before subscribers are notified.
                    Reposition();
                    this.pn_vertical.Visible = false;
                    this.pn_horizontal.Visible = false;
                    RefreshBackground();
                    if (SplitterMoved != null)
                    {
                        SplitterMoved.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        private void FourPanelTabControl_MouseMove(object sender, MouseEventArgs e)
        {
            // While a preview line is visible the mouse drags it. Otherwise the cursor shape shows
            // which boundary, if any, lies under the pointer, using the same tolerance as
            // MouseDown.
            if (pn_horizontal.Visible || this.pn_vertical.Visible)
            {
                SetSplitters(e.X, e.Y);
            }
            else
            {
                if (e.Y > 0)
                {
                    int h = this.Height;
                    int horizontalPos = (int)(this.Width * _horizontalSplit);
                    int verticalPos = (int)(h * _verticalSplit);

                    bool vsplit = e.X > horizontalPos - _marginSplit && e.X < horizontalPos + _marginSplit;
                    bool hsplit = e.Y > verticalPos - _marginSplit && e.Y < verticalPos + _marginSplit;
                    // Cross marks the intersection, where a press starts dragging both boundaries
                    // at once.
                    if (vsplit && hsplit)
                    {
                        Cursor = Cursors.Cross;
                    }
                    else if (vsplit)
                    {
                        Cursor = Cursors.VSplit;
                    }
                    else if (hsplit)
                    {
                        Cursor = Cursors.HSplit;
                    }
                    else
                    {
                        Cursor = Cursors.Arrow;
                    }
                }
            }
        }

        protected void RefreshBackground()
        {
            // Invalidate(false) marks only this control's surface, not its children, and Update
            // paints it at once, so the gaps show their new positions immediately.
            Invalidate(false);
            Update();
        }

        protected void DrawBackground(Graphics gr)
        {
            // The gradient runs from top to bottom over the full height, so it shows in the
            // margins and in the gaps between the panels.
            LinearGradientBrush br = new LinearGradientBrush(new Point(0, 0), new Point(0, this.Height), PanelsBackTop, PanelsBackBottom);
            gr.FillRectangle(br, 0, 0, this.Width, this.Height);
            _refcount++;
        }
        private void FourPanelControl_MouseLeave(object sender, EventArgs e)
        {
            // Restores the default cursor so a split cursor does not stay after the pointer
            // leaves.
            this.Cursor = Cursors.Arrow;
        }

        private void FourPanelTabControl_Paint(object sender, PaintEventArgs e)
        {
            DrawBackground(e.Graphics);
        }

        private void pb_up_Click(object sender, EventArgs e)
        {
            // Moves the row boundary to 20% of the height, which enlarges the bottom row, then
            // lays out, repaints and notifies the same way a finished drag does.
            _verticalSplit = 0.2f;

            Reposition();
            RefreshBackground();
            if (SplitterMoved != null)
            {
                SplitterMoved.Invoke(this, EventArgs.Empty);
            }
        }

        private void pb_down_Click(object sender, EventArgs e)
        {

            // Moves the row boundary to 80% of the height, which enlarges the top row, then lays
            // out, repaints and notifies the same way a finished drag does.
            _verticalSplit = 0.8f;

            Reposition();
            RefreshBackground();
            if (SplitterMoved != null)
            {
                SplitterMoved.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the two preview lines and the two arrow buttons and wires the paint, mouse and
        /// resize handlers that drive the drag logic. The designer locations here are replaced by
        /// Reposition and the mouse handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.pn_horizontal = new System.Windows.Forms.Panel();
            this.pn_vertical = new System.Windows.Forms.Panel();
            this.pb_up = new System.Windows.Forms.PictureBox();
            this.pb_down = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pb_up)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_down)).BeginInit();
            this.SuspendLayout();
            // 
            // pn_horizontal
            // 
            this.pn_horizontal.BackColor = System.Drawing.Color.Black;
            this.pn_horizontal.Location = new System.Drawing.Point(224, 122);
            this.pn_horizontal.Margin = new System.Windows.Forms.Padding(4);
            this.pn_horizontal.Name = "pn_horizontal";
            this.pn_horizontal.Size = new System.Drawing.Size(1, 246);
            this.pn_horizontal.TabIndex = 0;
            // 
            // pn_vertical
            // 
            this.pn_vertical.BackColor = System.Drawing.Color.Black;
            this.pn_vertical.Location = new System.Drawing.Point(71, 158);
            this.pn_vertical.Margin = new System.Windows.Forms.Padding(4);
            this.pn_vertical.Name = "pn_vertical";
            this.pn_vertical.Size = new System.Drawing.Size(267, 1);
            this.pn_vertical.TabIndex = 1;
            // 
            // pb_up
            // 
            this.pb_up.BackColor = System.Drawing.Color.White;
            this.pb_up.BackgroundImage = global::Sumo.Properties.Resources.doublearrowup;
            this.pb_up.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pb_up.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pb_up.Location = new System.Drawing.Point(294, 114);
            this.pb_up.Name = "pb_up";
            this.pb_up.Size = new System.Drawing.Size(20, 20);
            this.pb_up.TabIndex = 2;
            this.pb_up.TabStop = false;
            this.pb_up.Click += new System.EventHandler(this.pb_up_Click);
            // 
            // pb_down
            // 
            this.pb_down.BackColor = System.Drawing.Color.White;
            this.pb_down.BackgroundImage = global::Sumo.Properties.Resources.doublearrowdown;
            this.pb_down.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pb_down.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pb_down.Location = new System.Drawing.Point(294, 192);
            this.pb_down.Name = "pb_down";
            this.pb_down.Size = new System.Drawing.Size(20, 20);
            this.pb_down.TabIndex = 3;
            this.pb_down.TabStop = false;
            this.pb_down.Click += new System.EventHandler(this.pb_down_Click);
            // 
            // FourPanelControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pb_down);
            this.Controls.Add(this.pb_up);
            this.Controls.Add(this.pn_vertical);
            this.Controls.Add(this.pn_horizontal);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "FourPanelControl";
            this.Size = new System.Drawing.Size(408, 315);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.FourPanelTabControl_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FourPanelTabControl_MouseDown);
            this.MouseLeave += new System.EventHandler(this.FourPanelControl_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FourPanelTabControl_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FourPanelTabControl_MouseUp);
            this.Resize += new System.EventHandler(this.FourPanel_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.pb_up)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_down)).EndInit();
            this.ResumeLayout(false);
        }

    }
}
