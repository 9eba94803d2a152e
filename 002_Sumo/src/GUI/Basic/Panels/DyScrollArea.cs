/*
 * Makes a panel scroll by moving its child controls itself rather than through the built-in panel
 * scrolling, driven by two DyScrollBar instances: vbar docked on the right and hbar inside a
 * bottom SplitContainer strip. On each resize, UpdateScrollbar measures the children's bounds and
 * works out the visible area. It then either hides a bar or sets its view size and range. When a
 * bar's value changes, its handler shifts every child by the difference from the stored offset
 * (_autoVerticalVal or _autoHorizontalVal). UpdateScrollbar adds that offset back to recover
 * unscrolled extents, so the offset must always match how far the children have actually been
 * moved.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Sumo.GUI.Basic.ScrollBars;
using Sumo.Support.Logging;

namespace Sumo.GUI.Basic.Panels
{
    /// <summary>
    /// Simple panel implementation, auto scrollable.
    /// Scroll areas are autocomputed, if so, and based on the min/max values
    /// of the children components (sizes), or the wanted sizes of all controls.
    /// Can still be anchored and dockable in the PanelType like the standard panels
    /// (Panel type so the scrollbar works. The scrollbar handling might not work)
    /// </summary>
    class DyScrollArea : Panel
    {
        #region Properties
        #region ScrollBar
        /// <summary>
        /// DyScrollBar, that handles the scrolling of the panel.
        /// </summary>
        public DyScrollBar VerticalScrollBar { get { return vbar; } }
        public DyScrollBar HorizontalScrollBar { get { return hbar; } }

        #endregion

        #region ShowScrollbars

        /// <summary>
        /// Used as the top padding, as the bottom padding when the scrollbars are hidden, and
        /// (halved) as the minimum width of the corner beside the horizontal bar.
        /// </summary>
        int _radius;
        bool _showscroll;
        /// <summary>
        /// Showing sets the splitter so hbar's panel is as wide as the panel minus vbar, e.g. 180 −
        /// 20 = 160, and makes the strip as tall as vbar is wide, so both bars have the same
        /// thickness. A later UpdateScrollbar can hide vbar again when AutoVertical is on and the
        /// content fits.
        /// </summary>
        public bool ShowScrollbars
        {
            get
            {
                return _showscroll;
            }
            set
            {
                _showscroll = value;
                if (_showscroll)
                {
                    Padding = new Padding(0, _radius, 0, 0);
                    sc_bottom.Show();
                    vbar.Show();
                    
                    sc_bottom.Panel2MinSize = _radius / 2;
                    sc_bottom.SplitterDistance = sc_bottom.Width - vbar.Width;
                    sc_bottom.Height = vbar.Width;
                }
                else
                {
                    Padding = new Padding(0, _radius, 0, _radius);
                    sc_bottom.Hide();
                    vbar.Hide();
                }
                
            }
        }
        #endregion

        #region AutoVerticalScroll
        int _autoVerticalVal;
        bool _autoVertical;

        /// <summary>
        /// Whether the vertical scrollbar appears when needed based on vertical
        /// component sizes.
        /// </summary>
        public bool AutoVertical
        {
            get
            {
                return _autoVertical;
            }
            set
            {
                // The early return avoids attaching the wheel handler twice and resetting the
                // offset when nothing changed.
                if (value == _autoVertical)
                    return;
                _autoVertical = value;

                if (_autoVertical)
                {
                    vbar.Bounded = true;
                    vbar.PreferredMinimum = 0;

                    // Attaching lets the mouse wheel over this panel drive vbar.
                    vbar.AttachedToControl = this;
                    _autoVerticalVal = 0;
                    DyPanel_Resize(this, EventArgs.Empty);
                }
                else
                {
                    // Detaching removes the wheel hookup; vbar_ValueChanged also ignores values
                    // while AutoVertical is off.
                    vbar.AttachedToControl = null;
                    vbar.Hide();
                }
            }
        }
        #endregion
        #region AutoHorizontalScroll
        int _autoHorizontalVal;
        bool _autoHorizontal;

        /// <summary>
        /// Whether the horizontal scrollbar appears when needed based on horizontal
        /// component sizes.
        /// </summary>
        public bool AutoHorizontal
        {
            get
            {
                return _autoHorizontal;
            }
            set
            {
                if (value == _autoHorizontal)
                    return;
                _autoHorizontal = value;

                if (_autoHorizontal)
                {
                    hbar.Bounded = true;
                    hbar.PreferredMinimum = 0;

                    hbar.AttachedToControl = this;
                    _autoHorizontalVal = 0;
                    DyPanel_Resize(this, EventArgs.Empty);
                }
                else
                {
                    hbar.AttachedToControl = null;
                    hbar.Hide();
                }
            }
        }
        #endregion

        #region AutoVerticalVal
        /// <summary>
        /// Determines how much (pixels) will be shifted the controls in the panel.
        /// </summary>
        public int AutoVerticalVal 
        {
            get { return _autoVerticalVal; }
            // Only records the shift and recomputes the bars; children are not moved here, so the
            // value must equal how far they already sit from their unscrolled positions.
            set 
            {
                _autoVerticalVal = value;
                DyPanel_Resize(this, EventArgs.Empty);
            } 
        }
        public int AutoHorizontalVal 
        { 
            get { return _autoHorizontalVal; }
            set 
            { 
                _autoHorizontalVal = value;
                DyPanel_Resize(this, EventArgs.Empty);
            } 
        }
        #endregion
        #endregion
        #region Constructor
        public DyScrollArea()
        {
            InitializeComponent();
            vbar.BringToFront();
            this.Resize += DyPanel_Resize;
            vbar.ValueChanged += vbar_ValueChanged;
            hbar.ValueChanged += hbar_ValueChanged;
            // Handlers are subscribed first so the resize pass run by this setter sees a fully
            // wired panel. AutoHorizontal already starts false, so the next line returns early and
            // leaves hbar unattached.
            AutoVertical = true;
            AutoHorizontal = false;
        }
        #endregion
        #region Implementation
        #region General
        private void DyPanel_Scroll(object sender, ScrollEventArgs e)
        {
            Invalidate(false);
            Update();
        }
        private void DyPanel_Resize(object sender, EventArgs e)
        {
            try
            {
                // Failures are logged and reported to the user instead of escaping the Resize
                // event.
                UpdateScrollbar();
            }
            catch(Exception ex)
            {
                SumoLogger.LogError(LogCategory.GUI_OPERATION, "Resize Error");
                SumoLogger.LogException(ex);
                SumoMessageBox.Show("Resize error occured. Please send the log to helpdesk@vendor.example (logs are found at View->Directories->Logs)");
            }
        }
        #endregion
        static SolidBrush _br = new SolidBrush(Color.White);

        /// <summary>
        /// Extra space added above the topmost child and below the bottom child when measuring the
        /// vertical extent; horizontal measuring adds none.
        /// </summary>
        protected int _autoVerticalMarginTop = 5;
        protected int _autoVerticalMarginBottom = 5;

        /// <summary>
        /// Sets autoscroll area parameters according to child control
        /// placement. Called when resize is happening.
        /// </summary>
        public void UpdateScrollbar()
        {
            // Re-adding keeps the bars inside this panel, and the bring-to-front calls keep them
            // above the children, with vbar on top.
            Controls.Add(vbar);
            Controls.Add(sc_bottom);
            sc_bottom.Panel1.Controls.Add(hbar);
            sc_bottom.BringToFront();
            vbar.BringToFront();

            // vbar is docked right, so its Left is the width left for content once vertical
            // scrolling is possible.
            int maxwidth = (AutoVertical || vbar.Visible) ? vbar.Left : Width;
            int maxheight = (AutoHorizontal || sc_bottom.Visible) ? Height - sc_bottom.Height : Height;
            
            maxheight -= Padding.Top + Padding.Bottom;

            if (AutoVertical)
            {
                // first step - compute from the children
                int maxtop = 0, mintop = 0;
                // Child bounds are in current, already shifted coordinates. mintop starts at 0, so
                // only children above the origin lower it.
                foreach (Control c in Controls)
                {
                    if (c == hbar || c == vbar || c == sc_bottom)
                        continue;
                    if (c.Top + c.Height > maxtop)
                        maxtop = c.Top + c.Height;
                    if (c.Top < mintop)
                        mintop = c.Top;
                }

                // Adding the offset back gives unscrolled extents. Example: children span 0..300,
                // scrolled by 40, so the loop gives −40..260, and with margins this becomes
                // −5..305. At a visible height of 200, ViewArea is 200, PreferredMaximum is 105
                // and PreferredMinimum is −5.
                mintop += _autoVerticalVal - _autoVerticalMarginTop;
                maxtop += _autoVerticalVal + _autoVerticalMarginBottom;

                if (maxtop - mintop <= maxheight)
                {
                    // When Value changes, ValueChanged fires and vbar_ValueChanged moves the
                    // children back by the old offset.
                    vbar.Value = 0;
                    vbar.PreferredMaximum = 0;
                    vbar.Hide();
                }
                else
                {
                    vbar.ViewArea = maxheight;
                    vbar.PreferredMaximum = maxtop - maxheight;
                    vbar.PreferredMinimum = mintop;
                    // Content may have shrunk. Clamping the value raises ValueChanged, which moves
                    // the children to match.
                    if (vbar.Value > vbar.PreferredMaximum)
                        vbar.Value = vbar.PreferredMaximum;
                    vbar.Show();
                }
            }

            if (AutoHorizontal)
            {
                // first step - compute from the children
                int maxleft = 0;
                foreach (Control c in Controls)
                {
                    if (c == hbar || c == vbar || c == sc_bottom)
                        continue;
                    // Only right edges are measured; there is no left margin or negative minimum
                    // here.
                    if (c.Left + c.Width > maxleft)
                        maxleft = c.Left + c.Width;
                }

                maxleft += _autoHorizontalVal;

                if (maxleft <= maxwidth)
                {
                    hbar.Value = 0;
                    hbar.PreferredMaximum = 0;
                    hbar.Hide();
                }
                else
                {
                    hbar.ViewArea = maxwidth;
                    // Example: content reaching 250 in a 180-wide view gives a range of 0..70.
                    hbar.PreferredMaximum = maxleft - maxwidth;
                    if (hbar.Value > hbar.PreferredMaximum)
                        hbar.Value = hbar.PreferredMaximum;
                    hbar.Show();
                }
            }
        }

        /// <summary>
        /// Example: the value goes from 30 to 50, so diff is 20, every control's Left drops by 20,
        /// and the offset becomes 50. The docked vbar and sc_bottom are in Controls too; the layout
        /// run by ResumeLayout places docked controls by their Dock setting again.
        /// </summary>
        void hbar_ValueChanged(object sender, EventArgs e)
        {
            if (AutoHorizontal)
            {
                SuspendLayout();
                
                // Truncating to int keeps the stored offset and the child moves in whole pixels.
                var v = (int)hbar.Value;
                var diff = v - _autoHorizontalVal;
                
                _autoHorizontalVal = (int)v;

                foreach (Control c in Controls)
                {
                    c.Left -= diff;
                }
                ResumeLayout();
            }
        }

        void vbar_ValueChanged(object sender, EventArgs e)
        {
            if (AutoVertical)
            {
                SuspendLayout();

                var v = (int)vbar.Value;
                var diff = v - _autoVerticalVal;
                
                _autoVerticalVal = (int)v;
                
                foreach (Control c in Controls)
                {
                    c.Top -= diff;
                }
                ResumeLayout();
            }
        }
        #endregion

        #region Component Designer generated code
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Bottom strip: hbar sits in Panel1, and the fixed Panel2 is the corner below vbar.
        /// </summary>
        private System.Windows.Forms.SplitContainer sc_bottom;
        private DyScrollBar hbar;
        private DyScrollBar vbar;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// vbar has WheelShift false and hbar true, so a plain wheel moves vbar and Shift+wheel
        /// moves hbar, once each is attached.
        /// </summary>
        private void InitializeComponent()
        {
            this.sc_bottom = new System.Windows.Forms.SplitContainer();
            this.hbar = new Sumo.GUI.Basic.ScrollBars.DyScrollBar();
            this.vbar = new Sumo.GUI.Basic.ScrollBars.DyScrollBar();
            ((System.ComponentModel.ISupportInitialize)(this.sc_bottom)).BeginInit();
            this.sc_bottom.Panel1.SuspendLayout();
            this.sc_bottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // sc_bottom
            // 
            this.sc_bottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.sc_bottom.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.sc_bottom.IsSplitterFixed = true;
            this.sc_bottom.Location = new System.Drawing.Point(0, 0);
            this.sc_bottom.Name = "sc_bottom";
            // 
            // sc_bottom.Panel1
            // 
            this.sc_bottom.Panel1.Controls.Add(this.hbar);
            this.sc_bottom.Size = new System.Drawing.Size(180, 100);
            this.sc_bottom.SplitterDistance = 101;
            this.sc_bottom.SplitterWidth = 1;
            this.sc_bottom.TabIndex = 0;
            this.sc_bottom.Visible = false;
            // 
            // hbar
            // 
            this.hbar.AttachedToControl = null;
            this.hbar.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this.hbar.Bounded = true;
            this.hbar.ButtonArea = 20F;
            this.hbar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.hbar.LargeViewProportion = 0.5F;
            this.hbar.Location = new System.Drawing.Point(0, 80);
            this.hbar.Name = "hbar";
            this.hbar.PreferredMaximum = 100F;
            this.hbar.PreferredMinimum = 0F;
            this.hbar.Size = new System.Drawing.Size(101, 20);
            this.hbar.SmallChange = 1F;
            this.hbar.TabIndex = 0;
            this.hbar.Value = 0F;
            this.hbar.Vertical = false;
            this.hbar.ViewArea = 20F;
            this.hbar.WheelShift = true;
            this.hbar.WheelViewProportion = 0.000833F;
            // 
            // vbar
            // 
            this.vbar.AttachedToControl = null;
            this.vbar.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this.vbar.Bounded = true;
            this.vbar.ButtonArea = 20F;
            this.vbar.Dock = System.Windows.Forms.DockStyle.Right;
            this.vbar.LargeViewProportion = 0.5F;
            this.vbar.Location = new System.Drawing.Point(180, 0);
            this.vbar.Name = "vbar";
            this.vbar.PreferredMaximum = 100F;
            this.vbar.PreferredMinimum = 0F;
            this.vbar.Size = new System.Drawing.Size(20, 100);
            this.vbar.SmallChange = 1F;
            this.vbar.TabIndex = 0;
            this.vbar.Value = 0F;
            this.vbar.Vertical = true;
            this.vbar.ViewArea = 20F;
            this.vbar.WheelShift = false;
            this.vbar.WheelViewProportion = 0.000833F;
            // 
            // DyScrollArea
            // 
            this.Controls.Add(this.sc_bottom);
            this.Controls.Add(this.vbar);
            this.Scroll += new System.Windows.Forms.ScrollEventHandler(this.DyPanel_Scroll);
            this.sc_bottom.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sc_bottom)).EndInit();
            this.sc_bottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
