using System;
using System.Windows.Forms;
using Sumo.Logic.Plants;
using Sumo.Support.Initialization;

namespace Sumo.GUI.Main
{
    /// <summary>
    /// The user settings that MainForm.ApplyUserSettings reads from the INI: zoom style, the
    /// variable identifier (name or symbol) and which main tabs are shown. OK writes them to the
    /// INI and saves the INI file; the caller then applies them.
    /// </summary>
    partial class SettingsForm : Form
    {
        private static readonly string[] ZoomStyles = { "TopLeft", "Mouse" };
        private static readonly string[] VariableIdentifiers = { "Name", "Symbol" };

        public SettingsForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the form with the current INI values. The settings are the user's, not the plant's,
        /// so the table is not read.
        /// </summary>
        public void PrepareWidthData(WorkingTable table)
        {
            INIManager ini = INIManager.Instance;
            cb_zoomstyle.SelectedIndex = ini.Value("ZoomStyle") == "TopLeft" ? 0 : 1;
            cb_varidentifier.SelectedIndex = ini.Value("VariableIdentifier").ToLowerInvariant() == "symbol" ? 1 : 0;
            chk_configure.Checked = ini.GetBoolean("Configure_Visible");
            chk_modelsetup.Checked = ini.GetBoolean("ModelSetup_Visible");
            chk_plantwide.Checked = ini.GetBoolean("Plantwide_Visible");
            chk_inputsetup.Checked = ini.GetBoolean("InputSetup_Visible");
            chk_outputsetup.Checked = ini.GetBoolean("OutputSetup_Visible");
        }

        private void bt_ok_Click(object sender, EventArgs e)
        {
            INIManager ini = INIManager.Instance;
            ini["ZoomStyle"] = ZoomStyles[cb_zoomstyle.SelectedIndex];
            ini["VariableIdentifier"] = VariableIdentifiers[cb_varidentifier.SelectedIndex];
            ini["Configure_Visible"] = chk_configure.Checked ? "true" : "false";
            ini["ModelSetup_Visible"] = chk_modelsetup.Checked ? "true" : "false";
            ini["Plantwide_Visible"] = chk_plantwide.Checked ? "true" : "false";
            ini["InputSetup_Visible"] = chk_inputsetup.Checked ? "true" : "false";
            ini["OutputSetup_Visible"] = chk_outputsetup.Checked ? "true" : "false";
            if (!string.IsNullOrEmpty(ini.LastLoadedFile))
                ini.SaveINI(ini.LastLoadedFile);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
