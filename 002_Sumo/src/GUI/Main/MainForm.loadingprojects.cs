/*
 * Creates the blank startup project and binds a project to every panel. createDefaultProject
 * builds "Unnamed_plant", reinitializes the panels for its table, applies the default model
 * options and then clears the undo history and the modified flags. Reinitialize hands the current
 * _table and _engine to every panel and plugin and may be called from the load thread.
 * setProjectToTabs makes a project current, taking its table and engine and moving the event
 * subscription to the new table. _currentProject_SaveFinished handles every save result and is the
 * place where _savestate goes back to None.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Ionic.Zlib;
using Sumo.Engine;
using Sumo.GUI.Basic.Panels;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Logic.SystemCodes;
using Sumo.Logic.SystemCodes.Commands;
using Sumo.Plugins;
using Sumo.Plugins.Interfaces;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Sumo.Support.Undomanager;
using Microsoft.Win32.SafeHandles;

namespace Sumo.GUI.Main
{
    partial class MainForm
    {
        #region Autosave
        /// <summary>
        /// Autosaves of the current session, oldest first; tm_autosave_Tick trims it, saveAs
        /// renames its entries, and each project load clears it.
        /// </summary>
        private LinkedList<AutoSaveInfo> _autosaves = new LinkedList<AutoSaveInfo>();
        /// <summary>
        /// Data directory of the latest autosave; it is deleted once that autosave finishes.
        /// </summary>
        private string _autosavedir = "";
        /// <summary>
        /// The timer starts only when the interval is positive and autosave is on. Otherwise it is
        /// left as it was, and each tick checks AutoSave_On again. The interval is in milliseconds.
        /// </summary>
        private void SetupAutosave()
        {
            int interval = INIManager.Instance.GetInteger("AutoSave_Interval");
            bool state = INIManager.Instance.GetBoolean("AutoSave_On");
            if (interval > 0 & state)
            {
                tm_autosave.Interval = interval;
                tm_autosave.Start();
            }
        }
        #endregion



        #region Brand New Project
        /// <summary>
        /// Every tab is enabled again first, which undoes any viewer or password-protection
        /// restrictions left by the previous project.
        /// </summary>
        private void createDefaultProject()
        {
            tp_drawingboard.Enabled = tp_modelsetup.Enabled = tp_plantwide.Enabled = tp_input.Enabled = tp_inputconstants.Enabled = tp_monitor.Enabled = true;
            tc.ResetMap();

            _currentProject = _projectFactory.Create("Unnamed_plant");
            _currentProject.SaveFinished += _currentProject_SaveFinished;
            _currentProject.SystemCodeMD5Check = _systemcode.MD5Check;
            _table = _currentProject.PlantSetup.Plant;
            // needinit is true only for the first default project, so the board's Init and event
            // subscriptions happen once per session.
            if (needinit)
            {
                _basicDrawingBoard.Init(_table);

                initBoardEvents(_table);
                needinit = false;
            }
            // A new project gets the plantwide class template when the template file exists.
            string plantwidetemplate = _settings.GetClassTemplateFilePath();
            if (SumoFileHandler.Exists(plantwidetemplate))
            {
                _currentProject.SetPlantWideCodeFile(plantwidetemplate);
            }
            Reinitialize();
            setProjectNameInTitle(_currentProject.Name);
            setProjectToTabs(_currentProject);
            // Each model option's default choice is run as a command so the project gets it, then
            // the undo history is cleared so those defaults cannot be undone.
            _systemcode.ModelOptions.Init(_currentProject);
            foreach (var temp in _systemcode.ModelOptions.List)
            {
                UndoManager.Instance.Execute(new ChangeModelOptionCommand(_currentProject, temp, temp.Selected));
            }
            UndoManager.Instance.Clear();
            // Cleared last, so a fresh blank project never asks to be saved.
            _currentProject.IsPlantModified = false;
            _currentProject.IsProjectModified = false;
            dboard.PanelSelected = false;
            msetup.PanelSelected = false;
            plantwide.PanelSelected = false;
            inputsetup.PanelSelected = false;
            inputconstants.PanelSelected = false;
            monitor.PanelSelected = false;
            sim.PanelSelected = false;
            tc.HideAllPages();
        }
        #endregion
        /// <summary>
        /// Called by the project when a factory save ends, possibly on another thread. While
        /// quitting, it only closes the wait dialog and resets the state, with no messages or
        /// retries.
        /// </summary>
        private void _currentProject_SaveFinished(object sender, SaveEventArgs e)
        {
            if (_quiting)
            {
                if (form_wff != null)
                {
                    form_wff.Quit();
                }
                _savestate = SaveState.None;
                return;
            }
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => _currentProject_SaveFinished(sender, e)));
                return;
            }
            // A failed manual save marks the project modified again, so the unsaved marker comes
            // back.
            if (!e.Succeed && _savestate == SaveState.Save)
            {
                _currentProject.IsProjectModified = true;
            }
            if (e.Succeed)
            {
                if (_savestate == SaveState.Save)
                {
                    TextBroadcaster.Broadcast(this, this, BroadCastType.StatusTemp,
                                              LanguageSupport.Instance().Translate("@TR_STATUS_SAVESUCCEED",
                                                                                   _currentProject.SumoFilePath));
                }
                else
                {
                    TextBroadcaster.Broadcast(this, this, BroadCastType.StatusTemp,
                                              LanguageSupport.Instance().Translate("@TR_STATUS_AUTOSAVESUCCEED",
                                                                                   _currentProject.AutoSaveFilePath));
                    // After a successful autosave, the autosave's data directory is deleted; an
                    // empty path is skipped.
                    try
                    {
                        if (!String.IsNullOrEmpty(_autosavedir))
                        {
                            SumoFileHandler.DeleteDirectory(_autosavedir, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        SumoLogger.LogException(ex);
                    }
                }
            }
            else
            {
                if (_savestate == SaveState.Save)
                {
                    // Retry sets e.Retry and returns before _savestate is reset, so the save stays
                    // in progress while the factory tries again.
                    if (SumoMessageBox.Show(
                        LanguageSupport.Instance().Translate("@ERROR_SAVE_MESSAGE"),
                        LanguageSupport.Instance().Translate("@ERROR_SAVE_TITLE"),
                        MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) == DialogResult.Retry)
                    {
                        e.Retry = true;
                        return;
                    }
                }
                else
                {
                    TextBroadcaster.Broadcast(this, this, BroadCastType.StatusTemp,
                                              LanguageSupport.Instance().Translate("@TR_STATUS_AUTOSAVEFAILED",
                                                                                   _currentProject.AutoSaveFilePath));
                    try
                    {
                        SumoFileHandler.DeleteDirectory(_autosavedir, true);
                    }
                    catch (Exception ex)
                    {
                        SumoLogger.LogException(ex);
                    }
                }
            }
            // Any other outcome ends the save here and turns the save items back on.
            _savestate = SaveState.None;
            SetSaveEnabled(true);

        }


        /// <summary>
        /// Invoked onto the UI thread because thread_loadProject calls it from the background
        /// worker. Every call after the first clears the panels before initializing them again.
        /// </summary>
        private void Reinitialize()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(Reinitialize));
                return;
            }
            if (_initialized)
            {
                dboard.ClearControl();
                msetup.ClearControl();
                inputsetup.ClearControl();
                inputconstants.ClearControl();
                sim.ClearControl();
                monitor.ClearControl();
            }
            // Plant-view events are disabled while the panels initialize and enabled again at the
            // end.
            _basicDrawingBoard.PlantView.DisableEvents = true;
            _initialized = true;
            // setProjectToTabs removes this handler from the old table before a new table is
            // bound.
            _table.GlobalModelChanged += _table_GlobalModelChanged;
            _systemcode.ModelOptions.Init(_currentProject);
            dboard.Init(_table);
            msetup.Init(_table, _engine, null);
            plantwide.Init(_table, _settings);
            inputsetup.Init(_table, _engine);
            inputconstants.Init(_table, _engine);

            sim.Init(_table, _engine);
            monitor.Init(_table, _settings, _engine);

            foreach (ISumoPlugin plugin in PluginList.Plugins)
            {
                plugin.Init(_currentProject);
            }

            _basicDrawingBoard.PlantView.DisableEvents = false;
        }

        /// <summary>
        /// Makes the given project current, takes its table and engine, and copies the name check
        /// marks back into the global settings.
        /// </summary>
        private void setProjectToTabs(BasicProject project)
        {
            _currentProject = project;
            if (_table != null)
            {
                _table.GlobalModelChanged -= _table_GlobalModelChanged;
            }
            _table = _currentProject.PlantSetup.Plant;
            _engine = _currentProject.Engine;
            SumoSettings.WorkingTableSettings.ShowPipeNames = mi_pipenames.Checked;
            SumoSettings.WorkingTableSettings.ShowProcUnitNames = mi_showProcUnitnames.Checked;
            SumoSettings.WorkingTableSettings.ShowConnCircles = _settings.GetDefaultShowConnectorCircles();


            if (_table != null)
            {
                if (_table.GlobalModel != null)
                    lb_model.Text = _table.GlobalModel.Name;
            }

            inputconstants.Project = project;
            msetup.Project = project;
            monitor.Project = project;
            sim.Project = project;
            plantwide.Project = project;

            if (_basicDrawingBoard != null && _basicDrawingBoard.PlantView != null)
            {
                _statusMgr.SetZoom(_basicDrawingBoard.PlantView.Zoom);
            }

            // Ends by selecting a tab through tc_TabPageSelected, which can start a rebuild: the
            // simulate tab (index 5) in viewer mode, otherwise the drawing tab (index 0).
            if (_viewer)
            {
                tc_TabPageSelected(this, new DyTabPageSelectedEventArgs(new Point(0, 0), 5, tc.SelectedTabIndex));
            }
            else
            {
                tc_TabPageSelected(this, new DyTabPageSelectedEventArgs(new Point(0, 0), 0, tc.SelectedTabIndex));
            }
        }
    }
}
