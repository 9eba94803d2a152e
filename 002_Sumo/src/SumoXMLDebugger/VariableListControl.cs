/*
 * Search panel for a loaded model. Pressing Enter in the combo box runs FindVariable on its text,
 * shows the matching variables in the list, and keeps the query at the top of the combo's history.
 * The SumoXML property must be set before the first search.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SumoXMLDebugger
{
    partial class VariableListControl : UserControl
    {
        public SumoXML SumoXML { get; set; }

        public VariableListControl()
        {
            InitializeComponent();
        }

        private void cb_quick_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
            {
                string find = cb_quick.Text;
                // Removing and then inserting at index 0 keeps each query once, most recent first.
                cb_quick.Items.Remove(find);
                cb_quick.Items.Insert(0, find);
                List<SumoVariable> result = SumoXML.FindVariable(find);
                VariableList.Items.Clear();
                foreach (SumoVariable variable in result)
                    VariableList.Items.Add(variable);
                // The text is written back so the box still shows the query after its items were
                // changed.
                cb_quick.Text = find;
            }
        }

        private void VariableListControl_Load(object sender, EventArgs e)
        {
            // Overrides the designer's splitter distance of 25 when the control loads.
            sc_var.Panel1MinSize = 20;
            sc_var.SplitterDistance = 20;

        }
    }
}
