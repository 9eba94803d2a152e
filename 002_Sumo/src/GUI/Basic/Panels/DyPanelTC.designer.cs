namespace Sumo.GUI.Basic.Panels
{
  partial class DyPanelTC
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
      this.components = new System.ComponentModel.Container();
      this.tm_scroll = new System.Windows.Forms.Timer(this.components);
      this.SuspendLayout();
      // 
      // tm_scroll
      // 
      this.tm_scroll.Interval = 50;
      this.tm_scroll.Tick += new System.EventHandler(this.tm_scroll_Tick);
      // 
      // DyPanelTC
      // 
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.DyPanel_Paint);
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DyPanelTC_MouseDown);
      this.MouseLeave += new System.EventHandler(this.DyPanelTC_MouseLeave);
      this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DyPanelTC_MouseMove);
      this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.DyPanelTC_MouseUp);
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.Timer tm_scroll;


  }
}
