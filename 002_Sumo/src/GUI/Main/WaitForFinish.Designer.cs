namespace Sumo.GUI.Main
{
    partial class WaitForFinish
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
            this.lb_wait = new System.Windows.Forms.Label();
            this.pb_wait = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // lb_wait
            // 
            this.lb_wait.Location = new System.Drawing.Point(12, 12);
            this.lb_wait.Name = "lb_wait";
            this.lb_wait.Size = new System.Drawing.Size(296, 23);
            this.lb_wait.TabIndex = 0;
            this.lb_wait.Text = "Waiting for the project to be saved ...";
            this.lb_wait.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pb_wait
            // 
            this.pb_wait.Location = new System.Drawing.Point(12, 42);
            this.pb_wait.MarqueeAnimationSpeed = 50;
            this.pb_wait.Name = "pb_wait";
            this.pb_wait.Size = new System.Drawing.Size(296, 18);
            this.pb_wait.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pb_wait.TabIndex = 1;
            // 
            // WaitForFinish
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(320, 74);
            this.ControlBox = false;
            this.Controls.Add(this.lb_wait);
            this.Controls.Add(this.pb_wait);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = global::Sumo.Properties.Resources.Sumo_logo1;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WaitForFinish";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Sumo";
            this.Shown += new System.EventHandler(this.WaitForFinish_Shown);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Label lb_wait;
        private System.Windows.Forms.ProgressBar pb_wait;
    }
}
