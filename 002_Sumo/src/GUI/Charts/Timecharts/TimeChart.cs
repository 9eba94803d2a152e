/*
 * A WinForms user control that draws a CustomCharts.TimeChart and keeps a small checkbox beside
 * each line's legend entry to show or hide that line. Lines are either simulated, bound to a
 * VariableItem and fed by listeners that RegisterListeners hands to the engine, or measured,
 * filled from imported tables or XML points. _chart.TimeLines and the two checkbox dictionaries
 * must stay in step; addSerieToChart and Clear are the only places that change both. Mouse
 * handlers provide rubber-band zoom, hover tooltips, settings dialogs and a context menu, and
 * their edits go through UndoManager commands whose completion re-syncs the checkboxes. ObjectXML
 * writes settings and series to XML with point data in a binary file, and FromXML rebuilds the
 * series before loading that file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using Sumo.Support.Logging;
using Sumo.Support.DataManipulation;
using Sumo.Support;
using Sumo.Support.Conversion;
using System.Drawing;
using System.Data.OleDb;
using Sumo.Engine;
using Sumo.Engine.Interfaces;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.GUI.Charts.Interfaces;
using Sumo.GUI.Charts.Styles;
using Sumo.Support.Undomanager;
using Sumo.GUI.Charts.Timecharts.CustomCharts;
using Sumo.GUI.Basic.ToolTips;
using Sumo.GUI.Charts.Timecharts.Commands;
using Sumo.Logic.Projects.Interfaces;

namespace Sumo.GUI.Charts.Timecharts
{
    /// <summary>
    /// The control is both a listener container for the simulation engine and a project element
    /// that can be saved and restored through ObjectXML and FromXML.
    /// </summary>
    internal class TimeChart : UserControl, IVariablesListenersContainer, BasicProjectElement
    {
        /// <summary>
        /// One pen is shared by every instance; Paint sets its colour to red each time before
        /// drawing the zoom rectangle, so a colour change made elsewhere never carries over.
        /// </summary>
        private static Pen _pn = new Pen(Color.Red);

        /// <summary>
        /// Palette built by CreateStyler; each new simulated or measured line takes its initial
        /// colour from GetDataStyle on it.
        /// </summary>
        protected IDataStyleMgr _styler;
        protected Sumo.Logic.Projects.V1.BasicProject _project;

        /// <summary>
        /// Zoom state machine: MouseDownHandler enters Zooming and records _zoomstart,
        /// MouseMoveHandler updates _zoomcurr, Paint draws the rectangle between them and
        /// MouseUpHandler applies the zoom and returns to None.
        /// </summary>
        protected TimeChartState _state;
        protected Point _zoomstart;
        protected Point _zoomcurr;

        /// <summary>
        /// Tracks whether the hover tooltip is currently up, so MouseMoveHandler can choose between
        /// showing, moving or hiding it instead of showing it again on every move.
        /// </summary>
        private bool _showing = false;

        private IContainer components;
        private ContextMenuStrip cm_timeline;
        private ToolStripMenuItem mi_settings;
        private ToolStripMenuItem mi_delete;
        private ToolStripMenuItem mi_jumptounit;
        private PictureBox pb_full;
        private PictureBox pb_window;

        public string Title { get; set; }
        public bool Redraw { get; set; }
        public CustomCharts.TimeChart Chart { get { return this._chart; } }
        /// <summary>
        /// ObjectXML names the binary data file after this value, as tc{Identifier}.dat, so charts
        /// of one project saved with the same Identifier write to the same file.
        /// </summary>
        public Int32 Identifier { get; set; }

        protected CustomCharts.TimeChart _chart = new CustomCharts.TimeChart();

        /// <summary>
        /// Two-way map between lines and their visibility checkboxes. Paint indexes _linetobox with
        /// every line in TimeLines, so every line in the chart must have been added through
        /// addSerieToChart; a line lacking a box makes Paint throw, and that exception is only
        /// logged.
        /// </summary>
        protected Dictionary<CheckBox, TimeLine> _boxtoline = new Dictionary<CheckBox, TimeLine>();
        protected Dictionary<TimeLine, CheckBox> _linetobox = new Dictionary<TimeLine, CheckBox>();

        /// <summary>
        /// Units and connectors that own the variables of simulated lines, gathered by
        /// AddSimulatedParameter; sets, so each owner is held once however many lines refer to it.
        /// </summary>
        protected HashSet<ProcUnit> _referencedUnits = new HashSet<ProcUnit>();
        protected HashSet<Connector> _referencedConnectors = new HashSet<Connector>();

        protected AxesConfiguration _acw = new AxesConfiguration();

        /// <summary>
        /// Guards changes to the line list: AddSimulatedParameter, addSerieToChart, AddMeasuredData
        /// and UpdateFromEngine take it. Monitor locks are re-entrant, so AddSimulatedParameter can
        /// call addSerieToChart while already holding it.
        /// </summary>
        public object _modifyLock = new object();

        /// <summary>
        /// Listener pool handed to the engine; RegisterListeners clears and rebuilds it from _simul
        /// each time it runs.
        /// </summary>
        IVariablesListenersCollection _simulatedListeners = new ListenersPool();

        /// <summary>
        /// One listener per simulated line, created when the line is added; RegisterListeners only
        /// considers lines that have an entry here.
        /// </summary>
        Dictionary<TimeLine, IVariablesListener> _simul = new Dictionary<TimeLine, IVariablesListener>();

        /// <summary>
        /// Lines the context menu acts on, refilled by each right click and read by the three menu
        /// handlers.
        /// </summary>
        private List<TimeLine> _selected = new List<TimeLine>();

        /// <summary>
        /// InitializeComponent must run first so the menu items and picture boxes exist before
        /// translation registration and painting. InitCharts is virtual and is called here, so an
        /// override runs before a derived class's own constructor body.
        /// </summary>
        public TimeChart(Sumo.Logic.Projects.V1.BasicProject project, Double stoptime)
        {
            this.InitializeComponent();

            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this._styler = TimeChart.CreateStyler();

            this._project = project;

            this.Redraw = true;
            this.InitCharts(stoptime);

            // The same handler serves execute, undo and redo, because each of them can add or
            // remove lines without touching the checkboxes. Dispose removes these subscriptions
            // from the static singletons.
            Sumo.Support.Undomanager.UndoManager.Instance.Executed +=new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
            Sumo.Support.Undomanager.UndoManager.Instance.Undone += new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
            Sumo.Support.Undomanager.UndoManager.Instance.Redone += new EventHandler<UndoableCommandEventArgs>(Instance_Executed);

            Sumo.Support.Conversion.UnitConverter.MasterInstance.CurrentUnitSystemChanged += MasterInstance_CurrentUnitSystemChanged;
            LanguageSupport.Instance().AddControl(this.mi_settings, LanguageSupport.MenuItemText, "@TR_TIMECHART_CONTEXT_TIMELINE_SETTINGS");
            LanguageSupport.Instance().AddControl(this.mi_delete, LanguageSupport.MenuItemText, "@TR_TIMECHART_CONTEXT_TIMELINE_DELETE");
            LanguageSupport.Instance().AddControl(this.mi_jumptounit, LanguageSupport.MenuItemText, "@TR_TIMECHART_CONTEXT_TIMELINE_JUMPTOUNIT");
        }

        /// <summary>
        /// Called from whatever thread changes the unit system; off the UI thread it re-enters
        /// itself through Invoke and returns, so the body below only ever runs on the UI thread.
        /// </summary>
        protected virtual void MasterInstance_CurrentUnitSystemChanged(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    this.MasterInstance_CurrentUnitSystemChanged(sender, e);
                }));
                return;
            }

            this._chart.Fast = false;

            // With auto-scaling on, the Y range is set to an empty, inverted pair (min +infinity,
            // max -infinity) so values shown in the new units set the bounds afresh instead of
            // old-unit bounds being kept.
            if (this._chart.AutoScale)
            {
                this._chart.MinY = Double.PositiveInfinity;
                this._chart.MaxY = Double.NegativeInfinity;
            }

            this.Refresh();
        }

        /// <summary>
        /// Add, remove and group commands change which lines are in the chart; ForceCheckCheckboxes
        /// then shows the boxes of present lines and hides those of removed ones.
        /// </summary>
        void Instance_Executed(object sender, UndoableCommandEventArgs e)
        {
            if (
                e.Command is CommandRemoveTimeChartParameters ||
                e.Command is CommandAddTimeChartParameters ||
                e.Command is GroupCommand
                )
            {
                this.ForceCheckCheckboxes();
            }
        }

        /// <summary>
        /// Boxes of removed lines are hidden, not deleted, and stay in the dictionaries, so undoing
        /// a removal that puts the same line object back shows its box again. For example, after
        /// removing one of three lines, that box goes from visible to hidden, changed becomes true
        /// and the chart repaints once.
        /// </summary>
        public void ForceCheckCheckboxes()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    this.ForceCheckCheckboxes();
                }));
                return;
            }

            Boolean changed = false;

            foreach (KeyValuePair<CheckBox, TimeLine> kvp in _boxtoline)
            {
                // changed collects over all boxes whether any visibility actually flips, so the
                // full redraw happens only when needed.
                changed |= kvp.Key.Visible != this._chart.TimeLines.Contains(kvp.Value);

                kvp.Key.Visible = this._chart.TimeLines.Contains(kvp.Value);
            }

            if (changed)
            {
                this._chart.Fast = false;
                this.Refresh();
            }
        }

        /// <summary>
        /// Builds the seven-colour palette; styles are registered in the order blue, red, green,
        /// black, dark orange, purple, gray.
        /// </summary>
        static IDataStyleMgr CreateStyler()
        {
            IDataStyleMgr ret = new SimpleDataStyleMgr();

            DataStyle red = new DataStyle(); red.Color = Color.Red;
            DataStyle blue = new DataStyle(); blue.Color = Color.Blue;
            DataStyle green = new DataStyle(); green.Color = Color.Green;
            DataStyle black = new DataStyle(); black.Color = Color.Black;
            DataStyle orange = new DataStyle(); orange.Color = Color.DarkOrange;
            DataStyle purple = new DataStyle(); purple.Color = Color.Purple;
            DataStyle gray = new DataStyle(); gray.Color = Color.Gray;

            ret.RegisterDataStyleStyle(blue);
            ret.RegisterDataStyleStyle(red);
            ret.RegisterDataStyleStyle(green);
            ret.RegisterDataStyleStyle(black);
            ret.RegisterDataStyleStyle(orange);
            ret.RegisterDataStyleStyle(purple);
            ret.RegisterDataStyleStyle(gray);

            return ret;
        }

        /// <summary>
        /// The copy is built for the same project with this chart's MaxX as its stop time; CloneTo
        /// copies the chart settings and lines, and the lines are then cleared so each is added
        /// again through the methods that create its checkbox and listener.
        /// </summary>
        public virtual Object Clone()
        {
            TimeChart ret = new TimeChart(this._project, this._chart.MaxX);

            this._chart.CloneTo(ret.Chart);

            // Lines copied by CloneTo have no checkboxes in the new control, and Paint would fail
            // on them, so they are removed before re-adding.
            ret._chart.TimeLines.Clear();

            foreach (TimeLine serie in this._chart.TimeLines)
            {
                if (serie.Reference != null)
                {
                    // A simulated line is rebuilt from its reference, so it starts with no points
                    // and takes a fresh palette colour instead of the source line's colour.
                    ret.AddSimulatedParameter(serie.Reference, serie.ArrayIndex);
                }
                else
                {
                    // A measured line has no reference; it is copied with its points.
                    ret.AddMeasuredLine(serie.Clone(ret._chart));
                }
            }

            return ret;
        }

        /// <summary>
        /// Sets up a time axis in days with factor 1 between native and displayed unit, applies the
        /// stop time through Scale and disposes any existing checkboxes; during construction the
        /// dictionaries are still empty.
        /// </summary>
        protected virtual void InitCharts(Double stoptime)
        {
            this._chart.XAxle = "Time";
            this._chart.YAxle = "Value";

            this._chart.XAxleConversion = new UnitConverter.Conversion();

            this._chart.XAxleConversion.Factor = 1.0;
            this._chart.XAxleConversion.NativeUnit = "d";
            this._chart.XAxleConversion.UnitName = "d";

            this.Scale(stoptime);

            foreach (CheckBox cb in this._boxtoline.Keys)
            {
                cb.Dispose();
            }

            this._boxtoline.Clear();
            this._linetobox.Clear();
        }

        /// <summary>
        /// Refreshes each simulated line from the engine: the reference is updated, the display
        /// names are rebuilt and, when a variable was resolved, its unit becomes the line's native
        /// unit with conversion re-checked. Measured lines are left untouched.
        /// </summary>
        public virtual void UpdateFromEngine(ProtoEngine engine)
        {
            lock (this._modifyLock)
            {
                foreach (TimeLine serie in this._chart.TimeLines)
                {
                    if (serie.Reference != null)
                    {
                        serie.Reference.UpdateFromEngine(engine);

                        serie.Name = serie.Reference.FullName;

                        if (serie.Reference.ReferredVariable != null)
                        {
                            serie.MeasuredNativeUnit = serie.Reference.ReferredVariable.Unit;
                            serie.CheckUnitConv(true);

                            this.Chart.Fast = false;
                        }

                        // Array elements carry their index in the name, e.g. FullName Tank.Level
                        // with index 2 becomes Tank.Level(2); RegisterListeners builds listener
                        // keys in the same form.
                        if (serie.ArrayIndex >= 0)
                        {
                            serie.Name += "(" + serie.ArrayIndex + ")";
                        }

                        serie.FormattedName = serie.Reference.ComputeFormattedName(serie.ArrayIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Factory for the listener that receives a simulated line's values; virtual so a derived
        /// chart can supply another listener type.
        /// </summary>
        protected virtual IVariablesListener GetNewVariableListener(TimeLine tl)
        {
            return new SerieListener(this, tl);
        }

        /// <summary>
        /// Creates a simulated line drawn as a 2 px line without point markers, registers its
        /// listener in _simul and adds it with its checkbox. The listener only reaches the engine
        /// on the next RegisterListeners call. An arrayIndex below zero means a scalar variable and
        /// leaves the name without an index suffix.
        /// </summary>
        public TimeLine AddSimulatedParameter(VariableItem reference, Int32 arrayIndex)
        {
            lock (this._modifyLock)
            {
                TimeLine tl = new TimeLine();

                tl.Parent = this._chart;

                tl.Name = reference.FullName;

                if (arrayIndex >= 0)
                {
                    tl.Name += "(" + arrayIndex + ")";
                }

                tl.FormattedName = reference.ComputeFormattedName(arrayIndex);

                tl.PointStyle = PointStyle.None;
                tl.PRadius = 0.0f;
                tl.Line = 2.0f;
                tl.Reference = reference;
                tl.ArrayIndex = arrayIndex;
                tl.Color = this._styler.GetDataStyle().Color;

                // The listener must be stored before the line is added, because RegisterListeners
                // looks lines up in _simul.
                this._simul[tl] = this.GetNewVariableListener(tl);

                this.addSerieToChart(tl);

                if (reference.OwnerUnit != null && !this._referencedUnits.Contains(reference.OwnerUnit))
                {
                    this._referencedUnits.Add(reference.OwnerUnit);
                }

                if (reference.OwnerConnector != null && !this._referencedConnectors.Contains(reference.OwnerConnector))
                {
                    this._referencedConnectors.Add(reference.OwnerConnector);
                }

                return tl;
            }
        }

        /// <summary>
        /// Renames every simulated line whose reference belongs to the connector that raised the
        /// event, using the same naming rule as AddSimulatedParameter, and marks the chart for a
        /// full redraw.
        /// </summary>
        private void OwnerConnector_NameChanged(object sender, EventArgs e)
        {
            foreach (TimeLine tl in this._chart.TimeLines)
            {
                if (tl.Reference != null && tl.Reference.OwnerConnector == sender)
                {
                    tl.Name = tl.Reference.FullName;

                    if (tl.ArrayIndex >= 0)
                    {
                        tl.Name += "(" + tl.ArrayIndex + ")";
                    }

                    tl.FormattedName = tl.Reference.ComputeFormattedName(tl.ArrayIndex);
                }
            }

            this._chart.Fast = false;
        }

        /// <summary>
        /// Same renaming as the connector handler, matched against the owner unit of each line's
        /// reference.
        /// </summary>
        private void OwnerUnit_NameChanged(object sender, EventArgs e)
        {
            foreach (TimeLine tl in this._chart.TimeLines)
            {
                if (tl.Reference != null && tl.Reference.OwnerUnit == sender)
                {
                    tl.Name = tl.Reference.FullName;

                    if (tl.ArrayIndex >= 0)
                    {
                        tl.Name += "(" + tl.ArrayIndex + ")";
                    }

                    tl.FormattedName = tl.Reference.ComputeFormattedName(tl.ArrayIndex);
                }
            }

            this._chart.Fast = false;
        }

        /// <summary>
        /// The single entry point that puts a line into the chart: it records the line in both
        /// dictionaries, creates a square, text-less checkbox mirroring the line's Visible flag and
        /// adds it to Controls. The box gets no position here; Paint places it next to the line's
        /// legend entry on every repaint.
        /// </summary>
        private void addSerieToChart(TimeLine s)
        {
            lock (this._modifyLock)
            {
                this._chart.TimeLines.Add(s);

                CheckBox cb = new CheckBox();

                this._linetobox[s] = cb;
                this._boxtoline[cb] = s;

                cb.Checked = s.Visible;
                cb.Width = cb.Height;
                cb.Text = "";
                // The handler is attached after Checked is set, so the initial value does not fire
                // it.
                cb.CheckedChanged += this.cb_CheckedChanged;

                this.Controls.Add(cb);
 
                this._chart.Fast = false;

                s.Parent = this._chart;

                this.Refresh();
            }
        }

        /// <summary>
        /// Toggles the line's Visible flag from its box; a box unknown to the map is ignored.
        /// </summary>
        private void cb_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = sender as CheckBox;

            if (cb == null || !this._boxtoline.ContainsKey(cb))
            {
                return;
            }

            this._boxtoline[cb].Visible = cb.Checked;

            this._chart.Fast = false;

            // Only the bounds that are under automatic control are reset to the empty range, so
            // hiding or showing a line lets the Y range recompute without discarding a fixed
            // bound.
            if (this._chart.AutoScale)
            {
                if (this._chart.AutoYMin)
                {
                    this._chart.MinY = Double.PositiveInfinity;
                }

                if (this._chart.AutoYMax)
                {
                    this._chart.MaxY = Double.NegativeInfinity;
                }
            }

            this.Refresh();
        }

        /// <summary>
        /// Column 0 holds the time values and columns 1 onwards hold one parameter each; a column
        /// whose name is already taken gets no line and its data is dropped. NaN cells are skipped,
        /// so with a time of 1.5 and NaN in column 2 that column simply has no point at 1.5.
        /// </summary>
        public void AddMeasuredData(InputDataTable table)
        {
            lock (this._modifyLock)
            {
                TimeLine tl = null;

                for (Int32 i = 1; i < table.Columns.Count; i++)
                {
                    tl = this.AddMeasuredParameter(table.Columns[i].ParameterSumoSymbol);

                    if (tl != null)
                    {
                        for (Int32 j = 0; j < table.Columns[i].Data.Count; j++)
                        {
                            if (!Double.IsNaN(table.Columns[i].Data[j]))
                            {
                                this._chart.AddDataPoint(tl, new PointD(table.Columns[0].Data[j], table.Columns[i].Data[j]));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a measured line shown as diamond markers of radius 4 with no connecting line.
        /// Names carrying the Sumo__Plant__ prefix raise a warning and lose the prefix, so
        /// Sumo__Plant__X becomes X; a name matching an existing line raises an error and returns
        /// null without adding anything.
        /// </summary>
        public TimeLine AddMeasuredParameter(String name)
        {
            TimeLine line = new TimeLine();
            line.Parent = this._chart;

            if (name.StartsWith("Sumo__Plant__"))
            {
                TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Other,
                                                                LanguageSupport.Instance().Translate("@WARNING_DATAIMPORT_SUMONAME", name),
                                                                LanguageSupport.Instance().Translate("@WARNING_DATAIMPORT_SUMONAME_SUGGESTION"),
                                                                BasicErrorTypes.Warning));

                name = name.Substring("Sumo__Plant__".Length);
            }

            // The duplicate check runs on the stripped name, so an imported name that differs only
            // by the prefix still collides with the existing line.
            foreach (TimeLine tline in this._chart.TimeLines)
            {
                if (tline.Name == name)
                {
                    TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Other,
                                                                    LanguageSupport.Instance().Translate("@ERROR_DATAIMPORT_NAMEDUPLICATE", name),
                                                                    LanguageSupport.Instance().Translate("@ERROR_DATAIMPORT_NAMEDUPLICATE_SUGGESTION"),
                                                                    BasicErrorTypes.Error));

                    return null;
                }
            }

            line.Name = name;

            line.FormattedName = name;

            line.PointStyle = PointStyle.Diamond;
            line.Color = _styler.GetDataStyle().Color;
            line.PRadius = 4.0f;
            line.Line = 0.0f;

            this.addSerieToChart(line);

            return line;
        }

        /// <summary>
        /// Adds an already built line as it is, keeping its points, style and colour; Clone uses it
        /// for measured lines.
        /// </summary>
        public void AddMeasuredLine(TimeLine tl)
        {
            this.addSerieToChart(tl);
        }

        /// <summary>
        /// Empties the chart and disposes every checkbox; disposing a WinForms control also removes
        /// it from its parent's Controls.
        /// </summary>
        public void Clear()
        {
            this._chart.TimeLines.Clear();

            foreach (CheckBox cb in this._boxtoline.Keys)
            {
                cb.Dispose();
            }

            this._linetobox.Clear();
            this._boxtoline.Clear();
        }

        /// <summary>
        /// Looks the line up by its full name, array suffix included; an unknown name is ignored.
        /// </summary>
        public void SetParameterColor(String name, Color color)
        {
            TimeLine ts = this._chart.FindTimelineByName(name);

            if (ts == null)
            {
                return;
            }

            ts.Color = color;

            this._chart.Fast = false;
        }

        public void SetParameterData(String name, Dictionary<Double, Double> data)
        {
            this.doSetParameterData(name, data);
        }

        /// <summary>
        /// Adds each pair of the dictionary as a point, key as time and value as y; an unknown name
        /// is ignored.
        /// </summary>
        private void doSetParameterData(String name, Dictionary<Double, Double> data)
        {
            TimeLine ts = this._chart.FindTimelineByName(name);

            if (ts == null)
            {
                return;
            }

            foreach (Double x in data.Keys)
            {
                this._chart.AddDataPoint(ts, new PointD(x, data[x]));
            }
        }

        public void SetParameterSimulatedData(String name, Double time, Double value)
        {
            this.doSetParameterData(name, time, value);
        }

        /// <summary>
        /// Adds a single point to the named line; an unknown name is ignored.
        /// </summary>
        private void doSetParameterData(String name, Double time, Double value)
        {
            TimeLine ts = this._chart.FindTimelineByName(name);

            if (ts == null)
            {
                return;
            }

            this._chart.AddDataPoint(ts, new PointD(time, value));
        }

        /// <summary>
        /// Returns the first line whose Name matches exactly, array suffix included, or null.
        /// </summary>
        public TimeLine ContainsParameter(String name)
        {
            foreach (TimeLine tsp in this._chart.TimeLines)
            {
                if (tsp.Name == name)
                {
                    return tsp;
                }
            }

            return null;
        }

        public void BindData(OleDbDataReader reader, String column)
        {
            throw new NotImplementedException("No binddata in the new timechart");
        }

        public void AlignSimulatedParameter(Int32 id, Double simulatedTime, Double simulationStep, Double realWorldTime)
        {
            this.doAlignSimulatedParameter(id, simulatedTime, simulationStep, realWorldTime);
        }

        private void doAlignSimulatedParameter(Int32 id, Double simulatedTime, Double simulationStep, Double realWorldTime)
        {
            throw new NotImplementedException("doAlignSimulatedParameter was never implemented");
        }

        /// <summary>
        /// A stop time of zero or below locks the chart and leaves the ranges alone. A positive
        /// stop time turns on auto-scaling and, for growing X bounds, spans 0 to stopTime; e.g. 30
        /// gives an X range of 0 to 30 days.
        /// </summary>
        public virtual void Scale(Double stopTime)
        {
            this._chart.Locked = stopTime <= 0.0f;

            if (stopTime > 0.0f)
            {
                this._chart.AutoScale = true;

                if (this._chart.AutoXMin == AutoMode.Growing)
                {
                    this._chart.MinX = 0.0f;
                }

                if (this._chart.AutoXMax == AutoMode.Growing)
                {
                    this._chart.MaxX = stopTime;
                }

                this._chart.HackFixXMaxAuto = stopTime;
            }
        }

        /// <summary>
        /// Any left press starts a zoom; whether it becomes a real zoom is decided on release.
        /// </summary>
        private void MouseDownHandler(Object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this._state = TimeChartState.Zooming;
                this._zoomstart = e.Location;
            }
        }

        /// <summary>
        /// While zooming, the tooltip is hidden and each move repaints so the rectangle follows the
        /// cursor. Otherwise the chart reports the text for what lies under the cursor, and a
        /// non-empty text is shown in a tooltip whose hot area is the 10 by 10 px square around the
        /// cursor.
        /// </summary>
        private void MouseMoveHandler(Object sender, MouseEventArgs e)
        {
            if (this._state == TimeChartState.Zooming)
            {
                if (this._showing)
                {
                    ToolTipWindow.HideToolTip();
                    this._showing = false;
                }

                this._zoomcurr = e.Location;

                this.Refresh();

                return;
            }

            String k = this._chart.Pointing(e.X, e.Y);

            // Pointing can change what the chart highlights; the control repaints only when the
            // chart reports a change.
            if (this._chart.Changed)
            {
                this.Refresh();
            }

            if (!String.IsNullOrEmpty(k))
            {
                if (this._showing)
                {
                    ToolTipWindow.UpdateToolTip("", k);
                    ToolTipWindow.UpdateToolTipPosition(e.X - 5, e.Y - 5, e.X + 5, e.Y + 5, e.X, e.Y);
                }
                else
                {
                    ToolTipWindow.ShowToolTip("", k, e.X - 5, e.Y - 5, e.X + 5, e.Y + 5, e.X, e.Y);
                    this._showing = true;
                }
            }
            else
            {
                if (this._showing)
                {
                    ToolTipWindow.HideToolTip();
                    this._showing = false;
                }
            }
        }

        /// <summary>
        /// A double click within 10 px of either axis opens the axes page, e.g. with the X axis at
        /// y 250 a click at y 243 is 7 px away and qualifies. Otherwise a click inside a line's
        /// legend box opens the lines page for that line. Accepted dialogs are applied through
        /// CommandCopyTimechartSettings so the change can be undone.
        /// </summary>
        private void MouseDoubleClickHandler(Object sender, MouseEventArgs e)
        {
            if (Math.Abs(e.Y - this._chart.XAxleY) < 10 || Math.Abs(e.X - this._chart.YAxleX) < 10)
            {
                this._acw.ApplyChart(this._chart, InitialPage.Axes, null);

                if (this._acw.ShowDialog() == DialogResult.OK)
                {
                    UndoManager.Instance.Execute(new CommandCopyTimechartSettings(this._project, this._acw.ModifiedChart, this._chart));
                    this.Refresh();
                }
            }
            else
            {
                foreach (TimeLine serie in this._chart.TimeLines)
                {
                    RectangleF pos = serie.LegendPosition;

                    if (serie.LegendPosition.Left <= e.X)
                    {
                        if (serie.LegendPosition.Top <= e.Y)
                        {
                            if (serie.LegendPosition.Right >= e.X)
                            {
                                if (serie.LegendPosition.Bottom >= e.Y)
                                {
                                    this._acw.ApplyChart(this._chart, InitialPage.Lines, serie);

                                    if (this._acw.ShowDialog() == DialogResult.OK)
                                    {
                                        UndoManager.Instance.Execute(new CommandCopyTimechartSettings(this._project, this._acw.ModifiedChart, this._chart));
                                        this.Refresh();
                                    }

                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the listener pool from scratch and registers it with the engine. Only lines
        /// that have a listener in _simul, a reference and a variable present in the engine's
        /// symbol table are included; others are skipped without notice. Array elements use the key
        /// FullName(index), e.g. Tank.Level(2).
        /// </summary>
        public void RegisterListeners()
        {
            this._simulatedListeners.Clear();

            foreach (TimeLine series in this._chart.TimeLines)
            {
                if (this._simul.ContainsKey(series))
                {
                    if (series.Reference != null)
                    {
                        if (this._project.Engine.Core.VariablesBySumoSymbols.ContainsKey(series.Reference.FullNameWithSumoSymbol))
                        {
                            Variable var = this._project.Engine.Core.VariablesBySumoSymbols[series.Reference.FullNameWithSumoSymbol];

                            if (series.ArrayIndex >= 0)
                            {
                                this._simulatedListeners.AddListener(String.Format("{0}({1})", var.FullName, series.ArrayIndex), this._simul[series]);
                            }
                            else
                            {
                                this._simulatedListeners.AddListener(var.FullName, this._simul[series]);
                            }
                        }
                    }
                }
            }

            this._simulatedListeners.RegisterListeners();
        }

        /// <summary>
        /// Removes from the engine whatever RegisterListeners last registered.
        /// </summary>
        public void UnregisterListeners()
        {
            this._simulatedListeners.UnregisterListeners();
        }

        public void AddSeries(List<TimeLine> series)
        {
            foreach (TimeLine s in series)
            {
                this.AddSerie(s);
            }
        }

        /// <summary>
        /// The listener is added to the pool directly, keyed by the line's name, and not recorded
        /// in _simul.
        /// </summary>
        public void AddSerie(TimeLine serie)
        {
            this._simulatedListeners.AddListener(serie.Name, new SerieListener(this, serie));
            this.addSerieToChart(serie);
        }

        public void StartUpdate()
        {
        }

        /// <summary>
        /// Repaints once when Redraw is set and then clears it; since the constructor sets Redraw,
        /// the first call repaints a visible control and later calls do nothing until Redraw is set
        /// again.
        /// </summary>
        public void StopUpdate()
        {
            if (this.Redraw)
            {
                this.Redraw = false;

                if (this.Visible)
                {
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// The point data are saved to the binary file first, then the settings and series are
        /// written as XML. The X auto modes are split into two flags, autoxmax and autoxmin true
        /// for Growing, plus windowmode true for Window. For Identifier 3 the data go to tc3.dat in
        /// the project data path and datasrc records that name.
        /// </summary>
        public virtual void ObjectXML(IStringBuilder sbuilder, String tab)
        {
            String datafile = String.Format("tc{0}.dat", this.Identifier);

            SimpleBinaryTimeChartSerializer serializer = new SimpleBinaryTimeChartSerializer();

            ((ITimeChartSerializer)serializer).Save(this._chart, this._project, Path.Combine(this._project.ProjectDataPath, datafile));

            sbuilder.Append(tab + "<timechart");

            ProjectXmlHelper.AddXmlParam(sbuilder, "title", this.Title);

            ProjectXmlHelper.AddXmlParam(sbuilder, "autoscale",   this._chart.AutoScale.ToString());
            ProjectXmlHelper.AddXmlParam(sbuilder, "autoxmax",    (this._chart.AutoXMax == AutoMode.Growing).ToString());
            ProjectXmlHelper.AddXmlParam(sbuilder, "autoymax",    this._chart.AutoYMax.ToString());
            ProjectXmlHelper.AddXmlParam(sbuilder, "autoxmin",    (this._chart.AutoXMin == AutoMode.Growing).ToString());
            ProjectXmlHelper.AddXmlParam(sbuilder, "autoymin",    this._chart.AutoYMin.ToString());

            ProjectXmlHelper.AddXmlParam(sbuilder, "windowsize", SumoConverter.ToString(this._chart.AutoXWindow));
            ProjectXmlHelper.AddXmlParam(sbuilder, "windowmode", (this._chart.AutoXMax == AutoMode.Window).ToString());

            ProjectXmlHelper.AddXmlParam(sbuilder, "maxx", SumoConverter.ToString(this._chart.MaxX));
            ProjectXmlHelper.AddXmlParam(sbuilder, "maxy", SumoConverter.ToString(this._chart.MaxY));
            ProjectXmlHelper.AddXmlParam(sbuilder, "minx", SumoConverter.ToString(this._chart.MinX));
            ProjectXmlHelper.AddXmlParam(sbuilder, "miny", SumoConverter.ToString(this._chart.MinY));

            ProjectXmlHelper.AddXmlParam(sbuilder, "splitx", this._chart.SplitX.ToString());
            ProjectXmlHelper.AddXmlParam(sbuilder, "splity", this._chart.SplitY.ToString());

            ProjectXmlHelper.AddXmlParam(sbuilder, "decx", this._chart.XFormat.Decimals.ToString());
            ProjectXmlHelper.AddXmlParam(sbuilder, "decy", this._chart.YFormat.Decimals.ToString());

            ProjectXmlHelper.AddXmlParam(sbuilder, "datasrc", datafile);

            sbuilder.Append(">\n");

            // Series elements carry no points; a series counts as simulated when it has a
            // reference, and only those get sumopath. Colour is written both as a name and as RGBA
            // components, and FromXML prefers the components.
            foreach (TimeLine serie in this._chart.TimeLines)
            {
                String tagname = null;

                if (serie.Reference != null)
                {
                    tagname = "simulated_serie";
                }
                else
                {
                    tagname = "measured_serie";
                }

                sbuilder.Append(tab + "  <" + tagname);

                ProjectXmlHelper.AddXmlParam(sbuilder, "name", serie.Name);
                ProjectXmlHelper.AddXmlParam(sbuilder, "arrayindex", serie.ArrayIndex.ToString());
                ProjectXmlHelper.AddXmlParam(sbuilder, "color", serie.Color.Name);
                ProjectXmlHelper.AddXmlParam(sbuilder, "colorR", serie.Color.R.ToString());
                ProjectXmlHelper.AddXmlParam(sbuilder, "colorG", serie.Color.G.ToString());
                ProjectXmlHelper.AddXmlParam(sbuilder, "colorB", serie.Color.B.ToString());
                ProjectXmlHelper.AddXmlParam(sbuilder, "colorA", serie.Color.A.ToString());
                ProjectXmlHelper.AddXmlParam(sbuilder, "enabled", serie.Visible.ToString());

                if (serie.Reference != null)
                {
                    ProjectXmlHelper.AddXmlParam(sbuilder, "sumopath", serie.Reference.FullNameWithSumoSymbol);
                }

                sbuilder.Append(">\n");

                sbuilder.Append(tab + "  </" + tagname + ">");
            }

            sbuilder.Append(tab + "</timechart>\n");
        }

        /// <summary>
        /// The node must carry a title attribute, read without a default, while every other setting
        /// falls back to the current chart value. Window mode is applied after the growing flags
        /// and overrides both X modes. Series are rebuilt first and the binary data file last, so
        /// its data go into lines that already exist.
        /// </summary>
        public virtual void FromXML(XmlNode node)
        {
            this.Title = node.Attributes["title"].Value;

            this._chart.AutoScale = ProjectXmlHelper.ReadParamBool(node,   "autoscale", this._chart.AutoScale);
            this._chart.AutoXMax =  ProjectXmlHelper.ReadParamBool(node,   "autoxmax",   this._chart.AutoXMax ==  AutoMode.Growing) ? AutoMode.Growing : AutoMode.Fixed;
            this._chart.AutoYMax =  ProjectXmlHelper.ReadParamBool(node,   "autoymax",   this._chart.AutoYMax);
            this._chart.AutoXMin =  ProjectXmlHelper.ReadParamBool(node,   "autoxmin",   this._chart.AutoXMin == AutoMode.Growing) ? AutoMode.Growing : AutoMode.Fixed;
            this._chart.AutoYMin =  ProjectXmlHelper.ReadParamBool(node,   "autoymin",   this._chart.AutoYMin);
            
            bool asm = ProjectXmlHelper.ReadParamBool(node, "windowmode", false);
            this._chart.AutoXWindow = (float)ProjectXmlHelper.ReadParamDouble(node, "windowsize", 1.0);

            if (asm)
            {
                this._chart.AutoXMax = this._chart.AutoXMin = AutoMode.Window;
            }

            this._chart.MaxX =      ProjectXmlHelper.ReadParamDouble(node, "maxx", this._chart.MaxX);
            this._chart.MaxY =      ProjectXmlHelper.ReadParamDouble(node, "maxy", this._chart.MaxY);
            this._chart.MinX =      ProjectXmlHelper.ReadParamDouble(node, "minx", this._chart.MinX);
            this._chart.MinY =      ProjectXmlHelper.ReadParamDouble(node, "miny", this._chart.MinY);

            this._chart.SplitX =    ProjectXmlHelper.ReadParamInt(node,    "splitx", this._chart.SplitX);
            this._chart.SplitY =    ProjectXmlHelper.ReadParamInt(node,    "splity", this._chart.SplitY);

            this._chart.XFormat.Decimals = ProjectXmlHelper.ReadParamInt(node, "decx", this._chart.XFormat.Decimals);
            this._chart.YFormat.Decimals = ProjectXmlHelper.ReadParamInt(node, "decy", this._chart.YFormat.Decimals);

            String datafile = ProjectXmlHelper.ReadParamString(node, "datasrc", "");

            foreach (XmlNode parameters in node.ChildNodes)
            {
                String name = null;
                Int32 index = -1;
                TimeLine tl = null;
                string sumoname;

                switch (parameters.Name)
                {
                    case "simulated_serie":
                        name = ProjectXmlHelper.ReadParamString(parameters, "name", String.Empty);

                        sumoname = ProjectXmlHelper.ReadParamString(parameters, "sumopath", name);

                        // The GUI name is the stored name cut before its first parenthesis, e.g.
                        // Tank.Level(2) gives Tank.Level, while the index comes from arrayindex;
                        // sumopath falls back to the whole stored name.
                        String guin = name;
                        index = ProjectXmlHelper.ReadParamInt(parameters, "arrayindex", -1);
                        Int32 pos = name.IndexOf('(');

                        if (pos >= 0)
                        {
                            guin = name.Substring(0, pos);
                        }

                        VariableItem Reference = VariableItem.Create(null, this._project.PlantSetup.Plant, guin, sumoname, 0, null);
                        // A variable that cannot be resolved is reported as a project warning and
                        // its series is skipped, leaving tl null so no colour or points are
                        // applied.
                        if (Reference.Type == VariableType.Undefined)
                        {
                            this._project.ErrorManager.AddError(BasicErrorTypes.Warning, LanguageSupport.Instance().Translate("@PROJECTISSUES_TIMELINEMISSING", node.ParentNode.Attributes["name"] == null ? "(null)" : node.ParentNode.Attributes["name"].Value, parameters.Attributes["name"].Value), LanguageSupport.Instance().Translate("@PROJECTISSUES_TIMELINEMISSING_SUGGESTION"), 0);
                            
                            break;
                        }

                        tl = this.AddSimulatedParameter(Reference, index);
                        tl.Visible = ProjectXmlHelper.ReadParamBool(parameters, "enabled", true);
                        // addSerieToChart set the box from the line's visibility before enabled
                        // was read, so the box is updated here; this fires cb_CheckedChanged,
                        // which writes the same value back to the line and repaints.
                        this._linetobox[tl].Checked = tl.Visible;

                        break;

                    case "measured_serie":
                        name = ProjectXmlHelper.ReadParamString(parameters, "name", String.Empty);

                        tl = this.AddMeasuredParameter(name);

                        break;
                }

                if (tl != null)
                {
                    Int32 cr = ProjectXmlHelper.ReadParamInt(parameters, "colorR", -1);
                    Int32 cg = ProjectXmlHelper.ReadParamInt(parameters, "colorG", -1);
                    Int32 cb = ProjectXmlHelper.ReadParamInt(parameters, "colorB", -1);
                    Int32 ca = ProjectXmlHelper.ReadParamInt(parameters, "colorA", 255);
                    // Any missing RGB component (read as -1) falls back to the colour name,
                    // defaulting to Black; alpha defaults to 255 when absent.
                    if (cr < 0 || cg < 0 || cb < 0)
                    {
                        tl.Color = Color.FromName(ProjectXmlHelper.ReadParamString(parameters, "color", "Black"));
                    }
                    else
                    {
                        tl.Color = Color.FromArgb(ca, cr, cg, cb); 
                    }


                    Dictionary<Double, Double> data = new Dictionary<Double, Double>();

                    // Each child node must carry x and y attributes; a later point with the same x
                    // replaces an earlier one.
                    foreach (XmlNode point in parameters.ChildNodes)
                    {
                        Double px = SumoConverter.ToDouble(point.Attributes["x"].Value);

                        if (data.ContainsKey(px))
                        {
                            data.Remove(px);
                        }

                        data.Add(px, SumoConverter.ToDouble(point.Attributes["y"].Value));
                    }

                    this.doSetParameterData(name, data);
                }
            }

            if (!String.IsNullOrEmpty(datafile))
            {
                SimpleBinaryTimeChartSerializer serializer = new SimpleBinaryTimeChartSerializer();

                ((ITimeChartSerializer)serializer).Load(this._chart, this._project, Path.Combine(this._project.ProjectDataPath, datafile));
            }
        }

        /// <summary>
        /// The chart is drawn starting at pb_full's right edge plus its left margin (33 + 3 = 36 px
        /// with the designer layout) and the legend is right-aligned by its measured width. Each
        /// checkbox is then placed left of its legend entry and centred on it, e.g. a legend box at
        /// x 400 with a 16 px box puts the box at x 384. Exceptions are logged and not rethrown.
        /// </summary>
        private void TimeChart_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;

                System.Drawing.Drawing2D.GraphicsState prevstate = g.Save();

                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                SizeF siz = this._chart.LegendSize(g);

                this._chart.Paint(g, this.pb_full.Right + this.pb_full.Left, 0.0f);
                this._chart.Legend(g, Width - siz.Width, 0.0f);

                foreach (TimeLine ts in this._chart.TimeLines)
                {
                    RectangleF pos = ts.LegendPosition;

                    this._linetobox[ts].Left = (Int32)(pos.Left - this._linetobox[ts].Width);
                    this._linetobox[ts].Top = (Int32)(pos.Top + (pos.Height / 2) - (this._linetobox[ts].Height / 2));
                }

                if (this._state == TimeChartState.Zooming)
                {
                    // The state saved before anti-aliasing was enabled is restored, so the zoom
                    // rectangle is drawn with the settings the control's paint started with.
                    g.Restore(prevstate);

                    TimeChart._pn.Color = Color.Red;

                    g.DrawRectangle(TimeChart._pn, DConv.RectangleFromPoints(this._zoomstart.X, this._zoomstart.Y, this._zoomcurr.X, this._zoomcurr.Y));
                }
            }
            catch (Exception ex)
            {
                SumoLogger.LogException(ex);
            }
        }

        /// <summary>
        /// The chart gets the control's height and its width less 100 px; _chart is checked because
        /// Resize can be raised during InitializeComponent, before field initialisers of derived
        /// classes matter. Any error is logged and reported to the user.
        /// </summary>
        private void TimeChart_Resize(object sender, EventArgs e)
        {
            try
            {
                if (this._chart != null)
                {
                    this._chart.Width = this.Width - 100;
                    this._chart.Height = this.Height;

                    this.Refresh();
                }
            }
            catch (Exception ex)
            {
                SumoLogger.LogError(LogCategory.GUI_OPERATION, "Resize Error");
                SumoLogger.LogException(ex);

                SumoMessageBox.Show("Resize error occured. Please send the log to support@vendor.example (logs are found at View->Directories->Logs)");
            }
        }

        /// <summary>
        /// Sizes the chart once when the control is loaded, reusing the resize logic.
        /// </summary>
        private void TimeChart_Load(object sender, EventArgs e)
        {
            this.TimeChart_Resize(sender, e);
        }

        private void TimeChart_VisibleChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A right click on a legend entry selects just that line and enables Settings. Elsewhere,
        /// the selection becomes every highlighted line and Settings is enabled only when exactly
        /// one is selected; with nothing selected no menu appears.
        /// </summary>
        private void MouseClickHandler(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                this._selected.Clear();

                foreach (TimeLine serie in this._chart.TimeLines)
                {
                    RectangleF pos = serie.LegendPosition;

                    if (serie.LegendPosition.Left <= e.X)
                    {
                        if (serie.LegendPosition.Top <= e.Y)
                        {
                            if (serie.LegendPosition.Right >= e.X)
                            {
                                if (serie.LegendPosition.Bottom >= e.Y)
                                {
                                    this._selected.Add(serie);
                                    this.mi_settings.Enabled = true;

                                    this.cm_timeline.Show(Cursor.Position);
                                    
                                    return;
                                }
                            }
                        }
                    }
                }

                foreach (TimeLine s in this._chart.TimeLines)
                {
                    if (s.HighLighted)
                    {
                        this._selected.Add(s);
                    }
                }

                if (this._selected.Count > 0)
                {
                    this.mi_settings.Enabled = this._selected.Count == 1;

                    this.cm_timeline.Show(Cursor.Position);
                }
            }
        }

        /// <summary>
        /// Opens the lines page for the first selected line; the menu item is only enabled when
        /// there is exactly one.
        /// </summary>
        private void mi_settings_Click(object sender, EventArgs e)
        {
            this._acw.ApplyChart(this._chart, InitialPage.Lines, this._selected[0]);

            if (this._acw.ShowDialog() == DialogResult.OK)
            {
                UndoManager.Instance.Execute(new CommandCopyTimechartSettings(this._project, this._acw.ModifiedChart, this._chart));
                this.Refresh();
            }
        }

        /// <summary>
        /// Removal goes through an undoable command; once it runs, Instance_Executed hides the
        /// checkboxes of the removed lines.
        /// </summary>
        private void mi_delete_Click(object sender, EventArgs e)
        {
            UndoManager.Instance.Execute(new CommandRemoveTimeChartParameters(this._project, this, this._selected));
        }

        /// <summary>
        /// Needs a first selected line whose reference has an owner unit, otherwise an information
        /// box is shown. The unit is made the plant view's only selection, the selection-changed
        /// event is raised and the drawing board scrolls to it.
        /// </summary>
        private void mi_jumptounit_Click(object sender, EventArgs e)
        {
            if (this._selected.Count <= 0 || this._selected[0].Reference == null || this._selected[0].Reference.OwnerUnit == null)
            {
                SumoMessageBox.Show(LanguageSupport.Instance().Translate("@TR_TIMECHART_NOUNITASSOCIATEDWITHLINE"),
                                    LanguageSupport.Instance().Translate("@TR_GUI_INFO_TITLE"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);

                return;
            }

            this._project.Environment.DrawingBoard.PlantView.Selected = this._selected[0].Reference.OwnerUnit;
            this._project.Environment.DrawingBoard.PlantView.ClearUnitSelection();
            this._project.Environment.DrawingBoard.PlantView.AddUnitToSelection(this._project.Environment.DrawingBoard.PlantView.Selected);
            this._project.Environment.DrawingBoard.PlantView.Ev_SelectionChanged();
            this._project.Environment.DrawingBoard.JumpToUnit(this._project.Environment.DrawingBoard.PlantView.Selected);
        }

        /// <summary>
        /// Highlights the button and shows its tooltip with the whole picture box as hot area.
        /// </summary>
        private void pb_full_MouseEnter(object sender, EventArgs e)
        {
            ((PictureBox)sender).BackColor = Color.LightBlue;

            Point pos = this.pb_full.PointToClient(Cursor.Position);

            ToolTipWindow.ShowToolTip("", LanguageSupport.Instance().Translate("@TR_TIMECHART_TOOLTIP_FULLVIEW"), 0, 0, this.pb_full.Width, this.pb_full.Height, pos.X, pos.Y);
        }

        /// <summary>
        /// Shared by both picture boxes to restore the white background.
        /// </summary>
        private void pb_full_MouseLeave(object sender, EventArgs e)
        {
            ((PictureBox)sender).BackColor = Color.White;
        }

        /// <summary>
        /// Switches all bounds back to automatic growth, showing the whole data range.
        /// </summary>
        private void pb_full_Click(object sender, EventArgs e)
        {
            this.Chart.AutoXMin = AutoMode.Growing;
            this.Chart.AutoYMin = true;
            this.Chart.AutoXMax = AutoMode.Growing;
            this.Chart.AutoYMax = true;
            this.Chart.AutoScale = true;

            this.Chart.Fast = false;

            this.Refresh();
        }

        /// <summary>
        /// The window width becomes the current X span, e.g. MinX 10 and MaxX 40 give a window of
        /// 30; both X bounds then follow that window while Y stays automatic.
        /// </summary>
        private void pb_window_Click(object sender, EventArgs e)
        {
            this.Chart.AutoXWindow = (float)(this.Chart.MaxX - this.Chart.MinX);

            this.Chart.AutoXMin = AutoMode.Window;
            this.Chart.AutoXMax = AutoMode.Window;
            this.Chart.AutoYMin = true;
            this.Chart.AutoYMax = true;
            this.Chart.AutoScale = true;

            this.Chart.Fast = false;

            this.Refresh();       
        }

        private void pb_window_MouseEnter(object sender, EventArgs e)
        {
            ((PictureBox)sender).BackColor = Color.LightBlue;

            Point pos = this.pb_window.PointToClient(Cursor.Position);

            ToolTipWindow.ShowToolTip("", LanguageSupport.Instance().Translate("@TR_TIMECHART_TOOLTIP_WINDOWED"), 0, 0, this.pb_window.Width, this.pb_window.Height, pos.X, pos.Y);
        }

        /// <summary>
        /// A zoom is applied only for a left release more than 5 px away from the start on both
        /// axes; e.g. start (100, 50) and release (103, 200) moves only 3 px in X and just ends the
        /// zoom. The pixel corners are mapped to data coordinates by the last drawing, ordered so
        /// any drag direction works, and all auto modes are switched off so the range stays fixed.
        /// </summary>
        private void MouseUpHandler(Object sender, MouseEventArgs e)
        {
            if (this._state == TimeChartState.Zooming)
            {
                if (e.Button == MouseButtons.Left && Math.Abs(e.X - this._zoomstart.X) > 5 && Math.Abs(e.Y - this._zoomstart.Y) > 5)
                {
                    PointF from = this._chart.LastDrawedPointing.Pointing(e.X, e.Y);
                    PointF to = this._chart.LastDrawedPointing.Pointing(this._zoomstart.X, this._zoomstart.Y);

                    this._chart.AutoXMin = this._chart.AutoXMax = AutoMode.Fixed;
                    this._chart.AutoYMax = this._chart.AutoYMin = false;

                    this._chart.MinX = (to.X < from.X) ? to.X : from.X;
                    this._chart.MaxX = (to.X > from.X) ? to.X : from.X;
                    this._chart.MinY = (to.Y < from.Y) ? to.Y : from.Y;
                    this._chart.MaxY = (to.Y > from.Y) ? to.Y : from.Y;

                    this._chart.Fast = false;
                }

                this._state = TimeChartState.None;

                this.Refresh();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The designer components are disposed and the shared events are released here. The
            // checkboxes are children in Controls and are disposed with the control.
            if (disposing)
            {
                // Removing with a new delegate instance works because delegates compare equal when
                // their target and method match.
                Sumo.Support.Undomanager.UndoManager.Instance.Executed -= new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
                Sumo.Support.Undomanager.UndoManager.Instance.Undone -= new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
                Sumo.Support.Undomanager.UndoManager.Instance.Redone -= new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
                Sumo.Support.Conversion.UnitConverter.MasterInstance.CurrentUnitSystemChanged -= MasterInstance_CurrentUnitSystemChanged;
            }

            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the context menu with its three items, the two 30 px view buttons
        /// stacked at (3, 3) and (3, 39), and the control's mouse, paint, load and resize events;
        /// pb_window reuses pb_full's MouseLeave handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.cm_timeline = new ContextMenuStrip(this.components);
            this.mi_settings = new ToolStripMenuItem();
            this.mi_delete = new ToolStripMenuItem();
            this.mi_jumptounit = new ToolStripMenuItem();
            this.pb_full = new PictureBox();
            this.pb_window = new PictureBox();
            this.cm_timeline.SuspendLayout();
            ((ISupportInitialize)this.pb_full).BeginInit();
            ((ISupportInitialize)this.pb_window).BeginInit();
            this.SuspendLayout();
            // 
            // cm_timeline
            // 
            this.cm_timeline.ImageScalingSize = new Size(20, 20);
            this.cm_timeline.Items.AddRange(new ToolStripItem[] { this.mi_settings, this.mi_delete, this.mi_jumptounit });
            this.cm_timeline.Name = "cm_timeline";
            this.cm_timeline.Size = new Size(166, 82);
            // 
            // mi_settings
            // 
            this.mi_settings.Name = "mi_settings";
            this.mi_settings.Size = new Size(165, 26);
            this.mi_settings.Text = "settings";
            this.mi_settings.Click += new EventHandler(this.mi_settings_Click);
            // 
            // mi_delete
            // 
            this.mi_delete.Name = "mi_delete";
            this.mi_delete.Size = new Size(165, 26);
            this.mi_delete.Text = "delete";
            this.mi_delete.Click += new EventHandler(this.mi_delete_Click);
            // 
            // mi_jumptounit
            // 
            this.mi_jumptounit.Name = "mi_jumptounit";
            this.mi_jumptounit.Size = new Size(165, 26);
            this.mi_jumptounit.Text = "jump to unit";
            this.mi_jumptounit.Click += new EventHandler(this.mi_jumptounit_Click);
            // 
            // pb_full
            // 
            this.pb_full.BackgroundImage = Sumo.Properties.Resources.timechart_full;
            this.pb_full.BackgroundImageLayout = ImageLayout.Stretch;
            this.pb_full.BorderStyle = BorderStyle.FixedSingle;
            this.pb_full.Location = new Point(3, 3);
            this.pb_full.Name = "pb_full";
            this.pb_full.Size = new Size(30, 30);
            this.pb_full.TabIndex = 1;
            this.pb_full.TabStop = false;
            this.pb_full.Click += new EventHandler(this.pb_full_Click);
            this.pb_full.MouseEnter += new EventHandler(this.pb_full_MouseEnter);
            this.pb_full.MouseLeave += new EventHandler(this.pb_full_MouseLeave);
            // 
            // pb_window
            // 
            this.pb_window.BackgroundImage = Sumo.Properties.Resources.timechart_window;
            this.pb_window.BackgroundImageLayout = ImageLayout.Stretch;
            this.pb_window.BorderStyle = BorderStyle.FixedSingle;
            this.pb_window.Location = new Point(3, 39);
            this.pb_window.Name = "pb_window";
            this.pb_window.Size = new Size(30, 30);
            this.pb_window.TabIndex = 2;
            this.pb_window.TabStop = false;
            this.pb_window.Click += new EventHandler(this.pb_window_Click);
            this.pb_window.MouseEnter += new EventHandler(this.pb_window_MouseEnter);
            this.pb_window.MouseLeave += new EventHandler(this.pb_full_MouseLeave);
            // 
            // TimeChart
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.pb_window);
            this.Controls.Add(this.pb_full);
            this.Margin = new Padding(4);
            this.Name = "TimeChart";
            this.Size = new Size(511, 298);
            this.Load += new EventHandler(this.TimeChart_Load);
            this.VisibleChanged += new EventHandler(this.TimeChart_VisibleChanged);
            this.Paint += new PaintEventHandler(this.TimeChart_Paint);
            this.MouseClick += new MouseEventHandler(this.MouseClickHandler);
            this.MouseDoubleClick += new MouseEventHandler(this.MouseDoubleClickHandler);
            this.MouseDown += new MouseEventHandler(this.MouseDownHandler);
            this.MouseMove += new MouseEventHandler(this.MouseMoveHandler);
            this.MouseUp += new MouseEventHandler(this.MouseUpHandler);
            this.Resize += new EventHandler(this.TimeChart_Resize);
            this.cm_timeline.ResumeLayout(false);
            ((ISupportInitialize)this.pb_full).EndInit();
            ((ISupportInitialize)this.pb_window).EndInit();
            this.ResumeLayout(false);
        }
    }
}
