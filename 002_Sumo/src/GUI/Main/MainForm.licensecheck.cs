/*
 * Finishes startup once the form is first shown and checks the license. The first Shown event
 * hides the form and opens the splash screen. MainForm_OldShown, called at the end of SplashInit,
 * hooks the closing handler, closes the splash, checks the license and, after a 100 ms one-shot
 * timer, runs either the test plugin or the project named on the command line. handleLicense
 * attaches or withholds the save handlers and sets viewer or demo restrictions. The autosave
 * handlers save a modified project in the background, keep only a bounded number of autosave
 * files, and retry once a running simulation has finished.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Sumo.Engine;
using Sumo.GUI.Basic.Panels;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Logic.SystemCodes;
using Sumo.Logic.SystemCodes.Commands;
using Sumo.Plugins;
using Sumo.Plugins.Interfaces;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Examples;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Sumo.Support.Undomanager;
using Sumo.SumoExport;

namespace Sumo.GUI.Main
{
    partial class MainForm
    {
        #region License Handling

        #region Event Handlers


        /// <summary>
        /// Only the first Shown event, while _splash is still null, does anything: the form is
        /// hidden and the splash screen is shown with a reference back to this form.
        /// MainForm_OldShown detaches this handler.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {

            if (_splash == null)
            {
                this.Visible = false;
                _splash = new SplashScreen();
                _splash.MainForm = this;
                _splash.Show();
                return;
            }

        }

        /// <summary>
        /// FormClosing is attached only here, so closing the window before this point runs no save
        /// prompt or project teardown.
        /// </summary>
        public void MainForm_OldShown()
        {
            FormClosing += MainForm_FormClosing;
            Shown -= MainForm_Shown;

            _splash.Close();

            // A Close result from the license check quits the application right away.
            if (!handleLicense())
            {
                Close();
                return;
            }

            // In test mode the testing plugin runs on the timer tick instead of opening a project.
            if (GlobalSumo.CommandLineArguments.TriggerTest)
            {
                _loadtimer.Interval = 100;
                _loadtimer.Tick += _loadtimer_Tick;
                _loadtimer.Start();
            }
            else
            {
                if (!string.IsNullOrEmpty(GlobalSumo.CommandLineArguments.OpenProject))
                {
                    // "-new" is the argument mi_newProject_Click passes to a new window; it only
                    // selects the drawing tab at index 0.
                    if (GlobalSumo.CommandLineArguments.OpenProject == "-new")
                    {
                        tc_TabPageSelected(this, new DyTabPageSelectedEventArgs(new System.Drawing.Point(0, 0), 0, tc.SelectedTabIndex));
                        return;
                    }
                    if (!SumoFileHandler.Exists(GlobalSumo.CommandLineArguments.OpenProject))
                    {
                        SumoMessageBox.Show("Unable to open project: " + GlobalSumo.CommandLineArguments.OpenProject, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    else
                    {
                        // The project is opened on a 100 ms timer tick, so it loads on the UI
                        // thread after this method has returned.
                        _loadtimer.Interval = 100;
                        _loadtimer.Tick += _loadtimer_Tick;
                        _loadtimer.Start();
                    }
                }
            }

        }

        /// <summary>
        /// One-shot timer: it is stopped at once, and after its single action it is disposed and
        /// the field set to null.
        /// </summary>
        private void _loadtimer_Tick(object sender, EventArgs e)
        {
            _loadtimer.Stop();

            if (GlobalSumo.CommandLineArguments.TriggerTest)
            {
                PluginList.Testing.Execute();
            }
            else
            {
                openProject(GlobalSumo.CommandLineArguments.OpenProject);
            }

            _loadtimer.Dispose();
            _loadtimer = null;
        }

        /// <summary>
        /// Returns false only when the user closes the license window. A core that fails to load
        /// still returns true, but opening, saving and TSV export are disabled and rebuilds are
        /// blocked.
        /// </summary>
        private bool handleLicense()
        {
            if (!_engine.Core.CoreLoaded)
            {
                SumoMessageBox.Show("Sumo failed to load the core. This means you won't be able to load or save projects and you won't be able to simulate.\nPlease contact support@vendor.example.");
                _nocompile_forced = true;
                _welcome.SetLicenseInfo("Failed to load Core");
                mi_save.Click -= mi_save_Click;
                mi_saveAs.Click -= mi_saveAs_Click;
                mi_saveasemail.Click -= mi_saveasemail_Click;
                mi_openProject.Click -= mi_openProject_Click;
                mi_exportTSV.Click -= mi_exportTSV_Click;
                SetSaveEnabled(false);
                mi_openProject.Enabled = false;
                mi_exportTSV.Enabled = false;
                return true;
            }

            // Registry.GetValue returns null when the key is missing, which takes the no-license
            // branch below.
            string prevpath = (string)Microsoft.Win32.Registry.GetValue(_settings.RegistryPrefixHKCU + "PATHS", "License", null);
            _welcome.SetLicenseInfo("Checking license...");
            // The machine code is shown in the hidden text box and passed to the license window
            // and to a later license extension.
            string machine_code = _engine.Core.CSumo_License_Machine_Identification_Code();
            tb_machinecode.Text = machine_code;
            // Close is the starting value, so any path that does not assign a result ends the
            // application.
            LicenseResult result = LicenseResult.Close;
            if (string.IsNullOrEmpty(prevpath))
            {
                result = NoLicenseWindow.Show("@TR_LICENSE_NOLICENSE", machine_code, _engine.Core,
                    _settings.RegistryPrefixHKCU, false);
            }
            else
            {
                if (!SumoFileHandler.Exists(prevpath))
                {
                    result = NoLicenseWindow.Show("@TR_LICENSE_NOFILE", machine_code, _engine.Core,
                        _settings.RegistryPrefixHKCU, false);
                }
                else
                {
                    // A stored path that points to an existing file is checked quietly; only a
                    // failure opens the window, with the core's error code appended to the
                    // translation key.
                    result = NoLicenseWindow.CheckLicense(_engine.Core, _settings.RegistryPrefixHKCU, prevpath);
                    if (result == LicenseResult.Close)
                    {
                        var dllerrorcode = _engine.Core.CSumo_License_Get_ErrorCode();

                        result = NoLicenseWindow.Show("@TR_LICENSE_NOTVALID" + dllerrorcode, machine_code, _engine.Core,
                            _settings.RegistryPrefixHKCU, false);
                    }
                }
            }

            switch (result)
            {
                case LicenseResult.Close:
                    return false;
                // Unlike the extend handler, there is no demo check here, because this runs once
                // at startup before any handler is attached.
                case LicenseResult.Full:
                case LicenseResult.Viewer:
                    _demo = false;
                    mi_save.Click += mi_save_Click;
                    mi_saveAs.Click += mi_saveAs_Click;
                    mi_saveasemail.Click += mi_saveasemail_Click;
                    mi_exportTSV.Click += mi_exportTSV_Click;
                    tm_autosave.Tick += tm_autosave_Tick;
                    string sumoLicExpNormal = _engine.Core.CSumo_License_Get_EndDate();
                    DateTime validUntil = SumoConverter.FromCoreDate(sumoLicExpNormal);
                    string licType = _engine.Core.CSumo_License_Get_LicenseType();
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

                    _viewer = result == LicenseResult.Viewer;
                    tp_drawingboard.Enabled = tp_modelsetup.Enabled = tp_plantwide.Enabled = !_viewer;
                    FixTabControl();
                    tc.Refresh();
                    SetupAutosave();
                    break;
                // Demo mode shows the demo end date and disables the save items, the report
                // buttons and TSV export; the save handlers are never attached.
                case LicenseResult.Demo:
                    string demoexp = _engine.Core.CSumo_License_Get_EndDate();
                    DateTime val = SumoConverter.FromCoreDate(demoexp);
                    _welcome.SetLicenseInfo("DEMO\nValid until:\n\n" + val.ToShortDateString());
                    SetSaveEnabled(false);
                    sim.bt_dreport.Enabled = sim.bt_sreport.Enabled = false;
                    mi_save.Enabled = false;
                    mi_saveAs.Enabled = false;
                    mi_saveasemail.Enabled = false;
                    mi_exportTSV.Enabled = false;
                    _demo = true;
                    break;
            }

            // Runs the base page's resize handler once the license text has been set.
            tp_base_Resize(this, EventArgs.Empty);
            return true;
        }

        #region Autosave
        /// <summary>
        /// If an autosave was skipped during the run, the timer restarts with a 1 ms interval so it
        /// fires almost at once. tm_autosave_Tick then sees the interval of at most 1 and restores
        /// the configured one. Invoke is used because the timer must be touched on the UI thread.
        /// </summary>
        private void _engine_SimulationFinished(object sender, EventArgs e)
        {
            #region _engine_SimulationFinished - restart autosave, if autosave missed because of simulation - causing calls alot
            if (_autosavemissed)
            {
                SumoLogger.LogInfo(LogCategory.GUI_OPERATION, "Simulation finished, restarting autosave");
                if (INIManager.Instance.GetBoolean("AutoSave_On"))
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        tm_autosave.Stop();
                        tm_autosave.Interval = 1;
                        tm_autosave.Start();
                    }));

                }
            }
            #endregion
        }
        /// <summary>
        /// Set when a tick finds the engine running; cleared after the next successful autosave.
        /// </summary>
        private bool _autosavemissed;

        /// <summary>
        /// Checks run in this order: restore the real interval after a quick retry, give up if
        /// autosave is off, skip an unmodified project, note a miss while simulating, and skip
        /// while any save is running.
        /// </summary>
        private void tm_autosave_Tick(object sender, EventArgs e)
        {

            if (tm_autosave.Interval <= 1)
            {
                SetupAutosave();
            }
            if (!INIManager.Instance.GetBoolean("AutoSave_On"))
            {
                return;
            }
            if (!_currentProject.IsProjectModified)
            {
                SumoLogger.LogInfo(LogCategory.GUI_OPERATION, "Autosaved skipped because project is saved");
                return;
            }
            if (_engine.IsRunning)
            {
                SumoLogger.LogInfo(LogCategory.GUI_OPERATION, "Autosaved missed because simulation is running");
                _autosavemissed = true;
                return;
            }
            if (_savestate == SaveState.None)
            {
                SumoLogger.LogDebug(LogCategory.GUI_OPERATION, "Autosaving");
                try
                {
                    // The state stays AutoSave after this method returns;
                    // _currentProject_SaveFinished resets it when the factory reports the result.
                    _savestate = SaveState.AutoSave;
                    // Each autosave gets a fresh data directory. The project's plantwide.xlsx and
                    // each plugin's data are copied into it, and it is deleted again once the save
                    // finishes.
                    _currentProject.AutoSaveProjectDataPath = GlobalSumo.GenerateProjectDataDirectory();
                    _autosavedir = _currentProject.AutoSaveProjectDataPath;
                    _projectFactory.CreateFolderStructure(_currentProject.AutoSaveProjectDataPath);
                    SumoFileHandler.Copy(Path.Combine(_currentProject.ProjectDataPath, "plantwide.xlsx"), Path.Combine(_autosavedir, "plantwide.xlsx"), true);
                    foreach (ISumoPlugin plugin in PluginList.Plugins)
                    {
                        plugin.Save(_currentProject.AutoSaveProjectDataPath);
                    }
                    Directory.CreateDirectory(INIManager.Instance.Value("AutoSave_Directory"));
                    var asi = new AutoSaveInfo(_currentProject.Name);
                    // AutoSaveInfo supplies the file name and save type for this project's next
                    // autosave.
                    _projectFactory.SaveAs(_currentProject, asi.FileName, asi.SaveType, false, true);
                    _autosaves.AddLast(asi);
                    SumoLogger.LogInfo(LogCategory.GUI_OPERATION, "Autosave to " + asi.FileName);
                    // Delete obsollete
                    while (_autosaves.Count > INIManager.Instance.GetInteger("AutoSave_Count"))
                    {
                        _autosaves.First.Value.Delete();
                        _autosaves.RemoveFirst();
                    }
                    _autosavemissed = false;
                }
                catch (Exception ex)
                {
                    // A failure resets the save state so later saves are not blocked, and it is
                    // reported as a warning.
                    _savestate = SaveState.None;
                    SumoLogger.LogException(ex);
                    SumoMessageBox.Show(LanguageSupport.Instance().Translate("@ERROR_AUTOSAVE_FAILED", ex.Message),
                        LanguageSupport.Instance().Translate("@ERROR_GUI_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

            }
            else
            {
                SumoLogger.LogDebug(LogCategory.GUI_OPERATION, "Autosave skipped because we're saving already");
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
