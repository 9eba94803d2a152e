using System.Collections.Generic;
using System.Windows.Forms;

namespace Sumo.GUI.Main
{
    /// <summary>
    /// Debug window listing name/value pairs, e.g. the facts of a process unit.
    /// </summary>
    partial class DebugTableForm : Form
    {
        public DebugTableForm()
        {
            InitializeComponent();
        }

        public void SetDataSource(List<KeyValuePair<string, string>> data)
        {
            dgv.Rows.Clear();
            foreach (KeyValuePair<string, string> kv in data)
                dgv.Rows.Add(kv.Key, kv.Value);
        }
    }
}
