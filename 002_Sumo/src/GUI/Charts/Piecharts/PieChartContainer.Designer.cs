namespace Sumo.GUI.Charts.Piecharts
{
    partial class PieChartContainer
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip cm_timeline;
        private System.Windows.Forms.ToolStripMenuItem mi_settings;
        private System.Windows.Forms.ToolStripMenuItem mi_delete;
        private System.Windows.Forms.ToolStripMenuItem mi_jumptounit;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cm_timeline = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_settings = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_delete = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_jumptounit = new System.Windows.Forms.ToolStripMenuItem();
            this.cm_timeline.SuspendLayout();
            this.SuspendLayout();
            // 
            // cm_timeline
            // 
            this.cm_timeline.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_settings,
            this.mi_delete,
            this.mi_jumptounit});
            this.cm_timeline.Name = "cm_timeline";
            this.cm_timeline.Size = new System.Drawing.Size(176, 104);
            // 
            // mi_settings
            // 
            this.mi_settings.Name = "mi_settings";
            this.mi_settings.Size = new System.Drawing.Size(175, 24);
            this.mi_settings.Text = "settings";
            this.mi_settings.Click += new System.EventHandler(this.mi_settings_Click);
            // 
            // mi_delete
            // 
            this.mi_delete.Name = "mi_delete";
            this.mi_delete.Size = new System.Drawing.Size(175, 24);
            this.mi_delete.Text = "delete";
            this.mi_delete.Click += new System.EventHandler(this.mi_delete_Click);
            // 
            // mi_jumptounit
            // 
            this.mi_jumptounit.Name = "mi_jumptounit";
            this.mi_jumptounit.Size = new System.Drawing.Size(175, 24);
            this.mi_jumptounit.Text = "jump to unit";
            this.mi_jumptounit.Click += new System.EventHandler(this.mi_jumptounit_Click);
            // 
            // PieChartContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "PieChartContainer";
            this.Size = new System.Drawing.Size(511, 298);
            this.Load += new System.EventHandler(this.TimeChart_Load);
            this.VisibleChanged += new System.EventHandler(this.TimeChart_VisibleChanged);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.TimeChart_Paint);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.MouseClickHandler);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.MouseDoubleClickHandler);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoveHandler);
            this.Resize += new System.EventHandler(this.TimeChart_Resize);
            this.cm_timeline.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
