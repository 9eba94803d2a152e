namespace Sumo.GUI.Charts.Timecharts
{
    partial class AxesConfiguration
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
            this.tc_pages = new System.Windows.Forms.TabControl();
            this.tp_general = new System.Windows.Forms.TabPage();
            this.tp_axes = new System.Windows.Forms.TabPage();
            this.tp_lines = new System.Windows.Forms.TabPage();
            this.tp_export = new System.Windows.Forms.TabPage();
            this.lb_fontcaption = new System.Windows.Forms.Label();
            this.lb_font = new System.Windows.Forms.Label();
            this.bt_font = new System.Windows.Forms.Button();
            this.lb_forecolor = new System.Windows.Forms.Label();
            this.bt_forecolor = new System.Windows.Forms.Button();
            this.lb_backcolor = new System.Windows.Forms.Label();
            this.bt_backcolor = new System.Windows.Forms.Button();
            this.lb_splitx = new System.Windows.Forms.Label();
            this.nud_splitx = new System.Windows.Forms.NumericUpDown();
            this.lb_splity = new System.Windows.Forms.Label();
            this.nud_splity = new System.Windows.Forms.NumericUpDown();
            this.lb_xaxle = new System.Windows.Forms.Label();
            this.tb_xaxle = new System.Windows.Forms.TextBox();
            this.lb_yaxle = new System.Windows.Forms.Label();
            this.tb_yaxle = new System.Windows.Forms.TextBox();
            this.lb_decx = new System.Windows.Forms.Label();
            this.nud_decx = new System.Windows.Forms.NumericUpDown();
            this.lb_decy = new System.Windows.Forms.Label();
            this.nud_decy = new System.Windows.Forms.NumericUpDown();
            this.lb_minx = new System.Windows.Forms.Label();
            this.tb_minx = new System.Windows.Forms.TextBox();
            this.cb_autoxmin = new System.Windows.Forms.ComboBox();
            this.lb_maxx = new System.Windows.Forms.Label();
            this.tb_maxx = new System.Windows.Forms.TextBox();
            this.cb_autoxmax = new System.Windows.Forms.ComboBox();
            this.lb_window = new System.Windows.Forms.Label();
            this.tb_window = new System.Windows.Forms.TextBox();
            this.lb_miny = new System.Windows.Forms.Label();
            this.tb_miny = new System.Windows.Forms.TextBox();
            this.chk_autoymin = new System.Windows.Forms.CheckBox();
            this.lb_maxy = new System.Windows.Forms.Label();
            this.tb_maxy = new System.Windows.Forms.TextBox();
            this.chk_autoymax = new System.Windows.Forms.CheckBox();
            this.chk_autoscale = new System.Windows.Forms.CheckBox();
            this.lb_lines = new System.Windows.Forms.ListBox();
            this.gb_line = new System.Windows.Forms.GroupBox();
            this.lb_linecolor = new System.Windows.Forms.Label();
            this.bt_linecolor = new System.Windows.Forms.Button();
            this.lb_linewidth = new System.Windows.Forms.Label();
            this.nud_linewidth = new System.Windows.Forms.NumericUpDown();
            this.lb_pointstyle = new System.Windows.Forms.Label();
            this.cb_pointstyle = new System.Windows.Forms.ComboBox();
            this.lb_pradius = new System.Windows.Forms.Label();
            this.nud_pradius = new System.Windows.Forms.NumericUpDown();
            this.lb_export = new System.Windows.Forms.Label();
            this.bt_export = new System.Windows.Forms.Button();
            this.bt_ok = new System.Windows.Forms.Button();
            this.bt_cancel = new System.Windows.Forms.Button();
            this.cd_color = new System.Windows.Forms.ColorDialog();
            this.fd_font = new System.Windows.Forms.FontDialog();
            this.sd_export = new System.Windows.Forms.SaveFileDialog();
            this.tc_pages.SuspendLayout();
            this.SuspendLayout();
            // 
            // tc_pages
            // 
            this.tc_pages.Controls.Add(this.tp_general);
            this.tc_pages.Controls.Add(this.tp_axes);
            this.tc_pages.Controls.Add(this.tp_lines);
            this.tc_pages.Controls.Add(this.tp_export);
            this.tc_pages.Location = new System.Drawing.Point(8, 8);
            this.tc_pages.Name = "tc_pages";
            this.tc_pages.SelectedIndex = 0;
            this.tc_pages.Size = new System.Drawing.Size(490, 290);
            this.tc_pages.TabIndex = 0;
            // 
            // tp_general
            // 
            this.tp_general.Controls.Add(this.lb_fontcaption);
            this.tp_general.Controls.Add(this.lb_font);
            this.tp_general.Controls.Add(this.bt_font);
            this.tp_general.Controls.Add(this.lb_forecolor);
            this.tp_general.Controls.Add(this.bt_forecolor);
            this.tp_general.Controls.Add(this.lb_backcolor);
            this.tp_general.Controls.Add(this.bt_backcolor);
            this.tp_general.Controls.Add(this.lb_splitx);
            this.tp_general.Controls.Add(this.nud_splitx);
            this.tp_general.Controls.Add(this.lb_splity);
            this.tp_general.Controls.Add(this.nud_splity);
            this.tp_general.Name = "tp_general";
            this.tp_general.Padding = new System.Windows.Forms.Padding(3);
            this.tp_general.Text = "General";
            this.tp_general.UseVisualStyleBackColor = true;
            // 
            // tp_axes
            // 
            this.tp_axes.Controls.Add(this.lb_xaxle);
            this.tp_axes.Controls.Add(this.tb_xaxle);
            this.tp_axes.Controls.Add(this.lb_yaxle);
            this.tp_axes.Controls.Add(this.tb_yaxle);
            this.tp_axes.Controls.Add(this.lb_decx);
            this.tp_axes.Controls.Add(this.nud_decx);
            this.tp_axes.Controls.Add(this.lb_decy);
            this.tp_axes.Controls.Add(this.nud_decy);
            this.tp_axes.Controls.Add(this.lb_minx);
            this.tp_axes.Controls.Add(this.tb_minx);
            this.tp_axes.Controls.Add(this.cb_autoxmin);
            this.tp_axes.Controls.Add(this.lb_maxx);
            this.tp_axes.Controls.Add(this.tb_maxx);
            this.tp_axes.Controls.Add(this.cb_autoxmax);
            this.tp_axes.Controls.Add(this.lb_window);
            this.tp_axes.Controls.Add(this.tb_window);
            this.tp_axes.Controls.Add(this.lb_miny);
            this.tp_axes.Controls.Add(this.tb_miny);
            this.tp_axes.Controls.Add(this.chk_autoymin);
            this.tp_axes.Controls.Add(this.lb_maxy);
            this.tp_axes.Controls.Add(this.tb_maxy);
            this.tp_axes.Controls.Add(this.chk_autoymax);
            this.tp_axes.Controls.Add(this.chk_autoscale);
            this.tp_axes.Name = "tp_axes";
            this.tp_axes.Padding = new System.Windows.Forms.Padding(3);
            this.tp_axes.Text = "Axes";
            this.tp_axes.UseVisualStyleBackColor = true;
            // 
            // tp_lines
            // 
            this.tp_lines.Controls.Add(this.lb_lines);
            this.tp_lines.Controls.Add(this.gb_line);
            this.tp_lines.Name = "tp_lines";
            this.tp_lines.Padding = new System.Windows.Forms.Padding(3);
            this.tp_lines.Text = "Lines";
            this.tp_lines.UseVisualStyleBackColor = true;
            // 
            // tp_export
            // 
            this.tp_export.Controls.Add(this.lb_export);
            this.tp_export.Controls.Add(this.bt_export);
            this.tp_export.Name = "tp_export";
            this.tp_export.Padding = new System.Windows.Forms.Padding(3);
            this.tp_export.Text = "Export";
            this.tp_export.UseVisualStyleBackColor = true;
            // 
            // lb_fontcaption
            // 
            this.lb_fontcaption.AutoSize = true;
            this.lb_fontcaption.Location = new System.Drawing.Point(12, 15);
            this.lb_fontcaption.Text = "Font";
            this.lb_fontcaption.Name = "lb_fontcaption";
            // 
            // lb_font
            // 
            this.lb_font.AutoSize = true;
            this.lb_font.Location = new System.Drawing.Point(110, 15);
            this.lb_font.Text = "";
            this.lb_font.Name = "lb_font";
            // 
            // bt_font
            // 
            this.bt_font.Location = new System.Drawing.Point(300, 10);
            this.bt_font.Size = new System.Drawing.Size(80, 24);
            this.bt_font.Text = "Font...";
            this.bt_font.Click += new System.EventHandler(this.bt_font_Click);
            this.bt_font.Name = "bt_font";
            // 
            // lb_forecolor
            // 
            this.lb_forecolor.AutoSize = true;
            this.lb_forecolor.Location = new System.Drawing.Point(12, 50);
            this.lb_forecolor.Text = "Fore color";
            this.lb_forecolor.Name = "lb_forecolor";
            // 
            // bt_forecolor
            // 
            this.bt_forecolor.Location = new System.Drawing.Point(110, 45);
            this.bt_forecolor.Size = new System.Drawing.Size(60, 24);
            this.bt_forecolor.Click += new System.EventHandler(this.bt_color_Click);
            this.bt_forecolor.Name = "bt_forecolor";
            // 
            // lb_backcolor
            // 
            this.lb_backcolor.AutoSize = true;
            this.lb_backcolor.Location = new System.Drawing.Point(12, 85);
            this.lb_backcolor.Text = "Back color";
            this.lb_backcolor.Name = "lb_backcolor";
            // 
            // bt_backcolor
            // 
            this.bt_backcolor.Location = new System.Drawing.Point(110, 80);
            this.bt_backcolor.Size = new System.Drawing.Size(60, 24);
            this.bt_backcolor.Click += new System.EventHandler(this.bt_color_Click);
            this.bt_backcolor.Name = "bt_backcolor";
            // 
            // lb_splitx
            // 
            this.lb_splitx.AutoSize = true;
            this.lb_splitx.Location = new System.Drawing.Point(12, 120);
            this.lb_splitx.Text = "X divisions";
            this.lb_splitx.Name = "lb_splitx";
            // 
            // nud_splitx
            // 
            this.nud_splitx.Location = new System.Drawing.Point(110, 118);
            this.nud_splitx.Size = new System.Drawing.Size(60, 24);
            this.nud_splitx.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nud_splitx.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            this.nud_splitx.Name = "nud_splitx";
            // 
            // lb_splity
            // 
            this.lb_splity.AutoSize = true;
            this.lb_splity.Location = new System.Drawing.Point(12, 155);
            this.lb_splity.Text = "Y divisions";
            this.lb_splity.Name = "lb_splity";
            // 
            // nud_splity
            // 
            this.nud_splity.Location = new System.Drawing.Point(110, 153);
            this.nud_splity.Size = new System.Drawing.Size(60, 24);
            this.nud_splity.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nud_splity.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            this.nud_splity.Name = "nud_splity";
            // 
            // lb_xaxle
            // 
            this.lb_xaxle.AutoSize = true;
            this.lb_xaxle.Location = new System.Drawing.Point(12, 15);
            this.lb_xaxle.Text = "X axis title";
            this.lb_xaxle.Name = "lb_xaxle";
            // 
            // tb_xaxle
            // 
            this.tb_xaxle.Location = new System.Drawing.Point(110, 12);
            this.tb_xaxle.Size = new System.Drawing.Size(120, 24);
            this.tb_xaxle.Name = "tb_xaxle";
            // 
            // lb_yaxle
            // 
            this.lb_yaxle.AutoSize = true;
            this.lb_yaxle.Location = new System.Drawing.Point(240, 15);
            this.lb_yaxle.Text = "Y axis title";
            this.lb_yaxle.Name = "lb_yaxle";
            // 
            // tb_yaxle
            // 
            this.tb_yaxle.Location = new System.Drawing.Point(330, 12);
            this.tb_yaxle.Size = new System.Drawing.Size(120, 24);
            this.tb_yaxle.Name = "tb_yaxle";
            // 
            // lb_decx
            // 
            this.lb_decx.AutoSize = true;
            this.lb_decx.Location = new System.Drawing.Point(12, 50);
            this.lb_decx.Text = "X decimals";
            this.lb_decx.Name = "lb_decx";
            // 
            // nud_decx
            // 
            this.nud_decx.Location = new System.Drawing.Point(110, 47);
            this.nud_decx.Size = new System.Drawing.Size(60, 24);
            this.nud_decx.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this.nud_decx.Name = "nud_decx";
            // 
            // lb_decy
            // 
            this.lb_decy.AutoSize = true;
            this.lb_decy.Location = new System.Drawing.Point(240, 50);
            this.lb_decy.Text = "Y decimals";
            this.lb_decy.Name = "lb_decy";
            // 
            // nud_decy
            // 
            this.nud_decy.Location = new System.Drawing.Point(330, 47);
            this.nud_decy.Size = new System.Drawing.Size(60, 24);
            this.nud_decy.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this.nud_decy.Name = "nud_decy";
            // 
            // lb_minx
            // 
            this.lb_minx.AutoSize = true;
            this.lb_minx.Location = new System.Drawing.Point(12, 85);
            this.lb_minx.Text = "X minimum";
            this.lb_minx.Name = "lb_minx";
            // 
            // tb_minx
            // 
            this.tb_minx.Location = new System.Drawing.Point(110, 82);
            this.tb_minx.Size = new System.Drawing.Size(80, 24);
            this.tb_minx.Name = "tb_minx";
            // 
            // cb_autoxmin
            // 
            this.cb_autoxmin.Location = new System.Drawing.Point(200, 82);
            this.cb_autoxmin.Size = new System.Drawing.Size(90, 24);
            this.cb_autoxmin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_autoxmin.Name = "cb_autoxmin";
            // 
            // lb_maxx
            // 
            this.lb_maxx.AutoSize = true;
            this.lb_maxx.Location = new System.Drawing.Point(12, 120);
            this.lb_maxx.Text = "X maximum";
            this.lb_maxx.Name = "lb_maxx";
            // 
            // tb_maxx
            // 
            this.tb_maxx.Location = new System.Drawing.Point(110, 117);
            this.tb_maxx.Size = new System.Drawing.Size(80, 24);
            this.tb_maxx.Name = "tb_maxx";
            // 
            // cb_autoxmax
            // 
            this.cb_autoxmax.Location = new System.Drawing.Point(200, 117);
            this.cb_autoxmax.Size = new System.Drawing.Size(90, 24);
            this.cb_autoxmax.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_autoxmax.Name = "cb_autoxmax";
            // 
            // lb_window
            // 
            this.lb_window.AutoSize = true;
            this.lb_window.Location = new System.Drawing.Point(300, 120);
            this.lb_window.Text = "X window";
            this.lb_window.Name = "lb_window";
            // 
            // tb_window
            // 
            this.tb_window.Location = new System.Drawing.Point(370, 117);
            this.tb_window.Size = new System.Drawing.Size(80, 24);
            this.tb_window.Name = "tb_window";
            // 
            // lb_miny
            // 
            this.lb_miny.AutoSize = true;
            this.lb_miny.Location = new System.Drawing.Point(12, 155);
            this.lb_miny.Text = "Y minimum";
            this.lb_miny.Name = "lb_miny";
            // 
            // tb_miny
            // 
            this.tb_miny.Location = new System.Drawing.Point(110, 152);
            this.tb_miny.Size = new System.Drawing.Size(80, 24);
            this.tb_miny.Name = "tb_miny";
            // 
            // chk_autoymin
            // 
            this.chk_autoymin.Location = new System.Drawing.Point(200, 152);
            this.chk_autoymin.Size = new System.Drawing.Size(90, 24);
            this.chk_autoymin.Text = "auto";
            this.chk_autoymin.Name = "chk_autoymin";
            // 
            // lb_maxy
            // 
            this.lb_maxy.AutoSize = true;
            this.lb_maxy.Location = new System.Drawing.Point(12, 190);
            this.lb_maxy.Text = "Y maximum";
            this.lb_maxy.Name = "lb_maxy";
            // 
            // tb_maxy
            // 
            this.tb_maxy.Location = new System.Drawing.Point(110, 187);
            this.tb_maxy.Size = new System.Drawing.Size(80, 24);
            this.tb_maxy.Name = "tb_maxy";
            // 
            // chk_autoymax
            // 
            this.chk_autoymax.Location = new System.Drawing.Point(200, 187);
            this.chk_autoymax.Size = new System.Drawing.Size(90, 24);
            this.chk_autoymax.Text = "auto";
            this.chk_autoymax.Name = "chk_autoymax";
            // 
            // chk_autoscale
            // 
            this.chk_autoscale.Location = new System.Drawing.Point(12, 222);
            this.chk_autoscale.Size = new System.Drawing.Size(200, 24);
            this.chk_autoscale.Text = "Automatic scaling";
            this.chk_autoscale.Name = "chk_autoscale";
            // 
            // lb_lines
            // 
            this.lb_lines.Location = new System.Drawing.Point(12, 12);
            this.lb_lines.Size = new System.Drawing.Size(220, 220);
            this.lb_lines.SelectedIndexChanged += new System.EventHandler(this.lb_lines_SelectedIndexChanged);
            this.lb_lines.Name = "lb_lines";
            // 
            // gb_line
            // 
            this.gb_line.Controls.Add(this.lb_linecolor);
            this.gb_line.Controls.Add(this.bt_linecolor);
            this.gb_line.Controls.Add(this.lb_linewidth);
            this.gb_line.Controls.Add(this.nud_linewidth);
            this.gb_line.Controls.Add(this.lb_pointstyle);
            this.gb_line.Controls.Add(this.cb_pointstyle);
            this.gb_line.Controls.Add(this.lb_pradius);
            this.gb_line.Controls.Add(this.nud_pradius);
            this.gb_line.Location = new System.Drawing.Point(245, 6);
            this.gb_line.Size = new System.Drawing.Size(220, 170);
            this.gb_line.Text = "Line";
            this.gb_line.Name = "gb_line";
            // 
            // lb_linecolor
            // 
            this.lb_linecolor.AutoSize = true;
            this.lb_linecolor.Location = new System.Drawing.Point(10, 28);
            this.lb_linecolor.Text = "Color";
            this.lb_linecolor.Name = "lb_linecolor";
            // 
            // bt_linecolor
            // 
            this.bt_linecolor.Location = new System.Drawing.Point(110, 23);
            this.bt_linecolor.Size = new System.Drawing.Size(60, 24);
            this.bt_linecolor.Click += new System.EventHandler(this.bt_linecolor_Click);
            this.bt_linecolor.Name = "bt_linecolor";
            // 
            // lb_linewidth
            // 
            this.lb_linewidth.AutoSize = true;
            this.lb_linewidth.Location = new System.Drawing.Point(10, 63);
            this.lb_linewidth.Text = "Line width";
            this.lb_linewidth.Name = "lb_linewidth";
            // 
            // nud_linewidth
            // 
            this.nud_linewidth.Location = new System.Drawing.Point(110, 60);
            this.nud_linewidth.Size = new System.Drawing.Size(60, 24);
            this.nud_linewidth.DecimalPlaces = 1;
            this.nud_linewidth.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.nud_linewidth.ValueChanged += new System.EventHandler(this.line_ValueChanged);
            this.nud_linewidth.Name = "nud_linewidth";
            // 
            // lb_pointstyle
            // 
            this.lb_pointstyle.AutoSize = true;
            this.lb_pointstyle.Location = new System.Drawing.Point(10, 98);
            this.lb_pointstyle.Text = "Point style";
            this.lb_pointstyle.Name = "lb_pointstyle";
            // 
            // cb_pointstyle
            // 
            this.cb_pointstyle.Location = new System.Drawing.Point(110, 95);
            this.cb_pointstyle.Size = new System.Drawing.Size(90, 24);
            this.cb_pointstyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_pointstyle.SelectedIndexChanged += new System.EventHandler(this.line_ValueChanged);
            this.cb_pointstyle.Name = "cb_pointstyle";
            // 
            // lb_pradius
            // 
            this.lb_pradius.AutoSize = true;
            this.lb_pradius.Location = new System.Drawing.Point(10, 133);
            this.lb_pradius.Text = "Point radius";
            this.lb_pradius.Name = "lb_pradius";
            // 
            // nud_pradius
            // 
            this.nud_pradius.Location = new System.Drawing.Point(110, 130);
            this.nud_pradius.Size = new System.Drawing.Size(60, 24);
            this.nud_pradius.DecimalPlaces = 1;
            this.nud_pradius.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.nud_pradius.ValueChanged += new System.EventHandler(this.line_ValueChanged);
            this.nud_pradius.Name = "nud_pradius";
            // 
            // lb_export
            // 
            this.lb_export.AutoSize = true;
            this.lb_export.Location = new System.Drawing.Point(12, 15);
            this.lb_export.Text = "Saves the chart with its data as an R script.";
            this.lb_export.Name = "lb_export";
            // 
            // bt_export
            // 
            this.bt_export.Location = new System.Drawing.Point(12, 45);
            this.bt_export.Size = new System.Drawing.Size(120, 24);
            this.bt_export.Text = "Save R script...";
            this.bt_export.Click += new System.EventHandler(this.bt_export_Click);
            this.bt_export.Name = "bt_export";
            // 
            // bt_ok
            // 
            this.bt_ok.Location = new System.Drawing.Point(316, 306);
            this.bt_ok.Name = "bt_ok";
            this.bt_ok.Size = new System.Drawing.Size(86, 28);
            this.bt_ok.Text = "OK";
            this.bt_ok.Click += new System.EventHandler(this.bt_ok_Click);
            // 
            // bt_cancel
            // 
            this.bt_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bt_cancel.Location = new System.Drawing.Point(410, 306);
            this.bt_cancel.Name = "bt_cancel";
            this.bt_cancel.Size = new System.Drawing.Size(86, 28);
            this.bt_cancel.Text = "Cancel";
            // 
            // sd_export
            // 
            this.sd_export.Filter = "R script (*.R)|*.R";
            // 
            // AxesConfiguration
            // 
            this.AcceptButton = this.bt_ok;
            this.CancelButton = this.bt_cancel;
            this.ClientSize = new System.Drawing.Size(506, 342);
            this.Controls.Add(this.tc_pages);
            this.Controls.Add(this.bt_ok);
            this.Controls.Add(this.bt_cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AxesConfiguration";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Chart settings";
            this.tc_pages.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TabControl tc_pages;
        private System.Windows.Forms.TabPage tp_general;
        private System.Windows.Forms.TabPage tp_axes;
        private System.Windows.Forms.TabPage tp_lines;
        private System.Windows.Forms.TabPage tp_export;
        private System.Windows.Forms.Label lb_fontcaption;
        private System.Windows.Forms.Label lb_font;
        private System.Windows.Forms.Button bt_font;
        private System.Windows.Forms.Label lb_forecolor;
        private System.Windows.Forms.Button bt_forecolor;
        private System.Windows.Forms.Label lb_backcolor;
        private System.Windows.Forms.Button bt_backcolor;
        private System.Windows.Forms.Label lb_splitx;
        private System.Windows.Forms.NumericUpDown nud_splitx;
        private System.Windows.Forms.Label lb_splity;
        private System.Windows.Forms.NumericUpDown nud_splity;
        private System.Windows.Forms.Label lb_xaxle;
        private System.Windows.Forms.TextBox tb_xaxle;
        private System.Windows.Forms.Label lb_yaxle;
        private System.Windows.Forms.TextBox tb_yaxle;
        private System.Windows.Forms.Label lb_decx;
        private System.Windows.Forms.NumericUpDown nud_decx;
        private System.Windows.Forms.Label lb_decy;
        private System.Windows.Forms.NumericUpDown nud_decy;
        private System.Windows.Forms.Label lb_minx;
        private System.Windows.Forms.TextBox tb_minx;
        private System.Windows.Forms.ComboBox cb_autoxmin;
        private System.Windows.Forms.Label lb_maxx;
        private System.Windows.Forms.TextBox tb_maxx;
        private System.Windows.Forms.ComboBox cb_autoxmax;
        private System.Windows.Forms.Label lb_window;
        private System.Windows.Forms.TextBox tb_window;
        private System.Windows.Forms.Label lb_miny;
        private System.Windows.Forms.TextBox tb_miny;
        private System.Windows.Forms.CheckBox chk_autoymin;
        private System.Windows.Forms.Label lb_maxy;
        private System.Windows.Forms.TextBox tb_maxy;
        private System.Windows.Forms.CheckBox chk_autoymax;
        private System.Windows.Forms.CheckBox chk_autoscale;
        private System.Windows.Forms.ListBox lb_lines;
        private System.Windows.Forms.GroupBox gb_line;
        private System.Windows.Forms.Label lb_linecolor;
        private System.Windows.Forms.Button bt_linecolor;
        private System.Windows.Forms.Label lb_linewidth;
        private System.Windows.Forms.NumericUpDown nud_linewidth;
        private System.Windows.Forms.Label lb_pointstyle;
        private System.Windows.Forms.ComboBox cb_pointstyle;
        private System.Windows.Forms.Label lb_pradius;
        private System.Windows.Forms.NumericUpDown nud_pradius;
        private System.Windows.Forms.Label lb_export;
        private System.Windows.Forms.Button bt_export;
        private System.Windows.Forms.Button bt_ok;
        private System.Windows.Forms.Button bt_cancel;
        private System.Windows.Forms.ColorDialog cd_color;
        private System.Windows.Forms.FontDialog fd_font;
        private System.Windows.Forms.SaveFileDialog sd_export;
    }
}
