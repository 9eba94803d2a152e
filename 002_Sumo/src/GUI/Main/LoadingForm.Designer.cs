namespace Sumo.GUI.Main
{
    partial class LoadingForm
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
            this.lb_step = new System.Windows.Forms.Label();
            this.pb_progress = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // lb_step
            // 
            this.lb_step.Location = new System.Drawing.Point(12, 12);
            this.lb_step.Name = "lb_step";
            this.lb_step.Size = new System.Drawing.Size(336, 20);
            this.lb_step.TabIndex = 0;
            this.lb_step.Text = "Opening project ...";
            // 
            // pb_progress
            // 
            this.pb_progress.Location = new System.Drawing.Point(12, 38);
            this.pb_progress.Name = "pb_progress";
            this.pb_progress.Size = new System.Drawing.Size(336, 20);
            this.pb_progress.TabIndex = 1;
            // 
            // LoadingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(360, 70);
            this.Controls.Add(this.lb_step);
            this.Controls.Add(this.pb_progress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "LoadingForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Loading project";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LoadingForm_FormClosing);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Label lb_step;
        private System.Windows.Forms.ProgressBar pb_progress;
    }
}
