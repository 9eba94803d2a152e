/*
 * Holds the timers and event reactions set up during startup and loading. A one-second checker
 * disables saving when the plantwide code file disappears. Build events reset the chart tabs and
 * mark the project modified, and zoom changes on the plant view move the zoom bar. A global model
 * change becomes one grouped undoable command. After each model-changing command, every
 * automatically chosen process unit gets a prototype chosen again and every unit's validity is
 * re-checked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Sumo.GUI.Basic.Panels;
using Sumo.GUI.Charts;
using Sumo.GUI.Panels.ModelConfiguration;
using Sumo.GUI.Panels.PlantConfiguration;
using Sumo.GUI.Panels.WelcomeToSumo;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Logic.SystemCodes;
using Sumo.Logic.SystemCodes.Commands;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Sumo.Support.Examples;
using Sumo.Support.Logging;
using Sumo.Support.Undomanager;
using Sumo.SumoExport;

namespace Sumo.GUI.Main
{
    partial class MainForm
    {
        #region Autoloader
        /// <summary>
        /// One-shot timer set up in MainForm_OldShown and disposed after its first tick.
        /// </summary>
        private System.Windows.Forms.Timer _loadtimer = new System.Windows.Forms.Timer();
        #endregion

        #region Plantwide
        /// <summary>
        /// Interval of 1000 ms set in SplashInit; it is stopped when a project closes and started
        /// with each new default project.
        /// </summary>
        private readonly System.Windows.Forms.Timer _plantwideChecker = new System.Windows.Forms.Timer();

        #endregion

        /// <summary>
        /// While true, the start of a build keeps the chart tabs; thread_loadProject sets it to
        /// false when a model DLL exists and to true when the load found errors.
        /// </summary>
        private bool _firstbuild = true;

        /// <summary>
        /// When the project's plantwide code file is gone, saving and autosave are turned off, and
        /// the checker stops itself so the message appears only once.
        /// </summary>
        private void _plantwideChecker_Tick(object sender, EventArgs e)
        {
            if (_currentProject != null && !_loadingFile)
            {
                if (!SumoFileHandler.Exists(_currentProject.GetPlantWideCodeFilePath()))
                {
                    SumoLogger.LogError(LogCategory.PROJECT, "PLANTWIDE FILE LOST");
                    mi_save.Enabled = false;
                    mi_saveAs.Enabled = false;
                    mi_saveasemail.Enabled = false;
                    tm_autosave.Stop();
                    _plantwideChecker.Stop();
                    SumoMessageBox.Show("Plantwide file lost. Please send log to support@vendor.example. Saving is disabled to prevent the creation of unloadable .sumo SumoFileHandler.");
                }
            }
        }

        #region Build Events

        /// <summary>
        /// Chart tabs are reset at build start only while _firstbuild is false.
        /// </summary>
        private void _builder_BuildStarted(object sender, EventArgs e)
        {
            if (!_firstbuild)
            {
                foreach (Control tp in monitor.GetChartTabs().TabPages)
                {
                    ((OutputTab)tp).Reset();
                }
                _firstbuild = false;
            }
        }

        /// <summary>
        /// A finished build marks the project modified, so the title shows it as unsaved and
        /// autosave will save it.
        /// </summary>
        private void _builder_BuildFinished(object sender, BuildFinishedArgs e)
        {
            _currentProject.IsProjectModified = true;
        }
        #endregion
        #region Variable Setting Code
        /// <summary>
        /// Runs once, from the first createDefaultProject. Zoom changes update both the zoom bar
        /// and the status text, and a loaded model is passed on to the board.
        /// </summary>
        private void initBoardEvents(WorkingTable table)
        {
            _basicDrawingBoard.PlantView.ZoomChanged += _table_ZoomChanged;
            _basicDrawingBoard.PlantView.ZoomChanged += _statusMgr.OnZoomChanged;
            _statusMgr.SetZoom(_basicDrawingBoard.PlantView.Zoom);

            _basicDrawingBoard.Warning += _statusMgr.OnWarningText;

            _engine.ModelLoaded += _basicDrawingBoard.OnModelLoaded;
            _basicDrawingBoard.PlantModifyingBlink += _basicDrawingBoard_PlantModifyingBlink;
        }

        /// <summary>
        /// Moves the zoom bar to match a zoom change on the view, for example a factor of 4.5 moves
        /// it to 50. The guard stops the bar's ValueChanged from zooming the view again.
        /// </summary>
        private void _table_ZoomChanged(object sender, FloatEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => _table_ZoomChanged(sender, e)));
                return;
            }
            if (_nozoombackfeed)
                return;
            _nozoombackfeed = true;

            _zoombar.Value = ZoomFactorToZoomBar(e.Value);

            _nozoombackfeed = false;
        }

        private void _basicDrawingBoard_PlantModifyingBlink(object sender, EventArgs e)
        {
            tc.BlinkPage(tp_drawingboard);
        }

        /// <summary>
        /// Bundles the global model change and its matching option changes into one GroupCommand,
        /// so a single undo reverts all of them.
        /// </summary>
        private void msetup_ModelChanged(object sender, ModelChangedArgs e)
        {
            GroupCommand com = new GroupCommand();
            com.AddCommand(new GUI.Panels.ModelConfiguration.Commands.ChangeGlobalModelCommand(_currentProject, e.Table, e.OldModel, e.NewModel));
            // The advanced option row whose value equals "model " plus the new model's name,
            // compared in lowercase, is selected: a model named ASM1 matches a row valued "model
            // asm1". With no match, the current advanced option is applied again.
            String mopname = "model " + e.NewModel.Name;
            mopname = mopname.ToLowerInvariant();
            bool found = false;
            foreach (ModelOptionParameter mop in msetup.AdvancedMOP.Table.Rows)
            {
                if (mopname == mop.Value.ToLowerInvariant())
                {
                    found = true;
                    com.AddCommand(new ChangeModelOptionCommand(_currentProject, msetup.AdvancedMOP.Table, mop));
                }
            }
            if (!found)
            {
                com.AddCommand(new ChangeModelOptionCommand(_currentProject, msetup.AdvancedMOP.Table, msetup.AdvancedMOP));
            }
            // Each other option table's current selection is applied again inside the same group;
            // tables with nothing selected are skipped.
            foreach (ModelOptionTable mot in msetup.AdvancedMOP.Table.Owner.List)
            {
                if (mot == msetup.AdvancedMOP.Table) { continue; }
                if (mot.Selected == null) { continue; }
                com.AddCommand(new ChangeModelOptionCommand(_currentProject, mot, mot.Selected));
            }
            //undomanager add groupcommand
            UndoManager.Instance.Execute(com);
        }


        private void assignDefaultGlobalModel()
        {
            _table.AssignDefaultGlobalModel();
        }

        /// <summary>
        /// Marshals to the UI thread, hides the undo popup and refreshes the title after every
        /// executed, undone or redone command.
        /// </summary>
        private void UndoManager_Executed(object sender, UndoableCommandEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => UndoManager_Executed(sender, e)));
                return;
            }
            pn_popupundo.Hide();
            if (_currentProject != null)
            {
                setProjectNameInTitle(_currentProject.Name);
            }
            // For model-changing commands outside a load, each automatically chosen unit gets a
            // new prototype. The change commands are collected first and executed after the loop
            // over _table.Units, directly rather than through UndoManager.Instance.Execute.
            if (!_loadingFile && e.Command.InContext(Constants.UndoManager.ModelModifyingCommand))
            {
                List<ICommand> comlist = new List<ICommand>();
                foreach (ProcUnit unit in _table.Units.Values)
                {
                    if (unit.AutoChosenPU)
                    {
                        Dictionary<string, Attribute<string>> atts = null;
                        ProcUnit chosenpu = unit.ModelBased.ChoosePrototype(_table, out atts);
                        comlist.Add(new GUI.Panels.PlantConfiguration.Commands.ChangeProcessUnitCommand(_currentProject, unit, chosenpu, true, atts));
                    }
                }
                foreach (ICommand com in comlist)
                {
                    com.Execute();
                }
                // Every unit's NotWorking flag is then recomputed against the current model.
                foreach (ProcUnit unit in _table.Units.Values)
                {
                    Dictionary<string, Attribute<string>> atts = null;
                    unit.NotWorking =
                        !unit.ModelBased.IsValidModelForUnit(_table, unit, out atts);
                }
                Refresh();
            }
        }


        /// <summary>
        /// Puts the undo link 10 pixels right of the message and sizes the panel so the right
        /// margin equals the left one: text at 4..170 places the link at 180; a link 40 wide ends
        /// at 220, giving width 224.
        /// </summary>
        private void UndoManager_PopUpMessageToUndo(object sender, StringEventArgs e)
        {
            lb_undopopuptext.Text = e.Message;
            pn_popupundo.Visible = true;
            lb_undo.Left = lb_undopopuptext.Right + 10;
            pn_popupundo.Width = lb_undo.Right + lb_undopopuptext.Left;
            pn_popupundo.BringToFront();
        }

        #endregion
    }
}
