using System;
using System.Drawing;
using System.Windows.Forms;
using Sumo.GUI.Basic.ScrollBars;
using Sumo.Support.Logging;

namespace Sumo.GUI.Basic.Panels
{
  partial class DyPanel : Panel
  {
    public Sumo.GUI.Basic.ScrollBars.DyScrollBar VerticalScrollBar
    {
      get { return vbar; }
    }

    public Sumo.GUI.Basic.ScrollBars.DyScrollBar HorizontalScrollBar
    {
      get { return hbar; }
    }

    public bool ShowScrollbars
    {
      get { return _showscroll; }
      set
      {
        _showscroll = value;

        if (_showscroll)
        {
          sc_bottom.Show();
          vbar.Show();

          // The right panel is as wide as the vertical bar, so the horizontal bar stops short of
          // the corner.
          sc_bottom.Panel2MinSize = vbar.Width;
          sc_bottom.SplitterDistance = sc_bottom.Width - vbar.Width;
          sc_bottom.Height = vbar.Width;
        }
        else
        {
          sc_bottom.Hide();
          vbar.Hide();
        }
      }
    }

    bool _showscroll;

    static SolidBrush _br = new SolidBrush(Color.White);
    int _autoVerticalVal;
    bool _autoVertical;

    public bool AutoVertical
    {
      get { return _autoVertical; }
      set
      {
        if (value == _autoVertical)
          return;

        _autoVertical = value;

        // Resets the offset and computes the bar's range right away.
        if (_autoVertical)
        {
          vbar.Bounded = true;
          vbar.PreferredMinimum = 0;
          vbar.AttachedToControl = this;
          _autoVerticalVal = 0;
          DyPanel_Resize(this, EventArgs.Empty);
        }
        else
        {
          vbar.AttachedToControl = null;
          vbar.Hide();
        }
      }
    }

    private void DyPanel_Scroll(object sender, ScrollEventArgs e)
    {
      Invalidate(false);
      Update();
    }

    private void DyPanel_Resize(object sender, EventArgs e)
    {
      try
      {

        if (AutoVertical)
        {
          var ord = 0;

          // The content bottom is the lowest child bottom edge, ignoring the bars and the bottom
          // strip.
          foreach (Control p in Controls)
          {
            if (p == hbar || p == vbar || p == sc_bottom) continue;

            if (p.Top + p.Height > ord)
              ord = p.Top + p.Height;
          }

          // Children have already been moved up by the current scroll, so that offset is added
          // back. For example, a bottom of 470 plus 30 gives 500, and in a 400 px panel the
          // maximum is 100.
          ord = ord + _autoVerticalVal;

          if (ord <= Height)
          {
            vbar.Value = 0;
            vbar.PreferredMaximum = 0;
            vbar.Hide();
          }
          else
          {
            vbar.PreferredMaximum = (ord - Height);
            // Keeps the value in range when the panel grows.
            if (vbar.Value > vbar.PreferredMaximum)
              vbar.Value = vbar.PreferredMaximum;

            vbar.Show();
          }
        }
      }
      catch (Exception ex)
      {
        SumoLogger.LogError(LogCategory.GUI_OPERATION, "Resize Error");
        SumoLogger.LogException(ex);
        SumoMessageBox.Show("Resize error occured. Please send the log to support@vendor.example (logs are found at View->Directories->Logs)");
      }
    }

    public DyPanel()
    {
      InitializeComponent();

      vbar.BringToFront();
      DoubleBuffered = true;

      //scroll change
      Resize += DyPanel_Resize;
      vbar.ValueChanged += vbar_ValueChanged;
    }

    void vbar_ValueChanged(object sender, EventArgs e)
    {
      if (AutoVertical)
      {
        this.SuspendLayout();

        var newval = (int)vbar.Value;
        // Children move by the change in value, not by the value itself, so _autoVerticalVal must
        // always track how far they have been shifted.
        var shift = newval - _autoVerticalVal;

        _autoVerticalVal = newval;

        foreach (var p in Controls)
        {
          ((Control)p).Top -= shift;
        }

        this.ResumeLayout();
      }
    }
  }
}
