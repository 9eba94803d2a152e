namespace SumoXMLDebugger
{
	partial class DependencyWalkerForm
	{
		private System.ComponentModel.IContainer components = null;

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
			this.sc_main = new System.Windows.Forms.SplitContainer();
			this.sc_left = new System.Windows.Forms.SplitContainer();
			this.tv_blocks = new System.Windows.Forms.TreeView();
			this.sc_var = new System.Windows.Forms.SplitContainer();
			this.tv_ns = new System.Windows.Forms.TreeView();
			this.pb = new System.Windows.Forms.PictureBox();
			this.menu = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mainFormToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteSelectedNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.vlc = new SumoXMLDebugger.VariableListControl();
			this.tb_varname = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.sc_main)).BeginInit();
			this.sc_main.Panel1.SuspendLayout();
			this.sc_main.Panel2.SuspendLayout();
			this.sc_main.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sc_left)).BeginInit();
			this.sc_left.Panel1.SuspendLayout();
			this.sc_left.Panel2.SuspendLayout();
			this.sc_left.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sc_var)).BeginInit();
			this.sc_var.Panel1.SuspendLayout();
			this.sc_var.Panel2.SuspendLayout();
			this.sc_var.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pb)).BeginInit();
			this.menu.SuspendLayout();
			this.SuspendLayout();
			// 
			// sc_main
			// 
			this.sc_main.Dock = System.Windows.Forms.DockStyle.Fill;
			this.sc_main.Location = new System.Drawing.Point(0, 24);
			this.sc_main.Name = "sc_main";
			// 
			// sc_main.Panel1
			// 
			this.sc_main.Panel1.Controls.Add(this.sc_left);
			// 
			// sc_main.Panel2
			// 
			this.sc_main.Panel2.Controls.Add(this.pb);
			this.sc_main.Panel2.Controls.Add(this.tb_varname);
			this.sc_main.Size = new System.Drawing.Size(713, 394);
			this.sc_main.SplitterDistance = 237;
			this.sc_main.TabIndex = 0;
			// 
			// sc_left
			// 
			this.sc_left.Dock = System.Windows.Forms.DockStyle.Fill;
			this.sc_left.Location = new System.Drawing.Point(0, 0);
			this.sc_left.Name = "sc_left";
			this.sc_left.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// sc_left.Panel1
			// 
			this.sc_left.Panel1.Controls.Add(this.tv_blocks);
			// 
			// sc_left.Panel2
			// 
			this.sc_left.Panel2.Controls.Add(this.sc_var);
			this.sc_left.Size = new System.Drawing.Size(237, 394);
			this.sc_left.SplitterDistance = 74;
			this.sc_left.TabIndex = 0;
			// 
			// tv_blocks
			// 
			this.tv_blocks.CheckBoxes = true;
			this.tv_blocks.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tv_blocks.Location = new System.Drawing.Point(0, 0);
			this.tv_blocks.Name = "tv_blocks";
			this.tv_blocks.Size = new System.Drawing.Size(237, 74);
			this.tv_blocks.TabIndex = 0;
			this.tv_blocks.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.tv_blocks_BeforeCheck);
			this.tv_blocks.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tv_blocks_AfterCheck);
			// 
			// sc_var
			// 
			this.sc_var.Dock = System.Windows.Forms.DockStyle.Fill;
			this.sc_var.Location = new System.Drawing.Point(0, 0);
			this.sc_var.Name = "sc_var";
			this.sc_var.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// sc_var.Panel1
			// 
			this.sc_var.Panel1.Controls.Add(this.tv_ns);
			// 
			// sc_var.Panel2
			// 
			this.sc_var.Panel2.Controls.Add(this.vlc);
			this.sc_var.Size = new System.Drawing.Size(237, 316);
			this.sc_var.SplitterDistance = 141;
			this.sc_var.TabIndex = 0;
			// 
			// tv_ns
			// 
			this.tv_ns.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tv_ns.Location = new System.Drawing.Point(0, 0);
			this.tv_ns.Name = "tv_ns";
			this.tv_ns.Size = new System.Drawing.Size(237, 141);
			this.tv_ns.TabIndex = 0;
			this.tv_ns.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tv_ns_NodeMouseClick);
			// 
			// pb
			// 
			this.pb.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pb.Location = new System.Drawing.Point(0, 20);
			this.pb.Name = "pb";
			this.pb.Size = new System.Drawing.Size(472, 374);
			this.pb.TabIndex = 0;
			this.pb.TabStop = false;
			this.pb.Paint += new System.Windows.Forms.PaintEventHandler(this.pb_Paint);
			this.pb.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pb_MouseDown);
			this.pb.MouseLeave += new System.EventHandler(this.pb_MouseLeave);
			this.pb.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pb_MouseMove);
			this.pb.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pb_MouseUp);
			// 
			// menu
			// 
			this.menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.fileToolStripMenuItem,
			this.editToolStripMenuItem});
			this.menu.Location = new System.Drawing.Point(0, 0);
			this.menu.Name = "menu";
			this.menu.Size = new System.Drawing.Size(713, 24);
			this.menu.TabIndex = 1;
			this.menu.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.mainFormToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.fileToolStripMenuItem.Text = "File";
			// 
			// mainFormToolStripMenuItem
			// 
			this.mainFormToolStripMenuItem.Name = "mainFormToolStripMenuItem";
			this.mainFormToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Space)));
			this.mainFormToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
			this.mainFormToolStripMenuItem.Text = "Main Form";
			this.mainFormToolStripMenuItem.Click += new System.EventHandler(this.mainFormToolStripMenuItem_Click);
			// 
			// editToolStripMenuItem
			// 
			this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.deleteSelectedNodeToolStripMenuItem});
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
			this.editToolStripMenuItem.Text = "Edit";
			// 
			// deleteSelectedNodeToolStripMenuItem
			// 
			this.deleteSelectedNodeToolStripMenuItem.Name = "deleteSelectedNodeToolStripMenuItem";
			this.deleteSelectedNodeToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
			this.deleteSelectedNodeToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
			this.deleteSelectedNodeToolStripMenuItem.Text = "Delete selected node";
			this.deleteSelectedNodeToolStripMenuItem.Click += new System.EventHandler(this.deleteSelectedNodeToolStripMenuItem_Click);
			// 
			// vlc
			// 
			this.vlc.Dock = System.Windows.Forms.DockStyle.Fill;
			this.vlc.Location = new System.Drawing.Point(0, 0);
			this.vlc.Name = "vlc";
			this.vlc.Size = new System.Drawing.Size(237, 171);
			this.vlc.SumoXML = null;
			this.vlc.TabIndex = 0;
			// 
			// tb_varname
			// 
			this.tb_varname.Dock = System.Windows.Forms.DockStyle.Top;
			this.tb_varname.Location = new System.Drawing.Point(0, 0);
			this.tb_varname.Name = "tb_varname";
			this.tb_varname.Size = new System.Drawing.Size(472, 20);
			this.tb_varname.TabIndex = 1;
			// 
			// DependencyWalkerForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(713, 418);
			this.Controls.Add(this.sc_main);
			this.Controls.Add(this.menu);
			this.MainMenuStrip = this.menu;
			this.Name = "DependencyWalkerForm";
			this.Text = "Dependency Walker";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DependencyWalkerForm_FormClosing);
			this.Load += new System.EventHandler(this.DependencyWalkerForm_Load);
			this.sc_main.Panel1.ResumeLayout(false);
			this.sc_main.Panel2.ResumeLayout(false);
			this.sc_main.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.sc_main)).EndInit();
			this.sc_main.ResumeLayout(false);
			this.sc_left.Panel1.ResumeLayout(false);
			this.sc_left.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.sc_left)).EndInit();
			this.sc_left.ResumeLayout(false);
			this.sc_var.Panel1.ResumeLayout(false);
			this.sc_var.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.sc_var)).EndInit();
			this.sc_var.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pb)).EndInit();
			this.menu.ResumeLayout(false);
			this.menu.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private System.Windows.Forms.SplitContainer sc_main;
		private System.Windows.Forms.SplitContainer sc_left;
		private System.Windows.Forms.SplitContainer sc_var;
		private System.Windows.Forms.TreeView tv_blocks;
		private System.Windows.Forms.TreeView tv_ns;
		private VariableListControl vlc;
		private System.Windows.Forms.PictureBox pb;
		private System.Windows.Forms.MenuStrip menu;
		private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteSelectedNodeToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mainFormToolStripMenuItem;
		private System.Windows.Forms.TextBox tb_varname;
	}
}
