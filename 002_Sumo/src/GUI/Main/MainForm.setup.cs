/*
 * Performs the one-time setup of the controls, called from SplashInit after the first blank
 * project exists and while the form is still hidden. The status strip gets the zoom bar, and user
 * settings, language and the examples menu are applied. Each panel is initialized with the current
 * table and engine, the palettes are loaded and the undo events wired. Tab indexes and pages, the
 * unit-system menu, the model option status labels and the recent-project list follow. DPI and
 * plugin notifications come last. In design mode only the final status and event calls run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Sumo.Engine;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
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
using Sumo.SumoExport;

namespace Sumo.GUI.Main
{
    partial class MainForm
    {
        private void MainForm_OldLoad()
        {
            if (!DesignMode)
            {
                // The base page (holding the welcome screen) is given to the tab control.
                tc.Base = tp_base;
                EventArgs e = EventArgs.Empty;
                tp_base_Resize(this, e);

                // The debug menu appears only when started with the debug command-line flag.
                mi_debug.Visible = GlobalSumo.CommandLineArguments.DebugMode;
                mi_language.Visible = false;
                #region Add zoombar
                _zoombar.AutoSize = false;
                _zoombar.Height = 16;
                // Zoom bar positions -100..100 correspond to zoom factors 0.05..8 through
                // ZoomBarToZoomFactor.
                _zoombar.Minimum = -100;
                _zoombar.Maximum = 100;
                _zoombar.ValueChanged += _zoombar_ValueChanged;
                _zoombar.TickFrequency = 100;
                _zoombar.SmallChange = 10;
                _zoombar.LargeChange = 50;
                ss.Items.Add(new ToolStripControlHost(_zoombar));
                #endregion

                // INI settings are applied before SetupLanguage registers the translatable
                // controls.
                ApplyUserSettings();
                SetupLanguage();
                // Examples come from the install folder, with viewed copies under the build
                // folder; each menu item's text is the dictionary key that mi_examples_Click looks
                // up.
                _examples.LoadExamples(_settings.InstallPath + "/Examples", _settings.GetBuildFolderPath() + "/Viewed Examples");
                foreach (Example e1 in _examples.Examples.Values)
                {
                    ToolStripItem mi = new ToolStripMenuItem();
                    mi.Text = e1.Name;
                    mi.Click += mi_examples_Click;
                    mi_examples.DropDownItems.Add(mi);
                }
                _welcome.SetExamples(_examples);
                // table current global model state update
                _table.GlobalModelChanged += _table_GlobalModelChanged;
                // Clicking any model option's status label blinks the model setup tab.
                _systemcode.ModelOptions.Init(_currentProject);
                foreach (ModelOptionTable temp in _systemcode.ModelOptions.List)
                {
                    if (temp.StatusLabel != null)
                    {
                        temp.StatusLabel.Click += lb_model_Click;
                    }
                }
                msetup.ClearControl();
                // Only this call gives the model setup panel the model option list; Reinitialize
                // passes null.
                msetup.Init(_table, _engine, _systemcode.ModelOptions);
                // The palette needs the project environment before it loads the model folders, and
                // a default global model is assigned before the model options are calculated.
                _table.ModelPalette.Environment = _currentProject.Environment;
                _table.ModelPalette.LoadPalette(_settings.GetModelBaseFolderPath());
                assignDefaultGlobalModel();
                msetup.CalculateMOPs();
                _welcome.Init(_table);

                dboard.ConnectBDBToPanel(_basicDrawingBoard);
                dboard.ClearControl();
                dboard.Init(_table);

                sim.ClearControl();
                sim.Init(_table, _engine);

                monitor.ClearControl();
                monitor.Init(_table, _settings, _engine);

                plantwide.ClearControl();
                plantwide.Init(_table, _settings);
                 
                inputsetup.ClearControl();
                inputsetup.Init(_table, _engine);

                inputconstants.ClearControl();
                inputconstants.Init(_table, _engine);

                foreach (ISumoPlugin plugin in PluginList.Plugins)
                {
                    plugin.Init(_currentProject);
                }
                UnitPalette.Instance().Environment = _currentProject.Environment;
                _table.UnitPalette.LoadPalette(_settings.GetProcessUnitsFolderPath());
                dboard.FillCategoryViewer();

                // Executed, Undone and Redone all go to UndoManager_Executed, so undo and redo
                // also refresh the title and re-check units.
                UndoManager.Instance.PopUpMessageToUndo += UndoManager_PopUpMessageToUndo;
                UndoManager.Instance.Executed += UndoManager_Executed;
                UndoManager.Instance.Undone += UndoManager_Executed;
                UndoManager.Instance.Redone += UndoManager_Executed;
                UndoManager.Instance.LicenseInactive += Instance_LicenseInactive;


                // These indexes are the ones tc_TabPageSelected and Ctrl+1..Ctrl+6 use. Both input
                // panels share index 3, and tc_TabPageSelected chooses between them.
                dboard.PanelSelected = true;
                dboard.MyTabIndex = 0;

                msetup.PanelSelected = false;
                msetup.MyTabIndex = 1;

                plantwide.PanelSelected = false;
                plantwide.MyTabIndex = 2;

                inputconstants.PanelSelected = false;
                inputconstants.MyTabIndex = 3;

                inputsetup.PanelSelected = false;
                inputsetup.MyTabIndex = 3;

                monitor.PanelSelected = false;
                monitor.MyTabIndex = 4;

                sim.PanelSelected = false;
                sim.MyTabIndex = 5;

                tc.CustomDrawing += inputsetup.tc_CustomDraw;
                tc.TabPageSelected += tc_TabPageSelected;
                // The window fills the primary screen's working area.
                Height = Screen.PrimaryScreen.WorkingArea.Height;
                Width = Screen.PrimaryScreen.WorkingArea.Width;
                Location = Screen.PrimaryScreen.WorkingArea.Location;


                // One item per unit system, with the name as both text and tag for
                // unitsystemmenuitem_Click.
                mi_unitsystem.DropDownItems.Clear();
                foreach (String unitSystem in _systemcode.UnitConverter.UnitSystems)
                {
                    ToolStripMenuItem uscitem = new ToolStripMenuItem(unitSystem);
                    uscitem.Click += unitsystemmenuitem_Click;
                    uscitem.Tag = unitSystem;
                    mi_unitsystem.DropDownItems.Add(uscitem);
                }

                UnitConverter.MasterInstance.CurrentUnitSystemChanged += UnitConverter_SystemChanged;
                // The INI default unit system is applied only if the system code knows it.
                if (UnitConverter.MasterInstance.UnitSystems.Contains(INIManager.Instance.Value("Default_UnitSystem")))
                {
                    UnitConverter.MasterInstance.CurrentUnitSystem =
                        INIManager.Instance.Value("Default_UnitSystem");
                }
                mi_showProcUnitnames.Checked = true;
                SumoSettings.WorkingTableSettings.ShowProcUnitNames = true;
                // Each page is registered by setting it once, then every panel is deselected and
                // all pages are hidden.
                tc.SetPage(tp_drawingboard);
                tc.SetPage(tp_input);
                tc.SetPage(tp_inputconstants);
                tc.SetPage(tp_plantwide);
                tc.SetPage(tp_modelsetup);
                tc.SetPage(tp_monitor);
                tc.SetPage(tp_simulate);
                _table.Project.HorizontalSplitterPercentagle = 0.2f;
                _table.Project.VerticalSplitterPercentagle = 0.5f;
                dboard.PanelSelected = false;
                msetup.PanelSelected = false;
                plantwide.PanelSelected = false;
                inputsetup.PanelSelected = false;
                inputconstants.PanelSelected = false;
                monitor.PanelSelected = false;
                sim.PanelSelected = false;
                tc.HideAllPages();

                // Each model option's status label is inserted right after the model label, in
                // list order and with the same margin; if the model label is not found, insertion
                // starts at the front.
                int nextins = 0;
                for (int i = 0; i < ss.Items.Count; i++)
                {
                    if (ss.Items[i] == lb_model)
                    {
                        nextins = i + 1;
                        break;
                    }
                }
                foreach (ModelOptionTable mot in _systemcode.ModelOptions.List)
                    
                {
                    if (mot.StatusLabel != null)
                    {
                        mot.StatusLabel.Margin = lb_model.Margin;
                        ss.Items.Insert(nextins, mot.StatusLabel);
                        nextins++;
                    }
                }

                var rc = LoadRecentProjects();
                _welcome.FillRecentProjects(rc);

                _dpihandler.DPIChanged += _dpihandler_DPIChanged;
                _dpihandler.DPIChanged += dboard.DPIChanged;
                _dpihandler.DPIChanged += msetup.DPIChanged;
                _dpihandler.DPIChanged += plantwide.DPIChanged;
                _dpihandler.DPIChanged += inputconstants.DPIChanged;
                _dpihandler.DPIChanged += inputsetup.DPIChanged;
                _dpihandler.DPIChanged += monitor.DPIChanged;
                _dpihandler.DPIChanged += sim.DPIChanged;
                _dpihandler.DPIChanged += _errorpanel.DPIChanged;
                // All DPI subscribers are notified once, relative to 96 DPI, after they have been
                // attached.
                _dpihandler.FireFrom(_designTimeDPI);

                foreach (ISumoPlugin plugin in PluginList.Plugins)
                {
                    plugin.GUILoaded(this);
                }
                #region Acworkztliegol
                this.form_acw.Init(_engine.Core);
                #endregion
            }
            // Runs even in design mode: the status bar starts at zoom 1 with no model loaded, and
            // the GUILoaded API event is raised.
            _statusMgr.OnZoomChanged(this,new FloatEventArgs(1));
            _statusMgr.OnModelUnloaded(this, EventArgs.Empty);
            _currentProject.Environment.API.Events.GUILoaded.Raise(SumoVoid.Instance);
        }
    }
}
