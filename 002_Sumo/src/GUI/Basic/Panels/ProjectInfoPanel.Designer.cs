namespace Sumo.GUI.Basic.Panels
{
    partial class ProjectInfoPanel
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Sumo.Support.Logging.TextBroadcaster.BroadcastingMsg -= TextBroadcaster_BroadcastingMsg;
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pn_top = new System.Windows.Forms.Panel();
            this.lb_title = new System.Windows.Forms.Label();
            this.bt_close = new System.Windows.Forms.Button();
            this.dgv_messages = new System.Windows.Forms.DataGridView();
            this.col_type = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_message = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_suggestion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pn_top.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_messages)).BeginInit();
            this.SuspendLayout();
            // 
            // pn_top
            // 
            this.pn_top.Controls.Add(this.lb_title);
            this.pn_top.Controls.Add(this.bt_close);
            this.pn_top.Dock = System.Windows.Forms.DockStyle.Top;
            this.pn_top.Location = new System.Drawing.Point(0, 0);
            this.pn_top.Name = "pn_top";
            this.pn_top.Size = new System.Drawing.Size(600, 24);
            this.pn_top.TabIndex = 0;
            // 
            // lb_title
            // 
            this.lb_title.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lb_title.Location = new System.Drawing.Point(0, 0);
            this.lb_title.Name = "lb_title";
            this.lb_title.Size = new System.Drawing.Size(576, 24);
            this.lb_title.TabIndex = 0;
            this.lb_title.Text = "Messages";
            this.lb_title.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // bt_close
            // 
            this.bt_close.Dock = System.Windows.Forms.DockStyle.Right;
            this.bt_close.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bt_close.FlatAppearance.BorderSize = 0;
            this.bt_close.Location = new System.Drawing.Point(576, 0);
            this.bt_close.Name = "bt_close";
            this.bt_close.Size = new System.Drawing.Size(24, 24);
            this.bt_close.TabIndex = 1;
            this.bt_close.Text = "x";
            this.bt_close.UseVisualStyleBackColor = true;
            this.bt_close.Click += new System.EventHandler(this.bt_close_Click);
            // 
            // dgv_messages
            // 
            this.dgv_messages.AllowUserToAddRows = false;
            this.dgv_messages.AllowUserToDeleteRows = false;
            this.dgv_messages.AllowUserToResizeRows = false;
            this.dgv_messages.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgv_messages.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_type,
            this.col_message,
            this.col_suggestion});
            this.dgv_messages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv_messages.Location = new System.Drawing.Point(0, 24);
            this.dgv_messages.Name = "dgv_messages";
            this.dgv_messages.ReadOnly = true;
            this.dgv_messages.RowHeadersVisible = false;
            this.dgv_messages.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_messages.Size = new System.Drawing.Size(600, 126);
            this.dgv_messages.TabIndex = 1;
            // 
            // col_type
            // 
            this.col_type.HeaderText = "Type";
            this.col_type.Name = "col_type";
            this.col_type.ReadOnly = true;
            this.col_type.Width = 70;
            // 
            // col_message
            // 
            this.col_message.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_message.FillWeight = 60F;
            this.col_message.HeaderText = "Message";
            this.col_message.Name = "col_message";
            this.col_message.ReadOnly = true;
            // 
            // col_suggestion
            // 
            this.col_suggestion.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_suggestion.FillWeight = 40F;
            this.col_suggestion.HeaderText = "Suggestion";
            this.col_suggestion.Name = "col_suggestion";
            this.col_suggestion.ReadOnly = true;
            // 
            // ProjectInfoPanel
            // 
            this.Controls.Add(this.dgv_messages);
            this.Controls.Add(this.pn_top);
            this.Name = "ProjectInfoPanel";
            this.Size = new System.Drawing.Size(600, 150);
            this.HandleCreated += new System.EventHandler(this.ProjectInfoPanel_HandleCreated);
            this.pn_top.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_messages)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel pn_top;
        private System.Windows.Forms.Label lb_title;
        private System.Windows.Forms.Button bt_close;
        private System.Windows.Forms.DataGridView dgv_messages;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_type;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_message;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_suggestion;
    }
}
