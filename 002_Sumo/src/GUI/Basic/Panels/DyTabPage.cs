using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Sumo.GUI.Basic.Panels
{
    /// <summary>
    /// TabPage is a class for a window in a DyTabControl. 
    /// </summary>
    class DyTabPage : Panel
    {
        private DyTabControl _owner = null;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Name that appears in the left top corner editable label
        /// </summary>
        public string Title { get; set; }


        /// <summary>
        /// Color for the top section of the page.
        /// </summary>
        public Color BackColorTop { get; set; }

        /// <summary>
        /// Color for the bottom section of the page.
        /// </summary>
        public Color BackColorBottom { get; set; }

        /// <summary>
        /// Blink the draw background color 
        /// </summary>
        public int BlinkTime { get; set; }

        /// <summary>
        /// Whether the Button is visible or not
        /// </summary>
        public bool ButtonVisible { get; set; }

        /// <summary>
        /// The owner of the TabPage
        /// </summary>
        public DyTabControl Owner
        {
            get
            {
                return _owner;
            }

            // Setting Owner moves the page: it leaves the old owner's Pages before joining the new
            // one, so it is never listed in both. Null only detaches it. Assigning the same owner
            // again removes it and then adds it back.
            set
            {
                if (_owner != null)
                {
                    _owner.Pages.Remove(this);
                }
                _owner = value;
                if (_owner != null)
                {
                    _owner.Pages.Add(this);
                }
            }
        }

        /// <summary>
        /// Constructor for the TabPage class
        /// </summary>
        public DyTabPage()
        {
            this.Title = "dyTabPage";
            this.BackColorTop = Color.LightBlue;
            this.BackColorBottom = Color.White;
            // InitializeComponent only sets the size and hooks Paint, so it leaves the defaults
            // assigned above unchanged.
            InitializeComponent();
            // Double buffering cuts flicker, because each paint fills the whole client area with
            // the gradient.
            this.DoubleBuffered = true;
            BlinkTime = 0;
            BorderStyle = BorderStyle.None;
            ButtonVisible = true;
        }

        private void DyTabPage_Paint(object sender, PaintEventArgs e)
        {
            // The gradient runs vertically from BackColorTop at y=0 to BackColorBottom at Height.
            // Width only sets how much area is filled.
            LinearGradientBrush br = new LinearGradientBrush(new Point(0, 0), new Point(0, this.Height), BackColorTop, BackColorBottom);
            e.Graphics.FillRectangle(br, 0, 0, this.Width, this.Height);

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.SuspendLayout();
            // 
            // DyTabPage
            // 
            this.Size = new System.Drawing.Size(236, 231);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.DyTabPage_Paint);
            this.ResumeLayout(false);
        }
    }
}
