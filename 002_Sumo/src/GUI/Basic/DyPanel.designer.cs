using System.Drawing;
using System.Windows.Forms;
using Sumo.GUI.Basic.ScrollBars;

namespace Sumo.GUI.Basic.Panels
{
  partial class DyPanel
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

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

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.sc_bottom = new System.Windows.Forms.SplitContainer();
      this.hbar = new DyScrollBar();
      this.vbar = new DyScrollBar();
      ((System.ComponentModel.ISupportInitialize)(this.sc_bottom)).BeginInit();
      this.sc_bottom.Panel1.SuspendLayout();
      this.sc_bottom.SuspendLayout();
      this.SuspendLayout();
      // 
      // sc_bottom
      // 
      this.sc_bottom.Dock = DockStyle.Bottom;
      this.sc_bottom.FixedPanel = FixedPanel.Panel2;
      this.sc_bottom.IsSplitterFixed = true;
      this.sc_bottom.Location = new Point(0, 0);
      this.sc_bottom.Name = "sc_bottom";
      // 
      // sc_bottom.Panel1
      // 
      this.sc_bottom.Panel1.Controls.Add(this.hbar);
      this.sc_bottom.Size = new Size(180, 100);
      this.sc_bottom.SplitterDistance = 98;
      this.sc_bottom.SplitterWidth = 1;
      this.sc_bottom.TabIndex = 0;
      this.sc_bottom.Visible = false;
      // 
      // hbar
      // 
      this.hbar.AttachedToControl = null;
      this.hbar.Bounded = true;
      this.hbar.ButtonArea = 20;
      this.hbar.Dock = DockStyle.Bottom;
      this.hbar.LargeViewProportion = 0.5F;
      this.hbar.Location = new Point(0, 80);
      this.hbar.Name = "hbar";
      this.hbar.PreferredMaximum = 100;
      this.hbar.PreferredMinimum = 0;
      this.hbar.Size = new Size(98, 20);
      this.hbar.SmallChange = 1;
      this.hbar.TabIndex = 0;
      this.hbar.Value = 0;
      this.hbar.Vertical = false;
      this.hbar.ViewArea = 20;
      this.hbar.WheelShift = true;
      this.hbar.WheelViewProportion = 0.000833F;
      // 
      // vbar
      // 
      this.vbar.AttachedToControl = null;
      this.vbar.Bounded = true;
      this.vbar.ButtonArea = 20;
      this.vbar.Dock = DockStyle.Right;
      this.vbar.LargeViewProportion = 0.5F;
      this.vbar.Location = new Point(180, 0);
      this.vbar.Name = "vbar";
      this.vbar.PreferredMaximum = 100;
      this.vbar.PreferredMinimum = 0;
      this.vbar.Size = new Size(20, 100);
      this.vbar.SmallChange = 1;
      this.vbar.TabIndex = 0;
      this.vbar.Value = 0;
      this.vbar.Vertical = true;
      this.vbar.ViewArea = 20;
      this.vbar.WheelShift = false;
      this.vbar.WheelViewProportion = 0.000833F;
      // 
      // DyPanel
      // 
      this.Controls.Add(this.sc_bottom);
      this.Controls.Add(this.vbar);
      this.Scroll += new ScrollEventHandler(this.DyPanel_Scroll);
      this.sc_bottom.Panel1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.sc_bottom)).EndInit();
      this.sc_bottom.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.SplitContainer sc_bottom;
    private DyScrollBar hbar;
    private Sumo.GUI.Basic.ScrollBars.DyScrollBar vbar;
  }
}
