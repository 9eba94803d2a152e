namespace Sumo.GUI.Main
{
    partial class SettingsForm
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
            this.lb_zoomstyle = new System.Windows.Forms.Label();
            this.cb_zoomstyle = new System.Windows.Forms.ComboBox();
            this.lb_varidentifier = new System.Windows.Forms.Label();
            this.cb_varidentifier = new System.Windows.Forms.ComboBox();
            this.gb_tabs = new System.Windows.Forms.GroupBox();
            this.chk_configure = new System.Windows.Forms.CheckBox();
            this.chk_modelsetup = new System.Windows.Forms.CheckBox();
            this.chk_plantwide = new System.Windows.Forms.CheckBox();
            this.chk_inputsetup = new System.Windows.Forms.CheckBox();
            this.chk_outputsetup = new System.Windows.Forms.CheckBox();
            this.bt_ok = new System.Windows.Forms.Button();
            this.bt_cancel = new System.Windows.Forms.Button();
            this.gb_tabs.SuspendLayout();
            this.SuspendLayout();
            // 
            // lb_zoomstyle
            // 
            this.lb_zoomstyle.Location = new System.Drawing.Point(12, 15);
            this.lb_zoomstyle.Name = "lb_zoomstyle";
            this.lb_zoomstyle.Size = new System.Drawing.Size(120, 20);
            this.lb_zoomstyle.TabIndex = 0;
            this.lb_zoomstyle.Text = "Zoom";
            // 
            // cb_zoomstyle
            // 
            this.cb_zoomstyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_zoomstyle.Items.AddRange(new object[] {
            "Top left corner",
            "Mouse position"});
            this.cb_zoomstyle.Location = new System.Drawing.Point(138, 12);
            this.cb_zoomstyle.Name = "cb_zoomstyle";
            this.cb_zoomstyle.Size = new System.Drawing.Size(170, 21);
            this.cb_zoomstyle.TabIndex = 1;
            // 
            // lb_varidentifier
            // 
            this.lb_varidentifier.Location = new System.Drawing.Point(12, 42);
            this.lb_varidentifier.Name = "lb_varidentifier";
            this.lb_varidentifier.Size = new System.Drawing.Size(120, 20);
            this.lb_varidentifier.TabIndex = 2;
            this.lb_varidentifier.Text = "Show variables by";
            // 
            // cb_varidentifier
            // 
            this.cb_varidentifier.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_varidentifier.Items.AddRange(new object[] {
            "Name",
            "Symbol"});
            this.cb_varidentifier.Location = new System.Drawing.Point(138, 39);
            this.cb_varidentifier.Name = "cb_varidentifier";
            this.cb_varidentifier.Size = new System.Drawing.Size(170, 21);
            this.cb_varidentifier.TabIndex = 3;
            // 
            // gb_tabs
            // 
            this.gb_tabs.Controls.Add(this.chk_configure);
            this.gb_tabs.Controls.Add(this.chk_modelsetup);
            this.gb_tabs.Controls.Add(this.chk_plantwide);
            this.gb_tabs.Controls.Add(this.chk_inputsetup);
            this.gb_tabs.Controls.Add(this.chk_outputsetup);
            this.gb_tabs.Location = new System.Drawing.Point(12, 70);
            this.gb_tabs.Name = "gb_tabs";
            this.gb_tabs.Size = new System.Drawing.Size(296, 145);
            this.gb_tabs.TabIndex = 4;
            this.gb_tabs.TabStop = false;
            this.gb_tabs.Text = "Visible tabs";
            // 
            // chk_configure
            // 
            this.chk_configure.Location = new System.Drawing.Point(12, 20);
            this.chk_configure.Name = "chk_configure";
            this.chk_configure.Size = new System.Drawing.Size(270, 22);
            this.chk_configure.TabIndex = 0;
            this.chk_configure.Text = "Configure";
            // 
            // chk_modelsetup
            // 
            this.chk_modelsetup.Location = new System.Drawing.Point(12, 44);
            this.chk_modelsetup.Name = "chk_modelsetup";
            this.chk_modelsetup.Size = new System.Drawing.Size(270, 22);
            this.chk_modelsetup.TabIndex = 1;
            this.chk_modelsetup.Text = "Model setup";
            // 
            // chk_plantwide
            // 
            this.chk_plantwide.Location = new System.Drawing.Point(12, 68);
            this.chk_plantwide.Name = "chk_plantwide";
            this.chk_plantwide.Size = new System.Drawing.Size(270, 22);
            this.chk_plantwide.TabIndex = 2;
            this.chk_plantwide.Text = "Plant-wide code";
            // 
            // chk_inputsetup
            // 
            this.chk_inputsetup.Location = new System.Drawing.Point(12, 92);
            this.chk_inputsetup.Name = "chk_inputsetup";
            this.chk_inputsetup.Size = new System.Drawing.Size(270, 22);
            this.chk_inputsetup.TabIndex = 3;
            this.chk_inputsetup.Text = "Input setup";
            // 
            // chk_outputsetup
            // 
            this.chk_outputsetup.Location = new System.Drawing.Point(12, 116);
            this.chk_outputsetup.Name = "chk_outputsetup";
            this.chk_outputsetup.Size = new System.Drawing.Size(270, 22);
            this.chk_outputsetup.TabIndex = 4;
            this.chk_outputsetup.Text = "Monitor";
            // 
            // bt_ok
            // 
            this.bt_ok.Location = new System.Drawing.Point(152, 225);
            this.bt_ok.Name = "bt_ok";
            this.bt_ok.Size = new System.Drawing.Size(75, 23);
            this.bt_ok.TabIndex = 5;
            this.bt_ok.Text = "OK";
            this.bt_ok.UseVisualStyleBackColor = true;
            this.bt_ok.Click += new System.EventHandler(this.bt_ok_Click);
            // 
            // bt_cancel
            // 
            this.bt_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bt_cancel.Location = new System.Drawing.Point(233, 225);
            this.bt_cancel.Name = "bt_cancel";
            this.bt_cancel.Size = new System.Drawing.Size(75, 23);
            this.bt_cancel.TabIndex = 6;
            this.bt_cancel.Text = "Cancel";
            this.bt_cancel.UseVisualStyleBackColor = true;
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.bt_ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bt_cancel;
            this.ClientSize = new System.Drawing.Size(320, 260);
            this.Controls.Add(this.lb_zoomstyle);
            this.Controls.Add(this.cb_zoomstyle);
            this.Controls.Add(this.lb_varidentifier);
            this.Controls.Add(this.cb_varidentifier);
            this.Controls.Add(this.gb_tabs);
            this.Controls.Add(this.bt_ok);
            this.Controls.Add(this.bt_cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = global::Sumo.Properties.Resources.Sumo_logo1;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "User settings";
            this.gb_tabs.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Label lb_zoomstyle;
        private System.Windows.Forms.ComboBox cb_zoomstyle;
        private System.Windows.Forms.Label lb_varidentifier;
        private System.Windows.Forms.ComboBox cb_varidentifier;
        private System.Windows.Forms.GroupBox gb_tabs;
        private System.Windows.Forms.CheckBox chk_configure;
        private System.Windows.Forms.CheckBox chk_modelsetup;
        private System.Windows.Forms.CheckBox chk_plantwide;
        private System.Windows.Forms.CheckBox chk_inputsetup;
        private System.Windows.Forms.CheckBox chk_outputsetup;
        private System.Windows.Forms.Button bt_ok;
        private System.Windows.Forms.Button bt_cancel;
    }
}
