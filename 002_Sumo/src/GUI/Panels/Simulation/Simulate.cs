/*
 * Drives a simulation engine from a WinForms tab panel and keeps the panel's buttons, inputs,
 * charts and status line in step with it. The user enters a stop time and a data-communication
 * interval with units; both are converted to milliseconds and checked before any start. The start
 * buttons send mode commands to the core and start or continue the engine. Numbered core messages
 * then come back through _engine_CoreMessageArrived and switch buttons between idle, running and
 * paused. SimulationFinished restores the idle state or chains a dynamic run after a steady one,
 * and the engine's callbacks throttle redraws of the drawing board and output tabs. Init must run
 * before any engine-dependent handler, and ClearControl undoes its subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;

using Sumo.Support;
using Sumo.GUI.Basic.Panels;
using Sumo.GUI.Charts;
using Sumo.GUI.Charts.Timecharts;
using Sumo.GUI.Charts.Popups;
using Sumo.GUI.Basic.Drawingboards;
using Sumo.GUI.Panels.Simulation.Commands;
using Sumo.GUI.Panels.OutputConfiguration.Commands;
using Sumo.GUI.Basic.ProgressBars;

using Sumo.Engine;
using Sumo.Engine.Interfaces;

using Sumo.Logic.Plants;
using Sumo.Logic.Projects;

using Sumo.Support.Logging;
using Sumo.Support.Initialization;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Sumo.Support.Conversion;
using Sumo.Support.Undomanager;

namespace Sumo.GUI.Panels.Simulation
{
	/// <summary>
	/// Simulation panel in the environment tab control
	/// </summary>
	internal class Simulate : SumoTabPanel, IVariablesListener
    {
        /// <summary>
        /// Milliseconds per week, day, hour, minute and second. The index order must match the unit
        /// items added to cb_stunit and cb_dcunit in Init, because the selected index picks the
        /// factor here; for example, index 2 (hour) gives 3,600,000.
        /// </summary>
        private static double[] _toms = new double[] { 7 * 24 * 3600 * 1000d, 24 * 3600 * 1000d, 3600 * 1000d, 60 * 1000d, 1000 };

        /// <summary>
        /// Drawing board shown in pn_right. It is set once by ConnectBDBToPanel and is null until
        /// then, so every use checks for null.
        /// </summary>
        private BasicDrawingBoard pn;
		private WorkingTable _table;
		private ProtoEngine _engine;

		/// <summary>
		/// True between the core reporting start or continue and reporting pause or finish. While
		/// it is set, InactivateOutputs does nothing.
		/// </summary>
		private bool _isRunning = false;
		/// <summary>
		/// Wall-clock start of the latest run, used to report elapsed time when the simulation
		/// finishes.
		/// </summary>
		private DateTime _start;

        /// <summary>
        /// Set by variable callbacks (LoadSystemStateValue, DrawAllowedNow) to ask for a full
        /// redraw at the end of the current engine callback; cleared by doResumeDrawing.
        /// </summary>
        private bool _refreshneeded;
        /// <summary>
        /// Pending BeginInvoke shared by OnArrayResized and ResumeDrawing. Each waits on it before
        /// queuing another, so at most one marshalled redraw is outstanding.
        /// </summary>
        private IAsyncResult _endinvoke;
        /// <summary>
        /// Fraction of the run completed (0 to 1), computed in OnCallbackEnded and shown as a
        /// percentage in the paused status and the taskbar.
        /// </summary>
        private double _simprog;

        /// <summary>
        /// Set by the steadystate start button so that a successful steady run is followed
        /// automatically by a hot start in _engine_SimulationFinished.
        /// </summary>
        private bool _triggerDynamicRun;

        /// <summary>
        /// Guards against a second command while the core is still handling one. Start buttons set
        /// it, and it is cleared when the core reports start, continue or pause.
        /// </summary>
        private bool _coreIsBusy;

        /// <summary>
        /// Unit index paired with _lastStopTime; together they detect a real change and supply the
        /// old value for undo.
        /// </summary>
        private int _lastStopUnit;
        /// <summary>
        /// Unit index paired with _lastDataComm for the same change detection and undo.
        /// </summary>
        private int _lastDataUnit;

        public Sumo.Logic.Projects.V1.BasicProject Project { get; set; }
        /// <summary>
        /// True once the engine holds a state a hot start can continue from. Array resizing clears
        /// it, and it decides whether hot start is enabled after a finish.
        /// </summary>
        public bool HasRun { get; set; }

        /// <summary>
        /// Summary of how the most recent run was started. Each start button fills it, and the
        /// non-dynamic starts reset the time fields to "-".
        /// </summary>
        public LastSimSettings LastSimulation { get; private set; }

        /// <summary>
        /// Plain holder of the start type and the stop-time and data-comm texts and unit names as
        /// the user saw them.
        /// </summary>
        public class LastSimSettings
        {
            public string StartType { get; set; }
            public string StopTime { get; set; }
            public string StopUnit { get; set; }
            public string DataComm { get; set; }
            public string DataUnit { get; set; }

            /// <summary>
            /// Resets to the state before any run: start type "none" and every other field "-".
            /// </summary>
            public void Reset()
            {
                this.StartType = "none";
                this.StopUnit = this.DataComm = this.DataUnit = this.StopTime = "-";
            }
        }

		/// <summary>
		/// Stop time in milliseconds, or NaN when the text is unparsable, negative, or converts to
		/// a positive value under 1 ms. Zero is accepted. For example, "2" with hours gives
		/// 7,200,000, while "0.0005" seconds gives 0.5 and so NaN.
		/// </summary>
		public double StopTime
		{
			get 
			{
				double time = SumoConverter.ToDouble(Txt_StopTime.Text);
				if (double.IsNaN(time) || time < 0)
				{
					return double.NaN;
				}

				// A SelectedIndex of -1 would index outside _toms and throw; the change handlers
				// catch that and paint the box red.
				time = time * _toms[cb_stunit.SelectedIndex];
				if (time != 0 && time < 1)
				{
					return double.NaN;
				}

				return time;
			}
		}
        /// <summary>
        /// Converts StopTime from milliseconds to days by dividing by 86,400,000, so 1 week gives
        /// 7. A NaN stop time stays NaN.
        /// </summary>
        public double StopTimeInDays
        {
            get { return StopTime / (24 * 3600 * 1000); } //ms / second / minute / hour
        }

		/// <summary>
		/// Data-communication interval in milliseconds. Unlike StopTime, zero is rejected, so the
		/// result is NaN for unparsable, zero, negative or sub-millisecond input; for example, "1"
		/// hour gives 3,600,000.
		/// </summary>
		public double DataComm
		{
			get
			{
				double time = SumoConverter.ToDouble(Txt_DataComm.Text);
				if (double.IsNaN(time) || time <= 0)
				{
					return double.NaN;
				}
                time = time * _toms[cb_dcunit.SelectedIndex];

                if (time < 1)
                {
                    return double.NaN;
                }

                return time;
            }
		}

		public ParameterSelection ParameterSelection { get; private set; }

        /// <summary>
        /// Mode last reported by the core through OnModeSet ("dynamic", "steady" and so on).
        /// Elsewhere the code compares it against the literal strings "dynamic" and "steady" to
        /// choose behaviour.
        /// </summary>
        string _currentmodeincore = "dynamic";

        /// <summary>
        /// Builds the three-tab button area (algebraic, steady, dynamic), wires input validation
        /// and lays out the buttons. Start buttons stay disabled until OnModelInitialized reports a
        /// loaded model.
        /// </summary>
        public Simulate()
        {
            this.InitializeComponent();
            
            this.HasRun = false;
            
            this.pn_dynamic.Text = "dynamic";
            this.pn_steady.Text = "steady";
            this.pn_algebraic.Text = "algebraic";

            this.pn_dynamic.Scroll += new ScrollEventHandler(pn_left_Scroll);
            this.pn_steady.Scroll += new ScrollEventHandler(pn_left_Scroll);
            this.pn_algebraic.Scroll += new ScrollEventHandler(pn_left_Scroll);

            this.pn_dynamic.Dock = DockStyle.Fill;
            this.pn_algebraic.Dock = DockStyle.Fill;
            this.pn_steady.Dock = DockStyle.Fill;

            // Tab order fixes the indexes used elsewhere: 0 is algebraic, 1 is steady and 2 is
            // dynamic. SelectTab(2) and the index checks in OnModelInitialized rely on this order.
            this.pn_left.TabPages.Add(this.pn_algebraic);
            this.pn_left.TabPages.Add(this.pn_steady);
            this.pn_left.TabPages.Add(this.pn_dynamic);

            this.pn_left.TabButtonStyle = TabButtonStyle.Skretch;
            this.pn_left.InitTabs();
            this.pn_left.SelectTab(2);

            this.SetButtonsEnabled(false);

            // Captured before the TextChanged subscriptions, so the first edit is compared against
            // the designer default and recorded as an undoable change from it.
            this._lastStopTime = this.Txt_StopTime.Text;
            this._lastDataComm = this.Txt_DataComm.Text;

            this.Txt_StopTime.TextChanged += new EventHandler(Txt_StopTime_Changed);
            this.cb_stunit.SelectedIndexChanged += new EventHandler(Txt_StopTime_Changed);

            this.Txt_DataComm.TextChanged += new EventHandler(Txt_DataComm_Changed);
            this.cb_dcunit.SelectedIndexChanged += new EventHandler(Txt_DataComm_Changed);

            this.ParameterSelection = new ParameterSelection();

            HoverFocusHelper.RegisterBreaker(this.tb_renametab);
            HoverFocusHelper.RegisterBreaker(this.Txt_StopTime);
            HoverFocusHelper.RegisterBreaker(this.Txt_DataComm);

            HoverFocusHelper.RegisterControl(this.pn_dynamic, null);
            HoverFocusHelper.RegisterControl(this.pn_steady, null);
            HoverFocusHelper.RegisterControl(this.pn_algebraic, null);
            HoverFocusHelper.RegisterControl(this.tlp_stdc, null);
            HoverFocusHelper.RegisterControl(this.tc, null);
            HoverFocusHelper.RegisterControl(this.pn_steady, null);

            this.pn_left.Refresh();

            this.LastSimulation = new LastSimSettings();

            bt_startalgebraic.Icon = bt_coldstart.Icon = ImageCache.Start_Cold;
            bt_hotstart.Icon = ImageCache.Start_Hot;
            bt_interruptalgebraic.Icon = bt_interruptsteady.Icon = bt_pause.Icon = ImageCache.Pause;
            bt_steadystatestart.Icon = bt_steadystart.Icon = ImageCache.SteadyState;
            bt_areport.Icon = bt_sreport.Icon = bt_dreport.Icon = ImageCache.Excel;

            // Row heights in layout units: 40 per button and 60 for the two-row stop-time and
            // data-comm table.
            this.pn_dynamic.Rows.Add(new DyLayoutRow(this.bt_coldstart, 40));
            this.pn_dynamic.Rows.Add(new DyLayoutRow(this.bt_steadystatestart, 40));
            this.pn_dynamic.Rows.Add(new DyLayoutRow(this.bt_hotstart, 40));
            this.pn_dynamic.Rows.Add(new DyLayoutRow(this.bt_pause, 40));
            this.pn_dynamic.Rows.Add(new DyLayoutRow(this.tlp_stdc, 60));
            this.pn_dynamic.Rows.Add(new DyLayoutRow(this.bt_dreport, 40));

            this.pn_steady.Rows.Add(new DyLayoutRow(this.bt_steadystart, 40));
            this.pn_steady.Rows.Add(new DyLayoutRow(this.bt_interruptsteady, 40));
            this.pn_steady.Rows.Add(new DyLayoutRow(this.bt_sreport, 40));

            this.pn_algebraic.Rows.Add(new DyLayoutRow(this.bt_startalgebraic, 40));
            this.pn_algebraic.Rows.Add(new DyLayoutRow(this.bt_interruptalgebraic, 40));
            this.pn_algebraic.Rows.Add(new DyLayoutRow(this.bt_areport, 40));
        }

        private void pn_left_Scroll(object sender, ScrollEventArgs e)
        {

        }
		/// <summary>
		/// Only the first non-null board is stored; later calls keep using it. The return on
		/// Contains makes repeated calls harmless once the board is already hosted in pn_right.
		/// </summary>
		public void ConnectBDBToPanel(BasicDrawingBoard drawingBoard)
		{
			if (drawingBoard == null)
            {
                return;
            }

            if (this.pn == null)
            {
                this.pn = drawingBoard;
            }

			if (pn_right.Contains(pn))
            {
                return;
            }

			pn.AllowBasicUnitSelect = true;
			pn.WarnEmptyPorts = false;
			pn.AllowMoveElements = true;
			pn.AllowRectangleUnitSelect = true;
			// The board is set up for selection and moving only, with plant editing turned off
			// inside the simulation panel.
			pn.EnablePlantModifiers(false);

			pn.BackColor = System.Drawing.Color.White;
			pn.Dock = System.Windows.Forms.DockStyle.Fill;
			pn.Location = new System.Drawing.Point(0, 10);
			pn.Name = "pn";
			pn.Size = new System.Drawing.Size(418, 227);
			pn.TabIndex = 1;
			
			// The board scrolls through pn_right's own scroll bars rather than its own.
			pn.SetScrollBars(pn_right.HorizontalScrollBar, pn_right.VerticalScrollBar);
			pn_right.Controls.Add(pn);
			
			pn.BringToFront();
			pn.Focus();
		}

		public void DisconnectBDBFromPanel()
		{
		}

        string _lastStopTime;

        /// <summary>
        /// Runs on text and unit changes. It acts only when the pair differs from the last recorded
        /// one, which ignores repeated events with the same value.
        /// </summary>
        private void Txt_StopTime_Changed(object sender, EventArgs e)
        {
            if (Txt_StopTime.Text != _lastStopTime || _lastStopUnit != cb_stunit.SelectedIndex)
            {    
                try
                {
                    // After a run, pause (used as continue) is enabled only in dynamic mode when
                    // the new stop time lies beyond the engine's current simulated time, since
                    // there is nothing left to continue to otherwise.
                    if (HasRun)
                    {
                        double time = StopTimeInDays;
                        if (_currentmodeincore == "dynamic" && time > _engine.GetCurrentSimTimeInDays())
                        {
                            enableButton(bt_pause);
                        }
                        else
                        {
                            disableButton(bt_pause);
                        }
                    }
                    
                    // A command is recorded only while the undo manager is inactive, so values set
                    // while a command is applied or reverted are not recorded again. The last
                    // values and colour below are still updated.
                    if (UndoManager.Instance.State == UndoState.Inactive && Project != null)
                    {
                        UndoManager.Instance.Execute(new CommandChangeStopTime(Project, this._lastStopTime, this._lastStopUnit, Txt_StopTime.Text, cb_stunit.SelectedIndex, Txt_StopTime, cb_stunit, "@TR_SIMULATE_LABEL_CHANGE_STOP_TIME_COMMAND"));
                    }

                    _lastStopTime = Txt_StopTime.Text;
                    _lastStopUnit = cb_stunit.SelectedIndex;
                    // Red marks an input that StopTime rejects; start buttons refuse to run while
                    // it is red.
                    if (double.IsNaN(StopTime))
                    {
                        Txt_StopTime.BackColor = System.Drawing.Color.Red;
                    }
                    else
                    {
                        Txt_StopTime.BackColor = System.Drawing.Color.White;
                    } 
                }
                catch (Exception) 
                { 
                    Txt_StopTime.BackColor = System.Drawing.Color.Red; 
                }
            }

        }

        private string _lastDataComm;

        /// <summary>
        /// Same pattern as the stop-time handler: undoable recording, then last-value tracking,
        /// then red or white validation against DataComm. The command class is shared, and a
        /// different label key tells the two apart.
        /// </summary>
        private void Txt_DataComm_Changed(object sender, EventArgs e)
        {
            if (Txt_DataComm.Text != _lastDataComm || _lastDataUnit != cb_dcunit.SelectedIndex)
            {
                try
                {
                    if (UndoManager.Instance.State == UndoState.Inactive && Project != null)
                    {
                        UndoManager.Instance.Execute(new CommandChangeStopTime(Project, this._lastDataComm, this._lastDataUnit, Txt_DataComm.Text, cb_dcunit.SelectedIndex, Txt_DataComm, cb_dcunit, "@TR_SIMULATE_LABEL_CHANGE_DATA_COMM_COMMAND"));
                    }

                    _lastDataComm = Txt_DataComm.Text;
                    _lastDataUnit = cb_dcunit.SelectedIndex;
                    if (double.IsNaN(DataComm))
                    {
                        Txt_DataComm.BackColor = System.Drawing.Color.Red;
                    }
                    else
                    {
                        Txt_DataComm.BackColor = System.Drawing.Color.White;
                    } 
                }
                catch (Exception) 
                { 
                    Txt_DataComm.BackColor = System.Drawing.Color.Red; 
                }
            }

        }

		/// <summary>
		/// Connects the panel to the working table and the engine
		/// </summary>
		/// <param name="table"></param>
		/// <param name="engine"></param>
		public void Init(WorkingTable table, ProtoEngine engine)
		{
            // Init must be called before any handler that touches _engine or _table. The
            // subscriptions made here are removed by ClearControl.
            _table = table;
            _engine = engine;

            _engine.SimulationFinished += _engine_SimulationFinished;

            LanguageSupport lang = LanguageSupport.Instance();

            lang.AddControl(lb_variables, LanguageSupport.ControlText, "@TR_SIMULATE_LABEL_VARIABLES_LIST");

            lang.AddControl(bt_coldstart, LanguageSupport.ControlText, "@TR_SIMULATE_LABEL_START_BUTTON");
            lang.AddControl(bt_hotstart, LanguageSupport.ControlText, "@TR_SIMULATE_LABEL_HOTSTART_BUTTON");
            lang.AddControl(bt_pause, LanguageSupport.ControlText, "@TR_SIMULATE_LABEL_PAUSE_BUTTON");
            lang.AddControl(bt_steadystatestart, LanguageSupport.ControlText, "@TR_SIMULATE_LABEL_STEADYSTATE_BUTTON");
            lang.AddControl(lb_stoptime, LanguageSupport.ControlText, "@TR_SIMULATE_LABEL_STOPTIME_LABEL");
            lang.AddControl(lb_datacomm, LanguageSupport.ControlText, "@TR_SIMULATE_LABEL_DATACOMM_LABEL");

            lang.AddControl(bt_startalgebraic, LanguageSupport.ControlText, "@TR_SIMULATE_LABEL_STARTALGEBRAIC_BUTTON");
            lang.AddControl(bt_steadystart, LanguageSupport.ControlText, "@TR_SIMULATE_LABEL_STARTSTEADY_BUTTON");
            lang.AddControl(bt_interruptsteady, LanguageSupport.ControlText, "@TR_SIMULATE_LABEL_INTERRUPTSTEADY_BUTTON");
            lang.AddControl(bt_interruptalgebraic, LanguageSupport.ControlText, "@TR_SIMULATE_LABEL_INTERRUPTALGEBRAIC_BUTTON");

            lang.AddControl(pn_steady, LanguageSupport.ControlText, "@TR_SIMULATE_LABEL_STEADYSTATE_TABTITLE");
            lang.AddControl(pn_dynamic, LanguageSupport.ControlText, "@TR_SIMULATE_LABEL_DYNAMIC_TABTITLE");
            lang.AddControl(pn_algebraic, LanguageSupport.ControlText, "@TR_SIMULATE_LABEL_ALGEBRAIC_TABTITLE");

            cb_dcunit.Items.Clear();
            cb_stunit.Items.Clear();

            cb_dcunit.Items.Add(LanguageSupport.Instance().Translate("@TR_SIMULATE_LABEL_TIMEUNIT_WEEK"));
            cb_dcunit.Items.Add(LanguageSupport.Instance().Translate("@TR_SIMULATE_LABEL_TIMEUNIT_DAY"));
            cb_dcunit.Items.Add(LanguageSupport.Instance().Translate("@TR_SIMULATE_LABEL_TIMEUNIT_HOUR"));
            cb_dcunit.Items.Add(LanguageSupport.Instance().Translate("@TR_SIMULATE_LABEL_TIMEUNIT_MINUTE"));
            cb_dcunit.Items.Add(LanguageSupport.Instance().Translate("@TR_SIMULATE_LABEL_TIMEUNIT_SECOND"));

            cb_stunit.Items.Add(LanguageSupport.Instance().Translate("@TR_SIMULATE_LABEL_TIMEUNIT_WEEK"));
            cb_stunit.Items.Add(LanguageSupport.Instance().Translate("@TR_SIMULATE_LABEL_TIMEUNIT_DAY"));
            cb_stunit.Items.Add(LanguageSupport.Instance().Translate("@TR_SIMULATE_LABEL_TIMEUNIT_HOUR"));
            cb_stunit.Items.Add(LanguageSupport.Instance().Translate("@TR_SIMULATE_LABEL_TIMEUNIT_MINUTE"));
            cb_stunit.Items.Add(LanguageSupport.Instance().Translate("@TR_SIMULATE_LABEL_TIMEUNIT_SECOND"));

            // Default units are hours for data comm (index 2) and days for stop time (index 1);
            // FromXML uses the same defaults.
            cb_dcunit.SelectedIndex = 2;
            cb_stunit.SelectedIndex = 1;

            lang.AddControl(bt_dreport, LanguageSupport.ControlText, "@TR_SIMULATE_LABEL_REPORT_BUTTON");
            lang.AddControl(bt_sreport, LanguageSupport.ControlText, "@TR_SIMULATE_LABEL_REPORT_BUTTON");
            lang.AddControl(bt_areport, LanguageSupport.ControlText, "@TR_SIMULATE_LABEL_REPORT_BUTTON");

            tc.TabPages.Clear();
            tc.SelectTab(-1);

            // Restores the four-panel splitter positions saved in the project;
            // Simulate_VisibleChanged reapplies them each time the panel becomes visible.
            if (_table.Project != null)
            {
                fp.VerticalSplit = _table.Project.VerticalSplitterPercentagle;
                fp.HorizontalSplit = _table.Project.HorizontalSplitterPercentagle;
            }

            // Register the necessary callback handlers
            _engine.CoreMessageArrived += _engine_CoreMessageArrived;

            lang.LanguageChanged += _lang_LanguageChanged;
            // Called once directly so the unit lists are filled in the current language
            // immediately.
            _lang_LanguageChanged(this, EventArgs.Empty);

            this.LastSimulation.Reset();
		}

        /// <summary>
        /// Refills both unit lists with translated names and keeps the selected indexes, so the
        /// unit (and the _toms factor it selects) survives a language switch. The item order must
        /// stay week, day, hour, minute, second.
        /// </summary>
        void _lang_LanguageChanged(object sender, EventArgs e)
        {
            int index = cb_dcunit.SelectedIndex;
            int sind = cb_stunit.SelectedIndex;

            cb_dcunit.Items.Clear();
            cb_stunit.Items.Clear();

            cb_dcunit.Items.Add(LanguageSupport.Instance().Translate("@TR_SIMULATE_LABEL_TIMEUNIT_WEEK"));
            cb_dcunit.Items.Add(LanguageSupport.Instance().Translate("@TR_SIMULATE_LABEL_TIMEUNIT_DAY"));
            cb_dcunit.Items.Add(LanguageSupport.Instance().Translate("@TR_SIMULATE_LABEL_TIMEUNIT_HOUR"));
            cb_dcunit.Items.Add(LanguageSupport.Instance().Translate("@TR_SIMULATE_LABEL_TIMEUNIT_MINUTE"));
            cb_dcunit.Items.Add(LanguageSupport.Instance().Translate("@TR_SIMULATE_LABEL_TIMEUNIT_SECOND"));

            cb_stunit.Items.Add(LanguageSupport.Instance().Translate("@TR_SIMULATE_LABEL_TIMEUNIT_WEEK"));
            cb_stunit.Items.Add(LanguageSupport.Instance().Translate("@TR_SIMULATE_LABEL_TIMEUNIT_DAY"));
            cb_stunit.Items.Add(LanguageSupport.Instance().Translate("@TR_SIMULATE_LABEL_TIMEUNIT_HOUR"));
            cb_stunit.Items.Add(LanguageSupport.Instance().Translate("@TR_SIMULATE_LABEL_TIMEUNIT_MINUTE"));
            cb_stunit.Items.Add(LanguageSupport.Instance().Translate("@TR_SIMULATE_LABEL_TIMEUNIT_SECOND"));

            cb_dcunit.SelectedIndex = index;
            cb_stunit.SelectedIndex = sind;
        }

        /// <summary>
        /// Handles the core reporting a start. The runtime variable pool is reset unless this is a
        /// dynamic run whose engine stop time is not above zero; then the continue handling is
        /// applied.
        /// </summary>
        private void OnEngineStarted()
        {
            if (_engine.GetStopTimeInDays() > 0 || _currentmodeincore != "dynamic")
            {
                RunTimeVariablesPool.Instance.Reset();
            }

            OnEngineContinue();
        }

        private void OnEngineContinue()
        {
            // The start or continue command has been acknowledged, so new commands are accepted
            // again.
            _coreIsBusy = false;

            // Each run reports its first core error and first core warning anew; see
            // _engine_CoreMessageArrived.
            _surpresserrors = _surpresswarnings = false;
            
            disableButton(bt_startalgebraic);
            disableButton(bt_steadystart);
            disableButton(bt_coldstart);
            disableButton(bt_hotstart);

            enableButton(bt_pause);
            disableButton(bt_steadystatestart);
            enableButton(bt_interruptsteady);

            // Stop time and data comm are locked while the engine runs, and unlocked again on
            // pause or finish.
            SetSTDCEnabled(false);
            // Engine should be running now
            _isRunning = true;
            HasRun = _engine.Initialized;
            
            if (_currentmodeincore == "dynamic")
            {
                // Time charts are scaled to the full run length in days, so the x axis covers the
                // whole run.
                double scale = _engine.GetStopTimeInDays();
                foreach (Control c in tc.TabPages)
                {
                    if (c is TimeChartTab)
                    {
                        (c as TimeChartTab).Scale(scale);
                    }
                }

                this.Invoke(new MethodInvoker(() => { LanguageSupport.Instance().AddControl(bt_pause, LanguageSupport.ControlText, "@TR_SIMULATE_LABEL_PAUSE_BUTTON"); }));
            }
        }

        /// <summary>
        /// Handles the core reporting a pause: idle-like button state with hot start, cold start
        /// and continue available. The pause button is relabelled as continue, and the progress
        /// percentage is broadcast.
        /// </summary>
        private void OnEnginePaused()
        {
            _coreIsBusy = false;

            _isRunning = false;
            // Engine is not running now
            disableButton(bt_startalgebraic);
            enableButton(bt_steadystatestart);
            enableButton(bt_hotstart);
            enableButton(bt_coldstart);
            enableButton(bt_pause);
            disableButton(bt_interruptsteady);
            enableButton(bt_steadystart);

            SetSTDCEnabled(true);

            // Called from the core message thread as well as the UI thread, so the relabel is
            // marshalled only when needed.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => { LanguageSupport.Instance().AddControl(bt_pause, LanguageSupport.ControlText, "@TR_SIMULATE_LABEL_CONTINUE_BUTTON"); }));
            }
            else
            {
                LanguageSupport.Instance().AddControl(bt_pause, LanguageSupport.ControlText, "@TR_SIMULATE_LABEL_CONTINUE_BUTTON");
            }

            // For example, _simprog 0.437 gives 43.7, which the "0" format rounds to "44".
            TextBroadcaster.Broadcast(this, this, BroadCastType.Status, LanguageSupport.Instance().Translate("@TR_STATUS_SIMPAUSED", (_simprog * 100).ToString("0")));
        }

        /// <summary>
        /// Keeps only the text after the first colon, trimmed; for example, "mode: steady" becomes
        /// "steady". Text without a colon is stored unchanged.
        /// </summary>
        private void OnModeSet(string modetext)
        {
            int ind = modetext.IndexOf(':');
            
            if (ind >= 0) 
            { 
                modetext = modetext.Substring(ind + 1).Trim(); 
            }
            
            this._currentmodeincore = modetext;
        }

        /// <summary>
        /// Responds to the core changing array sizes. Off the UI thread, it waits for any earlier
        /// queued call and queues itself again, then returns.
        /// </summary>
        private void OnArrayResized()
        {
            if (this.InvokeRequired)
            {
                if (_endinvoke != null)
                {
                    this.EndInvoke(_endinvoke);
                    _endinvoke = null;
                }
                _endinvoke = this.BeginInvoke(new MethodInvoker(() => { OnArrayResized(); }));

                return;
            }
            // Resized arrays invalidate the current state for continuing, so hot start and pause
            // are disabled and HasRun is cleared until a new start.
            if (Project != null && Project.Engine.IsModelLoaded)
            {
                this.HasRun = false;

                this.disableButton(bt_hotstart);
                this.disableButton(bt_pause);

                // Every variable, popup and output tab in both this panel and the output setup
                // panel is brought to the new sizes.
                foreach (Variable v in Project.Engine.Core.Variables.Values)
                {
                    v.FixSize();
                }

                foreach (Popup p in Project.Environment.DrawingBoard.Popups)
                {
                    p.UpdateFromEngine();
                }

                if (Project.Environment.DrawingBoard.CurrentPopup != null)
                {
                    Project.Environment.DrawingBoard.CurrentPopup.UpdateFromEngine();
                }

                foreach (Control c in this.GetChartTabs().TabPages)
                {
                    (c as OutputTab).CheckArrays(this.Project.Engine);
                }

                foreach (Control c in this.Project.Environment.OutputSetup.GetChartTabs().TabPages)
                {
                    (c as OutputTab).CheckArrays(this.Project.Engine);
                } 
            }
        }

        private bool _surpresserrors;
        private bool _surpresswarnings;

        /// <summary>
        /// Codes starting with "2" are treated as errors and codes starting with "4" as warnings.
        /// Only the first of each kind per run is broadcast, followed by a note that the rest are
        /// suppressed. Later ones fall into the switch, which has no case for them, so they are
        /// dropped.
        /// </summary>
        private void _engine_CoreMessageArrived(object sender, CoreMessageEventArgs e)
        {
            if (!_surpresserrors && e.Code.StartsWith("2"))
            {
                TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.CoreMessages, LanguageSupport.Instance().Translate("@ERROR_CORE", e.Code, e.Message), LanguageSupport.Instance().Translate("@ERROR_CORE_SUGGESTION"), BasicErrorTypes.Error));
                _surpresserrors = true;
                TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.CoreMessages, LanguageSupport.Instance().Translate("@INFO_CORE_SURPRESSERRORS"), LanguageSupport.Instance().Translate("@INFO_CORE_SURPRESSERRORS_SUGGESTION"), BasicErrorTypes.Info));
                return;
            }
            else if (!_surpresswarnings && e.Code.StartsWith("4"))
            {
                TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.CoreMessages, LanguageSupport.Instance().Translate("@WARNING_CORE", e.Code, e.Message), LanguageSupport.Instance().Translate("@WARNING_CORE_SUGGESTION"), BasicErrorTypes.Warning));
                _surpresswarnings = true;
                TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.CoreMessages, LanguageSupport.Instance().Translate("@INFO_CORE_SURPRESSWARNINGS"), LanguageSupport.Instance().Translate("@INFO_CORE_SURPRESSWARNINGS_SUGGESTION"), BasicErrorTypes.Info));
                return;
            }

            // Status codes from the core drive the panel's state changes; each case only routes to
            // the matching handler.
            switch (e.Code)
            {
                case "530001":
                    {
                        SumoMessageBox.Show(e.Message, "SUMOCORE MESSAGE", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    break;
                case "530003":
                    {
                        this.OnEnginePaused();
                    }
                    break;
                case "530008":
                    {
                        this.OnEngineContinue();
                    }
                    break;
                case "530002":
                    {
                        this.OnEngineStarted();
                    }
                    break;
                case "530020":
                    {
                        //e.message = core command answer (running in "mode xx")
                        this.OnModeSet(e.Message);
                    }
                    break;
                case "530022":
                    {
                        this.OnArrayResized();
                    }
                    break;
                case "530040":
                    {
                        this.OnArrayResized();
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs when the engine reports a finished run. It stops the status timer and either chains
        /// a hot start or returns the panel to its idle state.
        /// </summary>
        void _engine_SimulationFinished(object sender, EventArgs e)
        {
            simulationTimer.Stop();

            // The flag is cleared before the check, so a failed steady run does not chain; it
            // falls through to the normal finish handling instead.
            if (_triggerDynamicRun)
            {
                _triggerDynamicRun = false;

                if (!_engine.ErrorousRun)
                {
                    if (InvokeRequired)
                    {
                        // The hot start must run on the UI thread because it reads text boxes and
                        // changes controls.
                        Invoke(new MethodInvoker(() => { bt_hotstart_Click(sender, e); }));
                        return;
                    }

                    bt_hotstart_Click(sender, e);
                    
                    return;
                }
            }

            this.enableButton(this.bt_coldstart);
            this.enableButton(this.bt_startalgebraic);
            this.enableButton(this.bt_steadystart);
            this.enableButton(this.bt_steadystatestart);
            this.SetSTDCEnabled(true);

            // Hot start stays available only when a completed run left a state to continue from
            // (HasRun).
            if (_engine.Initialized)
            {
                if (HasRun)
                {
                    this.enableButton(this.bt_hotstart);
                }
                else
                {
                    this.disableButton(this.bt_hotstart);
                }

                disableButton(bt_pause);
                disableButton(bt_interruptsteady);

                this.Invoke(new MethodInvoker(() => { 
                    LanguageSupport.Instance().AddControl(bt_pause, LanguageSupport.ControlText, "@TR_SIMULATE_LABEL_CONTINUE_BUTTON");
                    TaskbarProgress.SetState(ParentForm.Handle, TaskbarProgress.TaskbarStates.NoProgress);
                }));

                this._isRunning = false;

                // Runs under 100 ms are shown in milliseconds. Otherwise the time is shown as
                // hours, minutes, seconds and tenths; for example, 1 h 2 min 3.456 s gives "1",
                // "2", "3", "4".
                TimeSpan stop = DateTime.Now - _start;
                if (stop.TotalMilliseconds < 100)
                {
                    TextBroadcaster.Broadcast(this, _table, BroadCastType.Status, LanguageSupport.Instance().Translate("@TR_STATUS_SIMFINISHED_QUICK", ((int)stop.TotalMilliseconds).ToString()));
                }
                else
                {
                    TextBroadcaster.Broadcast(this, _table, BroadCastType.Status, LanguageSupport.Instance().Translate("@TR_STATUS_SIMFINISHED", ((int)stop.TotalHours).ToString(), stop.Minutes.ToString(), stop.Seconds.ToString(), (stop.Milliseconds / 100).ToString()));
                }
            }

            // A failed steady run is rolled back to the snapshot stored as "pre-steady" by
            // bt_startsteady_Click.
            if (_currentmodeincore == "steady" && _engine.ErrorousRun)
            { 
                _engine.SendCommand("restore pre-steady");
            }

            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => { Refresh(); }));
                return;
            }
            else
            {
                this.Refresh();
            }
        }

        /// <summary>
        /// Entering the tab re-enables popups and re-registers all output listeners, but only once
        /// a model is loaded and a board is connected.
        /// </summary>
        protected override void OnTabPanelEntered()
        {
            if (pn != null && _engine.IsModelLoaded)
            {
                pn.AllowPopupPanels = true;
                ActivateOutputs();
            }
        }

        protected override void OnTabPanelLeft()
        {
        }

		/// <summary>
		/// Unregisters and then registers all listeners so entering the tab twice does not
		/// subscribe them twice. _isRunning is cleared for the call because InactivateOutputs skips
		/// its work while a run is active, then it is restored.
		/// </summary>
		private void ActivateOutputs()
		{
			bool oldrunning = _isRunning;
			_isRunning = false;
			InactivateOutputs();
			_isRunning = oldrunning;

			foreach (OutputTab tab in tc.TabPages)
			{
				tab.RegisterListeners();
			}

			bool first = true;

			foreach (Pipe pipe in _table.Pipes.Values)
			{
				if (pipe.PipeStyle is LiquidPipeStyle)
				{
					//Prepare for velocity recoloring of Pipe view
					RunTimeVariablesPool.Instance.ListenToVariable(pipe.GetParameterSumoName("XTSS"), pipe.PipeStyle as LiquidPipeStyle);
					
					//One thing... listen to at least one of the pipe variables so that we get subscribed to it also at SC engine, otherwise there won't be any updates
					if(first)
					{
						RunTimeVariablesPool.Instance.ListenToVariable(pipe.GetParameterSumoName("XTSS"), this);
						first = false;
					}
				}
			}

            // Listening to the simulation time keeps this panel subscribed to the time variable
            // that goes with every callback.
            RunTimeVariablesPool.Instance.ListenToVariable("Sumo__Time", this);
		}

		/// <summary>
		/// Removes the listeners added by ActivateOutputs, but only when no run is active, so
		/// outputs keep updating during a run.
		/// </summary>
		private void InactivateOutputs()
		{
			if(!_isRunning)
			{
				foreach (OutputTab tab in tc.TabPages)
				{
					tab.UnregisterListeners();
				}

				foreach (Pipe pipe in _table.Pipes.Values)
				{
					if (pipe.PipeStyle is LiquidPipeStyle)
					{
						RunTimeVariablesPool.Instance.UnlistenToVariable(pipe.GetParameterSumoName("XTSS"), pipe.PipeStyle as LiquidPipeStyle);
						RunTimeVariablesPool.Instance.UnlistenToVariable(pipe.GetParameterSumoName("XTSS"), this);
					}
				}

                RunTimeVariablesPool.Instance.UnlistenToVariable("Sumo__Time", this);
            }
		}

		public DyPanelTC GetChartTabs() { return this.tc; }

		/// <summary>
		/// Moves the given control's chart tabs into this panel and keeps the same tab selected.
		/// </summary>
		public void SetCharts(DyPanelTC chartTabs) 
		{
			tc.TabPages.Clear();
			tc.TabPages.AddRange(chartTabs.TabPages);
			tc.SelectTab(chartTabs.SelectedIndex);
		}

        #region IndirectRedraw

        public event EventHandler<CallbackEndedEventArgs> CallbackProcessed;

		/// <summary>
		/// Called when an engine callback batch begins; redrawing of the board and the selected
		/// output tab is held until OnCallbackEnded.
		/// </summary>
		public void OnCallbackStarted(object sender, EventArgs e)
		{
			this.SuspendDrawing();
		}

		public void OnCallbackEnded(object sender, CallbackEndedEventArgs e)
		{
			// Progress is current time over stop time; for example, time 12 of stop time 48 gives
			// 0.25. A stop time of 0 or less counts as complete (1.0).
			this._simprog = ((e.StopTime > 0) ? (e.Time / e.StopTime) : 1.0D);
			this.ResumeDrawing();

            if (CallbackProcessed != null)
            {
                // Subscribers are told only after drawing has resumed.
                CallbackProcessed(this, e);
            }
		}

		/// <summary>
		/// Marshals the suspend call synchronously to the UI thread, so the engine thread waits
		/// until drawing is held.
		/// </summary>
		private void SuspendDrawing()
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(() => { this.doSuspendDrawing(); }));
				return;
			}
			else
			{
				this.doSuspendDrawing();
			}
		}

		private void doSuspendDrawing()
		{
			if (pn != null)
			{
                pn.StartUpdate();
			}

            if (this.tc.SelectedTab != null)
			{
                (this.tc.SelectedTab as OutputTab).StartUpdate();
			}
		}

		/// <summary>
		/// Waits for the previously queued redraw to finish before queuing the next one. This keeps
		/// the engine from running ahead of the UI by more than one redraw.
		/// </summary>
		private void ResumeDrawing()
		{
			if (_endinvoke != null)
			{
				this.EndInvoke(_endinvoke);
				_endinvoke = null;
			}
			if (_refreshneeded)
			{
				if (this.InvokeRequired)
				{
					_endinvoke = this.BeginInvoke(new MethodInvoker(() => { this.doResumeDrawing(); }));
					return;
				}
				else
				{
					this.doResumeDrawing();
				}
			}
			else
			{
                // Without a pending refresh only the board leaves update mode, with no full redraw
                // requested.
                if (pn != null)
				{
                    pn.StopUpdate(_refreshneeded);
				}
			}
		}

		/// <summary>
		/// Ends update mode on the board and the selected output tab, and pushes progress to the
		/// taskbar. The taskbar is updated only when the whole percentage changes, tracked in
		/// _lastprog.
		/// </summary>
		private void doResumeDrawing()
		{
			try
			{
                if (pn != null)
				{
                    pn.StopUpdate(_refreshneeded);
				}
				if (_refreshneeded)
				{
					int progr = (int)(_simprog * 100);
					if (progr != _lastprog)
					{
                        TaskbarProgress.SetValue(ParentForm.Handle, progr, 100);
                        TaskbarProgress.SetState(ParentForm.Handle, TaskbarProgress.TaskbarStates.Normal);
						
						_lastprog = progr;
					}
				}
				if (this.tc.SelectedTab != null)
				{
                    (this.tc.SelectedTab as OutputTab).StopUpdate();
				}

				// Cleared after drawing so the next callback batch redraws only if a listener asks
				// for it again.
				_refreshneeded = false;

			}
			catch (Exception ex)
			{
				SumoLogger.LogException(ex);
			}
		}
        #endregion

		/// <summary>
		/// Undoes the subscriptions made in Init and empties the chart tabs. Init must run again
		/// before the panel is used with an engine.
		/// </summary>
		public void ClearControl()
		{
			_engine.SimulationFinished -= _engine_SimulationFinished;
			_engine.CoreMessageArrived -= _engine_CoreMessageArrived;
            LanguageSupport.Instance().LanguageChanged -= _lang_LanguageChanged;

			tc.TabPages.Clear();
			tc.SelectTab(-1);

            HasRun = false;
		}

        private const int WM_SETREDRAW = 11;

		/// <summary>
		/// Sets the idle button state for a newly loaded model, or disables everything if loading
		/// failed. It also enables or disables the algebraic, steady and dynamic tabs by model
		/// type.
		/// </summary>
		public void OnModelInitialized(object sender, ModelLoadedArgs e)
		{
			if (!e.Success)
			{
				SetButtonsEnabled(false);
                return;
			}

            SetButtonsEnabled(true);

            // A state loaded before the engine was initialized enabled hot start early;
            // SetButtonsEnabled(true) just disabled it again, so it is re-enabled once here.
            if (hackToEnableHotstart)
            {
                enableButton(bt_hotstart);
                hackToEnableHotstart = false;
            }

            if (pn != null)
            {
                pn.AllowPopupPanels = true;
            }

            foreach (Control c in this.tc.TabPages)
            {
                (c as OutputTab).UpdateFromEngine(_table.Project.Engine);
            }

            ActivateOutputs();

            //OBS (Algebraic should always come before dynamic, but they must be switched on before switching of).
            //Otherwise you would have to switch steady on before algebraic on, else it cannot be turned off.
			if (_table.Project.Engine.AlgebraicModel)
			{
				enableButton(pn_algebraic);
			}
			else
			{
				disableButton(pn_algebraic);
                // If the algebraic tab (index 0) is showing but the model has no algebraic part,
                // the dynamic tab (index 2) is selected instead.
                if (pn_left.SelectedIndex == 0)
                {
                    this.Invoke(new MethodInvoker(() => { pn_left.SelectTab(2); }));
                }
			}

			if (_table.Project.Engine.DynamicModel)
			{
				enableButton(pn_dynamic);
				enableButton(pn_steady);
			}
			else
			{
				disableButton(pn_dynamic);
				disableButton(pn_steady);
				// With no dynamic part, only the algebraic tab (index 0) remains usable, so it is
				// selected.
				this.Invoke(new MethodInvoker(() => { pn_left.SelectTab(0); }));
			}
            
			pn_left.RefreshButtons();
		}

		public void OnModelUnloaded(object sender, EventArgs e)
		{
            simulationTimer.Stop();
			SetButtonsEnabled(false);
			InactivateOutputs();
		}

		/// <summary>
		/// Marshals to the control's own thread when called from the core thread. It does not reset
		/// the background colour that disableButton and the start handlers set.
		/// </summary>
		private void enableButton(Control btn)
		{
			if (btn.InvokeRequired)
			{
				btn.Invoke(new MethodInvoker(() => { btn.Enabled = true; }));
				return;
			}
			btn.Enabled = true;
		}

		/// <summary>
		/// Enables or disables the stop-time and data-comm inputs and their units together, on the
		/// UI thread.
		/// </summary>
		private void SetSTDCEnabled(bool enabled)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(() => { SetSTDCEnabled(enabled); }));
				return;
			}

			cb_dcunit.Enabled = cb_stunit.Enabled = Txt_StopTime.Enabled = Txt_DataComm.Enabled = enabled;
		}

		/// <summary>
		/// Disables and greys the control on its own thread. Tab pages are passed here as well as
		/// buttons.
		/// </summary>
		private void disableButton(Control btn)
		{
			if (btn.InvokeRequired)
			{
				btn.Invoke(new MethodInvoker(() => 
				{ 
					btn.Enabled = false;
					btn.BackColor = System.Drawing.Color.LightGray;
				}));
				return;
			}
			btn.Enabled = false;
			btn.BackColor = System.Drawing.Color.LightGray;
		}

		/// <summary>
		/// true gives the idle state: start buttons on, while continue, pause and interrupt buttons
		/// stay off until the core reports a run. false disables every button.
		/// </summary>
		private void SetButtonsEnabled(bool enable)
		{
			if (enable)
			{
				this.enableButton(this.bt_coldstart);
				this.disableButton(this.bt_hotstart);
				this.disableButton(this.bt_pause);
				this.enableButton(this.bt_steadystatestart);
				this.enableButton(this.bt_startalgebraic);
				this.enableButton(this.bt_steadystart);
				this.disableButton(this.bt_interruptalgebraic);
				this.disableButton(this.bt_interruptsteady);
			}
			else
			{
				this.disableButton(this.bt_coldstart);
				this.disableButton(this.bt_hotstart);
				this.disableButton(this.bt_pause);
				this.disableButton(this.bt_steadystatestart);
				this.disableButton(this.bt_startalgebraic);
				this.disableButton(this.bt_steadystart);
				this.disableButton(this.bt_interruptalgebraic);
				this.disableButton(this.bt_interruptsteady);
			}
		}

		/// <summary>
		/// Continues dynamically from the engine's current state. Both times must be valid, and no
		/// other command may be pending.
		/// </summary>
		private void bt_hotstart_Click(object sender, EventArgs e)
		{
			if (double.IsNaN(this.StopTime) || double.IsNaN(this.DataComm))
			{
				SumoMessageBox.Show(LanguageSupport.Instance().Translate("@ERROR_SIMULATE_INVALIDTIMES"),
				                    LanguageSupport.Instance().Translate("@ERROR_GUI_TITLE"),
				                    MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

            if (CheckIfIsCoreBusy())
                return;
            simulationTimer.Start();
			_coreIsBusy = true;

            LastSimulation.StartType = "Hot start";
            LastSimulation.DataComm = Txt_DataComm.Text;
            LastSimulation.DataUnit = cb_dcunit.Text;
            LastSimulation.StopTime = Txt_StopTime.Text;
            LastSimulation.StopUnit = cb_stunit.Text;
            
            // "maptoic" is sent before "mode dynamic" and the start, so the core receives them in
            // that order before the run begins.
            _engine.SendCommand("maptoic");
            _engine.SendCommand("mode dynamic");    //Always!!

            this.SetButtonsEnabled(false);
            // Recorded values from an earlier run are cleared before listeners re-register for the
            // new run.
            RunTimeVariablesPool.Instance.Clear();
			this.ActivateOutputs();
			this.bt_hotstart.BackColor = System.Drawing.Color.Blue;
			StartContinueCore(true);
		}

		/// <summary>
		/// Starts an algebraic solve. The status timer is stopped, since the tick handler shows
		/// nothing in this mode.
		/// </summary>
		private void bt_startalgebraic_Click(object sender, EventArgs e)
		{
			if (CheckIfIsCoreBusy())
				return;
            simulationTimer.Stop();
			_coreIsBusy = true;

            LastSimulation.Reset();
            LastSimulation.StartType = "Algebraic";

            this.SetButtonsEnabled(false);

            // The blocking send ensures the "pre-algebraic" snapshot exists before the mode
            // changes.
            _engine.Core.CSumo_Command_Send_Blocking("store pre-algebraic");
            _engine.SendCommand("mode algebraic");

            RunTimeVariablesPool.Instance.Clear();
            this.ActivateOutputs();
            this.bt_startalgebraic.BackColor = System.Drawing.Color.Blue;
            this.HasRun = _engine.Initialized;
            this._start = System.DateTime.Now;
            // Fixed arguments: a stop time of 0 and a data-comm interval of one day (86,400,000
            // ms), independent of the text boxes.
            _engine.Start(0, 24 * 3600 * 1000);
        }

        /// <summary>
        /// Starts a dynamic run from the cold-start inputs that the working table builds for the
        /// core. Like hot start, it needs valid times and an idle core.
        /// </summary>
        internal void bt_coldstart_Click(object sender, EventArgs e)
        {
			if(double.IsNaN(this.StopTime) || double.IsNaN(this.DataComm))
			{
				SumoMessageBox.Show(LanguageSupport.Instance().Translate("@ERROR_SIMULATE_INVALIDTIMES"),
				                    LanguageSupport.Instance().Translate("@ERROR_GUI_TITLE"),
				                    MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			
			if (CheckIfIsCoreBusy())
				return;
            simulationTimer.Start();
			_coreIsBusy = true;

            LastSimulation.StartType = "Cold start";
            LastSimulation.DataComm = Txt_DataComm.Text;
            LastSimulation.DataUnit = cb_dcunit.Text;
            LastSimulation.StopTime = Txt_StopTime.Text;
            LastSimulation.StopUnit = cb_stunit.Text;

            this.SetButtonsEnabled(false);
            
            _engine.SendCommand("mode dynamic");

            // Cold-start input commands go out after the mode switch and before the engine is
            // started.
            foreach (string cmd in _table.GetInputCommandsForCore(_engine.Core, SCSType.ColdStart))
            {
                _engine.Core.CSumo_Command_Send(cmd);
            }

            RunTimeVariablesPool.Instance.Clear();
            ActivateOutputs();

			this.bt_coldstart.BackColor = System.Drawing.Color.Blue;
			StartContinueCore(true);
		}
		
		/// <summary>
		/// Starts (true) or continues (false) the engine with the current stop time and data comm
		/// in milliseconds. On success the entered texts are stored in the current scenario's
		/// results. Core exceptions are shown to the user rather than thrown.
		/// </summary>
		private void StartContinueCore(bool start)
		{
            try
            {
				this._start = System.DateTime.Now;

                if (start)
                {
                    _engine.Start(this.StopTime, this.DataComm);
                }
                else
                {
                    _engine.Continue(this.StopTime, this.DataComm);
                }

                this.HasRun = _engine.Initialized;
            
                this.Project.CurrentScenario.ResultsData.StopTime = this.Txt_StopTime.Text;
                this.Project.CurrentScenario.ResultsData.DataComm = this.Txt_DataComm.Text;
            }
            catch (Exception ex)
            {
                SumoMessageBox.Show("Core error:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

		}

		private void bt_pause_Click(object sender, EventArgs e)
		{
			if (CheckIfIsCoreBusy())
				return;
			// Set before branching. It is cleared when the core reports pause or continue, or when
			// the entered times are invalid.
			_coreIsBusy = true;

			// The same button pauses a running engine and otherwise continues it; _isRunning
			// decides which.
			if (_isRunning)
			{
                try
                {
                    //Pause core
                    _engine.Pause();
                    simulationTimer.Stop();
                }
                catch (Exception ex)
                {
                    SumoMessageBox.Show("Core error:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
			else
			{
				if (double.IsNaN(this.StopTime) || double.IsNaN(this.DataComm))
				{
					SumoMessageBox.Show(LanguageSupport.Instance().Translate("@ERROR_SIMULATE_INVALIDTIMES"),
					                    LanguageSupport.Instance().Translate("@ERROR_GUI_TITLE"),
					                    MessageBoxButtons.OK, MessageBoxIcon.Error);
					_coreIsBusy = false;
					return;
				}

                TextBroadcaster.Broadcast(this, this, BroadCastType.Status, LanguageSupport.Instance().Translate("@TR_STATUS_SIMCONTINUE"));
                LastSimulation.StartType = "Continue";
                LastSimulation.DataComm = Txt_DataComm.Text;
                LastSimulation.DataUnit = cb_dcunit.Text;
                LastSimulation.StopTime = Txt_StopTime.Text;
                LastSimulation.StopUnit = cb_stunit.Text;
                
                this.SetButtonsEnabled(false);
                RunTimeVariablesPool.Instance.Clear();
				this.ActivateOutputs();
				this.bt_pause.BackColor = System.Drawing.Color.Blue;

				// Continue keeps the engine's existing state instead of starting from scratch.
				StartContinueCore(false);
                
                simulationTimer.Start();
			}
		}

        /// <summary>
        /// Writes the last recorded texts and unit indexes, which match the inputs after each
        /// change handler, as attributes of a single Simulate element.
        /// </summary>
        public void ObjectXML(IStringBuilder sbuilder, string tab)
        {
            sbuilder.Append(tab + "<Simulate");
            ProjectXmlHelper.AddXmlParam(sbuilder, "StopTime", this._lastStopTime);
            ProjectXmlHelper.AddXmlParam(sbuilder, "StopTimeUnit", this._lastStopUnit.ToString());
            ProjectXmlHelper.AddXmlParam(sbuilder, "DataComm", this._lastDataComm);
            ProjectXmlHelper.AddXmlParam(sbuilder, "DataCommUnit", this._lastDataUnit.ToString());
            sbuilder.Append(" />\n");
        }

        /// <summary>
        /// Restores the inputs on the UI thread, using "1" and units day (1) and hour (2) when
        /// attributes are missing. Setting the values fires the change handlers, which may record
        /// undo commands while the undo manager is inactive.
        /// </summary>
        public void FromXML(System.Xml.XmlNode node)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => { FromXML(node); }));
                return;
            }

            Txt_StopTime.Text = ProjectXmlHelper.ReadParamString(node, "StopTime", "1");
            Txt_DataComm.Text = ProjectXmlHelper.ReadParamString(node, "DataComm", "1");
            cb_stunit.SelectedIndex = ProjectXmlHelper.ReadParamInt(node, "StopTimeUnit", 1);
            cb_dcunit.SelectedIndex = ProjectXmlHelper.ReadParamInt(node, "DataCommUnit", 2);
        }

        #region IVariablesListener Members

		public void SetVariable(double time, double value)
		{
		}

		public void SetVariable(double time, string value)
		{
		}

		private int _lastprog;

		/// <summary>
		/// Returns false for this listener.
		/// </summary>
		public bool GetAlways() { return false; }

		/// <summary>
		/// Any value delivered through this listener only flags that the next callback end should
		/// redraw fully.
		/// </summary>
		public void LoadSystemStateValue(double value)
		{
            this._refreshneeded = true;
		}
        
        private bool hackToEnableHotstart;

        
        /// <summary>
        /// Handles a loaded system state: hot start becomes possible. If the engine is not yet
        /// initialized, the flag lets OnModelInitialized enable hot start again.
        /// </summary>
        public void OnEngineSystemStateLoaded(object sender, StringEventArgs e)
        {
            HasRun = true;

            this.enableButton(bt_hotstart);
            
            hackToEnableHotstart = !_engine.Initialized;
        }

        /// <summary>
        /// Redraws the board on the UI thread, if one is connected.
        /// </summary>
        public void Empty()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => { Empty(); }));
                return;
            }

            if (pn != null)
            {
                pn.Refresh();
            }
        }
		
		/// <summary>
		/// Reapplies the project's saved splitter positions whenever the panel is shown.
		/// </summary>
		private void Simulate_VisibleChanged(object sender, EventArgs e)
		{
			if (this.Visible && _table != null && _table.Project != null)
			{
				fp.VerticalSplit = _table.Project.VerticalSplitterPercentagle;
				fp.HorizontalSplit = _table.Project.HorizontalSplitterPercentagle;
			}
		}


        #endregion

        #region IVariablesListener Members


        /// <summary>
        /// Marks that the next callback end should redraw fully.
        /// </summary>
        public void DrawAllowedNow()
        {
            this._refreshneeded = true;
        }

        #endregion

		/// <summary>
		/// Writes an Excel report of the project from the template in the process code folder into
		/// a file the user chooses. All three report buttons share this handler.
		/// </summary>
		private void bt_report_Click(object sender, EventArgs e)
		{
			SaveFileDialog savefile = new SaveFileDialog();
			savefile.Title = "Choose report location";
			savefile.FileName = Project.Name + ".xlsx";
			savefile.Filter = "Excel files (*.xlsx)|*.xlsx";

			if (savefile.ShowDialog() != DialogResult.OK)
				return;

			string path = System.IO.Path.Combine(GlobalSumo.Settings.ProgramSettings.GetProcessCodeFolderPath(), @"Templates/reporttemplate.xlsx");
			ReportProject oo = new ReportProject(path);
			oo.Begin(savefile.FileName);
			oo.Write(_table.Project);
			TextBroadcaster.Broadcast(this, this, BroadCastType.StatusTemp, LanguageSupport.Instance().Translate("@TR_STATUS_REPORTSUCCEED", oo.ReportMaker.FileName));
			oo.Close();
		}

		#region OutputTab Rename

		/// <summary>
		/// A right-click on a chart tab's button selects that tab and opens the rename and delete
		/// menu.
		/// </summary>
		private void tc_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				for (int i = 0; i < tc.TabCount; i++)
				{
					if (tc.GetTabRect(i).Contains(e.Location))
					{
						tc.SelectTab(i);
						tabsContextMenu.Show(tc, e.Location);
					}
				}
			}
		}

		/// <summary>
		/// Only double-clicks within the tab-button strip's horizontal range are checked against
		/// the tab rectangles before a rename starts.
		/// </summary>
		private void tc_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (e.Location.X >= tc.UIButtonStartX && e.Location.X <= tc.UIButtonEndX)
				{
					for (int i = 0; i < tc.TabCount; i++)
					{
						if (tc.GetTabRect(i).Contains(e.Location))
						{
							tc.SelectTab(i);
							RenameOutputTab(sender, e);
							return;
						}
					}
				}
			}
		}

		private void tb_renametab_Leave(object sender, EventArgs e)
		{
			tb_renametab.Visible = false;
			tc.RefreshButtons();
		}

		/// <summary>
		/// Lays the hidden text box over the selected tab's button and selects all of its text for
		/// editing in place.
		/// </summary>
		private void RenameOutputTab(object sender, EventArgs e)
		{
			if (tc.SelectedIndex >= 0)
			{
				int i = tc.SelectedIndex;
				System.Drawing.Rectangle rect = tc.GetTabRect(i);
				tb_renametab.Left = rect.Left;
				tb_renametab.Top = rect.Top;
				tb_renametab.Width = rect.Width;
				tb_renametab.Height = rect.Height;

				tb_renametab.Text = tc.SelectedTab.Text;
				tb_renametab.Visible = true;
				tb_renametab.Focus();
				tb_renametab.SelectionStart = 0;
				tb_renametab.SelectionLength = tb_renametab.Text.Length;
			}
		}

		/// <summary>
		/// Enter applies a non-blank name through an undoable command; Escape cancels. Both hide
		/// the box and redraw the tab buttons.
		/// </summary>
		private void tb_renametab_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
                if (tc.SelectedIndex >= 0 && !string.IsNullOrWhiteSpace(tb_renametab.Text))
				{
					UndoManager.Instance.Execute(new CommandRenameOutputTab(Project, tc.SelectedTab as OutputTab, tc, tb_renametab.Text));
				}
				e.Handled = true;
				tb_renametab.Visible = false;
				tc.RefreshButtons();
				return;
			}
			if (e.KeyChar == (char)Keys.Escape)
			{
				tb_renametab.Visible = false;
				e.Handled = true;
				tc.RefreshButtons();
				return;
			}
		}

		private void mi_rename_Click(object sender, EventArgs e)
		{
			RenameOutputTab(sender, e);
		}

		/// <summary>
		/// Deletes the selected output tab through the undo manager, so it can be undone.
		/// </summary>
		private void mi_delete_Click(object sender, EventArgs e)
		{
			if (tc.SelectedIndex >= 0)
			{
				UndoManager.Instance.Execute(new CommandDeleteOutputTab(Project, tc.SelectedTab as OutputTab, tc));
			}
		}

		#endregion

		/// <summary>
		/// Saves the splitter positions into the project; Init and Simulate_VisibleChanged read
		/// them back.
		/// </summary>
		private void fp_SplitterMoved(object sender, EventArgs e)
		{
			_table.Project.VerticalSplitterPercentagle = fp.VerticalSplit;
			_table.Project.HorizontalSplitterPercentagle = fp.HorizontalSplit;
		}

		/// <summary>
		/// Starts a steady-state solve with fixed stop time 0 and a one-day data-comm interval.
		/// </summary>
		private void bt_startsteady_Click(object sender, EventArgs e)
		{
			if (CheckIfIsCoreBusy())
				return;
			_coreIsBusy = true;

            LastSimulation.Reset();
            LastSimulation.StartType = "Steady";
            SetButtonsEnabled(false);

            // The blocking "store pre-steady" call completes before the mode switch;
            // _engine_SimulationFinished restores this snapshot if the run fails.
            _engine.Core.CSumo_Command_Send_Blocking("store pre-steady");
    		_engine.SendCommand("mode steady");

            RunTimeVariablesPool.Instance.Clear();
			ActivateOutputs();

			this.bt_steadystart.BackColor = System.Drawing.Color.Blue;
            HasRun = _engine.Initialized;
			_start = System.DateTime.Now;
            _engine.Start(0, 24 * 3600 * 1000);
			simulationTimer.Start();
		}

		/// <summary>
		/// Runs a steady solve and then a dynamic hot start. The trigger flag must be set before
		/// the steady start, which _engine_SimulationFinished reads to chain the hot start.
		/// </summary>
		private void bt_steadystatestart_Click(object sender, EventArgs e)
		{
			if (CheckIfIsCoreBusy())
				return;
            simulationTimer.Start();
			_triggerDynamicRun = true;
			bt_startsteady_Click(sender, e);

            // Runs after bt_startsteady_Click, which reset LastSimulation to "Steady", so these
            // values replace that entry.
            LastSimulation.StartType = "Steadystate start";
            LastSimulation.DataComm = Txt_DataComm.Text;
            LastSimulation.DataUnit = cb_dcunit.Text;
            LastSimulation.StopTime = Txt_StopTime.Text;
            LastSimulation.StopUnit = cb_stunit.Text;
			
			this.bt_steadystatestart.BackColor = System.Drawing.Color.Blue;
		}

		/// <summary>
		/// Scales the tab button height from 20 at the base scale; for example, DPIScale 1.5 gives
		/// 30. It then re-lays the button columns.
		/// </summary>
		public void DPIChanged(object sender, DPIChangedEventArgs e)
		{
			tc.ButtonHeight = (int)((20) * Constants.DPI.DPIScale);
			pn_left.ButtonHeight = tc.ButtonHeight;

			ResizeTopLeft();
		}

        private void ResizeTopLeft()
        {
            pn_dynamic.UpdateLayout();
            pn_steady.UpdateLayout();
            pn_algebraic.UpdateLayout();
        }

		/// <summary>
		/// Interrupts the steady solve by pausing the engine. The busy flag is cleared when the
		/// core reports the pause.
		/// </summary>
		private void bt_interrputsteady_Click(object sender, EventArgs e)
		{
			if (CheckIfIsCoreBusy())
				return;
			_coreIsBusy = true;
			this.bt_interruptsteady.BackColor = System.Drawing.Color.Blue;
			try
			{
				this._engine.Pause();
			}
            catch (Exception ex)
            {
                SumoMessageBox.Show("Core error:\n\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
		}

		/// <summary>
		/// Runs every 500 ms while started. In dynamic mode it splits the simulated days into
		/// d/h/m/s; for example, 1.5104 days gives 1 d, then 12.2496 h gives 12 h, then 14.976 min
		/// gives 14 min and 58.56 s, shown as "1d 12h 14m 58.560s". In steady mode it shows the
		/// solver progress variable when the engine has it.
		/// </summary>
		private void simulationTimer_Tick(object sender, EventArgs e)
		{
            if (_currentmodeincore == "dynamic")
            {
                double timeInDays = this._engine.GetCurrentSimTimeInDays();
                int days = (int) timeInDays;
                timeInDays -= days;
                timeInDays *= 24;
                int hours = (int) timeInDays;
                timeInDays -= hours;
                timeInDays *= 60;
                int minutes = (int) timeInDays;
                timeInDays -= minutes;
                timeInDays *= 60;

                // The invariant culture keeps the decimal point fixed whatever the user's locale.
                string time = string.Format("{0}d {1}h {2}m {3}s", days, hours, minutes, timeInDays.ToString("0.000", CultureInfo.InvariantCulture));

                TextBroadcaster.Broadcast(this, this, BroadCastType.Status,  LanguageSupport.Instance().Translate("@TR_STATUS_SIMINPROGRESS", time)); 
                return;
            }
            if (_currentmodeincore == "steady")
            {
                if ( _engine.Variables.ContainsKey("Sumo__AlgebraicSolver_Progress"))
                {
                    
                    TextBroadcaster.Broadcast(this, this, BroadCastType.Status, LanguageSupport.Instance().Translate("@TR_SIMULATE_LABEL_STEADYSTATESTATUS", DConv.Reformat(_engine.Core.CSumo_Var_Get("Sumo__AlgebraicSolver_Progress"),1)));
                }
                return;
            }
        }

		/// <summary>
		/// Shows a warning and returns true while a previous command is still pending; callers must
		/// then return without sending anything.
		/// </summary>
		private bool CheckIfIsCoreBusy()
		{
			if (_coreIsBusy)
			{
				SumoMessageBox.Show(LanguageSupport.Instance().Translate("@WARNING_SIMULATE_COREISBUSY"),
				                    LanguageSupport.Instance().Translate("@WARNING_GUI_TITLE"),
				                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return true;
			}
			return false;
		}

        /// <summary>
        /// Any resize of one of the three button tabs re-lays all three.
        /// </summary>
        private void pn_dynamic_SizeChanged(object sender, EventArgs e)
        {
            ResizeTopLeft();
        }

        private void pn_steady_Resize(object sender, EventArgs e)
        {
            ResizeTopLeft();
        }

        private void pn_algebraic_Resize(object sender, EventArgs e)
        {
            ResizeTopLeft();
        }

        #region Windows Form Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label lb_variables;
        private System.Windows.Forms.ToolStripMenuItem addUnitToDiagramToolStripMenuItem;
        private Sumo.GUI.Basic.Panels.DyPanel pn_locals;
        private System.Windows.Forms.ContextMenuStrip cm_unit;
        private System.Windows.Forms.ToolStripMenuItem removeUnitFromDiagramToolStripMenuItem;
        private Sumo.GUI.Basic.Panels.DyPanel pn_right;
        private System.Windows.Forms.TextBox Txt_DataComm;
        private System.Windows.Forms.Label lb_datacomm;
        private System.Windows.Forms.TextBox Txt_StopTime;
        private System.Windows.Forms.Label lb_stoptime;
        private System.Windows.Forms.ComboBox cb_dcunit;
        private System.Windows.Forms.ComboBox cb_stunit;
        private System.Windows.Forms.TableLayoutPanel tlp_stdc;
        private System.Windows.Forms.ContextMenuStrip tabsContextMenu;
        private System.Windows.Forms.ToolStripMenuItem mi_delete;
        private System.Windows.Forms.ToolStripMenuItem mi_rename;
        private System.Windows.Forms.TextBox tb_renametab;
        /// <summary>
        /// Output chart tabs shown under the drawing board; each page is handled as an OutputTab.
        /// </summary>
        private Sumo.GUI.Basic.Panels.DyPanelTC tc;
        private Sumo.GUI.Basic.Panels.FourPanelControl fp;
        /// <summary>
        /// Tab control holding the algebraic, steady and dynamic button columns at indexes 0, 1 and
        /// 2.
        /// </summary>
        private Sumo.GUI.Basic.Panels.DyPanelTC pn_left;
        /// <summary>
        /// Status timer; the designer sets a 500 ms interval, and Tick runs simulationTimer_Tick.
        /// </summary>
        private System.Windows.Forms.Timer simulationTimer;
        /// <summary>
        /// Public so that code outside the panel can reach the cold-start button;
        /// bt_coldstart_Click is internal for the same reason.
        /// </summary>
        public Sumo.GUI.Basic.Buttons.SimulateButton bt_coldstart;
        private Sumo.GUI.Basic.Buttons.SimulateButton bt_steadystatestart;
        private Sumo.GUI.Basic.Buttons.SimulateButton bt_hotstart;
        private Sumo.GUI.Basic.Buttons.SimulateButton bt_pause;
        private Sumo.GUI.Basic.Buttons.SimulateButton bt_steadystart;
        private Sumo.GUI.Basic.Buttons.SimulateButton bt_interruptsteady;
        private Sumo.GUI.Basic.Buttons.SimulateButton bt_startalgebraic;
        private Sumo.GUI.Basic.Buttons.SimulateButton bt_interruptalgebraic;
        internal Sumo.GUI.Basic.Buttons.SimulateButton bt_dreport;
        private Sumo.GUI.Basic.Panels.DyVerticalLayout pn_dynamic;
        private Sumo.GUI.Basic.Panels.DyVerticalLayout pn_steady;
        internal Sumo.GUI.Basic.Buttons.SimulateButton bt_sreport;
        private Sumo.GUI.Basic.Panels.DyVerticalLayout pn_algebraic;
        internal Sumo.GUI.Basic.Buttons.SimulateButton bt_areport;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer components container, which owns the timer and the context
            // menus.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.addUnitToDiagramToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cm_unit = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.removeUnitFromDiagramToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabsContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_delete = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_rename = new System.Windows.Forms.ToolStripMenuItem();
            this.fp = new Sumo.GUI.Basic.Panels.FourPanelControl();
            this.pn_locals = new Sumo.GUI.Basic.Panels.DyPanel();
            this.lb_variables = new System.Windows.Forms.Label();
            this.tc = new Sumo.GUI.Basic.Panels.DyPanelTC();
            this.tb_renametab = new System.Windows.Forms.TextBox();
            this.pn_left = new Sumo.GUI.Basic.Panels.DyPanelTC();
            this.pn_algebraic = new Sumo.GUI.Basic.Panels.DyVerticalLayout();
            this.bt_areport = new Sumo.GUI.Basic.Buttons.SimulateButton();
            this.bt_interruptalgebraic = new Sumo.GUI.Basic.Buttons.SimulateButton();
            this.bt_startalgebraic = new Sumo.GUI.Basic.Buttons.SimulateButton();
            this.pn_steady = new Sumo.GUI.Basic.Panels.DyVerticalLayout();
            this.bt_sreport = new Sumo.GUI.Basic.Buttons.SimulateButton();
            this.bt_interruptsteady = new Sumo.GUI.Basic.Buttons.SimulateButton();
            this.bt_steadystart = new Sumo.GUI.Basic.Buttons.SimulateButton();
            this.pn_right = new Sumo.GUI.Basic.Panels.DyPanel();
            this.pn_dynamic = new Sumo.GUI.Basic.Panels.DyVerticalLayout();
            this.bt_dreport = new Sumo.GUI.Basic.Buttons.SimulateButton();
            this.tlp_stdc = new System.Windows.Forms.TableLayoutPanel();
            this.cb_dcunit = new System.Windows.Forms.ComboBox();
            this.lb_datacomm = new System.Windows.Forms.Label();
            this.cb_stunit = new System.Windows.Forms.ComboBox();
            this.Txt_StopTime = new System.Windows.Forms.TextBox();
            this.Txt_DataComm = new System.Windows.Forms.TextBox();
            this.lb_stoptime = new System.Windows.Forms.Label();
            this.bt_pause = new Sumo.GUI.Basic.Buttons.SimulateButton();
            this.bt_steadystatestart = new Sumo.GUI.Basic.Buttons.SimulateButton();
            this.bt_hotstart = new Sumo.GUI.Basic.Buttons.SimulateButton();
            this.bt_coldstart = new Sumo.GUI.Basic.Buttons.SimulateButton();
            this.simulationTimer = new System.Windows.Forms.Timer(this.components);
            this.cm_unit.SuspendLayout();
            this.tabsContextMenu.SuspendLayout();
            this.fp.SuspendLayout();
            this.pn_locals.SuspendLayout();
            this.tc.SuspendLayout();
            this.pn_left.SuspendLayout();
            this.pn_algebraic.SuspendLayout();
            this.pn_steady.SuspendLayout();
            this.pn_right.SuspendLayout();
            this.pn_dynamic.SuspendLayout();
            this.tlp_stdc.SuspendLayout();
            this.SuspendLayout();
            // 
            // addUnitToDiagramToolStripMenuItem
            // 
            this.addUnitToDiagramToolStripMenuItem.Name = "addUnitToDiagramToolStripMenuItem";
            this.addUnitToDiagramToolStripMenuItem.Size = new System.Drawing.Size(259, 26);
            this.addUnitToDiagramToolStripMenuItem.Text = "add unit to diagram";
            // 
            // cm_unit
            // 
            this.cm_unit.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.cm_unit.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addUnitToDiagramToolStripMenuItem,
            this.removeUnitFromDiagramToolStripMenuItem});
            this.cm_unit.Name = "cm_unit";
            this.cm_unit.Size = new System.Drawing.Size(260, 56);
            // 
            // removeUnitFromDiagramToolStripMenuItem
            // 
            this.removeUnitFromDiagramToolStripMenuItem.Name = "removeUnitFromDiagramToolStripMenuItem";
            this.removeUnitFromDiagramToolStripMenuItem.Size = new System.Drawing.Size(259, 26);
            this.removeUnitFromDiagramToolStripMenuItem.Text = "remove unit from diagram";
            // 
            // tabsContextMenu
            // 
            this.tabsContextMenu.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.tabsContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_delete,
            this.mi_rename});
            this.tabsContextMenu.Name = "tabsContextMenu";
            this.tabsContextMenu.Size = new System.Drawing.Size(139, 56);
            // 
            // mi_delete
            // 
            this.mi_delete.Name = "mi_delete";
            this.mi_delete.Size = new System.Drawing.Size(138, 26);
            this.mi_delete.Text = "Delete";
            this.mi_delete.Click += new System.EventHandler(this.mi_delete_Click);
            // 
            // mi_rename
            // 
            this.mi_rename.Name = "mi_rename";
            this.mi_rename.Size = new System.Drawing.Size(138, 26);
            this.mi_rename.Text = "Rename";
            this.mi_rename.Click += new System.EventHandler(this.mi_rename_Click);
            // 
            // fp
            // 
            this.fp.AutoScroll = true;
            this.fp.BackColor = System.Drawing.Color.White;
            this.fp.BottomLeft = this.pn_locals;
            this.fp.BottomRight = this.tc;
            this.fp.Controls.Add(this.pn_locals);
            this.fp.Controls.Add(this.tc);
            this.fp.Controls.Add(this.pn_left);
            this.fp.Controls.Add(this.pn_right);
            this.fp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fp.HorizontalSplit = 0.5F;
            this.fp.Location = new System.Drawing.Point(0, 0);
            this.fp.Margin = new System.Windows.Forms.Padding(4);
            this.fp.MinSize = 50;
            this.fp.Name = "fp";
            this.fp.PanelsBackBottom = System.Drawing.Color.White;
            this.fp.PanelsBackTop = System.Drawing.Color.LightBlue;
            this.fp.Size = new System.Drawing.Size(1159, 779);
            this.fp.TabIndex = 5;
            this.fp.TopLeft = this.pn_left;
            this.fp.TopRight = this.pn_right;
            this.fp.VerticalSplit = 0.5F;
            this.fp.SplitterMoved += new System.EventHandler(this.fp_SplitterMoved);
            // 
            // pn_locals
            // 
            this.pn_locals.AutoVertical = false;
            this.pn_locals.BackColor = System.Drawing.Color.White;
            this.pn_locals.Controls.Add(this.lb_variables);
            this.pn_locals.Location = new System.Drawing.Point(10, 394);
            this.pn_locals.Margin = new System.Windows.Forms.Padding(4);
            this.pn_locals.Name = "pn_locals";
            this.pn_locals.ShowScrollbars = false;
            this.pn_locals.Size = new System.Drawing.Size(564, 375);
            this.pn_locals.TabIndex = 0;
            // 
            // lb_variables
            // 
            this.lb_variables.AutoSize = true;
            this.lb_variables.BackColor = System.Drawing.Color.White;
            this.lb_variables.Dock = System.Windows.Forms.DockStyle.Top;
            this.lb_variables.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lb_variables.ForeColor = System.Drawing.Color.Navy;
            this.lb_variables.Location = new System.Drawing.Point(0, 0);
            this.lb_variables.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lb_variables.Name = "lb_variables";
            this.lb_variables.Size = new System.Drawing.Size(72, 21);
            this.lb_variables.TabIndex = 4;
            this.lb_variables.Text = "variables";
            // 
            // tc
            // 
            this.tc.AllowDrop = true;
            this.tc.BackColor = System.Drawing.Color.White;
            this.tc.ButtonHeight = 20;
            this.tc.ButtonLineRightMargin = 20;
            this.tc.Controls.Add(this.tb_renametab);
            this.tc.FirstButtonX = 0;
            this.tc.HoverFont = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold);
            this.tc.Location = new System.Drawing.Point(584, 394);
            this.tc.Margin = new System.Windows.Forms.Padding(15, 4, 15, 4);
            this.tc.Name = "tc";
            this.tc.Padding = new System.Windows.Forms.Padding(0, 20, 0, 0);
            this.tc.Size = new System.Drawing.Size(565, 375);
            this.tc.TabButtonStyle = Sumo.GUI.Basic.Panels.TabButtonStyle.Normal;
            this.tc.TabIndex = 1;
            this.tc.TitleMargin = 2F;
            this.tc.MouseClick += new System.Windows.Forms.MouseEventHandler(this.tc_MouseClick);
            this.tc.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.tc_MouseDoubleClick);
            // 
            // tb_renametab
            // 
            this.tb_renametab.Location = new System.Drawing.Point(11, 22);
            this.tb_renametab.Margin = new System.Windows.Forms.Padding(4);
            this.tb_renametab.Name = "tb_renametab";
            this.tb_renametab.Size = new System.Drawing.Size(132, 22);
            this.tb_renametab.TabIndex = 0;
            this.tb_renametab.Visible = false;
            this.tb_renametab.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tb_renametab_KeyPress);
            this.tb_renametab.Leave += new System.EventHandler(this.tb_renametab_Leave);
            // 
            // pn_left
            // 
            this.pn_left.BackColor = System.Drawing.Color.White;
            this.pn_left.ButtonHeight = 20;
            this.pn_left.ButtonLineRightMargin = 0;
            this.pn_left.Controls.Add(this.pn_algebraic);
            this.pn_left.Controls.Add(this.pn_steady);
            this.pn_left.FirstButtonX = 0;
            this.pn_left.HoverFont = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold);
            this.pn_left.Location = new System.Drawing.Point(10, 10);
            this.pn_left.Name = "pn_left";
            this.pn_left.Padding = new System.Windows.Forms.Padding(0, 20, 0, 0);
            this.pn_left.Size = new System.Drawing.Size(564, 374);
            this.pn_left.TabButtonStyle = Sumo.GUI.Basic.Panels.TabButtonStyle.Normal;
            this.pn_left.TabIndex = 6;
            this.pn_left.TitleMargin = 2F;
            // 
            // pn_algebraic
            // 
            this.pn_algebraic.AutoHorizontal = false;
            this.pn_algebraic.AutoHorizontalVal = 0;
            this.pn_algebraic.AutoScrollMargin = new System.Drawing.Size(0, 5);
            this.pn_algebraic.AutoVertical = true;
            this.pn_algebraic.AutoVerticalVal = 0;
            this.pn_algebraic.Controls.Add(this.bt_areport);
            this.pn_algebraic.Controls.Add(this.bt_interruptalgebraic);
            this.pn_algebraic.Controls.Add(this.bt_startalgebraic);
            this.pn_algebraic.LayoutPaddingBetween = 5;
            this.pn_algebraic.LayoutPaddingLeft = 5;
            this.pn_algebraic.LayoutPaddingRight = 5;
            this.pn_algebraic.Location = new System.Drawing.Point(396, 74);
            this.pn_algebraic.Name = "pn_algebraic";
            this.pn_algebraic.ShowScrollbars = false;
            this.pn_algebraic.Size = new System.Drawing.Size(200, 218);
            this.pn_algebraic.TabIndex = 1;
            this.pn_algebraic.Resize += new System.EventHandler(this.pn_algebraic_Resize);
            // 
            // bt_areport
            // 
            this.bt_areport.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_areport.Icon = null;
            this.bt_areport.Location = new System.Drawing.Point(-30, 117);
            this.bt_areport.Margin = new System.Windows.Forms.Padding(1);
            this.bt_areport.Name = "bt_areport";
            this.bt_areport.Size = new System.Drawing.Size(361, 48);
            this.bt_areport.TabIndex = 27;
            this.bt_areport.Text = "report";
            this.bt_areport.Click += new System.EventHandler(this.bt_report_Click);
            // 
            // bt_interruptalgebraic
            // 
            this.bt_interruptalgebraic.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_interruptalgebraic.Icon = null;
            this.bt_interruptalgebraic.Location = new System.Drawing.Point(-42, 57);
            this.bt_interruptalgebraic.Margin = new System.Windows.Forms.Padding(1);
            this.bt_interruptalgebraic.Name = "bt_interruptalgebraic";
            this.bt_interruptalgebraic.Size = new System.Drawing.Size(344, 48);
            this.bt_interruptalgebraic.TabIndex = 1;
            this.bt_interruptalgebraic.Text = "interrupt algebraic";
            // 
            // bt_startalgebraic
            // 
            this.bt_startalgebraic.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_startalgebraic.Icon = null;
            this.bt_startalgebraic.Location = new System.Drawing.Point(1, 5);
            this.bt_startalgebraic.Margin = new System.Windows.Forms.Padding(1);
            this.bt_startalgebraic.Name = "bt_startalgebraic";
            this.bt_startalgebraic.Size = new System.Drawing.Size(344, 48);
            this.bt_startalgebraic.TabIndex = 0;
            this.bt_startalgebraic.Text = "start algebraic";
            this.bt_startalgebraic.Click += new System.EventHandler(this.bt_startalgebraic_Click);
            // 
            // pn_steady
            // 
            this.pn_steady.AutoHorizontal = false;
            this.pn_steady.AutoHorizontalVal = 0;
            this.pn_steady.AutoScrollMargin = new System.Drawing.Size(0, 5);
            this.pn_steady.AutoVertical = true;
            this.pn_steady.AutoVerticalVal = 0;
            this.pn_steady.Controls.Add(this.bt_sreport);
            this.pn_steady.Controls.Add(this.bt_interruptsteady);
            this.pn_steady.Controls.Add(this.bt_steadystart);
            this.pn_steady.LayoutPaddingBetween = 5;
            this.pn_steady.LayoutPaddingLeft = 5;
            this.pn_steady.LayoutPaddingRight = 5;
            this.pn_steady.Location = new System.Drawing.Point(243, 160);
            this.pn_steady.Name = "pn_steady";
            this.pn_steady.ShowScrollbars = false;
            this.pn_steady.Size = new System.Drawing.Size(200, 204);
            this.pn_steady.TabIndex = 0;
            this.pn_steady.Resize += new System.EventHandler(this.pn_steady_Resize);
            // 
            // bt_sreport
            // 
            this.bt_sreport.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_sreport.Icon = null;
            this.bt_sreport.Location = new System.Drawing.Point(11, 136);
            this.bt_sreport.Margin = new System.Windows.Forms.Padding(1);
            this.bt_sreport.Name = "bt_sreport";
            this.bt_sreport.Size = new System.Drawing.Size(361, 48);
            this.bt_sreport.TabIndex = 26;
            this.bt_sreport.Text = "report";
            this.bt_sreport.Click += new System.EventHandler(this.bt_report_Click);
            // 
            // bt_interruptsteady
            // 
            this.bt_interruptsteady.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_interruptsteady.Icon = null;
            this.bt_interruptsteady.Location = new System.Drawing.Point(1, 62);
            this.bt_interruptsteady.Margin = new System.Windows.Forms.Padding(1);
            this.bt_interruptsteady.Name = "bt_interruptsteady";
            this.bt_interruptsteady.Size = new System.Drawing.Size(344, 48);
            this.bt_interruptsteady.TabIndex = 1;
            this.bt_interruptsteady.Text = "interrupt steady";
            this.bt_interruptsteady.Click += new System.EventHandler(this.bt_interrputsteady_Click);
            // 
            // bt_steadystart
            // 
            this.bt_steadystart.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_steadystart.Icon = null;
            this.bt_steadystart.Location = new System.Drawing.Point(1, 15);
            this.bt_steadystart.Margin = new System.Windows.Forms.Padding(1);
            this.bt_steadystart.Name = "bt_steadystart";
            this.bt_steadystart.Size = new System.Drawing.Size(344, 48);
            this.bt_steadystart.TabIndex = 0;
            this.bt_steadystart.Text = "start steady";
            this.bt_steadystart.Click += new System.EventHandler(this.bt_startsteady_Click);
            // 
            // pn_right
            // 
            this.pn_right.AutoVertical = false;
            this.pn_right.BackColor = System.Drawing.Color.White;
            this.pn_right.Controls.Add(this.pn_dynamic);
            this.pn_right.Location = new System.Drawing.Point(584, 10);
            this.pn_right.Margin = new System.Windows.Forms.Padding(4);
            this.pn_right.Name = "pn_right";
            this.pn_right.ShowScrollbars = true;
            this.pn_right.Size = new System.Drawing.Size(565, 374);
            this.pn_right.TabIndex = 0;
            // 
            // pn_dynamic
            // 
            this.pn_dynamic.AutoHorizontal = false;
            this.pn_dynamic.AutoHorizontalVal = 0;
            this.pn_dynamic.AutoScrollMargin = new System.Drawing.Size(0, 5);
            this.pn_dynamic.AutoVertical = true;
            this.pn_dynamic.AutoVerticalVal = 0;
            this.pn_dynamic.Controls.Add(this.bt_dreport);
            this.pn_dynamic.Controls.Add(this.tlp_stdc);
            this.pn_dynamic.Controls.Add(this.bt_pause);
            this.pn_dynamic.Controls.Add(this.bt_steadystatestart);
            this.pn_dynamic.Controls.Add(this.bt_hotstart);
            this.pn_dynamic.Controls.Add(this.bt_coldstart);
            this.pn_dynamic.LayoutPaddingBetween = 5;
            this.pn_dynamic.LayoutPaddingLeft = 5;
            this.pn_dynamic.LayoutPaddingRight = 5;
            this.pn_dynamic.Location = new System.Drawing.Point(128, 27);
            this.pn_dynamic.Name = "pn_dynamic";
            this.pn_dynamic.ShowScrollbars = false;
            this.pn_dynamic.Size = new System.Drawing.Size(342, 311);
            this.pn_dynamic.TabIndex = 1;
            this.pn_dynamic.Resize += new System.EventHandler(this.pn_dynamic_SizeChanged);
            // 
            // bt_dreport
            // 
            this.bt_dreport.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_dreport.Icon = null;
            this.bt_dreport.Location = new System.Drawing.Point(44, 269);
            this.bt_dreport.Margin = new System.Windows.Forms.Padding(1);
            this.bt_dreport.Name = "bt_dreport";
            this.bt_dreport.Size = new System.Drawing.Size(361, 48);
            this.bt_dreport.TabIndex = 25;
            this.bt_dreport.Text = "report";
            this.bt_dreport.Click += new System.EventHandler(this.bt_report_Click);
            // 
            // tlp_stdc
            // 
            this.tlp_stdc.ColumnCount = 3;
            this.tlp_stdc.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlp_stdc.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlp_stdc.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlp_stdc.Controls.Add(this.cb_dcunit, 2, 1);
            this.tlp_stdc.Controls.Add(this.lb_datacomm, 0, 1);
            this.tlp_stdc.Controls.Add(this.cb_stunit, 2, 0);
            this.tlp_stdc.Controls.Add(this.Txt_StopTime, 1, 0);
            this.tlp_stdc.Controls.Add(this.Txt_DataComm, 1, 1);
            this.tlp_stdc.Controls.Add(this.lb_stoptime, 0, 0);
            this.tlp_stdc.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.tlp_stdc.Location = new System.Drawing.Point(24, 217);
            this.tlp_stdc.Margin = new System.Windows.Forms.Padding(4);
            this.tlp_stdc.Name = "tlp_stdc";
            this.tlp_stdc.Padding = new System.Windows.Forms.Padding(5);
            this.tlp_stdc.RowCount = 2;
            this.tlp_stdc.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlp_stdc.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlp_stdc.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlp_stdc.Size = new System.Drawing.Size(355, 42);
            this.tlp_stdc.TabIndex = 24;
            // 
            // cb_dcunit
            // 
            this.cb_dcunit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cb_dcunit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_dcunit.FormattingEnabled = true;
            this.cb_dcunit.Location = new System.Drawing.Point(226, 24);
            this.cb_dcunit.Name = "cb_dcunit";
            this.cb_dcunit.Size = new System.Drawing.Size(121, 24);
            this.cb_dcunit.TabIndex = 23;
            // 
            // lb_datacomm
            // 
            this.lb_datacomm.AutoSize = true;
            this.lb_datacomm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lb_datacomm.Location = new System.Drawing.Point(9, 21);
            this.lb_datacomm.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lb_datacomm.Name = "lb_datacomm";
            this.lb_datacomm.Padding = new System.Windows.Forms.Padding(0, 7, 0, 0);
            this.lb_datacomm.Size = new System.Drawing.Size(83, 16);
            this.lb_datacomm.TabIndex = 19;
            this.lb_datacomm.Text = "Data comm:";
            // 
            // cb_stunit
            // 
            this.cb_stunit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cb_stunit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_stunit.FormattingEnabled = true;
            this.cb_stunit.Location = new System.Drawing.Point(226, 8);
            this.cb_stunit.Name = "cb_stunit";
            this.cb_stunit.Size = new System.Drawing.Size(121, 24);
            this.cb_stunit.TabIndex = 22;
            // 
            // Txt_StopTime
            // 
            this.Txt_StopTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Txt_StopTime.Location = new System.Drawing.Point(100, 9);
            this.Txt_StopTime.Margin = new System.Windows.Forms.Padding(4);
            this.Txt_StopTime.Name = "Txt_StopTime";
            this.Txt_StopTime.Size = new System.Drawing.Size(119, 22);
            this.Txt_StopTime.TabIndex = 18;
            this.Txt_StopTime.Text = "1";
            // 
            // Txt_DataComm
            // 
            this.Txt_DataComm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Txt_DataComm.Location = new System.Drawing.Point(100, 25);
            this.Txt_DataComm.Margin = new System.Windows.Forms.Padding(4);
            this.Txt_DataComm.Name = "Txt_DataComm";
            this.Txt_DataComm.Size = new System.Drawing.Size(119, 22);
            this.Txt_DataComm.TabIndex = 20;
            this.Txt_DataComm.Text = "1";
            // 
            // lb_stoptime
            // 
            this.lb_stoptime.AutoSize = true;
            this.lb_stoptime.Location = new System.Drawing.Point(9, 5);
            this.lb_stoptime.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lb_stoptime.Name = "lb_stoptime";
            this.lb_stoptime.Padding = new System.Windows.Forms.Padding(0, 7, 0, 0);
            this.lb_stoptime.Size = new System.Drawing.Size(71, 16);
            this.lb_stoptime.TabIndex = 17;
            this.lb_stoptime.Text = "Stop time:";
            // 
            // bt_pause
            // 
            this.bt_pause.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_pause.Icon = null;
            this.bt_pause.Location = new System.Drawing.Point(18, 164);
            this.bt_pause.Margin = new System.Windows.Forms.Padding(1);
            this.bt_pause.Name = "bt_pause";
            this.bt_pause.Padding = new System.Windows.Forms.Padding(3);
            this.bt_pause.Size = new System.Drawing.Size(361, 48);
            this.bt_pause.TabIndex = 22;
            this.bt_pause.Text = "pause";
            this.bt_pause.Click += new System.EventHandler(this.bt_pause_Click);
            // 
            // bt_steadystatestart
            // 
            this.bt_steadystatestart.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_steadystatestart.Icon = null;
            this.bt_steadystatestart.Location = new System.Drawing.Point(2, 57);
            this.bt_steadystatestart.Margin = new System.Windows.Forms.Padding(1);
            this.bt_steadystatestart.Name = "bt_steadystatestart";
            this.bt_steadystatestart.Padding = new System.Windows.Forms.Padding(3);
            this.bt_steadystatestart.Size = new System.Drawing.Size(361, 48);
            this.bt_steadystatestart.TabIndex = 20;
            this.bt_steadystatestart.Text = "steadystate start";
            this.bt_steadystatestart.Click += new System.EventHandler(this.bt_steadystatestart_Click);
            // 
            // bt_hotstart
            // 
            this.bt_hotstart.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_hotstart.Icon = null;
            this.bt_hotstart.Location = new System.Drawing.Point(-7, 104);
            this.bt_hotstart.Margin = new System.Windows.Forms.Padding(1);
            this.bt_hotstart.Name = "bt_hotstart";
            this.bt_hotstart.Padding = new System.Windows.Forms.Padding(3);
            this.bt_hotstart.Size = new System.Drawing.Size(361, 48);
            this.bt_hotstart.TabIndex = 21;
            this.bt_hotstart.Text = "hot start";
            this.bt_hotstart.Click += new System.EventHandler(this.bt_hotstart_Click);
            // 
            // bt_coldstart
            // 
            this.bt_coldstart.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_coldstart.Icon = null;
            this.bt_coldstart.Location = new System.Drawing.Point(2, 2);
            this.bt_coldstart.Margin = new System.Windows.Forms.Padding(1);
            this.bt_coldstart.Name = "bt_coldstart";
            this.bt_coldstart.Size = new System.Drawing.Size(361, 48);
            this.bt_coldstart.TabIndex = 19;
            this.bt_coldstart.Text = "coldstart";
            this.bt_coldstart.Click += new System.EventHandler(this.bt_coldstart_Click);
            // 
            // simulationTimer
            // 
            this.simulationTimer.Interval = 500;
            this.simulationTimer.Tick += new System.EventHandler(this.simulationTimer_Tick);
            // 
            // Simulate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.fp);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "Simulate";
            this.Size = new System.Drawing.Size(1159, 779);
            this.VisibleChanged += new System.EventHandler(this.Simulate_VisibleChanged);
            this.cm_unit.ResumeLayout(false);
            this.tabsContextMenu.ResumeLayout(false);
            this.fp.ResumeLayout(false);
            this.pn_locals.ResumeLayout(false);
            this.pn_locals.PerformLayout();
            this.tc.ResumeLayout(false);
            this.tc.PerformLayout();
            this.pn_left.ResumeLayout(false);
            this.pn_algebraic.ResumeLayout(false);
            this.pn_steady.ResumeLayout(false);
            this.pn_right.ResumeLayout(false);
            this.pn_dynamic.ResumeLayout(false);
            this.tlp_stdc.ResumeLayout(false);
            this.tlp_stdc.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
	}
}
