/*
 * Hosts an XY chart in an output tab and keeps its lines in step with the plant and the undo
 * history. Dropped variables set the X axis first and then become lines through undoable commands.
 * Renames, undo and redo rebuild line names, and deleting a unit removes its lines. Simulation
 * calls are forwarded to the chart. CheckArrays rebuilds lines when arrays are resized, and the
 * tab and its X variable are saved and restored as XML.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Sumo.Engine;
using Sumo.GUI.Charts.Timecharts.Commands;
using Sumo.GUI.Charts.Timecharts.CustomCharts;
using Sumo.Logic.Plants;
using Sumo.Logic.Plants.Commands;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;
using Sumo.Support.EventArguments;
using Sumo.Support.Undomanager;

namespace Sumo.GUI.Charts.Timecharts
{
    /// <summary>
    /// Output tab holding an XYChart. The first variable dropped on a chart without an X axis
    /// becomes its X axis; the other variables become lines plotted against it.
    /// </summary>
    class XYChartTab : OutputTab
    {
        private XYChart _chart = null;
        public XYChart Chart
        {
            get
            {
                return _chart;
            }
        }

        /// <summary>
        /// Builds a new empty chart with the default tab name.
        /// </summary>
        public XYChartTab(BasicProject project, double stoptime)
            : base(project)
        {
            project.PlantSetup.Plant.UnitBeingDeleted += new EventHandler<ProcUnitArgs>(UnitDeleted);
            Init("XY chart", new XYChart(project, stoptime));
        }

        /// <summary>
        /// Wraps an existing chart, as Clone and project loading need.
        /// </summary>
        public XYChartTab(BasicProject project, string name, XYChart chart)
            : base(project)
        {
            project.PlantSetup.Plant.UnitBeingDeleted += new EventHandler<ProcUnitArgs>(UnitDeleted);
            Init(name, chart);
        }

        /// <summary>
        /// The chart is cloned so the new tab does not share lines with this one.
        /// </summary>
        public override object Clone()
        {
            XYChart newchart = (XYChart)_chart.Clone();
            return new XYChartTab(_project, "Clone of " + this.Text, newchart);
        }

        private void Init(string name, XYChart chart)
        {
            // The same handler serves execute, undo and redo, so a rename refreshes line names
            // whichever way it is applied.
            UndoManager.Instance.Executed += new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
            UndoManager.Instance.Undone += new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
            UndoManager.Instance.Redone += new EventHandler<UndoableCommandEventArgs>(Instance_Executed);

            DoubleBuffered = true;
            this.Text = name;
            _chart = chart;
            // The chart takes the tab's Identifier, so both carry one id.
            chart.Identifier = this.Identifier;
            _chart.Dock = DockStyle.Fill;
            this.Controls.Add(chart);
        }

        /// <summary>
        /// Detaches the undomanager and unit deletion listeners when the tab is disposed
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // These removals must match the subscriptions in the constructors and Init, or the
                // singleton UndoManager and the plant keep calling a disposed tab.
                UndoManager.Instance.Executed -= new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
                UndoManager.Instance.Undone -= new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
                UndoManager.Instance.Redone -= new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
                _project.PlantSetup.Plant.UnitBeingDeleted -= new EventHandler<ProcUnitArgs>(UnitDeleted);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only name-changing commands matter here. Each line whose referred unit or connector the
        /// command touched rebuilds its reference and display name, and the chart's Fast flag is
        /// cleared.
        /// </summary>
        private void Instance_Executed(object sender, UndoableCommandEventArgs e)
        {
            INameManipulatingCommand command = e.Command as INameManipulatingCommand;
            if (command == null)
                return;

            foreach (TimeLine timeline in _chart.Chart.TimeLines)
            {
                if (timeline.Reference != null && (command.AffectedUnits.ContainsRef(timeline.Reference.OwnerUnit) || command.AffectedConnectors.ContainsRef(timeline.Reference.OwnerConnector)))
                {
                    timeline.Reference.Reconstruct();
                    timeline.FormattedName = timeline.Reference.ComputeFormattedName(timeline.ArrayIndex);
                    _chart.Chart.Fast = false;
                }
            }
        }

        /// <summary>
        /// Collects every line owned by the deleted unit and removes them in one undoable command.
        /// An empty list is still passed to the command.
        /// </summary>
        private void UnitDeleted(object sender, ProcUnitArgs e)
        {
            List<TimeLine> removed = new List<TimeLine>();
            foreach (TimeLine tl in _chart.Chart.TimeLines)
            {
                if (tl.Reference != null && tl.Reference.OwnerUnit == e.Unit)
                    removed.Add(tl);
            }
            UndoManager.Instance.Execute(new CommandRemoveTimeChartParameters(_project, _chart, removed));
        }

        public override void UpdateFromEngine(ProtoEngine engine)
        {
            _chart.UpdateFromEngine(engine);
        }

        public override void StartUpdate()
        {
            _chart.StartUpdate();
        }

        public override void StopUpdate()
        {
            _chart.StopUpdate();
        }

        public void Scale(double stopTime)
        {
            _chart.Scale(stopTime);
        }

        /// <summary>
        /// Clears points only on lines with a Reference. Measured lines, which CheckArrays re-adds
        /// without one, keep their data.
        /// </summary>
        public override void Reset()
        {
            foreach (TimeLine timeline in _chart.Chart.TimeLines)
            {
                if (timeline.Reference != null)
                    timeline.Points.Clear();
            }
            _chart.Chart.Fast = false;

            // Reset may be called from a non-UI thread, so Refresh is marshalled through Invoke in
            // that case.
            if (InvokeRequired)
                this.Invoke(new MethodInvoker(() => { this.Refresh(); }));
            else
                this.Refresh();
        }

        /// <summary>
        /// Only drags carrying VariableItemsArgs are accepted.
        /// </summary>
        public override bool EnableDrop(DragEventArgs e)
        {
            return e.Data.GetDataPresent(typeof(VariableItemsArgs));
        }

        /// <summary>
        /// For example, dropping a, b and c on a chart with no X axis makes a the X axis and adds b
        /// and c as lines. If an X axis already exists, all three become lines. The X axis is set
        /// directly, not through the undo manager.
        /// </summary>
        public override void ExecuteDrop(DragEventArgs e)
        {
            VariableItemsArgs args = (VariableItemsArgs)e.Data.GetData(typeof(VariableItemsArgs));
            List<VariableItem> variables = new List<VariableItem>(args.Variables);

            if (_chart.SumoNameXAxle == null && variables.Count > 0)
            {
                _chart.SetXAxle(variables[0]);
                variables.RemoveAt(0);
            }

            if (variables.Count > 0)
            {
                UndoManager.Instance.Execute(new CommandAddTimeChartParameters(_project, _chart, variables));
            }
        }

        public override void RegisterListeners()
        {
            _chart.RegisterListeners();
        }

        public override void UnregisterListeners()
        {
            _chart.UnregisterListeners();
        }

        /// <summary>
        /// Written as the time chart tab is, with the X variable as attributes of the tab.
        /// </summary>
        public override void ObjectXML(Sumo.Support.DataManipulation.IStringBuilder sbuilder, string tab)
        {
            sbuilder.Append(tab + "<xycharttab");
            ProjectXmlHelper.AddXmlParam(sbuilder, "name", Text);
            ProjectXmlHelper.AddXmlParam(sbuilder, "id", Identifier.ToString());
            if (_chart.SumoNameXAxle != null)
            {
                ProjectXmlHelper.AddXmlParam(sbuilder, "xname", _chart.SumoNameXAxle.FullName);
                ProjectXmlHelper.AddXmlParam(sbuilder, "xsumopath", _chart.SumoNameXAxle.FullNameWithSumoSymbol);
            }
            sbuilder.Append(">\n");

            // The chart's own XML is nested inside the tab element, which is the single child
            // FromXML expects.
            _chart.ObjectXML(sbuilder, tab);

            sbuilder.Append(tab + "</xycharttab>\n");
        }

        /// <summary>
        /// Reads back what ObjectXML writes. The id keeps its current value when the attribute is
        /// missing, and xsumopath falls back to xname. The chart is restored only when there is
        /// exactly one child node.
        /// </summary>
        public override void FromXML(XmlNode node)
        {
            this.Text = node.Attributes["name"].Value;
            Identifier = ProjectXmlHelper.ReadParamInt(node, "id", Identifier);

            string xname = ProjectXmlHelper.ReadParamString(node, "xname", "");
            if (xname != "")
            {
                _chart.SetXAxle(VariableItem.Create(null, _project.PlantSetup.Plant, xname, ProjectXmlHelper.ReadParamString(node, "xsumopath", xname), 0, null));
            }

            if (node.ChildNodes.Count == 1)
            {
                _chart.FromXML(node.ChildNodes[0]);
            }
        }

        /// <summary>
        /// Rebuilds the lines as TimeChartTab.CheckArrays does: an array that changed size gets a
        /// line per element, which take the style of the old lines of the same index.
        /// </summary>
        public override void CheckArrays(ProtoEngine engine)
        {
            // The chart's lock is held for the whole rebuild so the chart is not modified
            // elsewhere while its lines are cleared and re-added.
            lock (_chart._modifyLock)
            {
                // The lines are copied first because Clear empties the chart's collection.
                List<TimeLine> timelines = new List<TimeLine>(_chart.Chart.TimeLines);
                Dictionary<string, List<TimeLine>> resized = new Dictionary<string, List<TimeLine>>();
                _chart.Clear();
                foreach (TimeLine timeline in timelines)
                {
                    // Lines with no referred variable, such as measured lines, are re-added
                    // unchanged.
                    if (timeline.Reference == null || timeline.Reference.ReferredVariable == null)
                    {
                        _chart.AddMeasuredLine(timeline);
                        continue;
                    }
                    Variable var = timeline.Reference.ReferredVariable;
                    // For example, two old lines on a REALARRAY with indexes 0 and 1 that has
                    // grown to 3 produce three new lines. Indexes 0 and 1 take the old styles, and
                    // index 2 keeps the default. If the array shrinks to 1, the old line for index
                    // 1 has no match and is dropped.
                    if (var.Type == CType_e.REALARRAY && var.GetSizeChanged())
                    {
                        // The new lines are keyed by the variable's FullName, so they are created
                        // only once however many old lines point at the same array.
                        if (!resized.ContainsKey(var.FullName))
                        {
                            resized.Add(var.FullName, new List<TimeLine>());
                            for (int i = 0; i < var.Sizes[0]; i++)
                                resized[var.FullName].Add(_chart.AddSimulatedParameter(timeline.Reference, i));
                        }
                        if (resized[var.FullName].Count > timeline.ArrayIndex)
                            resized[var.FullName][timeline.ArrayIndex].ApplyStyle(timeline);
                    }
                    else
                    {
                        // Unchanged variables get one new line at the same index, styled like the
                        // old one.
                        _chart.AddSimulatedParameter(timeline.Reference, timeline.ArrayIndex).ApplyStyle(timeline);
                    }
                }
            }
        }
    }
}
