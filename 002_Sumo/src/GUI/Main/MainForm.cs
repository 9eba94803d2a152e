/*
 * Builds and runs the application's main window, which is split across several partial-class files
 * that share the fields declared here. The constructor only creates the designer controls and sets
 * language defaults. SplashInit does the real startup, in this order: it parses the system code,
 * creates the shared drawing board and the project factory, creates the first blank project, and
 * routes builder and engine events to the panels. It then runs MainForm_OldLoad, makes the form
 * visible and calls MainForm_OldShown. The remaining members handle license extension from the
 * welcome screen, keyboard shortcuts, status-bar messages, closing, and a recent-projects list
 * that several running instances share.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Ionic.Zlib;
using Sumo.Engine;
using Sumo.GUI.Basic.Drawingboards;
using Sumo.GUI.Basic.Panels;
using Sumo.GUI.Basic.ToolTips;
using Sumo.GUI.Basic.VariableTrees;
using Sumo.GUI.Charts;
using Sumo.GUI.Panels.ModelConfiguration;
using Sumo.GUI.Panels.OutputConfiguration;
using Sumo.GUI.Panels.PlantConfiguration;
using Sumo.GUI.Panels.Simulation;
using Sumo.GUI.Panels.WelcomeToSumo;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Logic.SystemCodes;
using Sumo.Plugins;
using Sumo.Plugins.Interfaces;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Sumo.Support.Examples;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Sumo.Support.Undomanager;
using Sumo.GUI.Panels.PlantWide;
using Sumo.GUI.Panels.InputConfiguration;
using Sumo.SumoExport;
using Sumo.Translation;

#endregion


namespace Sumo.GUI.Main
{
    internal partial class MainForm : Form
    {
        /// <summary>
        /// Public flag set to true near the end of SplashInit, once every builder, engine and
        /// broadcaster event has been wired.
        /// </summary>
        public bool Initialized;    
        /// <summary>
        /// While _firstSave is true, the next plain save is sent to the Save As dialog; a
        /// successful Save As or a load clears it, and closing a project or a load that reports
        /// errors sets it again. _nozoombackfeed is the re-entrancy guard between the zoom bar and
        /// the plant view's ZoomChanged event, so neither side writes back into the other.
        /// </summary>
        private bool _firstSave = true, _nozoombackfeed;

        #region Fields

        /// <summary>
        /// Shared model builder. SplashInit subscribes the status manager, the engine, the monitor
        /// and this form to its events; Rebuild starts it and handleCloseProject aborts it.
        /// </summary>
        private readonly BackgroundModelBuilder _builder;
        /// <summary>
        /// Created here, but configured with the range -100..100 and added to the status strip in
        /// MainForm_OldLoad.
        /// </summary>
        private readonly TrackBar _zoombar = new TrackBar();
        /// <summary>
        /// Baseline DPI passed to _dpihandler.FireFrom, so every subscribed panel scales relative
        /// to 96.
        /// </summary>
        private const int _designTimeDPI = 96;
        /// <summary>
        /// Modal wait dialog shown by MainForm_FormClosing while a save is still running;
        /// _currentProject_SaveFinished closes it through Quit when that save ends.
        /// </summary>
        private WaitForFinish form_wff;
        /// <summary>
        /// Engine passed in by the constructor; setProjectToTabs replaces it with the engine of
        /// whichever project becomes current.
        /// </summary>
        private ProtoEngine _engine;
        /// <summary>
        /// True when the license check returned Viewer; it disables the editing tabs, hides their
        /// buttons and sends each newly bound project to the simulate tab.
        /// </summary>
        private bool _viewer;
        /// <summary>
        /// Null until the first Shown event. MainForm_Shown creates it and hides the form;
        /// MainForm_OldShown closes it.
        /// </summary>
        private SplashScreen _splash;
        /// <summary>
        /// The only drawing board instance. Tab switches move it between panels with
        /// DisconnectBDBFromPanel and ConnectBDBToPanel, so every panel works on the same view.
        /// </summary>
        private BasicDrawingBoard _basicDrawingBoard;
        /// <summary>
        /// Created in SplashInit before createDefaultProject, because initBoardEvents (called from
        /// there) subscribes its handlers and calls SetZoom on it.
        /// </summary>
        private StatusBarMgr _statusMgr;
        /// <summary>
        /// Parsed system code; if parsing returns null, startup stops in SplashInit and the form
        /// closes.
        /// </summary>
        internal ISystemCode _systemcode;
        private DPIHandler _dpihandler;
        /// <summary>
        /// None when idle; Save, AutoSave or CrashSave while a save is running. Menu save handlers,
        /// the autosave timer and form closing all check it before starting another save, and
        /// _currentProject_SaveFinished resets it.
        /// </summary>
        private SaveState _savestate;
        /// <summary>
        /// Not running at first, so the first license-inactive warning is shown at once; after that
        /// the warning appears again only once more than 1000 ms have passed.
        /// </summary>
        private Stopwatch _last_inactivewarning = new Stopwatch();

        private ExampleCollection _examples = new ExampleCollection();

        /// <summary>
        /// Starts true. The save, save-as, email, TSV-export and autosave handlers are attached
        /// only when a Full or Viewer license turns it false, so in demo mode those menu items have
        /// nothing attached.
        /// </summary>
        private bool _demo = true;
        /// <summary>
        /// Set when the core library fails to load; tc_TabPageSelected then never starts a rebuild.
        /// </summary>
        private bool _nocompile_forced;
        /// <summary>
        /// The core window and the notes window are each created once and reused every time their
        /// menu items are clicked.
        /// </summary>
        private AdvancedCoreWindow form_acw = new AdvancedCoreWindow();
        private NoteForm form_notes = new NoteForm();

        /// <summary>
        /// _loaded becomes true once any project file load starts; mi_newProject_Click uses it to
        /// decide whether the untouched startup project can simply be reused. _initialized becomes
        /// true after the first Reinitialize, so later calls clear every panel before initializing
        /// it again.
        /// </summary>
        private bool _loaded, _initialized;
        #endregion

        #region Ctor

        /// <summary>
        /// Stores the settings, builder and engine passed in; the form stays invisible until
        /// SplashInit finishes. The DPI handler is created first and published in
        /// SumoSettings.GUISettings before any designer control exists.
        /// </summary>
        public MainForm(MixedSettingsMgr settings, BackgroundModelBuilder builder, ProtoEngine engine)
        {
            SumoSettings.GUISettings.DPIHandler = _dpihandler = new DPIHandler(this);
            this.Visible = false;
            try
            {
                // If building the designer controls throws, the exception is logged, a message is
                // chosen by looking for a fixed token in the exception text, and the exception is
                // rethrown, so construction fails and no half-built form is returned.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                SumoLogger.LogException(ex);
                if (ex.Message.Contains("b77a5c561934e089"))
                {
                    SumoMessageBox.Show("Sumo failed to start, because it couldn't find Microsoft .NET Framework 4.5!");
                    SumoLogger.LogFatal(LogCategory.SETUP,"Microsoft .NET Framework 4.5 is missing!");
                }
                else if (ex.Message.Contains("b77a5c561934e089" ))
                {
                    SumoMessageBox.Show("Windows Security Settings prevented Sumo from running. Please contact the IT Department of your company");
                    SumoLogger.LogFatal(LogCategory.SETUP,"Windows Security Settings prevented Sumo from running");
                } else
                {
                    SumoMessageBox.Show("Sumo failed to start. Please contact support@vendor.example.");
                    
                }
                // Rethrowing keeps the original stack trace for whoever created the form.
                throw;
            }


            // Detaches and reattaches every tab page to tc and sets each tab button's visibility
            // from the INI settings before the form is used.
            FixTabControl();
            _settings = settings;
            _builder = builder;
            _engine = engine;


            // Only the default language and the language file path are set here; SplashInit and
            // SetupLanguage choose the active language later.
            LanguageSupport.Instance().DefaultLanguage = Properties.Resources.DefaultLanguage;
            LanguageSupport.Instance().InitDefault();
            LanguageSupport.Instance().LanguageFile = _settings.GetLanguagePath();
        }

        #endregion

        /// <summary>
        /// Runs the heavy part of startup. The order matters: the system code must parse first,
        /// because the converter, the symbol form and the environment all need it. The status
        /// manager must exist before createDefaultProject, and MainForm_OldLoad must run before the
        /// form is made visible and the license is handled in MainForm_OldShown.
        /// </summary>
        public void SplashInit() {
            #region models section
            try
            {
                // If the configured default language cannot be loaded, English is used instead so
                // startup continues.
                LanguageSupport.Instance().ChangeLanguage(_settings.GetDefaultLanguage());
            }
            catch (Exception)
            {
                LanguageSupport.Instance().ChangeLanguage("English");
            } 
            var scp = new SystemCodeParser();
            // A null result means parsing failed; the translation key is built from the parser's
            // LastError, the form is closed and nothing below runs.
            _systemcode = scp.Parse(_settings.GetSystemFilePath());
            if (_systemcode == null)
            {
                SumoMessageBox.Show(LanguageSupport.Instance().Translate("@ERROR_SYSTEMCODEPARSING_" + scp.LastError), LanguageSupport.Instance().Translate("@ERROR_GUI_TITLE"),
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Close();
                return;
            }

            // Unit conversion and the insert-symbol form are both set up from the parsed system
            // code before any project exists.
            SumoConverter.SystemSettings = _systemcode.Settings;
            InsertSymbolForm.Init(_systemcode);
            #endregion

            // Unit selection is allowed only by rectangle, and popup panels are disabled on this
            // shared board.
            _basicDrawingBoard = new BasicDrawingBoard
            {
                Dock = DockStyle.Fill,
                AllowBasicUnitSelect = false,
                AllowPopupPanels = false,
                AllowRectangleUnitSelect = true
            };
            // Project files dropped onto the board take the same path as recent-project clicks,
            // through LoadNewProject.
            _basicDrawingBoard.ReceivedSumoFile += LoadNewProject;
            HoverFocusHelper.RegisterControl(_basicDrawingBoard);

            _basicDrawingBoard.BackColor = Color.White;
            _basicDrawingBoard.Font = new Font("Calibri", 9.75f, FontStyle.Bold);


            // The environment gathers every panel, the engine, a working table, the system code,
            // the notes form, the settings and this form, so the project factory can hand all of
            // them to each project it creates.
            var benv = new BasicEnvironment();
            benv.PlantSetup = dboard;
            benv.ModelSetup = msetup;
            benv.PlantWide = plantwide;
            benv.InputConstants = inputconstants;
            benv.InputSetup = inputsetup;
            benv.OutputSetup = monitor;
            benv.Simulate = sim;
            benv.DrawingBoard = _basicDrawingBoard;
            benv.Engine = _engine;
            benv.WorkingTable = new WorkingTable(_engine);
            benv.SystemCode = _systemcode;
            benv.NoteForm = form_notes;
            benv.Settings = _settings;
            benv.MainForm = this;
            benv.DPIHandler = _dpihandler;

            benv.UnitExpander = new UnitExpander();
            // SanityCheck runs after every member is assigned and before the factory receives the
            // environment.
            benv.SanityCheck();

            // Every project, default, opened or saved, is created through this factory from here
            // on.
            _projectFactory = new BasicProjectFactory(benv);

            // Reads the drawing-board and pipe defaults from the INI file before the first project
            // and its board events exist.
            Init();
            _statusMgr = new StatusBarMgr(ss, lb_status, lb_graphicsStatus, bt_messagepane);
            // Creates the blank "Unnamed_plant" project; it also runs Reinitialize and binds the
            // project to the tabs.
            createDefaultProject();
            msetup.ModelChanged += msetup_ModelChanged;
            TextBroadcaster.Broadcasting += _statusMgr.BroadcastHandler;

            // The status manager receives every build lifecycle event so the status strip can
            // follow build progress.
            _builder.BuildStarted += _statusMgr.OnBuildStarted;
            _builder.BuildFinished += _statusMgr.OnBuildFinished;
            _builder.BuildError += _statusMgr.OnBuildError;
            _builder.BuildAborted += _statusMgr.OnBuildAborted;

            // On build finish, the engine is notified first and then _builder_BuildFinished marks
            // the project as modified; at build start the chart tabs are reset and the monitor is
            // notified.
            _builder.BuildFinished += _engine.OnBuildFinished;
            _builder.BuildStarted += _builder_BuildStarted;
            _builder.BuildStarted += monitor.OnBuildStarted;
            _builder.BuildFinished += _builder_BuildFinished;

            // The run-time variables pool is notified before a model loads and after it unloads;
            // the monitor, plantwide and simulate panels follow model load, initialization and
            // unload.
            _engine.BeforeModelLoaded += RunTimeVariablesPool.Instance.OnModelLoaded;
            _engine.ModelLoaded += monitor.OnModelLoaded;
            _engine.ModelLoaded += plantwide.OnModelLoaded;
            _engine.ModelInitialized += sim.OnModelInitialized;
            _engine.AfterModelInitialized += _statusMgr.AfterModelInitialized;

            _engine.ModelUnloaded += sim.OnModelUnloaded;
            _engine.ModelUnloaded += monitor.OnModelUnloaded;
            _engine.ModelUnloaded += RunTimeVariablesPool.Instance.OnModelUnloaded;
            _engine.ModelUnloaded += _statusMgr.OnModelUnloaded;
            msetup.ModelChanged += monitor.OnModelChanged;
            _engine.SystemStateLoaded += sim.OnEngineSystemStateLoaded;
            _engine.CallbackStarted += sim.OnCallbackStarted;
            _engine.CallbackEnded += sim.OnCallbackEnded;

            // A finished simulation lets an autosave that was skipped during the run fire right
            // away.
            _engine.SimulationFinished += _engine_SimulationFinished;

            TextBroadcaster.BroadcastingMsg += _statusMgr.OnMessageArrived;

            // Marked initialized only after all event wiring is done.
            Initialized = true;
            // Checks once per second whether the project's plantwide code file still exists; see
            // _plantwideChecker_Tick.
            _plantwideChecker.Interval = 1000;
            _plantwideChecker.Tick += _plantwideChecker_Tick;
            _plantwideChecker.Start();

            // The heartbeat interval is 60000 ms, so SumoHeartbeat.Heartbeat runs once a minute.
            tm_heartbeat.Interval = 60000;
            tm_heartbeat.Start();
            // Control setup runs while the form is still hidden; the form is shown only after it,
            // and then the license check and the command-line project load run.
            MainForm_OldLoad();
            Visible = true;
            MainForm_OldShown();
        }

        static MainForm()
        {
        }

        /// <summary>
        /// Exposes the shared model builder passed to the constructor.
        /// </summary>
        public BackgroundModelBuilder Builder
        {
            get { return _builder; }
        }

        /// <summary>
        /// Example projects loaded from the install folder in MainForm_OldLoad.
        /// </summary>
        public ExampleCollection Examples
        {
            get { return _examples; }
        }

        #region Edit Menu Item

        /// <summary>
        /// Also reached from the Escape key in MainForm_KeyUp. It clears the plant view's unit
        /// selection, tells the board the selection was cleared, and repaints the form.
        /// </summary>
        private void mi_clearSelection_Click(object sender, EventArgs e)
        {
            _basicDrawingBoard.PlantView.ClearUnitSelection();
            _basicDrawingBoard.SelectionCleared();
            Refresh();
        }
        #endregion

        /// <summary>
        /// Undo link inside the yellow popup panel: the panel is hidden first, then the last
        /// command is undone.
        /// </summary>
        private void lb_undo_Click(object sender, EventArgs e)
        {
            pn_popupundo.Hide();
            UndoManager.Instance.Undo(null);
        }

        #region Event Handlers

        private void Instance_LicenseInactive(object sender, IntEventArgs e)
        {
            if( !_last_inactivewarning.IsRunning || _last_inactivewarning.ElapsedMilliseconds > 1000)
            {
            SumoMessageBox.Show(LanguageSupport.Instance().Translate("@WARNING_LICENSE_INACTIVE" + e.Value),
                LanguageSupport.Instance().Translate("@TR_LICENSE_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                _last_inactivewarning.Restart();
            }
        }

        /// <summary>
        /// Common entry for opening a file from the welcome screen's recent list, a file dropped on
        /// the board, the open dialog or an example item. It returns at once while another load is
        /// running.
        /// </summary>
        public void LoadNewProject(object sender, StringEventArgs e)
        {
            if (_loadingFile)
                return;

            // When the current plant already has units and the OpenProjectInNewWindow setting is
            // on, the file is opened by a new process of the same executable and the current
            // project is left untouched.
            if (_currentProject.PlantSetup.Plant.Units.Count > 0 && INIManager.Instance.GetBoolean("OpenProjectInNewWindow"))
            {
                // The path is wrapped in quotes so a path with spaces reaches the new process as
                // one argument.
                Process.Start(new ProcessStartInfo() { FileName = Application.ExecutablePath, Arguments = "\"" + e.Message + "\"" });
                return;
            }
            // The current project is closed without creating a new default project; if the user
            // cancels the save prompt, handleCloseProject returns false and nothing is opened.
            if (handleCloseProject(false))
            {
                openProject(e.Message);
            }
        }

        /// <summary>
        /// Rescales fixed pixel sizes by the DPI factor: at a scale of 1.5 the tab buttons become
        /// 63 by 270 and the message-pane button 36 wide.
        /// </summary>
        private void _dpihandler_DPIChanged(object sender, DPIChangedEventArgs e)
        {
            tc.ButtonHeight = (int)(42 * Constants.DPI.DPIScale);
            tc.ButtonWidth = (int)(180 * Constants.DPI.DPIScale);
            bt_messagepane.Width = (int)(24 * Constants.DPI.DPIScale);
            Constants.Popup.DPICheck(e.Graphics);
        }

        /// <summary>
        /// Reads the user settings from the INI file into the running GUI. It is called from
        /// MainForm_OldLoad and again after the settings dialog closes with OK.
        /// </summary>
        private void ApplyUserSettings()
        {
            string zoomStyle = INIManager.Instance.Value("ZoomStyle");
            // An unknown or empty ZoomStyle falls back to zooming at the mouse position, the same
            // as "Mouse".
            switch (zoomStyle)
            {
                case "TopLeft":
                    mi_zoomtopleft_Click(this, null);
                    break;
                case "Mouse":
                    mi_zoommouse_Click(this, null);
                    break;
                default:
                    mi_zoommouse_Click(this, null);
                    break;
            }
            // The comparison is done on the lowercased value, so "Symbol" selects symbols; any
            // value other than "symbol" selects names.
            zoomStyle = INIManager.Instance.Value("VariableIdentifier").ToLowerInvariant();
            if (zoomStyle == "name")
            {
                SumoSettings.GUISettings.VariableIdentifier = SumoSettings.VarIdentifier_e.Name;
            }
            else if (zoomStyle == "symbol")
            {
                SumoSettings.GUISettings.VariableIdentifier = SumoSettings.VarIdentifier_e.Symbol;
            } else
            {
                SumoSettings.GUISettings.VariableIdentifier = SumoSettings.VarIdentifier_e.Name;
            }
            // In viewer mode the model setup, drawing and plantwide buttons are hidden whatever
            // the INI says; the two input tabs share one setting.
            tp_modelsetup.ButtonVisible = !GlobalSumo.CommandLineArguments.NoModelOptions && INIManager.Instance.GetBoolean("ModelSetup_Visible") && !_viewer;
            tp_drawingboard.ButtonVisible = INIManager.Instance.GetBoolean("Configure_Visible") && !_viewer;
            tp_plantwide.ButtonVisible = INIManager.Instance.GetBoolean("Plantwide_Visible") && !_viewer;
            tp_inputconstants.ButtonVisible = tp_input.ButtonVisible = INIManager.Instance.GetBoolean("InputSetup_Visible");
            tp_monitor.ButtonVisible = INIManager.Instance.GetBoolean("OutputSetup_Visible");
            // The tab control's map is rebuilt after the visibility changes, and each output chart
            // tab then reloads its data from the engine.
            tc.ResetMap();
            foreach (Control p in monitor.GetChartTabs().TabPages)
            {
                ((OutputTab)p).UpdateFromEngine(_engine);
            }
            Refresh();
        }

        /// <summary>
        /// May be raised from another thread, so it re-invokes itself on the UI thread. The model
        /// label shows "none" when the table has no global model.
        /// </summary>
        private void _table_GlobalModelChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => _table_GlobalModelChanged(sender, e)));
                return;
            }
            lb_model.Text = (_table.GlobalModel == null) ? "none" : _table.GlobalModel.Name;
            Refresh();

        }

        /// <summary>
        /// Marshals to the UI thread, then checks only the unit-system item whose text equals the
        /// current system. MainForm_OldLoad creates these items with the system name as both text
        /// and tag.
        /// </summary>
        private void UnitConverter_SystemChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => UnitConverter_SystemChanged(sender, e)));
                return;
            }
            foreach (ToolStripMenuItem tsmi in mi_unitsystem.DropDownItems)
            {
                tsmi.Checked = tsmi.Text == UnitConverter.MasterInstance.CurrentUnitSystem;
            }
            Refresh();
        }

        /// <summary>
        /// Attached in MainForm_OldShown. _quiting is set first, so handleCloseProject force-quits
        /// a running engine instead of refusing, and _currentProject_SaveFinished closes the wait
        /// dialog.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            _quiting = true;
            SumoLogger.LogDebug(LogCategory.GUI_OPERATION,"Closing GUI - waiting for potential save to finish");
            // While a save is still running, a modal wait dialog blocks until SaveFinished calls
            // Quit on it.
            if (_savestate != SaveState.None)
            {
                form_wff = new WaitForFinish();
                form_wff.ShowDialog();
            }
            try
            {
                SumoLogger.LogDebug(LogCategory.GUI_OPERATION,"Closing GUI");
                // If the user cancels the save prompt, setting e.Cancel keeps the window open.
                if (!handleCloseProject(false))
                {
                    e.Cancel = true;
                    return;
                }
                // Any exception during the close is swallowed, so the window still closes.
                _projectFactory.Clear();
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Used to decide whether copy, paste and delete act on the drawing board or go to the
        /// focused control.
        /// </summary>
        private bool DrawingBoardFocused()
        {
            return _basicDrawingBoard.Focused;
        }

        /// <summary>
        /// KeyPreview is on, so the form sees key releases before its child controls. Checks are
        /// ordered and many return early, so an earlier match hides the later ones. The null check
        /// covers keys that arrive before SplashInit has created the board.
        /// </summary>
        private void MainForm_KeyUp(object sender, KeyEventArgs e)
        {
            if (_basicDrawingBoard == null) return;
            bool pulexfocused = DrawingBoardFocused();

            // Escape clears the selection no matter which control has focus.
            if (e.KeyCode == Keys.Escape)
            {
                mi_clearSelection_Click(sender, e);
                return;
            }
            // Delete removes units only when the board itself has focus, so Delete typed in a text
            // box is left to that control.
            if (e.KeyCode == Keys.Delete && pulexfocused)
            {
                mi_delete_Click(sender, e);
                e.Handled = true;
                return;
            }

            if (e.KeyCode == Keys.Home && Control.ModifierKeys.HasFlag(Keys.Control))
            {
                mi_zoomToPlant_Click(sender, e);
            }
            // F2 renames the selected unit when the drawing tab is visible or the board has focus.
            if (e.KeyCode == Keys.F2)
            {
                if (dboard.Visible)
                {
                    _basicDrawingBoard.mi_renameUnit_Click(sender, e);
                    e.Handled = true;
                    return;
                }
                if (pulexfocused)
                {
                    _basicDrawingBoard.mi_renameUnit_Click(sender, e);
                    e.Handled = true;
                    return;
                }
            }

            // While the drawing tab is visible or the board is focused, F7 and F8 mirror the
            // selection. W returns here whether or not Ctrl is held, so later checks never see W.
            if ((dboard.Visible | pulexfocused))
            {
                switch (e.KeyCode)
                {
                    case Keys.F7:
                        _basicDrawingBoard.mi_horizontalmirror_Click(sender, e);
                        return;
                    case Keys.F8:
                        _basicDrawingBoard.mi_verticalmirror_Click(sender, e);
                        return;
                    case Keys.W:
                        if (Control.ModifierKeys.HasFlag(Keys.Control))
                            _basicDrawingBoard.mi_showname_Click(sender, e);
                        return;
                }
            }


            // Ctrl+C and Ctrl+V are handled here only when the board has focus; otherwise the
            // focused control handles them itself.
            if (e.KeyCode == Keys.C && Control.ModifierKeys.HasFlag(Keys.Control) && pulexfocused)
            {
                mi_copy_Click(sender, e);
                e.Handled = true;
                return;
            }
            if (e.KeyCode == Keys.V && Control.ModifierKeys.HasFlag(Keys.Control) && pulexfocused)
            {
                mi_paste_Click(sender, e);
                e.Handled = true;
                return;
            }
            // Ctrl+T with the board focused toggles the global debug breakpoint flag.
            if (e.KeyCode == Keys.T && Control.ModifierKeys.HasFlag(Keys.Control) && pulexfocused)
            {
                SumoSettings.GUISettings.DebugBreakpoint = !SumoSettings.GUISettings.DebugBreakpoint;
            }
            // Ctrl+Shift+A runs one autosave tick at once, with all the checks in
            // tm_autosave_Tick.
            if (e.KeyCode == Keys.A && Control.ModifierKeys.HasFlag(Keys.Control) && Control.ModifierKeys.HasFlag(Keys.Shift))
            {
                tm_autosave_Tick(this,EventArgs.Empty);
            }
            // Ctrl+1 to Ctrl+6 pick tab index 0 to 5 as KeyCode minus D1, so Ctrl+3 gives 2, the
            // plantwide tab under the MyTabIndex numbering set in MainForm_OldLoad.
            if (e.KeyCode >= Keys.D1 && e.KeyCode <= Keys.D6 && Control.ModifierKeys.HasFlag(Keys.Control))
            {
                tc_TabPageSelected(this, new DyTabPageSelectedEventArgs(new Point(0, 0), e.KeyCode - Keys.D1, tc.SelectedTabIndex));
            }
            // Ctrl+PageDown and Ctrl+PageUp pass the current index as both the new and the old
            // index, and differ only in the fourth constructor argument.
            if (e.KeyCode == Keys.PageDown && Control.ModifierKeys.HasFlag(Keys.Control))
            {
                tc_TabPageSelected(this, new DyTabPageSelectedEventArgs(new Point(0, 0), tc.SelectedTabIndex, tc.SelectedTabIndex, false));
            }
            if (e.KeyCode == Keys.PageUp && Control.ModifierKeys.HasFlag(Keys.Control))
            {
                tc_TabPageSelected(this, new DyTabPageSelectedEventArgs(new Point(0, 0), tc.SelectedTabIndex, tc.SelectedTabIndex, true));
            }
        }

        private void tp_base_Resize(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Attached in MainForm_OldLoad to each model option's status label; clicking one blinks
        /// the model setup tab button.
        /// </summary>
        private void lb_model_Click(object sender, EventArgs e)
        {
            tc.BlinkPage(tp_modelsetup);
        }

        /// <summary>
        /// Closing the info panel and toggling it from the status strip both mark the pending
        /// messages as read in the status manager.
        /// </summary>
        private void _errorpanel_ProjectInfoPanelClose(object sender, EventArgs e)
        {
            _errorpanel.Hide();
            _statusMgr.OnMessageRead();
        }

        private void bt_messagepane_Click(object sender, EventArgs e)
        {
            _errorpanel.Visible = !_errorpanel.Visible;
            _statusMgr.OnMessageRead();
        }



        #region RecentProjects
        /// <summary>
        /// Moves the given file to the front of the recent list, keeps the other entries in their
        /// old order without duplicates, and stops at RecentProjects_Max when that is positive.
        /// Example: list [A, B, C], save B, max 2 gives [B, A].
        /// </summary>
        private void SavedProject(string filename)
        {
            var rc = LoadRecentProjects();
            // A null result means the list could not be read; the save is skipped, so a list that
            // could not be read is not overwritten with a single entry.
            if(rc == null)
            {
                return;
            }
            List<string> valsnew = new List<string>();
            valsnew.Add(filename);
            int maxc = INIManager.Instance.GetInteger("RecentProjects_Max");
            string libfile = INIManager.Instance.Value("RecentProjects_Data");
            foreach (var val in rc)
            {
                if (val != filename)
                    valsnew.Add(val);
                if (maxc > 0 && valsnew.Count >= maxc)
                    break;
            }
            // The named mutex is shared by every running instance, so two windows never write the
            // file at the same time; the wait gives up after one second.
            var lockid = new Mutex(false, "Sumo16recent");
            if (lockid.WaitOne(1000, true))
            {
                try
                {
                    // The StreamWriter replaces the whole file with the new list.
                    StreamWriter sw = new StreamWriter(libfile);
                    SumoLogger.LogDebug(LogCategory.SETUP,"saving recent");
                    foreach (var val in valsnew)
                    {
                        sw.WriteLine(val);
                        SumoLogger.LogDebug(LogCategory.SETUP,val);
                    }
                    SumoLogger.LogDebug(LogCategory.SETUP,"recent saved");
                    sw.Close();
                    // The welcome screen is refreshed only after a successful write.
                    _welcome.FillRecentProjects(valsnew);
                }
                catch (Exception ex)
                {
                    SumoLogger.LogException(ex);
                    SumoLogger.LogError(LogCategory.SETUP,"Unable to reach " + libfile + "for saving");
                }
                // Released whether or not the write succeeded; the mutex handle is then closed and
                // disposed.
                lockid.ReleaseMutex();
            }
            else
            {
                SumoLogger.LogError(LogCategory.SETUP,"Didn't get the mutex for saving");
            }
            lockid.Close();
            lockid.Dispose();
        }

        /// <summary>
        /// Returns an empty list when the file is missing (and creates it empty), the trimmed
        /// non-blank lines otherwise, and null when the mutex is not acquired within one second or
        /// reading throws. Each path releases the mutex if it holds it and disposes the mutex
        /// before returning.
        /// </summary>
        private List<string> LoadRecentProjects()
        {
            var prch = new List<string>();
            string libfile = INIManager.Instance.Value("RecentProjects_Data");


            var lockid = new Mutex(false, "Sumo16recent");
            if (lockid.WaitOne(1000, true))
            {
                try
                {
                    if (!SumoFileHandler.Exists(libfile))
                    {
                        StreamWriter sw = new StreamWriter(libfile);
                        SumoLogger.LogDebug(LogCategory.SETUP,"create empty recent");
                        sw.Close();
                        lockid.ReleaseMutex();
                        lockid.Close();
                        lockid.Dispose();
                        return prch;
                    }
                    var sr = new StreamReader(libfile);
                    SumoLogger.LogDebug(LogCategory.SETUP,"loading recent");
                    string line = null;
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (!String.IsNullOrWhiteSpace(line))
                        {
                            line = line.Trim();
                            prch.Add(line);
                            SumoLogger.LogDebug(LogCategory.SETUP,line);
                        }
                    }
                    sr.Close();
                    SumoLogger.LogDebug(LogCategory.SETUP,"recent loaded");
                    lockid.ReleaseMutex();
                    lockid.Close();
                    lockid.Dispose();
                    return prch;

                }
                catch (Exception ex)
                {
                    SumoLogger.LogException(ex);
                    SumoLogger.LogError(LogCategory.SETUP,"Unable to reach " + libfile);
                    lockid.ReleaseMutex();
                    lockid.Close();
                    lockid.Dispose();
                    return null;
                }
            }
            else
            {
                SumoLogger.LogError(LogCategory.SETUP,"Didn't get the mutex" + libfile);
                lockid.Close();
                lockid.Dispose();
                return null;
            }

        }


        #endregion

        /// <summary>
        /// Debug menu item that forces a full garbage collection.
        /// </summary>
        private void gCCollectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GC.Collect();
        }

        /// <summary>
        /// Draws the button image inset by 2 pixels on every side: a 30 by 24 button gets a 26 by
        /// 20 image at (2, 2).
        /// </summary>
        private void bt_messagepane_Paint(object sender, PaintEventArgs e)
        {
            #region bt_messagepane_Paint - hack to make messagepanel icon look nice
            GraphicsExpander.DrawImageSafe(e.Graphics, bt_messagepane.Image, 2f, 2f, bt_messagepane.Width - 4, bt_messagepane.Height - 4);
            #endregion
        }

        /// <summary>
        /// Runs the license window again in extend mode (last argument true). Close quits the
        /// application; Demo or any other result falls through the switch and changes nothing. Full
        /// and Viewer repeat the same steps as handleLicense.
        /// </summary>
        private void _welcome_WE_LicenseExtend(object sender, EventArgs e)
        {
            LicenseResult result = NoLicenseWindow.Show("@TR_LICENSE_EXTENDLICENSE", tb_machinecode.Text, _engine.Core,
                                            _settings.RegistryPrefixHKCU, true);

            switch (result)
            {
                case LicenseResult.Close:
                    Close();
                    return;
                case LicenseResult.Full:
                case LicenseResult.Viewer:
                    // The save handlers are attached only if still in demo mode, so a second
                    // extension does not attach them twice.
                    if (_demo)
                    {
                        mi_save.Click += mi_save_Click;
                        mi_saveAs.Click += mi_saveAs_Click;
                        mi_saveasemail.Click += mi_saveasemail_Click;
                        mi_exportTSV.Click += mi_exportTSV_Click;
                        tm_autosave.Tick += tm_autosave_Tick;
                        _demo = false;
                    }
                    string sumoLicExpNormal = _engine.Core.CSumo_License_Get_EndDate();
                    DateTime validUntil = SumoConverter.FromCoreDate(sumoLicExpNormal);
                    string licType = _engine.Core.CSumo_License_Get_LicenseType();
                    // Permanent and network licenses are detected by substring and show no end
                    // date.
                    if (licType.Contains("Permanent License"))
                    {
                        _welcome.SetLicenseInfo("Permanent License");
                    }
                    else if (licType.Contains("Network License"))
                    {
                        _welcome.SetLicenseInfo("Network License");
                    }
                    else
                    {
                        // DateTime.MinValue from FromCoreDate means no usable date, so the raw
                        // core string is shown and no expiry warning is given. Otherwise a license
                        // with under 30 days left shows a warning; ts.Days truncates, so 29.9 days
                        // is reported as 29.
                        if (validUntil != DateTime.MinValue)
                        {
                            TimeSpan ts = validUntil - DateTime.Now;
                            if (ts < TimeSpan.FromDays(30))
                            {
                                SumoMessageBox.Show(LanguageSupport.Instance().Translate("@TR_LICENSE_ABOUTTOEXPIRE", ts.Days + ""),
                                                    LanguageSupport.Instance().Translate("@TR_LICENSE_WARNING"),
                                                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }

                        if (validUntil == DateTime.MinValue)
                        {
                            _welcome.SetLicenseInfo("Your license is valid until:\n\n" + sumoLicExpNormal);
                        }
                        else
                        {
                            _welcome.SetLicenseInfo("Your license is valid until:\n\n" +
                                                    validUntil.ToShortDateString());
                        }
                    }

                    // Viewer mode disables the editing tabs; FixTabControl then hides their
                    // buttons because their visibility depends on Enabled.
                    _viewer = result == LicenseResult.Viewer;
                    tp_drawingboard.Enabled = tp_modelsetup.Enabled = tp_plantwide.Enabled = !_viewer;
                    FixTabControl();
                    tc.Refresh();
                    SetupAutosave();
                    break;
            }

            
        }

        /// <summary>
        /// Also reached through Ctrl+Home in MainForm_KeyUp.
        /// </summary>
        private void mi_zoomToPlant_Click(object sender, EventArgs e)
        {
            _basicDrawingBoard.ZoomToPlantView();
        }

        private void mi_findUnitOrPipe_Click(object sender, EventArgs e)
        {
            _basicDrawingBoard.ActivateSearchField();
        }

        private void mi_notes_Click(object sender, EventArgs e)
        {
            form_notes.Show();
        }

        /// <summary>
        /// Flips the global connection-circle setting and sets the check mark to the new value in
        /// one assignment.
        /// </summary>
        private void mi_connectionCircles_Click(object sender, EventArgs e)
        {
            mi_connectionCircles.Checked = SumoSettings.WorkingTableSettings.ShowConnCircles =
                !SumoSettings.WorkingTableSettings.ShowConnCircles;
            Refresh();
        }

        /// <summary>
        /// Fires every 60 seconds while the form runs.
        /// </summary>
        private void tm_heartbeat_Tick(object sender, EventArgs e)
        {
            SumoHeartbeat.Heartbeat();
        }

        /// <summary>
        /// Keeps a copy of the status-strip text in a regular, hidden Label.
        /// </summary>
        private void lb_status_TextChanged(object sender, EventArgs e)
        {
            lb_statusCopy.Text = lb_status.Text;
        }
    }
}
