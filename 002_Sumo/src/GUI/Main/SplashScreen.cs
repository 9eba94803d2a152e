using System;
using System.Windows.Forms;

namespace Sumo.GUI.Main
{
    /// <summary>
    /// Shown while the main window starts up. Once it is on screen it runs
    /// MainForm.SplashInit, which ends in MainForm_OldShown, and that closes this form.
    /// </summary>
    partial class SplashScreen : Form
    {
        public MainForm MainForm { private get; set; }

        public SplashScreen()
        {
            InitializeComponent();
        }

        private void SplashScreen_Shown(object sender, EventArgs e)
        {
            // Painted first, then the start-up runs; it closes this form at its end.
            Refresh();
            MainForm.SplashInit();
        }
    }
}
