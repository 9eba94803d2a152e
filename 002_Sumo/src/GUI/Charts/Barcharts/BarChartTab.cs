using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Ionic.Zip;
using Sumo.Engine;
using Sumo.GUI.Charts.Barcharts.Commands;
using Sumo.GUI.Charts.Barcharts.CustomCharts;
using Sumo.Logic.Plants;
using Sumo.Logic.Plants.Commands;
using Sumo.Support;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Sumo.Support.Undomanager;

namespace Sumo.GUI.Charts.Barcharts
{
    /// <summary>
    /// Container that holds a bar chart.
    /// </summary>
    internal class BarChartTab : OutputTab
    {
        private WorkingTable _table;
        private BarChartContainer _chart;

        /// <summary>
        /// Gets the bar chart of this container.
        /// </summary>
        public BarChartContainer Chart { get { return _chart; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="BarChartTab"/> class.
        /// </summary>
        /// <param name="table">The table that this container belongs to.</param>
        /// <param name="engine">The engine the container is following.</param>
        public BarChartTab(WorkingTable table, ProtoEngine engine)
            : base(table.Project)
        {
            Init(table, "BarChart", new BarChartContainer(engine, table));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BarChartTab"/> class.
        /// </summary>
        /// <param name="chart">The barchart to put in this container.</param>
        /// <param name="table">The table that this container belongs to.</param>
        /// <param name="name">The name of the container.</param>
        public BarChartTab(WorkingTable table, string name, BarChartContainer chart)
            : base(table.Project)
        {
            Init(table, name, chart);
        }

        /// <summary>
        /// Clone it
        /// </summary>
        /// <returns>the cloned object</returns>
        public override object Clone()
        {
            // Make a new chart container and fill it from the XML of this one.
            BarChartTab retChart = new BarChartTab(_project.PlantSetup.Plant, _project.Engine);
            IStringBuilder sb = new StringBuilderWrap();
            // The identifier of the new tab is saved here because FromXML overwrites it with this
            // tab's id. It is restored afterwards so the clone keeps its own id.
            int id = retChart.Identifier;
            ObjectXML(sb, "");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sb.ToString());
            // The clone is rebuilt from this tab's serialized XML. The first child node is the
            // barcharttab element written by ObjectXML.
            retChart.FromXML(doc.ChildNodes[0]);
            // Copy the cell values too
            for (int c = 0; c < _chart.Chart.Columns.Count; c++)
            {
                for (int r = 0; r < _chart.Chart.Rows.Count; r++)
                {
                    // Rows and columns are indexed by position, which assumes FromXML produced
                    // them in the same order and number as the source chart.
                    retChart._chart.Chart.Rows[r].Cells[retChart._chart.Chart.Columns[c]] = _chart.Chart.Rows[r].Cells[_chart.Chart.Columns[c]];
                }
            }
                
            retChart.Identifier = id;
            return retChart;
        }

        private void Init(WorkingTable table, string name, BarChartContainer chart)
        {
            // Columns owned by a unit are removed through the undo manager when that unit is
            // deleted, so the removal can be undone together with the deletion.
            table.UnitBeingDeleted += new EventHandler<ProcUnitArgs>(UnitDeleted);
            this._table = table;
            this.Text = name;
            this._chart = chart;
            _chart.Dock = DockStyle.Fill;
            this.Controls.Add(chart);
            // The same handler is used for execute, undo and redo, so a rename is reapplied
            // whichever way the command moves. Dispose detaches these subscriptions.
            UndoManager.Instance.Executed += new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
            UndoManager.Instance.Undone += new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
            UndoManager.Instance.Redone += new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
        }

        /// <summary>
        /// Detaches the undomanager and unit deletion listeners when the tab is disposed
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _table.UnitBeingDeleted -= new EventHandler<ProcUnitArgs>(UnitDeleted);
                UndoManager.Instance.Executed -= new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
                UndoManager.Instance.Undone -= new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
                UndoManager.Instance.Redone -= new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
            }
            base.Dispose(disposing);
        }

        private void Instance_Executed(object sender, UndoableCommandEventArgs e)
        {
            // Notify about an undo redo or execute
            if (e.Command is INameManipulatingCommand)
            {
                RenameCommandHappened(e.Command as INameManipulatingCommand);
            }
        }

        /// <summary>
        /// Resets the rows of the barchart
        /// </summary>
        public override void Reset()
        {
            foreach (HistoRow r in Chart.Rows.Values)
            {
                // The keys are copied first because assigning to the dictionary while enumerating
                // its Keys would invalidate the enumerator.
                List<HistoColumn> cols = new List<HistoColumn>();
                cols.AddRange(r.Cells.Keys);
                foreach (HistoColumn c in cols)
                {
                    // Only cells whose row and column both reference a variable are zeroed. Other
                    // cells keep their values.
                    if (r.Reference != null && c.Reference != null)
                    {
                        r.Cells[c] = 0;
                    }
                }
            }
            // Reset can also be called from a non-UI thread, so the refresh is marshalled the same
            // way as in UpdateFromEngine.
            if (this.InvokeRequired)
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
        /// Enables drop
        /// </summary>
        /// <param name="e">The event args of the drag enter</param>
        /// <returns>true if you can drop, false otherwise</returns>
        public override bool EnableDrop(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(VariableItemsArgs)) ||
                e.Data.GetDataPresent(typeof(DropDrawingboardObjectArgs)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Executes the drop
        /// </summary>
        /// <param name="e">The event args of the drag drop</param>
        public override void ExecuteDrop(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(VariableItemsArgs)))
            {
                VariableItemsArgs variableArgs = (VariableItemsArgs)e.Data.GetData(typeof(VariableItemsArgs));
                // An empty variable list is ignored so no empty command goes onto the undo stack.
                if (variableArgs.Variables.Count > 0)
                {
                    UndoManager.Instance.Execute(new CommandAddBarChartParameters(_table.Project, _chart, variableArgs.Variables));
                    // Fast is turned off after variables are added, before the repaint.
                    Chart.Chart.Fast = false;
                    this.Refresh();
                }
            }
            else if (e.Data.GetDataPresent(typeof(DropDrawingboardObjectArgs)))
            {
                DropDrawingboardObjectArgs p = (DropDrawingboardObjectArgs)e.Data.GetData(typeof(DropDrawingboardObjectArgs));
                UndoManager.Instance.Execute(new CommandAddBarChartUnits(_table.Project, _chart, p));
                this.Refresh();
            }
        }

        /// <summary>
        /// Notification of a unit being deleted
        /// </summary>
        /// <param name="sender">object that is throwing this event</param>
        /// <param name="e">the args</param>
        private void UnitDeleted(object sender, ProcUnitArgs e)
        {
            List<HistoColumn> todelete = new List<HistoColumn>();
            foreach (HistoColumn hc in _chart.Chart.Columns)
            {
                // The casts to object force a reference comparison, so only columns owned by this
                // exact unit instance are removed.
                if (hc.Reference != null && (object)hc.Reference.OwnerUnit == (object)e.Unit)
                {
                    todelete.Add(hc);
                }
            }
            // No command is issued when nothing matches, which keeps an empty entry off the undo
            // stack.
            if (todelete.Count > 0)
            {
                UndoManager.Instance.Execute(new CommandRemoveBarChartColumn(_project, _chart, todelete));
            }
        }

        /// <summary>
        /// Notification of rename command
        /// The command takes the units descibed in the command into account
        /// => those variables need to be updated
        /// </summary>
        /// <param name="command">command to take into account</param>
        private void RenameCommandHappened(INameManipulatingCommand command)
        {
            // Update columns based on this list
            bool repaint = false;
            foreach (HistoColumn hist in _chart.Chart.Columns)
            {
                if (hist.Reference != null)
                {
                    // Check whether it needs to be updated
                    if (command.AffectedUnits.ContainsRef(hist.Reference.OwnerUnit) ||
                        command.AffectedConnectors.ContainsRef(hist.Reference.OwnerConnector))
                    {
                        // Update the variable
                        hist.Reference.Reconstruct();
                        // The name is recomputed after Reconstruct so it reflects the renamed unit
                        // or connector and keeps the column's array index.
                        string name = hist.Reference.ComputeColumnName(hist.ArrayIndex);

                        // Update the name
                        hist.Name = name;
                        // The repaint is deferred until all columns have been checked, so there is
                        // at most one refresh per command.
                        repaint = true;
                    }
                }
            }

            // Refresh if something changed
            if (repaint)
            {
                this.Refresh();
            }
        }

        /// <summary>
        /// Updates the values from the engine
        /// </summary>
        /// <param name="engine">The engine</param>
        public override void UpdateFromEngine(ProtoEngine engine)
        {
            // The lock keeps the column and row lists from changing during the update, because
            // CheckArrays rebuilds the same lists under this lock.
            lock (Chart._modifyLock)
            {
                // Update all columns
                foreach (HistoColumn hcol in _chart.Chart.Columns)
                {
                    if (hcol.Reference != null)
                    {
                        hcol.Reference.UpdateFromEngine(engine);
                        hcol.Name = hcol.Reference.ComputeColumnName(hcol.ArrayIndex);
                    }
                }
                // Rows too
                foreach (HistoRow hrow in _chart.Chart.Rows)
                {
                    if (hrow.Reference != null)
                    {
                        hrow.Reference.UpdateFromEngine(engine);
                        string symbol = hrow.Reference.Symbol;
                        // If the row's variable does not exist under its current full name, the
                        // same symbol is tried in the namespace of each column in turn. The first
                        // one the engine knows is kept. If none match, the row ends up referencing
                        // the last column tried.
                        if (!engine.Core.Variables.ContainsKey(hrow.Reference.FullName))
                        {
                            foreach (HistoColumn hcol in _chart.Chart.Columns)
                            {
                                if (hcol.Reference != null)
                                {
                                    hrow.Reference = VariableItem.Create(engine, _project.PlantSetup.Plant, hcol.Reference.NameSpace + symbol, null, 0, null);
                                    if (engine.Core.Variables.ContainsKey(hrow.Reference.FullName))
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Reference is dereferenced here without a null check, so every row reaching
                    // this point must have a reference.
                    hrow.Name = hrow.Reference.Symbol;
                }
                // Engine updates can arrive off the UI thread. The repaint is marshalled onto the
                // control's thread because Windows Forms controls may only be touched from the
                // thread that created them.
                if (this.InvokeRequired)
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
        }

        /// <summary>
        /// Registers listeners
        /// </summary>
        public override void RegisterListeners()
        {
            _chart.RegisterListeners();
        }

        /// <summary>
        /// Unregisters listeners
        /// </summary>
        public override void UnregisterListeners()
        {
            _chart.UnregisterListeners();
        }

        /// <summary>
        /// Serializes to XML
        /// </summary>
        /// <param name="sbuilder">The stringbuilder to fill</param>
        /// <param name="tab">The tab string</param>
        public override void ObjectXML(IStringBuilder sbuilder, string tab)
        {
            sbuilder.Append(tab + "<barcharttab");
            ProjectXmlHelper.AddXmlParam(sbuilder, "name", Text);
            ProjectXmlHelper.AddXmlParam(sbuilder, "id", Identifier.ToString());
            sbuilder.Append(">\n");
            _chart.ObjectXML(sbuilder, tab);
            sbuilder.Append(tab + "</barcharttab>\n");
        }

        /// <summary>
        /// Fills from XML
        /// </summary>
        /// <param name="node">The node to read from</param>
        public override void FromXML(XmlNode node)
        {
            Text = node.Attributes["name"].Value;
            // The current Identifier is passed as the fallback when the id attribute is missing.
            Identifier = ProjectXmlHelper.ReadParamInt(node, "id", Identifier);
            // The chart is loaded only when there is exactly one child element. Otherwise the
            // chart keeps its current contents.
            if (node.ChildNodes.Count == 1)
            {
                XmlNode cnode = node.ChildNodes[0];
                _chart.FromXML(cnode);
            }
        }

        /// <summary>
        /// Starts the updating
        /// </summary>
        public override void StartUpdate()
        {
        }

        /// <summary>
        /// Stops updating
        /// </summary>
        public override void StopUpdate()
        {
            // A refresh is requested only when redrawing is enabled and the chart is visible.
            if (_chart.Redraw && _chart.Visible)
            {
                _chart.PleaseRefresh();
            }
        }

        /// <summary>
        /// Checks the arrays
        /// </summary>
        /// <param name="engine">The engine</param>
        public override void CheckArrays(ProtoEngine engine)
        {
            lock (Chart._modifyLock)
            {
                HashSet<string> modified = new HashSet<string>();
                List<HistoColumn> cols = new List<HistoColumn>();
                cols.AddRange(_chart.Chart.Columns);
                _chart.Chart.Columns.Clear();
                _chart.Columns.Clear();
                // Both column lists are emptied and rebuilt from the copy in cols, so every column
                // that is not replaced by expanded array columns has to be added back below, or it
                // disappears from the chart.
                foreach (HistoColumn hcol in cols)
                {
                    if (hcol.Reference != null)
                    {
                        string ns = hcol.Reference.NameSpace;
                        if (hcol.ArrayIndex >= 0)
                        {
                            bool changed = false;
                            int size = 0;
                            foreach (HistoRow hrow in _chart.Chart.Rows)
                            {
                                string symb = ns + hrow.Reference.SumoSymbol;
                                if (engine.Core.VariablesBySumoSymbols.ContainsKey(symb))
                                {
                                    Variable v = engine.Core.VariablesBySumoSymbols[symb];
                                    if (v.Type == CType_e.REALARRAY)
                                    {
                                        // Size changes from every row are combined with OR, so one
                                        // resized row is enough to rebuild the column.
                                        changed |= v.GetSizeChanged();
                                        if (size < v.Sizes[0])
                                        {
                                            size = v.Sizes[0];
                                        }
                                    }
                                }
                            }
                            if (changed)
                            {
                                // Several columns can share one array variable. The set makes sure
                                // its expanded columns are added only once, while the stale column
                                // is still dropped from every row.
                                if (!modified.Contains(hcol.Reference.FullNameWithSumoSymbol))
                                {
                                    modified.Add(hcol.Reference.FullNameWithSumoSymbol);
                                    // Add those columns and remove them from the rows they have been of
                                    for (int i = 0; i < size; i++)
                                    {
                                        _chart.AddColumn(hcol.Reference.ComputeColumnName(i), hcol.Reference, i);
                                    }
                                }
                                // The old single-index column is not re-added, so its cells are
                                // removed from each row to keep rows from holding values for a
                                // column the chart no longer has.
                                foreach (HistoRow hrow in _chart.Chart.Rows)
                                {
                                    hrow.Cells.Remove(hcol);
                                }
                            }
                            else
                            {
                                _chart.AddColumn(hcol);
                            }
                        }
                        else
                        {
                            // No change
                            _chart.AddColumn(hcol);
                        }
                    }
                    else
                    {
                        _chart.AddColumn(hcol);
                    }
                }
            }
        }
    }
}
