using System;
using System.Windows.Forms;

namespace Sumo.GUI.Main
{
    /// <summary>
    /// Modal box shown while quitting waits for a running save. Quit may come from the saving
    /// thread, and it may come before the box is on screen; then the box closes as soon as it
    /// is shown.
    /// </summary>
    partial class WaitForFinish : Form
    {
        private bool _quit;

        public WaitForFinish()
        {
            InitializeComponent();
        }

        public void Quit()
        {
            lock (this)
            {
                _quit = true;
                if (!IsHandleCreated)
                    return;
            }
            if (InvokeRequired)
                BeginInvoke(new MethodInvoker(Close));
            else
                Close();
        }

        private void WaitForFinish_Shown(object sender, EventArgs e)
        {
            lock (this)
            {
                if (_quit)
                    Close();
            }
        }
    }
}
