/*
 * Drives the main window's Options, View and Help menu items and checks their effect on
 * process-wide state: INIManager, SumoSettings, UnitConverter.MasterInstance and LanguageSupport.
 * The constructor snapshots the INI keys the test touches, the last loaded INI file, the zoom type
 * and the unit system. Dispose restores them, resets the language and deletes the temporary
 * folder. The single test first gives the window by reflection what it needs. It then walks
 * through the menus in one sequence, where later steps reuse the board, project and windows from
 * earlier ones. The "Sumo program" collection keeps it from running in parallel with the other
 * tests of that collection, which share the same singletons.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Sumo.GUI.Basic.Drawingboards;
using Sumo.GUI.Main;
using Sumo.Logic.Plants;
using Sumo.Logic.SystemCodes;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Sumo.Tests.Charts;
using Sumo.Tests.Translator;
using Xunit;

namespace Sumo.Tests.Jobs
{
    /// <summary>
    /// The Options, View and Help menus of the main window. The window is built by its own
    /// constructor and given what SplashInit gives it before the licence window (the shipped system
    /// code, the drawing board, the project's plant, its language setup); the menu items are clicked.
    /// </summary>
    [Collection("Sumo program")]
    public class OptionsJobsTests : IDisposable
    {
        /// <summary>
        /// The INI keys saved before and restored after each test. A key the test or a clicked
        /// handler writes is only put back if it is listed here.
        /// </summary>
        private static readonly string[] Keys = { "LanguagePath", "Default_Language", "ZoomStyle", "VariableIdentifier", "Configure_Visible", "ModelSetup_Visible", "Plantwide_Visible", "InputSetup_Visible", "OutputSetup_Visible" };
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own uniquely named
        /// temporary folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "sumo-options-" + Guid.NewGuid().ToString("N"));
        private readonly string[] _saved;
        private readonly string _savedFile;
        /// <summary>
        /// Field initialisers run at construction, before the test changes anything, so these hold
        /// the values to restore.
        /// </summary>
        private readonly ZoomType _savedZoom = SumoSettings.GUISettings.ZoomType;
        private readonly string _savedSystem = UnitConverter.MasterInstance.CurrentUnitSystem;

        public OptionsJobsTests()
        {
            INIManager ini = INIManager.Instance;
            // A missing key is recorded as null, so Dispose can remove it again rather than leave
            // a value behind.
            _saved = Keys.Select(k => ini.ContainsKey(k) ? ini[k] : null).ToArray();
            _savedFile = ini.LastLoadedFile;
            Directory.CreateDirectory(_folder);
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
            SumoSettings.GUISettings.ZoomType = _savedZoom;
            UnitConverter.MasterInstance.CurrentUnitSystem = _savedSystem;
            LanguageSupport.Instance().InitDefault();
            // Recursive delete, taking the language file and any INI written into the folder with
            // it.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Reads a non-public instance field and casts it; a wrong type argument throws
        /// InvalidCastException, and a missing field a NullReferenceException.
        /// </summary>
        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        private static void Call(object o, string name, params object[] args)
        {
            o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
        }

        /// <summary>
        /// Flattens a tree depth first, each node followed by its descendants. For example, A with
        /// children B and C gives A, B, C.
        /// </summary>
        private static TreeNode[] Nodes(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes))).ToArray();
        }

        [Fact]
        public void MenusChangeUnitSystemZoomLanguageNamesSettingsNotesCoreAndAbout()
        {
            // what SplashInit reads first: the language file named in the INI and the system code
            string languages = Path.Combine(_folder, "lang.tsv");
            // One header row naming the languages and one row per key with its translations, tab
            // separated. UTF8Encoding(false) writes no byte order mark, so the file begins
            // directly with the header cell.
            File.WriteAllText(languages, "KEY\tEnglish\tDeutsch\n@TR_GUI_LABEL_MENU_OPTIONS\tOptions\tOptionen\n@TR_GUI_LABEL_MENUITEM_NOTES\tNotes\tNotizen\n", new UTF8Encoding(false));
            INIManager.Instance["LanguagePath"] = languages;
            INIManager.Instance["Default_Language"] = "English";
            // The logger is created through its non-public constructor only when none exists,
            // before the system-code workbook is parsed.
            if (SumoLogger.XLSXLibLogger == null)
                typeof(SumoLogger).GetProperty("XLSXLibLogger").SetValue(null, Activator.CreateInstance(typeof(SumoLogger), true));
            GlobalSumo.Settings.SetSettings(null);
            // The shipped system code is parsed so its unit converter can be checked for the SI
            // system.
            ISystemCode systemCode = new SystemCodeParser().Parse(Path.Combine(ProcessCodeTree.ShippedBuildFolder, "Process code", "System files", "systemcode.xlsx"));
            // GetUninitializedObject creates the settings manager without running any constructor,
            // so every field holds its default.
            var settings = (MixedSettingsMgr)FormatterServices.GetUninitializedObject(typeof(MixedSettingsMgr));

            using (ChartProject cp = new ChartProject("SRT"))
            using (MainForm main = new MainForm(settings, null, cp.Environment.Engine))
            {
                WorkingTable plant = cp.Project.PlantSetup.Plant;
                BasicDrawingBoard board = new BasicDrawingBoard { Dock = DockStyle.Fill, Size = new Size(400, 300) };
                board.Init(plant);
                // The window's private board and table fields are set directly, as SplashInit
                // would set them.
                typeof(MainForm).GetField("_basicDrawingBoard", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, board);
                typeof(MainForm).GetField("_table", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, plant);
                // (not shown: its Shown event would start the splash screen and SplashInit)
                Call(main, "SetupLanguage");

                // language: the menu lists the file's languages; choosing one translates the window
                ToolStripMenuItem language = Field<ToolStripMenuItem>(main, "mi_language");
                // The menu lists the languages in header-column order, so index 1 below is Deutsch
                // and index 0 English.
                Assert.Equal(new[] { "English", "Deutsch" }, language.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
                Assert.Equal("Options", Field<ToolStripMenuItem>(main, "mi_options").Text);
                language.DropDownItems[1].PerformClick();
                Assert.Equal("Deutsch", LanguageSupport.Instance().CurrentLanguage);
                Assert.Equal("Optionen", Field<ToolStripMenuItem>(main, "mi_options").Text);
                Assert.Equal("Notizen", Field<ToolStripMenuItem>(main, "mi_notes").Text);
                language.DropDownItems[0].PerformClick();
                Assert.Equal("Options", Field<ToolStripMenuItem>(main, "mi_options").Text);

                // unit system: the chosen system gives the displayed unit of every quantity
                Assert.Contains("SI", systemCode.UnitConverter.UnitSystems);
                // The handler is called directly with a fresh menu item carrying "SI" as both text
                // and Tag.
                Call(main, "unitsystemmenuitem_Click", new ToolStripMenuItem("SI") { Tag = "SI" }, EventArgs.Empty);
                Assert.Equal("SI", UnitConverter.MasterInstance.CurrentUnitSystem);

                // zoom type: top-left zoom keeps the table origin, mouse zoom the board's centre
                TrackBar zoombar = Field<TrackBar>(main, "_zoombar");
                // its range as MainForm_OldLoad sets it
                zoombar.Minimum = -100;
                zoombar.Maximum = 100;
                Field<ToolStripMenuItem>(main, "mi_zoomtopleft").PerformClick();
                Assert.Equal(ZoomType.TopLeftCorner, SumoSettings.GUISettings.ZoomType);
                Assert.False(Field<ToolStripMenuItem>(main, "mi_zoommouse").Checked);
                // With top-left zoom, the table point under the board's origin must stay where it
                // was; at bar value 50 the zoom is 4.5.
                PointF origin = board.PlantView.TableCoords(0, 0);
                zoombar.Value = 50;
                Call(main, "_zoombar_ValueChanged", zoombar, EventArgs.Empty);
                Assert.Equal(4.5f, board.PlantView.Zoom, 3);
                Assert.Equal(origin, board.PlantView.TableCoords(0, 0));
                Field<ToolStripMenuItem>(main, "mi_zoommouse").PerformClick();
                Assert.Equal(ZoomType.MousePosition, SumoSettings.GUISettings.ZoomType);
                // With mouse zoom, the table point under the board's centre is kept, compared to
                // one decimal; at bar value −50 the zoom is 0.525.
                PointF centre = board.PlantView.TableCoords(board.Width / 2, board.Height / 2);
                zoombar.Value = -50;
                Call(main, "_zoombar_ValueChanged", zoombar, EventArgs.Empty);
                Assert.Equal(0.525f, board.PlantView.Zoom, 3);
                PointF after = board.PlantView.TableCoords(board.Width / 2, board.Height / 2);
                Assert.Equal(centre.X, after.X, 1);
                Assert.Equal(centre.Y, after.Y, 1);

                // GUI and SUMO names: the labels of every unit and pipe are shown or hidden
                ProcUnit a = cp.AddUnit("A", 0, 1);
                ProcUnit b = cp.AddUnit("B", 1, 0);
                Pipe pipe = cp.Connect(a, b);
                // Each switch changes both the labels already on the plant and the stored
                // label-visibility setting, which new units and pipes would follow.
                Field<ToolStripMenuItem>(main, "mi_switchtoSUMOnames").PerformClick();
                Assert.False(a.Label.Visible || b.Label.Visible || pipe.Label.Visible);
                Assert.False(SumoSettings.WorkingTableSettings.UnitLabelVisible);
                Field<ToolStripMenuItem>(main, "mi_switchtoGUInames").PerformClick();
                Assert.True(a.Label.Visible && b.Label.Visible && pipe.Label.Visible);
                Assert.True(SumoSettings.WorkingTableSettings.PipeLabelVisible);

                // user settings: OK in the settings window applies them to the window at once
                INIManager.Instance.LastLoadedFile = Path.Combine(_folder, "sumo.ini");
                // The INI starts at mouse zoom and name identifiers. The asserts below show that
                // index 0 of the zoom box selects top-left zoom and index 1 of the identifier box
                // selects Symbol, and that OK applies both to the window at once.
                INIManager.Instance["ZoomStyle"] = "Mouse";
                INIManager.Instance["VariableIdentifier"] = "Name";
                // AnswerDialog runs the click that opens the settings dialog and fills and
                // confirms the dialog through the callback.
                JobsProgram.AnswerDialog(Field<ToolStripMenuItem>(main, "mi_usersettings").PerformClick, dialog =>
                {
                    ((ComboBox)dialog.Controls.Find("cb_zoomstyle", true).Single()).SelectedIndex = 0;
                    ((ComboBox)dialog.Controls.Find("cb_varidentifier", true).Single()).SelectedIndex = 1;
                    ((Button)dialog.Controls.Find("bt_ok", true).Single()).PerformClick();
                });
                Assert.Equal(ZoomType.TopLeftCorner, SumoSettings.GUISettings.ZoomType);
                Assert.True(Field<ToolStripMenuItem>(main, "mi_zoomtopleft").Checked);
                Assert.Equal(SumoSettings.VarIdentifier_e.Symbol, SumoSettings.GUISettings.VariableIdentifier);

                // notes: typed into the notes window, saved with the project and read back by the next
                Field<ToolStripMenuItem>(main, "mi_notes").PerformClick();
                // The notes window is kept in the form's private field, which is how the test
                // reaches its text box.
                NoteForm notes = Field<NoteForm>(main, "form_notes");
                Assert.True(notes.Visible);
                notes.Controls.Find("rtb", true).Single().Text = "raise the DO setpoint";
                // The note is stored in the project; a separate NoteForm loading from the same
                // project must return it both through GetText and in its text box once shown.
                notes.SaveNote(cp.Project);
                using (NoteForm next = new NoteForm())
                {
                    next.LoadNote(cp.Project);
                    Assert.Equal("raise the DO setpoint", next.GetText());
                    next.Show();
                    Assert.Equal("raise the DO setpoint", next.Controls.Find("rtb", true).Single().Text);
                }

                // the core window lists the model's variables and sends what is typed to the core
                Field<ToolStripMenuItem>(main, "mi_corewindow").PerformClick();
                AdvancedCoreWindow core = Field<AdvancedCoreWindow>(main, "form_acw");
                Assert.True(core.Visible);
                TreeView variables = (TreeView)core.Controls.Find("tv_vars", true).Single();
                // The project was built with SRT, so some node anywhere in the flattened variable
                // tree must mention it.
                Assert.Contains(Nodes(variables.Nodes), n => n.Text.Contains("SRT"));
                TextBox command = (TextBox)core.Controls.Find("tb", true).Single();
                command.Text = "set Sumo__Plant__SRT 7";
                // A carriage-return key press sends the typed line and clears the box. SpinUntil
                // then polls the core for up to 5000 ms, and its false result on timeout fails the
                // assert. The log echoes the command behind a "> " prefix.
                Call(core, "tb_KeyPress", command, new KeyPressEventArgs('\r'));
                Assert.Equal("", command.Text);
                Assert.True(SpinWait.SpinUntil(() => cp.Environment.Engine.Core.CSumo_Var_Get("Sumo__Plant__SRT") == "7", 5000));
                Assert.Contains("> set Sumo__Plant__SRT 7", core.Controls.Find("rtb", true).Single().Text);

                // About shows the program's version
                string version = null;
                // The version text is read before OK closes the About dialog.
                JobsProgram.AnswerDialog(Field<ToolStripMenuItem>(main, "mi_about").PerformClick, dialog =>
                {
                    version = dialog.Controls.Find("lb_version", true).Single().Text;
                    ((Button)dialog.Controls.Find("bt_ok", true).Single()).PerformClick();
                });
                // 16-build143 (Constants.Versioning.VersionNumber), as the assembly carries it
                Assert.Equal("Version 16.0.143.0", version);
                // Both tool windows are hidden before the main form is disposed.
                core.Hide();
                notes.Hide();
            }
        }
    }
}
