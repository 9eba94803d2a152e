using System.Windows.Forms;
using Sumo.Engine;

namespace Sumo.GUI.Main
{
    /// <summary>
    /// Asked when the program is closed during a simulation: Yes saves the project and quits,
    /// No quits without saving, Cancel keeps the program open. Quitting stops the simulation.
    /// </summary>
    partial class ForceQuitForm : Form
    {
        public ForceQuitForm()
        {
            InitializeComponent();
        }

        public static DialogResult Show(ProtoEngine engine)
        {
            using (ForceQuitForm f = new ForceQuitForm())
            {
                f.lb_time.Text = string.Format("The simulation is running (at day {0:0.###}).", engine.GetCurrentSimTimeInDays());
                return f.ShowDialog();
            }
        }
    }
}
