namespace Sumo.GUI.Basic.VariableTrees
{
  partial class SumoHierarchyTree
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SumoHierarchyTree));
      this.sc = new System.Windows.Forms.SplitContainer();
      this.tb_filter = new System.Windows.Forms.TextBox();
      this.tv_vars = new System.Windows.Forms.TreeView();
      this.cm = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.focusToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ilst = new System.Windows.Forms.ImageList(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.sc)).BeginInit();
      this.sc.Panel1.SuspendLayout();
      this.sc.Panel2.SuspendLayout();
      this.sc.SuspendLayout();
      this.cm.SuspendLayout();
      this.SuspendLayout();
      // 
      // sc
      // 
      this.sc.Dock = System.Windows.Forms.DockStyle.Fill;
      this.sc.IsSplitterFixed = true;
      this.sc.Location = new System.Drawing.Point(0, 0);
      this.sc.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      this.sc.Name = "sc";
      this.sc.Orientation = System.Windows.Forms.Orientation.Horizontal;
      // 
      // sc.Panel1
      // 
      this.sc.Panel1.Controls.Add(this.tb_filter);
      // 
      // sc.Panel2
      // 
      this.sc.Panel2.Controls.Add(this.tv_vars);
      this.sc.Size = new System.Drawing.Size(268, 400);
      this.sc.SplitterDistance = 30;
      this.sc.SplitterWidth = 5;
      this.sc.TabIndex = 0;
      // 
      // tb_filter
      // 
      this.tb_filter.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tb_filter.Location = new System.Drawing.Point(0, 0);
      this.tb_filter.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      this.tb_filter.Name = "tb_filter";
      this.tb_filter.Size = new System.Drawing.Size(268, 22);
      this.tb_filter.TabIndex = 0;
      this.tb_filter.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tb_filter_KeyPress);
      // 
      // tv_vars
      // 
      this.tv_vars.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tv_vars.Location = new System.Drawing.Point(0, 0);
      this.tv_vars.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      this.tv_vars.Name = "tv_vars";
      this.tv_vars.Size = new System.Drawing.Size(268, 365);
      this.tv_vars.TabIndex = 0;
      this.tv_vars.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tv_vars_AfterCheck);
      this.tv_vars.NodeMouseHover += new System.Windows.Forms.TreeNodeMouseHoverEventHandler(this.tv_vars_NodeMouseHover);
      this.tv_vars.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tv_vars_NodeMouseClick);
      this.tv_vars.MouseLeave += new System.EventHandler(this.tv_vars_MouseLeave);
      // 
      // cm
      // 
      this.cm.ImageScalingSize = new System.Drawing.Size(20, 20);
      this.cm.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.focusToolStripMenuItem});
      this.cm.Name = "cm";
      this.cm.Size = new System.Drawing.Size(116, 28);
      // 
      // focusToolStripMenuItem
      // 
      this.focusToolStripMenuItem.Name = "focusToolStripMenuItem";
      this.focusToolStripMenuItem.Size = new System.Drawing.Size(115, 24);
      this.focusToolStripMenuItem.Text = "Focus";
      this.focusToolStripMenuItem.Click += new System.EventHandler(this.focusToolStripMenuItem_Click);
      // 
      // ilst
      // 
      this.ilst.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilst.ImageStream")));
      this.ilst.TransparentColor = System.Drawing.Color.Transparent;
      this.ilst.Images.SetKeyName(0, "followunchecked.png");
      this.ilst.Images.SetKeyName(1, "followpartial.png");
      this.ilst.Images.SetKeyName(2, "followchecked.png");
      this.ilst.Images.SetKeyName(3, "showunchecked.png");
      this.ilst.Images.SetKeyName(4, "showpartial.png");
      this.ilst.Images.SetKeyName(5, "showchecked.png");
      // 
      // SumoHierarchyTree
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.sc);
      this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      this.Name = "SumoHierarchyTree";
      this.Size = new System.Drawing.Size(268, 400);
      this.sc.Panel1.ResumeLayout(false);
      this.sc.Panel1.PerformLayout();
      this.sc.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.sc)).EndInit();
      this.sc.ResumeLayout(false);
      this.cm.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.SplitContainer sc;
    private System.Windows.Forms.TextBox tb_filter;
    private System.Windows.Forms.TreeView tv_vars;
    private System.Windows.Forms.ContextMenuStrip cm;
    private System.Windows.Forms.ToolStripMenuItem focusToolStripMenuItem;
    private System.Windows.Forms.ImageList ilst;
  }
}
