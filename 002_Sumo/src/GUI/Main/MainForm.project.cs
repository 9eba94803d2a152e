/*
 * Handles the file commands: new, open, save, save as, email save, crash save, TSV export, close
 * and quit. Opening runs thread_loadProject on a BackgroundWorker, with every UI change passed
 * through Invoke and _loadingFile blocking other loads and several timers until it ends. Saves set
 * _savestate, and _currentProject_SaveFinished clears it. handleCloseProject guards every project
 * replacement: it asks to save, aborts the build, stops or unloads the engine, clears the factory,
 * and can create a new blank project. The current project is held in a static field so code
 * outside the form can read it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Sumo.Engine;
using Sumo.GUI.Basic.Panels;
using Sumo.GUI.Panels.ModelConfiguration;
using Sumo.GUI.Panels.OutputConfiguration;
using Sumo.GUI.Panels.PlantConfiguration;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Logic.SystemCodes;
using Sumo.Logic.SystemCodes.Commands;
using Sumo.Plugins;
using Sumo.Plugins.Interfaces;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Sumo.Support.Undomanager;
using Microsoft.Win32.SafeHandles;
using Sumo.Support.Conversion;
using Ionic.Zlib;
using System.Threading;
using System.ComponentModel;

namespace Sumo.GUI.Main
{
    partial class MainForm
    {
        #region Fields
        /// <summary>
        /// Created in SplashInit from the shared environment; all projects are created, opened and
        /// saved through it.
        /// </summary>
        private BasicProjectFactory _projectFactory;
        /// <summary>
        /// Set by FormClosing and ForceSaveAndCrash. It lets handleCloseProject force-quit a
        /// running engine and makes SaveFinished only close the wait dialog.
        /// </summary>
        private bool _quiting;

        /// <summary>
        /// Incremented after each background load.
        /// </summary>
        private int _lcount;
        /// <summary>
        /// True from openProject until thread_loadProject ends. Meanwhile new loads return at once,
        /// the activation MD5 check and the plantwide checker are skipped, and undo reactions do
        /// not re-evaluate units.
        /// </summary>
        private bool _loadingFile;

        /// <summary>
        /// Static, so the read-only CurrentProject property can serve code that has no reference to
        /// the form.
        /// </summary>
        private static BasicProject _currentProject;
        #endregion

        #region For Extenders
        public static BasicProject CurrentProject
        {
            get { return _currentProject; }
        }
        #endregion
        #region Loading form hack
        /// <summary>
        /// Shows load progress for the project handed to it in openProject.
        /// </summary>
        private LoadingForm lfm = new LoadingForm();
        /// <summary>
        /// Last write time of the file being opened; autosaves newer than this are offered in its
        /// place.
        /// </summary>
        private DateTime _loadedProjectStamp = DateTime.Now;
        #endregion
        #region File Menu Item

        #region Open New Project
        /// <summary>
        /// A session that is still untouched (no units, unmodified, nothing loaded yet) only
        /// switches to the drawing tab. With OpenProjectInNewWindow on, a new process is started
        /// with "-new"; otherwise the current project is closed, a blank one created, and the
        /// drawing tab selected.
        /// </summary>
        private void mi_newProject_Click(object sender, EventArgs e)
        {
            if (_table.Units.Count == 0 && !_currentProject.IsProjectModified && !_loaded)
            {
                tc_TabPageSelected(this, new DyTabPageSelectedEventArgs(new Point(0, 0), 0, tc.SelectedTabIndex));
                return;
            }
            if (INIManager.Instance.GetBoolean("OpenProjectInNewWindow"))
            {
                Process.Start(new ProcessStartInfo() { FileName = Application.ExecutablePath, Arguments = "-new" });
                return;
            }
            handleCloseProject();
            tc_TabPageSelected(this, new DyTabPageSelectedEventArgs(new Point(0, 0), 0, tc.SelectedTabIndex));
        }
        #endregion

        #region Open Project
        /// <summary>
        /// The chosen file goes through LoadNewProject, which may open it in a new window or first
        /// close the current project.
        /// </summary>
        private void mi_openProject_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();

            ofd.Filter = "Sumo files (*.sumo)|*.*sumo";

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                LoadNewProject(this, new StringEventArgs(ofd.FileName));
            }
        }

        /// <summary>
        /// Checks the path, then sets _loadingFile before any state changes, so a second call
        /// returns early. A placeholder project is created for the progress form, and the load
        /// itself runs on a background thread.
        /// </summary>
        private void openProject(string path)
        {
            if (_loadingFile)
                return;
            if (string.IsNullOrEmpty(path))
            {
                SumoMessageBox.Show("File path can not be empty", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (!SumoFileHandler.Exists(path))
            {
                SumoMessageBox.Show("File does not exists", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            _loadingFile = true;
            FileInfo fi = new FileInfo(path);
            _loadedProjectStamp = fi.LastWriteTime;
            SumoLogger.LogInfo(LogCategory.PROJECT, string.Format("Opening project ... ({0})", path));
            _basicDrawingBoard.Reset();
            _currentProject = _projectFactory.CreateProjectForLoading();
            _currentProject.SaveFinished += _currentProject_SaveFinished;
            lfm.ShowLoadingProject(_currentProject);

            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += bw_DoWork;
            bw.RunWorkerAsync(path);
            // The path moves to the front of the recent list as soon as loading starts, before the
            // load has succeeded.
            SavedProject(path);
        }

        /// <summary>
        /// Thread pool threads can be reused and a thread's Name can be set only once, so it is set
        /// only while still null.
        /// </summary>
        void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "BackgroundWorker Thread";
            thread_loadProject((string)e.Argument);
            _lcount++;
        }

        /// <summary>
        /// Runs on the background worker and does every UI change through Invoke. _loadingFile
        /// stays true until the end, and the board does not repaint until loading finishes.
        /// Progress steps are reported as 49, 50, 51, 92 and 94.
        /// </summary>
        private void thread_loadProject(string path)
        {
            try
            {
                _basicDrawingBoard.DoNotRefresh = true;
                _loaded = true;
                // Autosaves listed for the previous project do not belong to the one being opened.
                _autosaves.Clear();
                Reinitialize();
                // The factory fills the placeholder project created in openProject; a null result
                // aborts the load and resets both flags.
                _currentProject = _projectFactory.Open(path, _currentProject);
                if (_currentProject == null)
                {
                    SumoMessageBox.Show("Unable to open file:\n\n" + path, "Fatal Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    _basicDrawingBoard.DoNotRefresh = false;
                    _loadingFile = false;
                    return;
                }
                this.Invoke(new MethodInvoker(() => setProjectNameInTitle(_currentProject.Name)));
                _currentProject.Ev_LoadingEvent("Setting Tabs", 49);
                _table = _currentProject.PlantSetup.Plant;
                this.Invoke(new MethodInvoker(() =>
                {
                    mi_showProcUnitnames.Checked = SumoSettings.WorkingTableSettings.ShowProcUnitNames;
                    mi_pipenames.Checked = SumoSettings.WorkingTableSettings.ShowPipeNames;

                    setProjectToTabs(_currentProject);
                }));

                _firstSave = false;
                _currentProject.Ev_LoadingEvent("Setting Charts", 50);

                this.Invoke(new MethodInvoker(() =>
                {
                    // Saved output charts are added to the monitor, then the simulate panel
                    // receives the same chart tab set.
                    foreach (var chart in _currentProject.CurrentScenario.ResultsData.Outputs)
                    {
                        monitor.AddChart(chart);
                    }
                    sim.SetCharts(monitor.GetChartTabs());
                }));

                // A project saved under a different system code gets an info entry and takes the
                // current hash.
                if (_currentProject.SystemCodeMD5Check != _systemcode.MD5Check)
                {
                    _currentProject.SystemCodeMD5Check = _systemcode.MD5Check;
                    _currentProject.ErrorManager.AddError(BasicErrorTypes.Info, LanguageSupport.Instance().Translate("@PROJECTISSUES_SYSTEMCODE_CHANGED"), LanguageSupport.Instance().Translate("@PROJECTISSUES_SYSTEMCODE_CHANGED_SUGGESTION"), 110);
                }
                // A known old template file is deleted here, so the missing-file branch below
                // replaces it with the current template and marks the plant modified.
                HackToChangeOldPlantWideTemplate(_currentProject.GetPlantWideCodeFilePath());
                if (!SumoFileHandler.Exists(_currentProject.GetPlantWideCodeFilePath()))
                {
                    string plantwidetemplate = _settings.GetClassTemplateFilePath();
                    if (SumoFileHandler.Exists(plantwidetemplate))
                    {
                        _currentProject.SetPlantWideCodeFile(plantwidetemplate);
                    }
                    _currentProject.IsPlantModified = true;
                }
                // A plantwide file edited outside the program since the last save is detected by
                // hash; the plant is marked modified so a rebuild follows.
                string md5 = DConv.MD5ofFile(_currentProject.GetPlantWideCodeFilePath());
                if (md5 != _currentProject.PlantwideMD5)
                {
                    _currentProject.PlantwideMD5 = md5;
                    _currentProject.IsPlantModified = true;
                    _currentProject.ErrorManager.AddError(BasicErrorTypes.Info, LanguageSupport.Instance().Translate("@PROJECTISSUES_PLANTWIDECODE_CHANGED"), "", 10);
                }

                if (!SumoSettings.GUISettings.PullExamples)
                {
                    // An existing model DLL is deleted when the load reported errors or the plant
                    // loaded as incompatible, which forces a rebuild. It is loaded only when
                    // neither applies and the plant is unmodified; otherwise the status bar shows
                    // no model loaded.
                    if (SumoFileHandler.Exists(_currentProject.ModelDllPath))
                    {
                        UndoManager.Instance.Clear();
                        if (_currentProject.ErrorManager.ErrorsList.Count > 0)
                        {
                            _firstbuild = false;
                            this.Invoke(new MethodInvoker(() => SumoFileHandler.Delete(_currentProject.ModelDllPath)));
                        }
                        else if (!_currentProject.PlantSetup.Plant.IncompatibleLoad)
                        {
                            _firstbuild = false;
                            if (!_currentProject.IsPlantModified)
                            {
                                _currentProject.Ev_LoadingEvent("Loading Model DLL", 51);
                                if (SumoFileHandler.Exists(_currentProject.GetSystemStatesPath()))
                                {
                                    // With a saved system state, the engine's load script is
                                    // skipped once, and on the registered core response the state
                                    // is loaded and the plant's initialize commands are sent to
                                    // the core again.
                                    _engine.SkipLoadScriptOnce = true;
                                    _engine.AddResponse("530004", () =>
                                        {
                                            _engine.LoadSystemState(_currentProject.GetSystemStatesPath());
                                            SumoLogger.LogDebug(LogCategory.ENGINE, "Systemstate loaded, sending commands again");
                                            foreach (string s in _table.GetInputCommandsForCore(_engine.Core, SCSType.Initialize))
                                            {
                                                _engine.Core.CSumo_Command_Send(s);
                                            }
                                            SumoLogger.LogDebug(LogCategory.ENGINE, "Commands sent");
                                        });

                                }
                                _engine.LoadModel(_currentProject.ModelDllPath, _currentProject.PlantSetup.Plant);
                            }
                            else
                            {
                                this.Invoke(new MethodInvoker(() => _statusMgr.OnModelUnloaded(this, EventArgs.Empty)));
                            }

                        }
                        else
                        {
                            this.Invoke(new MethodInvoker(() => SumoFileHandler.Delete(_currentProject.ModelDllPath)));
                        }
                    }
                }
                UndoManager.Instance.Clear();
                if (!SumoSettings.GUISettings.PullExamples)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        // Load errors open the info panel and set _firstSave so the next save asks
                        // for a file name; _firstbuild is set so the first build keeps the loaded
                        // charts.
                        if (_currentProject.ErrorManager.ErrorsList.Count > 0)
                        {
                            _firstbuild = true;
                            _currentProject.Ev_LoadingEvent("Populate error board", 92);
                            _errorpanel.PopulateProjectInfo(_currentProject);
                            _errorpanel.Show();
                            _firstSave = true;
                        }
                        else
                        {
                            SumoLogger.LogInfo(LogCategory.PROJECT, "Project opened successfully!");
                        }
                        // The Red number bug
                        if (msetup.AdvancedMOP.Table.Selected == msetup.AdvancedMOP)
                        {
                            // Setting the label color to Transparent and then back forces the
                            // selected option's label to be redrawn in the selection color.
                            msetup.AdvancedMOP.Label.ForeColor = Color.Transparent;
                            msetup.AdvancedMOP.Label.ForeColor = SumoSettings.GUISettings.SelectedColor;
                        }
                    }));
                }
                foreach (ISumoPlugin plugin in PluginList.Plugins)
                {
                    plugin.Load(_currentProject.ProjectDataPath);
                }

                // Every .dat file in the project data directory is deleted; a failure is logged
                // and loading continues.
                DateTime neweststate = DateTime.MinValue;
                try
                {
                    DirectoryInfo di = new DirectoryInfo(_currentProject.ProjectDataPath);
                    foreach (FileInfo fileInfo in di.GetFiles("*.dat"))
                    {
                        SumoFileHandler.Delete(fileInfo.FullName);
                    }
                }
                catch (Exception ex)
                {
                    SumoLogger.LogException(ex);
                }

                if (_viewer)
                {
                    if (_currentProject.ErrorManager.ErrorsList.Count > 0)
                    {
                        SumoMessageBox.Show(
                            LanguageSupport.Instance().Translate("@ERROR_VIEWER_REBUILD"),
                           "SUMO", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                if (!SumoSettings.GUISettings.PullExamples)
                {

                    AutoSaveInfo newestasi = null;
                    foreach (var asi in AutoSaveInfo.RestoreInfosFromDirectory(_currentProject.Name))
                    {
                        SumoLogger.LogDebug(LogCategory.GUI_OPERATION, "Found autosave: {0}", asi.FileName);
                        if (asi.TimeStamp > neweststate)
                        {
                            neweststate = asi.TimeStamp;
                            newestasi = asi;
                        }
                    }
                    // The newest autosave for this project name is found by timestamp; it is
                    // offered only when it is newer than the opened file.
                    _currentProject.IsProjectModified = false;
                    setProjectNameInTitle(_currentProject.Name);
                    _currentProject.Ev_LoadingEvent("Load finished", 94);
                    if (neweststate > _loadedProjectStamp)
                    {
                        DialogResult dres = DialogResult.No;
                        this.Invoke(new MethodInvoker(() => dres = SumoMessageBox.Show(
                        LanguageSupport.Instance().Translate("@TR_GUI_LABEL_NEWERAUTOSAVE", newestasi.FileName),
                        LanguageSupport.Instance().Translate("@TR_GUI_INFO_TITLE"),
                        MessageBoxButtons.YesNo, MessageBoxIcon.Information)));
                        if (dres == DialogResult.Yes)
                        {
                            // _loadingFile is cleared before openProject is called for the
                            // autosave, because openProject returns at once while it is set.
                            _loadingFile = false;
                            SumoLogger.LogInfo(LogCategory.GUI_OPERATION, "User choose to load autosave");
                            this.Invoke(new MethodInvoker(() =>
                            {
                                if (handleCloseProject(false))
                                {
                                    openProject(newestasi.FileName);
                                }
                            }));
                            return;
                        }
                    }
                }
                else
                    _currentProject.Ev_LoadingEvent("Load finished", 94);

                this.Invoke(new MethodInvoker(() =>
                {
                    // The view fits the whole plant but is capped at zoom 1 around the board's
                    // centre, then the board may repaint again and the stored label mode is
                    // applied.
                    _basicDrawingBoard.ZoomToPlantView();
                    if (_basicDrawingBoard.PlantView.Zoom > 1)
                    {
                        var wc = _basicDrawingBoard.PlantView.TableCoords(
                            _basicDrawingBoard.Width * 0.5f, _basicDrawingBoard.Height * 0.5f);
                        _basicDrawingBoard.PlantView.ZoomAt(wc.X, wc.Y, 1f);
                    }
                    _basicDrawingBoard.DoNotRefresh = false;
                    _basicDrawingBoard.ForceBoundaryFix();
                    if (SumoSettings.WorkingTableSettings.UnitLabelVisible)
                    {
                        mi_switchtoGUInames_Click(this, EventArgs.Empty);

                    }
                    else
                    {
                        mi_switchtoSUMOnames_Click(this, EventArgs.Empty);
                    }
                }));
                // Protection is checked only when the stored password hash differs from a fixed
                // string; a successful check disables the protected tabs, and a failed one throws
                // so the catch below abandons the load.
                if (_currentProject.ProjectProtection.PasswordMD5 != "abcdefghijklmno")
                {
                    if (_currentProject.ProjectProtection.Check(_table))
                    {
                        this.Invoke(new MethodInvoker(() =>
                        {
                            tp_drawingboard.Enabled = !_currentProject.ProjectProtection.Configure;
                            tp_modelsetup.Enabled = !_currentProject.ProjectProtection.ModelSetup;
                            tp_plantwide.Enabled = !_currentProject.ProjectProtection.PlantwideSetup;
                            tp_input.Enabled = tp_inputconstants.Enabled = !_currentProject.ProjectProtection.InputSetup;
                            tp_monitor.Enabled = !_currentProject.ProjectProtection.OutputSetup;
                            tc.ResetMap();
                        }));
                    }
                    else
                    {
                        throw new Exception("Damaged file");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure re-enables board repainting, reports the error, resets the table
                // with NewDocument and clears _loadingFile.
                _basicDrawingBoard.DoNotRefresh = false;
                SumoLogger.LogException(ex);
                SumoMessageBox.Show("Unable to open project:\n\n" + ex.Message, "Fatal Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _table.NewDocument(_currentProject);
                _loadingFile = false;
                return;
            }
            _loadingFile = false;

        }

        /// <summary>
        /// Deletes the plantwide file only when both its MD5 and its length of 14066 bytes match
        /// one known file; any other file is left alone.
        /// </summary>
        private void HackToChangeOldPlantWideTemplate(string filename)
        {
            if (!SumoFileHandler.Exists(filename)) { return; }

            string md5 = DConv.MD5ofFile(filename);
            long fl = new FileInfo(filename).Length;

            if (md5 == "77d8a3b2b5a65249685545112efb844f"
                && fl == 14066)
            {
                SumoFileHandler.Delete(filename);
            }
        }
        #endregion

        #region Save and SaveAs
        /// <summary>
        /// Starts a save only when no other save is running; the save items are turned off until
        /// SaveFinished turns them on again.
        /// </summary>
        internal void mi_save_Click(object sender, EventArgs e)
        {
            if (_savestate == SaveState.None)
            {
                SetSaveEnabled(false);
                save(false, false);
            }
            else
            {
                SumoMessageBox.Show("Save is in progress");
            }
        }
        /// <summary>
        /// Sets the save state before anything else. A project that has never been saved goes to
        /// saveAs instead, with the state reset because saveAs sets its own.
        /// </summary>
        private bool save(bool forClosure, bool autosave)
        {
            SumoLogger.LogDebug(LogCategory.GUI_OPERATION, "Save As");
            _savestate = autosave ? SaveState.AutoSave : SaveState.Save;
            try
            {
                if (_currentProject != null)
                {
                    if (_firstSave)
                    {
                        _savestate = SaveState.None;
                        return saveAs(forClosure, SaveType.Normal);
                    }
                    // Plugins write their data into the project folder before the factory packs
                    // the project.
                    foreach (ISumoPlugin plugin in PluginList.Plugins)
                    {
                        plugin.Save(_currentProject.ProjectDataPath);
                    }
                    _projectFactory.Save(_currentProject, SaveType.Normal, forClosure, autosave);
                    SavedProject(_currentProject.SumoFilePath);
                    // An autosave leaves the modified flag alone, so the user is still asked to
                    // save.
                    if (!autosave)
                    {
                        _currentProject.IsProjectModified = false;
                    }
                    setProjectNameInTitle(_currentProject.Name);

                    return true;
                }
                // Returns true with no current project; on success _savestate stays set until
                // SaveFinished.
                return true;
            }
            catch (Exception ex)
            {
                _savestate = SaveState.None;
                SumoLogger.LogException(ex);
                SumoMessageBox.Show("Unable to save project:\n\n" + ex.Message, "Fatal Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        public void ForceSaveAndCrash(Exception oex)
        {
            _quiting = true;
            _autosavedir = "";
            var isoom = oex is OutOfMemoryException;
            var keyfilename = isoom ? "OUTOFMEMORY" : "UNHANDLEDEXCEPTION";
            var headertext = isoom ? LanguageSupport.Instance().Translate("@ERROR_GUI_TITLE_OUTOFMEMORY") : LanguageSupport.Instance().Translate("@ERROR_GUI_TITLE");
            AutoSaveInfo asi = null;
            string logpath = "N/A";

            #region Autosave info constructor check

            // If even the autosave info cannot be built (for example with no current project), the
            // NOPATH message names the autosave folder and the log path, and the form closes.
            try
            {
                logpath = SumoLogger.FilePath;
                asi = new AutoSaveInfo(_currentProject.Name);
            }
            catch (Exception)
            {
                SumoMessageBox.Show(
                    LanguageSupport.Instance().Translate("@ERROR_" + keyfilename + "_NOPATH",
                    INIManager.Instance.Value("AutoSave_Directory"),
                    logpath
                    ),
                    headertext,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                Close();
                return;
            }

            #endregion

            try
            {
                foreach (ISumoPlugin plugin in PluginList.Plugins)
                {
                    // Each plugin is saved in its own try block, so one failing plugin does not
                    // stop the crash save.
                    try
                    {
                        plugin.Save(_currentProject.ProjectDataPath);
                    }
                    catch (Exception ex)
                    {
                        SumoLogger.LogException(ex);
                    }

                }
                _savestate = SaveState.CrashSave;
                _projectFactory.SaveAs(_currentProject, asi.FileName, asi.SaveType, true, false);
                // Clearing the modified flag before handleCloseProject keeps the save prompt from
                // appearing during the crash.
                _currentProject.IsProjectModified = false;
                handleCloseProject(false);
                SumoMessageBox.Show(
                    LanguageSupport.Instance().Translate("@ERROR_" + keyfilename, asi.FileName, logpath),
                    headertext,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            catch (Exception)
            {
                SumoMessageBox.Show(
                    LanguageSupport.Instance().Translate("@ERROR_" + keyfilename + "_NOSAVE", asi.FileName, logpath),
                    headertext,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            Close();
        }

        /// <summary>
        /// Shows the save dialog with the filter matching the requested type; FilterIndex is
        /// 1-based, so Debug is 2 and Email is 3.
        /// </summary>
        private bool saveAs(bool forClosure, SaveType defaultExt)
        {
            SumoLogger.LogDebug(LogCategory.GUI_OPERATION, "Save As");
            _savestate = SaveState.Save;
            SaveFileDialog SaveFileDialog = new SaveFileDialog();
            SaveFileDialog.Filter = "Sumo files (*.sumo)|*.sumo|Debug Sumo files (*.dsumo)|*.dsumo|Sumo files for email (*.msumo)|*.msumo";
            switch (defaultExt)
            {
                case SaveType.Debug:
                    SaveFileDialog.FilterIndex = 2;
                    break;
                case SaveType.Email:
                    SaveFileDialog.FilterIndex = 3;
                    break;
                default: // SaveType.Normal
                    SaveFileDialog.FilterIndex = 1;
                    break;
            }

            if (SaveFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    string oldname = _currentProject.Name;
                    var st = SaveType.Normal;
                    // The save type comes from the chosen extension, not from the selected filter,
                    // after lowercasing: "Plant.MSUMO" is saved as Email.
                    string target = SaveFileDialog.FileName.ToLowerInvariant();
                    if (target.EndsWith(".dsumo"))
                    {
                        st = SaveType.Debug;
                    }
                    else if (target.EndsWith(".msumo"))
                    {
                        st = SaveType.Email;
                    }
                    foreach (ISumoPlugin plugin in PluginList.Plugins)
                    {
                        plugin.Save(_currentProject.ProjectDataPath);
                    }
                    _projectFactory.SaveAs(_currentProject, SaveFileDialog.FileName, st, forClosure, false);
                    _firstSave = false;
                    // When the project name changed, the session's autosaves are renamed to match.
                    if (oldname != _currentProject.Name)
                    {
                        foreach (AutoSaveInfo asi in _autosaves)
                        {
                            asi.Rename(_currentProject.Name);
                        }
                    }
                    SavedProject(_currentProject.SumoFilePath);
                    _currentProject.IsProjectModified = false;
                    // While closing, the title is left alone because the project is about to be
                    // dropped.
                    if (!forClosure)
                    {
                        setProjectNameInTitle(_currentProject.Name);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    _savestate = SaveState.None;
                    mi_save.Enabled = true;
                    mi_saveAs.Enabled = true;
                    SumoLogger.LogException(ex);
                    SumoMessageBox.Show("Unable to save project:\n\n" + ex.Message, "Fatal Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            else
            {
                // A cancelled dialog ends the save state and turns the save items back on.
                _savestate = SaveState.None;
                SetSaveEnabled(true);
                return false;
            }
        }

        /// <summary>
        /// Marshals onto the UI thread when called from a save callback on another thread, then
        /// sets the three save menu items together.
        /// </summary>
        private void SetSaveEnabled(bool val)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => SetSaveEnabled(val)));
                return;
            }
            mi_saveAs.Enabled =
                mi_save.Enabled =
                mi_saveasemail.Enabled = true;
        }

        /// <summary>
        /// Save As and email-save use the same guard as mi_save_Click and differ only in the
        /// default filter.
        /// </summary>
        private void mi_saveAs_Click(object sender, EventArgs e)
        {
            if (_savestate == SaveState.None)
            {
                SetSaveEnabled(false);
                saveAs(false, SaveType.Normal);
            }
            else
            {
                SumoMessageBox.Show("Save is in progress");
            }
        }

        private void mi_saveasemail_Click(object sender, EventArgs e)
        {
            if (_savestate == SaveState.None)
            {
                SetSaveEnabled(false);
                saveAs(false, SaveType.Email);
            }
            else
            {
                SumoMessageBox.Show("Save is in progress");
            }
        }

        #endregion

        #region File CloseProject
        /// <summary>
        /// Closes the current project and creates a new blank one.
        /// </summary>
        private void mi_closeProject_Click(object sender, EventArgs e)
        {
            handleCloseProject();
        }

        #endregion


        #region Export

        /// <summary>
        /// Writes the current plant table as tab-separated text; errors are shown as plain message
        /// boxes.
        /// </summary>
        private void mi_exportTSV_Click(object sender, EventArgs e)
        {
            if (sfd_savetsv.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            try
            {
                _table.SaveToSV(sfd_savetsv.FileName, "\t");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        #endregion

        #region Quit
        /// <summary>
        /// Close goes through FormClosing with its save prompt before the application exits.
        /// </summary>
        private void mi_quit_Click(object sender, EventArgs e)
        {
            Close();
            Application.Exit();
        }

        #endregion

        #endregion
        #region setProjectNameInTitle
        /// <summary>
        /// Marshals to the UI thread; the title uses the unsaved or normal key depending on the
        /// modified flag, with "Unnamed" for an empty name.
        /// </summary>
        private void setProjectNameInTitle(string projectName)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => setProjectNameInTitle(projectName)));
                return;
            }
            if (_currentProject.IsProjectModified)
                Text = LanguageSupport.Instance().Translate("@TR_GUI_TITLE_UNSAVED",
                    String.IsNullOrEmpty(projectName) ? "Unnamed" : projectName);
            else
                Text = LanguageSupport.Instance().Translate("@TR_GUI_TITLE_NORMAL",
                    String.IsNullOrEmpty(projectName) ? "Unnamed" : projectName);
        }
        #endregion



        /// <summary>
        /// A false return tells the caller to stop, because the user cancelled or a save failed. If
        /// createNewOne is true, a new blank project is created at the end.
        /// </summary>
        private bool handleCloseProject(bool createNewOne = true)
        {
            // check for save
            if (_currentProject != null && _currentProject.IsProjectModified)
            {
                // With a running simulation, closing is refused unless the application is
                // quitting. When quitting, the force-quit dialog decides: Cancel keeps the
                // project, Yes saves first, and any other answer discards the changes.
                if (_engine.IsRunning)
                {
                    if (_quiting)
                    {
                        DialogResult dr = ForceQuitForm.Show(_engine);

                        if (dr == DialogResult.Cancel)
                            return false;

                        // A Yes continues to the teardown only when the save succeeds.
                        if (dr == DialogResult.Yes)
                        {
                            try
                            {
                                if (!save(true, false))
                                    return false;
                            }
                            catch (Exception ex)
                            {
                                SumoMessageBox.Show("Unable to save project:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return false;
                            }
                        }
                    }
                    else
                    {
                        SumoMessageBox.Show("Please pause/finish the simulation before you try to open a new project", "Simulation is running", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }
                }
                else
                {
                    // The prompt text changes when the project still has errors; No skips saving.
                    string text = "@TR_GUI_QUIT_SAVE";
                    if (_currentProject.ErrorManager.ErrorsList.Count > 0)
                    {
                        text = "@TR_GUI_QUIT_SAVE_ERRORS";
                    }
                    DialogResult d = SumoMessageBox.Show(LanguageSupport.Instance().Translate(text),
                LanguageSupport.Instance().Translate("@TR_GUI_QUIT_TITLE"), MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Warning);
                    // A Yes continues to the teardown only when the save succeeds.
                    if (DialogResult.Yes == d)
                    {
                        try
                        {
                            if (!save(true, false))
                                return false;
                        }
                        catch (Exception ex)
                        {
                            SumoMessageBox.Show("Unable to save project:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                    }
                    else if (DialogResult.Cancel == d)
                    {
                        return false;
                    }
                }
            }
            // From here the project is torn down: the charts count as hosted by the monitor again
            // and the next save asks for a file name.
            _chartsOnOutputSetup = true;
            _firstSave = true;
            _builder.Abort();
            if (_engine.IsRunning)
            {
                if (_quiting)
                {
                    _engine.Core.ForceQuit();
                }
                else
                {
                    SumoMessageBox.Show("Please pause/finish the simulation before you try to open a new project", "Simulation is running", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }
            }
            else
            {
                _engine.UnloadModel();
            }
            // The plantwide checker is started again only when a new default project is created.
            _plantwideChecker.Stop();
            if (_currentProject != null && _currentProject.PlantSetup != null && _currentProject.PlantSetup.Plant != null)
                _currentProject.PlantSetup.Plant.NewDocument(_currentProject);
            _projectFactory.Clear();
            if (_currentProject != null)
            {
                _currentProject.Close();
            }
            _currentProject = null;
            if (createNewOne)
            {
                createDefaultProject();
                _plantwideChecker.Start();
            }
            // Resetting the zoom bar to 0 sets the zoom factor back to 1.
            _zoombar.Value = 0;
            Refresh();
            return true;
        }
    }
}
