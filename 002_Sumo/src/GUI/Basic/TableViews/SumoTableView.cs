using Sumo.GUI.Basic.TableViews.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Sumo.GUI.Basic.DecimalControls;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Logging;

namespace Sumo.GUI.Basic.TableViews
{
    /// <summary>
    /// User control that uses a List of objects to create a DataGridView
    /// </summary>
    /// <typeparam name="P">Generic object type</typeparam>
    class SumoTableView<P> : UserControl, ISumoTableView<P>
    {
        #region Events

        /// <summary>
        /// Raised if button in expansion column was clicked.
        /// </summary>
        public event EventHandler<EventArgsExpansionClicked<P>> ExpansionClicked;

        /// <summary>
        /// Raised if value (string representation) in a cell has been changed. Value set to param object
        /// </summary>
        public event EventHandler<EventArgsTableParameterArgs<P>> ValueChanged;

        /// <summary>
        /// Raised if format of a double value has been changed. Format set to param object.
        /// </summary>
        public event EventHandler<EventArgsFormatChanged<P>> FormatChanged;

        /// <summary>
        /// Raised if unit of a double value has been changed. Format set to param object.
        /// </summary>
        public event EventHandler<EventArgsTableParameterArgs<P>> UnitChanged;

        /// <summary>
        /// Raised if a cell value has been changed.
        /// </summary>
        public event EventHandler<EventArgsTableGeneralArgs<P>> CellChanged;

        /// <summary>
        /// Raised if user reordered grid view columns via drag and drop.
        /// </summary>
        public event EventHandler<DataGridViewColumnEventArgs> ColumnsReordered;

        /// <summary>
        /// Raised if a row was deleted in grid view.
        /// </summary>
        public event EventHandler<EventArgsTableParameterArgs<P>> RowDeleted;
        #endregion

        #region Fields


        #region Private

        // Lists
        /// <summary>
        /// Holds all objects that are displayed as rows in the table
        /// </summary>
        private List<P> _datasource;

        /// <summary>
        /// Contains all column descriptors.
        /// </summary>
        private List<IColumnDescriptor<P>> _columns;

        // Distionaries
        /// <summary>
        /// Assigns column descriptors to data grid view columns
        /// </summary>
        private Dictionary<IColumnDescriptor<P>, DataGridViewColumn> _columnassigment = new Dictionary<IColumnDescriptor<P>, DataGridViewColumn>();

        /// <summary>
        /// Assigns data grid view columns to column descriptors.
        /// </summary>
        private Dictionary<DataGridViewColumn, IColumnDescriptor<P>> _gridcassigment = new Dictionary<DataGridViewColumn, IColumnDescriptor<P>>();

        /// <summary>
        /// holds current expansion buttons and corresponding parameter objects
        /// </summary>
        private Dictionary<Button, P> _expansions = new Dictionary<Button, P>();

        /// <summary>
        /// holds current expansion buttons and corresponding parameter objects (reversed)
        /// </summary>
        private Dictionary<P, Button> _expansionp = new Dictionary<P, Button>();

        // formatters

        /// <summary>
        /// custom valueformatter for each row of the tableview
        /// </summary>
        private IFormatter[] _formatters;

        /// <summary>
        /// default formatter to create custom valueformatters from for each row
        /// </summary>
        private DecimalFormatter _defaultFormatter = new DecimalFormatter();

        // flags/indices

        /// <summary>
        /// true if subroutines are just filling the data and no user input should be handled
        /// </summary>
        private bool _filling;

        /// <summary>
        /// true if the extension is opened
        /// </summary>
        private bool _expansionopen;
        #endregion

        #region Misc
        /// <summary>
        /// font used for marked cells
        /// </summary>
        private Font _boldfont;

        /// <summary>
        /// Holds the current unitconverter
        /// </summary>
        private IUnitConverter _unitconverter;

        /// <summary>
        /// contains a value that is shown, if no rows were created (an expansion butten is active)
        /// </summary>
        private P _null;
        #endregion

        #region Controls
        /// <summary>
        /// Expansion button
        /// </summary>
        protected Button bt_extend;

        /// <summary>
        /// double buffered data grid view that holds all data
        /// </summary>
        protected DoubleBufferedDGV dgv;

        /// <summary>
        /// context menu when somebody trys to delete a row (depends on allowdelete).
        /// </summary>
        System.Windows.Forms.ContextMenuStrip cm;

        /// <summary>
        /// contains a delete item in context menu.
        /// </summary>
        System.Windows.Forms.ToolStripMenuItem mi_delete;
        #endregion

        #region Drag and drop / delete rows

        /// <summary>
        /// contains id of currently clicked row.
        /// </summary>
        int _dragRowIndex = -1;

        /// <summary>
        /// enum containing possible dragging states.
        /// </summary>
        private enum DragState
        {
            None,
            Dragging,
            ContexMenu,
        }

        /// <summary>
        /// Holds current dragging state. Used when mouse is moved over data grid view while clicked.
        /// </summary>
        DragState _dragState;
        #endregion

        #region decimal controls
        /// <summary>
        /// contains the row id of the decimalcontrol, that was last clicked.
        /// </summary>
        private Int32 _dc_decimalsrow = -1;

        /// <summary>
        /// decimal control that hovers at the right side of each cell to change the decimals that are displayed.
        /// </summary>
        DecimalControl dc_decimals;
        #endregion

        #endregion

        #region Constructors


        /// <summary>
        /// constructor where null value is a specified value, that is shown, when no rows are availabel.
        /// </summary>
        /// <param name="nullvalue"></param>
        public SumoTableView(P nullvalue)
        {
            InitializeComponent();

            dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            NotEditableBackcolor = Color.FromArgb(240,240,240);
            _boldfont = new Font(dgv.Font, FontStyle.Bold);
            // The table subscribes to the LanguageSupport singleton, so every row is filled again
            // with the translated texts when the language changes.
            LanguageSupport.Instance().LanguageChanged += new EventHandler(SumoTableView_LanguageChanged);
            _null = nullvalue;
            // Dragging rows is off until the owner turns it on.
            DragRows = false;

            // The delete menu text is translated through LanguageSupport and not taken from the
            // designer text.
            LanguageSupport.Instance().AddControl(mi_delete, LanguageSupport.MenuItemText, "@TR_MODELSETUP_BUTTON_REMOVEROW");
        }

        /// <summary>
        /// refresh data if language was changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SumoTableView_LanguageChanged(object sender, EventArgs e)
        {
            RefreshData();
        }
        #endregion

        #region Properties

        /// <summary>
        /// true if the expansion portion of the table is open
        /// </summary>
        public bool ExpansionOpen
        {
            get { return _expansionopen; }
        }

        /// <summary>
        /// true if columns can be removed (move them to the invisible section)
        /// </summary>
        public bool AllowRemoveColumns { get; set; }

        /// <summary>
        /// true if rows can be removed
        /// </summary>
        public bool AllowRemoveRows { get; set; }

        /// <summary>
        /// true if rows can be draged and dropped
        /// </summary>
        public bool DragRows { get; set; }

        /// <summary>
        /// Sets the current converter
        /// </summary>
        public IUnitConverter UnitConverter
        {
            get { return _unitconverter; }
            set
            {
                // The old converter is unhooked first, so a replaced converter no longer refreshes
                // this table.
                if (_unitconverter != null)
                {
                    _unitconverter.CurrentUnitSystemChanged -= UnitConverter_CurrentSystemChanged;
                }
                _unitconverter = value;
                if (_unitconverter != null)
                {
                    _unitconverter.CurrentUnitSystemChanged += UnitConverter_CurrentSystemChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets the background color for non editable cells
        /// </summary>
        public Color NotEditableBackcolor { get; set; }

        /// <summary>
        /// gets or sets exponential max limit for formatting (if value gets larger the format is switched)
        /// </summary>
        public double FormatExponentialMaxLimit
        {
            get
            {
                return _defaultFormatter.ExponentialMaxLimit;
            }
            set
            {
                _defaultFormatter.ExponentialMaxLimit = value;
            }
        }

        /// <summary>
        /// gets or sets exponential min limit for formatting (if value gets smaller the format is switched)
        /// </summary>
        public double FormatExponentialMinLimit
        {
            get
            {
                return _defaultFormatter.ExponentialMinLimit;
            }
            set
            {
                _defaultFormatter.ExponentialMinLimit = value;
            }
        }

        /// <summary>
        /// sets a new data source
        /// </summary>
        public List<P> DataSource
        {
            get
            {
                return _datasource;
            }
            set
            {
                // Setting the data source rebuilds the whole grid, which drops per-row formatters
                // and expansion buttons.
                _datasource = value;
                Reconstruct();
            }
        }

        /// <summary>
        /// sets a new list of column descriptors, which also reconstructs the data grid view
        /// </summary>
        public List<IColumnDescriptor<P>> Columns
        {
            get
            {
                return _columns;
            }
            set
            {
                // Setting the columns rebuilds the grid in the same way.
                _columns = value;
                Reconstruct();
            }
        }

        /// <summary>
        /// sets a new parameterdescriptor that allows a variable format per field
        /// </summary>
        public IParameterDescriptor<P> ParameterDescriptor { get; set; }

        /// <summary>
        /// gets the underlying datagridveiw
        /// </summary>
        public DataGridView DataGridView
        {
            get
            {
                return dgv;
            }
        }

        #endregion

        #region New public functions

        /// <summary>
        /// Uses the current data source and columns descriptors to construct the data grid view.
        /// </summary>
        public void Reconstruct()
        {
            // close any expansion
            foreach (KeyValuePair<Button, P> kvp in _expansions)
            {
                // Each expansion button is a child control of this table, so it is removed from
                // Controls and disposed here; clearing the dictionaries alone would leave it on
                // screen.
                Controls.Remove(kvp.Key);
                kvp.Key.Dispose();
            }
            _expansions.Clear();
            _expansionp.Clear();
            _columnassigment.Clear();
            _gridcassigment.Clear();

            // clear
            dgv.CancelEdit();
            // The rows are cleared before the columns, and the columns are unregistered from
            // LanguageSupport before they are removed, so no translation is later applied to a
            // column that has been discarded.
            dgv.Rows.Clear();
            // CloseExpansion tells listeners through ExpansionClicked (with the null value and
            // Open = false) that no expansion is open any more.
            CloseExpansion();

            foreach (DataGridViewColumn col in dgv.Columns)
            {
                LanguageSupport.Instance().RemoveControl(col);
            }
            dgv.Columns.Clear();

            // Without columns, data or a unit converter the grid stays empty. Everything above
            // this check still runs, so old buttons, columns and language registrations are always
            // removed first.
            if (_columns == null || _datasource == null || UnitConverter == null)
            {
                return;
            }

            // _filling stays true during the whole build. Values written by code then raise no
            // ValueChanged, CellChanged or width events.
            _filling = true;
            // first create a unvisible column that will hold the rowid
            DataGridViewTextBoxColumn column0 = new DataGridViewTextBoxColumn();
            column0.Name = "RowIndeces";
            column0.ReadOnly = true;
            column0.Visible = false;
            dgv.Columns.Add(column0);

            // fill columns
            foreach (IColumnDescriptor<P> col in _columns)
            {
                DataGridViewColumn datacol;
                switch (col.ColumnType)
                {
                    case ColumnType.CheckBox:
                        datacol = new DataGridViewCheckBoxColumn();
                        break;
                    case ColumnType.ComboBox:
                        datacol = new DataGridViewComboBoxColumn()
                        {
                            DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing,
                            ValueType = typeof(string)
                        };
                        break;
                    case ColumnType.PictureColumn:
                        datacol = new DataGridViewImageColumn();
                        break;
                    case ColumnType.Text:
                    default:
                        datacol = new DataGridViewTextBoxColumn();
                        break;
                }

                _columnassigment[col] = datacol;
                _gridcassigment[datacol] = col;

                datacol.Name = col.Title;
                // Combo box columns are never set read-only at column level, even when the
                // descriptor is not editable. Instead, a single combo box cell becomes read-only
                // when its list has exactly one entry.
                datacol.ReadOnly = (!col.Editable && col.ColumnType != ColumnType.ComboBox);

                LanguageSupport.Instance().AddControl(datacol, LanguageSupport.DataGridViewColumnHeaderText, col.Title);


                if (!col.Editable)
                {
                    datacol.DefaultCellStyle.BackColor = NotEditableBackcolor;
                }

                // ColumnWidth is kept in unscaled units and multiplied by the DPI scale here.
                // dgv_ColumnWidthChanged divides by the same scale, so the value stored in the
                // descriptor stays independent of the screen DPI.
                datacol.Width = (int)(col.ColumnWidth * Constants.DPI.DPIScale);
                datacol.SortMode = DataGridViewColumnSortMode.NotSortable;
                dgv.Columns.Add(datacol);
            }

            // init formatters
            _formatters = new IFormatter[_datasource.Count];

            // fill initials
            Int32 MyRowIndex = 0;
            foreach (P p in _datasource)
            {
                dgv.Rows.Add();
                DataGridViewRow row = dgv.Rows[dgv.Rows.Count - 1];
                row.Cells[0].Value = MyRowIndex;

                if (ParameterDescriptor != null)
                {
                    // A formatter from the ParameterDescriptor takes priority. When it is missing
                    // or returns null, the row gets its own clone of the default formatter, so
                    // changing one row's decimals never affects another row.
                    _formatters[MyRowIndex] = ParameterDescriptor.Format(p);
                }
                if (_formatters[MyRowIndex] == null)
                {
                    _formatters[MyRowIndex] = _defaultFormatter.Clone();
                }


                int colix = 1;
                foreach (IColumnDescriptor<P> col in _columns)
                {

                    // add combobox elements
                    if (col.ColumnType == ColumnType.ComboBox)
                    {
                        DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)row.Cells[colix];

                        cell.Items.Clear();
                        List<string> lst = col.GetComboBox(p, UnitConverter);
                        foreach (string str in lst)
                        {
                            cell.Items.Add(str);
                        }

                        if (lst.Count == 1)
                        {
                            cell.ReadOnly = true;
                        }
                    }

                    colix++;
                }
                // The combo box items must already be filled before FillRowData writes the value.
                // A value that is not in the item list would raise DataError.
                FillRowData(row, p, MyRowIndex);

                MyRowIndex++;
            }

            AutoSizeColumns();
            _filling = false;
        }

        /// <summary>
        /// Resets values to default and updates.
        /// </summary>
        public void Reset()
        {
            CloseExpansion();

            // parameterdescriptor has to be available
            if (ParameterDescriptor == null)
            {
                // Reset asks the ParameterDescriptor to restore each object's defaults, so it
                // cannot run without one.
                throw new InvalidOperationException("You need to set the SumoTableView.ParameterDescriptor to call Reset()");
            }

            Int32 rowix = 0;
            foreach (P p in _datasource)
            {

                // reset
                ParameterDescriptor.Reset(p);
                // The grid row index is taken as equal to the data index, as built by Reconstruct.
                _filling = true;
                FillRowData(dgv.Rows[rowix], p, rowix);
                _filling = false;

                if (ValueChanged != null)
                {
                    ValueChanged(this, new EventArgsTableParameterArgs<P>(p));
                }
                rowix++;
            }
            // The rows are refreshed once more after every ValueChanged listener has run, so
            // changes made by listeners are shown too.
            RefreshData();
        }

        /// <summary>
        /// Just updates all rows based on their unit and number format
        /// </summary>
        public void RefreshData()
        {
            for (int i = 0; i < dgv.Rows.Count; i++)
            {
                UpdateRowValue(i);
            }
        }

        /// <summary>
        /// copies either currently selected cells to the clipboard (row and column index first, than "del" seperated list of cells)
        /// </summary>
        public void CopyToClipboard()
        {
            // The starting minimum of 200000 only works while the grid has fewer rows and columns
            // than that. With no cells selected the bounds stay crossed and the text stays empty.
            Int32 mincolix = 200000;
            Int32 minrowix = 200000;

            Int32 maxcolix = 0;
            Int32 maxrowix = 0;

            Dictionary<string, string> elements = new Dictionary<string, string>();

            IFormatter f = new EmptyFormatter();

            // go through each cell and fill data
            foreach (DataGridViewCell cell in dgv.SelectedCells)
            {
                if (cell.ColumnIndex < mincolix)
                {
                    mincolix = cell.ColumnIndex;
                }
                if (cell.ColumnIndex > maxcolix)
                {
                    maxcolix = cell.ColumnIndex;
                }

                if (cell.RowIndex < minrowix)
                {
                    minrowix = cell.RowIndex;
                }
                if (cell.RowIndex > maxrowix)
                {
                    maxrowix = cell.RowIndex;
                }

                // The values are read from the objects through an EmptyFormatter and not from the
                // cell text. The clipboard therefore gets the descriptor's unformatted string, not
                // the value rounded to the decimals shown in the grid.
                elements[cell.ColumnIndex + ";" + cell.RowIndex] = GridColumnToDescriptor(dgv.Columns[cell.ColumnIndex]).GetStringValue(DataSource[cell.RowIndex], f, UnitConverter);
            }

            // add data to string builder
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // The output is a tab-separated rectangle spanning all selected cells. Gaps inside the
            // rectangle become empty fields, so a selection of cells (0,0) and (2,1) produces 2
            // rows of 3 fields each.
            for (Int32 rowix = minrowix; rowix <= maxrowix; rowix++)
            {
                for (Int32 colix = mincolix; colix <= maxcolix; colix++)
                {
                    string ix = colix + ";" + rowix;
                    if (colix != mincolix)
                    {
                        sb.Append('\t');
                    }
                    if (elements.ContainsKey(ix))
                    {
                        sb.Append(elements[ix]);
                    }
                }
                sb.Append('\n');
            }
            ClipboardWrapper.SetText(sb.ToString());
        }

        /// <summary>
        /// if a single cell is selected and text is available, the text is pasted into the cells starting at the selected cell
        /// </summary>
        public void PasteFromClipboard()
        {
            if (dgv.SelectedCells.Count != 1)
            {
                return;
            }
            if (!ClipboardWrapper.ContainsText())
            {
                return;
            }

            // store cell data
            Int32 ColOrigin = dgv.SelectedCells[0].ColumnIndex;
            Int32 RowOrigin = dgv.SelectedCells[0].RowIndex;

            // pointer to currently editig cell
            Int32 ColPointer = ColOrigin;
            Int32 RowPointer = RowOrigin;

            // store data
            string[] data = ClipboardWrapper.GetText().Replace("\r", "").Split('\n');

            foreach (string line in data)
            {
                if (String.IsNullOrEmpty(line))
                {
                    continue;
                }

                // too many rows?
                if (RowPointer >= dgv.Rows.Count)
                {
                    SumoMessageBox.Show(
                        LanguageSupport.Instance().Translate("@WARNING_TABLEVIEW_PASTE_TOMANYROWS"),
                        LanguageSupport.Instance().Translate("WARNING_GUI_TITLE"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }

                // Each pasted line starts again at the column of the selected cell.
                ColPointer = ColOrigin;

                string[] values = line.Split('\t');
                bool toomanycolumnsshown = false;
                foreach (string value in values)
                {
                    // too many columns
                    if (ColPointer >= dgv.Rows[RowPointer].Cells.Count)
                    {
                        if (toomanycolumnsshown)
                        {
                            break;
                        }

                        toomanycolumnsshown = true;
                        SumoMessageBox.Show(
                            LanguageSupport.Instance().Translate("@WARNING_TABLEVIEW_PASTE_TOMANYCOLUMNS"),
                            LanguageSupport.Instance().Translate("WARNING_GUI_TITLE"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        break;
                    }
                    // Empty fields and read-only columns are skipped, so they leave the existing
                    // cell value unchanged. Writing a value raises CellValueChanged, which sends
                    // it through SetCellValue just like a typed edit.
                    if (!String.IsNullOrEmpty(value) && dgv.Columns.Count > ColPointer && !dgv.Columns[ColPointer].ReadOnly)
                    {
                        dgv.Rows[RowPointer].Cells[ColPointer].Value = value;
                    }

                    ColPointer++;
                }
                RowPointer++;

            }

        }
        #endregion

        #region Translations

        /// <summary>
        /// Takes a (datagrid) column and converts it to a descriptor (the same column as set to the tableview in SumoTableView.Columns)
        /// </summary>
        /// <param name="col">column from the underlying data grid view (at runtime)</param>
        /// <returns>column descriptor</returns>
        public IColumnDescriptor<P> GridColumnToDescriptor(DataGridViewColumn col)
        {
            // Returns null for the hidden index column and for any column not made by Reconstruct.
            if (!_gridcassigment.ContainsKey(col))
            {
                return null;
            }
            return _gridcassigment[col];
        }

        /// <summary>
        /// Takes a column descriptor and converts it to a (Datagrid) Column
        /// </summary>
        /// <param name="col">descriptor of the tableview cell (can be taken from tableview.Columns)</param>
        /// <returns>Column of the data grid</returns>
        public DataGridViewColumn DescriptorToGridColumn(IColumnDescriptor<P> col)
        {
            if (!_columnassigment.ContainsKey(col))
            {
                return null;
            }
            return _columnassigment[col];
        }

        #endregion

        #region event routines

        /// <summary>
        /// if unit systen was changed, update row values
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void UnitConverter_CurrentSystemChanged(object sender, System.EventArgs args)
        {
            RefreshData();
        }

        private void dgv_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (_filling)
            {
                return;
            }

            // commit combobox edits right away to register value change
            if (_columns[dgv.CurrentCell.ColumnIndex - 1].ColumnType == ColumnType.ComboBox)
            {
                dgv.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void dgv_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            SetCellValue(e.ColumnIndex, e.RowIndex);
        }

        private void dgv_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Bad values from the grid (for example a combo box value missing from the item list)
            // are swallowed here instead of bringing up the default error dialog.
            e.ThrowException = false;
            e.Cancel = true;
        }

        private void dgv_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {

            IColumnDescriptor<P> cd = _columns[e.Column.Index - 1];
            if (!cd.CustomSort)
            {
                return;
            }

            // The objects are found through the stored index in cell 0, since the rows being
            // compared may already be in a different order during sorting.
            P p1 = _datasource[(Int32)dgv.Rows[e.RowIndex1].Cells[0].Value];
            P p2 = _datasource[(Int32)dgv.Rows[e.RowIndex2].Cells[0].Value];

            // This only applies when the descriptor asks for a custom sort. Otherwise the grid's
            // own comparison is used. Columns are created NotSortable, so this runs only if
            // sorting is started by code.
            e.SortResult = cd.GetSortingValue(p1, UnitConverter).CompareTo(cd.GetSortingValue(p2, UnitConverter));
            e.Handled = true;
            return;
        }

        private void CloseExpansion()
        {
            if (!ExpansionOpen)
            {
                return;
            }
            if (ExpansionClicked != null)
            {
                // The close notice passes the null value, since no object is selected when no
                // expansion is open.
                ExpansionClicked(this, new EventArgsExpansionClicked<P>(_null, false));
            }
            _expansionopen = false;
            bt_extend.Text = "+";
        }

        private void RepositionExpansionButtons()
        {
            Int32 rowix = 0;

            if (DataSource == null)
            {
                return;
            }

            foreach (P p in DataSource)
            {
                if (_expansionp.ContainsKey(p))
                {
                    foreach (IColumnDescriptor<P> coldesc in _columns)
                    {
                        // The button is placed on every extendable column of that object. With
                        // more than one such column, the one handled last decides the position.
                        if (coldesc.Extendable(p))
                        {
                            ResizeButton(DescriptorToGridColumn(coldesc).Index, rowix, _expansionp[p]);
                        }
                    }
                }
                rowix++;
            }
        }

        private void dgv_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (_filling)
            {
                return;
            }
            _filling = true;
            // The new width is written back to the descriptor in unscaled units, so the next
            // Reconstruct restores it. _filling guards against this write causing another width
            // event to be handled.
            _columns[e.Column.Index - 1].ColumnWidth = (int)(e.Column.Width / Constants.DPI.DPIScale);

            // The decimal control was placed on the old cell bounds, so it is hidden instead of
            // being left at the wrong spot.
            if (dc_decimals.Visible)
            {
                dc_decimals.Visible = false;
            }

            // Expansion buttons float above cells and do not move with the columns on their own.
            RepositionExpansionButtons();
            _filling = false;
        }

        private void dgv_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex < 1 || e.ColumnIndex > _columns.Count)
            {
                return;
            }

            IColumnDescriptor<P> cd = _columns[e.ColumnIndex - 1];
            // decimal control
            if (!dgv.IsCurrentCellInEditMode && !ExpansionOpen)
            {

                if (e.RowIndex >= 0)
                {
                    if (cd.Formatable)
                    {
                        // The decimal control is placed over the right edge of the hovered cell.
                        // _dc_decimalsrow remembers the row, because the More and Less handlers
                        // act on that row and not on the current cell.
                        Rectangle rect = dgv.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                        dc_decimals.Left = rect.Right - dc_decimals.Width - 1;
                        dc_decimals.Top = rect.Top;
                        dc_decimals.Height = rect.Height - 1;
                        dc_decimals.Visible = true;
                        _dc_decimalsrow = e.RowIndex;
                    }
                    else
                    {
                        dc_decimals.Visible = false;
                    }
                }
                else
                {
                    dc_decimals.Visible = false;
                }

            }


            // Fix to show combobox lists of combobox columns
            if (dgv.IsCurrentCellInEditMode)
            {
                if (_columns[dgv.CurrentCell.ColumnIndex - 1].ColumnType == ColumnType.ComboBox)
                {
                    // A combo box with more than one entry that is still in edit mode is closed
                    // when the mouse moves on, so only the hovered combo box is ever open for
                    // editing.
                    if ((dgv.CurrentCell as DataGridViewComboBoxCell).Items.Count > 1)
                    {
                        dgv.CancelEdit();
                        dgv.CurrentCell = null;
                    }
                }
            }
            if (e.RowIndex >= 0 &&
                cd.ColumnType == ColumnType.ComboBox
                
                && (dgv.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewComboBoxCell).Items.Count > 1)
            {
                if (!dgv.IsCurrentCellInEditMode ||
                    _columns[dgv.CurrentCell.ColumnIndex - 1].ColumnType == ColumnType.ComboBox)
                {
                    // Hovering over a combo box with a choice starts editing right away, so its
                    // drop-down button is shown without a first click. This does not happen while
                    // another kind of cell is being edited.
                    dgv.CurrentCell = dgv.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    dgv.BeginEdit(false);
                }
            }
        }

        /// <summary>
        /// Get button for object of parametertype P
        /// </summary>
        /// <param name="param">instance of corresponding object</param>
        /// <returns>corresponding button</returns>
        private Button GiveMeButton(P param)
        {
            // Each object gets at most one button, and the two dictionaries keep the button and
            // the object linked both ways. Buttons are only thrown away in Reconstruct.
            if (_expansionp.ContainsKey(param))
            {
                return _expansionp[param];
            }

            _expansionp[param] = new Button();
            _expansionp[param].Text = "+";

            // All expansion buttons share one click handler, which tells them apart through the
            // sender.
            _expansionp[param].Click += bt_extend_Click;

            _expansions[_expansionp[param]] = param;
            Controls.Add(_expansionp[param]);

            return _expansionp[param];
        }

        /// <summary>
        /// resizes a button on top of a cell.
        /// </summary>
        /// <param name="col">desired column</param>
        /// <param name="row">desired row</param>
        /// <param name="b">corresponding button</param>
        private void ResizeButton(Int32 col, Int32 row, Button b)
        {
            Rectangle rect = dgv.GetCellDisplayRectangle(col, row, true);
            b.Width = rect.Width;
            b.Top = rect.Top;
            b.Left = rect.Left;
            b.Height = rect.Height;
            b.Show();
            b.BringToFront();
        }

        /// <summary>
        /// sets text, formatting, error status and expandlabel for a given parameter
        /// </summary>
        /// <param name="row">row to fill the value</param>
        /// <param name="param">object that is currently displayed in that row</param>
        /// <param name="sid">store index</param>
        private void FillRowData(DataGridViewRow row, P param, Int32 sid)
        {
            Int32 colix = 1;
            foreach (IColumnDescriptor<P> coldesc in _columns)
            {
                // for movable columns
                colix = _columnassigment[coldesc].Index;

                // highlighting
                if (coldesc.Highlighted(param))
                {
                    row.Cells[colix].Style.Font = _boldfont;
                }
                else
                {
                    row.Cells[colix].Style.Font = dgv.Font;
                }
                if (coldesc.Errorous(param))
                {
                    row.Cells[colix].Style.ForeColor = Color.Red;
                }
                else
                {
                    row.Cells[colix].Style.ForeColor = Color.Black;
                }


                if (coldesc.ColumnType == ColumnType.PictureColumn)
                {
                    row.Cells[colix].Value = coldesc.GetImage(param);
                }
                else if (coldesc.ColumnType == ColumnType.CheckBox)
                {
                    // Check box descriptors pass their value as text, which is turned into a bool
                    // for the cell.
                    row.Cells[colix].Value = SumoConverter.ToBool(coldesc.GetStringValue(param, _formatters[sid], UnitConverter));
                }
                else if (coldesc.ColumnType == ColumnType.ComboBox)
                {
                    DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)row.Cells[colix];

                    cell.Items.Clear();
                    List<string> lst = coldesc.GetComboBox(param, UnitConverter);
                    foreach (string str in lst)
                    {
                        cell.Items.Add(str);
                    }

                    if (lst.Count == 1)
                    {
                        cell.ReadOnly = true;
                    }
                    // The item list is rebuilt before the value is set, because the list may
                    // depend on the current state of the object.
                    row.Cells[colix].Value = coldesc.GetStringValue(param, _formatters[sid], UnitConverter);
                }
                else
                {
                    row.Cells[colix].Value = coldesc.GetStringValue(param, _formatters[sid], UnitConverter);
                }

                if (coldesc.Extendable(param))
                {
                    Button b = GiveMeButton(param);
                    b.Text = "+"; // closed
                    b.BringToFront();
                    // sid is used as the grid row here. This places the button correctly only
                    // while grid row and data index are equal.
                    ResizeButton(colix, sid, b);

                }

                row.Cells[colix].ToolTipText = coldesc.GetToolTip(param);
            }
        }

        /// <summary>
        /// Resizes columns if a minimum width is defined.
        /// </summary>
        private void AutoSizeColumns()
        {
            Int32 i = 1;
            foreach (IColumnDescriptor<P> coldesc in Columns)
            {
                // With the Fill auto-size mode, FillWeight sets how the free width is shared. The
                // descriptor's minimum width value is used as that share.
                dgv.Columns[i].FillWeight = (float)coldesc.AutoSizeColumnMinWidth;
                i++;
            }
            RepositionExpansionButtons();
        }

        /// <summary>
        /// sets a value to an object, based on its cell and column index. Raises all neccessary events too.
        /// </summary>
        /// <param name="colix">Column index</param>
        /// <param name="rowix">Row index</param>
        private void SetCellValue(Int32 colix, Int32 rowix)
        {
            // return if we are filling values or have no data
            if (_filling || rowix < 0 || colix <= 0)
            {
                return;
            }

            IColumnDescriptor<P> cd = _columns[colix - 1];

            // The hidden first cell holds the position of the object in DataSource, so the object
            // and its formatter are looked up through it rather than through the grid row index.
            // This keeps the lookup tied to the object even if the grid rows are ever ordered
            // differently from the list.
            Int32 sid = (Int32)dgv.Rows[rowix].Cells[0].Value;
            P p = _datasource[sid];


            // p as well as value will be edited during this function call, so changes need to be transparent
            SetEvent evt = cd.SetStringValue(p, _formatters[sid], UnitConverter, Convert.ToString(dgv.Rows[rowix].Cells[colix].Value));
            if (evt.HasFlag(SetEvent.ValueChanged))
            {
                if (ValueChanged != null)
                {
                    ValueChanged(this, new EventArgsTableParameterArgs<P>(p));
                }
            }
            if (evt.HasFlag(SetEvent.UnitChanged))
            {
                if (UnitChanged != null)
                {
                    UnitChanged(this, new EventArgsTableParameterArgs<P>(p));
                }
            }
            if (evt.HasFlag(SetEvent.FormatChanged))
            {
                if (FormatChanged != null)
                {
                    FormatChanged(this, new EventArgsFormatChanged<P>(p, _formatters[sid]));
                    if (_dc_decimalsrow == sid)
                    {
                        _filling = true;
                        _filling = false;
                    }
                }
            }
            if (evt != 0)
            {
                if (CellChanged != null)
                {
                    CellChanged(this, new EventArgsTableGeneralArgs<P>(p, cd));
                }
            }

            // The row is filled again from the object, so the cell shows the value as the
            // descriptor formats it and not the raw text the user typed. Other cells of the row
            // that depend on the edited value are refreshed too.
            UpdateRowValue(rowix);
        }

        private void UpdateRowValue(Int32 rowix)
        {
            if (_filling)
            {
                return;
            }
            // The _filling flag is raised while cells are written back. Writing a cell value
            // raises CellValueChanged, and without the flag that would call SetCellValue again and
            // loop.
            _filling = true;
            // parse and check
            Int32 sid = (Int32)dgv.Rows[rowix].Cells[0].Value;
            P p = _datasource[sid];
            DataGridViewRow row = dgv.Rows[rowix];

            // sid indexes both _datasource and _formatters. Both were built in the same order in
            // Reconstruct, so one index serves both.
            FillRowData(row, p, sid);
            _filling = false;
        }

        /// <summary>
        /// informs the table view owner that columns have been reordered (not neccessary)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgv_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (ColumnsReordered != null)
            {
                ColumnsReordered(this, e);
            }
        }

        private void bt_extend_Click(object sender, EventArgs e)
        {
            // Clicking a different button first closes the open expansion, so listeners get a
            // close before the new open. The same button toggles instead.
            if (ExpansionOpen && sender != bt_extend)
            {
                CloseExpansion();
            }
            // bt_extend from here on refers to the button that was clicked last. CloseExpansion
            // resets the text of this button.
            bt_extend = sender as Button;

            EventArgsExpansionClicked<P> args = new EventArgsExpansionClicked<P>(_expansions[bt_extend], !ExpansionOpen);
            if (ExpansionClicked != null)
            {
                ExpansionClicked(this, args);
            }
            // The listener may change Open in the arguments, and the state follows whatever it
            // leaves there.
            _expansionopen = args.Open;
            bt_extend.Text = _expansionopen ? "-" : "+";

            dgv.Focus();
        }

        /// <summary>
        /// edit not allowed if expanded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgv_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Starting an edit in any cell closes an open expansion.
            CloseExpansion();
        }

        private void mi_delete_Click(object sender, EventArgs e)
        {
            // delete
            if (AllowRemoveRows && RowDeleted != null)
            {
                // _dragRowIndex is the row that was right-clicked when the menu opened. The table
                // only raises RowDeleted, and removing the object and rebuilding is left to the
                // listener.
                RowDeleted(this, new EventArgsTableParameterArgs<P>(DataSource[_dragRowIndex]));
            }
            _dragState = DragState.None;
        }

        /// <summary>
        /// If table is scrolled reposition expansion buttons. (Forces second thread to process event)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgv_Scroll(object sender, ScrollEventArgs e)
        {
            // The buttons are moved after the current scroll message has been handled. The worker
            // thread only yields and then marshals back to the UI thread, so the grid has already
            // applied the new scroll offset when the cell rectangles are read.
            Thread thr = new Thread(dgv_Scroll2);
            // The worker thread gets the invariant culture, so it does not pick up a system
            // culture of its own.
            thr.CurrentCulture = thr.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;
            thr.Start();
        }

        /// <summary>
        /// If table is scrolled reposition expansion buttons.
        /// </summary>
        private void dgv_Scroll2()
        {
            // Sleep(0) gives up the rest of the time slice. This lets the UI thread continue its
            // scroll handling before the reposition call is queued.
            Thread.Sleep(0);
            // Invoke runs RepositionExpansionButtons on the UI thread. The buttons and the grid
            // may only be touched from the thread that created them.
            Invoke(new MethodInvoker(() =>
            {
                RepositionExpansionButtons();
            }));
        }

        /// <summary>
        /// if table is resized reposition expansion buttons
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgv_SizeChanged(object sender, EventArgs e)
        {
            RepositionExpansionButtons();
        }

        private void dgv_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            // Fix to show combobox lists of combobox columns
            if (dgv.IsCurrentCellInEditMode)
            {
                if (_columns[dgv.CurrentCell.ColumnIndex - 1].ColumnType == ColumnType.ComboBox)
                {
                    if ((dgv.CurrentCell as DataGridViewComboBoxCell).Items.Count > 1)
                    {
                        dgv.CancelEdit();
                        dgv.CurrentCell = null;
                    }
                }
            }
        }

        private void dgv_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.V)
            {
                PasteFromClipboard();
                e.Handled = true;
                return;
            }
            if (e.Control && e.KeyCode == Keys.C)
            {
                CopyToClipboard();
                e.Handled = true;
                return;
            }
            if (e.KeyCode == Keys.Delete &&
                AllowRemoveRows &&
                dgv.SelectedCells.Count > 0 && dgv.SelectedCells[0].RowIndex >= 0
                && RowDeleted != null)
            {
                // Only the row of the first selected cell is reported, however many rows are
                // selected.
                RowDeleted(this, new EventArgsTableParameterArgs<P>(DataSource[dgv.SelectedCells[0].RowIndex]));
            }
        }

        /// <summary>
        /// sets number of decimal digits (shown) one up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dc_decimals_MoreDecimals(object sender, EventArgs e)
        {
            if (_filling)
            {
                return;
            }
            // _filling blocks the CellValueChanged events caused by FillRowData from writing the
            // redrawn text back into the object.
            _filling = true;

            // parse and check
            Int32 rowid = (Int32)dgv.Rows[_dc_decimalsrow].Cells[0].Value;
            P p = _datasource[rowid];
            IFormatter f = _formatters[rowid];
            DataGridViewRow row = dgv.Rows[_dc_decimalsrow];

            // The number of decimals is changed on the row's own formatter, so only that row is
            // shown differently. The new format is passed on through FormatChanged.
            f.Decimals = f.Decimals + 1;
            if (FormatChanged != null)
            {
                FormatChanged(this, new EventArgsFormatChanged<P>(p, _formatters[rowid]));
            }

            FillRowData(row, p, rowid);
            _filling = false;
        }

        /// <summary>
        /// sets number of decimals (shown) one lower
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dc_decimals_LessDecimals(object sender, EventArgs e)
        {

            if (_filling)
            {
                return;
            }
            _filling = true;

            // parse and check
            Int32 rowid = (Int32)dgv.Rows[_dc_decimalsrow].Cells[0].Value;
            P p = _datasource[rowid];
            IFormatter f = _formatters[rowid];
            DataGridViewRow row = dgv.Rows[_dc_decimalsrow];

            // This lowers the decimals by one. Keeping the value within a valid range is left to
            // the formatter.
            f.Decimals = f.Decimals - 1;
            if (FormatChanged != null)
            {
                FormatChanged(this, new EventArgsFormatChanged<P>(p, _formatters[rowid]));
            }

            FillRowData(row, p, rowid);
            _filling = false;
        }

        /// <summary>
        /// If a new checkmark was set, commit edit.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgv_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (_filling || e.RowIndex < 0 || e.ColumnIndex <= 0)
            {
                return;
            }
            IColumnDescriptor<P> cd = _columns[e.ColumnIndex - 1];

            // if its a checkbox commit right away
            if (cd.ColumnType == ColumnType.CheckBox)
            {
                // A check box toggle is committed at once, so the change reaches the object
                // without leaving the cell.
                dgv.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Updates current index (if selected), and shows context menu if button is right clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgv_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= dgv.Rows.Count)
            {
                return;
            }
            // The pressed row is remembered both for the delete menu and for a drag that may
            // start.
            _dragRowIndex = e.RowIndex;
            if (AllowRemoveRows && e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // When the context menu opens, the state is set to ContexMenu, so a following
                // mouse move does not start a drag.
                cm.Show(Cursor.Position);
                _dragState = DragState.ContexMenu;
                return;
            }
            _dragState = DragState.Dragging;

        }

        /// <summary>
        /// Trys to start drag and dropping if mouse item is moved.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgv_MouseMove(object sender, MouseEventArgs e)
        {
            // stop trying to drag if no row is selected
            if (DragRows && _dragRowIndex >= 0)
            {
                if (_dragState == DragState.Dragging)
                {
                    // The first mouse move while pressed starts the drag with the object of the
                    // row. DoDragDrop blocks until the drop ends, so the state is reset
                    // afterwards.
                    DoDragDrop(DataSource[_dragRowIndex], DragDropEffects.All);
                    _dragState = DragState.None;
                    _dragRowIndex = -1;
                }
            }
        }

        /// <summary>
        /// Sets current dragging state to none if mouse is released.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgv_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing the mouse without moving cancels the pending drag. The ContexMenu state is
            // left as it is for the menu handler.
            if (_dragState == DragState.Dragging)
            {
                _dragRowIndex = -1;
                _dragState = DragState.None;
            }
        }
        #endregion


        #region Generated by designer

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cm = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_delete = new System.Windows.Forms.ToolStripMenuItem();
            this.dc_decimals = new Sumo.GUI.Basic.DecimalControls.DecimalControl();
            this.dgv = new Sumo.GUI.Basic.TableViews.DoubleBufferedDGV();
            this.cm.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).BeginInit();
            this.SuspendLayout();
            // 
            // cm
            // 
            this.cm.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.cm.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_delete});
            this.cm.Name = "cm";
            this.cm.Size = new System.Drawing.Size(127, 30);
            // 
            // mi_delete
            // 
            this.mi_delete.Name = "mi_delete";
            this.mi_delete.Size = new System.Drawing.Size(126, 26);
            this.mi_delete.Text = "delete";
            this.mi_delete.Click += new System.EventHandler(this.mi_delete_Click);
            // 
            // dc_decimals
            // 
            this.dc_decimals.Location = new System.Drawing.Point(227, 146);
            this.dc_decimals.Margin = new System.Windows.Forms.Padding(5);
            this.dc_decimals.Name = "dc_decimals";
            this.dc_decimals.Size = new System.Drawing.Size(53, 25);
            this.dc_decimals.TabIndex = 4;
            this.dc_decimals.Visible = false;
            this.dc_decimals.MoreDecimals += new System.EventHandler(this.dc_decimals_MoreDecimals);
            this.dc_decimals.LessDecimals += new System.EventHandler(this.dc_decimals_LessDecimals);
            // 
            // dgv
            // 
            this.dgv.AllowUserToAddRows = false;
            this.dgv.AllowUserToDeleteRows = false;
            this.dgv.AllowUserToResizeRows = false;
            this.dgv.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgv.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv.Location = new System.Drawing.Point(0, 0);
            this.dgv.Margin = new System.Windows.Forms.Padding(0);
            this.dgv.Name = "dgv";
            this.dgv.RowHeadersVisible = false;
            this.dgv.Size = new System.Drawing.Size(537, 432);
            this.dgv.TabIndex = 3;
            this.dgv.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dgv_CellBeginEdit);
            this.dgv.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellContentClick);
            this.dgv.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgv_CellMouseDown);
            this.dgv.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellMouseEnter);
            this.dgv.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellMouseLeave);
            this.dgv.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellValueChanged);
            this.dgv.ColumnDisplayIndexChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dgv_ColumnDisplayIndexChanged);
            this.dgv.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dgv_ColumnWidthChanged);
            this.dgv.CurrentCellDirtyStateChanged += new System.EventHandler(this.dgv_CurrentCellDirtyStateChanged);
            this.dgv.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgv_DataError);
            this.dgv.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dgv_Scroll);
            this.dgv.SizeChanged += new System.EventHandler(this.dgv_SizeChanged);
            this.dgv.KeyUp += new System.Windows.Forms.KeyEventHandler(this.dgv_KeyUp);
            this.dgv.MouseMove += new System.Windows.Forms.MouseEventHandler(this.dgv_MouseMove);
            this.dgv.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dgv_MouseUp);
            // 
            // SumoTableView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dc_decimals);
            this.Controls.Add(this.dgv);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "SumoTableView";
            this.Size = new System.Drawing.Size(537, 432);
            this.cm.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #endregion
    }
}
