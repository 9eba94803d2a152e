/*
 * Hosts the output set-up view: a stack of add-diagram buttons, a variable tree, a read-only
 * flowsheet drawing board and a tab control of output tabs. Init must run first, because the
 * button, popup, drop and model-load handlers all read the working table and engine it stores.
 * Buttons, menu items and drops on the tab strip wrap each tab change in a command run through
 * UndoManager. Drags start on the hosted drawing board as variables, connectors, units or pipes,
 * and a drop on the tab strip turns them into a new table tab. The model-load and unload handlers
 * fill and clear the tree, and splitter fractions are kept in the project so that they can be
 * restored.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using Sumo.Engine;
using Sumo.GUI.Basic.Buttons;
using Sumo.GUI.Basic.Drawingboards;
using Sumo.GUI.Basic.EquationDefinitions;
using Sumo.GUI.Basic.Panels;
using Sumo.GUI.Basic.TableViews.OutputDescriptors;
using Sumo.GUI.Basic.VariableTrees;
using Sumo.GUI.Charts;
using Sumo.GUI.Charts.Barcharts;
using Sumo.GUI.Charts.Piecharts;
using Sumo.GUI.Charts.Popups;
using Sumo.GUI.Charts.SankeyCharts;
using Sumo.GUI.Charts.Tables;
using Sumo.GUI.Charts.Timecharts;
using Sumo.GUI.Panels.OutputConfiguration.Commands;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects.Interfaces;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Sumo.Support.Undomanager;

#endregion

namespace Sumo.GUI.Panels.OutputConfiguration
{
    /// <summary>
    /// Derives from SumoTabPanel and overrides its OnTabPanelEntered and OnTabPanelLeft hooks; the
    /// tab-panel hooks and the model event handlers share the _modelLoaded flag.
    /// </summary>
    internal class Monitor : SumoTabPanel
    {
        #region Documentation

        /* MONITOR:
         * 
         * This panel groups:
         *  - A tree view that shows units name and tags and allows to select for output
         *  - A tabpanel with different tabs which shows output setup for tables and charts
         *  
         * It uses a FourPanelControl that subdivides the panel in four; top left shows buttons to add tab pages
         * to diagrams and bottom left shows the variable tree; right is split between a small drawingboard
         * to show the flowsheet and the output tab pages        
         */

        #endregion

        #region Members

        public BasicProject Project { get; set; }
        /// <summary>
        /// Set by Init and null before it, which Monitor_VisibleChanged checks. It supplies the
        /// units, pipes and project used for new tabs, popup variables, the tree and the stored
        /// splitter fractions.
        /// </summary>
        private WorkingTable _table;
        /// <summary>
        /// The drawing board shown top right. It is set by the first ConnectBDBToPanel call, or by
        /// OnModelLoaded from the project environment when still null; once set, it is never
        /// replaced.
        /// </summary>
        private BasicDrawingBoard pn;

        // project properties
        public List<IParameter> _tablesParameters = new List<IParameter>();

        // listen if model has been loaded
        private bool _modelLoaded = false;
        /// <summary>
        /// Set by Init. It gives the stop time for new time and XY charts and is passed to table
        /// and bar chart tabs, to VariableItem.Create and to the tree build.
        /// </summary>
        private ProtoEngine _engine;

        /// <summary>
        /// A single import window, reused for every time chart import and kept in step with DPI
        /// changes.
        /// </summary>
        private ImportDataWindow _idw = new ImportDataWindow();
        #endregion

        #region Designer members

        /// <summary>
        /// Owns the two context menus created in InitializeComponent and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DyPanel pn_right;
        private DyPanel pn_locals;
        private System.Windows.Forms.Label lb_variables;
        private DyPanelTC tc;
        private System.Windows.Forms.ContextMenuStrip cm_unit;
        private System.Windows.Forms.ToolStripMenuItem addUnitToDiagramToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeUnitFromDiagramToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip tabsContextMenu;
        private System.Windows.Forms.ToolStripMenuItem deleteMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cloneMenuItem;
        private System.Windows.Forms.ToolStripMenuItem renameMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importMenuItem;
        private System.Windows.Forms.Label lb_diagrams;
        private OutputSetupTree vtree;
        private System.Windows.Forms.TextBox tb_renametab;
        private FourPanelControl fp;
        private SimulateButton bt_sankey;
        private SimulateButton bt_piechart;
        private SimulateButton bt_barchart;
        private SimulateButton bt_xychart;
        private SimulateButton bt_timechart;
        private SimulateButton bt_table;
        private DyVerticalLayout tlp_buttons;

        #endregion

        #region Constructor

        /// <summary>
        /// Runs the designer set-up first, because every line after it uses controls that
        /// InitializeComponent creates.
        /// </summary>
        public Monitor()
        {
            this.InitializeComponent();

            // The rename box becomes a child of tc so RenameOutputTab can place it with
            // tab-rectangle coordinates over a tab header.
            tc.Controls.Add(tb_renametab);
            tb_renametab.BringToFront();
            pn_locals.Controls.Add(vtree);

            HoverFocusHelper.RegisterBreaker(tb_renametab);
            HoverFocusHelper.RegisterControl(tlp_buttons, null);

            bt_timechart.Icon = ImageCache.TimeChart;
            bt_xychart.Icon = ImageCache.TimeChart;
            bt_piechart.Icon = ImageCache.PieChart;
            bt_barchart.Icon = ImageCache.BarChart;
            bt_table.Icon = ImageCache.Table;
            bt_sankey.Icon = ImageCache.Sankey;

            // These rows set the visible button order (table first, sankey last) at 40 pixels
            // each, whatever order the designer added the controls in.
            tlp_buttons.Rows.Add( new DyLayoutRow(bt_table, 40));
            tlp_buttons.Rows.Add(new DyLayoutRow(bt_timechart, 40));
            tlp_buttons.Rows.Add(new DyLayoutRow(bt_xychart, 40));
            tlp_buttons.Rows.Add(new DyLayoutRow(bt_piechart, 40));
            tlp_buttons.Rows.Add(new DyLayoutRow(bt_barchart, 40));
            tlp_buttons.Rows.Add(new DyLayoutRow(bt_sankey, 40));
            tlp_buttons.Rows.Add(new DyLayoutRow(null, 0));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each add-button handler runs a CommandAddOutputTab through UndoManager. Sankey and pie
        /// chart tabs are built from the project alone.
        /// </summary>
        private void Btn_AddSankey_Click(object sender, EventArgs e)
        {
            UndoManager.Instance.Execute(new CommandAddOutputTab(Project, new SankeyTab(Project), tc));
        }
        
        private void Btn_AddPiechart_Click(object sender, EventArgs e)
        {
            UndoManager.Instance.Execute(new CommandAddOutputTab(Project, new PieChartTab(Project), tc));
        }

        /// <summary>
        /// The engine's stop time sets the chart span in days. For example, a stop time of 30 gives
        /// a 30-day chart, while 0 or -2 falls back to 10 days.
        /// </summary>
        private void Btn_AddTimechart_Click(object sender, EventArgs e)
        {
            double days = _engine.GetStopTimeInDays();
            if (days <= 0)
                days = 10;
            UndoManager.Instance.Execute(new CommandAddOutputTab(Project, new TimeChartTab(Project, days), tc));
        }

        /// <summary>
        /// Same span rule as the time chart: a non-positive stop time becomes 10 days.
        /// </summary>
        private void Btn_AddXYChart_Click(object sender, EventArgs e)
        {
            double days = _engine.GetStopTimeInDays();
            if (days <= 0)
                days = 10;
            UndoManager.Instance.Execute(new CommandAddOutputTab(Project, new XYChartTab(Project, days), tc));
        }

        /// <summary>
        /// Table and bar chart tabs are built from the working table and engine rather than from
        /// the project.
        /// </summary>
        private void Btn_AddTable_Click(object sender, EventArgs e)
        {
            UndoManager.Instance.Execute(new CommandAddOutputTab(Project, new TableTab(_table, _engine), tc));
        }

        private void Btn_AddBarchart_Click(object sender, EventArgs e)
        {
            UndoManager.Instance.Execute(new CommandAddOutputTab(Project, new BarChartTab(_table, _engine), tc));
        }

	    /// <summary>
	    /// Executes the add command directly instead of through UndoManager. A null element, or one
	    /// that is not an OutputTab, is ignored.
	    /// </summary>
	    public void AddChart(BasicProjectElement chart)
        {
            if (chart == null)
                return;
            if (chart is OutputTab)
                new CommandAddOutputTab(Project, chart as OutputTab, tc).Execute();
        }

        /// <summary>
        /// Replaces every current tab with the pages of another DyPanelTC and then selects the
        /// index that was selected there.
        /// </summary>
        public void SetCharts(DyPanelTC chartTabs)
        {
            tc.TabPages.Clear();
            tc.TabPages.AddRange(chartTabs.TabPages);
            tc.SelectTab(chartTabs.SelectedIndex);
        }

        /// <summary>
        /// Stores the table and engine that the other handlers depend on and registers the label
        /// and button texts with LanguageSupport under their keys.
        /// </summary>
        public void Init(WorkingTable table, MixedSettingsMgr settings, ProtoEngine engine)
        {
            _table = table;
            _engine = engine;

            LanguageSupport support = LanguageSupport.Instance();
            support.AddControl(lb_diagrams, LanguageSupport.ControlText, "@TR_MONITOR_LABEL_DIAGRAMS_LIST");
            support.AddControl(lb_variables, LanguageSupport.ControlText, "@TR_MONITOR_LABEL_VARIABLES_LIST");
            support.AddControl(bt_table, LanguageSupport.ControlText, "@TR_MONITOR_LABEL_ADD_TABLE_BUTTON");
            support.AddControl(bt_timechart, LanguageSupport.ControlText, "@TR_MONITOR_LABEL_ADD_TIMECHART_BUTTON");
            support.AddControl(bt_barchart, LanguageSupport.ControlText, "@TR_MONITOR_LABEL_ADD_BARCHART_BUTTON");
            support.AddControl(bt_piechart, LanguageSupport.ControlText, "@TR_MONITOR_LABEL_ADD_PIECHART_BUTTON");
            support.AddControl(bt_xychart, LanguageSupport.ControlText, "@TR_MONITOR_LABEL_ADD_XYCHART_BUTTON");
            support.AddControl(bt_sankey, LanguageSupport.ControlText, "@TR_MONITOR_LABEL_ADD_SANKEY_BUTTON");

            // Starts with no tabs and no selection. Splitter fractions are restored only when the
            // table already has a project; otherwise the designer default of 0.5 stays.
            tc.TabPages.Clear();
            tc.SelectTab(-1);            
            if(_table.Project != null)
            {
                fp.HorizontalSplit = _table.Project.HorizontalSplitterPercentagle;
                fp.VerticalSplit = _table.Project.VerticalSplitterPercentagle;
            }

            tc.AllowDrop = true;
        }

        /// <summary>
        /// A null board is ignored. The first board passed is kept, and later calls reuse it; if it
        /// is already a child of pn_right, the method returns so handlers are not attached twice.
        /// </summary>
        public void ConnectBDBToPanel(BasicDrawingBoard drawingBoard)
        {
            if (drawingBoard == null) return;
            if (pn == null) 
                pn = drawingBoard;
            if (this.pn_right.Contains(pn)) return;



            // Sets the board up as a view: elements cannot be moved and plant modifiers are off,
            // but popups and rectangle selection stay available for picking drag sources.
            this.pn.AllowBasicUnitSelect = false;
            this.pn.WarnEmptyPorts = false;
            this.pn.AllowMoveElements = false;
            this.pn.AllowPopupPanels = true;
            this.pn.AllowRectangleUnitSelect = true;
            this.pn.EnablePlantModifiers(false);
            this.pn.BackColor = System.Drawing.Color.White;
            this.pn.Dock = DockStyle.Fill;
            this.pn.Location = new System.Drawing.Point(0, 10);
            this.pn.Name = "pn";
            this.pn.Size = new System.Drawing.Size(530, 28);
            this.pn.TabIndex = 1;
            // The board is driven by pn_right's scroll bars instead of its own.
            this.pn.SetScrollBars(this.pn_right.HorizontalScrollBar, this.pn_right.VerticalScrollBar);
            this.pn.MouseDown += pn_MouseDown;
            this.pn_right.Controls.Add(pn);
            pn.DragEnter += pn_DragEnter;
            pn.DragDrop += pn_DragDrop;

            this.pn.BringToFront();

        }
        
        /// <summary>
        /// Removes only the three handlers added in ConnectBDBToPanel; the board stays a child of
        /// pn_right.
        /// </summary>
        public void DisconnectBDBFromPanel()
        {
            if (pn != null && pn_right.Contains(pn))
            {
                pn.MouseDown -= pn_MouseDown;
                pn.DragEnter -= pn_DragEnter;
                pn.DragDrop -= pn_DragDrop;
            }
        }

        #region DrawingBoard interaction

        /// <summary>
        /// Returns the popup row under the cursor as a VariableItem, or null. The board's current
        /// popup is tested first in the raw mouse coordinates; if the point lies inside it, that
        /// popup alone decides the result. Otherwise unit popups are tested in table coordinates. A
        /// row matches only strictly between its Top and Bottom; for example, Top 20 and Bottom 35
        /// match y 27 but not y 20.
        /// </summary>
        private VariableItem MsDown_CheckPopups(float curx, float cury)
        {
            bool shouldReturn = true;
            var pointBD = new PointF(curx, cury);
            VariableItem param = null;

            if (pn.CurrentPopup != null)
            {
                RectangleF r = pn.CurrentPopup.LastBoundaries;
                if (r.Contains(pointBD))
                {
                    foreach (var entry in pn.CurrentPopup.FullValues)
                    {
                        if (cury > entry.Top && cury < entry.Bottom)
                        {
                            param = VariableItem.Create(_engine, _table, entry.SumoName, entry.SumoName, entry.Decimals, pn.CurrentPopup.OwnerConn);
                            break;
                        }
                    }

                    // The click fell inside the current popup, so its result stands even when no
                    // row matched, and unit popups are not searched.
                    shouldReturn = false;
                }
            }
            if (!shouldReturn)
                return param;

            //Now check for unit popup
            PointF p = pn.PlantView.TableCoords(curx, cury);


            // Stops at the first popup that contains the point, whether or not a row in it
            // matched.
            foreach (Popup popup in pn.Popups)
            {
                RectangleF r = popup.LastBoundaries;
                if (r.Contains(p))
                {
                    foreach (var entry in (popup.FullValues))
                    {
                        if (p.Y > entry.Top && p.Y < entry.Bottom)
                        {
                            param = VariableItem.Create(_engine, _table, entry.SumoName, entry.SumoName, entry.Decimals, popup.OwnerConn);
                            break;
                        }
                    }
                    break;
                }
            }
            return param;
        }

        /// <summary>
        /// The two blocks below are separate ifs, not if/else: the popup block runs when a popup
        /// move is being prepared, and the unit block checks DraggingState again afterwards.
        /// </summary>
        private void pn_MouseDown(object sender, MouseEventArgs e)
        {

            #region Popup drag&drop
            if (pn.DraggingState == DragEnum.PreparePopupMove)
            {
                // On a popup row hit, the board's state is cancelled and one variable is dragged
                // as VariableItemsArgs, which tc_DragEnter accepts.
                VariableItem param = MsDown_CheckPopups(e.X, e.Y);
                if (param != null)
                {
                    pn.CancelState();
                    List<VariableItem> variablesList = new List<VariableItem>();
                    variablesList.Add(param);
                    pn.DoDragDrop(new VariableItemsArgs(variablesList, null), DragDropEffects.All);
                }
            }
            #endregion

            #region Unit drag&drop
            // Hit order is connector, then unit, then pipe. Each hit makes the tree jump to the
            // object before the drag starts.
            if (pn.DraggingState == DragEnum.None || pn.DraggingState == DragEnum.PrepareUnitMove)
            {
                var points = pn.PlantView.TableCoords(e.X, e.Y);    //get table coords and work there
                if (pn.PlantView.SelectConnector(points.X, points.Y) != null)
                {
                    vtree.OnQuickJump(pn.PlantView.SelectedConn);
                    pn.DoDragDrop(new DropDrawingboardObjectArgs(pn.PlantView.SelectedConn), DragDropEffects.All);

                }
                else if (pn.PlantView.SelectUnit(points.X, points.Y) != null)
                {
                    vtree.OnQuickJump(pn.PlantView.Selected);
                    // A multi-selection is dragged as a whole; otherwise the single selected unit
                    // is dragged.
                    if (pn.PlantView.SelectedUnits.Any())
                        pn.DoDragDrop(new DropDrawingboardObjectArgs(pn.PlantView.SelectedUnits), DragDropEffects.All);
                    else if (pn.PlantView.Selected != null)
                        pn.DoDragDrop(new DropDrawingboardObjectArgs(pn.PlantView.Selected), DragDropEffects.All);
                }
                else // Check pipe click
                {
                    // The pipe test takes raw mouse coordinates, unlike the connector and unit
                    // tests that use table coordinates.
                    var pipe = pn.GetPipeAtPos(e.X, e.Y);
                    if (pipe != null)
                    {
                        vtree.OnQuickJump(pipe.Input);
                        pn.CancelState();
                        pn.DoDragDrop(new DropDrawingboardObjectArgs(pipe), DragDropEffects.All);
                    }
                }
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Returns the live tab control itself, so changes made through it show in this panel.
        /// </summary>
        public DyPanelTC GetChartTabs()
        {
            return tc;
        }

        #region OutputTabPages management

        /// <summary>
        /// Each time the panel becomes visible after Init, the splitters are reset from the
        /// fractions that fp_SplitterMoved stores in the project.
        /// </summary>
        private void Monitor_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible && _table != null)
            {
                fp.VerticalSplit = _table.Project.VerticalSplitterPercentagle;
                fp.HorizontalSplit = _table.Project.HorizontalSplitterPercentagle;
            }
        }

        #region TabPages options management

        /// <summary>
        /// A right click selects the tab under the cursor and opens the tab menu. Import is enabled
        /// only for table and time chart tabs, the two types importMenuItem_Click handles.
        /// </summary>
        private void tc_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                for (int i = 0; i < tc.TabCount; i++)
                {
                    if (tc.GetTabRect(i).Contains(e.Location))
                    {
                        tc.SelectTab(i);
                        importMenuItem.Enabled = tc.SelectedTab is TableTab || tc.SelectedTab is TimeChartTab;
                        tabsContextMenu.Show(tc, e.Location);
                    }
                }
        }

        /// <summary>
        /// Delete, clone and rename act on the selected tab, which a right click has just selected.
        /// Each change goes through UndoManager.
        /// </summary>
        private void DeleteOutputTab(object sender, EventArgs e)
        {
            if (tc.SelectedTab != null)
                UndoManager.Instance.Execute(new CommandDeleteOutputTab(Project, tc.SelectedTab as OutputTab, tc));
        }

        private void CloneOutputTab(object sender, EventArgs e)
        {
            if (tc.SelectedTab != null)
                UndoManager.Instance.Execute(new CommandCloneOutputTab(Project, tc.SelectedTab as OutputTab, tc));
        }

        /// <summary>
        /// Lays the hidden text box exactly over the selected tab's header, fills it with the
        /// current title and selects all of it. The rename is committed or dropped in
        /// tb_renametab_KeyPress.
        /// </summary>
        private void RenameOutputTab(object sender, EventArgs e)
        {
            if (tc.SelectedTab != null)
            {
                int indexOfTabToRename = tc.SelectedIndex;
                Rectangle tabRectangle = tc.GetTabRect(indexOfTabToRename);
                tb_renametab.Left = tabRectangle.Left;
                tb_renametab.Top = tabRectangle.Top;
                tb_renametab.Width = tabRectangle.Width;
                tb_renametab.Height = tabRectangle.Height;
                tb_renametab.Text = tc.SelectedTab.Text;
                tb_renametab.Visible = true;
                tb_renametab.Focus();
                tb_renametab.SelectionStart = 0;
                tb_renametab.SelectionLength = tb_renametab.Text.Length;
            }
        }

        /// <summary>
        /// Matches a header against each unit's calculated name, name or label text, then against
        /// each pipe's. The first match wins, and units are checked before pipes. For a calculated
        /// name "R1", the result is a variable named "Sumo__Plant__R1__dummy" with no engine; it
        /// returns null when nothing matches.
        /// </summary>
        private VariableItem GetDummyVariableFromColumnHeader(string header)
        {
            //For plants
            foreach (ProcUnit unit in _table.Units.Values)
            {
                if (unit.CalculatedSumoName == header || unit.Name == header || unit.Label.Text == header)
                {
                    return VariableItem.Create(null, _table, String.Format("{0}{1}__dummy", "Sumo__Plant__", unit.CalculatedSumoName), null, 0, null);
                }
            }

            //For pipes
            foreach (Pipe pipe in _table.Pipes.Values)
            {
                if (pipe.CalculatedSumoName == header || pipe.Name == header || pipe.Label.Text == header)
                {
                    return VariableItem.Create(null, _table, String.Format("{0}{1}__dummy", "Sumo__Plant__", pipe.CalculatedSumoName), null, 0, null);
                }
            }

            return null;
        }

        /// <summary>
        /// Imports measured data into the selected tab. Any exception is caught and shown in a
        /// message box, leaving the tab as far as the import got.
        /// </summary>
        private void importMenuItem_Click(object sender, EventArgs e)
        {
            if (tc.SelectedTab != null)
            {
                #region Time chart
                if (tc.SelectedTab is TimeChartTab)
                {
                    try
                    {
                        // A null table from the import window leaves the chart unchanged.
                        InputDataTable table = _idw.ImportTable(_table);
                        if (table != null)
                            (tc.SelectedTab as TimeChartTab).AddMeasuredData(table);
                    }
                    catch (Exception exception)
                    {
                        SumoMessageBox.Show("Error occured:\n\n" + exception.Message, "Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
                #endregion
                #region Table
                else if (tc.SelectedTab is TableTab)
                {
                    try
                    {
                        ImportDataTableForm idt = new ImportDataTableForm();
                        // Continues only when the dialog returns OK and supplies headers.
                        if (idt.ShowDialog() == DialogResult.OK && idt.Headers != null)
                        {
                            TableTab activetab = tc.SelectedTab as TableTab;
                            ColumnDescriptor[] columns = new ColumnDescriptor[idt.Headers.Length];
                            for (int i = 0; i < idt.Headers.Length; i++)
                            {
                                // Each header gets a " (Measured)" suffix, written back into
                                // idt.Headers too, and becomes a new column.
                                idt.Headers[i] = idt.Headers[i] + " (Measured)";
                                columns[i] = activetab.Chart.AddColumn(idt.Headers[i], null, -1);
                            }
                            // Each symbol reuses an existing row found by the plain symbol, then
                            // by "Measured " plus the symbol. Only when neither exists is a new
                            // row created with that symbol's unit, so Units must have at least as
                            // many entries as Symbols.
                            for (int i = 0; i < idt.Symbols.Length; i++)
                            {
                                OutputRow row = activetab.Chart.GetRowAnyIdentifier(idt.Symbols[i]);
                                if (row == null)
                                    row = activetab.Chart.GetRowAnyIdentifier("Measured " + idt.Symbols[i]);
                                if (row == null)
                                {
                                    row = activetab.Chart.CreateMeasuredRow("Measured " + idt.Symbols[i], idt.Units[i]);
                                    activetab.Chart.Rows.Add(row);                                    
                                }

                                // Cells is indexed [header, symbol]. A NaN cell is marked
                                // NumOfTypes (empty) and any other value REAL, so gaps in the
                                // measured file stay blank.
                                for (int j = 0; j < columns.Length; j++)
                                {
                                    row.Cells[columns[j]].Value = idt.Cells[j, i];
                                    row.Cells[columns[j]].Type = Double.IsNaN(idt.Cells[j, i]) ? CType_e.NumOfTypes : CType_e.REAL;
                                }
                            }
                            // Columns are refreshed once, after every cell has been filled.
                            activetab.Chart.RefreshColumns();
                        }
                        idt.Dispose();
                    }
                    catch (Exception exception)
                    {
                        SumoMessageBox.Show("Error occured:\n\n" + exception.Message, "Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Drops the stored parameters and all tabs and leaves no tab selected.
        /// </summary>
        public void ClearControl()
        {
            _tablesParameters.Clear();
            tc.TabPages.Clear();
            this.tc.SelectTab(-1);
        }

        #endregion

        #endregion

        #region ModelLoaded / ModelChanged

        /// <summary>
        /// Acts only once a board exists and a model is loaded. If nothing is singly selected but a
        /// multi-selection exists, the first unit is promoted so the tree can jump to it.
        /// </summary>
        protected override void OnTabPanelEntered()
        {
            if (pn != null && _modelLoaded)
            {
                this.pn.AllowPopupPanels = true;
                if (pn.PlantView.Selected == null && pn.PlantView.SelectedUnits.Any())
                    pn.PlantView.Selected = pn.PlantView.SelectedUnits.First();

                if (pn.PlantView.Selected != null)
                    vtree.OnQuickJump(pn.PlantView.Selected);

            }

        }
        /// <summary>
        /// Has an empty body.
        /// </summary>
        protected override void OnTabPanelLeft()
        {          
        }

        /// <summary>
        /// Failed loads are ignored. When called off the UI thread, the method re-invokes itself
        /// there and returns, so the rest always runs on the UI thread.
        /// </summary>
        public void OnModelLoaded(object sender, ModelLoadedArgs e)
        {
            if (!e.Success) return;

            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() =>
                {
                    OnModelLoaded(sender, e);
                }));
                return;
            }

            // The first tree combines the table info for the system code with every plant-wide
            // equation page and is finalised with the engine; the second holds raw engine and
            // table info. The variable tree receives both.
            DisplayParameterTree tree1 = new DisplayParameterTree();
            tree1.FillInfo(_table, _table.Project.Environment.SystemCode);
            foreach (EquationTab page in _table.Project.Environment.PlantWide.GetEquationPages())
                page.AddToTree(tree1);
            tree1.Finalize(_engine);

            DisplayParameterTree tree2 = new DisplayParameterTree();
            tree2.FillRawInfo(_engine, _table);

            vtree.FillInfo(_table, tree1, tree2);
            // Falls back to the project's drawing board when none was connected, so the selection
            // steps below have a board.
            if (pn == null)
                pn = _table.Project.Environment.DrawingBoard;
            if (Visible)
                pn.AllowPopupPanels = true;
            // Every page in tc is cast to OutputTab here, so any other page type would throw. Each
            // tab is refreshed from the newly loaded engine.
            foreach (OutputTab tab in tc.TabPages)
                tab.UpdateFromEngine(_table.Project.Engine);

            if (pn.PlantView.Selected == null && pn.PlantView.SelectedUnits.Any())
                pn.PlantView.Selected = pn.PlantView.SelectedUnits.First();

            if (pn.PlantView.Selected != null)
                vtree.OnQuickJump(pn.PlantView.Selected);

            // When the event is raised from another thread, the whole method re-enters itself on
            // the UI thread at the top, so these final UI updates run there too.
            _modelLoaded = true;
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() =>
                {
                    vtree.Enabled = true;
                    HoverFocusHelper.RestoreFocus();
                    Refresh();
                }));
            }
            else
            {
                vtree.Enabled = true;
                HoverFocusHelper.RestoreFocus();
                Refresh();
            }
        }
        /// <summary>
        /// Empties and disables the tree until OnModelLoaded enables it again. Unlike the load and
        /// unload handlers, it does not marshal to the UI thread.
        /// </summary>
        public void OnBuildStarted(object sender, EventArgs e)
        {
            vtree.Clear();
            vtree.Enabled = false;
        }

        /// <summary>
        /// Marshals itself to the UI thread like OnModelLoaded, then empties and disables the tree.
        /// Clearing _modelLoaded makes OnTabPanelEntered do nothing.
        /// </summary>
        public void OnModelUnloaded(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() => 
                {
                    OnModelUnloaded(sender, e);
                }));
                return;
            }

            vtree.Clear();
            vtree.Enabled = false;
            _modelLoaded = false;
        }


        /// <summary>
        /// Refuses every drop on the board, so objects dragged from it cannot land back on it.
        /// </summary>
        private void pn_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
        }

        private void pn_DragDrop(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
        }

        #endregion
        #endregion

        #region SumoWindow / ISumoFrame implementation

        /// <summary>
        /// These members have empty bodies; the panel saves and loads nothing through them.
        /// </summary>
        public void OnModelChanged(object sender, ModelChangedArgs e)
        {
        }

        public void ObjectXML(IStringBuilder sbuilder, string tab)
        {
        }

        public void FromXML(XmlNode node)
        {
        }

    

        #endregion

     

        #region vtree rename

        /// <summary>
        /// Enter renames through an undoable command, but only when the text is not blank; blank
        /// text just closes the box. Escape closes it without renaming. Both keys are marked
        /// handled.
        /// </summary>
        private void tb_renametab_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r') // ENTER
            {
                if (tc.SelectedTab != null && !string.IsNullOrWhiteSpace(tb_renametab.Text))
                    UndoManager.Instance.Execute(new CommandRenameOutputTab(Project, tc.SelectedTab as OutputTab, tc, tb_renametab.Text));
                e.Handled = true;
                tb_renametab.Visible = false;
                Refresh();
            }
            else if (e.KeyChar == (char)Keys.Escape)
            {
                tb_renametab.Visible = false;
                e.Handled = true;
                Refresh();
            }
        }

        /// <summary>
        /// Losing focus hides the box without committing, so an edit is kept only when Enter is
        /// pressed.
        /// </summary>
        private void tb_renametab_Leave(object sender, EventArgs e)
        {
            tb_renametab.Visible = false;
        }

        #endregion

        #region tc doubleclick rename

        /// <summary>
        /// Handles only left double clicks inside the tab button strip, between UIButtonStartX and
        /// UIButtonEndX. It selects the tab under the cursor and opens the rename box for it.
        /// </summary>
        private void tc_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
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

        #endregion

        #region TabPage dragdrop

        /// <summary>
        /// Also wired to DragOver. It accepts variable lists and drawing-board objects as Move; for
        /// other data the effect is left as it was.
        /// </summary>
        private void tc_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(VariableItemsArgs)) || e.Data.GetDataPresent(typeof(DropDrawingboardObjectArgs)))
            {
                e.Effect = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// Every accepted drop creates a new table tab through an undoable add command and then
        /// hands the drop to that tab, even if the drop lands over an existing tab.
        /// </summary>
        private void tc_DragDrop(object sender, DragEventArgs e)
        {
            bool isVariableItem = e.Data.GetDataPresent(typeof(VariableItemsArgs));
            bool isDrawingboardObject = e.Data.GetDataPresent(typeof(DropDrawingboardObjectArgs));

            if (isVariableItem || isDrawingboardObject)
            {
                var tctab = new TableTab(_table, _engine);
                UndoManager.Instance.Execute(new CommandAddOutputTab(Project, tctab, tc));
                tctab.ExecuteDrop(e);
            }
        }
        #endregion


        /// <summary>
        /// Saves both split fractions in the project; Init and Monitor_VisibleChanged read them
        /// back.
        /// </summary>
        private void fp_SplitterMoved(object sender, EventArgs e)
        {
            _table.Project.HorizontalSplitterPercentagle = fp.HorizontalSplit;
            _table.Project.VerticalSplitterPercentagle = fp.VerticalSplit;
        }

        #region DPI

        /// <summary>
        /// Scales the tab button height from a base of 20, so a DPI scale of 1.5 gives 30. It
        /// passes the change on to the tree and import window and then lays out the buttons again.
        /// </summary>
        public void DPIChanged(object sender, DPIChangedEventArgs e)
        {
            tc.ButtonHeight = (int)(Support.DataManipulation.Constants.DPI.DPIScale * 20f);
            vtree.DPIChanged(sender, e);
            _idw.DPIChanged(sender, e);
            tlp_buttons.UpdateLayout();
        }
        #endregion

        /// <summary>
        /// Lays out the button stack again whenever its size changes.
        /// </summary>
        private void tlp_buttons_Resize(object sender, EventArgs e)
        {
            tlp_buttons.UpdateLayout();
        }

        #region Component Designer generated code

        /// <summary>
        /// Disposes the designer container, and with it the context menus, before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the designer layout. The four quadrants of fp are the buttons at top left,
        /// pn_right (which hosts the board) at top right, pn_locals (the tree) at bottom left and
        /// tc at bottom right; both splits start at 0.5. The tc DragOver event reuses tc_DragEnter.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cm_unit = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addUnitToDiagramToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeUnitFromDiagramToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabsContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cloneMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renameMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lb_diagrams = new System.Windows.Forms.Label();
            this.lb_variables = new System.Windows.Forms.Label();
            this.tb_renametab = new System.Windows.Forms.TextBox();
            this.fp = new FourPanelControl();
            this.pn_locals = new DyPanel();
            this.tc = new DyPanelTC();
            this.bt_sankey = new SimulateButton();
            this.bt_piechart = new SimulateButton();
            this.bt_barchart = new SimulateButton();
            this.bt_xychart = new SimulateButton();
            this.bt_timechart = new SimulateButton();
            this.bt_table = new SimulateButton();
            this.pn_right = new DyPanel();
            this.vtree = new OutputSetupTree();
            this.tlp_buttons = new DyVerticalLayout();
            this.cm_unit.SuspendLayout();
            this.tabsContextMenu.SuspendLayout();
            this.fp.SuspendLayout();
            this.tlp_buttons.SuspendLayout();
            this.SuspendLayout();
            // 
            // cm_unit
            // 
            this.cm_unit.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.cm_unit.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addUnitToDiagramToolStripMenuItem,
            this.removeUnitFromDiagramToolStripMenuItem});
            this.cm_unit.Name = "cm_unit";
            this.cm_unit.Size = new System.Drawing.Size(76, 56);
            // 
            // addUnitToDiagramToolStripMenuItem
            // 
            this.addUnitToDiagramToolStripMenuItem.Name = "addUnitToDiagramToolStripMenuItem";
            this.addUnitToDiagramToolStripMenuItem.Size = new System.Drawing.Size(75, 26);
            // 
            // removeUnitFromDiagramToolStripMenuItem
            // 
            this.removeUnitFromDiagramToolStripMenuItem.Name = "removeUnitFromDiagramToolStripMenuItem";
            this.removeUnitFromDiagramToolStripMenuItem.Size = new System.Drawing.Size(75, 26);
            // 
            // tabsContextMenu
            // 
            this.tabsContextMenu.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.tabsContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteMenuItem,
            this.cloneMenuItem,
            this.renameMenuItem,
            this.importMenuItem});
            this.tabsContextMenu.Name = "tabsContextMenu";
            this.tabsContextMenu.Size = new System.Drawing.Size(164, 108);
            // 
            // deleteMenuItem
            // 
            this.deleteMenuItem.Name = "deleteMenuItem";
            this.deleteMenuItem.Size = new System.Drawing.Size(163, 26);
            this.deleteMenuItem.Text = "Delete";
            this.deleteMenuItem.Click += new System.EventHandler(this.DeleteOutputTab);
            // 
            // cloneMenuItem
            // 
            this.cloneMenuItem.Name = "cloneMenuItem";
            this.cloneMenuItem.Size = new System.Drawing.Size(163, 26);
            this.cloneMenuItem.Text = "Clone";
            this.cloneMenuItem.Click += new System.EventHandler(this.CloneOutputTab);
            // 
            // renameMenuItem
            // 
            this.renameMenuItem.Name = "renameMenuItem";
            this.renameMenuItem.Size = new System.Drawing.Size(163, 26);
            this.renameMenuItem.Text = "Rename";
            this.renameMenuItem.Click += new System.EventHandler(this.RenameOutputTab);
            // 
            // importMenuItem
            // 
            this.importMenuItem.Name = "importMenuItem";
            this.importMenuItem.Size = new System.Drawing.Size(163, 26);
            this.importMenuItem.Text = "Import data";
            this.importMenuItem.Click += new System.EventHandler(this.importMenuItem_Click);
            // 
            // lb_diagrams
            // 
            this.lb_diagrams.AutoSize = true;
            this.lb_diagrams.BackColor = System.Drawing.Color.White;
            this.lb_diagrams.Dock = System.Windows.Forms.DockStyle.Top;
            this.lb_diagrams.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lb_diagrams.ForeColor = System.Drawing.Color.Navy;
            this.lb_diagrams.Location = new System.Drawing.Point(0, 10);
            this.lb_diagrams.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lb_diagrams.Name = "lb_diagrams";
            this.lb_diagrams.Size = new System.Drawing.Size(74, 21);
            this.lb_diagrams.TabIndex = 3;
            this.lb_diagrams.Text = "diagrams";
            // 
            // lb_variables
            // 
            this.lb_variables.AutoSize = true;
            this.lb_variables.BackColor = System.Drawing.Color.White;
            this.lb_variables.Dock = System.Windows.Forms.DockStyle.Top;
            this.lb_variables.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lb_variables.ForeColor = System.Drawing.Color.Navy;
            this.lb_variables.Location = new System.Drawing.Point(0, 10);
            this.lb_variables.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lb_variables.Name = "lb_variables";
            this.lb_variables.Size = new System.Drawing.Size(72, 21);
            this.lb_variables.TabIndex = 4;
            this.lb_variables.Text = "variables";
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
            // fp
            // 
            this.fp.BackColor = System.Drawing.Color.White;
            this.fp.BottomLeft = this.pn_locals;
            this.fp.BottomRight = this.tc;
            this.fp.Controls.Add(this.pn_locals);
            this.fp.Controls.Add(this.tc);
            this.fp.Controls.Add(this.pn_right);
            this.fp.Controls.Add(this.tlp_buttons);
            this.fp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fp.HorizontalSplit = 0.5F;
            this.fp.Location = new System.Drawing.Point(0, 0);
            this.fp.Margin = new System.Windows.Forms.Padding(4);
            this.fp.MinSize = 50;
            this.fp.Name = "fp";
            this.fp.PanelsBackBottom = System.Drawing.Color.White;
            this.fp.PanelsBackTop = System.Drawing.Color.LightBlue;
            this.fp.Size = new System.Drawing.Size(933, 738);
            this.fp.TabIndex = 4;
            this.fp.TopLeft = this.tlp_buttons;
            this.fp.TopRight = this.pn_right;
            this.fp.VerticalSplit = 0.5F;
            this.fp.SplitterMoved += new System.EventHandler(this.fp_SplitterMoved);
            // 
            // pn_locals
            // 
            this.pn_locals.AutoVertical = false;
            this.pn_locals.BackColor = System.Drawing.Color.White;
            this.pn_locals.Location = new System.Drawing.Point(10, 374);
            this.pn_locals.Margin = new System.Windows.Forms.Padding(4);
            this.pn_locals.Name = "pn_locals";
            this.pn_locals.ShowScrollbars = false;
            this.pn_locals.Size = new System.Drawing.Size(451, 354);
            this.pn_locals.TabIndex = 0;
            // 
            // tc
            // 
            this.tc.AllowDrop = true;
            this.tc.BackColor = System.Drawing.Color.White;
            this.tc.ButtonHeight = 20;
            this.tc.ButtonLineRightMargin = 20;
            this.tc.FirstButtonX = 0;
            this.tc.HoverFont = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold);
            this.tc.Location = new System.Drawing.Point(471, 374);
            this.tc.Margin = new System.Windows.Forms.Padding(4);
            this.tc.Name = "tc";
            this.tc.Padding = new System.Windows.Forms.Padding(0, 20, 0, 0);
            this.tc.Size = new System.Drawing.Size(452, 354);
            this.tc.TabButtonStyle = TabButtonStyle.Normal;
            this.tc.TabIndex = 1;
            this.tc.TitleMargin = 2F;
            this.tc.DragDrop += new System.Windows.Forms.DragEventHandler(this.tc_DragDrop);
            this.tc.DragEnter += new System.Windows.Forms.DragEventHandler(this.tc_DragEnter);
            this.tc.DragOver += new System.Windows.Forms.DragEventHandler(this.tc_DragEnter);
            this.tc.MouseClick += new System.Windows.Forms.MouseEventHandler(this.tc_MouseClick);
            this.tc.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.tc_MouseDoubleClick);
            // 
            // bt_sankey
            // 
            this.bt_sankey.AutoScroll = true;
            this.bt_sankey.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_sankey.Icon = null;
            this.bt_sankey.Location = new System.Drawing.Point(24, 200);
            this.bt_sankey.Margin = new System.Windows.Forms.Padding(1);
            this.bt_sankey.Name = "bt_sankey";
            this.bt_sankey.Size = new System.Drawing.Size(439, 48);
            this.bt_sankey.TabIndex = 5;
            this.bt_sankey.Text = "sankey";
            this.bt_sankey.Click += new System.EventHandler(this.Btn_AddSankey_Click);
            // 
            // bt_piechart
            // 
            this.bt_piechart.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_piechart.Icon = null;
            this.bt_piechart.Location = new System.Drawing.Point(24, 164);
            this.bt_piechart.Margin = new System.Windows.Forms.Padding(1);
            this.bt_piechart.Name = "bt_piechart";
            this.bt_piechart.Size = new System.Drawing.Size(439, 48);
            this.bt_piechart.TabIndex = 4;
            this.bt_piechart.Text = "piechart";
            this.bt_piechart.Click += new System.EventHandler(this.Btn_AddPiechart_Click);
            // 
            // bt_barchart
            // 
            this.bt_barchart.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_barchart.Icon = null;
            this.bt_barchart.Location = new System.Drawing.Point(24, 128);
            this.bt_barchart.Margin = new System.Windows.Forms.Padding(1);
            this.bt_barchart.Name = "bt_barchart";
            this.bt_barchart.Size = new System.Drawing.Size(439, 48);
            this.bt_barchart.TabIndex = 3;
            this.bt_barchart.Text = "barchart";
            this.bt_barchart.Click += new System.EventHandler(this.Btn_AddBarchart_Click);
            // 
            // bt_xychart
            // 
            this.bt_xychart.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_xychart.Icon = null;
            this.bt_xychart.Location = new System.Drawing.Point(24, 93);
            this.bt_xychart.Margin = new System.Windows.Forms.Padding(1);
            this.bt_xychart.Name = "bt_xychart";
            this.bt_xychart.Size = new System.Drawing.Size(439, 48);
            this.bt_xychart.TabIndex = 2;
            this.bt_xychart.Text = "xy chart";
            this.bt_xychart.Click += new System.EventHandler(this.Btn_AddXYChart_Click);
            // 
            // bt_timechart
            // 
            this.bt_timechart.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_timechart.Icon = null;
            this.bt_timechart.Location = new System.Drawing.Point(24, 55);
            this.bt_timechart.Margin = new System.Windows.Forms.Padding(1);
            this.bt_timechart.Name = "bt_timechart";
            this.bt_timechart.Size = new System.Drawing.Size(439, 48);
            this.bt_timechart.TabIndex = 1;
            this.bt_timechart.Text = "timechart";
            this.bt_timechart.Click += new System.EventHandler(this.Btn_AddTimechart_Click);
            // 
            // bt_table
            // 
            this.bt_table.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(242)))), ((int)(((byte)(247)))));
            this.bt_table.Icon = null;
            this.bt_table.Location = new System.Drawing.Point(24, 15);
            this.bt_table.Margin = new System.Windows.Forms.Padding(1);
            this.bt_table.Name = "bt_table";
            this.bt_table.Size = new System.Drawing.Size(439, 48);
            this.bt_table.TabIndex = 0;
            this.bt_table.Text = "table";
            this.bt_table.Click += new System.EventHandler(this.Btn_AddTable_Click);
            // 
            // pn_right
            // 
            this.pn_right.AutoVertical = false;
            this.pn_right.BackColor = System.Drawing.Color.White;
            this.pn_right.Location = new System.Drawing.Point(471, 10);
            this.pn_right.Margin = new System.Windows.Forms.Padding(4);
            this.pn_right.Name = "pn_right";
            this.pn_right.ShowScrollbars = true;
            this.pn_right.Size = new System.Drawing.Size(452, 354);
            this.pn_right.TabIndex = 0;
            // 
            // vtree
            // 
            this.vtree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vtree.Location = new System.Drawing.Point(0, 31);
            this.vtree.Margin = new System.Windows.Forms.Padding(5);
            this.vtree.Name = "vtree";
            this.vtree.Size = new System.Drawing.Size(137, 422);
            this.vtree.TabIndex = 5;
            // 
            // tlp_buttons
            // 
            this.tlp_buttons.AutoHorizontal = false;
            this.tlp_buttons.AutoHorizontalVal = 0;
            this.tlp_buttons.AutoScrollMargin = new System.Drawing.Size(0, 5);
            this.tlp_buttons.AutoVertical = true;
            this.tlp_buttons.AutoVerticalVal = 0;
            this.tlp_buttons.Controls.Add(this.bt_sankey);
            this.tlp_buttons.Controls.Add(this.bt_barchart);
            this.tlp_buttons.Controls.Add(this.bt_piechart);
            this.tlp_buttons.Controls.Add(this.bt_table);
            this.tlp_buttons.Controls.Add(this.bt_xychart);
            this.tlp_buttons.Controls.Add(this.bt_timechart);
            this.tlp_buttons.LayoutPaddingBetween = 5;
            this.tlp_buttons.LayoutPaddingLeft = 5;
            this.tlp_buttons.LayoutPaddingRight = 5;
            this.tlp_buttons.Location = new System.Drawing.Point(10, 10);
            this.tlp_buttons.Name = "tlp_buttons";
            this.tlp_buttons.ShowScrollbars = false;
            this.tlp_buttons.Size = new System.Drawing.Size(451, 354);
            this.tlp_buttons.TabIndex = 1;
            this.tlp_buttons.Resize += new System.EventHandler(this.tlp_buttons_Resize);
            // 
            // Monitor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.fp);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "Monitor";
            this.Size = new System.Drawing.Size(933, 738);
            this.VisibleChanged += new System.EventHandler(this.Monitor_VisibleChanged);
            this.cm_unit.ResumeLayout(false);
            this.tabsContextMenu.ResumeLayout(false);
            this.fp.ResumeLayout(false);
            this.tlp_buttons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
