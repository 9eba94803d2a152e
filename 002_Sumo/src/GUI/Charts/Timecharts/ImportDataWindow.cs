/*
 * Shows a modal dialog that lets the user load data into an InputDataTable for a given
 * WorkingTable. ImportTable sets up the embedded input form, disables OK, clears the form and
 * blocks in ShowDialog. OK becomes clickable only once the form raises NewInputData. Clicking it
 * sets DialogResult, which closes the dialog.
 */
using System;
using System.Windows.Forms;
using Sumo.Logic.Plants;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Charts.Timecharts
{
    partial class ImportDataWindow : Form
    {
        public ImportDataWindow()
        {
            InitializeComponent();
        }

        private void ImportDataWindow_Load(object sender, EventArgs e)
        {
            this.dif_import.HideExtra(true);
            LanguageSupport.Instance().AddControl(this.bt_ok, LanguageSupport.ControlText, "@TR_GUI_GENERALBUTTON_OK");
        }

        private void dif_import_NewInputData(object sender, EventArgs e)
        {
            this.bt_ok.Enabled = true;
        }

        private void bt_ok_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        public InputDataTable ImportTable(WorkingTable table)
        {
            this.dif_import.ValidateHeaders = false;
            this.dif_import.WorkingTable = table;
            // OK starts disabled on every call, so a fresh import can't be confirmed before new
            // data arrives.
            bt_ok.Enabled = false;
            this.dif_import.ClearTable();
            // Any other way of closing, such as the title bar button, returns null.
            if (DialogResult.OK == ShowDialog())
            {
                return dif_import.InputData;
            }
            return null;
        }

        public void DPIChanged(object sender, DPIChangedEventArgs e)
        {
            this.dif_import.DPIChanged(sender, e);
        }
    }
}
