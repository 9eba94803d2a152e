/*
 * Controls tab switching and the model rebuild that can come with it. tc_TabPageSelected is the
 * single entry point for tab buttons, keyboard shortcuts and code. It rebuilds when the input,
 * monitor or simulate tab is opened with a stale or missing model, moves the shared drawing board
 * to the chosen panel, and passes one chart tab set between monitor and simulate. FixTabControl
 * reattaches the pages and sets button visibility. Rebuild checks the plant for units without
 * outflow before starting the builder, and Init copies drawing-board INI values into static
 * settings.
 */
using System;
using System.Windows.Forms;
using Sumo.Support;
using Sumo.Engine;
using Sumo.GUI.Basic.Drawingboards;
using Sumo.GUI.Basic.Panels;
using Sumo.GUI.Panels.ModelConfiguration;
using Sumo.GUI.Panels.OutputConfiguration;
using Sumo.GUI.Panels.PlantConfiguration;
using Sumo.GUI.Panels.PlantWide;
using Sumo.GUI.Panels.Simulation;
using Sumo.GUI.Panels.WelcomeToSumo;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Logic.SystemCodes;
using Sumo.Plugins;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Sumo.Support.Examples;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Sumo.Support.Undomanager;
using Sumo.GUI.Panels.InputConfiguration;

namespace Sumo.GUI.Main
{
    partial class MainForm
    {
         /// <summary>
         /// True until the first default project has initialized the drawing board and its events.
         /// </summary>
         private bool needinit = true;
 /// <summary>
 /// True while the monitor hosts the chart tabs, false once simulate has taken them; closing a
 /// project sets it back to true.
 /// </summary>
 private bool _chartsOnOutputSetup = true;



        #region Forms

        /// <summary>
        /// Working table of the current project; replaced by createDefaultProject, setProjectToTabs
        /// and project loads.
        /// </summary>
        private WorkingTable _table;
        internal MixedSettingsMgr _settings;
        #endregion


        #region Tabpage Handling
        /// <summary>
        /// Detaches and reattaches every page so each is owned by tc again. Editing-tab buttons are
        /// shown only when the page is enabled, so tabs disabled for viewer mode also lose their
        /// buttons.
        /// </summary>
        private void FixTabControl()
        {
            tp_drawingboard.Owner = null;
            tp_modelsetup.Owner = null;
            tp_plantwide.Owner = null;
            tp_inputconstants.Owner = null;
            tp_input.Owner = null;
            tp_monitor.Owner = null;
            tp_simulate.Owner = null;

            tp_drawingboard.Owner = tc;
            tp_modelsetup.Owner = tc;
            tp_plantwide.Owner = tc;
            tp_inputconstants.Owner = tc;
            tp_input.Owner = tc;
            tp_monitor.Owner = tc;
            tp_simulate.Owner = tc;

            tp_modelsetup.ButtonVisible = !GlobalSumo.CommandLineArguments.NoModelOptions && INIManager.Instance.GetBoolean("ModelSetup_Visible") && tp_modelsetup.Enabled;
            tp_drawingboard.ButtonVisible = INIManager.Instance.GetBoolean("Configure_Visible") && tp_drawingboard.Enabled;
            tp_plantwide.ButtonVisible = INIManager.Instance.GetBoolean("Plantwide_Visible") && tp_plantwide.Enabled;
            tp_inputconstants.ButtonVisible = tp_input.ButtonVisible = INIManager.Instance.GetBoolean("InputSetup_Visible");
            tp_monitor.ButtonVisible = INIManager.Instance.GetBoolean("OutputSetup_Visible");
            tc.HideAllPages();
            tc.ResetMap();
        }

        /// <summary>
        /// Clears earlier build and core messages and resets the last simulation before checking
        /// for units with no outflow. If there are none, the plant is marked unmodified before the
        /// builder starts, from the project's model XML to its model DLL.
        /// </summary>
        private void Rebuild()
        {
            if (_table.Units.Count > 0)
            {
                _errorpanel.ClosePanel();
                _errorpanel.ClearMessages(SumoMessageCategory.ModelBuilding);
                _errorpanel.ClearMessages(SumoMessageCategory.CoreMessages);
                sim.LastSimulation.Reset();
                TextBroadcaster.Broadcast(this, this, BroadCastType.Status,
                    LanguageSupport.Instance().Translate("@TR_STATUS_BUILDPRECHECK"));
                PluginList.RecycleChecker.Explore();
                if (PluginList.RecycleChecker.NoWayOutUnits.Count == 0)
                {
                    _currentProject.IsPlantModified = false;
                    _builder.InputFile = _currentProject.ModelXmlPath;
                    _builder.OutputFile = _currentProject.ModelDllPath;
                    _builder.Start(_currentProject, _table);
                    _basicDrawingBoard.PleaseRefresh();
                }
                else
                {
                    _basicDrawingBoard.PlantView.ClearUnitSelection();
                    _basicDrawingBoard.PlantView.AddRangeToSelection(PluginList.RecycleChecker.NoWayOutUnits);
                    _basicDrawingBoard.PleaseRefresh();
                    _engine.UnloadModel();
                    TextBroadcaster.Broadcast(PluginList.RecycleChecker,
                        new SumoMessage(
                            SumoMessageCategory.ModelBuilding,
                            LanguageSupport.Instance().Translate("@ERROR_RECYCLECHECKER_UNITSNOOUTFLOW", PluginList.RecycleChecker.NoWayOutUnits.Count.ToString()),
                            LanguageSupport.Instance().Translate("@ERROR_RECYCLECHECKER_UNITSNOOUTFLOW_SUGGESTION"),
                            BasicErrorTypes.Error)
                            );
                }
            }
            else
            {
                // An empty plant has no model to build; marking it modified makes a later tab
                // switch rebuild once units exist.
                _engine.UnloadModel();
                _currentProject.IsPlantModified = true;
            }

        }
        /// <summary>
        /// Example: after editing the plant on the drawing tab, choosing Simulate finds
        /// IsPlantModified set and rebuilds. Switching also rebuilds when no build is running and
        /// the model DLL is missing. The nocompile setting, a failed core load and viewer mode skip
        /// all of this.
        /// </summary>
        public void tc_TabPageSelected(object sender, DyTabPageSelectedEventArgs e)
        {
            if (!INIManager.Instance.GetBoolean("nocompile") && !_nocompile_forced && !_viewer)
            {
                if (_table.Units.Count > 0)
                {
                    if (e.Index == inputsetup.MyTabIndex || e.Index == monitor.MyTabIndex || e.Index == sim.MyTabIndex)
                        if (_currentProject != null)
                            if (_currentProject.IsPlantModified ||
                                (!_builder.BuildingInProgress && (!SumoFileHandler.Exists(_currentProject.ModelDllPath))))
                            {
                                Rebuild();
                            }
                }
                else
                {
                    _engine.UnloadModel();
                    _currentProject.IsPlantModified = true;

                }
            }

            #region Initialization Section
            // The board is taken out of every panel first, then connected only to the selected
            // one.
            dboard.DisconnectBDBFromPanel();
            msetup.DisconnectBDBFromPanel();
            plantwide.DisconnectBDBFromPanel();
            inputsetup.DisconnectBDBFromPanel();
            inputconstants.DisconnectBDBFromPanel();
            monitor.DisconnectBDBFromPanel();
            sim.DisconnectBDBFromPanel();
            #endregion

            // On leaving the drawing tab, EnterOnTextBox is called on the board.
            if (e.OldIndex == dboard.MyTabIndex)
            {
                _basicDrawingBoard.EnterOnTextBox();
            }

            if (e.Index == dboard.MyTabIndex)
            {
                tc.SetPage(tp_drawingboard);
                dboard.ConnectBDBToPanel(_basicDrawingBoard);
                dboard.Energy = false;
                dboard.PanelSelected = true;
                msetup.PanelSelected = false;
                plantwide.PanelSelected = false;
                inputsetup.PanelSelected = false;
                inputconstants.PanelSelected = false;
                monitor.PanelSelected = false;
                sim.PanelSelected = false;
            }
            else if (e.Index == msetup.MyTabIndex)
            {
                tc.SetPage(tp_modelsetup);
                msetup.ConnectBDBToPanel(_basicDrawingBoard);
                dboard.PanelSelected = false;
                msetup.PanelSelected = true;
                plantwide.PanelSelected = false;
                inputsetup.PanelSelected = false;
                inputconstants.PanelSelected = false;
                monitor.PanelSelected = false;
                sim.PanelSelected = false;
            }
            else if (e.Index == plantwide.MyTabIndex)
            {
                tc.SetPage(tp_plantwide);
                plantwide.ConnectBDBToPanel(_basicDrawingBoard);
                dboard.PanelSelected = false;
                msetup.PanelSelected = false;
                plantwide.PanelSelected = true;
                inputsetup.PanelSelected = false;
                inputconstants.PanelSelected = false;
                monitor.PanelSelected = false;
                sim.PanelSelected = false;
            }
            else if (e.Index == inputsetup.MyTabIndex)
            {
                // Coming from another tab opens the constants page. Reselecting the input tab
                // opens constants when TopButtonSelected is set and the dynamic page otherwise.
                if (e.OldIndex != inputsetup.MyTabIndex)
                {
                    inputsetup.Dynamics = false;
                    inputconstants.PanelSelected = true;
                    inputsetup.PanelSelected = false;
                    tc.SetPage(tp_inputconstants);
                    inputconstants.ConnectBDBToPanel(_basicDrawingBoard);
                }
                else if (e.TopButtonSelected)
                {
                    inputsetup.Dynamics = false;
                    inputsetup.PanelSelected = false;
                    inputconstants.PanelSelected = true;
                    tc.SetPage(tp_inputconstants);
                    inputconstants.ConnectBDBToPanel(_basicDrawingBoard);
                }
                else
                {
                    inputsetup.Dynamics = true;
                    inputsetup.PanelSelected = true;
                    inputconstants.PanelSelected = false;
                    tc.SetPage(tp_input);
                    inputsetup.ConnectBDBToPanel(_basicDrawingBoard);
                }
                dboard.PanelSelected = false;
                msetup.PanelSelected = false;
                plantwide.PanelSelected = false;
                monitor.PanelSelected = false;
                sim.PanelSelected = false;

            }
            else if (e.Index == monitor.MyTabIndex)
            {
                sim.PanelSelected = false;

                // The monitor takes the chart tabs back from simulate only if simulate holds them,
                // so both panels show one shared set.
                if (!_chartsOnOutputSetup)
                {
                    DyPanelTC chartTabs = sim.GetChartTabs();
                    monitor.SetCharts(chartTabs);
                    _chartsOnOutputSetup = true;
                }

                tc.SetPage(tp_monitor);
                monitor.ConnectBDBToPanel(_basicDrawingBoard);

                dboard.PanelSelected = false;
                msetup.PanelSelected = false;
                plantwide.PanelSelected = false;
                inputsetup.PanelSelected = false;
                inputconstants.PanelSelected = false;
                monitor.PanelSelected = true;
                sim.PanelSelected = false;
            }
            else if (e.Index == sim.MyTabIndex)
            {
                if (_chartsOnOutputSetup)
                {
                    DyPanelTC chartTabs = monitor.GetChartTabs();
                    sim.SetCharts(chartTabs);
                    _chartsOnOutputSetup = false;
                }

                tc.SetPage(tp_simulate);
                sim.ConnectBDBToPanel(_basicDrawingBoard);

                dboard.PanelSelected = false;
                msetup.PanelSelected = false;
                plantwide.PanelSelected = false;
                inputsetup.PanelSelected = false;
                inputconstants.PanelSelected = false;
                monitor.PanelSelected = false;
                sim.PanelSelected = true;
            }
            else
            {
                dboard.PanelSelected = false;
                msetup.PanelSelected = false;
                plantwide.PanelSelected = false;
                inputsetup.PanelSelected = false;
                inputconstants.PanelSelected = false;
                monitor.PanelSelected = false;
                sim.PanelSelected = false;
                tc.HideAllPages();
            }

            tc.Refresh();
        }

        /// <summary>
        /// Disconnects the board only when the tab being left is the drawing tab.
        /// </summary>
        private void DisconnectBasicDrawingBoard(int oldTabIndex)
        {
            if (oldTabIndex == dboard.MyTabIndex)
            {
                dboard.DisconnectBDBFromPanel();
            }
        }
        #endregion

        #region main init
        /// <summary>
        /// Copies drawing-board defaults from the INI file into static settings. The table-chart
        /// move margin and speed are truncated to whole pixels, so 12.7 becomes 12.
        /// </summary>
        private void Init()
        {
            mi_pipenames.Checked = _settings.GetDefaultShowPipesNames();
            mi_showProcUnitnames.Checked = INIManager.Instance.GetBoolean("Default_ShowUnitNames");
            Pipe.DragPointRadius = _settings.GetDefaultPipeDragPointRadius();

            BasicDrawingBoard.SnapDistance = INIManager.Instance.GetFloat("SnapDistance");
            BasicDrawingBoard.DrawingBoardMoveMargin = INIManager.Instance.GetFloat("DrawingBoardMoveMargin");
            BasicDrawingBoard.DrawingBoardMoveSpeed = INIManager.Instance.GetFloat("DrawingBoardMoveSpeed");
            Constants.TableChart.MoveMargin = (int)BasicDrawingBoard.DrawingBoardMoveMargin;
            Constants.TableChart.MoveSpeed = (int)BasicDrawingBoard.DrawingBoardMoveSpeed;
            tc.Logo = ImageCache.LongLogo;
        }
        #endregion
    }
}
