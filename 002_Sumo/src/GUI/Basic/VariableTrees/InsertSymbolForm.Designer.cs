namespace Sumo.GUI.Basic.VariableTrees
{
    partial class InsertSymbolForm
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
            this.pn_symbols = new System.Windows.Forms.FlowLayoutPanel();
            this.bt_close = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pn_symbols
            // 
            this.pn_symbols.AutoScroll = true;
            this.pn_symbols.Location = new System.Drawing.Point(12, 12);
            this.pn_symbols.Name = "pn_symbols";
            this.pn_symbols.Size = new System.Drawing.Size(296, 160);
            this.pn_symbols.TabIndex = 0;
            // 
            // bt_close
            // 
            this.bt_close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bt_close.Location = new System.Drawing.Point(233, 180);
            this.bt_close.Name = "bt_close";
            this.bt_close.Size = new System.Drawing.Size(75, 23);
            this.bt_close.TabIndex = 1;
            this.bt_close.Text = "Close";
            this.bt_close.UseVisualStyleBackColor = true;
            this.bt_close.Click += new System.EventHandler(this.bt_close_Click);
            // 
            // InsertSymbolForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bt_close;
            this.ClientSize = new System.Drawing.Size(320, 215);
            this.Controls.Add(this.pn_symbols);
            this.Controls.Add(this.bt_close);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "InsertSymbolForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Insert symbol";
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.FlowLayoutPanel pn_symbols;
        private System.Windows.Forms.Button bt_close;
    }
}
