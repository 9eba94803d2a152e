using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Sumo.GUI.Basic.ScrollBars
{
    /// <remarks>
    /// DyScrollBar works similar to standard horizontal or vertical scrollbar. It
    /// can be bounded, so it can't assume values out of the maximum/minimum values.
    /// Also, those values are changing according to PreferedMaximum/Minimum or Value if
    /// the value is out of range.
    /// The thumbnail of the bar has a fixed size set by ViewArea property, for which
    /// it displays the value bounds simultaneously.
    ///
    /// It also supports attaching to control - when a control is attached, it
    /// also takes the mouse wheel to control its value. By default, the mouse
    /// wheel is used to navigate vertically, hence horizontal scrollbar isn't
    /// attached. If set with WheelShift properties, the meanings are reversed.
    /// If the control is shifted, it will go horizontally.
    ///
    /// Wherever the value of the scrollbar, the button scroll will scroll to the left
    /// or up (works for horizontal and vertical scrollers respectively)
    /// with SmallChange as the step. On the other end, scroll down or right with the
    /// Maximum being the maximum value.
    /// The page scroll (clicking beside the thumbnail) scrolls left/up by LargeViewProportion
    /// of the ViewArea. On the other end, page scroll down or right.
    /// The wheel scroll is scrolling by WheelViewProportion of the ViewArea (for 120
    /// of Wheell.Delta - usually one tick of a mouse wheel).
    /// </remarks>
    class DyScrollBar : UserControl
    {
        #region Properties
        #region ButtonArea
        /// <summary>
        /// Width of the arrow button in pixels,
        /// where the user can click to go one step.
        /// </summary>
        public float ButtonArea { get; set; }
        #endregion

        #region Minimum
        /// <summary>
        /// Final minimum value of the scrollbar.
        /// Calculated from Value and PreferredMinimum.
        /// </summary>
        public float Minimum { get; protected set; }
        #endregion

        #region Maximum
        /// <summary>
        /// Final maximum value of the scrollbar.
        /// Calculated from Value and PreferredMaximum.
        /// </summary>
        public float Maximum { get; protected set; }
        #endregion

        #region ViewArea
        /// <summary>
        /// Width of the thumnail given the range. If ViewArea is 0.1 and
        /// Preferred Minimum and Maximum are 0 and 1, that means, that 10 pages
        /// would fit into the scrollbar area, and so on.
        /// </summary>
        public float ViewArea { get; set; }
        #endregion

        #region LargeViewProportion
        /// <summary>
        /// On page scroll, scroll by LargeViewProportion of the thumbnail.
        /// Thus, if LargeViewProportion is 0.5, scroll by half thumnail area.
        /// </summary>
        public float LargeViewProportion { get; set; }
        #endregion

        #region WheelViewProportion
        /// <summary>
        /// On wheel scroll, scroll by WheelViewProportion of the thumbnail
        /// for each 120 ticks of the Delta parameter. Typically, 120 ticks
        /// is one tick of the wheel, but in some situations, it can scroll
        /// more, based on mouse settings.
        /// </summary>
        public float WheelViewProportion { get; set; }
        #endregion

        #region SmallChange
        /// <summary>
        /// On button scroll, scroll by SmallChange.
        /// </summary>
        public float SmallChange { get; set; }
        #endregion

        #region Value
        float _value;
        /// <summary>
        /// Current value of the scrollbar.
        /// When this value changes and its the internal probelm of DyScrollBar,
        /// which happens, when 1) traget value not in Minimum/Maximum
        /// 2) the thumbnail is dragged - nothing is suppossed to change during thumbnail drag
        /// , preferred minimum, and maximum are adjusted, so the value isn't out of
        /// reasonable bounds.
        /// </summary>
        public float Value
        {
            get { return _value; }
            set
            {
                // Holds the old value so ValueChanged is raised only on a real change. Reassigning
                // the same value just recomputes Minimum and Maximum.
                var change = _value;

                // Clamping runs before the NaN check. NaN fails both comparisons, passes through,
                // and is rejected below, leaving _value untouched.
                if (Bounded)
                {
                    if (value > Maximum)
                        value = Maximum;
                    if (value < Minimum)
                        value = Minimum;
                }

                if (float.IsNaN(value))
                    throw new InvalidOperationException("Can't set scrollbar value to NaN");

                _value = value;

                // During a thumb drag the range stays frozen, so the mapping from position to
                // value doesn't shift under the cursor. MouseUp reassigns Value afterwards.
                // Otherwise Minimum = min(PreferredMinimum, value) and Maximum =
                // max(PreferredMaximum, value); e.g. preferred 0..100 with value 130 gives 0..130.
                if (_state != ScrollbarState.ThumbnailDrag)
                {
                    // if not Thumbnail dragged, value used in Minimum/Maximum
                    if (_value < PreferredMinimum)
                        Minimum = _value;
                    else
                        Minimum = PreferredMinimum;

                    if (_value > PreferredMaximum)
                        Maximum = _value;
                    else
                        Maximum = PreferredMaximum;
                }

                // Raised after Minimum and Maximum are updated, so handlers see the final range.
                if (change != _value && ValueChanged != null)
                    ValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Event handler called when the value of the scrollbar changes.
        /// </summary>
        public event EventHandler ValueChanged;

        #endregion

        float _preferredMin;
        /// <summary>
        /// Preferred minimum value. The real minimum is the smaller
        /// of this value and the current value.
        /// </summary>
        public float PreferredMinimum 
        {
            get { return _preferredMin; }
            set
            {
                // Applied whatever Bounded is set to; a value below the new preferred minimum
                // keeps Minimum at the value.
                _preferredMin = value;
                // set real minimum if value out of bounds
                if (value < _value)
                    Minimum = value;
                else
                    Minimum = _value;
            }
        }

        /// <summary>
        /// The default range is 0..100, with PreferredMinimum starting at 0.
        /// </summary>
        float _preferredMax = 100;
        /// <summary>
        /// Preferred maximum value. The real maximum is the larger
        /// of this value and the current value.
        /// </summary>
        public float PreferredMaximum
        {
            get { return _preferredMax; }
            set
            {
                _preferredMax = value;
                // set real maximum if value out of bounds
                if (value > _value)
                    Maximum = value;
                else
                    Maximum = _value;
            }
        }

        public bool Bounded { get; set; }
        public bool Vertical { get; set; }

        Control _attached = null;
        public Control AttachedToControl
        {
            get { return _attached; }
            set
            {
                // Unsubscribes before reassigning, so the previous control stops driving this bar
                // and assigning the same control twice never subscribes twice.
                if (_attached != null)
                    _attached.MouseWheel -= _attached_MouseWheel;

                _attached = value;

                if (_attached != null)
                    _attached.MouseWheel += _attached_MouseWheel;
            }
        }

        public bool WheelShift { get; set; }

        /// <summary>
        /// Which part of the bar the left button went down on; GetState picks it from the mouse
        /// position along the bar.
        /// </summary>
        private enum ScrollbarState
        {
            None,
            ArrowDecrease,
            ArrowIncrease,
            ViewAreaDecrease,
            ViewAreaIncrease,
            ThumbnailDrag
        }

        #region ThumbBrush
        public Brush ThumbBrush { get; set; }
        #endregion

        #region ArrowPen
        public Pen ArrowPen { get; set; }
        #endregion

        Pen _pn = new Pen(Color.Black);
        SolidBrush _br = new SolidBrush(Color.Black);
        #endregion
        #region Implementation
        ScrollbarState _state;
        float _thumbnaildiff = 0;

        float _layout_start;
        float _layout_area;
        float _layout_location;
        float _layout_thumbnailSize;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Timer tm_scroller;
        #endregion
        #region Constructor
        public DyScrollBar()
        {
            // Dragging and auto-repeat call Refresh on every step; double buffering keeps those
            // repaints from flickering.
            this.DoubleBuffered = true;
            InitializeComponent();
            ButtonArea = 20;
            ViewArea = 20;
            SmallChange = 1;
            LargeViewProportion = 0.5f;
            WheelViewProportion = 0.000833f;

            Bounded = false;
            Maximum = PreferredMaximum;

            // The timer runs for the control's whole life; Tick does nothing unless an arrow or
            // page area is held.
            tm_scroller.Start();

            this.GotFocus += DyScrollBar_GotFocus;

            ThumbBrush = new SolidBrush(Color.FromArgb(205, 205, 205));
            BackColor = Color.FromArgb(240, 240, 240);
            ArrowPen = new Pen(Color.FromArgb(96, 96, 96), 3.0f);
            ArrowPen.StartCap = LineCap.Square;
        }
        #endregion

        /// <summary>
        /// Hands focus to the attached control, since WinForms delivers MouseWheel to the focused
        /// control; clicking the bar then doesn't take the wheel away from it.
        /// </summary>
        private void DyScrollBar_GotFocus(object sender, EventArgs e)
        {
            if (_attached != null)
            {
                _attached.Focus();
            }
        }

        #region Drawing
        private void DyScrollBar_Paint(object sender, PaintEventArgs e)
        {
            float max = Vertical ? Height - 1 : Width - 1;
            float sz = Vertical ? Width - 1 : Height - 1;
            var gr = e.Graphics;

            // Vertical bars are drawn as horizontal ones rotated 90 degrees, so all layout below
            // is in along-axis coordinates, the same ones the mouse handlers read from e.Y.
            if (Vertical)
            {
                gr.RotateTransform(90);
                gr.TranslateTransform(0, -sz);
            }

            // Number of thumb widths in the range. Example: Width 459, ButtonArea 20, range
            // 0..100, ViewArea 20 give rng 5, track 418, thumb 418/6 ≈ 69.7, travel ≈ 348.3 and
            // start ≈ 54.8; Value 50 puts the thumb centre at ≈ 229.
            float rng = (Maximum - Minimum) / ViewArea;
            // normalized value (used for thumbnail move calculation)
            float normval = (Maximum > Minimum) ? (Value - Minimum) / (Maximum - Minimum) : 0.5f;

            // size and the placement of the thumbnail is calculated from the viewable area
            float fwh = max - 2 * ButtonArea;

            // Cached for GetState and the drag math, so hit-testing always uses the layout of the
            // last paint.
            _layout_thumbnailSize = fwh / (rng + 1);
            _layout_area = fwh - _layout_thumbnailSize;
            _layout_start = ButtonArea + _layout_thumbnailSize / 2;
            _layout_location = _layout_start + normval * _layout_area;


            gr.SmoothingMode = SmoothingMode.AntiAlias;

            // arrow
            gr.DrawLine(ArrowPen, ButtonArea * 0.4f, sz * 0.5f, ButtonArea * 0.6f, sz * 0.25f);
            gr.DrawLine(ArrowPen, ButtonArea * 0.4f, sz * 0.5f, ButtonArea * 0.6f, sz * 0.75f);

            gr.DrawLine(ArrowPen, max - ButtonArea * 0.4f, sz * 0.5f, max - ButtonArea * 0.6f, sz * 0.25f);
            gr.DrawLine(ArrowPen, max - ButtonArea * 0.4f, sz * 0.5f, max - ButtonArea * 0.6f, sz * 0.75f);

            // thumbnail
            gr.FillRectangle(ThumbBrush, _layout_location - _layout_thumbnailSize / 2, 0, _layout_thumbnailSize, sz);

            var sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
        }
        #endregion
        #region Mouse manipulation
        private void _attached_MouseWheel(object sender, MouseEventArgs e)
        {
            // XOR: with WheelShift false the bar reacts only without Shift, and with WheelShift
            // true only with Shift. A vertical and a horizontal bar attached to one control thus
            // split the wheel.
            if (WheelShift ^ Control.ModifierKeys.HasFlag(Keys.Shift))
            {
                return;
            }
            // don't scroll if CTRL pressed (zooming)
            if (Control.ModifierKeys.HasFlag(Keys.Control)) {
                return;
            }
            // A positive Delta (wheel turned away from the user) lowers the value. Example: Delta
            // 120, ViewArea 300, proportion 0.000833 moves by ≈ 30. Clamped only when Bounded.
            Value -= e.Delta * ViewArea * WheelViewProportion;
            Refresh();
        }

        float _mpos;
        private void DyScrollBar_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                _mpos = Vertical ? e.Y : e.X;
                _state = GetState(_mpos);
                switch (_state)
                {
                    case ScrollbarState.ThumbnailDrag:
                        // An empty range or a zero-length track has no position-to-value mapping,
                        // so the press is ignored instead of dividing by zero.
                        if (_layout_area <= 0 || Maximum - Minimum <= 0)
                            _state = ScrollbarState.None;
                        else
                        {
                            var nloc = (_mpos - _layout_start) / _layout_area * (Maximum - Minimum) + Minimum;
                            // Offset between the current value and the value under the cursor, so
                            // grabbing the thumb off-centre doesn't make it jump.
                            _thumbnaildiff = Value - nloc;
                        }
                        break;
                    default:
                        // The first step happens at once; the next 5 timer ticks are then skipped
                        // before auto-repeat begins.
                        _delay = 0;
                        tm_scroller_Tick(sender, e);
                        _delay = 5;
                        break;
                }
            }
        }

        private void DyScrollBar_MouseUp(object sender, MouseEventArgs e)
        {
            bool refresh = true;
            ScrollbarState state = _state;
            _state = ScrollbarState.None;
            switch (state)
            {
                case ScrollbarState.ThumbnailDrag:
                    // Reassigning the same value raises no ValueChanged but recomputes Minimum and
                    // Maximum, which were frozen during the drag.
                    Value = _value;
                    break;

                default:
                    refresh = false;
                    break;
            }
            if (refresh) Refresh();

        }

        private void DyScrollBar_MouseMove(object sender, MouseEventArgs e)
        {
            bool refresh = true;
            // Stored even when not dragging, so page auto-repeat in the timer knows where the
            // cursor is now.
            _mpos = Vertical ? e.Y : e.X;
            switch (_state)
            {
                case ScrollbarState.ThumbnailDrag:
                    // SetBoundedValue clamps to the frozen range even when Bounded is false, so a
                    // drag never widens it.
                    if (_layout_area > 0 && Maximum > Minimum)
                        SetBoundedValue((_mpos - _layout_start) / _layout_area * (Maximum - Minimum) + Minimum + _thumbnaildiff);
                    break;
                default:
                    refresh = false;
                    break;
            }
            if (refresh)
                Refresh();
        }
        #endregion

        #region Implementation
        int _delay;

        private void tm_scroller_Tick(object sender, EventArgs e)
        {
            if (_delay > 0)
            {
                _delay--;
                return;
            }

            bool refresh = true;

            switch (_state)
            {
                // Arrow steps go through Value, so they are clamped only when Bounded; an
                // unbounded bar widens its range as it steps past the ends.
                case ScrollbarState.ArrowIncrease: Value += SmallChange; break;
                case ScrollbarState.ArrowDecrease: Value -= SmallChange; break;
                case ScrollbarState.ViewAreaIncrease:
                    // Page repeat continues only while the cursor is on the same side of the
                    // thumb, so it stops once the thumb reaches the cursor.
                    if (GetState(_mpos) == _state) SetBoundedValue(Value + ViewArea * LargeViewProportion);
                    else refresh = false;
                    break;
                case ScrollbarState.ViewAreaDecrease:
                    if (GetState(_mpos) == _state) SetBoundedValue(Value - ViewArea * LargeViewProportion);
                    else refresh = false;
                    break;
                default:
                    refresh = false;
                    break;
            }
            if (refresh) Refresh();
        }

        private ScrollbarState GetState(float mpos)
        {
            float sz = Vertical ? Height - 1 : Width - 1;
            // Arrow zones are tested first and win over the thumb and track where they overlap. A
            // state is always returned; None never comes from here.
            if (mpos < ButtonArea) return ScrollbarState.ArrowDecrease;
            if (mpos > sz - ButtonArea) return ScrollbarState.ArrowIncrease;

            if (mpos < _layout_location - _layout_thumbnailSize / 2)
                return ScrollbarState.ViewAreaDecrease;
            if (mpos > _layout_location + _layout_thumbnailSize / 2)
                return ScrollbarState.ViewAreaIncrease;
            return ScrollbarState.ThumbnailDrag;
        }

        public void SetBoundedValue(float value)
        {
            // Clamps to the current Minimum and Maximum whatever Bounded is set to.
            if (value > Maximum)
                value = Maximum;
            if (value < Minimum)
                value = Minimum;
            Value = value;
        }
        #endregion

        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tm_scroller = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // tm_scroller
            // 
            this.tm_scroller.Tick += new System.EventHandler(this.tm_scroller_Tick);
            // 
            // DyScrollBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DyScrollBar";
            this.Size = new System.Drawing.Size(459, 20);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.DyScrollBar_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DyScrollBar_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DyScrollBar_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.DyScrollBar_MouseUp);
            this.ResumeLayout(false);
        }
        #endregion
    }

}
