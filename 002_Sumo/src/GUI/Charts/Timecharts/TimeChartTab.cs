using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Sumo.GUI.Charts.Timecharts.CustomCharts;
using Sumo.Support.Undomanager;
using Sumo.GUI.Charts.Timecharts.Commands;
using Sumo.Logic.Projects.V1;
using System.Xml;
using Sumo.Support.Conversion;
using Sumo.Support.EventArguments;
using Sumo.Logic.Plants;
using Sumo.Engine;
using System.Data.OleDb;
using Sumo.Logic.Plants.Commands;

namespace Sumo.GUI.Charts.Timecharts
{
    /// <summary>
    /// TimeChartTab is the control contained in the OutputTabControl 
    /// </summary>
    class TimeChartTab : OutputTab
    {
        private TimeChart _chart = null;
        public TimeChart Chart
        {
            get
            {
                return _chart;
            }
        }

        /// <summary>
        /// Constructor of the Time Chart Tab accepting the simulation stop time
        /// </summary>
        /// <param name="project"></param>
        /// <param name="stoptime"></param>
        public TimeChartTab(BasicProject project, double stoptime)
            : base(project)
        {
            // Listens for unit deletion so that lines of a deleted unit are removed.
            project.PlantSetup.Plant.UnitBeingDeleted += new EventHandler<ProcUnitArgs>(UnitDeleted);
            Init("Timechart", new TimeChart(project, stoptime));
            DoubleBuffered = true;
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }
        /// <summary>
        /// Constructor for given name and TimeChart object
        /// Used for cloning and creation from file
        /// </summary>
        /// <param name="project"></param>
        /// <param name="name"></param>
        /// <param name="chart"></param>
        /// <param name="stoptime"></param>
        public TimeChartTab(BasicProject project, string name, TimeChart chart, double stoptime)
            : base(project)
        {
            project.PlantSetup.Plant.UnitBeingDeleted += new EventHandler<ProcUnitArgs>(UnitDeleted);
            if (chart != null)
                Init(name, chart);
            else
                Init(name, new TimeChart(project, stoptime));
        }

        /// <summary>
        /// Clone method generating deep clone of the Tab with clone of the TimeChart
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            TimeChart _newchart = (TimeChart)_chart.Clone();
            // The clone keeps this tab's identifier, and Init then assigns the new tab's
            // identifier to the chart again.
            _newchart.Identifier = this.Identifier;
            // The clone's stop time comes from the chart's current x range, so any rescaling
            // carries over.
            return new TimeChartTab(_project, "Clone of " + this.Text, _newchart, _newchart.Chart.MaxX);
        }



        /// <summary>
        /// Basic initializer of the class - creation and initialization of member variables
        /// and intitialization of the undomanager listeners
        /// </summary>
        /// <param name="name"></param>
        /// <param name="chart"></param>
        private void Init(string name, TimeChart chart)
        {
            // Undo and redo go to the same handler as execute, because undoing a rename changes
            // names just as the rename did and the lines must be renamed again.
            UndoManager.Instance.Executed += new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
            UndoManager.Instance.Undone += new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
            UndoManager.Instance.Redone += new EventHandler<UndoableCommandEventArgs>(Instance_Executed);

            this.Text = name;
            _chart = chart;
            // The chart takes the tab's identifier so that both can be matched after a clone or a
            // load.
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
                UndoManager.Instance.Executed -= new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
                UndoManager.Instance.Undone -= new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
                UndoManager.Instance.Redone -= new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
                _project.PlantSetup.Plant.UnitBeingDeleted -= new EventHandler<ProcUnitArgs>(UnitDeleted);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Intercepting the health of the chart if the rename commands happened
        /// and updates eventually the entries
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_Executed(object sender, UndoableCommandEventArgs e)
        {
            if (e.Command is INameManipulatingCommand)
            {
                RenameCommandHappened(e.Command as INameManipulatingCommand);
                return;
            }
        }
        /// <summary>
        /// Method for updating the TimeChart trough the engine
        /// </summary>
        /// <param name="engine"></param>
        public override void UpdateFromEngine(ProtoEngine engine)
        {
            _chart.UpdateFromEngine(engine);
        }

        /// <summary>
        /// Starts the update of the chart
        /// </summary>
        public override void StartUpdate()
        {
            _chart.StartUpdate();
        }
        /// <summary>
        /// Stops the update of the chart
        /// </summary>
        public override void StopUpdate()
        {
            _chart.StopUpdate();
        }

        /// <summary>
        /// Scales the chart to show the whole simulation time (stopTime stands for this)
        /// </summary>
        /// <param name="stopTime"></param>
        public void Scale(double stopTime)
        {
            _chart.Scale(stopTime);
        }

        /// <summary>
        /// Adds external data to the chart read from an OleDb datareader connected
        /// to an external datasource (e.g. measured data)
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="column"></param>
        public void BindData(OleDbDataReader reader, string column)
        {
            _chart.BindData(reader, column);
        }

        /// <summary>
        /// Adds measured datatable to the chart
        /// </summary>
        /// <param name="table"></param>
        public void AddMeasuredData(InputDataTable table)
        {
            _chart.AddMeasuredData(table);
        }

        /// <summary>
        /// Resets the chart - clears the points of all timelines referring to variables and redraws the chart
        /// </summary>
        public override void Reset()
        {
            // Only lines bound to a variable lose their points; measured lines have no reference
            // and keep their data.
            foreach (TimeLine timeline in this.Chart.Chart.TimeLines)
            {
                if (timeline.Reference == null)
                    continue;
                timeline.Points.Clear();
            }
            // Fast is turned off before the refresh so the chart is drawn again completely.
            Chart.Chart.Fast = false;

            // Reset can be called off the UI thread, so the refresh is marshalled through Invoke
            // there.
            if (InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    this.Refresh();
                }));
            }
            else
            {
                this.Refresh();
            }
        }

        /// <summary>
        /// Enables dropping of variables in the chart
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public override bool EnableDrop(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(VariableItemsArgs)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Executes the dragging in the chart
        /// </summary>
        /// <param name="e"></param>
        public override void ExecuteDrop(DragEventArgs e)
        {
            VariableItemsArgs args = (VariableItemsArgs)e.Data.GetData(typeof(VariableItemsArgs));
            // An empty drop creates no command, so nothing useless is put on the undo stack.
            if (args.Variables.Count > 0)
            {
                UndoManager.Instance.Execute(new CommandAddTimeChartParameters(_project, _chart, args.Variables));
            }
        }

        /// <summary>
        /// Event executed for unit deleting - responds to event fired from unit being deleted and deletes the referred timelines
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UnitDeleted(object sender, ProcUnitArgs e)
        {
            // The matches are gathered first, because the removal command changes the collection
            // that is being looped over. The command is executed even when the list is empty.
            List<TimeLine> removed = new List<TimeLine>();
            foreach (TimeLine tl in _chart.Chart.TimeLines)
            {
                if (tl.Reference == null)
                    continue;
                // Only lines whose variable belongs to the deleted unit are removed. The removal
                // goes through the undo manager so that undoing the deletion can bring the lines
                // back.
                if (tl.Reference.OwnerUnit == e.Unit)
                {
                    removed.Add(tl);
                }
            }
            CommandRemoveTimeChartParameters cmd = new CommandRemoveTimeChartParameters(_project, _chart, removed);
            UndoManager.Instance.Execute(cmd);
        }

        /// <summary>
        /// Event firing up every time the Rename command happens, eventually update of the affected variables
        /// </summary>
        /// <param name="command"></param>
        private void RenameCommandHappened(INameManipulatingCommand command)
        {
            bool changed = false;
            foreach (TimeLine timeline in _chart.Chart.TimeLines)
            {
                if (timeline.Reference == null)
                    continue;
                // Units and connectors are matched with ContainsRef rather than by name, because
                // the names have just changed.
                if (command.AffectedUnits.ContainsRef(timeline.Reference.OwnerUnit) || command.AffectedConnectors.ContainsRef(timeline.Reference.OwnerConnector))
                {
                    // The reference is rebuilt before the formatted name is computed, since that
                    // name comes from the reconstructed reference and the array index.
                    timeline.Reference.Reconstruct();
                    timeline.FormattedName = timeline.Reference.ComputeFormattedName(timeline.ArrayIndex);
                    changed = true;
                }
            }
            // The chart is redrawn only when some line was actually renamed.
            if (changed)
            {
                _chart.Chart.Fast = false;
                this.Refresh();
            }
        }

        /// <summary>
        /// Registers the listeners of the chart
        /// </summary>
        public override void RegisterListeners()
        {
            _chart.RegisterListeners();
        }

        /// <summary>
        /// Unregisters the listeners of the chart
        /// </summary>
        public override void UnregisterListeners()
        {
            _chart.UnregisterListeners();
        }

        /// <summary>
        /// Method handling serialization into XML
        /// </summary>
        /// <param name="sbuilder"></param>
        /// <param name="tab"></param>
        public override void ObjectXML(Sumo.Support.DataManipulation.IStringBuilder sbuilder, string tab)
        {
            // The name and id attributes written here are what FromXML reads back.
            sbuilder.Append(tab + "<timecharttab");
            ProjectXmlHelper.AddXmlParam(sbuilder, "name", Text);
            ProjectXmlHelper.AddXmlParam(sbuilder, "id", Identifier.ToString());
            sbuilder.Append(">\n");

            _chart.ObjectXML(sbuilder, tab);

            sbuilder.Append(tab + "</timecharttab>\n");
        }

        /// <summary>
        /// Method for deserialization from XML
        /// </summary>
        /// <param name="node"></param>
        public override void FromXML(XmlNode node)
        {
            // A missing name attribute makes this line throw.
            this.Text = node.Attributes["name"].Value;
            // When the id attribute is absent, the current identifier is kept.
            Identifier = ProjectXmlHelper.ReadParamInt(node, "id", Identifier);
            // The chart is loaded only when there is exactly one child node. In any other case the
            // chart keeps its present state and no error is raised.
            if (node.ChildNodes.Count == 1)
            {
                XmlNode timechartNode = node.ChildNodes[0];
                _chart.FromXML(timechartNode);
            }
            return;
        }

        /// <summary>
        /// Rebuilds the timelines of the chart, expanding arrays whose size has changed
        /// </summary>
        /// <param name="engine"></param>
        public override void CheckArrays(Sumo.Engine.ProtoEngine engine)
        {

            // Rebuilds every line under the chart's modify lock so an update running alongside
            // never sees the chart half cleared. The current lines are copied first because Clear
            // empties the collection that is being looped over.
            lock (Chart._modifyLock)
            {
                List<TimeLine> timelines = new List<TimeLine>();
                Dictionary<string, List<TimeLine>> measuredDirectNames = new Dictionary<string, List<TimeLine>>();
                timelines.AddRange(_chart.Chart.TimeLines);
                _chart.Clear();
                foreach (TimeLine timeline in timelines)
                {
                    if (timeline.Reference != null && timeline.Reference.ReferredVariable != null)
                    {
                        if (timeline.Reference.ReferredVariable.Type == Sumo.Engine.CType_e.REALARRAY)
                        { //This is array of real
                            string directname = timeline.Reference.ReferredVariable.FullName;
                            if (timeline.Reference.ReferredVariable.GetSizeChanged())
                            {
                                // When an array has changed size, all of its element lines are
                                // created once, on the first line seen for that variable. Later
                                // lines of the same array only copy their style onto the matching
                                // new element. For example, a line for index 2 of an array that
                                // grew from 3 to 5 gets its style onto the third of the five new
                                // lines.
                                if (!measuredDirectNames.ContainsKey(directname))
                                {
                                    measuredDirectNames.Add(directname, new List<TimeLine>());
                                    // Only the first dimension is read, so each element line
                                    // stands for one index of that dimension.
                                    int varsize = timeline.Reference.ReferredVariable.Sizes[0];
                                    for (int i = 0; i < varsize; i++)
                                    {
                                        measuredDirectNames[directname].Add(_chart.AddSimulatedParameter(timeline.Reference,
                                            i));
                                    }
                                }
                                // After the array has shrunk, an old index can lie past the new
                                // size; such a line gets no style and is dropped.
                                if (measuredDirectNames[directname].Count > (timeline.ArrayIndex))
                                    measuredDirectNames[directname][timeline.ArrayIndex].ApplyStyle(timeline);

                            }
                            else
                            {
                                _chart.AddSimulatedParameter(timeline.Reference, timeline.ArrayIndex).ApplyStyle(timeline);
                            }
                        }
                        else
                        {
                            _chart.AddSimulatedParameter(timeline.Reference, timeline.ArrayIndex).ApplyStyle(timeline);
                        }
                    }
                    else
                    {
                        // Lines without a referred variable are measured data and are added back
                        // as they are.
                        _chart.AddMeasuredLine(timeline);
                    }
                }
            }
        }
    }
}
