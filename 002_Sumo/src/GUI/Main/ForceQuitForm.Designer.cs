namespace Sumo.GUI.Main
{
    partial class ForceQuitForm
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
            this.lb_time = new System.Windows.Forms.Label();
            this.lb_question = new System.Windows.Forms.Label();
            this.bt_yes = new System.Windows.Forms.Button();
            this.bt_no = new System.Windows.Forms.Button();
            this.bt_cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lb_time
            // 
            this.lb_time.Location = new System.Drawing.Point(12, 12);
            this.lb_time.Name = "lb_time";
            this.lb_time.Size = new System.Drawing.Size(336, 20);
            this.lb_time.TabIndex = 0;
            this.lb_time.Text = "The simulation is running.";
            // 
            // lb_question
            // 
            this.lb_question.Location = new System.Drawing.Point(12, 36);
            this.lb_question.Name = "lb_question";
            this.lb_question.Size = new System.Drawing.Size(336, 34);
            this.lb_question.TabIndex = 1;
            this.lb_question.Text = "Quitting stops the simulation. Do you want to save the project before quitting?";
            // 
            // bt_yes
            // 
            this.bt_yes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.bt_yes.Location = new System.Drawing.Point(111, 80);
            this.bt_yes.Name = "bt_yes";
            this.bt_yes.Size = new System.Drawing.Size(75, 23);
            this.bt_yes.TabIndex = 2;
            this.bt_yes.Text = "Save";
            this.bt_yes.UseVisualStyleBackColor = true;
            // 
            // bt_no
            // 
            this.bt_no.DialogResult = System.Windows.Forms.DialogResult.No;
            this.bt_no.Location = new System.Drawing.Point(192, 80);
            this.bt_no.Name = "bt_no";
            this.bt_no.Size = new System.Drawing.Size(75, 23);
            this.bt_no.TabIndex = 3;
            this.bt_no.Text = "Don't save";
            this.bt_no.UseVisualStyleBackColor = true;
            // 
            // bt_cancel
            // 
            this.bt_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bt_cancel.Location = new System.Drawing.Point(273, 80);
            this.bt_cancel.Name = "bt_cancel";
            this.bt_cancel.Size = new System.Drawing.Size(75, 23);
            this.bt_cancel.TabIndex = 4;
            this.bt_cancel.Text = "Cancel";
            this.bt_cancel.UseVisualStyleBackColor = true;
            // 
            // ForceQuitForm
            // 
            this.AcceptButton = this.bt_yes;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bt_cancel;
            this.ClientSize = new System.Drawing.Size(360, 115);
            this.Controls.Add(this.lb_time);
            this.Controls.Add(this.lb_question);
            this.Controls.Add(this.bt_yes);
            this.Controls.Add(this.bt_no);
            this.Controls.Add(this.bt_cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = global::Sumo.Properties.Resources.Sumo_logo1;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ForceQuitForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Quit Sumo";
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Label lb_time;
        private System.Windows.Forms.Label lb_question;
        private System.Windows.Forms.Button bt_yes;
        private System.Windows.Forms.Button bt_no;
        private System.Windows.Forms.Button bt_cancel;
    }
}
