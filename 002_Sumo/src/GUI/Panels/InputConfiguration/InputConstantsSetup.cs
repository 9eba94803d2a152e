/*
 * Drives the input-constants tab. The user picks a unit on the drawing board hosted in the right
 * panel, or no unit for plant-wide values, and the list box fills with that unit's parameter
 * tables. The chosen table is then shown in the parameter grid, the matrix grid or an expanded
 * array grid. Grid edits become undoable commands sent through UndoManager, grouped so that one
 * edit applied to several selected units undoes as a single step. A dictionary keyed by unit class
 * remembers the last table, row and column, so re-selecting a unit of the same class restores that
 * position. Init must run first, because the selection handler returns early while no working
 * table is set.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Sumo.Support;
using Sumo.Engine;
using Sumo.GUI.Basic.Drawingboards;
using Sumo.GUI.Basic.TableViews;
using Sumo.GUI.Basic.TableViews.ArrayDescriptors;
using Sumo.GUI.Basic.TableViews.Interfaces;
using Sumo.GUI.Basic.TableViews.MatrixView;
using Sumo.GUI.Basic.TableViews.ParameterDescriptors;
using Sumo.GUI.Panels.InputConfiguration.Commands;
using Sumo.GUI.Panels.ModelConfiguration.Commands;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.SumoExport;
using Sumo.Support.EventArguments;
using Sumo.Support.Undomanager;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Logging;
using Constants = Sumo.Support.DataManipulation.Constants;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using FontStyle = System.Drawing.FontStyle;
using Label = System.Windows.Forms.Label;
using ProcUnit = Sumo.Logic.Plants.ProcUnit;
using TextBox = System.Windows.Forms.TextBox;
using Sumo.GUI.Basic.Panels;

#endregion

namespace Sumo.GUI.Panels.InputConfiguration
{
    internal partial class InputConstantsSetup : SumoTabPanel
    {
        /// <summary>
        /// Set by ConnectBDBToPanel, or by Table_SelectionChanged from the project's environment if
        /// it is still null; the grid handlers read PlantView from it without checking, so one of
        /// those must have run first.
        /// </summary>
        private BasicDrawingBoard pn;

        /// <summary>
        /// Keyed by the unit's Shared.CompName, or "$plantwide" when no unit is selected, so every
        /// unit of one class shares one remembered table, row and column. Entries are added lazily
        /// in lb_partable_SelectedIndexChanged and are never removed here.
        /// </summary>
        private readonly Dictionary<string, StoredTableDate> _selectedTableForClass
            = new Dictionary<string, StoredTableDate>();


        /// <summary>
        /// Tool buttons are created on demand and reused; when a unit has fewer tools than before,
        /// the surplus buttons are only hidden.
        /// </summary>
        private readonly List<Button> _tools = new List<Button>();
        private WorkingTable _table;
        /// <summary>
        /// The unit whose tables are listed; null means the plant-wide tables are shown instead.
        /// </summary>
        private ProcUnit _elementinfoshown;
        private ProtoEngine _engine;
        private bool _showadvancedparameters;
        /// <summary>
        /// The dictionary entry for the class being shown; DataGridView_CellEnter writes the
        /// entered row and column into it.
        /// </summary>
        private StoredTableDate _current;
        /// <summary>
        /// True while lb_partable_SelectedIndexChanged repopulates the grids, so CellEnter events
        /// raised by setting DataSource or CurrentCell do not overwrite the remembered position.
        /// </summary>
        private bool _filling;

        public BasicProject Project { get; set; }

        public bool ShowAdvancedParameters
        {
            get { return _showadvancedparameters; }
            // Rebuilding through Table_SelectionChanged makes tables marked advanced appear or
            // disappear as soon as the flag flips.
            set
            {
                _showadvancedparameters = value;
                Table_SelectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Set by ExpandArray and cleared when the expansion is closed; stv_arrays_ValueChanged
        /// ignores edits while it is null.
        /// </summary>
        public Parameter ExpandedArray { get; set; }

        protected override CreateParams CreateParams
        {
            get
            {
                // Composited drawing makes the window paint itself and its children through one
                // off-screen buffer, which reduces flicker when the grids and panels are redrawn.
                CreateParams cp = base.CreateParams;
                cp.Style &= ~0x02000000; // Turn off WS_CLIPCHILDREN
                cp.ExStyle |= 0x02000000; // Turn on WS_EX_COMPOSITED
                return cp;
            }
        }

        public InputConstantsSetup()
        {
            InitializeComponent();

            // Bringing the chooser to the front after the label gives it the frontmost z-order,
            // and WinForms docks front controls last, so the Fill-docked chooser takes only the
            // space left under the Top-docked label.
            lb_unused.BringToFront();
            ml_chooser.BringToFront();
            // Scrolling pn_left's bar moves the chooser's content through VerticalScrollBar_Scroll
            // rather than moving the control itself.
            pn_left.VerticalScrollBar.ValueChanged += VerticalScrollBar_Scroll;

            pn_left.VerticalScrollBar.AttachedToControl = ml_chooser;

            ExpandedArray = null;

            // Only the parameter and matrix grids report cell entry, so positions inside the array
            // grid are never remembered.
            stv_parameters.DataGridView.CellEnter += DataGridView_CellEnter;
            stv_matrix.DataGridView.CellEnter += DataGridView_CellEnter;

            stv_parameters.UnitConverter = UnitConverter.MasterInstance;
            stv_parameters.ValueChanged += stv_parameters_ValueChanged;
            stv_parameters.FormatChanged += stv_parameters_FormatChanged;
            stv_parameters.ExpansionClicked += stv_parameters_ExpansionClicked;
            stv_parameters.CellChanged += stv_parameters_CellChanged;

            // The array grid always uses these four columns; the parameter grid's columns are set
            // later in Init.
            List<IColumnDescriptor<ArrayRow>> cols =
                new List<IColumnDescriptor<ArrayRow>>
                    {
                        ArrayIndexDescriptor.Instance,
                        ArrayDefaultDescriptor.Instance,
                        ArrayValueDescriptor.Instance,
                        ArrayUnitDescriptor.Instance
                    };

            stv_arrays.Columns = cols;
            stv_arrays.ParameterDescriptor = ArrayDescriptor.Instance;
            stv_arrays.UnitConverter = UnitConverter.MasterInstance;
            stv_arrays.ValueChanged += stv_arrays_ValueChanged;


            stv_matrix.UnitConverter = UnitConverter.MasterInstance;
            stv_matrix.ParameterDescriptor = MatrixDescriptor.Instance;
            stv_matrix.CellChanged += stv_matrix_CellChanged;

            // Undo and redo both go to Instance_Undone, which re-displays the table only for
            // state-variable-handling commands.
            UndoManager.Instance.Undone += Instance_Undone;
            UndoManager.Instance.Redone += Instance_Undone;

            // The four controls that take keyboard input are registered here;
            // Table_SelectionChanged ends by calling HoverFocusHelper.RestoreFocus.
            HoverFocusHelper.RegisterControl(lb_partable);
            HoverFocusHelper.RegisterControl(stv_arrays.DataGridView);
            HoverFocusHelper.RegisterControl(stv_matrix.DataGridView);
            HoverFocusHelper.RegisterControl(stv_parameters.DataGridView);
        }

        void DataGridView_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Ignored while the grids are being filled, and ignored before any table has been
            // chosen.
            if (_current!=null && !_filling)
            {
                _current.Row = e.RowIndex;
                _current.Column = e.ColumnIndex;
            }
        }

        /// <summary>
        /// Stores the working table and engine, binds translatable captions and sets the parameter
        /// grid's columns. The caption key for bt_puparams depends on ShowAdvancedParameters at the
        /// time of the call. Splitter fractions are restored only when the working table has a
        /// project.
        /// </summary>
        public void Init(WorkingTable table, ProtoEngine engine)
        {
            _table = table;
            _engine = engine;
            LanguageSupport ls = LanguageSupport.Instance();
            ls.AddControl(lb_inputtableslist, LanguageSupport.ControlText, "@TR_INPUTSETUP_LABEL_TABLES_LIST");
            ls.AddControl(lb_unused, LanguageSupport.ControlText, "@TR_INPUTSETUP_LABEL_UNUSED_PANEL");
            ls.AddControl(bt_resettodefault, LanguageSupport.ControlText, "@TR_INPUTSETUP_BUTTON_RESETTODEFAULT");
            ls.AddControl(bt_puparams, LanguageSupport.ControlText,
                          ShowAdvancedParameters
                              ? "@TR_INPUTSETUP_PARAMETERS_SHOWIMPORTANT"
                              : "@TR_INPUTSETUP_PARAMETERS_SHOWALL");


            // Order matters: index 3 is ValueDescriptor, which is why
            // lb_partable_SelectedIndexChanged puts the current cell at Cells[3], on the first
            // row's value.
            List<IColumnDescriptor<ITableViewParameter>> cols =
                new List<IColumnDescriptor<ITableViewParameter>>
                    {
                        NameDescriptor.Instance,
                        DefaultDescriptor.Instance,
                        ValueDescriptor.Instance,
                        UnitDescriptor.Instance,
                        CommentDescriptor.Instance
                    };
            stv_parameters.Columns = cols;
            stv_parameters.ParameterDescriptor = ParameterDescriptor.Instance;

            if (_table.Project != null)
            {
                fp.HorizontalSplit = _table.Project.HorizontalSplitterPercentagle;
                fp.VerticalSplit = _table.Project.VerticalSplitterPercentagle;
            }
        }

        /// <summary>
        /// Cell changed in the parameter view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void stv_parameters_CellChanged(object sender, EventArgsTableGeneralArgs<ITableViewParameter> e)
        {
            // Only the comment column is handled here; value edits arrive through
            // stv_parameters_ValueChanged.
            if (e.Column == CommentDescriptor.Instance)
            {
                if (e.Parameter != null && e.Parameter.Tag != null)
                {
                    Parameter p = e.Parameter.Tag as Parameter;
                    if (p != null)
                    {
                        // All comment commands run inside one group, so a single undo reverts them
                        // together. For example, with three units selected that all have the
                        // symbol, three commands are queued and undone as one; selected units
                        // lacking the symbol are skipped.
                        UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
                        var commands = new List<ICommand>();
                        if (pn.PlantView.SelectedUnits.Any())
                        {
                            foreach (ProcUnit unit in pn.PlantView.SelectedUnits)
                            {
                                if (unit.Parameters.ParameterBySymbol.ContainsKey(p.Symbol))
                                {
                                    Parameter comp = unit.Parameters.ParameterBySymbol[p.Symbol];
                                    commands.Add(new ChangeParameterCommentCommand(
                                        Project,
                                        comp,
                                        e.Parameter.Comment,
                                        stv_parameters));
                                }
                            }
                        }
                        else
                        {
                            // With no units selected, the comment goes only to the parameter
                            // behind the edited row, which covers the plant-wide case.
                            commands.Add(new ChangeParameterCommentCommand(
                                Project,
                                p,
                                e.Parameter.Comment,
                                stv_parameters));
                        }

                        foreach (ICommand command in commands)
                        {
                            UndoManager.Instance.Execute(command);
                        }
                        UndoManager.Instance.FinishGroupCommandExecution();

                        lb_partable.Refresh();
                    }
                }

                // Runs for every comment-column change, even when the row had no parameter
                // attached.
                pn.Refresh();
            }
        }

        private void Instance_Undone(object sender, UndoableCommandEventArgs e)
        {
            // The list must still have a selection, because the re-display reads
            // lb_partable.SelectedItem.
            if ((e.Command is ChangeStateVariableHandlingCommand) && (lb_partable.SelectedIndex >= 0))
            {
                lb_partable_SelectedIndexChanged(this, e);
            }
        }

        private void stv_matrix_CellChanged(object sender, EventArgsTableGeneralArgs<MatrixRow> e)
        {
            // Each matrix column wraps one array parameter, so the edited cell is one element of
            // that parameter's array. The row's Index minus one picks the element passed as the
            // value.
            MatrixColumn l = (MatrixColumn) e.Column;
            UndoManager.Instance.Execute(new SetMatrixElementValueCommand(
                Project,
                (Parameter) l.Parameter.Tag,
                l.Parameter.ArrayValues[e.Parameter.Index - 1],
                stv_matrix,
                e.Parameter.Index,
                _engine));
            // The view's copy of the array values is reloaded from the underlying parameter before
            // the grid refreshes, so the grid shows what the command stored.
            l.Parameter.UpdateArrayValues((Parameter) l.Parameter.Tag);
            stv_matrix.RefreshData();
        }

        private void stv_arrays_ValueChanged(object sender, EventArgsTableParameterArgs<ArrayRow> e)
        {
            // Array rows are live only while an array is expanded.
            if (ExpandedArray != null)
            {
                UndoManager.Instance.Execute(new SetArrayElementValueCommand(
                    Project,
                    e.Parameter,
                    e.Parameter.Value,
                    stv_parameters,
                    this,
                    _engine));


                // After the element changes, the owner's parameter-grid row is reloaded so its
                // summary of the array matches the new element.
                if (e.Parameter.Owner.View != null)
                {
                    e.Parameter.Owner.View.UpdateArrayValues(e.Parameter.Owner);
                    stv_parameters.RefreshData();
                }
            }
        }

        /// <summary>
        /// Builds one row per array element, numbered from 1. For ArrayLength 3, rows get Index 1,
        /// 2 and 3 and take tv.ArrayValues[0], [1] and [2], with each default converted to double
        /// from the string the parameter returns for that element.
        /// </summary>
        public void ExpandArray(Parameter p, ITableViewParameter tv)
        {
            ExpandedArray = p;
            // create new expand
            List<ArrayRow> rows = new List<ArrayRow>();
            for (int i = 0; i < p.ArrayLength; i++)
            {
                ArrayRow r = new ArrayRow();
                r.Index = i + 1;
                r.Owner = p;
                r.NativeUnit = p.Unit;
                r.CurrentUnit = "!!SystemDefault!!";
                r.Default = SumoConverter.ToDouble(p.GetDefaultValueForArrayElementIndex(i));
                r.Decimals = tv.Decimals;
                r.Value = tv.ArrayValues[i];
                rows.Add(r);
            }
            stv_arrays.DataSource = rows;
            // calc position
            int x = 20;
            int y = stv_parameters.ExpansionY;
            stv_arrays.Width = stv_parameters.Width - x - 20;
            stv_arrays.Left = x;
            // calc height
            int height = stv_arrays.DataGridView.ColumnHeadersHeight +
                         stv_arrays.DataGridView.Rows
                             .Cast<DataGridViewRow>()
                             .Sum(r => r.Height);
            stv_arrays.Height = height;
            stv_arrays.Top = Height - height;
            stv_arrays.Top = y;
            stv_arrays.Show();
            // The grid is only ever narrowed to its calculated width, never widened beyond the
            // inset width.
            int width = stv_arrays.CalculatedWidth;
            if (width < stv_arrays.Width)
            {
                stv_arrays.Width = width;
            }
        }

        private void stv_parameters_ExpansionClicked(object sender, EventArgsExpansionClicked<ITableViewParameter> e)
        {
            // Opening expands only parameters that carry array rules; closing clears ExpandedArray
            // and hides the array grid.
            if (e.Open)
            {
                if (e.Parameter != null && e.Parameter.Tag != null)
                {
                    Parameter p = e.Parameter.Tag as Parameter;
                    if (p != null && p.Rule_Array.Count > 0)
                    {
                        ExpandArray(p, p.View);
                    }
                }
            }
            else
            {
                ExpandedArray = null;
                stv_arrays.Hide();
            }
        }

        private void stv_parameters_ValueChanged(object sender, EventArgsTableParameterArgs<ITableViewParameter> e)
        {
            if (e.Parameter != null && e.Parameter.Tag != null)
            {
                Parameter p = e.Parameter.Tag as Parameter;
                if (p != null)
                {
                    // As with comments, every target's value change is grouped into one undo step,
                    // covering each selected unit that has the symbol, or only the row's own
                    // parameter when nothing is selected.
                    UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
                    var commands = new List<ICommand>();
                    if (pn.PlantView.SelectedUnits.Any())
                    {
                        foreach (ProcUnit unit in pn.PlantView.SelectedUnits)
                        {
                            if (unit.Parameters.ParameterBySymbol.ContainsKey(p.Symbol))
                            {
                                Parameter comp = unit.Parameters.ParameterBySymbol[p.Symbol];
                                // The error flag from the grid is copied onto each target
                                // parameter before its command is queued.
                                comp.Errorous = e.Parameter.Errorous;
                                commands.Add(new ChangeSetParameterValueCommand(
                                    Project,
                                    comp,
                                    e.Parameter.Value,
                                    stv_parameters,
                                    _engine));
                            }
                        }
                    }
                    else
                    {
                        p.Errorous = e.Parameter.Errorous;

                        commands.Add(
                            new ChangeSetParameterValueCommand(
                                Project,
                                p,
                                e.Parameter.Value,
                                stv_parameters,
                                _engine));
                    }

                    foreach (ICommand command in commands)
                    {
                        UndoManager.Instance.Execute(command);
                    }
                    UndoManager.Instance.FinishGroupCommandExecution();

                    lb_partable.Refresh();
                }
            }
            // Runs even when the row carried no parameter, so the board always repaints after an
            // edit.
            pn.Refresh();
        }

        private void stv_parameters_FormatChanged(object sender, EventArgsFormatChanged<ITableViewParameter> e)
        {
        }

        /// <summary>
        /// A null board is ignored. The first board seen stays in pn; later calls with a different
        /// board do not replace it. The Contains check stops a second call from subscribing
        /// SelectionChanged twice.
        /// </summary>
        public void ConnectBDBToPanel(BasicDrawingBoard drawingBoard)
        {
            if (drawingBoard == null)
                return;
            if (pn == null)
            {
                pn = drawingBoard;
            }

            if (pn_right.Contains(pn))
            {
                return;
            }
            // This tab allows selecting, rubber-band selecting and moving units, but turns off
            // popups, empty-port warnings and plant modifiers.
            pn.AllowBasicUnitSelect = true;
            
            pn.WarnEmptyPorts = false;
            pn.AllowMoveElements = true;
            pn.AllowPopupPanels = false;
            pn.AllowRectangleUnitSelect = true;
            pn.EnablePlantModifiers(false);

            pn.SetScrollBars(pn_right.HorizontalScrollBar, pn_right.VerticalScrollBar);
            pn_right.Controls.Add(pn);

            pn.PlantView.SelectionChanged += Table_SelectionChanged;

            pn.BringToFront();

            // Focus goes to whichever grid is showing, falling back to the board.
            if (stv_parameters.Visible)
            {
                stv_parameters.Focus();
            }
            else if (stv_matrix.Visible)
            {
                stv_matrix.Focus();
            }
            else
            {
                pn.Focus();
            }
        }

        public void DisconnectBDBFromPanel()
        {
            // Does nothing if the board is not hosted here; otherwise the selection handler is
            // unsubscribed before removal, mirroring ConnectBDBToPanel.
            if (!pn_right.Contains(pn))
            {
                return;
            }
            pn.PlantView.SelectionChanged -= Table_SelectionChanged;

            pn_right.Controls.Remove(pn);
        }

        private void VerticalScrollBar_Scroll(object sender, EventArgs e)
        {
            // The cast to int drops any fractional part of the scroll value.
            ml_chooser.ScrollUp = (int) pn_left.VerticalScrollBar.Value;
            ml_chooser.Refresh();
        }

        private void pn_left_Resize(object sender, EventArgs e)
        {
            try
            {
                // The scroll range is the chooser's content height minus its visible height,
                // clamped at 0. For example, 500 px of content in a 210 px view gives 290; a bar
                // sitting at 350 is pulled back to 290 so the content does not scroll past its
                // end.
                float maxscroll = ml_chooser.EstimatedHeight - ml_chooser.Height;
                if (maxscroll < 0) maxscroll = 0;
                if (maxscroll < pn_left.VerticalScrollBar.Value)
                {
                    pn_left.VerticalScrollBar.Value = maxscroll;
                    ml_chooser.ScrollUp = maxscroll;
                }
                pn_left.VerticalScrollBar.PreferredMaximum = maxscroll;
                pn_left.VerticalScrollBar.ViewArea = ml_chooser.Height;
                pn_left.VerticalScrollBar.Refresh();
            }
            catch (Exception ex)
            {
                SumoLogger.LogError(LogCategory.GUI_OPERATION, "Resize Error");
                SumoLogger.LogException(ex);
                SumoMessageBox.Show("Resize error occured. Please send the log to support@helpdesk.example (logs are found at View->Directories->Logs)");
            }
        }

        private void lb_partable_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lb_partable.SelectedIndex >= 0)
            {
                // With a unit selected, the preview box is sized to the unit's width plus 20 px
                // and the parameter grid starts at its right edge.
                if (pn.PlantView.Selected != null)
                {
                    _elementinfoshown = pn.PlantView.Selected;
                    bt_resettodefault.Show();
                    pb_elemshow.Visible = true;
                    pb_elemshow.Width = (int) (_elementinfoshown.Size.Width + 20);
                    stv_parameters.Left = pb_elemshow.Right;
                }
                // The cast holds because Table_SelectionChanged only adds ParameterTableEntry
                // items.
                ParameterTable tbl = ((ParameterTableEntry) lb_partable.SelectedItem).Table;
                string className = _elementinfoshown == null ? "$plantwide" : _elementinfoshown.Shared.CompName;
                if (!_selectedTableForClass.ContainsKey(className))
                {
                    _selectedTableForClass[className] = new StoredTableDate();
                }
                // _current is switched to the class's entry and its table name is updated before
                // the grids are filled, so the choice is remembered even if the matrix build
                // aborts.
                _filling = true;
                _current = _selectedTableForClass[className];
                _current.Name = tbl.Name;
                // A matrix table shows each non-constant parameter as one column. Every such
                // parameter needs array values, and all must have the same length. With lengths 4,
                // 4 and 5, the third column triggers the error broadcast, the columns are cleared
                // and no rows are shown.
                if (tbl.Rule_Matrix)
                {
                    stv_parameters.Hide();
                    bt_resettodefault.Hide();
                    stv_arrays.Hide();
                    // The column list is reused when present, and index column 0 is always added
                    // first.
                    if (stv_matrix.Columns!=null)
                        stv_matrix.Columns.Clear();
                    else
                        stv_matrix.Columns = new List<IColumnDescriptor<MatrixRow>>();
                    stv_matrix.Columns.Add(IndexColumn.Instance);
                    var rows = new List<MatrixRow>();
                    int vert = -1;
                    bool abort = false;
                    foreach (Parameter p in tbl.Table.Values)
                    {
                        if (!p.Rule_Constant)
                        {
                            stv_matrix.Columns.Add(
                                new MatrixColumn(
                                    TableViewParameter.
                                        FromParameter(p)));
                            if (p.ArrayLength == 0 || p.ArrayValues == null)
                            {
                                TextBroadcaster.Broadcast(
                                    this,
                                    new SumoMessage(
                                        SumoMessageCategory.Initialization,
                                        LanguageSupport.Instance().Translate("@ERROR_INPUTSETUP_GUIMATRIX_INVALID",
                                                                             className, tbl.Name),
                                        LanguageSupport.Instance().Translate(
                                            "@ERROR_INPUTSETUP_GUIMATRIX_INVALID_SUGGESTION"),
                                        BasicErrorTypes.Error));
                                stv_matrix.Columns.Clear();
                                abort = true;
                                break;
                            }
                            if (vert < 0)
                            {
                                vert = p.ArrayLength;
                            }
                            else if (vert != p.ArrayLength)
                            {
                                TextBroadcaster.Broadcast(
                                    this,
                                    new SumoMessage(
                                        SumoMessageCategory.Initialization,
                                        LanguageSupport.Instance().Translate("@ERROR_INPUTSETUP_GUIMATRIX_INVALID",
                                                                             className, tbl.Name),
                                        LanguageSupport.Instance().Translate(
                                            "@ERROR_INPUTSETUP_GUIMATRIX_INVALID_SUGGESTION"),
                                        BasicErrorTypes.Error));
                                stv_matrix.Columns.Clear();
                                abort = true;
                                break;
                            }
                        }
                    }
                    if (!abort)
                    {
                        // Each matrix row carries only its index; the cell values come from the
                        // parameters behind the columns.
                        for (int i = 0; i <= vert; i++)
                        {
                            MatrixRow r = new MatrixRow();
                            r.Index = i;
                            rows.Add(r);
                        }
                        stv_matrix.DataSource = rows;
                        stv_matrix.Show();
                        stv_matrix.Focus();
                    }
                }
                else
                {
                    // A non-matrix table lists each of its parameters as one row, including
                    // constants.
                    var parameterstable = new List<ITableViewParameter>();
                    stv_matrix.Hide();
                    bt_resettodefault.Show();
                    foreach (Parameter p in tbl.Table.Values)
                    {
                        parameterstable.Add(
                            TableViewParameter.FromParameter(p));
                    }
                    stv_parameters.Show();
                    stv_parameters.DataSource = parameterstable;
                    stv_parameters.DataGridView.CurrentCell = stv_parameters.DataGridView.Rows[0].Cells[3];

                    stv_parameters.Focus();
                }
                _filling = false;
                Refresh();
            }
        }

        /// <summary>
        /// Re-reads the selection and rebuilds the table list, then restores the remembered table
        /// and cell for the unit's class and rebuilds the tool buttons. If units are selected but
        /// none is the primary selection, the first selected unit is promoted to primary.
        /// </summary>
        private void Table_SelectionChanged(object sender, EventArgs e)
        {
            if (_table == null)
            {
                return;
            }

            if (pn == null)
            {
                pn = _table.Project.Environment.DrawingBoard;
            }

            int col = 0;
            int row = 0;
            if ((pn.PlantView.Selected == null) && (pn.PlantView.SelectedUnits.Any()))
            {
                pn.PlantView.Selected = pn.PlantView.SelectedUnits.First();
            }
            _elementinfoshown = pn.PlantView.Selected;
            if (_elementinfoshown != null)
            {
                // Parameters are refreshed through the unit expander, per unit or plant-wide,
                // before the tables are listed.
                _table.Project.Environment.UnitExpander
                    .UpdateUnitParameters(_table, _elementinfoshown);
            }
            else
            {
                _table.Project.Environment.UnitExpander
                    .UpdatePlantwideParameters(_table);
            }

            string currentTableName = string.Empty;
            string className = _elementinfoshown == null ? "$plantwide" : _elementinfoshown.Shared.CompName;
            if (_selectedTableForClass.ContainsKey(className))
            {
                currentTableName = _selectedTableForClass[className].Name;
                row = _selectedTableForClass[className].Row;
                col = _selectedTableForClass[className].Column;
            }
            pb_elemshow.Visible = true;
            lb_partable.Items.Clear();
            // index counts only the entries actually added, so when advanced tables are hidden
            // newindex still matches the list position of the remembered table.
            int index = 0;
            int newindex = 0;
            foreach (ParameterTable pt in
                _elementinfoshown == null
                    ? _table.PlantParameters.Tables
                    : pn.PlantView.Selected.Parameters.Tables)
            {
                if (ShowAdvancedParameters || !pt.MarkedAdvanced)
                {
                    lb_partable.Items.Add(new ParameterTableEntry(pt));
                    if (currentTableName == pt.Name)
                    {
                        newindex = index;
                    }
                    ++index;
                }
            }
            
            if (lb_partable.Items.Count > 0)
            {
                // Setting the index raises lb_partable_SelectedIndexChanged, which fills the grid
                // before the remembered cell is applied below.
                lb_partable.SelectedIndex = newindex;
                // A remembered column of 0 is not restored. The bounds checks stop a stored
                // position from pointing past a smaller table.
                if (col > 0 && row >= 0)
                {
                    if (stv_parameters.Visible &&
                        row < stv_parameters.DataGridView.Rows.Count &&
                        col < stv_parameters.Columns.Count)
                    {
                        stv_parameters.DataGridView.CurrentCell = stv_parameters.DataGridView.Rows[row].Cells[col];
                    }
                    else if (stv_matrix.Visible &&
                             row < stv_matrix.DataGridView.Rows.Count &&
                             col < stv_matrix.Columns.Count)
                    {
                        stv_matrix.DataGridView.CurrentCell = stv_matrix.DataGridView.Rows[row].Cells[col];
                    }
                }
            }
            else
            {
                stv_parameters.Hide();
                stv_matrix.Hide();
            }
            foreach (Button btn in _tools)
            {
                btn.Hide();
            }
            // The left split is as wide as the widest of the unit, its name, the reset caption and
            // every tool name, plus 10. For example, a 60 px unit, an 85 px name and 70 px tool
            // names give a splitter distance of 95.
            if (_elementinfoshown != null)
            {
                int width = (int) _elementinfoshown.Size.Width;
                Size x = TextRenderer.MeasureText(pn.PlantView.Selected.VisibleName, SystemFonts.DefaultFont);
                if (x.Width > width)
                {
                    width = x.Width;
                }
                x = TextRenderer.MeasureText(bt_resettodefault.Text, SystemFonts.DefaultFont);
                if (x.Width > width)
                {
                    width = x.Width;
                }
                for (int i = 0; i < _elementinfoshown.Shared.Tools.Count; i++)
                {
                    x = TextRenderer.MeasureText(_elementinfoshown.Shared.Tools[i].Name, SystemFonts.DefaultFont);
                    if (x.Width > width)
                    {
                        width = x.Width;
                    }
                    // New buttons are docked to the bottom. Sending the reset button to the back
                    // makes it dock first, so it stays lowest with the tool buttons stacked above
                    // it.
                    if (_tools.Count <= i)
                    {
                        Button btn = new Button();
                        // The tool's position is stored in Tag so ToolButton_Click can find it in
                        // the current unit's tool list.
                        btn.Tag = i;
                        btn.Dock = DockStyle.Bottom;
                        sc_table.Panel1.Controls.Add(btn);
                        _tools.Add(btn);
                        bt_resettodefault.SendToBack();
                        btn.Click += ToolButton_Click;
                    }
                    _tools[i].Text = _elementinfoshown.Shared.Tools[i].Name;
                    _tools[i].Height = bt_resettodefault.Height;
                    _tools[i].BackColor = bt_resettodefault.BackColor;
                    _tools[i].FlatStyle = bt_resettodefault.FlatStyle;
                    _tools[i].Show();
                }
                sc_table.SplitterDistance = width + 10;
            }
            HoverFocusHelper.RestoreFocus();
        }

        private void ToolButton_Click(object sender, EventArgs e)
        {
            // The index is resolved against the unit shown now, not the unit for which the button
            // was first created.
            int index = (int)((Button)sender).Tag;
            Process.Start(_elementinfoshown.Shared.Tools[index].GetPUSpecificTool(_elementinfoshown));
        }

        private void pb_elemshow_Paint(object sender, PaintEventArgs e)
        {
            if (_elementinfoshown != null)
            {
                // SpecAngles is zeroed only for this paint call and restored afterwards, so the
                // unit's own value is left as it was. The unit is drawn centred, offset 10 px
                // horizontally and 20 px vertically.
                float angles = _elementinfoshown.SpecAngles;
                _elementinfoshown.SpecAngles = 0;
                _elementinfoshown.PaintRec(e.Graphics, _elementinfoshown.Size.Width/2 + 10,
                                           _elementinfoshown.Size.Height/2 + 20,
                                           _elementinfoshown.Size.Width,
                                           _elementinfoshown.Size.Height, 0, true, true, 1);
                _elementinfoshown.SpecAngles = angles;
            }
        }

        /// <summary>
        /// Marks a table bold when any of its parameters differs from its default. Array parameters
        /// are compared element by element as strings, and the first difference ends the scan.
        /// Plant-wide tables are never bold.
        /// </summary>
        private void lb_partable_IsBoldItem(object sender, BoldItemEventArgs e)
        {
            if (_elementinfoshown == null)
            {
                return;
            }
            foreach (Parameter deck in ((ParameterTableEntry) lb_partable.Items[e.Index]).Table.Table.Values)
            {
                if (deck.Rule_Array.Count > 0)
                {
                    int i = 0;
                    foreach (string val in deck.ArrayValues)
                    {
                        if (val != deck.GetDefaultValueForArrayElementIndex(i))
                        {
                            e.Bold = true;
                            return;
                        }
                        i++;
                    }
                }
                else
                {
                    if (deck.DefaultValue != deck.Value)
                    {
                        e.Bold = true;
                        return;
                    }
                }
            }
        }

        protected override void OnTabPanelEntered()
        {
        }

        protected override void OnTabPanelLeft()
        {
        }

        /// <summary>
        /// Marshals to the UI thread when called from another thread, since the clear touches
        /// controls.
        /// </summary>
        public void ClearControl()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => doClearControl()));
            } else
            {
                doClearControl();
            }
        }

        private void doClearControl()
        {
            lb_partable.Items.Clear();
            pb_elemshow.Visible = false;
            stv_parameters.Hide();
            stv_matrix.Hide();
            stv_arrays.Hide();
        }

        public void ObjectXML(IStringBuilder sbuilder, string tab)
        {
        }

        public void FromXML(XmlNode node)
        {
        }

        private void bt_resettodefault_Click(object sender, EventArgs e)
        {
            // Any undoable commands issued while resetting the visible grid are grouped into one
            // undo step. Layout is suspended so the controls are not re-laid out for each reset
            // row.
            SuspendLayout();
            UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
            if (stv_parameters.Visible)
            {
                stv_parameters.Reset();
            }
            if (stv_matrix.Visible)
            {
                stv_matrix.Reset();
            }
            UndoManager.Instance.FinishGroupCommandExecution();
            ResumeLayout();
        }

        public void ForceRefreshTable()
        {
            // Only acts while a unit is shown. The grid is rebuilt from the current list
            // selection, and the list repaint recomputes which tables are bold.
            if (_elementinfoshown != null)
            {
                lb_partable_SelectedIndexChanged(this, EventArgs.Empty);
                lb_partable.Refresh();
            }
        }

        private void bt_puparams_Click(object sender, EventArgs e)
        {
            // The setter rebuilds the table list; the caption then switches between the two texts.
            ShowAdvancedParameters = !ShowAdvancedParameters;
            LanguageSupport.Instance().AddControl(bt_puparams, LanguageSupport.ControlText,
                                                  ShowAdvancedParameters
                                                      ? "@TR_MODELSETUP_PARAMETERS_SHOWIMPORTANT"
                                                      : "@TR_MODELSETUP_PARAMETERS_SHOWALL"
                );
        }

        private void fp_SplitterMoved(object sender, EventArgs e)
        {
            // Both split fractions are saved into the project, from which Init and
            // InputConstantsSetup_VisibleChanged restore them.
            _table.Project.VerticalSplitterPercentagle = fp.VerticalSplit;
            _table.Project.HorizontalSplitterPercentagle = fp.HorizontalSplit;
        }

        private void InputConstantsSetup_VisibleChanged(object sender, EventArgs e)
        {
            // On becoming visible, the chooser scroll range, the splitters and the table list are
            // re-synced. The array grid is hidden both on showing and on hiding, so an open
            // expansion does not carry over.
            if (Visible && _table != null)
            {
                pn_left_Resize(sender, e);
                fp.VerticalSplit = _table.Project.VerticalSplitterPercentagle;
                fp.HorizontalSplit = _table.Project.HorizontalSplitterPercentagle;
                Table_SelectionChanged(null, null);
            }
            stv_arrays.Hide();
        }

        public void DPIChanged(object sender, DPIChangedEventArgs e)
        {
            // The base item height is 20 px; at a DPI scale of 1.5 the height becomes 30.
            lb_partable.ItemHeight = (int)(20 * Constants.DPI.DPIScale);
        }
    }
}
