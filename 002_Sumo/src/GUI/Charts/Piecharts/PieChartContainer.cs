/*
 * Shows a pie chart of slices, each either tied to a simulation variable (Reference set) or
 * holding a fixed measured value, with a checkbox beside each legend entry that toggles the
 * slice's visibility. Both kinds of slice enter through addSerieToChart, which adds the slice to
 * the chart data and links it two ways with a new checkbox. Simulated slices also get a listener
 * stored in _simul; RegisterListeners resolves them against the engine and registers them as one
 * pool, and listeners write values and set Redraw so that StopUpdate repaints once per batch.
 * Undo, redo and execute events re-sync checkbox visibility, ObjectXML and FromXML save and
 * restore the slices, and _modifyLock guards changes to the chart data.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Sumo.Engine;
using Sumo.Engine.Interfaces;
using Sumo.GUI.Basic.ToolTips;
using Sumo.GUI.Charts.Interfaces;
using Sumo.GUI.Charts.Piecharts.Commands;
using Sumo.GUI.Charts.Piecharts.CustomCharts;
using Sumo.GUI.Charts.Styles;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.Interfaces;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Logging;
using Sumo.Support.Undomanager;

namespace Sumo.GUI.Charts.Piecharts
{
    internal partial class PieChartContainer : UserControl, IVariablesListenersContainer, BasicProjectElement
    {
        #region Fields

        /// <summary>
        /// Width kept free for the legend on the right. For a 511 px wide control the pie area is
        /// 361 px: Resize makes the pie 70% of that (252.7) and Paint starts it at 15% (54.15), so
        /// it is centred.
        /// </summary>
        private const int LegendWidth = 150;

        /// <summary>
        /// Measured slices by name; Dictionary.Add throws on a duplicate name, so names must be
        /// unique until Clear.
        /// </summary>
        protected Dictionary<string, PieData> _measuredSeries = new Dictionary<string, PieData>();
        protected PieChart _chart = new PieChart();
        protected IDataStyleMgr _styler;
        /// <summary>
        /// Filled together with _linetobox in addSerieToChart and cleared together in InitCharts
        /// and Clear. Paint indexes _linetobox for each slice in the chart data, so every slice
        /// needs an entry.
        /// </summary>
        protected Dictionary<CheckBox, PieData> _boxtoline = new Dictionary<CheckBox, PieData>();
        protected Dictionary<PieData, CheckBox> _linetobox = new Dictionary<PieData, CheckBox>();
        protected BasicProject _project;
        /// <summary>
        /// Units and connectors owning the variables of simulated slices, filled by
        /// AddSimulatedParameter.
        /// </summary>
        protected HashSet<ProcUnit> _referencedUnits = new HashSet<ProcUnit>();
        protected HashSet<Connector> _referencedConnectors = new HashSet<Connector>();
        /// <summary>
        /// Emptied and refilled on every RegisterListeners call.
        /// </summary>
        private IVariablesListenersCollection _simulatedListeners = new ListenersPool();
        /// <summary>
        /// Held while slices are added and while engine names are refreshed; it is public, so
        /// outside code can take it too.
        /// </summary>
        public object _modifyLock = new object();

        /// <summary>
        /// One listener per simulated slice; RegisterListeners only registers slices found here.
        /// </summary>
        private Dictionary<PieData, IVariablesListener> _simul = new Dictionary<PieData, IVariablesListener>();
        /// <summary>
        /// Slices picked by the last right click; the delete and jump menu items act on this list.
        /// </summary>
        private List<PieData> _selected = new List<PieData>();

        #endregion Fields

        #region Constructors

        public PieChartContainer(BasicProject project)
        {
            // Must run first: it builds the context menu and wires the Paint, Resize and mouse
            // handlers.
            InitializeComponent();

            // use doublebuffering
            this.DoubleBuffered = true;
            // Mouse moves call Refresh on every event, so buffering keeps repaints from
            // flickering.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            // Each container has its own styler, and AddSimulatedParameter takes one colour from
            // it per slice.
            this._styler = PieChartContainer.CreateStyler();
            this._project = project;
            // Starts true so the first StopUpdate repaints.
            this.Redraw = true;
            // One handler for execute, undo and redo, since any of them can add or remove slices.
            UndoManager.Instance.Executed += new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
            UndoManager.Instance.Undone += new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
            UndoManager.Instance.Redone += new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
            this.InitCharts();

            UnitConverter.MasterInstance.CurrentUnitSystemChanged += new EventHandler(MasterInstance_CurrentUnitSystemChanged);
        }
        private void MasterInstance_CurrentUnitSystemChanged(object sender, EventArgs e)
        {
            // Fast is switched off before each refresh caused by an outside change, here and in
            // Instance_Executed.
            _chart.Fast = false;
            this.Refresh();
        }
        void Instance_Executed(object sender, UndoableCommandEventArgs e)
        {
            // Only add, remove or grouped commands can change which slices are in the chart.
            // Commands for other charts pass too, but the loop compares only against this chart's
            // own data.
            if (e.Command is CommandRemovePieChartParameters || e.Command is CommandAddPieChartParameters || e.Command is GroupCommand)
            {
                bool refrehNeeded = false;

                foreach (var item in this._boxtoline)
                {
                    // A checkbox is shown exactly when its slice is still in the chart data; the
                    // flag records whether any box changed. Deleting a slice hides its box and
                    // sets the flag, and undoing shows it again.
                    refrehNeeded |= item.Key.Visible != _chart.Data.Contains(item.Value);
                    item.Key.Visible = _chart.Data.Contains(item.Value);
                }

                if (refrehNeeded)
                {
                    _chart.Fast = false;
                    this.Refresh();
                }
            }

        }
        /// <summary>
        /// Seven colours are registered, with blue first and red second, though red is declared
        /// first.
        /// </summary>
        private static IDataStyleMgr CreateStyler()
        {
            var styles = new SimpleDataStyleMgr();

            var red = new DataStyle { Color = Color.Red, };
            var blue = new DataStyle { Color = Color.Blue, };
            var green = new DataStyle { Color = Color.Green, };
            var yellow = new DataStyle { Color = Color.Yellow, };
            var orange = new DataStyle { Color = Color.DarkOrange, };
            var purple = new DataStyle { Color = Color.Purple, };
            var gray = new DataStyle { Color = Color.Gray, };

            styles.RegisterDataStyleStyle(blue);
            styles.RegisterDataStyleStyle(red);
            styles.RegisterDataStyleStyle(green);
            styles.RegisterDataStyleStyle(yellow);
            styles.RegisterDataStyleStyle(orange);
            styles.RegisterDataStyleStyle(purple);
            styles.RegisterDataStyleStyle(gray);

            return styles;
        }
        /// <summary>
        /// The copied chart data is emptied so each slice is re-added with its own checkbox and
        /// listener instead of sharing objects. Simulated slices come first, then measured ones.
        /// Simulated slices get their colour from the new styler, not the original.
        /// </summary>
        public virtual object Clone()
        {
            var instance = new PieChartContainer(this._project);
            _chart.CloneTo(instance.Chart);
            instance._chart.Data.Clear();

            foreach (var item in _chart.Data)
            {
                if (item.Reference != null)
                    instance.AddSimulatedParameter(item.Reference, item.ArrayIndex, item.Value);
            }
            foreach (var item in _measuredSeries.Keys)
                instance.AddMeasuredParameter(item, _measuredSeries[item].Value);

            return instance;
        }


        #endregion Constructors

        #region Properties

        public List<string> MeasuredSeries
        {
            // A new list on each call, so callers can't change the map.
            get { return _measuredSeries.Keys.ToList<string>(); }
        }

        public string Title { get; set; }

        /// <summary>
        /// Set by listeners when values arrive and cleared by StopUpdate.
        /// </summary>
        public bool Redraw { get; set; }

        public PieChart Chart
        {
            get { return _chart; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Virtual, so subclasses can extend the reset.
        /// </summary>
        protected virtual void InitCharts()
        {
            _boxtoline.Clear();
            _linetobox.Clear();
        }

        /// <summary>
        /// Re-resolves each simulated slice against the engine and rebuilds its name: the full
        /// name, plus "(i)" when ArrayIndex &gt;= 0, so "A.B" with index 2 becomes "A.B(2)".
        /// ContainsParameter looks slices up by this name. Measured slices are left unchanged.
        /// </summary>
        public virtual void UpdateFromEngine(ProtoEngine engine)
        {
            lock (this._modifyLock)
            {
                foreach (var item in _chart.Data)
                {
                    if (item.Reference != null)
                    {
                        item.Reference.UpdateFromEngine(engine);
                        item.Name = item.Reference.FullName;
                        if (item.ArrayIndex >= 0)
                        {
                            item.Name += "(" + item.ArrayIndex.ToString() + ")";
                        }
                        item.FormattedName = item.Reference.ComputeFormattedName(item.ArrayIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Overridable, so a subclass can supply another listener type for new simulated slices.
        /// </summary>
        protected virtual IVariablesListener GetNewVariableListener(PieData tl)
        {
            return new PieDataListener(this, tl);
        }

        /// <summary>
        /// An arrayIndex of -1 or less marks a scalar variable and adds no "(i)" suffix. The lock
        /// is a Monitor, so the nested lock in addSerieToChart on the same thread does not block.
        /// The slice is returned so FromXML can set its UnitConversion.
        /// </summary>
        public PieData AddSimulatedParameter(VariableItem reference, int arrayIndex, double initvalue = 0)
        {
            lock (this._modifyLock)
            {
                PieData serie = new PieData();
                serie.Parent = _chart;
                serie.Reference = reference;
                serie.Name = reference.FullName;
                if (arrayIndex >= 0)
                {
                    serie.Name += "(" + arrayIndex.ToString() + ")";
                }
                serie.FormattedName = serie.Reference.ComputeFormattedName(arrayIndex);
                serie.ArrayIndex = arrayIndex;
                serie.Color = _styler.GetDataStyle().Color;

                // The listener is only stored here; it reaches the engine at the next
                // RegisterListeners.
                _simul[serie] = GetNewVariableListener(serie);
                serie.Value = initvalue;

                addSerieToChart(serie);
                if (reference.OwnerUnit != null && !_referencedUnits.Contains(reference.OwnerUnit))
                {
                    _referencedUnits.Add(reference.OwnerUnit);
                }
                if (reference.OwnerConnector != null && !_referencedConnectors.Contains(reference.OwnerConnector))
                {
                    _referencedConnectors.Add(reference.OwnerConnector);
                }

                return serie;
            }
        }

        /// <summary>
        /// Rebuilds names for slices whose variable belongs to the renamed connector, using the
        /// same scheme as UpdateFromEngine.
        /// </summary>
        private void OwnerConnector_NameChanged(object sender, EventArgs e)
        {
            foreach (var item in _chart.Data)
                if (item.Reference != null && item.Reference.OwnerConnector == sender)
                {
                    item.Name = item.Reference.FullName;
                    if (item.ArrayIndex >= 0)
                    {
                        item.Name += "(" + item.ArrayIndex.ToString() + ")";
                    }
                    item.FormattedName = item.Reference.ComputeFormattedName(item.ArrayIndex);
                }
        }

        /// <summary>
        /// Same rebuild as OwnerConnector_NameChanged, for slices whose variable belongs to the
        /// renamed unit.
        /// </summary>
        private void OwnerUnit_NameChanged(object sender, EventArgs e)
        {
            foreach (var item in _chart.Data)
                if (item.Reference != null && item.Reference.OwnerUnit == sender)
                {
                    item.Name = item.Reference.FullName;
                    if (item.ArrayIndex >= 0)
                    {
                        item.Name += "(" + item.ArrayIndex.ToString() + ")";
                    }
                    item.FormattedName = item.Reference.ComputeFormattedName(item.ArrayIndex);
                }
        }

        /// <summary>
        /// The checkbox is a bare square, its width set to its height and its text empty, and Paint
        /// places it left of the legend entry. Checked is set before CheckedChanged is subscribed,
        /// so the initial state fires no handler. Refresh runs after the lock is released.
        /// </summary>
        private void addSerieToChart(PieData s)
        {
            lock (this._modifyLock)
            {
                _chart.Data.Add(s);

                var cb = new CheckBox();
                _linetobox[s] = cb;
                _boxtoline[cb] = s;
                cb.Checked = true;
                cb.Width = cb.Height;
                cb.Text = "";
                cb.CheckedChanged += new EventHandler(cb_CheckedChanged);
                this.Controls.Add(cb);
                s.Parent = _chart;
            }
            this.Refresh();
        }

        private void cb_CheckedChanged(object sender, EventArgs e)
        {
            var cb = sender as CheckBox;
            // Ignores boxes no longer in the map, such as those disposed by Clear.
            if (cb == null || !this._boxtoline.ContainsKey(cb))
            {
                return;
            }
            _boxtoline[cb].Visible = cb.Checked;
            this.Refresh();
        }

        /// <summary>
        /// Measured slices have no Reference or listener and keep the default colour. A duplicate
        /// name throws in the dictionary Add before the slice reaches the chart, so the chart is
        /// left unchanged.
        /// </summary>
        protected PieData AddMeasuredParameter(string name, double value)
        {

            PieData serie = new PieData();
            serie.Parent = _chart;
            serie.Name = name;
            serie.Value = value;
            _measuredSeries.Add(name, serie);
            addSerieToChart(serie);

            return serie;
        }

        public void Clear()
        {
            // Only the data, checkboxes and measured map are reset; listeners and the simulated
            // map keep their entries.
            this.Chart.Data.Clear();
            // Clearing the names allows the same measured names to be added again without Add
            // throwing.
            this._measuredSeries.Clear();
            // cleanup checkboxes
            foreach (var cb in this._boxtoline.Keys)
                cb.Dispose();

            // Disposing a control removes it from Controls. The maps are cleared only after the
            // loop, because changing them during enumeration would throw.
            this._boxtoline.Clear();
            this._linetobox.Clear();
        }

        /// <summary>
        /// Does nothing when no slice has that name.
        /// </summary>
        public void SetParameterColor(string name, Color color)
        {
            PieData serie = ContainsParameter(name);
            if (serie != null)
            {
                serie.Color = color;
            }
        }

        /// <summary>
        /// time is ignored, since a slice holds only its latest value.
        /// </summary>
        public void SetParameterSimulatedData(string name, double time, double value)
        {
            doSetParameterData(name, time, value);
        }

        private void doSetParameterData(string name, double time, double value)
        {
            PieData serie = ContainsParameter(name);
            if (serie != null)
            {
                serie.Value = value;
            }
        }

        /// <summary>
        /// Linear search that returns the first slice with a matching Name, or null. Array elements
        /// carry their suffix, so pass "A.B(2)", not "A.B".
        /// </summary>
        public PieData ContainsParameter(string name)
        {
            foreach (var item in this._chart.Data)
            {
                if (item.Name == name)
                {
                    return item;
                }
            }
            return null;
        }

        private void MouseMoveHandler(object sender, MouseEventArgs e)
        {
            // A tooltip shows the chart's hit-test text inside a ±5 px box around the cursor and
            // is hidden when nothing is under the cursor.
            string pointing = _chart.Pointing(e.X, e.Y);
            if (!String.IsNullOrEmpty(pointing))
            {
                if (ToolTipWindow.IsVisible)
                {
                    ToolTipWindow.UpdateToolTip("", pointing);
                    ToolTipWindow.UpdateToolTipPosition(e.X - 5, e.Y - 5, e.X + 5, e.Y + 5, e.X, e.Y);
                }
                else
                {
                    ToolTipWindow.ShowToolTip("", pointing, e.X - 5, e.Y - 5, e.X + 5, e.Y + 5, e.X, e.Y);
                }
            }
            else
            {
                if (ToolTipWindow.IsVisible) { ToolTipWindow.HideToolTip(); }
            }
            this.Refresh();
        }

        private void MouseDoubleClickHandler(object sender, MouseEventArgs e)
        {
        }
        #endregion Methods

        #region IVariablesListenersContainer Members

        /// <summary>
        /// For each slice that has a listener and a Reference, its sumo-symbol path is looked up in
        /// the engine's map, and paths the engine lacks are skipped without notice. The pool key is
        /// the engine variable's full name plus "(i)" for array elements, e.g. index 3 gives
        /// "Name(3)"; the whole pool is then registered at once.
        /// </summary>
        public void RegisterListeners()
        {
            this._simulatedListeners.Clear();

            foreach (var item in _chart.Data)
            {
                if (_simul.ContainsKey(item) && item.Reference != null)
                    if (_project.Engine.Core.VariablesBySumoSymbols.ContainsKey(item.Reference.FullNameWithSumoSymbol))
                    {
                        var reference = _project.Engine.Core.VariablesBySumoSymbols[item.Reference.FullNameWithSumoSymbol];

                        if (item.ArrayIndex >= 0)
                        {
                            this._simulatedListeners.AddListener(
                                   string.Format("{0}({1})", reference.FullName, item.ArrayIndex),
                                   this._simul[item]);
                        }
                        else
                        {
                            this._simulatedListeners.AddListener(reference.FullName, _simul[item]);
                        }
                    }
            }

            this._simulatedListeners.RegisterListeners();
        }

        public void UnregisterListeners()
        {
            this._simulatedListeners.UnregisterListeners();
        }
        public void AddSerie(PieData serie)
        {
            // This listener goes into the pool only, not into _simul; RegisterListeners clears the
            // pool and re-adds only _simul entries.
            this._simulatedListeners.AddListener(serie.Name, new PieDataListener(this, serie));
            this.addSerieToChart(serie);
        }

        public void AddSeries(List<PieData> series)
        {
            foreach (var item in series)
            {
                AddSerie(item);
            }
        }

        #endregion IVariablesListenersContainer Members

        #region IGUIEventsReciever

        public void StartUpdate()
        {
        }

        /// <summary>
        /// Repaints at most once per update batch, and only when a listener flagged new data. The
        /// flag is cleared even while hidden, so a hidden control queues no later repaint.
        /// </summary>
        public void StopUpdate()
        {
            if (Redraw)
            {
                Redraw = false;
                if (Visible)
                {
                    this.Refresh();
                }
            }
        }

        #endregion IGUIEventsReciever

        #region ProjectSerialization
        /// <summary>
        /// Writes one child element per slice, tagged simulated when it has a Reference and
        /// measured otherwise. Value and index use ToString with the current culture, and the sumo
        /// path is written only for simulated slices.
        /// </summary>
        public virtual void ObjectXML(IStringBuilder sbuilder, string tab)
        {
            sbuilder.Append(tab + "<piechart");
            ProjectXmlHelper.AddXmlParam(sbuilder, "title", this.Title);
            sbuilder.Append(">\n");
            foreach (PieData s in _chart.Data)
            {
                string tag = null;
                if (s.Reference != null)
                {
                    tag = "simulated_serie";
                }
                else
                {
                    tag = "measured_serie";
                }

                sbuilder.Append(tab + "  <" + tag);
                ProjectXmlHelper.AddXmlParam(sbuilder, "name", s.Name);
                ProjectXmlHelper.AddXmlParam(sbuilder, "arrayindex", s.ArrayIndex.ToString());
                ProjectXmlHelper.AddXmlParam(sbuilder, "color", s.Color.Name);
                ProjectXmlHelper.AddXmlParam(sbuilder, "value", s.Value.ToString());
                // "?" marks a slice without a unit conversion; FromXML reads this back from
                // "unit".
                ProjectXmlHelper.AddXmlParam(sbuilder, "unit", s.UnitConversion == null ? "?" : s.UnitConversion.NativeUnit);
                if (s.Reference != null)
                {
                    ProjectXmlHelper.AddXmlParam(sbuilder, "sumopath", s.Reference.FullNameWithSumoSymbol);
                }
                sbuilder.Append(">\n");
                sbuilder.Append(tab + "  </" + tag + ">");
            }
            sbuilder.Append(tab + "</piechart>\n");
        }

        /// <summary>
        /// The title attribute must exist. For a simulated slice, the name up to the first "(" is
        /// the variable path ("A.B(2)" gives "A.B"); the index comes from the arrayindex attribute,
        /// not from the name. sumopath defaults to the name, and the unit falls back from "unit" to
        /// "nativeunit" to "?".
        /// </summary>
        public virtual void FromXML(XmlNode node)
        {
            this.Title = node.Attributes["title"].Value;
            this._chart.AutoScale = ProjectXmlHelper.ReadParamBool(node, "autoscale", _chart.AutoScale);

            foreach (XmlNode child in node.ChildNodes)
            {
                string tag = String.Empty;
                // Reset for each child, so a scalar slice never inherits the previous child's
                // index.
                int arrayIndex = -1;
                switch (child.Name)
                {
                    case "simulated_serie":
                        {
                            tag = ProjectXmlHelper.ReadParamString(child, "name", String.Empty);
                            string sumopath = ProjectXmlHelper.ReadParamString(child, "sumopath", tag);
                            string reference = tag;
                            arrayIndex = ProjectXmlHelper.ReadParamInt(child, "arrayindex", -1);
                            int optpos = tag.IndexOf('(');
                            if (optpos >= 0)
                            {
                                reference = tag.Substring(0, optpos);
                            }
                            // sample variable
                            VariableItem variable = VariableItem.Create(null, _project.PlantSetup.Plant, reference, sumopath, 0);
                            // An unresolved variable is reported as a warning in the project's
                            // error list, naming the parent element, and the slice is skipped.
                            if (variable.Type == VariableType.Undefined)
                            {
                                _project.ErrorManager.AddError(BasicErrorTypes.Warning, LanguageSupport.Instance().Translate("@PROJECTISSUES_TIMELINEMISSING", node.ParentNode.Attributes["name"] == null ? "(null)" : node.ParentNode.Attributes["name"].Value, child.Attributes["name"].Value), LanguageSupport.Instance().Translate("@PROJECTISSUES_TIMELINEMISSING_SUGGESTION"));
                                continue;
                            }
                            var series = AddSimulatedParameter(variable, arrayIndex, ProjectXmlHelper.ReadParamDouble(child, "value", 0));
                            series.UnitConversion = UnitConverter.MasterInstance.GetConversion(ProjectXmlHelper.ReadParamString(child, "unit", ProjectXmlHelper.ReadParamString(child, "nativeunit", "?")));
                        }
                        break;
                    case "measured_serie":
                        {
                            tag = ProjectXmlHelper.ReadParamString(child, "name", String.Empty);
                            AddMeasuredParameter(tag, ProjectXmlHelper.ReadParamDouble(child, "value", 0));
                        }
                        break;
                    default: break;
                }
            }
        }
        #endregion ProjectSerialization

        #region UI rendering

        /// <summary>
        /// The pie is drawn at a 15% offset within the area left of the legend, and the legend
        /// flush right at its measured width. Each checkbox then moves left of its legend entry and
        /// is centred vertically: an entry at top 40 and height 20 with a 17 px box gives top 40 +
        /// 10 - 8 = 42. Exceptions are logged so a paint failure stops there.
        /// </summary>
        private void TimeChart_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;

                g.SmoothingMode = SmoothingMode.AntiAlias;

                this._chart.Paint(g, (this.Width - LegendWidth) * 0.15f, this.Height * 0.15f);
                var ss = _chart.LegendSize(e.Graphics);
                this._chart.Legend(g, this.Width - ss.Width, 0);

                foreach (var s in _chart.Data)
                {
                    var pos = s.LegendPosition;
                    _linetobox[s].Left = (int)(pos.Left - this._linetobox[s].Width);
                    _linetobox[s].Top = (int)(pos.Top + pos.Height / 2 - this._linetobox[s].Height / 2);
                }
            }
            catch (Exception ex)
            {
                SumoLogger.LogException(ex);
            }
        }

        private void TimeChart_Resize(object sender, EventArgs e)
        {
            try
            {
                if (this._chart != null)
                {
                    // 70% of the space, matching the 15% offsets used in Paint.
                    _chart.Width = (this.Width - LegendWidth) * 0.7f;
                    _chart.Height = this.Height * 0.7f;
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
        #region UserDefineActions
        private void TimeChart_Load(object sender, EventArgs e)
        {
            // Sizes the pie before its first paint.
            TimeChart_Resize(sender, e);
        }

        private void TimeChart_VisibleChanged(object sender, EventArgs e)
        {
        }

        #endregion UserDefineActions

        #endregion UI rendering

        #region graph editing

        private void MouseClickHandler(object sender, MouseEventArgs e)
        {
            // A legend hit is checked first: that slice alone is selected, settings is enabled and
            // the menu opens. Otherwise the pie is hit-tested, and the menu opens only if a slice
            // was hit. Left clicks are ignored.
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // Emptied on each right click so an old selection can't reach the menu actions.
                _selected.Clear();
                foreach (PieData s in _chart.Data)
                {
                    if (s.LegendPosition.Left <= e.X && s.LegendPosition.Top <= e.Y && s.LegendPosition.Right >= e.X
                        && s.LegendPosition.Bottom >= e.Y)
                    {
                        _selected.Add(s);
                        mi_settings.Enabled = true;
                        this.cm_timeline.Show(Cursor.Position);
                        return;
                    }
                }
                var ps = _chart.GetPieDataFromPoint(e.X, e.Y);
                if (ps != null) { _selected.Add(ps); }
                if (_selected.Count > 0)
                {
                    mi_settings.Enabled = _selected.Count == 1;
                    this.cm_timeline.Show(Cursor.Position);
                    return;
                }
            }
        }

        #endregion graph editing

        #region items from contextmenus

        private void mi_settings_Click(object sender, EventArgs e)
        {
        }

        private void mi_delete_Click(object sender, EventArgs e)
        {
            // Removal goes through the undo manager so it can be undone, and Instance_Executed
            // then hides the removed slices' boxes. The _selected list itself is passed.
            UndoManager.Instance.Execute(new CommandRemovePieChartParameters(_project, this, _selected));
        }

        private void mi_jumptounit_Click(object sender, EventArgs e)
        {
            // Only the first selected slice counts. Its owning unit becomes the only selection in
            // the plant view, the selection change is raised and the view jumps to it. Measured
            // slices have no Reference, so they get the message.
            if (_selected.Count > 0 && _selected[0].Reference != null && _selected[0].Reference.OwnerUnit != null)
            {
                _project.Environment.DrawingBoard.PlantView.Selected = _selected[0].Reference.OwnerUnit;
                _project.Environment.DrawingBoard.PlantView.ClearUnitSelection();
                _project.Environment.DrawingBoard.PlantView.AddUnitToSelection(_project.Environment.DrawingBoard.PlantView.Selected);
                _project.Environment.DrawingBoard.PlantView.Ev_SelectionChanged();
                _project.Environment.DrawingBoard.JumpToUnit(_project.Environment.DrawingBoard.PlantView.Selected);
            }
            else
            {
                SumoMessageBox.Show(LanguageSupport.Instance().Translate("@TR_PIECHART_NOUNITASSOCIATEDWITHLINE"), LanguageSupport.Instance().Translate("@TR_GUI_INFO_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        #endregion items from contextmenus

        public delegate void ParameterActionPossible(object myObject, List<int> myArgs);
    }

    /// <summary>
    /// Carries engine values for one slice into the container.
    /// </summary>
    internal class PieDataListener : IVariablesListener
    {
        private PieChartContainer chart;
        private PieData serie;
        private IAsyncResult _endinvoke;

        public PieData Serie
        {
            get { return serie; }
        }

        public PieDataListener(PieChartContainer chart, PieData tl)
        {
            serie = tl;
            this.chart = chart;
        }

        public void LoadSystemStateValue(double value)
        {
            // Also sets Redraw, so the next StopUpdate repaints.
            serie.Value = value;
            DrawAllowedNow();
        }

        /// <summary>
        /// Resets the slice to 0 on the control's UI thread, marshalling with Invoke when called
        /// from another thread, after ending any pending async result.
        /// </summary>
        public void Empty()
        {
            if (_endinvoke != null)
            {
                chart.EndInvoke(_endinvoke);
                _endinvoke = null;
            }
            if (chart.InvokeRequired)
            {
                chart.Invoke(new MethodInvoker(() => { this.doEmpty(); }));
            }
            else { doEmpty(); }
        }

        public void SetVariable(double time, double value)
        {
            // Unlike LoadSystemStateValue, this does not set Redraw.
            serie.Value = value;
        }

        /// <summary>
        /// String values are ignored, since a slice holds only a number.
        /// </summary>
        public void SetVariable(double time, string value)
        {
        }

        private void doEmpty()
        {
            serie.Value = 0;
        }

        public void DrawAllowedNow()
        {
            chart.Redraw = true;
        }

        public bool GetAlways()
        {
            return false;
        }
    }
}
