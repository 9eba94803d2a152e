using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Sumo.GUI.Main;
using Sumo.Support.Initialization;
using Xunit;

namespace Sumo.Tests.Gui
{
    [Collection("Gui")]
    public class SettingsFormTests : IDisposable
    {
        private static readonly string[] Keys = { "ZoomStyle", "VariableIdentifier", "Configure_Visible", "ModelSetup_Visible", "Plantwide_Visible", "InputSetup_Visible", "OutputSetup_Visible" };

        private readonly string _file = Path.Combine(Path.GetTempPath(), "sumo-settings-" + Guid.NewGuid().ToString("N"), "sumo.ini");
        private readonly string[] _saved;
        private readonly string _savedFile;

        public SettingsFormTests()
        {
            INIManager ini = INIManager.Instance;
            _saved = Keys.Select(k => ini.ContainsKey(k) ? ini[k] : null).ToArray();
            _savedFile = ini.LastLoadedFile;
        }

        public void Dispose()
        {
            INIManager ini = INIManager.Instance;
            for (int i = 0; i < Keys.Length; i++)
            {
                if (_saved[i] == null) ini.Remove(Keys[i]);
                else ini[Keys[i]] = _saved[i];
            }
            ini.LastLoadedFile = _savedFile;
            Directory.Delete(Path.GetDirectoryName(_file), true);
        }

        private static T Find<T>(Form f, string name) where T : Control
        {
            return (T)f.Controls.Find(name, true).Single();
        }

        [Fact]
        public void ShowsTheIniValuesAndOkWritesTheChangedOnesToTheIniFile()
        {
            INIManager ini = INIManager.Instance;
            ini["ZoomStyle"] = "Mouse";
            ini["VariableIdentifier"] = "Name";
            foreach (string k in Keys.Skip(2))
                ini[k] = "true";
            ini.LastLoadedFile = _file;

            using (SettingsForm f = new SettingsForm())
            {
                f.PrepareWidthData(null);
                f.Show();
                Assert.Equal(1, Find<ComboBox>(f, "cb_zoomstyle").SelectedIndex);
                Assert.Equal(0, Find<ComboBox>(f, "cb_varidentifier").SelectedIndex);
                Assert.True(Find<CheckBox>(f, "chk_plantwide").Checked);

                Find<ComboBox>(f, "cb_zoomstyle").SelectedIndex = 0;
                Find<ComboBox>(f, "cb_varidentifier").SelectedIndex = 1;
                Find<CheckBox>(f, "chk_plantwide").Checked = false;
                Find<Button>(f, "bt_ok").PerformClick();

                Assert.Equal(DialogResult.OK, f.DialogResult);
            }
            Assert.Equal("TopLeft", ini["ZoomStyle"]);
            Assert.Equal("Symbol", ini["VariableIdentifier"]);
            Assert.False(ini.GetBoolean("Plantwide_Visible"));
            Assert.True(ini.GetBoolean("Configure_Visible"));

            // the file is the one the program loads at start; MainForm.ApplyUserSettings reads these keys
            foreach (string k in Keys)
                ini[k] = "";
            ini.LoadINI(_file);
            Assert.Equal("TopLeft", ini.Value("ZoomStyle"));
            Assert.Equal("Symbol", ini.Value("VariableIdentifier"));
            Assert.False(ini.GetBoolean("Plantwide_Visible"));
            Assert.True(ini.GetBoolean("OutputSetup_Visible"));
        }
    }
}
