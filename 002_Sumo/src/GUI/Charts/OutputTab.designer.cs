namespace Sumo.GUI.Charts
{
    partial class OutputTab
    {
        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode muss nicht mit einem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.sc_bottom = new System.Windows.Forms.SplitContainer();
            this.hbar = new Sumo.GUI.Basic.ScrollBars.DyScrollBar();
            this.vbar = new Sumo.GUI.Basic.ScrollBars.DyScrollBar();
            ((System.ComponentModel.ISupportInitialize)(this.sc_bottom)).BeginInit();
            this.sc_bottom.Panel1.SuspendLayout();
            this.sc_bottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // sc_bottom
            // 
            this.sc_bottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.sc_bottom.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.sc_bottom.IsSplitterFixed = true;
            this.sc_bottom.Location = new System.Drawing.Point(0, 264);
            this.sc_bottom.Name = "sc_bottom";
            // 
            // sc_bottom.Panel1
            // 
            this.sc_bottom.Panel1.Controls.Add(this.hbar);
            this.sc_bottom.Size = new System.Drawing.Size(369, 20);
            this.sc_bottom.SplitterDistance = 293;
            this.sc_bottom.SplitterWidth = 1;
            this.sc_bottom.TabIndex = 1;
            this.sc_bottom.Visible = false;
            // 
            // hbar
            // 
            this.hbar.AttachedToControl = null;
            this.hbar.Bounded = true;
            this.hbar.ButtonArea = 20F;
            this.hbar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.hbar.LargeViewProportion = 0.5F;
            this.hbar.Location = new System.Drawing.Point(0, 0);
            this.hbar.Name = "hbar";
            this.hbar.PreferredMaximum = 100F;
            this.hbar.PreferredMinimum = 0F;
            this.hbar.Size = new System.Drawing.Size(293, 20);
            this.hbar.SmallChange = 1F;
            this.hbar.TabIndex = 0;
            this.hbar.Value = 0F;
            this.hbar.Vertical = false;
            this.hbar.ViewArea = 20F;
            this.hbar.WheelShift = true;
            this.hbar.WheelViewProportion = 0.000833F;
            // 
            // vbar
            // 
            this.vbar.AttachedToControl = null;
            this.vbar.Bounded = true;
            this.vbar.ButtonArea = 20F;
            this.vbar.Dock = System.Windows.Forms.DockStyle.Right;
            this.vbar.LargeViewProportion = 0.5F;
            this.vbar.Location = new System.Drawing.Point(349, 0);
            this.vbar.Name = "vbar";
            this.vbar.PreferredMaximum = 100F;
            this.vbar.PreferredMinimum = 0F;
            this.vbar.Size = new System.Drawing.Size(20, 264);
            this.vbar.SmallChange = 1F;
            this.vbar.TabIndex = 2;
            this.vbar.Value = 0F;
            this.vbar.Vertical = true;
            this.vbar.ViewArea = 20F;
            this.vbar.WheelShift = false;
            this.vbar.WheelViewProportion = 0.000833F;
            // 
            // OutputTab
            // 
            this.Controls.Add(this.vbar);
            this.Controls.Add(this.sc_bottom);
            this.Name = "OutputTab";
            this.Size = new System.Drawing.Size(369, 284);
            this.sc_bottom.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sc_bottom)).EndInit();
            this.sc_bottom.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer sc_bottom;
        protected Sumo.GUI.Basic.ScrollBars.DyScrollBar hbar;
        protected Sumo.GUI.Basic.ScrollBars.DyScrollBar vbar;

    }
}
