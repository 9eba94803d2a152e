namespace Sumo.GUI.Charts.Tables
{
    partial class ImportDataTableForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.pn_buttons = new System.Windows.Forms.Panel();
            this.bt_paste = new System.Windows.Forms.Button();
            this.dgv_data = new System.Windows.Forms.DataGridView();
            this.bt_ok = new System.Windows.Forms.Button();
            this.bt_cancel = new System.Windows.Forms.Button();
            this.pn_buttons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_data)).BeginInit();
            this.SuspendLayout();
            // 
            // pn_buttons
            // 
            this.pn_buttons.Controls.Add(this.bt_cancel);
            this.pn_buttons.Controls.Add(this.bt_ok);
            this.pn_buttons.Controls.Add(this.bt_paste);
            this.pn_buttons.Dock = System.Windows.Forms.DockStyle.Top;
            this.pn_buttons.Location = new System.Drawing.Point(0, 0);
            this.pn_buttons.Name = "pn_buttons";
            this.pn_buttons.Size = new System.Drawing.Size(492, 50);
            this.pn_buttons.TabIndex = 0;
            // 
            // bt_paste
            // 
            this.bt_paste.Location = new System.Drawing.Point(13, 13);
            this.bt_paste.Name = "bt_paste";
            this.bt_paste.Size = new System.Drawing.Size(75, 23);
            this.bt_paste.TabIndex = 0;
            this.bt_paste.Text = "paste";
            this.bt_paste.UseVisualStyleBackColor = true;
            this.bt_paste.Click += new System.EventHandler(this.bt_paste_Click);
            // 
            // dgv_data
            // 
            this.dgv_data.AllowUserToAddRows = false;
            this.dgv_data.AllowUserToDeleteRows = false;
            this.dgv_data.BackgroundColor = System.Drawing.Color.White;
            this.dgv_data.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_data.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv_data.Location = new System.Drawing.Point(0, 50);
            this.dgv_data.Name = "dgv_data";
            this.dgv_data.ReadOnly = true;
            this.dgv_data.RowHeadersVisible = false;
            this.dgv_data.RowTemplate.Height = 24;
            this.dgv_data.Size = new System.Drawing.Size(492, 203);
            this.dgv_data.TabIndex = 1;
            // 
            // bt_ok
            // 
            this.bt_ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bt_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bt_ok.Enabled = false;
            this.bt_ok.Location = new System.Drawing.Point(273, 12);
            this.bt_ok.Name = "bt_ok";
            this.bt_ok.Size = new System.Drawing.Size(126, 23);
            this.bt_ok.TabIndex = 1;
            this.bt_ok.Text = "add to table";
            this.bt_ok.UseVisualStyleBackColor = true;
            // 
            // bt_cancel
            // 
            this.bt_cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bt_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bt_cancel.Location = new System.Drawing.Point(405, 12);
            this.bt_cancel.Name = "bt_cancel";
            this.bt_cancel.Size = new System.Drawing.Size(75, 23);
            this.bt_cancel.TabIndex = 2;
            this.bt_cancel.Text = "cancel";
            this.bt_cancel.UseVisualStyleBackColor = true;
            // 
            // ImportDataTableForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(492, 253);
            this.Controls.Add(this.dgv_data);
            this.Controls.Add(this.pn_buttons);
            this.Name = "ImportDataTableForm";
            this.Text = "ImportDataTableForm";
            this.pn_buttons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_data)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pn_buttons;
        private System.Windows.Forms.Button bt_paste;
        private System.Windows.Forms.DataGridView dgv_data;
        private System.Windows.Forms.Button bt_ok;
        private System.Windows.Forms.Button bt_cancel;
    }
}
