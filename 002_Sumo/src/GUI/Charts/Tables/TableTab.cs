/*
 * Hosts a TableContainer as an output tab and feeds it dropped variables and units through
 * undoable commands. It keeps the columns in step with the plant by listening for unit deletion on
 * the working table and for executed, undone and redone commands. With these it drops the columns
 * of deleted units and retitles columns whose unit or connector was renamed, and Dispose removes
 * the handlers. State is saved as a tabletab XML element wrapping the container's XML, which Clone
 * also uses to copy a tab. CheckArrays rebuilds array columns when the engine reports changed
 * array sizes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Sumo.Support.EventArguments;
using Sumo.Logic.Plants;
using Sumo.Engine;
using Sumo.GUI.Charts.Tables.Commands;
using System.Xml;
using Sumo.Support.Undomanager;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support;
using Sumo.Logic.Plants.Commands;
using Sumo.Logic.Projects;
using Sumo.GUI.Basic.TableViews.OutputDescriptors;
using Sumo.SumoExport;

namespace Sumo.GUI.Charts.Tables
{
    internal class TableTab : OutputTab
    {
        WorkingTable _table;
        TableContainer _chart;
        ProtoEngine _engine;

        public TableContainer Chart
        {
            get { return _chart; }
        }

        public TableTab(WorkingTable table, ProtoEngine engine)
            : base(table.Project)
        {
            _engine = engine;
            Init(table, "Table", new TableContainer(table.Project));
        }

        /// <summary>
        /// Copies by a round trip through XML. The new tab registers its own handlers in its
        /// constructor, loads this tab's serialized state and takes its Identifier. Its container's
        /// system-state-loaded handler is then run.
        /// </summary>
        public override object Clone()
        {
            IStringBuilder sbuilder = new StringBuilderWrap();
            TableTab resTab = new TableTab(_table, _engine);

            int id = Identifier;
            ObjectXML(sbuilder, "");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sbuilder.ToString());
            resTab.FromXML(doc.ChildNodes[0]);
            resTab.Identifier = id;
            resTab._chart.Engine_SystemStateLoaded(this, new StringEventArgs("tabletab clone"));
            return resTab;
        }

        private void Init(WorkingTable table, string name, TableContainer chart)
        {
            // These handlers are attached for the lifetime of the tab; Dispose detaches them.
            table.UnitBeingDeleted += new EventHandler<ProcUnitArgs>(UnitDeleted);

            UndoManager.Instance.Executed += new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
            UndoManager.Instance.Undone += new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
            UndoManager.Instance.Redone += new EventHandler<UndoableCommandEventArgs>(Instance_Executed);

            _table = table;
            Text = name;
            _chart = chart;
            _chart.Dock = DockStyle.Fill;
            this.Controls.Add(chart);
        }

        /// <summary>
        /// Detaches the undomanager and unit deletion listeners when the tab is disposed
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Removing a newly created delegate works because delegates compare equal by target
            // and method, so these match the handlers added in Init.
            if (disposing)
            {
                _table.UnitBeingDeleted -= new EventHandler<ProcUnitArgs>(UnitDeleted);
                UndoManager.Instance.Executed -= new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
                UndoManager.Instance.Undone -= new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
                UndoManager.Instance.Redone -= new EventHandler<UndoableCommandEventArgs>(Instance_Executed);
            }
            base.Dispose(disposing);
        }

        void Instance_Executed(object sender, UndoableCommandEventArgs e)
        {
            // Only commands that change names matter here, and their undo and redo are handled the
            // same way as their execution.
            if (e.Command is INameManipulatingCommand)
            {
                RenameCommandHappened(e.Command as INameManipulatingCommand);
                return;
            }
        }

        public override void UpdateFromEngine(ProtoEngine engine)
        {
            _chart.UpdateFromEngine(engine);
        }

        public override bool EnableDrop(DragEventArgs e)
        {
            // Drops are accepted only when they carry a variable list or drawing-board objects.
            if (e.Data.GetDataPresent(typeof(VariableItemsArgs))
                || e.Data.GetDataPresent(typeof(DropDrawingboardObjectArgs))) 
            {
                return true;
            }

            return false;
        }

        public override void ExecuteDrop(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(VariableItemsArgs)))
            {
                VariableItemsArgs vargs = (VariableItemsArgs)e.Data.GetData(typeof(VariableItemsArgs));
                // An empty variable list creates no command. Variables are added through
                // CommandAddTableParameters and units through CommandAddTableUnits, both run by
                // the undo manager.
                if (vargs.Variables.Count > 0)
                {
                    UndoManager.Instance.Execute(
                        new CommandAddTableParameters(_table.Project, this, vargs));
                }
            }
            else if (e.Data.GetDataPresent(typeof(DropDrawingboardObjectArgs)))
            {
                DropDrawingboardObjectArgs dargs = (DropDrawingboardObjectArgs)e.Data.GetData(typeof(DropDrawingboardObjectArgs));
                UndoManager.Instance.Execute(
                    new CommandAddTableUnits(_table.Project, _chart, dargs));
            }
        }

        /// <summary>
        /// Keeps only columns that have no reference or whose reference belongs to another unit.
        /// The reorder command is built while the list still holds the deleted unit's columns and
        /// is executed after the list is replaced.
        /// </summary>
        void UnitDeleted(object sender, ProcUnitArgs e)
        {
            List<ColumnDescriptor> cols = new List<ColumnDescriptor>();
            ICommand command
                = new ColumnsReorderedCommand(_project, _chart);

            foreach (ColumnDescriptor col in _chart.Columns)
            {
                if (col.Reference == null || col.Reference.OwnerUnit != e.Unit)
                {
                    cols.Add(col);
                }
            }

            _chart.Columns.Clear();
            _chart.Columns.AddRange(cols);
            UndoManager.Instance.Execute(command);
            _chart.RefreshColumns();
        }

        private void RenameCommandHappened(INameManipulatingCommand command)
        {
            bool changed = false;
            foreach (ColumnDescriptor col in _chart.Columns)
            {
                if (col.Reference != null)
                {
                    // A column is retitled when its reference's unit or connector is among those
                    // the command affected. The reference is rebuilt first so the computed name,
                    // including the array index, reflects the new names.
                    if (command.AffectedUnits.ContainsRef(col.Reference.OwnerUnit)
                        || command.AffectedConnectors.ContainsRef(col.Reference.OwnerConnector))
                    {
                        col.Reference.Reconstruct();
                        string title = col.Reference.ComputeColumnName(col.ArrayIndex);
                        col.SetTitle(title);
                        changed = true;
                    }
                }
            }

            // The columns are refreshed once, and only if some title changed.
            if (changed)
                _chart.RefreshColumns();
        }

        public override void RegisterListeners()
        {
            _chart.RegisterListeners();
        }

        public override void UnregisterListeners()
        {
            _chart.UnregisterListeners();
        }

        public override void ObjectXML(IStringBuilder sbuilder, string tab)
        {
            sbuilder.Append(tab + "<tabletab");
            ProjectXmlHelper.AddXmlParam(sbuilder, "name", Text);
            ProjectXmlHelper.AddXmlParam(sbuilder, "id", Identifier.ToString());
            sbuilder.Append(">\n");
            _chart.ObjectXML(sbuilder, tab);
            sbuilder.Append(tab + "</tabletab>\n");
        }

        public override void FromXML(XmlNode node)
        {
            Text = node.Attributes["name"].Value;
            Identifier = ProjectXmlHelper.ReadParamInt(node, "id", Identifier);
            // Container data is read only when the element has exactly one child; otherwise the
            // container is left as it was.
            if (node.ChildNodes.Count == 1)
            {
                XmlNode data = node.ChildNodes[0];
                _chart.FromXML(data, _project.PlantSetup.Plant);
            }
        }

        public override void StopUpdate()
        {
            // Redraw is the flag set by variable listeners; the container refreshes only when the
            // flag is set and it is visible.
            if (_chart.Redraw && _chart.Visible)
            {
                _chart.PleaseRefresh();
            }
        }

        public override void StartUpdate()
        {
            
        }

        public override void Reset()
        {
            // Marks every referenced cell of rows bound to a variable as empty (NumOfTypes),
            // iterating over a copy of the cell keys. It then refreshes, marshalling through
            // Invoke when called off the UI thread.
            foreach (var table in Chart.Rows)
            {
                var cols = new List<ColumnDescriptor>();
                cols.AddRange(table.Cells.Keys);
                foreach (var col in cols)
                {
                    if (table.Variable != null && col.Reference != null) { 
                        table.Cells[col].Type = CType_e.NumOfTypes;
                    }
                }

            }

            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate { this.Refresh(); });
                return;
            }
            

            this.Refresh();
        }


        /// <summary>
        /// Rebuilds the column list under the container's lock, re-adding columns in their original
        /// order. For an array column, every row's variable is looked up in the engine under the
        /// reference's namespace. If a real-array variable reports a size change, the first column
        /// seen for that array is replaced by one column per element. Later columns of the same
        /// array are not re-added, and each such old column's cells are removed from every row.
        /// </summary>
        public override void CheckArrays(Engine.ProtoEngine engine)
        {
            lock (Chart._modifyLock)
            {
                HashSet<string> addedArray = new HashSet<string>();
                List<ColumnDescriptor> cols = new List<ColumnDescriptor>();

                cols.AddRange(Chart.Columns);

                Chart.Columns.Clear();

                foreach (var col in cols)
                {
                    if (col.Reference != null)
                    {
                        string prefix = col.Reference.NameSpace;
                        if (col.ArrayIndex >= 0)
                        {
                            var changed = false;
                            var maxsize = 0;
                            foreach (var row in _chart.Rows)
                            {
                                if (row.Variable == null)
                                    continue;
                                string symb = prefix + row.Variable.SumoSymbol;
                                if (engine.Core.VariablesBySumoSymbols.ContainsKey(symb))
                                {
                                    var vari = engine.Core.VariablesBySumoSymbols[symb];
                                    if (vari.Type == CType_e.REALARRAY)
                                    {
                                        changed |= vari.GetSizeChanged();
                                        // maxsize is the largest first dimension over all rows;
                                        // for example, sizes 3 and 5 give element columns 0 to 4.
                                        if (maxsize < vari.Sizes[0])
                                            maxsize = vari.Sizes[0];
                                    }
                                }

                            }

                            if (changed)
                            {

                                // The set is keyed by the reference's full name, so an array
                                // spread over several old columns is expanded only once.
                                if (!addedArray.Contains(col.Reference.FullNameWithSumoSymbol))
                                {
                                    addedArray.Add(col.Reference.FullNameWithSumoSymbol);
                                    for (int i = 0; i < maxsize; i++)
                                    {
                                        Chart.AddColumn(col.Reference.ComputeColumnName(i), col.Reference, i);
                                    }
                                }

                                foreach (var row in Chart.Rows)
                                {
                                    row.Cells.Remove(col);
                                }
                            }
                            else
                            {
                                // Arrays whose size did not change, scalar columns and columns
                                // without a reference are all re-added unchanged.
                                Chart.AddColumn(col);
                            }
                        }
                        else
                        {
                            Chart.AddColumn(col);
                        }
                    }
                    else
                    {
                        Chart.AddColumn(col);
                    }
                }
            }
        }
    }
}
