namespace Sumo.GUI.Main
{
    partial class SplashScreen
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
            this.pb_splash = new System.Windows.Forms.PictureBox();
            this.lb_loading = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pb_splash)).BeginInit();
            this.SuspendLayout();
            // 
            // pb_splash
            // 
            this.pb_splash.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pb_splash.Image = global::Sumo.Properties.Resources.sumo_splash;
            this.pb_splash.Location = new System.Drawing.Point(0, 0);
            this.pb_splash.Name = "pb_splash";
            this.pb_splash.Size = new System.Drawing.Size(480, 270);
            this.pb_splash.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pb_splash.TabIndex = 0;
            this.pb_splash.TabStop = false;
            // 
            // lb_loading
            // 
            this.lb_loading.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lb_loading.Location = new System.Drawing.Point(0, 270);
            this.lb_loading.Name = "lb_loading";
            this.lb_loading.Size = new System.Drawing.Size(480, 30);
            this.lb_loading.TabIndex = 1;
            this.lb_loading.Text = "Sumo is starting ...";
            this.lb_loading.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // SplashScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(480, 300);
            this.Controls.Add(this.pb_splash);
            this.Controls.Add(this.lb_loading);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = global::Sumo.Properties.Resources.Sumo_logo1;
            this.Name = "SplashScreen";
            this.ShowInTaskbar = true;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Sumo";
            this.Shown += new System.EventHandler(this.SplashScreen_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pb_splash)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.PictureBox pb_splash;
        private System.Windows.Forms.Label lb_loading;
    }
}
