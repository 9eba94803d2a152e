/*
 * Draws a row of tab buttons and shows one page control below them, and lets the user scroll the
 * row by dragging or with arrow buttons. The pages are kept in TabPages, and each paint measures
 * them into _pagedata. The mouse handlers and GetTabRect read that layout to hit-test, so nothing
 * is found before the first paint. SelectTab docks the chosen page into Controls. Dragging, the
 * arrow buttons and the scroll timer all move FirstButtonX through DragButtons and then repaint.
 */
using Sumo.Support.Initialization;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Sumo.GUI.Basic.Panels
{
  partial class DyPanelTC : Panel
  {
    /// <summary>
    /// Setting the height also sets the top Padding, so the page docked with Fill sits below the
    /// button row.
    /// </summary>
    public int ButtonHeight
    {
      get { return _buttonheight; }
      set
      {
        _buttonheight = value;
        Padding = new Padding(0, _buttonheight, 0, 0);
      }
    }

    /// <summary>
    /// Pages live here, not in Controls; only the selected page is added to Controls, by SelectTab.
    /// </summary>
    public List<Control> TabPages { get; private set; }

    /// <summary>
    /// Horizontal pixel extent of one button, as laid out by the last paint, plus its position in
    /// TabPages.
    /// </summary>
    private class PageData
    {
      public PageData(int index, float startx, float endx)
      {
        Index = index;
        StartX = startx;
        EndX = endx;
      }

      public float StartX;
      public float EndX;
      public int Index;
    }

    /// <summary>
    /// Cleared and rebuilt on every paint; hit tests and GetTabRect only see pages laid out by that
    /// paint.
    /// </summary>
    private Dictionary<Control, PageData> _pagedata = new Dictionary<Control, PageData>();

    public int SelectedIndex
    {
      get { return _selectix; }
    }

    private Control _selectedtab;

    /// <summary>
    /// -1 means no selection; SelectTab stores any index it gets, even one out of range.
    /// </summary>
    private int _selectix = -1;
    private int _hoverindex = -1;
    /// <summary>
    /// The tab under the pointer at mouse down; a release only selects a tab if it lands on this
    /// same index.
    /// </summary>
    private int _pressix = -1;

    /// <summary>
    /// Left x of the first button, zero when unscrolled and negative when scrolled left;
    /// DragButtons never lets it go above zero.
    /// </summary>
    public int FirstButtonX { get; set; }

    public int ButtonLineRightMargin { get; set; }
    public float TitleMargin { get; set; }

    private static SolidBrush _br = new SolidBrush(Color.White);
    private static Pen _pn = new Pen(Color.Black);
    private int _buttonheight = 20;

    public event EventHandler TabSelected;

    private void DyPanel_Paint(object sender, PaintEventArgs e)
    {
      e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
      _br.Color = BackColor;
      _pn.Color = ForeColor;

      var w = Width;
      var h = Height;

      var buth = ButtonHeight - 1; //assamble button height

      var sf = new StringFormat();
      sf.LineAlignment = StringAlignment.Center;
      sf.Alignment = StringAlignment.Center;

      // UIButtonStartX and UIButtonEndX are reset to the whole strip here and narrowed below when
      // an arrow button is drawn.
      _clipWidth = Width - ButtonLineRightMargin;
      UIButtonEndX = _clipWidth;
      UIButtonStartX = 0;

      var g = e.Graphics;
      _pagedata.Clear();

      _br.Color = ForeColor;

      //Create page datas
      float curx = FirstButtonX - 1;
      // Each width is the wider of the regular and HoverFont text plus TitleMargin on both sides,
      // so bolding on hover does not move buttons. With text 40 px regular and 44 px bold, margin
      // 2, and start -1, the button ends at -1 + 44 + 4 = 47.
      for (var k = 0; k < TabPages.Count; k++)
      {
        var p = TabPages[k];

        var mx = g.MeasureString(p.Text, Font);

        var w2 = mx.Width;

        mx = g.MeasureString(p.Text, HoverFont);

        if (mx.Width > w2)
          w2 = mx.Width;

        var endx = curx + w2 + 2 * TitleMargin;

        _pagedata.Add(p, new PageData(k, curx, endx));

        curx = endx;
      }
      // Right end of the last button, used to decide whether the right arrow is shown and how far
      // DragButtons may shift.
      _lastx = curx;

      // Scales every width by Width over the natural total so the buttons fill the panel. With a
      // natural total of 100 and Width 300, the ratio is 3 and a 40 px button becomes 120 px.
      if (TabButtonStyle == Sumo.GUI.Basic.Panels.TabButtonStyle.Skretch)
      {
        var w2 = _lastx - FirstButtonX;
        var ratio = (float)Width / w2;

        curx = FirstButtonX - 1;
        for (var k = 0; k < TabPages.Count; k++)
        {
          var p = TabPages[k];

          var p2 = _pagedata[p];
          var w3 = p2.EndX - p2.StartX;

          w3 = w3 * ratio;

          p2.StartX = curx;
          curx = curx + w3;
          p2.EndX = curx;
        }
      }


      //set back colors
      g.SmoothingMode = SmoothingMode.None;
      // Disabled pages get a gray fill; their text is still drawn by the next loop.
      for (int j = 0; j < TabPages.Count; j++)
      {
        var p = TabPages[j];
        var pd = _pagedata[p];

        if (!p.Enabled)
        {
          _br.Color = Color.Gray;
          g.FillRectangle(_br, pd.StartX, 0, pd.EndX - pd.StartX, ButtonHeight);
          continue;
        }
      }

      //draw background of buttons
      for (int j = 0; j < TabPages.Count; j++)
      {
        g.SmoothingMode = SmoothingMode.None;

        var p = TabPages[j];
        var pd = _pagedata[p];


        // Buttons left of the selection draw their left edge and those right of it draw their
        // right edge. The selected one draws both sides and a baseline on either side, leaving it
        // open at the bottom. With SelectedIndex -1, every button takes the right-edge branch.
        if (j < SelectedIndex)
        {
          g.DrawLine(_pn, pd.StartX, 0, pd.StartX, buth);
        }
        else if (j > SelectedIndex)
        {
          g.DrawLine(_pn, pd.EndX, 0, pd.EndX, buth);
        }
        else
        {
          g.DrawLine(_pn, 0, buth, pd.StartX, buth);
          g.DrawLine(_pn, pd.EndX, buth, Width, buth);
          g.DrawLine(_pn, pd.EndX, 0, pd.EndX, buth);
          g.DrawLine(_pn, pd.StartX, 0, pd.StartX, buth);
        }

        g.SmoothingMode = SmoothingMode.AntiAlias;

        _br.Color = ForeColor;
        var ft = Font;

        // The hovered and the selected button use HoverFont; their width already allows for it.
        if (j == _hoverindex || j == _selectix)
          ft = HoverFont;

        g.DrawString(p.Text, ft, _br, new RectangleF(pd.StartX, 0, pd.EndX - pd.StartX, buth), sf);
      }

      //draw left'n'right buttons
      if (TabButtonStyle != TabButtonStyle.Skretch) // skretch ==> left'n'right buttons make no sense, because the buttons are scaled dynamically
      {
        // The right arrow appears only when the buttons run past _clipWidth, and it is filled blue
        // while held. UIButtonEndX then stops short of it.
        if (_lastx > _clipWidth)
        {
          g.SmoothingMode = SmoothingMode.None;

          if (_clickstate == ClickState.RightButton)
          {
            _br.Color = Color.Blue;

            g.FillRectangle(_br, _clipWidth - buth, 0, buth, buth);
          }
          else
          {
            _br.Color = BackColor;
            g.FillRectangle(_br, _clipWidth - buth, 0, buth, buth);
          }

          g.DrawRectangle(_pn, _clipWidth - buth, 0, buth, buth);

          var sz = g.MeasureString(">", Font);

          _br.Color = ForeColor;
          g.SmoothingMode = SmoothingMode.AntiAlias;

          g.DrawString(">", Font, _br, _clipWidth - (buth + sz.Width) / 2f, (buth - sz.Height) / 2);

          UIButtonEndX = _clipWidth - buth;
        }

        // The left arrow appears only once the row has been scrolled left.
        if (FirstButtonX < 0)
        {
          //we need the clip ability to draw it nicely
          g.SmoothingMode = SmoothingMode.None;
          g.Clip = new Region(new Rectangle(0, 0, 2 * buth, ButtonHeight));

          var sz = g.MeasureString("<", Font);

          if (_clickstate == ClickState.LeftButton)
          {
            _br.Color = Color.Blue;
            g.FillRectangle(_br, 0, 0, buth, buth);
          }
          else
          {
            _br.Color = BackColor;
            g.FillRectangle(_br, 0, 0, buth, buth);
          }

          g.DrawRectangle(_pn, 0, 0, buth, buth);

          g.SmoothingMode = SmoothingMode.AntiAlias;
          _br.Color = ForeColor;
          g.DrawString("<", Font, _br, (buth - sz.Width) / 2, (buth - sz.Height) / 2);

          // The clip set above stays on this Graphics for the rest of the paint, so this arrow is
          // drawn last.
          UIButtonStartX = buth;
        }
      }
    }



    public Control SelectedTab
    {
      get { return _selectedtab; }
      private set { _selectedtab = value; }
    }

    public int TabCount { get { return TabPages.Count; } }

    public TabButtonStyle TabButtonStyle { get; set; }

    /// <summary>
    /// ButtonHeight is set through the property so Padding is applied. HoverFont is a bold copy of
    /// Font as it is now, and a later Font change does not update it.
    /// </summary>
    public DyPanelTC()
    {
      this.InitializeComponent();

      ButtonHeight = 20;
      TitleMargin = 2;

      DoubleBuffered = true;
      TabPages = new List<Control>();

      TabButtonStyle = TabButtonStyle.Normal;

      HoverFont = new Font(Font, FontStyle.Bold);
    }

    /// <summary>
    /// Returns the TabPages position of the enabled button that contains the point, or -1. Pages
    /// with no layout still count toward the index, and bounds are inclusive, so a shared edge goes
    /// to the earlier tab.
    /// </summary>
    int CheckTabIndex(Point e)
    {
      var ix = 0;
      foreach (Control p in TabPages)
      {
        PageData pd;
        if (!_pagedata.TryGetValue(p, out pd))
        {
          ix++;
          continue;
        }

        if (pd.StartX <= e.X && pd.EndX >= e.X && p.Enabled)
        {
          return ix;
        }
        ix++;
      }
      return -1;
    }

    /// <summary>
    /// Finds the enabled button under the release point and selects it only if it matches selectix.
    /// A release on empty space or on a disabled tab does nothing.
    /// </summary>
    void ClickToSelectTab(Point e, int selectix)
    {
      var ix = 0;
      foreach (Control p in TabPages)
      {
        PageData pd;
        if (!_pagedata.TryGetValue(p, out pd))
        {
          ix++;
          continue;
        }

        if (pd.StartX <= e.X && pd.EndX >= e.X && p.Enabled)
        {
          if (selectix == ix)
            SelectTab(ix);
          return;
        }
        ix++;
      }
    }

    /// <summary>
    /// Gets the tab index at the given location
    /// </summary>
    /// <param name="x"></param>
    /// <returns></returns>
    int GetTabIndex(int x)
    {
      var ix = 0;
      foreach (Control p in TabPages)
      {
        PageData pd;
        if (!_pagedata.TryGetValue(p, out pd))
        {
          ix++;
          continue;
        }

        if (pd.StartX <= x && pd.EndX >= x && p.Enabled)
          return ix;

        ix++;
      }
      return -1;
    }

    /// <summary>
    /// The x range between the arrow buttons, as of the last paint.
    /// </summary>
    public int UIButtonStartX { get; private set; }

    public int UIButtonEndX { get; private set; }

    /// <summary>
    /// Selects a tab
    /// </summary>
    /// <param name="index"></param>
    public void SelectTab(int index)
    {
      // The previous page is removed first, so at most one page is a child at a time.
      if (SelectedTab != null)
        Controls.Remove(SelectedTab);

      // An out-of-range index clears SelectedTab but still repaints and raises TabSelected.
      _selectix = index;

      if (index >= 0 && index < TabPages.Count)
      {
        SelectedTab = TabPages[index];

        SelectedTab.Dock = DockStyle.Fill;

        Controls.Add(SelectedTab);
      }
      else
        SelectedTab = null;

      RefreshButtons();

      if (TabSelected != null)
        TabSelected(this, EventArgs.Empty);
    }

    /// <summary>
    /// Detaches each page from any parent it has, so pages appear only when SelectTab adds them.
    /// </summary>
    public void InitTabs()
    {
      foreach (var p in TabPages)
      {
        if (p.Parent != null)
        {
          p.Parent.Controls.Remove(p);
        }
      }
    }

    /// <summary>
    /// Uses the layout from the last paint and returns Rectangle.Empty for an out-of-range index
    /// or a page not painted yet.
    /// </summary>
    public Rectangle GetTabRect(int k)
    {
      PageData pd;
      if (k >= 0 && k < TabPages.Count && _pagedata.TryGetValue(TabPages[k], out pd))
      {
        return new Rectangle((int)pd.StartX, 0, (int)(pd.EndX - pd.StartX), ButtonHeight);
      }
      else
        return Rectangle.Empty;
    }

    public Font HoverFont { get; set; }

    float _lastx;

    int _dragStart;
    ClickState _clickstate;
    int _dragSpeed;
    int _clipWidth;

    private void DyPanelTC_MouseDown(object sender, MouseEventArgs e)
    {
      _pressix = -1;

      // The left arrow spans x below ButtonHeight while scrolled. The scroll speed is read from
      // the INI settings on each press, and the timer repeats the shift while the button is held.
      if (TabButtonStyle != TabButtonStyle.Skretch && FirstButtonX < 0 && e.X < ButtonHeight)
      {
        _clickstate = ClickState.LeftButton;

        _dragSpeed = INIManager.Instance.GetInteger("MainTabControl_ScrollingSpeed");

        if (!this.tm_scroll.Enabled)
          this.tm_scroll.Start();

      }
      else if (TabButtonStyle != TabButtonStyle.Skretch && _lastx > (_clipWidth) && e.X > (_clipWidth - ButtonHeight) && e.X < (_clipWidth))
      {
        _clickstate = ClickState.RightButton;

        _dragSpeed = INIManager.Instance.GetInteger("MainTabControl_ScrollingSpeed");

        if (!this.tm_scroll.Enabled)
          this.tm_scroll.Start();
      }
      else
      {
        // A press anywhere else records the tab under it and may turn into a drag.
        _pressix = CheckTabIndex(e.Location);
        _clickstate = ClickState.Click;
      }

      _dragUsed = false;
      _dragStart = e.X;
    }

    private void DyPanelTC_MouseUp(object sender, MouseEventArgs e)
    {
      // Only the Click state selects a tab, so a release after a drag that moved the row selects
      // nothing.
      switch (_clickstate)
      {
        case ClickState.Click:
          this.ClickToSelectTab(e.Location, _pressix);
          break;

        case ClickState.LeftButton:
        case ClickState.RightButton:
          this.tm_scroll.Stop();
          _clickstate = ClickState.None;
          this.RefreshButtons();
          break;
      }

      _clickstate = ClickState.None;
    }

    bool _dragUsed;

    private void DyPanelTC_MouseMove(object sender, MouseEventArgs e)
    {
      switch (_clickstate)
      {
        case ClickState.None:
          {
            var hoverix = GetTabIndex(e.X);

            if (hoverix != _hoverindex)
            {
              _hoverindex = hoverix;
              RefreshButtons();
            }
          }
          break;

        case ClickState.Click:
        case ClickState.Drag:
          {
            // Moving from 100 to 90 gives a drag of 10 and shifts the buttons 10 px left. If the
            // shift changed nothing, the state returns to Click so a release can still select.
            // _dragUsed stays true until the next press.
            if (e.X != _dragStart)
            {
              _clickstate = ClickState.Drag;

              var drag = _dragStart - e.X;
              _dragStart = e.X;
              this.DragButtons(drag);

              if (!_dragUsed)
              {
                _clickstate = ClickState.Click;
                return;
              }
            }
          }
          break;

        case ClickState.LeftButton:
        case ClickState.RightButton:
          // Repeats the press hit test at the new position; if the pointer has left the arrow, the
          // timer stops.
          this.DyPanelTC_MouseDown(sender, e);

          if (_clickstate != ClickState.LeftButton && _clickstate != ClickState.RightButton)
          {
            this.tm_scroll.Stop();
            _clickstate = ClickState.None;
          }

          break;
      }
    }

    /// <summary>
    /// toshift is how far the row overruns the strip plus one; positive drags move left and are
    /// capped at that amount. With _lastx 530 and _clipWidth 500, toshift is 31, so a drag of 50
    /// becomes 31 and FirstButtonX goes from 0 to -31. Negative drags move right until FirstButtonX
    /// reaches 0.
    /// </summary>
    private void DragButtons(int drag)
    {
      int firstx = FirstButtonX;
      var toshift = (int)(_lastx) - _clipWidth + 1;

      if (toshift <= 0 && drag >= 0)
        return;

      if (drag > toshift && drag > 0)
        drag = toshift;

      FirstButtonX -= drag;

      if (FirstButtonX > 0)
        FirstButtonX = 0;

      if (firstx != FirstButtonX)
        _dragUsed = true;

      RefreshButtons();
    }

    /// <summary>
    /// Marshals to the UI thread when needed, then invalidates and repaints at once, so the layout
    /// is current before it returns.
    /// </summary>
    public void RefreshButtons()
    {
      if (this.InvokeRequired)
      {
        this.Invoke(new MethodInvoker(() => RefreshButtons()));
        return;
      }

      Invalidate(false);
      Update();
    }

    /// <summary>
    /// Converts the speed to pixels per tick: 200 × 50 ms / 1000 = 10 px. Integer division gives 0
    /// for speeds below 20 at a 50 ms interval.
    /// </summary>
    private void tm_scroll_Tick(object sender, EventArgs e)
    {
      if (_clickstate == ClickState.LeftButton)
      {
        DragButtons(-_dragSpeed * tm_scroll.Interval / 1000);
      }
      else if (_clickstate == ClickState.RightButton)
      {
        DragButtons(_dragSpeed * tm_scroll.Interval / 1000);
      }
    }

    /// <summary>
    /// Clears the hover highlight only if one was shown, to avoid a needless repaint.
    /// </summary>
    private void DyPanelTC_MouseLeave(object sender, EventArgs e)
    {
      if (_hoverindex >= 0)
      {
        _hoverindex = -1;
        this.RefreshButtons();
      }
    }
  }
}
