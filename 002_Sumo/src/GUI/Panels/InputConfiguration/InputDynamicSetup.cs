/*
 * Provides the tab panel where input data tables are attached to plant units or to the plant as a
 * whole, and edited. A shared drawing board is docked in the top-right pane; clicking a unit there
 * calls SelectUnitForWatching, which stores the unit in _elementinfoshown and lists its tables in
 * lb_partable. With no unit selected, _elementinfoshown is null and the list shows the global
 * _table.PlantDynamics. Picking a list entry shows that table in dif_data. Creating, renaming,
 * toggling and deleting tables go through UndoManager commands, and every executed, undone or
 * redone command in this panel's context rebuilds the list. Init must run before the tab is
 * entered, because most handlers read _table and _engine.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Sumo.GUI.Basic.CategoryViewers;
using Sumo.GUI.Basic.Drawingboards;
using Sumo.GUI.Basic.Panels;
using Sumo.GUI.Panels.InputConfiguration.Commands;
using Sumo.Logic.Plants;
using Sumo.Support;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Sumo.Support.Logging;
using Sumo.Support.Undomanager;

namespace Sumo.GUI.Panels.InputConfiguration
{
    /// <summary>
    /// Panel for displaying InputSetup.
    /// </summary>
    internal class InputDynamicSetup : SumoTabPanel
    {
        #region FIELDS and PROPERTIES

        /// <summary>
        /// Reference to WorkingTable.
        /// </summary>
        private WorkingTable _table;

        /// <summary>
        /// Element with input data currently shown, null if none.
        /// </summary>
        private ProcUnit _elementinfoshown;

        /// <summary>
        /// Reference to protoengine.
        /// </summary>
        private Sumo.Engine.ProtoEngine _engine;

        /// <summary>
        ///  Value specifying if input data are dynamics or constants.
        /// </summary>
        public Boolean Dynamics { get; set; }

        /// <summary>
        /// Designer-created controls; fp arranges pn_left, pn_right, pn_locals and pn_table as four
        /// resizable quadrants.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DyPanel pn_left;
        private Label lb_modellibrary;
        private DyPanel pn_right;
        private DyPanel pn_locals;
        private Label lb_modelinfo;
        private DyPanel pn_table;
        private ModelLibraryViewer ml_chooser;
        private BasicDrawingBoard pn;
        private SplitContainer sc_table;
        private PictureBox pb_elemshow;
        private DataInputForm dif_data;
        private ContextMenuStrip cm_table;
        private ToolStripMenuItem mi_deletetable;
        private DyListBox lb_partable;
        private ToolStripMenuItem mi_disabletable;
        private FourPanelControl fp;

        #endregion

        #region CREATEPARAMS

        /// <summary>
        /// Both constants have the same numeric value but apply to different fields: one is removed
        /// from the window style and the other is added to the extended style.
        /// </summary>
        private const int WS_CLIPCHILDREN = 0x02000000;
        private const int WS_EX_COMPOSITED = 0x02000000;

        /// <summary>
        /// Changes the window parameters of this panel.
        /// </summary>
        protected override CreateParams CreateParams
        {
            // Removing the clip-children style and adding the composited extended style makes
            // Windows paint this panel and all its child controls together in one double-buffered
            // pass, which reduces flicker when the quadrants are redrawn.
            get
            {
                CreateParams cp = base.CreateParams;
                cp.Style = cp.Style & ~WS_CLIPCHILDREN;
                cp.ExStyle = cp.ExStyle | WS_EX_COMPOSITED;
                return cp;
            }
        }

        #endregion

        #region PAINT AND DPI CHANGED
        /// <summary>
        /// Forwards the DPI change to the data form and rescales the list rows from a 20-pixel
        /// base, for example 30 pixels at a scale of 1.5.
        /// </summary>
        public void DPIChanged(object sender, DPIChangedEventArgs e)
        {
            dif_data.DPIChanged(sender, e);
            lb_partable.ItemHeight = (int)(20 * Constants.DPI.DPIScale);
        }
        #endregion

        #region TAB PANEL ENTERED

        /// <summary>
        /// Changes colors of tabs in tab control in Setup panel, updates list of inputs when this tabform is entered.
        /// </summary>
        protected override void OnTabPanelEntered()
        {
            // Resets to the global view before rebuilding, so that a unit shown the last time the
            // tab was open is not kept after it has changed elsewhere.
            _elementinfoshown = null;
            lb_partable.Items.Clear();
            dif_data.Hide();
            // If ConnectBDBToPanel has not supplied a board yet, the project's own drawing board
            // is used, so pn is never null after this point.
            if (pn == null)
            {
                pn = _table.Project.Environment.DrawingBoard;
            }
            // Whatever unit is currently selected on the board is listed; a null watch means the
            // first table gets selected.
            SelectUnitForWatching(pn.PlantView.Selected, null);
        }

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Initializes a new instance of the <see cref="Sumo.GUI.Panels.InputConfiguration.InputDynamicSetup"/> class.
        /// </summary>
        public InputDynamicSetup()
        {
            // The controls are built first so that the handlers below attach to existing objects.
            InitializeComponent();

            // we have switched off control and double buffering, so just in case, bring label and table viewer to front
            lb_modellibrary.BringToFront();
            ml_chooser.BringToFront();
            
            // The left pane's own scrollbar drives ml_chooser's scroll offset; see
            // VerticalScrollBar_Scroll.
            pn_left.VerticalScrollBar.Scroll +=new ScrollEventHandler(VerticalScrollBar_Scroll);
            dif_data.NewInputData += dif_data_NewInputData;
            dif_data.InputNameChange += dif_data_InputNameChange;
            // The right-click handler is attached to MouseUp here, in addition to the MouseClick
            // subscription made by the designer.
            lb_partable.MouseUp += lb_partable_MouseClick;
            mi_deletetable.Click += mi_deletetable_Click;
            mi_disabletable.Click += mi_disabletable_Click;
            
            // All three undo-manager events go to one handler, because executing, undoing and
            // redoing a command all require the same list rebuild.
            UndoManager.Instance.Undone += Instance_Undone;
            UndoManager.Instance.Redone += Instance_Undone;
            UndoManager.Instance.Executed += Instance_Undone;
        }
        #endregion

        #region HYPERLINKS UNDO / REDO
        void Instance_Undone(object sender, UndoableCommandEventArgs e)
        {
            // Commands created by other panels are ignored, so only changes made in this panel
            // trigger the rebuild and the duplicate check.
            if (e.Command.InContext(this))
            {
                // Rebuilds the list for the unit being shown and keeps the table the data form is
                // editing selected, if it is still in the list.
                SelectUnitForWatching(_elementinfoshown, dif_data.InputData);
                // The checker returns a non-empty description when a parameter is driven by more
                // than one dynamic table; the warning is only informative and does not undo
                // anything.
                string duplicatedparams = DynamicInputChecker.Check(_table);
                if (!string.IsNullOrEmpty(duplicatedparams))
                {
                    MessageBox.Show(string.Format("Some parameters appear in more than one dynamic table:\n{0}", duplicatedparams), "Sumo Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                
            }
            
        }

        #endregion

        #region CONNECT DRAWINGBOARD

        /// <summary>
        /// Connects drawingboard passed as an argument to this tabform.
        /// </summary>
        /// <param name="drawingBoard">drawingboard to connect</param>
        public void ConnectBDBToPanel(BasicDrawingBoard drawingBoard)
        {
            // A null board is ignored and leaves any previously connected board in place.
            if (drawingBoard == null)
            {
                return;
            }

            // this must be the same drawing board as the one in SetupInput
            if (pn == null)
                pn = drawingBoard;
            // Returning here when the board is already a child of the right pane prevents the same
            // board from being configured again and its click handler from being attached twice.
            if (pn_right.Contains(pn))
            {
                return;
            }
            // Sets the board up for selection only: single units can be picked and moved, while
            // rectangle selection, popups, empty-port warnings and plant modifiers are turned off.
            pn.AllowBasicUnitSelect = true;
            pn.WarnEmptyPorts = false;
            pn.AllowMoveElements = true;
            pn.AllowPopupPanels = false;
            pn.AllowRectangleUnitSelect = false;
            pn.EnablePlantModifiers(false);
            pn.BackColor = Color.White;
            pn.Dock = System.Windows.Forms.DockStyle.Fill;
            pn.Location = new System.Drawing.Point(0, 10);
            pn.Name = "pn";
            pn.Size = new System.Drawing.Size(530, 251);
            pn.TabIndex = 1;
            // The board scrolls with the right pane's scrollbars instead of its own.
            pn.SetScrollBars(pn_right.HorizontalScrollBar, pn_right.VerticalScrollBar);
            
            // Unit clicks are routed to pn_MouseClick, which feeds SelectUnitForWatching.
            pn.MouseClick += pn_MouseClick;
            pn_right.Controls.Add(pn);
            pn.BringToFront();
            pn.Focus();
        }

        #endregion

        #region DISCONNECT DRAWIGBOARD

        /// <summary>
        /// Disconnects drawing board from tab form.
        /// </summary>
        public  void DisconnectBDBFromPanel()
        {
            // Only detaches the click handler; the board stays a child of pn_right.
            if (pn != null)
            {
                if (pn_right.Contains(pn))
                {
                    pn.MouseClick -= pn_MouseClick;
                }
            }
        }

        #endregion

        #region DELETE TABLE
        /// <summary>
        /// Creates a command that deletes selected input table. Called when popup menu mi_deletetable is clicked.
        /// </summary>
        /// <param name="sender">object that caused this event</param>
        /// <param name="e">event arguments</param>
        void mi_deletetable_Click(object sender, EventArgs e)
        {
            // Does nothing when no list entry is selected, for example after a right-click on
            // empty space.
            if (lb_partable.SelectedItem == null)
            {
                return;
            }
            // A null _elementinfoshown means the global list is shown, so the command is given a
            // null owner and works on _table.PlantDynamics. The list and data form are passed to
            // the command so it can update them when it runs and when it is undone.
            if (_elementinfoshown == null)
            {
                // we are deleting global
                UndoManager.Instance.Execute(new CommandDeleteInputTable(_table.Project, null, lb_partable, dif_data, _engine));
            }
            else
            {
                UndoManager.Instance.Execute(new CommandDeleteInputTable(_table.Project, _elementinfoshown, lb_partable, dif_data, _engine));
            }
        }
        #endregion

        #region ENABLE / DISABLE TABLE
        /// <summary>
        /// Maps the list selection back to a table by position. This works because
        /// SelectUnitForWatching fills lb_partable in the same order as the source list. For
        /// example, with three tables and SelectedIndex 3, the method returns null.
        /// </summary>
        private InputDataTable GetCurrentTable()
        {
            List<InputDataTable> tables;
            // The source list is chosen from the board's current selection rather than from
            // _elementinfoshown.
            if (pn.PlantView.Selected != null)
            {
                tables = pn.PlantView.Selected.InputData;
            }
            else
            {
                tables = _table.PlantDynamics;
            }
            int ind = lb_partable.SelectedIndex;
            if (ind >= 0 && ind < tables.Count)
            {
                return tables[ind];
            }
            return null;
        }
        /// <summary>
        /// Enables or disables halted input table.
        /// </summary>
        /// <param name="sender">object that caused this event</param>
        /// <param name="e">event arguments</param>
        void mi_disabletable_Click(object sender, EventArgs e)
        {
            if (lb_partable.SelectedItem == null)
            {
                return;
            }
            // Computes the opposite of the table's current state and applies it through an
            // undoable command.
            InputDataTable table = GetCurrentTable();
            bool enabled = !table.Enabled;
            UndoManager.Instance.Execute(new ToggleEnabledInputTableCommand(table,
                                                                            enabled, _engine, _table.Project));
            // Repaints the list so lb_partable_IsBoldItem redraws the toggled entry bold or gray.
            lb_partable.Refresh();
        }
        #endregion

        #region LIST OF Inputs / LIST of AVAILABLE Inputs
        /// <summary>
        /// Shows a popup menu if mouse right click occures. Calls the corresponding operations on selected items.
        /// </summary>
        /// <param name="sender">object that caused this event</param>
        /// <param name="e">event arguments</param>
        void lb_partable_MouseClick(object sender, MouseEventArgs e)
        {
            // Only a right-click opens the menu; a left click is handled by the list's normal
            // selection.
            if (e.Button == MouseButtons.Right)
            {
                // Right-clicking first selects the row under the cursor. Over empty space,
                // IndexFromPoint returns -1, which clears the selection; GetCurrentTable then
                // returns null and no menu appears.
                lb_partable.SelectedIndex = lb_partable.IndexFromPoint(e.X, e.Y);

                InputDataTable idt = GetCurrentTable();
                if (idt == null)
                {
                    return;
                }
                // A table with a model error cannot be toggled, so the item is disabled and shows
                // the error text instead of enable or disable.
                if (idt.ModelError)
                {
                    LanguageSupport.Instance().AddControl(mi_disabletable, LanguageSupport.MenuItemText, "@TR_INPUTSETUP_MENUITEM_MODELERROR");
                    mi_disabletable.Enabled = false;
                }
                // mark "disable" / "enable" on popup menu according to the state of currently selected table
                else if (idt.Enabled)
                {
                    LanguageSupport.Instance().AddControl(mi_disabletable, LanguageSupport.MenuItemText, "@TR_INPUTSETUP_MENUITEM_DISABLETABLE");
                    mi_disabletable.Enabled = true;
                }
                else
                {
                    LanguageSupport.Instance().AddControl(mi_disabletable, LanguageSupport.MenuItemText, "@TR_INPUTSETUP_MENUITEM_ENABLETABLE");
                    mi_disabletable.Enabled = true;
                }
                // The menu opens at the click point, relative to the list.
                cm_table.Show(lb_partable, e.Location);
            }
        }

        /// <summary>
        /// Changes the selection for a new one.
        /// </summary>
        /// <param name="sender">object that caused this event</param>
        /// <param name="e">event arguments</param>
        void lb_partable_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 occurs when the list is cleared or a click hits empty space; the data
            // form is left unchanged in that case.
            if (lb_partable.SelectedIndex > -1)
            {
                if (_elementinfoshown == null)
                {
                    // In the global view, an index beyond PlantDynamics clears the form instead of
                    // throwing.
                    if (lb_partable.SelectedIndex < _table.PlantDynamics.Count)
                    {
                        // global
                        dif_data.ShowTable(_table.PlantDynamics[lb_partable.SelectedIndex], _table);
                    }
                    else
                    {
                        dif_data.ClearTable();
                    }
                }
                else
                {
                    // element
                    dif_data.ShowTable(_elementinfoshown.InputData[lb_partable.SelectedIndex], _table);
                }
            }
        }
        /// <summary>
        /// Force the table to be refreshed at upper level.
        /// </summary>
        public void ForceRefreshTable()
        {
            // Rebuilds the list for the current owner; with a null watch, the first table is
            // selected.
            SelectUnitForWatching(_elementinfoshown, null);
        }
#endregion

        #region TAB TITLE DRAWING
        /// <summary>
        /// draws information about setup input page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void tc_CustomDraw(object sender, CustomDyTabPageTitleEventArgs e)
        {
            // Custom drawing is applied only to this panel's own tab and only while it is
            // selected; otherwise the tab control draws the title normally.
            if (e.Index == MyTabIndex)
            {
                if (!(sender is DyTabControl))
                    return;
                DyTabControl tc = (DyTabControl)sender;
                if (tc.SelectedTabIndex == this.MyTabIndex)
                {
                    DyTabControl d = (DyTabControl)sender;

                    string leftText = LanguageSupport.Instance().Translate("@TR_INPUTSETUP_LABEL_TITLE_CONSTANTS");
                    string rightText = LanguageSupport.Instance().Translate("@TR_INPUTSETUP_LABEL_TITLE_DYNAMICS");

                    // The half that matches Dynamics is drawn as selected; the other half shows
                    // hover only when the pointer is in its half of the button height. For
                    // example, with a height of 40, Dynamics false and HoverPoint.Y 25, the
                    // constants half is Selected and the dynamics half is Hovered, since 25 > 20.
                    // At exactly 20, neither half is hovered.
                    DySelected leftsel = !Dynamics ? DySelected.Selected : (tc.HoveredTabIndex == e.Index && tc.HoverPoint.Y < e.ButtonPos.Height / 2 ? DySelected.Hovered : DySelected.Normal);
                    DySelected rightsel = !Dynamics ? (tc.HoveredTabIndex == e.Index && tc.HoverPoint.Y > e.ButtonPos.Height / 2 ? DySelected.Hovered : DySelected.Normal) : DySelected.Selected;

                    d.DrawDoubleButton(leftText, rightText, leftsel, rightsel, e);
                    // Marks the title as already drawn.
                    e.CustomDraw = true;
                }
            }
        }
        #endregion

        #region DATA INPUT FORM EVENTS
        void dif_data_InputNameChange(object sender, StringEventArgs e)
        {
            // The rename applies to the table the form is editing, and the new name comes from the
            // event message.
            UndoManager.Instance.Execute(
                new ChangeDynamicDataNameCommand(dif_data.InputData,
                                                 e.Message, _engine, _table.Project));
            // Rebuilds the list so the new name shows up, while keeping the renamed table
            // selected.
            SelectUnitForWatching(_elementinfoshown, dif_data.InputData);
        }

        void dif_data_NewInputData(object sender, EventArgs e)
        {
            if (dif_data.InputData != null)
            {
                // The project is set before the command runs, so the new table belongs to it. A
                // null _elementinfoshown makes the new table global.
                dif_data.InputData.Project = _table.Project;
                UndoManager.Instance.Execute( new AddDynamicDataTableCommand(dif_data.InputData, _elementinfoshown, _table.Project));
                SelectUnitForWatching(_elementinfoshown, dif_data.InputData);
            }
        }
        #endregion

        #region INIT, ELEMENT SELECTION
        /// <summary>
        /// Initializes this tabform, selects basic inputs.
        /// </summary>
        /// <param name="table">working table</param>
        /// <param name="engine">reference to engine</param>
        public void Init(WorkingTable table, Sumo.Engine.ProtoEngine engine)
        {
            // Stores the shared working table and engine; nearly every handler in the panel
            // depends on them.
            _table = table;
            _engine = engine;
            // Registers the labels and menu items with translation keys so their text follows the
            // current language.
            LanguageSupport l = LanguageSupport.Instance();
            l.AddControl(lb_modellibrary, LanguageSupport.ControlText,
                              "@TR_INPUTSETUP_LABEL_UNUSED_PANEL");
            l.AddControl(lb_modelinfo, LanguageSupport.ControlText,
                              "@TR_INPUTSETUP_LABEL_INPUT_TABLES_LIST");
            l.AddControl(mi_deletetable, LanguageSupport.MenuItemText,
                              "@TR_INPUTSETUP_MENUITEM_DELETETABLE");
            l.AddControl(mi_disabletable, LanguageSupport.MenuItemText,
                              "@TR_INPUTSETUP_MENUITEM_DISABLETABLE");

            // Restores the quadrant splitter positions saved in the project by fp_SplitterMoved.
            if (_table.Project != null)
            {
                fp.HorizontalSplit = _table.Project.HorizontalSplitterPercentagle;
                fp.VerticalSplit = _table.Project.VerticalSplitterPercentagle;
            }
            // The data form needs the same engine and working table to validate and store the
            // tables it edits.
            dif_data.Engine = engine;
            dif_data.WorkingTable = _table;
        }

        /// <summary>
        /// Repaints the picture box with the vizualization of currently selected unit.
        /// </summary>
        /// <param name="sender">object that caused this event</param>
        /// <param name="e">paint event arguments</param>
        private void pb_elemshow_Paint(object sender, PaintEventArgs e)
        {
            if (_elementinfoshown != null)
            {
                // The unit's rotation is set to zero only while it is painted, so the preview is
                // upright, and then restored so the plant view keeps the real angle. The unit is
                // centred at half its size plus an offset of 10 and 20; for example, a 60 by 40
                // unit is centred at (40, 40).
                float angle = _elementinfoshown.SpecAngles;
                _elementinfoshown.SpecAngles = 0;
                _elementinfoshown.PaintRec(e.Graphics, _elementinfoshown.Size.Width / 2 + 10,
                    _elementinfoshown.Size.Height / 2 + 20, _elementinfoshown.Size.Width, _elementinfoshown.Size.Height, 0, true, true, 1f);
                _elementinfoshown.SpecAngles = angle;
            }
        }

        /// <summary>
        /// Selects a unit located on position where a mouseclick occured.
        /// </summary>
        /// <param name="sender">object that caused this event</param>
        /// <param name="e">mouse event arguments</param>
        private void pn_MouseClick(object sender, MouseEventArgs e)
        {
            // Clicks that end other drag modes, such as connection dragging, are ignored, so
            // finishing those gestures does not change the listed unit.
            if (pn.DraggingState == DragEnum.None || pn.DraggingState == DragEnum.PrepareUnitMove || pn.DraggingState == DragEnum.UnitMove)
            {
                // Converts control pixels to plant coordinates before the hit test.
                PointF loc = pn.PlantView.TableCoords(e.X, e.Y);
                pn.PlantView.SelectUnit(loc.X, loc.Y);
                // Any multi-selection is reduced to the single unit that was hit, or to nothing
                // when empty space was clicked, which switches the panel to the global tables.
                pn.PlantView.ClearUnitSelection();
                if (pn.PlantView.Selected != null)
                {
                    pn.PlantView.AddUnitToSelection(pn.PlantView.Selected);
                }
                SelectUnitForWatching(pn.PlantView.Selected, null);
                pn.Refresh();

                // Focus is handed back through the helper after the board refresh.
                HoverFocusHelper.RestoreFocus();
            }
        }

        /// <summary>
        /// Selects a process unit and lists its input tables. 
        /// </summary>
        /// <param name="pu">Selected unit</param>
        private void SelectUnitForWatching(ProcUnit pu, InputDataTable watch)
        {
            // Shared state: every other handler reads this field to decide between the unit's
            // tables and the global ones.
            _elementinfoshown = pu;
            if (pu == null)
            {
                // The data form gets -1 as owner for global tables, or otherwise the unit's
                // identifier.
                dif_data.OwnerProcUnit = -1;
            }
            else
            {
                dif_data.OwnerProcUnit = pu.Identifier;
            }
            lb_partable.Items.Clear();
            if (pu == null)
            {
                // With no unit, the preview pane is collapsed to zero width.
                sc_table.SplitterDistance = 0;
                dif_data.Show();
                // Entries are added in source order, which is the order GetCurrentTable and
                // lb_partable_IsBoldItem rely on. If watch is null or missing, index stays 0 and
                // the first table is selected. Setting SelectedIndex raises SelectedIndexChanged,
                // which loads that table into dif_data.
                if (_table.PlantDynamics.Count > 0)
                {
                    int index = 0;
                    int i = 0;
                    foreach (InputDataTable table in _table.PlantDynamics)
                    {
                        lb_partable.Items.Add(table.Name);
                        if (table == watch)
                        {
                            index = i;
                        }
                        i++;
                    }
                    lb_partable.SelectedIndex = index;
                }
                else
                {
                    dif_data.ClearTable();
                }
            }
            else
            {
                // The preview pane is as wide as the wider of the unit and its name, plus 20. For
                // example, a unit 50 wide whose name measures 80 pixels gives a splitter distance
                // of 100.
                int w = (int)pu.Size.Width;
                Size sz = TextRenderer.MeasureText(pu.VisibleName, SystemFonts.DefaultFont);
                if (sz.Width > w)
                {
                    w = sz.Width;
                }
                sc_table.SplitterDistance = w + 20;
                dif_data.Show();
                if (pu.InputData.Count > 0)
                {
                    int index = 0;
                    int i = 0;
                    foreach (InputDataTable idt in pu.InputData)
                    {
                        lb_partable.Items.Add(idt.Name);
                        if (idt == watch)
                        {
                            index = i;
                        }
                        i++;
                    }
                    lb_partable.SelectedIndex = index;
                }
                else
                {
                    dif_data.ClearTable();
                }
            }
            // Refresh forces pb_elemshow_Paint so the preview matches the new unit.
            pb_elemshow.Visible = true;
            pb_elemshow.Refresh();
        }

        /// <summary>
        /// Called when input panel became visible, sets splitter position according to the settings.
        /// </summary>
        /// <param name="sender">object that caused this event</param>
        /// <param name="e">event arguments</param>
        private void InputSetup_VisibleChanged(object sender, EventArgs e)
        {
            // Ignored before Init, when _table is still null; on showing, the scrollbar and
            // splitter positions are recalculated from the project.
            if (Visible && _table != null)
            {
                pn_left_Resize(sender, e);
                fp.HorizontalSplit = _table.Project.HorizontalSplitterPercentagle;
                fp.VerticalSplit = _table.Project.VerticalSplitterPercentagle;
            }
        }

        #endregion

        #region SCROLLBAR

        /// <summary>
        /// Scrolls to the position in ModelViewer accoring to the scrollbar, if scrolled,
        /// </summary>
        /// <param name="sender">object that caused this event</param>
        /// <param name="e">scroll event argument</param>
        private void VerticalScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            // The scrollbar value becomes ml_chooser's vertical offset in pixels.
            ml_chooser.ScrollUp = (int)pn_left.VerticalScrollBar.Value;
            ml_chooser.Refresh();
        }

        /// <summary>
        /// Adjust the scrollbar position if panel is resized.
        /// </summary>
        /// <param name="sender">object that caused this event</param>
        /// <param name="e">event arguments</param>
        private void pn_left_Resize(object sender, EventArgs e)
        {
            try
            {
                // The scroll range is content height minus visible height, clamped at zero. For
                // example, an EstimatedHeight of 500 and a Height of 210 give a max of 290; a
                // current value of 350 is pulled back to 290 so the view does not scroll past the
                // end.
                float max = ml_chooser.EstimatedHeight - ml_chooser.Height;
                if (max < 0)
                {
                    max = 0;
                }
                if (max < pn_left.VerticalScrollBar.Value)
                {
                    pn_left.VerticalScrollBar.Value = max;
                    ml_chooser.ScrollUp = max;
                }
                pn_left.VerticalScrollBar.PreferredMaximum = max;
                // ViewArea is the visible height, so the thumb size reflects the visible fraction
                // of the content.
                pn_left.VerticalScrollBar.ViewArea = ml_chooser.Height;
                pn_left.VerticalScrollBar.Refresh();
            }
            catch (Exception ex)
            {
                // A layout failure is logged and reported to the user instead of propagating out
                // of the resize event.
                SumoLogger.LogError(LogCategory.GUI_OPERATION, "Resize Error");
                SumoLogger.LogException(ex);
                SumoMessageBox.Show("Resize error occured. Please send the log to support@vendor.example (logs are found at View->Directories->Logs)");
            }
        }

        /// <summary>
        /// If splitter was draged, it stores the new position in project.
        /// </summary>
        /// <param name="sender">object that caused this event</param>
        /// <param name="e">event arguments</param>
        private void fp_SplitterMoved(object sender, EventArgs e)
        {
            // The new split fractions are stored in the project and reapplied by Init and
            // InputSetup_VisibleChanged.
            _table.Project.VerticalSplitterPercentagle = fp.VerticalSplit;
            _table.Project.HorizontalSplitterPercentagle = fp.HorizontalSplit;
        }

        #endregion

        #region not used methods
        /// <summary>
        /// Clears input table.
        /// </summary>
        public void ClearControl()
        {
            // Empties the list and hides the preview and data form; SelectUnitForWatching makes
            // them visible again.
            lb_partable.Items.Clear();
            pb_elemshow.Visible = false;
            dif_data.Hide();
        }

        /// <summary>
        /// Prepares xml data of an object.
        /// </summary>
        /// <param name="sbuilder">stringbuilder to store xml</param>
        public void ObjectXML(IStringBuilder sbuilder, String tab)
        {
        }

        /// <summary>
        /// For an XmlNode collects object.
        /// </summary>
        /// <param name="node">opened xml node</param>
        public void FromXML(XmlNode node)
        {
        }
        #endregion

        #region WRITE BOLD TABLE

        /// <summary>
        /// Write all enabled data input tables' names in bold.
        /// </summary>
        /// <param name="sender">object that caused this event</param>
        /// <param name="e">event arguments</param>
        private void lb_partable_IsBoldItem(object sender, BoldItemEventArgs e)
        {
            // Rows can be drawn before Init; with no working table, they keep the default style.
            if (_table == null)
            {
                return;
            }
            // Like GetCurrentTable, this reads the board's selection to pick the source list and
            // matches rows by index. An enabled table without a model error is drawn bold, any
            // other table gray, and an index past the end keeps the default style.
            if (pn.PlantView.Selected == null)
            {
                if (_table.PlantDynamics.Count > e.Index)
                {
                    if (!_table.PlantDynamics[e.Index].ModelError && _table.PlantDynamics[e.Index].Enabled)
                    {
                        e.Bold = true;
                    }
                    else
                    {
                        e.Color = Color.Gray;
                    }
                }
            }
            else if (pn.PlantView.Selected.InputData.Count > e.Index)
            {
                if (!pn.PlantView.Selected.InputData[e.Index].ModelError && pn.PlantView.Selected.InputData[e.Index].Enabled)
                {
                    e.Bold = true;
                }
                else
                {
                    e.Color = Color.Gray;
                }
            }
        }
        #endregion

        #region DESIGNER

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // Disposes the container that owns cm_table; the child controls are disposed
                // through the base class.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pn_right = new Sumo.GUI.Basic.Panels.DyPanel();
            this.pn_locals = new Sumo.GUI.Basic.Panels.DyPanel();
            this.lb_partable = new Sumo.GUI.Basic.CategoryViewers.DyListBox();
            this.lb_modelinfo = new System.Windows.Forms.Label();
            this.pn_table = new Sumo.GUI.Basic.Panels.DyPanel();
            this.sc_table = new System.Windows.Forms.SplitContainer();
            this.pb_elemshow = new System.Windows.Forms.PictureBox();
            this.dif_data = new Sumo.GUI.Panels.InputConfiguration.DataInputForm();
            this.pn_left = new Sumo.GUI.Basic.Panels.DyPanel();
            this.ml_chooser = new Sumo.GUI.Basic.CategoryViewers.ModelLibraryViewer();
            this.lb_modellibrary = new System.Windows.Forms.Label();
            this.cm_table = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_disabletable = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_deletetable = new System.Windows.Forms.ToolStripMenuItem();
            this.fp = new Sumo.GUI.Basic.Panels.FourPanelControl();
            this.pn_locals.SuspendLayout();
            this.pn_table.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sc_table)).BeginInit();
            this.sc_table.Panel1.SuspendLayout();
            this.sc_table.Panel2.SuspendLayout();
            this.sc_table.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_elemshow)).BeginInit();
            this.pn_left.SuspendLayout();
            this.cm_table.SuspendLayout();
            this.fp.SuspendLayout();
            this.SuspendLayout();
            // 
            // pn_right
            // 
            this.pn_right.AutoVertical = false;
            this.pn_right.BackColor = System.Drawing.Color.White;
            this.pn_right.Location = new System.Drawing.Point(471, 10);
            this.pn_right.Margin = new System.Windows.Forms.Padding(4);
            this.pn_right.Name = "pn_right";
            this.pn_right.ShowScrollbars = true;
            this.pn_right.Size = new System.Drawing.Size(452, 231);
            this.pn_right.TabIndex = 0;
            // 
            // pn_locals
            // 
            this.pn_locals.AutoVertical = false;
            this.pn_locals.BackColor = System.Drawing.Color.White;
            this.pn_locals.Controls.Add(this.lb_partable);
            this.pn_locals.Controls.Add(this.lb_modelinfo);
            this.pn_locals.Location = new System.Drawing.Point(10, 251);
            this.pn_locals.Margin = new System.Windows.Forms.Padding(4);
            this.pn_locals.Name = "pn_locals";
            this.pn_locals.ShowScrollbars = false;
            this.pn_locals.Size = new System.Drawing.Size(451, 231);
            this.pn_locals.TabIndex = 0;
            // 
            // lb_partable
            // 
            this.lb_partable.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lb_partable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lb_partable.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.lb_partable.FormattingEnabled = true;
            this.lb_partable.Location = new System.Drawing.Point(0, 21);
            this.lb_partable.Margin = new System.Windows.Forms.Padding(4);
            this.lb_partable.Name = "lb_partable";
            this.lb_partable.Size = new System.Drawing.Size(451, 210);
            this.lb_partable.TabIndex = 5;
            this.lb_partable.IsBoldItem += new System.EventHandler<Sumo.Support.EventArguments.BoldItemEventArgs>(this.lb_partable_IsBoldItem);
            this.lb_partable.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lb_partable_MouseClick);
            this.lb_partable.SelectedIndexChanged += new System.EventHandler(this.lb_partable_SelectedIndexChanged);
            // 
            // lb_modelinfo
            // 
            this.lb_modelinfo.AutoSize = true;
            this.lb_modelinfo.BackColor = System.Drawing.Color.White;
            this.lb_modelinfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.lb_modelinfo.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lb_modelinfo.ForeColor = System.Drawing.Color.Navy;
            this.lb_modelinfo.Location = new System.Drawing.Point(0, 0);
            this.lb_modelinfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lb_modelinfo.Name = "lb_modelinfo";
            this.lb_modelinfo.Size = new System.Drawing.Size(138, 21);
            this.lb_modelinfo.TabIndex = 4;
            this.lb_modelinfo.Text = "model parameters";
            // 
            // pn_table
            // 
            this.pn_table.AutoVertical = false;
            this.pn_table.BackColor = System.Drawing.Color.White;
            this.pn_table.Controls.Add(this.sc_table);
            this.pn_table.Location = new System.Drawing.Point(471, 251);
            this.pn_table.Margin = new System.Windows.Forms.Padding(4);
            this.pn_table.Name = "pn_table";
            this.pn_table.ShowScrollbars = false;
            this.pn_table.Size = new System.Drawing.Size(452, 231);
            this.pn_table.TabIndex = 0;
            // 
            // sc_table
            // 
            this.sc_table.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sc_table.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.sc_table.IsSplitterFixed = true;
            this.sc_table.Location = new System.Drawing.Point(0, 0);
            this.sc_table.Margin = new System.Windows.Forms.Padding(4);
            this.sc_table.Name = "sc_table";
            // 
            // sc_table.Panel1
            // 
            this.sc_table.Panel1.Controls.Add(this.pb_elemshow);
            // 
            // sc_table.Panel2
            // 
            this.sc_table.Panel2.Controls.Add(this.dif_data);
            this.sc_table.Size = new System.Drawing.Size(452, 231);
            this.sc_table.SplitterDistance = 176;
            this.sc_table.SplitterWidth = 5;
            this.sc_table.TabIndex = 2;
            // 
            // pb_elemshow
            // 
            this.pb_elemshow.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pb_elemshow.Location = new System.Drawing.Point(0, 0);
            this.pb_elemshow.Margin = new System.Windows.Forms.Padding(4);
            this.pb_elemshow.Name = "pb_elemshow";
            this.pb_elemshow.Size = new System.Drawing.Size(176, 231);
            this.pb_elemshow.TabIndex = 1;
            this.pb_elemshow.TabStop = false;
            this.pb_elemshow.Paint += new System.Windows.Forms.PaintEventHandler(this.pb_elemshow_Paint);
            // 
            // dif_data
            // 
            this.dif_data.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dif_data.Engine = null;
            this.dif_data.InputData = null;
            this.dif_data.Location = new System.Drawing.Point(0, 0);
            this.dif_data.Margin = new System.Windows.Forms.Padding(5);
            this.dif_data.Name = "dif_data";
            this.dif_data.OwnerProcUnit = 0;
            this.dif_data.Size = new System.Drawing.Size(271, 231);
            this.dif_data.TabIndex = 0;
            this.dif_data.ValidateHeaders = true;
            this.dif_data.WorkingTable = null;
            // 
            // pn_left
            // 
            this.pn_left.AutoVertical = false;
            this.pn_left.BackColor = System.Drawing.Color.White;
            this.pn_left.Controls.Add(this.ml_chooser);
            this.pn_left.Controls.Add(this.lb_modellibrary);
            this.pn_left.Location = new System.Drawing.Point(10, 10);
            this.pn_left.Margin = new System.Windows.Forms.Padding(4);
            this.pn_left.Name = "pn_left";
            this.pn_left.ShowScrollbars = false;
            this.pn_left.Size = new System.Drawing.Size(451, 231);
            this.pn_left.TabIndex = 0;
            this.pn_left.Resize += new System.EventHandler(this.pn_left_Resize);
            // 
            // ml_chooser
            // 
            this.ml_chooser.BackColor = System.Drawing.Color.White;
            this.ml_chooser.CategorySpace = 24F;
            this.ml_chooser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ml_chooser.ItemHeight = 20F;
            this.ml_chooser.LanguageComponent = "MODELSETUP";
            this.ml_chooser.Location = new System.Drawing.Point(0, 21);
            this.ml_chooser.Margin = new System.Windows.Forms.Padding(5);
            this.ml_chooser.MultipleSelectedColor = System.Drawing.Color.LightGray;
            this.ml_chooser.Name = "ml_chooser";
            this.ml_chooser.ScrollUp = 0F;
            this.ml_chooser.Selected = null;
            this.ml_chooser.SelectedColor = System.Drawing.Color.LightBlue;
            this.ml_chooser.ShowModelOpen = false;
            this.ml_chooser.Size = new System.Drawing.Size(451, 210);
            this.ml_chooser.TabIndex = 4;
            this.ml_chooser.Visible = false;
            // 
            // lb_modellibrary
            // 
            this.lb_modellibrary.AutoSize = true;
            this.lb_modellibrary.BackColor = System.Drawing.Color.White;
            this.lb_modellibrary.Dock = System.Windows.Forms.DockStyle.Top;
            this.lb_modellibrary.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lb_modellibrary.ForeColor = System.Drawing.Color.Navy;
            this.lb_modellibrary.Location = new System.Drawing.Point(0, 0);
            this.lb_modellibrary.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lb_modellibrary.Name = "lb_modellibrary";
            this.lb_modellibrary.Size = new System.Drawing.Size(103, 21);
            this.lb_modellibrary.TabIndex = 3;
            this.lb_modellibrary.Text = "model library";
            // 
            // cm_table
            // 
            this.cm_table.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.cm_table.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_disabletable,
            this.mi_deletetable});
            this.cm_table.Name = "inputTableContextMenu";
            this.cm_table.Size = new System.Drawing.Size(184, 56);
            // 
            // mi_disabletable
            // 
            this.mi_disabletable.Name = "mi_disabletable";
            this.mi_disabletable.Size = new System.Drawing.Size(183, 26);
            this.mi_disabletable.Text = "enable/disable";
            // 
            // mi_deletetable
            // 
            this.mi_deletetable.Name = "mi_deletetable";
            this.mi_deletetable.Size = new System.Drawing.Size(183, 26);
            this.mi_deletetable.Text = "delete table";
            // 
            // fp
            // 
            this.fp.BackColor = System.Drawing.Color.White;
            this.fp.BottomLeft = this.pn_locals;
            this.fp.BottomRight = this.pn_table;
            this.fp.Controls.Add(this.pn_locals);
            this.fp.Controls.Add(this.pn_table);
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
            this.fp.Size = new System.Drawing.Size(933, 492);
            this.fp.TabIndex = 3;
            this.fp.TopLeft = this.pn_left;
            this.fp.TopRight = this.pn_right;
            this.fp.VerticalSplit = 0.5F;
            this.fp.SplitterMoved += new System.EventHandler(this.fp_SplitterMoved);
            // 
            // InputDynamicSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.fp);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "InputDynamicSetup";
            this.Size = new System.Drawing.Size(933, 492);
            this.VisibleChanged += new System.EventHandler(this.InputSetup_VisibleChanged);
            this.pn_locals.ResumeLayout(false);
            this.pn_locals.PerformLayout();
            this.pn_table.ResumeLayout(false);
            this.sc_table.Panel1.ResumeLayout(false);
            this.sc_table.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sc_table)).EndInit();
            this.sc_table.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb_elemshow)).EndInit();
            this.pn_left.ResumeLayout(false);
            this.pn_left.PerformLayout();
            this.cm_table.ResumeLayout(false);
            this.fp.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
