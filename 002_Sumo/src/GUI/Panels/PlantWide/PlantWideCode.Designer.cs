using System;
using System.Drawing;
using System.Windows.Forms;

namespace Sumo.GUI.Panels.PlantWide
{
    partial class PlantWideCode : Basic.Panels.SumoTabPanel
    {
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
            this.tabsContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_delete = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_rename = new System.Windows.Forms.ToolStripMenuItem();
            this.bt_plantwide = new Sumo.GUI.Basic.Buttons.SimulateButton();
            this.bt_flowdep = new Sumo.GUI.Basic.Buttons.SimulateButton();
            this.bt_srt = new Sumo.GUI.Basic.Buttons.SimulateButton();
            this.bt_sum = new Sumo.GUI.Basic.Buttons.SimulateButton();
            this.bt_ratio = new Sumo.GUI.Basic.Buttons.SimulateButton();
            this.pn_right = new Basic.Panels.DyPanel();
            this.lb_variables = new System.Windows.Forms.Label();
            this.pn_table = new Basic.Panels.DyPanel();
            this.tb_renametab = new System.Windows.Forms.TextBox();
            this.tc = new Basic.Panels.DyPanelTC();
            this.fp = new Sumo.GUI.Basic.Panels.FourPanelControl();
            this.pn_variables = new Sumo.GUI.Basic.Panels.DyScrollArea();
            this.pn_left = new Basic.Panels.DyVerticalLayout();
            this.tabsContextMenu.SuspendLayout();
            this.pn_table.SuspendLayout();
            this.fp.SuspendLayout();
            this.pn_variables.SuspendLayout();
            this.pn_left.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabsContextMenu
            // 
            this.tabsContextMenu.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.tabsContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_delete,
            this.mi_rename});
            this.tabsContextMenu.Name = "tabsContextMenu";
            this.tabsContextMenu.Size = new System.Drawing.Size(139, 56);
            // 
            // mi_delete
            // 
            this.mi_delete.Name = "mi_delete";
            this.mi_delete.Size = new System.Drawing.Size(138, 26);
            this.mi_delete.Text = "Delete";
            this.mi_delete.Click += new System.EventHandler(this.mi_delete_Click);
            // 
            // mi_rename
            // 
            this.mi_rename.Name = "mi_rename";
            this.mi_rename.Size = new System.Drawing.Size(138, 26);
            this.mi_rename.Text = "Rename";
            this.mi_rename.Click += new System.EventHandler(this.mi_rename_Click);
            // 
            // bt_plantwide
            // 
            this.bt_plantwide.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_plantwide.Icon = null;
            this.bt_plantwide.Location = new System.Drawing.Point(11, 173);
            this.bt_plantwide.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.bt_plantwide.Name = "bt_plantwide";
            this.bt_plantwide.Size = new System.Drawing.Size(439, 48);
            this.bt_plantwide.TabIndex = 15;
            this.bt_plantwide.Text = "plantwide";
            this.bt_plantwide.Click += new System.EventHandler(this.bt_plantwide_Click);
            // 
            // bt_flowdep
            // 
            this.bt_flowdep.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_flowdep.Icon = null;
            this.bt_flowdep.Location = new System.Drawing.Point(0, 123);
            this.bt_flowdep.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.bt_flowdep.Name = "bt_flowdep";
            this.bt_flowdep.Size = new System.Drawing.Size(439, 48);
            this.bt_flowdep.TabIndex = 14;
            this.bt_flowdep.Text = "flowdep";
            this.bt_flowdep.Click += new System.EventHandler(this.bt_flowdependence_Click);
            // 
            // bt_srt
            // 
            this.bt_srt.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_srt.Icon = null;
            this.bt_srt.Location = new System.Drawing.Point(1, 1);
            this.bt_srt.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.bt_srt.Name = "bt_srt";
            this.bt_srt.Size = new System.Drawing.Size(439, 48);
            this.bt_srt.TabIndex = 11;
            this.bt_srt.Text = "srt";
            this.bt_srt.Click += new System.EventHandler(this.bt_srt_Click);
            // 
            // bt_sum
            // 
            this.bt_sum.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_sum.Icon = null;
            this.bt_sum.Location = new System.Drawing.Point(1, 37);
            this.bt_sum.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.bt_sum.Name = "bt_sum";
            this.bt_sum.Size = new System.Drawing.Size(439, 48);
            this.bt_sum.TabIndex = 12;
            this.bt_sum.Text = "sum";
            this.bt_sum.Click += new System.EventHandler(this.bt_sum_Click);
            // 
            // bt_ratio
            // 
            this.bt_ratio.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_ratio.Icon = null;
            this.bt_ratio.Location = new System.Drawing.Point(1, 73);
            this.bt_ratio.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.bt_ratio.Name = "bt_ratio";
            this.bt_ratio.Size = new System.Drawing.Size(439, 48);
            this.bt_ratio.TabIndex = 13;
            this.bt_ratio.Text = "ratio";
            this.bt_ratio.Click += new System.EventHandler(this.bt_ratio_Click);
            // 
            // pn_right
            // 
            this.pn_right.AutoVertical = false;
            this.pn_right.BackColor = System.Drawing.Color.White;
            this.pn_right.ShowScrollbars = true;
            this.pn_right.Location = new System.Drawing.Point(471, 10);
            this.pn_right.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pn_right.Name = "pn_right";
            this.pn_right.Size = new System.Drawing.Size(452, 354);
            this.pn_right.TabIndex = 0;
            // 
            // lb_variables
            // 
            this.lb_variables.AutoSize = true;
            this.lb_variables.BackColor = System.Drawing.Color.White;
            this.lb_variables.Dock = System.Windows.Forms.DockStyle.Top;
            this.lb_variables.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lb_variables.ForeColor = System.Drawing.Color.Navy;
            this.lb_variables.Location = new System.Drawing.Point(0, 0);
            this.lb_variables.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lb_variables.Name = "lb_variables";
            this.lb_variables.Size = new System.Drawing.Size(72, 21);
            this.lb_variables.TabIndex = 4;
            this.lb_variables.Text = "variables";
            // 
            // pn_table
            // 
            this.pn_table.AllowDrop = true;
            this.pn_table.AutoVertical = false;
            this.pn_table.BackColor = System.Drawing.Color.White;
            this.pn_table.Controls.Add(this.tb_renametab);
            this.pn_table.Controls.Add(this.tc);
            this.pn_table.ShowScrollbars = false;
            this.pn_table.Location = new System.Drawing.Point(471, 374);
            this.pn_table.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pn_table.Name = "pn_table";
            this.pn_table.Size = new System.Drawing.Size(452, 354);
            this.pn_table.TabIndex = 0;
            // 
            // tb_renametab
            // 
            this.tb_renametab.Location = new System.Drawing.Point(4, 4);
            this.tb_renametab.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tb_renametab.Name = "tb_renametab";
            this.tb_renametab.Size = new System.Drawing.Size(132, 22);
            this.tb_renametab.TabIndex = 1;
            this.tb_renametab.Visible = false;
            this.tb_renametab.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tb_renametab_KeyPress);
            // 
            // tc
            // 
            this.tc.AllowDrop = true;
            this.tc.BackColor = System.Drawing.Color.White;
            this.tc.ButtonHeight = 20;
            this.tc.ButtonLineRightMargin = 0;
            this.tc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tc.FirstButtonX = 0;
            this.tc.HoverFont = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold);
            this.tc.Location = new System.Drawing.Point(0, 0);
            this.tc.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tc.Name = "tc";
            this.tc.Padding = new System.Windows.Forms.Padding(0, 20, 0, 0);
            this.tc.Size = new System.Drawing.Size(452, 354);
            this.tc.TabButtonStyle = Basic.Panels.TabButtonStyle.Normal;
            this.tc.TabIndex = 1;
            this.tc.TitleMargin = 2F;
            this.tc.MouseClick += new System.Windows.Forms.MouseEventHandler(this.tc_MouseClick);
            this.tc.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.tc_MouseDoubleClick);
            // 
            // fp
            // 
            this.fp.BackColor = System.Drawing.Color.White;
            this.fp.BottomLeft = this.pn_variables;
            this.fp.BottomRight = this.pn_table;
            this.fp.Controls.Add(this.pn_table);
            this.fp.Controls.Add(this.pn_variables);
            this.fp.Controls.Add(this.pn_left);
            this.fp.Controls.Add(this.pn_right);
            this.fp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fp.HorizontalSplit = 0.5F;
            this.fp.Location = new System.Drawing.Point(0, 0);
            this.fp.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.fp.MinSize = 50;
            this.fp.Name = "fp";
            this.fp.PanelsBackBottom = System.Drawing.Color.White;
            this.fp.PanelsBackTop = System.Drawing.Color.LightBlue;
            this.fp.Size = new System.Drawing.Size(933, 738);
            this.fp.TabIndex = 4;
            this.fp.TopLeft = this.pn_left;
            this.fp.TopRight = this.pn_right;
            this.fp.VerticalSplit = 0.5F;
            this.fp.SplitterMoved += new System.EventHandler(this.fp_SplitterMoved);
            // 
            // pn_variables
            // 
            this.pn_variables.AutoHorizontal = true;
            this.pn_variables.AutoHorizontalVal = 0;
            this.pn_variables.AutoVertical = true;
            this.pn_variables.AutoVerticalVal = 0;
            this.pn_variables.BackColor = System.Drawing.Color.White;
            this.pn_variables.Controls.Add(this.lb_variables);
            this.pn_variables.Location = new System.Drawing.Point(10, 374);
            this.pn_variables.Name = "pn_variables";
            this.pn_variables.ShowScrollbars = false;
            this.pn_variables.Size = new System.Drawing.Size(451, 354);
            this.pn_variables.TabIndex = 5;
            // 
            // pn_left
            // 
            this.pn_left.AutoHorizontal = false;
            this.pn_left.AutoHorizontalVal = 0;
            this.pn_left.AutoScrollMargin = new System.Drawing.Size(0, 5);
            this.pn_left.AutoVertical = true;
            this.pn_left.AutoVerticalVal = 0;
            this.pn_left.Controls.Add(this.bt_plantwide);
            this.pn_left.Controls.Add(this.bt_flowdep);
            this.pn_left.Controls.Add(this.bt_sum);
            this.pn_left.Controls.Add(this.bt_ratio);
            this.pn_left.Controls.Add(this.bt_srt);
            this.pn_left.LayoutPaddingBetween = 5;
            this.pn_left.LayoutPaddingLeft = 5;
            this.pn_left.LayoutPaddingRight = 5;
            this.pn_left.Location = new System.Drawing.Point(10, 10);
            this.pn_left.Name = "pn_left";
            this.pn_left.ShowScrollbars = false;
            this.pn_left.Size = new System.Drawing.Size(451, 354);
            this.pn_left.TabIndex = 1;
            this.pn_left.Resize += new System.EventHandler(this.pn_left_Resize);
            // 
            // PlantWideCode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.fp);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "PlantWideCode";
            this.Size = new System.Drawing.Size(933, 738);
            this.VisibleChanged += new System.EventHandler(this.Monitor_VisibleChanged);
            this.tabsContextMenu.ResumeLayout(false);
            this.pn_table.ResumeLayout(false);
            this.pn_table.PerformLayout();
            this.fp.ResumeLayout(false);
            this.pn_variables.ResumeLayout(false);
            this.pn_variables.PerformLayout();
            this.pn_left.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Basic.Panels.DyPanel pn_right;

        private Label lb_variables;

        private Basic.Panels.DyPanel pn_table;

        private Basic.Panels.DyPanelTC tc;

        private TextBox tb_renametab;

        private ContextMenuStrip tabsContextMenu;

        private System.Windows.Forms.ToolStripMenuItem mi_delete;

        private System.Windows.Forms.ToolStripMenuItem mi_rename;

        private Basic.Panels.FourPanelControl fp;


        private Basic.Panels.DyScrollArea pn_variables;

        private Basic.Buttons.SimulateButton bt_srt;

        private Basic.Buttons.SimulateButton bt_sum;

        private Basic.Buttons.SimulateButton bt_ratio;

        private Basic.Buttons.SimulateButton bt_plantwide;

        private Basic.Buttons.SimulateButton bt_flowdep;

        private Basic.Panels.DyVerticalLayout pn_left;
    }
}
