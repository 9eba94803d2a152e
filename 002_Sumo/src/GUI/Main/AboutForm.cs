/*
 * Shows the program's name and logo, with the version read from the running assembly, and closes
 * on OK.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace Sumo.GUI.Main
{
    /// <summary>
    /// The program's name, logo and version.
    /// </summary>
    partial class AboutForm : Form
    {
        public AboutForm()
        {
            InitializeComponent();
            // The version comes from the executing assembly's metadata.
            lb_version.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void bt_ok_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
