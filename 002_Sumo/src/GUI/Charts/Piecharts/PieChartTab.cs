/*
 * Hosts a pie chart container as an output tab and passes engine updates, start/stop and listener
 * registration straight through to it. Init wires the tab to the plant's unit deletion event and
 * to the global undo manager, and Dispose removes exactly those subscriptions. Deleting a unit
 * removes its slices through an undoable command, and any name-changing command that runs, is
 * undone or is redone makes the affected slice labels get recomputed. Dropped variables become
 * slices through another undoable command, and CheckArrays rebuilds every slice under the chart's
 * lock.
 */
using System.Drawing.Printing;
using System.Linq;
using Sumo.Engine;
using Sumo.GUI.Charts.Piecharts.Commands;
using Sumo.GUI.Charts.Piecharts.CustomCharts;
using Sumo.Logic.Plants;
using Sumo.Logic.Plants.Commands;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Undomanager;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Sumo.Support.Conversion;
using Sumo.Support.EventArguments;
using System.Xml;
using Sumo.Support.DataManipulation;

namespace Sumo.GUI.Charts.Piecharts
{
    class PieChartTab : OutputTab
    {
        public PieChartTab(BasicProject project) : base(project)
        {
            Init("Piechart", new PieChartContainer(project)); // There is no (BasicObserver)project, so we must give project as a parameter.
            // Double buffering is set only in this constructor, so tabs built by the other
            // constructor, clones included, do not get it.
            DoubleBuffered = true;
            SetStyle(System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
        }

        public PieChartTab(BasicProject project, string name, PieChartContainer chart) : base(project)
        {
            // A null chart falls back to a new empty container for the project.
            if (chart != null)
            {
                Init(name, chart);
            }
            else
            {
                Init(name, new PieChartContainer(project));
            }
        }

        public override object Clone()
        {
            // The clone gets its own copied chart and a new tab, whose Init subscribes it to the
            // plant and undo manager on its own.
            var newChart = (PieChartContainer)Chart.Clone();
            return new PieChartTab(_project, "Clone of " + Text, newChart);
        }

        private void Init(string name, PieChartContainer chart)
        {
            // The tab subscribes to the plant and the global undo manager; Dispose unsubscribes.
            _project.PlantSetup.Plant.UnitBeingDeleted += UnitDeleted;

            Text = name;
            Chart = chart;
            Chart.Dock = DockStyle.Fill;
            Controls.Add(chart);

            // One handler serves all three events because undoing a rename changes names back, so
            // labels must be rebuilt in every direction.
            UndoManager.Instance.Executed += Instance_Executed;
            UndoManager.Instance.Undone += Instance_Executed;
            UndoManager.Instance.Redone += Instance_Executed;
        }

        /// <summary>
        /// Detaches the undomanager and unit deletion listeners when the tab is disposed
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _project.PlantSetup.Plant.UnitBeingDeleted -= UnitDeleted;
                UndoManager.Instance.Executed -= Instance_Executed;
                UndoManager.Instance.Undone -= Instance_Executed;
                UndoManager.Instance.Redone -= Instance_Executed;
            }
            base.Dispose(disposing);
        }

        void Instance_Executed(object sender, UndoableCommandEventArgs e)
        {
            // Commands that do not manipulate names are ignored.
            if (e.Command is INameManipulatingCommand)
            {
                RenameCommandHappened(e.Command as INameManipulatingCommand);
            }
        }
        public override void UpdateFromEngine(ProtoEngine engine)
        {
            Chart.UpdateFromEngine(engine);
        }

        public PieChartContainer Chart { get; private set; }

        public override void StartUpdate()
        {
            Chart.StartUpdate();
        }

        public override void StopUpdate()
        {
            Chart.StopUpdate();
        }

        /// <summary>
        /// Reset
        /// </summary>
        public override void Reset()
        {
            // Only slices with a reference are zeroed, and slices without one keep their value.
            foreach (var pie in Chart.Chart.Data)
            {
                if (pie.Reference != null)
                {
                    pie.Value = 0;
                }
            }
            // Refresh must run on the UI thread, so calls from another thread are marshalled with
            // Invoke.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate
                {
                    Refresh();
                }));
            }
            else
            {
                Refresh();
            }
        }

        public override bool EnableDrop(DragEventArgs e)
        {
            // Only drags carrying VariableItemsArgs are accepted.
            if (e.Data.GetDataPresent(typeof(VariableItemsArgs)))
                return true;
            return false;
        }

        public override void ExecuteDrop(DragEventArgs e)
        {
            var args = (VariableItemsArgs)e.Data.GetData(typeof(VariableItemsArgs));
            // An empty variable list does nothing, so no empty command reaches the undo stack.
            if (args.Variables.Count > 0)
            {
                UndoManager.Instance.Execute(new CommandAddPieChartParameters(_project, Chart, args.Variables));
                Chart.Chart.Fast = false;
                Refresh();
            }
        }

        private void UnitDeleted(object sender, ProcUnitArgs e)
        {
            // Slices are collected when their reference's owning unit is the unit being deleted,
            // and the removal goes through the undo manager so it lands on the undo stack.
            var lst = new List<PieData>();
            foreach (var data in Chart.Chart.Data)
            {
                if (data.Reference != null && data.Reference.OwnerUnit == e.Unit)
                {
                    lst.Add(data);
                }
            }

            var command = new CommandRemovePieChartParameters(_project, Chart, lst);
            UndoManager.Instance.Execute(command);
        }

        private void RenameCommandHappened(INameManipulatingCommand command)
        {
            bool refresh = false;
            foreach (var data in Chart.Chart.Data)
            {
                if (data.Reference != null)
                {
                    // A slice is affected when its owning unit or connector is in the command's
                    // lists. Its reference is rebuilt and the label recomputed with its array
                    // index, and the tab redraws once at the end only if a slice changed.
                    if (command.AffectedUnits.ContainsRef(data.Reference.OwnerUnit) ||command.AffectedConnectors.ContainsRef(data.Reference.OwnerConnector))
                    {
                        data.Reference.Reconstruct();
                        data.FormattedName = data.Reference.ComputeFormattedName(data.ArrayIndex);
                        refresh = true;
                    }
                }
            }
            if (refresh) Refresh();
        }

        /// <summary>
        /// Start update of all values in chart.
        /// </summary>
        public override void RegisterListeners()
        {
            Chart.RegisterListeners();
        }

        /// <summary>
        /// Stop update of all values in chart.
        /// </summary>
        public override void UnregisterListeners()
        {
            Chart.UnregisterListeners();
        }

        //------------------------------------------- XML -------------------------------------------
        public override void ObjectXML(IStringBuilder sbuilder, string tab)
        {
            // Writes an opening piecharttab element with name and id attributes, then the chart's
            // own XML at the same indent, then the closing tag. FromXML reads this same layout
            // back.
            sbuilder.Append(tab + "<piecharttab");

            ProjectXmlHelper.AddXmlParam(sbuilder, "name", Text);
            ProjectXmlHelper.AddXmlParam(sbuilder, "id", Identifier.ToString());
            sbuilder.Append(">\n");

            Chart.ObjectXML(sbuilder, tab);
            sbuilder.Append(tab + "</piecharttab>\n");
        }

        public override void FromXML(XmlNode node)
        {
            // A missing name attribute makes the indexer return null and throws. The current
            // Identifier is passed as the fallback for id, and the chart is loaded only when there
            // is exactly one child node.
            Text = node.Attributes["name"].Value;
            Identifier = ProjectXmlHelper.ReadParamInt(node, "id", Identifier);
            if (node.ChildNodes.Count == 1)
            {
                XmlNode chart = node.ChildNodes[0];
                Chart.FromXML(chart);
            }
        }

        public override void CheckArrays(ProtoEngine engine)
        {
            // Holds the chart's modify lock while its slices are copied aside, cleared and
            // re-added. Slices with no reference or referred variable are dropped, and every
            // re-added slice starts at value 0 with the old slice's style.
            lock (Chart._modifyLock)
            {
                var chartToClear = new List<PieData>();
                var dirtyData = new Dictionary<string, List<PieData>>();
                chartToClear.AddRange(Chart.Chart.Data);
                Chart.Clear();
                foreach (var data in chartToClear)
                {
                    if (data.Reference == null || data.Reference.ReferredVariable == null) continue;
                    if (data.Reference.ReferredVariable.Type == CType_e.REALARRAY)
                    {
                        var name = data.Reference.ReferredVariable.FullName;
                        if (data.Reference.ReferredVariable.GetSizeChanged())
                        {
                            // For a real array whose size changed, the first slice seen for that
                            // name adds one slice per element of the first dimension, and later
                            // slices with the same name reuse that list. For example, an array
                            // shrunk from 5 to 3 with old slices at indices 0 and 4 gets new
                            // slices 0 to 2, slot 0 takes index 0's style, and index 4 is lost
                            // because 4 is not below 3.
                            if (!dirtyData.ContainsKey(name))
                            {
                                dirtyData.Add(name, new List<PieData>());
                                var sizes = data.Reference.ReferredVariable.Sizes[0];
                                for (int i = 0; i < sizes; ++i)
                                {
                                    dirtyData[name].Add(Chart.AddSimulatedParameter(data.Reference, i, 0));
                                }
                            }
                            if (dirtyData[name].Count > data.ArrayIndex)
                            {
                                dirtyData[name][data.ArrayIndex].ApplyStyle(data);
                            }
                        }
                        else
                        {
                            // An unchanged array keeps just the charted element, re-added at its
                            // old index.
                            Chart.AddSimulatedParameter(data.Reference, data.ArrayIndex, 0).ApplyStyle(data);
                        }
                    }
                    else
                    {
                        Chart.AddSimulatedParameter(data.Reference, data.ArrayIndex, 0).ApplyStyle(data);
                    }
                }
            }
        }
    }
}
