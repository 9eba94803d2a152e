namespace Sumo.GUI.Basic.ToolTips
{
    partial class ToolTipWindow
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                _boldFont.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tm_check = new System.Windows.Forms.Timer(this.components);
            this._boldFont = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold);
            this.SuspendLayout();
            // 
            // tm_check
            // 
            this.tm_check.Interval = 100;
            this.tm_check.Tick += new System.EventHandler(this.tm_check_Tick);
            // 
            // ToolTipWindow
            // 
            this.BackColor = System.Drawing.SystemColors.Info;
            this.ClientSize = new System.Drawing.Size(120, 40);
            this.ControlBox = false;
            this.DoubleBuffered = true;
            this.Font = System.Drawing.SystemFonts.DefaultFont;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ToolTipWindow";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ToolTipWindow_Paint);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Timer tm_check;
        private System.Drawing.Font _boldFont;
    }
}
