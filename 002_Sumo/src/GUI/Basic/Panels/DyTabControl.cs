/*
 * Draws a strip of chevron-shaped tab buttons in the top panel of a split container and shows one
 * docked page at a time in the bottom panel, with a default page used when none is chosen.
 * Painting walks Pages in order, skipping repeated TabIndex values, and records the first and last
 * visible button ids, the strip's end x and the clip width. Hit testing, hover and scrolling all
 * read those values, so they reflect the most recent paint. Clicks are resolved through an
 * off-screen bitmap in which each button is filled with a colour that encodes its position plus
 * one. Mouse handlers drive a small state machine of click, drag and scroll-pill states, a scroll
 * timer shifts FirstButtonX, and a blink timer flashes pages passed to BlinkPage.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Media;
using System.Windows.Forms;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;

namespace Sumo.GUI.Basic.Panels
{
    /// <summary>Tab control that draws its own tab buttons above the pages.</summary>
    internal class DyTabControl : UserControl 
    {
        /// <summary>Index of selected tab.</summary>
        private int _selectedtabindex;

        /// <summary>Currently selected tab.</summary>
        private DyTabPage _selectedtab;

        /// <summary>Space between selected tab buttons.</summary>
        private int _buttonmargin;

        /// <summary>Width of tab button.</summary>
        private int _buttonwidth;

        /// <summary>Pen to draw lines.</summary>
        private readonly Pen _pn = new Pen(Color.Black, 2);

        /// <summary>Brush used to draw texts and to fill objects.</summary>
        private readonly SolidBrush _br = new SolidBrush(Color.Black);

        /// <summary>Map used when clicking a button to select a tab.</summary>
        private Bitmap map_bmp;

        /// <summary>Tab count at time of map creation.</summary>
        private int map_pages = -1;

        /// <summary>ID of last visible button.</summary>
        private int _lastdrawnbuttonid = -1;

        /// <summary>ID of first visible button.</summary>
        private int _fistdrawnbuttonid = -1;

        /// <summary>Width of all drawn buttons.</summary>
        private int _lastx = -1;

        /// <summary>Animation counter.</summary>
        private int _time;

        /// <summary>True if there is a button blinking.</summary>
        private bool _blinking;

        /// <summary>Default page.</summary>
        private DyTabPage _base = new DyTabPage();

        /// <summary>Tab beeing selected.</summary>
        private int _selectix = -1;

        /// <summary>Position of mouse when mouse button is pressed.</summary>
        private Point _dragpoint;

        /// <summary>State of mouse button.</summary>
        private ClickState _clickstate;

        /// <summary>Width of logo on right.</summary>
        private float _logoWidth;

        /// <summary>Width to clip region to.</summary>
        private float _clipWidth;

        /// <summary>How quick to drag when scrolling buttons.</summary>
        private int _dragSpeed;

        /// <summary>True if dragging is used.</summary>
        private bool _dragUsed;

        /// <summary>Designer components.</summary>
        private System.ComponentModel.IContainer components;

        /// <summary>Splits button strip from pages.</summary>
        public SplitContainer sc;

        /// <summary>Surface on which tab buttons are drawn.</summary>
        private PictureBox pb_buttons;

        /// <summary>Timer for blinking buttons.</summary>
        private Timer tm_blink;

        /// <summary>Timer for scrolling buttons.</summary>
        private Timer tm_scroll;

        /// <summary>DyTabControl constructor.</summary>
        public DyTabControl()
        {
            // The size setters used here also reset map_pages, which forces GetTabAt to rebuild
            // the hit map; in the constructor no map exists yet.
            ButtonWidth = 180;
            TitleBackTop = Color.White;
            TitleBackBottom = Color.LightGray;

            ButtonBackTop = Color.White;
            ButtonBackBottom = Color.LightBlue;
            SelectedButtonBackTop = Color.LightBlue;
            SelectedButtonBackBottom = Color.Blue;
            SelectedButtonBorder = Color.DarkBlue;
            SelectedButtonText = Color.White;

            DisabledButtonBackTop = Color.FromArgb(211, 211, 211);
            DisabledButtonBackBottom = Color.FromArgb(190, 190, 190);
            DisabledButtonBorder = Color.Gray;
            DisabledButtonText = Color.Gray;

            BlinkingButtonBackTop = Color.Orange;
            BlinkingButtonBackBottom = Color.DarkOrange;
            BlinkingButtonBorder = Color.Gray;
            BlinkingButtonText = Color.Gray;

            ButtonBorder = Color.Gray;
            ButtonText = Color.Gray;
            ButtonMargin = 10;

            // Hover colours are blends of the normal and selected defaults, computed once here;
            // later changes to ButtonBackTop or the selected colours do not update them, so
            // restyling the control means setting the Hovered properties as well.
            HoveredButtonBackBottom = DConv.ColorBetween(ButtonBackBottom, SelectedButtonBackBottom, 40);
            HoveredButtonBackTop = DConv.ColorBetween(ButtonBackTop, SelectedButtonBackTop, 40);
            HoveredButtonBorder = DConv.ColorBetween(ButtonBorder, SelectedButtonBorder, 40);
            HoveredButtonText = ButtonText;

            // The button font is the system default font scaled by 1.4, e.g. 8.25 pt becomes 11.55
            // pt; if that construction throws, a fixed 11.25 pt bold font from the control's own
            // family is used instead.
            try
            {
                ButtonFont = new Font(SystemFonts.DefaultFont.FontFamily, SystemFonts.DefaultFont.SizeInPoints * 1.4F);
            }
            catch (Exception)
            {
                ButtonFont = new Font(Font.FontFamily, 11.25F, FontStyle.Bold, GraphicsUnit.Point, unchecked((byte)(238)));
            }

            Pages = new EventfulList<DyTabPage>();
            // InitializeComponent creates sc, pb_buttons and both timers, so anything touching sc
            // (the base page below, or ButtonHeight) has to come after it.
            InitializeComponent();

            // From here on, every page added to Pages is docked into sc.Panel2 and every removed
            // page is taken out of it.
            Pages.Event_Add += Pages_Event_Add;
            Pages.Event_Remove += Pages_Event_Remove;

            // The default page fills the lower panel and stays visible until a page is added,
            // since Pages_Event_Add brings each added page to the front.
            _base.Dock = DockStyle.Fill;
            sc.Panel2.Controls.Add(_base);
        }



        /// <summary>Gets or sets width of tab button.</summary>
        public int ButtonWidth { get { return _buttonwidth; } set { _buttonwidth = value; map_pages = -1; } }

        /// <summary>Gets or sets space between selected tab buttons.</summary>
        public int ButtonMargin { get { return _buttonmargin; } set { _buttonmargin = value; map_pages = -1; } }

        /// <summary>Gets or sets top left logo.</summary>
        public Image Logo { get; set; }

        /// <summary>Gets or sets X position of first button.</summary>
        public int FirstButtonX { get; set; }

        /// <summary>Gets or sets title top back color.</summary>
        public Color TitleBackTop { get; set; }

        /// <summary>Gets or sets title bottom back color.</summary>
        public Color TitleBackBottom { get; set; }

        /// <summary>Gets or sets button top back color.</summary>
        public Color ButtonBackTop { get; set; }

        /// <summary>Gets or sets button bottom back color.</summary>
        public Color ButtonBackBottom { get; set; }

        /// <summary>Gets or sets button border color.</summary>
        public Color ButtonBorder { get; set; }

        /// <summary>Gets or sets button text color.</summary>
        public Color ButtonText { get; set; }

        /// <summary>Gets or sets selected button top back color.</summary>
        public Color SelectedButtonBackTop { get; set; }

        /// <summary>Gets or sets selected button bottom back color.</summary>
        public Color SelectedButtonBackBottom { get; set; }

        /// <summary>Gets or sets selected button border color.</summary>
        public Color SelectedButtonBorder { get; set; }

        /// <summary>Gets or sets selected button text color.</summary>
        public Color SelectedButtonText { get; set; }

        /// <summary>Gets or sets blinking button top back color.</summary>
        public Color BlinkingButtonBackTop { get; set; }

        /// <summary>Gets or sets blinking button bottom back color.</summary>
        public Color BlinkingButtonBackBottom { get; set; }

        /// <summary>Gets or sets blinking button border color.</summary>
        public Color BlinkingButtonBorder { get; set; }

        /// <summary>Gets or sets blinking button text color.</summary>
        public Color BlinkingButtonText { get; set; }

        /// <summary>Gets or sets disabled button top back color.</summary>
        public Color DisabledButtonBackTop { get; set; }

        /// <summary>Gets or sets disabled button bottom back color.</summary>
        public Color DisabledButtonBackBottom { get; set; }

        /// <summary>Gets or sets disabled button border color.</summary>
        public Color DisabledButtonBorder { get; set; }

        /// <summary>Gets or sets disabled button text color.</summary>
        public Color DisabledButtonText { get; set; }

        /// <summary>Gets or sets hovered button text color.</summary>
        public Color HoveredButtonText { get; set; }

        /// <summary>Gets or sets hovered button back top color.</summary>
        public Color HoveredButtonBackTop { get; set; }

        /// <summary>Gets or sets hovered button back bottom color.</summary>
        public Color HoveredButtonBackBottom { get; set; }

        /// <summary>Gets or sets hovered button border color.</summary>
        public Color HoveredButtonBorder { get; set; }

        /// <summary>Gets or sets index of selected tab.</summary>
        public int SelectedTabIndex
        {
            get { return _selectedtabindex; }
            set
            {
                // Any value below Pages.Count is accepted, including -1 and other negatives;
                // values at or above the count are silently ignored. Only the index and the
                // painted highlight change here: no page is shown or hidden.
                if (value < Pages.Count)
                {
                    _selectedtabindex = value;
                    Refresh();
                }
            }
        }

        /// <summary>Gets index of hovered tab, or -1 if none.</summary>
        public int HoveredTabIndex { get; private set; }

        /// <summary>Gets location of mouse's hovering.</summary>
        public Point HoverPoint { get; private set; }

        /// <summary>Gets or sets button font.</summary>
        public Font ButtonFont;

        /// <summary>Gets all tabcontrol's pages.</summary>
        public EventfulList<DyTabPage> Pages { get; private set; }

        /// <summary>Gets or sets default page.</summary>
        public DyTabPage Base 
        {
            get 
            {
                return _base;
            }
            set 
            {
                // The previous default page is detached before the replacement is docked in its
                // place; the new page starts hidden, and HideAllPages is what shows it.
                sc.Panel2.Controls.Remove(_base);
                _base = value;
                sc.Panel2.Controls.Add(_base);
                _base.Dock = DockStyle.Fill;
                _base.Hide();
            }
        }

        /// <summary>Raised when a custom tab title should be drawn.</summary>
        public event EventHandler<CustomDyTabPageTitleEventArgs> CustomDrawing;

        /// <summary>Raised when the button strip is clicked to select a page.</summary>
        public event EventHandler<DyTabPageSelectedEventArgs> TabPageSelected;   

        /// <summary>Starts flashing tab.</summary>
        public void BlinkPage(DyTabPage page)
        {
            // Restarts the page's countdown at 12 blink-timer ticks; with the 200 ms interval set
            // in InitializeComponent that is about 2.4 seconds of alternating colours. Calling
            // again on a page that is already blinking just restarts its count.
            page.BlinkTime = 12;
            // Only the first blinking page starts the timer, resets the phase counter and plays
            // the sound; pages passed in while a blink is running join the same timer and phase.
            if (!_blinking)
            {
                _blinking = true;
                _time = 0;
                tm_blink.Start();
                SystemSounds.Exclamation.Play();
                pb_buttons.Refresh();
            }
        }

        /// <summary>Hides all pages, and displays default page.</summary>
        public void HideAllPages()
        {
            // With -1, no button position matches SelectedTabIndex when painting, so none is
            // highlighted.
            _selectedtabindex = -1;
            _base.Show();
            foreach (DyTabPage p in Pages)
            {
                p.Hide();
            }
            // Recording the base page as current means the next SetPage call hides it once the
            // chosen page is shown.
            _selectedtab = _base;
        }

        /// <summary>Selects tab page to display.</summary>
        public void SetPage(DyTabPage page)
        {
            // Kept so the outgoing page can be hidden after the new one has been shown.
            DyTabPage oldtab = _selectedtab;
            if (page != _selectedtab)
            {
                // Lookup is by reference. If page is not in Pages, Find returns null, the field is
                // left null and nothing is shown, hidden or repainted.
                _selectedtab = Pages.Find((x) => { return x == page; });
                if (_selectedtab != null)
                {
                    // The page's TabIndex becomes the selected index, and painting compares it
                    // with the button's drawing position, so the highlight lands on this page's
                    // button only when its TabIndex equals that position.
                    _selectedtabindex = _selectedtab.TabIndex;
                    _selectedtab.Show();
                    if (oldtab != null && oldtab != _selectedtab)
                    {
                        oldtab.Hide();
                    }
                    Refresh();
                }
            }
        }

        /// <summary>Gets or sets height of buttons.</summary>
        public int ButtonHeight { get { return pb_buttons.Height; } set { sc.SplitterDistance = value + sc.SplitterDistance - pb_buttons.Height; map_pages = -1; } }

        /// <summary>Gets colors for drawing a button in the given state.</summary>
        private void SetColors(DySelected selected, out Color textcolor, out Color bordercolor, out Color uppercolor, out Color lowercolor)
        {
            // Start from the normal colours, so any state without a case, and the odd ticks of
            // Blinking, fall back to them.
            textcolor = ButtonText;
            bordercolor = ButtonBorder;
            uppercolor = ButtonBackTop;
            lowercolor = ButtonBackBottom;
            switch (selected)
            {
                case DySelected.Blinking:
                    // _time advances once per blink-timer tick, so the blinking colours alternate
                    // with the normal ones from tick to tick.
                    if (_time % 2 == 0)
                    {
                        bordercolor = BlinkingButtonBorder;
                        uppercolor = BlinkingButtonBackTop;
                        lowercolor = BlinkingButtonBackBottom;
                        textcolor = BlinkingButtonText;
                    }
                    break;
                case DySelected.Disabled:
                    bordercolor = DisabledButtonBorder;
                    uppercolor = DisabledButtonBackTop;
                    lowercolor = DisabledButtonBackBottom;
                    textcolor = DisabledButtonText;
                    break;
                case DySelected.Selected:
                    bordercolor = SelectedButtonBorder;
                    uppercolor = SelectedButtonBackTop;
                    lowercolor = SelectedButtonBackBottom;
                    textcolor = SelectedButtonText;
                    break;
                case DySelected.Hovered:
                    bordercolor = HoveredButtonBorder;
                    uppercolor = HoveredButtonBackTop;
                    lowercolor = HoveredButtonBackBottom;
                    textcolor = HoveredButtonText;
                    break;
            }
        }

        /// <summary>Draws 2 buttons on top of each other.</summary>
        public void DrawDoubleButton(string uppertext, string lowertext, DySelected upperselected, DySelected lowerselected, CustomDyTabPageTitleEventArgs e)
        {
            // Draws a button split horizontally into two halves, each with its own state, outline
            // and caption, using the graphics, rectangle and position from a CustomDrawing event's
            // arguments. The outline geometry uses the strip height rather than
            // e.ButtonPos.Height.
            GraphicsPath gp = new GraphicsPath();
            // Same height and radius (height / 4, e.g. 39 gives 9) as the ordinary buttons in
            // pb_buttons_Paint, so double buttons line up with them.
            int height = pb_buttons.Height - 1;
            // The first and last visible positions get rounded outer ends; every other position
            // gets the left notch and right point that interlock with neighbouring buttons.
            if (e.Index == _fistdrawnbuttonid)
            {
                AddLeftCircleTop(gp, e.ButtonPos.Left, e.ButtonPos.Y, ButtonWidth, height, height / 4);
            }
            else
            {
                AddLeftArrowTop(gp, e.ButtonPos.Left, e.ButtonPos.Y, ButtonWidth, height, ButtonMargin);
            }
            if (e.Index == _lastdrawnbuttonid)
            {
                AddRightCircleTop(gp, e.ButtonPos.Left, e.ButtonPos.Y, ButtonWidth, height, height / 4);
            }
            else
            {
                AddRightArrowTop(gp, e.ButtonPos.Left, e.ButtonPos.Y, ButtonWidth, height, ButtonMargin);
            }

            Color textcolor, bordercolor, uppercolor, lowercolor;
            SetColors(upperselected, out textcolor, out bordercolor, out uppercolor, out lowercolor);
            Pen pn = new Pen(bordercolor, 2F);
            // The gradient spans only the upper half of the rectangle, so the top half shows the
            // full range from uppercolor to lowercolor.
            LinearGradientBrush l = new LinearGradientBrush(new Point(e.ButtonPos.Left, e.ButtonPos.Top)
                , new Point(e.ButtonPos.Left, e.ButtonPos.Top + e.ButtonPos.Height / 2), uppercolor, lowercolor);
            e.Graphics.FillPath(l, gp);
            e.Graphics.DrawPath(pn, gp);


            SizeF s;
            SolidBrush br = new SolidBrush(textcolor);
            s = e.Graphics.MeasureString(uppertext, ButtonFont);
            // Horizontal caption offset: one margin, less half a margin for a first and for a last
            // button, then halved; with a margin of 10 that is 5 px for middle buttons, 2.5 px for
            // an end button and 0 for a lone button.
            float f = ButtonMargin;
            if (e.Index == _fistdrawnbuttonid)
            {
                f -= (ButtonMargin) * 0.5F;
            }
            if (e.Index == _lastdrawnbuttonid)
            {
                f -= (ButtonMargin) * 0.5F;
            }
            f /= 2F;
            // The vertical position centres the caption in the upper half: with height 39 and text
            // height 15, Top + (19 - 15) / 2 = Top + 2.
            e.Graphics.DrawString(uppertext, ButtonFont, br, e.ButtonPos.Left + ((e.ButtonPos.Width - s.Width) / 2F) + f, e.ButtonPos.Top + (e.ButtonPos.Height / 2 - s.Height) / 2f);

            // The same path object is reused for the lower half; Reset clears the upper outline so
            // the two halves are filled and outlined separately.
            gp.Reset();
            if (e.Index == _fistdrawnbuttonid)
            {
                AddLeftCircleBottom(gp, e.ButtonPos.Left, e.ButtonPos.Y, ButtonWidth, height, height / 4);
            }
            else
            {
                AddLeftArrowBottom(gp, e.ButtonPos.Left, e.ButtonPos.Y, ButtonWidth, height, ButtonMargin);
            }
            if (e.Index == _lastdrawnbuttonid)
            {
                AddRightCircleBottom(gp, e.ButtonPos.Left, e.ButtonPos.Y, ButtonWidth, height, height / 4);
            }
            else
            {
                AddRightArrowBottom(gp, e.ButtonPos.Left, e.ButtonPos.Y, ButtonWidth, height, ButtonMargin);
            }
            SetColors(lowerselected, out textcolor, out bordercolor, out uppercolor, out lowercolor);
            // The second gradient covers only the lower half, starting at the midpoint where the
            // first one ended.
            l = new LinearGradientBrush(new Point(e.ButtonPos.Left, e.ButtonPos.Top + e.ButtonPos.Height / 2)
                , new Point(e.ButtonPos.Left, e.ButtonPos.Top + e.ButtonPos.Height), uppercolor, lowercolor);
            pn.Color = bordercolor;
            e.Graphics.FillPath(l, gp);
            e.Graphics.DrawPath(pn, gp);
            br.Color = textcolor;
            s = e.Graphics.MeasureString(lowertext, ButtonFont);
            // Height * 3 / 2 centres the caption in the lower half: with height 39 and text height
            // 15, (58 - 15) / 2 = 21.5 below Top.
            e.Graphics.DrawString(lowertext, ButtonFont, br, e.ButtonPos.Left + ((e.ButtonPos.Width - s.Width) / 2F) + f, e.ButtonPos.Top + (e.ButtonPos.Height * 3/2 - s.Height) / 2f);
        }

        /// <summary>Occurs when a page is added to list.</summary>
        private void Pages_Event_Add(object sender, EventfulList<DyTabPage>.EventfulListEventArgs e)
        {
            // New pages are docked into the lower panel and brought in front of the base page and
            // earlier pages.
            sc.Panel2.Controls.Add(e.Item);
            e.Item.Dock = DockStyle.Fill;
            e.Item.BringToFront();
            // Only the first page added to an empty list stays visible and becomes selected; each
            // later page starts hidden until SetPage shows it.
            if (Pages.Count > 1)
            {
                e.Item.Hide();
            }
            else
            {
                // Setting the property repaints the strip; _selectedtab is assigned directly
                // because the property does not track the page object.
                SelectedTabIndex = 0;
                _selectedtab = Pages[0];
            }
        }

        /// <summary>Occurs when a page is removed from list.</summary>
        private void Pages_Event_Remove(object sender, EventfulList<DyTabPage>.EventfulListEventArgs e)
        {
            // Only detaches the page from the lower panel; selection fields and the hit map are
            // left as they are, and GetTabAt rebuilds the map once it sees a different page count.
            sc.Panel2.Controls.Remove(e.Item);
        }

        /// <summary>Occurs whe control is loaded.</summary>
        private void DyTabcontrol_Load(object sender, EventArgs e)
        {
            foreach (DyTabPage p in Pages)
            {
                sc.Panel2.Controls.Add(p);
            }
        }

        /// <summary>Adds circle on left to gp.</summary>
        public void AddLeftCircle(GraphicsPath gp, int x, int y, int width, int height, int radius)
        {
           
            // The outline helpers all run in one direction: left-side helpers trace from the top
            // centre around the left edge to the bottom centre, and right-side helpers from the
            // bottom centre around the right edge back to the top centre, so a left call followed
            // by a right call gives one closed outline. Each arc uses a bounding box radius pixels
            // wide, so the visible corner radius is radius / 2.
            gp.AddLine(x + width / 2, y, x + radius, y);
            gp.AddArc(x, y, radius, radius, 270, -90);
            gp.AddLine(x, y + radius, x, y + height - radius);
            gp.AddArc(x, y + height - radius, radius, radius, 180, -90);
            gp.AddLine(x + radius, y + height, x + width / 2, y + height);
        }

        /// <summary>Adds circle on right to gp.</summary>
        public void AddRightCircle(GraphicsPath gp, int x, int y, int width, int height, int radius)
        {
         
            // Mirrors AddLeftCircle: bottom centre, rounded bottom-right corner, right edge,
            // rounded top-right corner, then back to the top centre.
            gp.AddLine(x + width / 2, y + height, x + width - radius, y + height);
            gp.AddArc(x + width - radius, y + height - radius, radius, radius, 90, -90);
            gp.AddLine(x + width, y + height - radius, x + width, y + radius);
            gp.AddArc(x + width - radius, y, radius, radius, 0, -90);
            gp.AddLine(x + width - radius, y, x + width / 2, y);
        }

        /// <summary>Adds circle on right top to gp.</summary>
        public void AddRightCircleTop(GraphicsPath gp, int x, int y, int width, int height, int radius)
        {
          
            // Upper-right quarter: from the mid-height centre out to the right edge, up to a
            // rounded top-right corner, then back to the top centre; paired with AddLeftCircleTop
            // or AddLeftArrowTop it closes the upper half.
            gp.AddLine(x + width / 2, y + height / 2, x + width, y + height / 2);
            gp.AddLine(x + width, y + height / 2, x + width, y + radius);
            gp.AddArc(x + width - radius, y, radius, radius, 0, -90);
            gp.AddLine(x + width - radius, y, x + width / 2, y);
        }

        /// <summary>Adds circle on right bottom to gp.</summary>
        public void AddRightCircleBottom(GraphicsPath gp, int x, int y, int width, int height, int radius)
        {
         
            // Lower-right quarter: from the bottom centre to a rounded bottom-right corner, up to
            // mid-height and back to the centre, closing a lower half that starts with a left
            // lower helper.
            gp.AddLine(x + width / 2, y + height, x + width - radius, y + height);
            gp.AddArc(x + width - radius, y + height - radius, radius, radius, 90, -90);
            gp.AddLine(x + width, y + height - radius, x + width, y + height / 2);
            gp.AddLine(x + width, y + height / 2, x + width / 2, y + height / 2);
        }

        /// <summary>Adds left arrow to gp.</summary>
        public void AddLeftArrow(GraphicsPath gp, int x, int y, int width, int height, int margin)
        {
            
            // Left notch: the outline goes in by margin pixels at mid-height, matching the point
            // that AddRightArrow puts margin pixels past the previous button's width.
            gp.AddLine(x + width / 2, y, x, y);
            gp.AddLine(x, y, x + margin, y + height / 2);
            gp.AddLine(x + margin, y + height / 2, x, y + height);
            gp.AddLine(x, y + height, x + width / 2, y + height);
        }

        /// <summary>Adds left arrow top to gp.</summary>
        public void AddLeftArrowTop(GraphicsPath gp, int x, int y, int width, int height, int margin)
        {
           
            // Upper half of the notch: the top edge, the inward slope down to mid-height, then
            // straight across to the centre.
            gp.AddLine(x + width / 2, y, x, y);
            gp.AddLine(x, y, x + margin, y + height / 2);
            gp.AddLine(x + margin, y + height / 2, x + width / 2, y + height / 2);
        }

        /// <summary>Adds left arrow bottom to gp.</summary>
        public void AddLeftArrowBottom(GraphicsPath gp, int x, int y, int width, int height, int margin)
        {
            
            // Lower half of the notch, starting on the mid-height centre line where
            // AddLeftArrowTop ended.
            gp.AddLine(x + width / 2, y + height / 2, x + margin, y + height / 2);
            gp.AddLine(x + margin, y + height / 2, x, y + height);
            gp.AddLine(x, y + height, x + width / 2, y + height);
        }

        /// <summary>Adds left circle top to gp.</summary>
        public void AddLeftCircleTop(GraphicsPath gp, int x, int y, int width, int height, int radius)
        {
         
            // Upper half of AddLeftCircle, cut at mid-height with a flat line back to the centre.
            gp.AddLine(x + width / 2, y, x + radius, y);
            gp.AddArc(x, y, radius, radius, 270, -90);
            gp.AddLine(x, y + radius, x, y + height / 2);
            gp.AddLine(x, y + height / 2, x + width / 2, y + height / 2);
        }

        /// <summary>Adds left circle bottom to gp.</summary>
        public void AddLeftCircleBottom(GraphicsPath gp, int x, int y, int width, int height, int radius)
        {
         
            // Lower half of AddLeftCircle, starting from the mid-height centre line.
            gp.AddLine(x + width / 2, y + height / 2, x, y + height / 2);
            gp.AddLine(x, y + height / 2, x, y + height - radius);
            gp.AddArc(x, y + height - radius, radius, radius, 180, -90);
            gp.AddLine(x + radius, y + height, x + width / 2, y + height);

        }

        /// <summary>Adds right arrow to gp.</summary>
        public void AddRightArrow(GraphicsPath gp, int x, int y, int width, int height, int margin)
        {
        
            // The point reaches margin pixels beyond width, into the gap before the next button;
            // since buttons are ButtonWidth + ButtonMargin apart it fills the next notch. With x
            // 0, width 180 and margin 10, the tip is at x 190, where the next button starts.
            gp.AddLine(x + width / 2, y + height, x + width, y + height);
            gp.AddLine(x + width, y + height, x + width + margin, y + height / 2);
            gp.AddLine(x + width + margin, y + height / 2, x + width, y);
            gp.AddLine(x + width, y, x + width / 2, y);
        }

        /// <summary>Adds right arrow top to gp.</summary>
        public void AddRightArrowTop(GraphicsPath gp, int x, int y, int width, int height, int margin)
        {
     
            // Upper half of the point: from the mid-height centre out to the tip at x + width +
            // margin, up to the top edge and back to the centre.
            gp.AddLine(x + width / 2, y + height / 2, x + width + margin, y + height / 2);
            gp.AddLine(x + width + margin, y + height / 2, x + width, y);
            gp.AddLine(x + width, y, x + width / 2, y);
        }

        /// <summary>Adds right arrow bottom to gp.</summary>
        public void AddRightArrowBottom(GraphicsPath gp, int x, int y, int width, int height, int margin)
        {
      
            // Lower half of the point, ending on the mid-height centre line.
            gp.AddLine(x + width / 2, y + height, x + width, y + height);
            gp.AddLine(x + width, y + height, x + width + margin, y + height / 2);
            gp.AddLine(x + width + margin, y + height / 2, x + width / 2, y + height / 2);

        }

        /// <summary>Adds button at coords to gp.</summary>
        public void AddButtonAt(GraphicsPath gp, int x, int y, int width, int height, int index, int count, int radius, int margin)
        {
            // Reset lets callers reuse one path object per button. The end shapes are chosen by
            // comparing index with the first and last visible ids recorded by the latest paint.
            gp.Reset();
            if (index == _fistdrawnbuttonid)
            {
                AddLeftCircle(gp, x, y, width, height, radius);
            }
            else
            {
                AddLeftArrow(gp, x, y, width, height, margin);
            }
            if (index == _lastdrawnbuttonid)
            {
                AddRightCircle(gp, x, y, width, height, radius);
            }
            else
            {
                AddRightArrow(gp, x, y, width, height, margin);
            }
        }

        /// <summary>Draws button background to gr up to width and height.</summary>
        public void DrawButtonBackground(Graphics gr, int width, int height)
        {
            // The strip background takes the hovered button colours when HoveredTabIndex is -1,
            // meaning the pointer is at or past the end of the buttons with no button under it,
            // and the title colours otherwise, including after the pointer leaves (-2).
            LinearGradientBrush brbg = new LinearGradientBrush(new Point(0, 0), new Point(0, height),
            HoveredTabIndex == -1 ? HoveredButtonBackTop : TitleBackTop, HoveredTabIndex == -1 ? HoveredButtonBackBottom : TitleBackBottom);
            // Filled one pixel beyond each side so the gradient covers the edges; the two border
            // lines use _pn, whose colour the caller sets beforehand.
            gr.FillRectangle(brbg, -1, 0, width + 2, height);
            gr.DrawLine(_pn, -1, 0, width + 2, 0);
            gr.DrawLine(_pn, -1, height-1, width + 2, height - 1);
            brbg.Dispose();
        }

        /// <summary>Paints buttons, and draws arrows if neccessary.</summary>
        private void pb_buttons_Paint(object sender, PaintEventArgs e)
        {
            Graphics gr = e.Graphics;
            // _pn and _br are shared: reset to the normal border and text colours here, changed
            // per button below and restored after each one.
            _pn.Color = ButtonBorder;
            _br.Color = ButtonText; 
            int height;
            // height is one less than the strip and radius a quarter of that: a 40 px strip gives
            // height 39 and radius 9.
            height = pb_buttons.Height - 1;
            int radius = (height) / 4;
            GraphicsPath gp = new GraphicsPath();
            gr.SmoothingMode = SmoothingMode.AntiAlias;
            DrawButtonBackground(gr, pb_buttons.Width, pb_buttons.Height);
            // The original clip is kept so the overflow pill can be drawn after the buttons were
            // clipped short of the logo.
            Region old = gr.Clip;

            // _clipWidth marks where buttons stop being visible; GetTabAt, DragButtons and the
            // scroll-pill hit test all use the value from this paint.
            _clipWidth = Width;
            if (Logo != null)
            {
                
                // The logo is scaled to the strip height and placed 5 px from the right: a 100×50
                // logo in a 40 px strip is drawn 80 px wide, and buttons are clipped 2 px left of
                // it.
                float iheight = (float)pb_buttons.Height / (float)Logo.Height;
                float logox = pb_buttons.Width - (Logo.Width * iheight) - 5;
                _logoWidth = Logo.Width * iheight;
                gr.DrawImage(Logo, logox, 0, _logoWidth, Logo.Height * iheight);
                gr.Clip = new Region(new RectangleF(0, e.ClipRectangle.Top, logox - 2, e.ClipRectangle.Height));
                _clipWidth = logox - 2;
            }
            else
            {
                _logoWidth = 0;
            }

            // Records the TabIndex of the first and last pages whose buttons are visible; these
            // are compared with draw_page_index below and in AddButtonAt, so the rounded ends
            // appear where a TabIndex equals its drawing position.
            _fistdrawnbuttonid = -1;
            foreach (DyTabPage page in Pages)
            {
                if (page.ButtonVisible)
                {
                    if (_fistdrawnbuttonid < 0)
                    {
                        _fistdrawnbuttonid = page.TabIndex;
                    }
                    _lastdrawnbuttonid = page.TabIndex;
                }
            }

            // One gradient brush per button state, each spanning the full strip height.
            LinearGradientBrush bhovered = new LinearGradientBrush(new Point(0, 0), new Point(0, pb_buttons.Height), HoveredButtonBackTop, HoveredButtonBackBottom);
            LinearGradientBrush bnormal = new LinearGradientBrush(new Point(0, 0), new Point(0, pb_buttons.Height), ButtonBackTop, ButtonBackBottom);
            LinearGradientBrush bselected = new LinearGradientBrush(new Point(0, 0), new Point(0, pb_buttons.Height), SelectedButtonBackTop, SelectedButtonBackBottom);
            LinearGradientBrush bblinking = new LinearGradientBrush(new Point(0, 0), new Point(0, pb_buttons.Height), BlinkingButtonBackTop, BlinkingButtonBackBottom);
            LinearGradientBrush bdisabled = new LinearGradientBrush(new Point(0, 0), new Point(0, pb_buttons.Height), DisabledButtonBackTop, DisabledButtonBackBottom);

            // draw_page_index counts positions among distinct TabIndex values, hidden buttons
            // included, so it matches the index GetTabAt decodes and the one compared with
            // SelectedTabIndex and HoveredTabIndex; x advances only for buttons that take space.
            int draw_page_index = 0;
            int x = FirstButtonX;
            List<int> drawn = new List<int>();
            foreach (DyTabPage page in Pages)
            {
                // A page whose TabIndex was already seen is skipped entirely: it gets no slot and
                // no position.
                if (!drawn.Contains(page.TabIndex))
                {
                    drawn.Add(page.TabIndex);
                    if (!page.ButtonVisible)
                    {
                        draw_page_index++;
                    }
                    else
                    {
                        // A CustomDrawing handler receives the slot rectangle and position; if it
                        // sets CustomDraw, the default drawing is skipped but the slot and
                        // position are still consumed.
                        if (CustomDrawing != null)
                        {
                            CustomDyTabPageTitleEventArgs args = new CustomDyTabPageTitleEventArgs(gr, new System.Drawing.Rectangle(x, 0, ButtonWidth, height), draw_page_index);
                            if (CustomDrawing != null)
                            {
                                CustomDrawing(this, args);
                            }
                            if (args.CustomDraw)
                            {
                                draw_page_index++;
                                x += ButtonWidth + ButtonMargin;
                                continue;
                            }
                        }
                        AddButtonAt(gp, x, 0, ButtonWidth, height, draw_page_index, Pages.Count, radius, ButtonMargin);
                        SizeF s = gr.MeasureString(page.Title, ButtonFont);
                        // State priority: disabled, then selected, then blinking on even ticks,
                        // then hovered, else normal; a selected page never shows its blink.
                        if (!page.Enabled)
                        {
                            gr.FillPath(bdisabled, gp);
                            _pn.Color = DisabledButtonBorder;
                            _br.Color = DisabledButtonText;
                        }
                        else if (draw_page_index == SelectedTabIndex)
                        {
                            gr.FillPath(bselected, gp);
                            _pn.Color = SelectedButtonBorder;
                            _br.Color = SelectedButtonText;
                        }
                        else if (page.BlinkTime > 0 && _time % 2 == 0)
                        {
                            gr.FillPath(bblinking, gp);
                            _pn.Color = BlinkingButtonBorder; 
                            _br.Color = BlinkingButtonText;
                        }
                        else if (draw_page_index == HoveredTabIndex)
                        {
                            gr.FillPath(bhovered, gp);
                            _pn.Color = HoveredButtonBorder; 
                            _br.Color = HoveredButtonText;
                        }
                        else
                        {
                            gr.FillPath(bnormal, gp);
                        }
                        // Caption offset: one margin, less half a margin for the first and for the
                        // last visible button; with a margin of 10 a middle caption moves 10 px
                        // right, an end one 5 px and a lone button 0.
                        float _l = ButtonMargin;
                        if (draw_page_index == _fistdrawnbuttonid)
                        {
                            _l -= (ButtonMargin) * 0.5F;
                        }
                        if (draw_page_index == _lastdrawnbuttonid)
                        {
                            _l -= (ButtonMargin) * 0.5F;
                        }
                        gr.DrawPath(_pn, gp);
                        gr.DrawString(page.Title, ButtonFont, _br, x + ((ButtonWidth - s.Width) / 2F) + _l, (height - s.Height) / 2f);
                        // Colours are restored so the next button, and the next paint, start from
                        // the normal pen and brush.
                        _pn.Color = ButtonBorder; 
                        _br.Color = ButtonText;
                        draw_page_index++;
                        x += ButtonWidth + ButtonMargin;
                    }
                    
                }
            }

            // _lastx is the x after the last slot, including one trailing margin; being
            // FirstButtonX plus the strip length, it moves with scrolling, and DragButtons uses it
            // to measure overflow.
            _lastx = x;
            // A 20 px wide '>' pill is drawn at the right end of the clip area while the strip
            // extends past it, filled as selected while the right scroll state is held; the
            // mouse-down test uses the same 20 px zone.
            if (_lastx > _clipWidth)
            {
                gr.Clip = old;
                _pn.Color = ButtonBorder;
                gp.Reset();
                AddLeftCircle(gp, (int)_clipWidth - 20, 0, 20, height, radius);
                AddRightCircle(gp, (int)_clipWidth - 20, 0, 20, height, radius);
                SizeF s;
                s = gr.MeasureString(">", ButtonFont);
                if (_clickstate == ClickState.RightButton)
                {
                    _br.Color = SelectedButtonText;
                    gr.FillPath(bselected, gp);
                }
                else
                {
                    _br.Color = ButtonText;
                    gr.FillPath(bnormal, gp);
                }
                gr.DrawPath(_pn, gp);
                gr.DrawString(">", ButtonFont, _br, _clipWidth - 10f - s.Width / 2f, (height - s.Height) / 2f);
            }

            // A '<' pill at the left edge appears once the strip has been scrolled, that is, once
            // FirstButtonX is negative.
            if (FirstButtonX < 0)
            {
                _pn.Color = ButtonBorder;
                gp.Reset();
                AddLeftCircle(gp, 0, 0, 20, height, radius);
                AddRightCircle(gp, 0, 0, 20, height, radius);
                SizeF s;
                s = gr.MeasureString("<", ButtonFont);
                if (_clickstate == ClickState.LeftButton)
                {
                    _br.Color = SelectedButtonText;
                    gr.FillPath(bselected, gp);
                }
                else
                {
                    gr.FillPath(bnormal, gp);
                    _br.Color = ButtonText;
                }
                gr.DrawPath(_pn, gp);
                gr.DrawString("<", ButtonFont, _br, 10f - s.Width / 2f, (height - s.Height) / 2f);
            }
            
        }

        /// <summary>Creates map for pressing button and navigating pages</summary>
        private void CreateMap()
        {
            // The old bitmap is disposed before a replacement is allocated.
            if (map_bmp != null)
            {
                map_bmp.Dispose();
            }
            // The recorded page count lets GetTabAt notice list changes; the size setters set
            // map_pages to -1 to force a rebuild.
            map_pages = Pages.Count;
            // The bitmap width covers every page as if each had a visible button, without the
            // trailing margin: 3 pages with width 180 and margin 10 give 190 × 3 − 10 = 560.
            int width = (ButtonWidth + ButtonMargin) * map_pages - ButtonMargin;
            int height = pb_buttons.Height;
            int radius = (height) / 4;
            // A new bitmap starts as transparent black, which GetTabAt decodes as -1, so gaps and
            // areas outside every button mean no tab. No anti-aliasing is switched on for this
            // Graphics, so edge pixels keep exact index colours.
            map_bmp = new Bitmap(width, height);
            Graphics g = Graphics.FromImage(map_bmp);

            GraphicsPath gp = new GraphicsPath();
            int draw_page_index = 0;
            int x = 0;
            List<int> drawn = new List<int>();
            // Uses the same skipping and position counting as pb_buttons_Paint but starts at x 0,
            // since GetTabAt subtracts FirstButtonX; the end shapes depend on the first and last
            // ids from the latest paint.
            foreach (DyTabPage page in Pages)
            {
                if (!drawn.Contains(page.TabIndex))
                {
                    drawn.Add(page.TabIndex);
                    if (!page.ButtonVisible)
                    {
                        draw_page_index++;
                        continue;
                    }
                    AddButtonAt(gp, x, 0, ButtonWidth, height, draw_page_index, Pages.Count, radius, ButtonMargin);

                    // Position plus one is split into base-256 digits for red, green and blue,
                    // keeping 0 free for no button: position 0 gives (1,0,0), and position 300
                    // gives 301, i.e. (45,1,0).
                    int number = draw_page_index + 1;
                    int num1 = number % 256;
                    int num2 = (number / 256) % 256;
                    int num3 = (number / 256 / 256) % 256;

                    // _br is borrowed and left holding this colour; pb_buttons_Paint resets it
                    // before drawing.
                    _br.Color = Color.FromArgb(255, num1, num2, num3);
                    g.FillPath(_br, gp);
                    draw_page_index++;
                    x += ButtonWidth + ButtonMargin;
                }
            }
        }

        /// <summary>Gets tab index for mouse position e.</summary>
        private int GetTabAt(Point e)
        {
            int tabindex = -1;
            int localx = 0, localy = 0;
            // With no pages there is nothing to map, and CreateMap would compute a width of minus
            // ButtonMargin.
            if (Pages.Count == 0)
            {
                return -1;
            }
            // With a logo, points at or right of _clipWidth are over the logo and give -1.
            if (Logo == null || e.X < _clipWidth)
            {
                // The map is rebuilt lazily when it is missing (after DragButtons or ResetMap) or
                // when the page count has changed since it was built.
                if (map_bmp == null || map_pages != Pages.Count)
                {
                    CreateMap();
                }
                // Screen x becomes map x by removing the scroll offset: with FirstButtonX at -200,
                // a click at x 50 reads map column 250.
                localx = e.X - FirstButtonX;
                localy = e.Y;
                if (localx >= 0 && localx < map_bmp.Width && localy >= 0 && localy < map_bmp.Height)
                {
                    Color c = map_bmp.GetPixel(localx, localy);
                    // Reverses the CreateMap encoding: (45,1,0) gives 45 + 256 − 1 = 300, and
                    // transparent pixels give -1.
                    tabindex = (c.R + c.G * 256 + c.B * 256 * 256) - 1;
                }
            }
            return tabindex;
        }

        /// <summary>Click on tab with mouse position at e and specified index.</summary>
        private void ClickToSelectTab(Point e, int index)
        {
            // A click outside every button raises TabPageSelected with index -1 and true as the
            // last argument, then sets SelectedTabIndex to -1 so no button is highlighted.
            if (index < 0)
            {
                index = -1;
                if (TabPageSelected != null)
                {
                    TabPageSelected(this, new DyTabPageSelectedEventArgs(e, index, SelectedTabIndex, true));
                }
            }
            else
            {
                // For a real button the event fires only when that page is enabled; the last
                // argument is true when the click was in the upper half of the strip, which tells
                // the halves of a DrawDoubleButton apart.
                if (Pages[index].Enabled)
                {
                    if (TabPageSelected != null)
                    {
                        TabPageSelected(this, new DyTabPageSelectedEventArgs(e, index, SelectedTabIndex, e.Y < map_bmp.Height / 2));
                    }
                }
            }
            // SelectedTabIndex is updated even for a disabled page; painting gives the disabled
            // style priority, so that button still looks disabled. No page is shown or hidden
            // here.
            if (index != SelectedTabIndex)
            {
                SelectedTabIndex = index;
            }
        }
 
        /// <summary>Occurs when panel is resized.</summary>
        private void pb_buttons_Resize(object sender, EventArgs e)
        {
            // Repaint errors during a resize are logged and reported in a message box instead of
            // propagating.
            try
            {
                Refresh();
            }
            catch(Exception _ex)
            {
                SumoLogger.LogError(LogCategory.GUI_OPERATION, "Resize Error");
                SumoLogger.LogException(_ex);
                SumoMessageBox.Show("Resize error occured. Please send the log to support@vendor.example (logs are found at View->Directories->Logs)");
            }
        }

        /// <summary>Occurs when left mouse button is pressed on panel.</summary>
        private void pb_buttons_MouseDown(object sender, MouseEventArgs e)
        {
     
            // A press inside the 20 px '<' pill, which is only drawn when scrolled, starts
            // continuous scrolling towards the start; the speed is read from the settings file on
            // each press.
            if (FirstButtonX < 0 && e.X < 20)
            {
                _clickstate = ClickState.LeftButton;
                _dragSpeed = INIManager.Instance.GetInteger("MainTabControl_ScrollingSpeed");
                if (!tm_scroll.Enabled)
                {
                    tm_scroll.Start();
                }
            }
            else if (_lastx > _clipWidth && e.X > _clipWidth - 20 && e.X < _clipWidth)
            {
                // Same for the '>' pill, which occupies the 20 px left of _clipWidth while the
                // strip overflows.
                _clickstate = ClickState.RightButton;
                _dragSpeed = INIManager.Instance.GetInteger("MainTabControl_ScrollingSpeed");
                if (!tm_scroll.Enabled)
                {
                    tm_scroll.Start();
                }
            }
            else
            {
                // Elsewhere the press may become a click or a drag; the tab under the pointer is
                // remembered so MouseUp can require the release over the same tab.
                _dragUsed = false;
                _selectix = GetTabAt(e.Location);
                _clickstate = ClickState.Click;
            }
            // Stored for every press; MouseMove measures drag distance from it and moves it along
            // with the pointer.
            _dragpoint = e.Location;
        }

        /// <summary>Occurs when mouse button is released in panel.</summary>
        private void pb_buttons_MouseUp(object sender, MouseEventArgs e)
        {
      
            // A plain click selects only when press and release land on the same tab, or both on
            // no tab, which clears the selection; after a real drag the state is Drag and nothing
            // is selected.
            switch (_clickstate)
            {
                case ClickState.Click:
                    if (GetTabAt(e.Location) == _selectix)
                    {
                        ClickToSelectTab(e.Location, _selectix);
                    }  
                    break;
                case ClickState.LeftButton:
                case ClickState.RightButton:
                    // Releasing a scroll pill stops the timer and repaints so the pill loses its
                    // pressed look.
                    tm_scroll.Stop();
                    _clickstate = ClickState.None;
                    pb_buttons.Refresh();
                    break;
            }
            
            // Every release returns to the idle state, including after a drag.
            _clickstate = ClickState.None;
        }

        /// <summary>Drags buttons by drag pixels.</summary>
        private void DragButtons(int drag)
        {
            // drag is in pixels: positive moves the buttons left to reveal later ones, negative
            // moves them right.
            int oldx = FirstButtonX;
            // overflow is how far the strip's end passes the visible width, taken from the latest
            // paint.
            int overflow = _lastx - (int)_clipWidth;
            // With nothing hidden on the right, leftward moves are refused, while rightward ones
            // still go through and are capped at FirstButtonX 0 below.
            if (overflow <= 0 && drag >= 0)
            {
                return;
            }
            // Leftward moves are capped so the end of the strip stops at the clip edge: with
            // overflow 200, a drag of 250 moves 200 px.
            if (drag > overflow && drag > 0)
            {
                drag = overflow;
            }
            FirstButtonX -= drag;
            // The first button can never be pushed right of x 0.
            if (FirstButtonX > 0)
            {
                FirstButtonX = 0;
            }
            // The map is discarded after any drag; GetTabAt rebuilds it on its next call.
            if (map_bmp != null)
            {
                map_bmp.Dispose();
                map_bmp = null;
            }
            // _dragUsed records that the strip really moved, which MouseMove uses to decide
            // whether the gesture is still a click.
            if (oldx != FirstButtonX)
            {
                _dragUsed = true;
            }
            // The repaint also updates _lastx, so the next call sees the new overflow.
            pb_buttons.Refresh();
        }

        /// <summary>Resets button map.</summary>
        public void ResetMap()
        {
            // Lets outside code force GetTabAt to rebuild the map, for example after changing
            // button visibility or TabIndex values, which the page-count check does not notice.
            if (map_bmp != null)
            {
                map_bmp.Dispose();
            }
            map_bmp = null;
        }

        /// <summary>Occurs when mouse is moved on panel.</summary>
        private void pb_buttons_MouseMove(object sender, MouseEventArgs e)
        {
      
            switch (_clickstate)
            {
                case ClickState.None:
                    // Idle movement updates hover: a -1 from GetTabAt becomes -2 when the pointer
                    // is left of the strip's end, so -1 remains only for the empty area past the
                    // last button, including the logo, where DrawButtonBackground switches to
                    // hover colours.
                    HoverPoint = e.Location;
                    HoveredTabIndex = GetTabAt(e.Location);
                    if (HoveredTabIndex < 0)
                    {
                        if (e.Location.X < _lastx)
                        {
                            HoveredTabIndex = -2;
                        }
                    }
                    // Repaints on every idle mouse move so hover colours follow the pointer.
                    pb_buttons.Refresh();
                    break;
                case ClickState.Click:
                case ClickState.Drag:
                    // Any horizontal movement while pressed moves the strip by the difference;
                    // moving the pointer right gives a negative drag and reveals earlier buttons.
                    if (e.X != _dragpoint.X)
                    {
                        _clickstate = ClickState.Drag;
                        int drag = _dragpoint.X - e.X;
                        _dragpoint = e.Location;
                        DragButtons(drag);
                        // If the strip could not move because there was nothing to scroll, the
                        // gesture falls back to Click so the release can still select a tab.
                        if (!_dragUsed)
                        {
                            _clickstate = ClickState.Click;
                        }
                    }
                    break;
                case ClickState.LeftButton:
                case ClickState.RightButton:
                    // Reruns the press test at the current point: while the pointer stays on the
                    // pill the scroll state is kept; once it leaves, the press test switches to
                    // Click, and the scroll is then stopped and the state cleared.
                    pb_buttons_MouseDown(sender, e);
                    if (_clickstate != ClickState.LeftButton && _clickstate != ClickState.RightButton)
                    {
                        tm_scroll.Stop();
                        _clickstate = ClickState.None;
                    }
                    break;
            }
        }

        /// <summary>Occurs at interval of tm_blink.</summary>
        private void tm_blink_Tick(object sender, EventArgs e)
        {
            // Counts the pages still blinking and takes one step off each, once per 200 ms tick.
            int cnt = 0;
            foreach (DyTabPage p in Pages)
            {
                if (p.BlinkTime > 0)
                {
                    cnt++;
                    p.BlinkTime--;
                }
            }
            // _time advances only while something blinks, flipping even and odd so the blinking
            // colours show on every other tick; a page hits 0 and is repainted normally on its
            // last step, and the next tick finds none and stops the timer.
            if (cnt > 0)
            {
                _time++;
                pb_buttons.Refresh();
            }
            else
            {
                tm_blink.Stop();
                _blinking = false;
            }
        }

        /// <summary>Occurs when control is resized.</summary>
        private void DyTabControl_Resize(object sender, EventArgs e)
        {
            // Same handling as pb_buttons_Resize, for resizes of the whole control.
            try
            {
                Refresh();
            }
            catch (Exception _ex)
            {
                SumoLogger.LogError(LogCategory.GUI_OPERATION, "Resize Error");
                SumoLogger.LogException(_ex);
                SumoMessageBox.Show("Resize error occured. Please send the log to support@vendor.example (logs are found at View->Directories->Logs)");
            }
        }

        /// <summary>Occurs at interval of tm_scroll.</summary>
        private void tm_scroll_Tick(object sender, EventArgs e)
        {
           
            // Each 50 ms tick moves by speed × interval / 1000 pixels, so the setting reads as
            // pixels per second: 200 gives 10 px per tick, and integer division makes speeds below
            // 20 move nothing.
            if (_clickstate == ClickState.LeftButton)
            {
                DragButtons(-_dragSpeed * tm_scroll.Interval / 1000);
            }
            else if (_clickstate == ClickState.RightButton)
            {
                DragButtons(_dragSpeed * tm_scroll.Interval / 1000);
            }
        }

        /// <summary>Occurs when mouse leaves panel.</summary>
        private void pb_buttons_MouseLeave(object sender, EventArgs e)
        {
            // -2 marks that the pointer has gone, which returns the strip background to the title
            // colours.
            HoveredTabIndex = -2;
            pb_buttons.Refresh();
        }

        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            // components holds both timers, because InitializeComponent creates them with it, so
            // they are released here.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>Creates and lays out child controls.</summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.sc = new System.Windows.Forms.SplitContainer();
            this.pb_buttons = new System.Windows.Forms.PictureBox();
            this.tm_blink = new System.Windows.Forms.Timer(this.components);
            this.tm_scroll = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.sc)).BeginInit();
            this.sc.Panel1.SuspendLayout();
            this.sc.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_buttons)).BeginInit();
            this.SuspendLayout();
            // 
            // sc
            // 
            this.sc.BackColor = System.Drawing.Color.LightBlue;
            this.sc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sc.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.sc.IsSplitterFixed = true;
            this.sc.Location = new System.Drawing.Point(0, 0);
            this.sc.Name = "sc";
            this.sc.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // sc.Panel1
            // 
            this.sc.Panel1.Controls.Add(this.pb_buttons);
            this.sc.Size = new System.Drawing.Size(347, 300);
            this.sc.SplitterDistance = 40;
            this.sc.SplitterWidth = 1;
            this.sc.TabIndex = 0;
            // 
            // pb_buttons
            // 
            this.pb_buttons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pb_buttons.Location = new System.Drawing.Point(0, 0);
            this.pb_buttons.Name = "pb_buttons";
            this.pb_buttons.Size = new System.Drawing.Size(347, 40);
            this.pb_buttons.TabIndex = 0;
            this.pb_buttons.TabStop = false;
            this.pb_buttons.Paint += new System.Windows.Forms.PaintEventHandler(this.pb_buttons_Paint);
            this.pb_buttons.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pb_buttons_MouseDown);
            this.pb_buttons.MouseLeave += new System.EventHandler(this.pb_buttons_MouseLeave);
            this.pb_buttons.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pb_buttons_MouseMove);
            this.pb_buttons.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pb_buttons_MouseUp);
            this.pb_buttons.Resize += new System.EventHandler(this.pb_buttons_Resize);
            // 
            // tm_blink
            // 
            this.tm_blink.Interval = 200;
            this.tm_blink.Tick += new System.EventHandler(this.tm_blink_Tick);
            // 
            // tm_scroll
            // 
            this.tm_scroll.Interval = 50;
            this.tm_scroll.Tick += new System.EventHandler(this.tm_scroll_Tick);
            // 
            // DyTabControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.sc);
            this.Name = "DyTabControl";
            this.Size = new System.Drawing.Size(347, 300);
            this.Load += new System.EventHandler(this.DyTabcontrol_Load);
            this.Resize += new System.EventHandler(this.DyTabControl_Resize);
            this.sc.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sc)).EndInit();
            this.sc.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb_buttons)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
