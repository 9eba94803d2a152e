/*
 * Hosts a table chart inside a user control, draws its scroll bars and the guide lines for drags,
 * and turns mouse, keyboard and context-menu input into changes to the chart's selection, column
 * order, row order, column widths and header height. Rows and columns are built from variables and
 * plant units, filled from engine values through a pool of variable listeners, and saved to or
 * restored from a project's XML. Every mouse gesture runs as a state machine over _state:
 * MouseDown hit-tests the chart and picks a state, MouseMove and the scroll timer update the drag
 * or selection for that state, and MouseUp commits it, mostly as commands through the undo
 * manager. Handlers only set Redraw, and PleaseRefresh turns it into one repaint. Methods that
 * change the column or row lists take _modifyLock, and RefreshColumns must run after a structural
 * change so sizes and scroll bars match the content again.
 */
namespace Sumo.GUI.Charts.Tables
{
    using Sumo.Support.Conversion;
    using Sumo.Support.DataManipulation;
    using Sumo.Support.EventArguments;
    using Sumo.Support.Logging;
    using Sumo.Support.Undomanager;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Drawing.Text;
    using System.Text;
    using System.Windows.Forms;
    using Sumo.Engine;
    using Sumo.Engine.Interfaces;
    using Sumo.GUI.Basic.TableViews;
    using Sumo.GUI.Basic.TableViews.Interfaces;
    using Sumo.GUI.Basic.TableViews.OutputDescriptors;
    using Sumo.GUI.Basic.ScrollBars;
    using Sumo.GUI.Charts.Tables.CustomCharts;
    using Sumo.GUI.Charts.Tables.Commands;
    using Sumo.GUI.Basic.DecimalControls;
    using Sumo.Logic.Plants;
    using Sumo.Support.Logging;
    using Sumo.Logic.Projects;
    using Sumo.Logic.Projects.V1;
    using Sumo.Properties;
    using Sumo.SumoExport;
    using System.Xml;

    /// <summary>
    /// Container hosting a table chart with its scrollbars and mouse/keyboard interaction
    /// </summary>
    internal class TableContainer : UserControl, IVariablesListenersContainer
    {
        /// <summary>
        /// Returns the chart's own column list and not a copy, so adding, removing or reordering
        /// through this property changes the chart directly. Rows below does the same with the
        /// chart's DataSource.
        /// </summary>
        public List<ColumnDescriptor> Columns { get { return stv.Columns; } }
        /// <summary>
        /// List of rows for the tableview
        /// </summary>
        public List<OutputRow> Rows { get { return stv.DataSource; } }
        /// <summary>
        /// Indicates that the control should be repainted.
        /// </summary>
        public bool Redraw { get; set; }
        /// <summary>
        /// Gets the Table Chart the container maintains
        /// </summary>
        public TableChart Chart { get { return this.stv; } }
        /// <summary>
        /// Gets a list of column names
        /// </summary>
        public List<string> ColumnNames { get { var a = new List<string>(); foreach (var col in stv.Columns) { a.Add(col.Title); } return a; } }

        /// <summary>
        /// When true, RegisterListeners reloads every row's native unit from the engine, even if
        /// the row already has one. Engine_SystemStateLoaded sets it only around its own
        /// RegisterListeners call.
        /// </summary>
        private bool _getunits;
        /// <summary>
        /// Holds the listeners built by RegisterListeners, keyed by the engine variable name and,
        /// for array cells, the element index. It is cleared each time listeners are rebuilt.
        /// </summary>
        private IVariablesListenersCollection _listeners = new ListenersPool();
        private ProtoEngine _engine;
        /// <summary>
        /// Anchor of the current selection or drag, as a column and a row index. Column -1 is the
        /// name column and Columns.Count is the unit column; row -1 is the header row. Context-menu
        /// handlers read these to know which row or column was right-clicked.
        /// </summary>
        private int _colindex = 0;
        private int _rowindex = 0;
        /// <summary>
        /// The moving end of a selection: the cell last reached by the mouse or by the arrow keys.
        /// Mouse-move handlers compare against it to skip work when the pointer stays on the same
        /// cell, and Reselect builds the selection from it.
        /// </summary>
        private int _lastrowindex = 0;
        private int _lastcolindex = 0;


        /// <summary>
        /// Mutex to ensure safe modification from UI
        /// </summary>
        public System.Object _modifyLock = new System.Object();

        /// <summary>
        /// The table chart itself
        /// </summary>
        private TableChart stv;
        /// <summary>
        /// Project that owns this container.
        /// </summary>
        BasicProject _project;
        /// <summary>
        /// Interaction state
        /// </summary>
        TableState _state = TableState.None;

        /// <summary>
        /// Distance of left line in column drag.
        /// </summary>
        float _dragFirst = 0;
        /// <summary>
        /// Distance of right line in column drag.
        /// </summary>
        float _dragLast = 0;
        /// <summary>
        /// Distance of middle line in column drag.
        /// </summary>
        float _dragMid = 0;
        /// <summary>
        /// Column swap/columnline index in column drag.
        /// </summary>
        int _dragIndex = 0;
        /// <summary>
        /// True if the custom column select cursor is shown.
        /// </summary>
        bool _customCursor = false;
        /// <summary>
        /// Pencil for drawing.
        /// </summary>
        static Pen _pn = new Pen(Color.Black);
        /// <summary>
        /// Current mouse position.
        /// </summary>
        Point _mpos = new Point(0, 0);
        /// <summary>
        /// Brush for fillinr rectangle
        /// </summary>
        static SolidBrush _br = new SolidBrush(Color.White);
        /// <summary>
        /// Used for launching command only when needed.
        /// </summary>
        bool _doubleclicked;
        /// <summary>
        /// Used to indicate that unit cbox is filling.
        /// </summary>
        bool _unitfilling;

        /// <summary>
        /// Container that owns the context menus and the timer, so Dispose releases them together.
        /// </summary>
        private IContainer components = null;
        private ContextMenuStrip cm_column;
        private ToolStripMenuItem mi_delcol;
        private ContextMenuStrip cm_row;
        private ToolStripMenuItem mi_delrow;
        /// <summary>
        /// Fires every 50 ms while the pointer is over the control and scrolls the table when a
        /// drag or selection nears an edge.
        /// </summary>
        private Timer tm_scroller;
        private DecimalControl dc_decimals;
        private ToolStripMenuItem jumpToUnitToolStripMenuItem;
        private ContextMenuStrip cm_cell;
        private ToolStripMenuItem mi_copy;
        private ToolStripMenuItem mi_copy_column;
        private ToolStripMenuItem mi_copy_row;
        /// <summary>
        /// Drop-down for picking a row's display unit. MsMove_None places it over the unit cell
        /// under the pointer.
        /// </summary>
        private ComboBox cb_unit;
        private DyScrollBar hscroll;
        private DyScrollBar vscroll;

        /// <summary>
        /// Constructor
        /// </summary>
        public TableContainer(BasicProject project)
        {
            // Double buffering stops the chart and the drag lines from flickering, since the whole
            // table is repainted on each Refresh.
            DoubleBuffered = true;
            _project = project;
            _engine = project.Engine;
            // The chart must exist before InitializeComponent runs, because the resize and
            // size-change handlers wired there use stv.
            stv = new TableChart(project);
            InitializeComponent();

            // After a model is loaded, the handler reads units and current values once for all
            // rows.
            _engine.SystemStateLoaded += new EventHandler<StringEventArgs>(Engine_SystemStateLoaded);

            LanguageSupport.Instance().AddControl(mi_delcol, LanguageSupport.MenuItemText, "@TR_TABLEVIEW_DELETECOLUMN");
            LanguageSupport.Instance().AddControl(mi_delrow, LanguageSupport.MenuItemText, "@TR_TABLEVIEW_DELETEROW");

            // Ties both scroll bars to this control so that they act on it.
            hscroll.AttachedToControl = this;
            vscroll.AttachedToControl = this;

            HoverFocusHelper.RegisterControl(this);
        }

        /// <summary>
        /// Refreshes data.
        /// </summary>
        public void RefreshData()
        {

            // Engine callbacks can arrive on another thread, and a WinForms control may only be
            // repainted on the thread that created it, so the call is sent there with Invoke and
            // the method returns.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { Refresh(); }));
                return;
            }

            Refresh();
        }

        /// <summary>
        /// Computes visibility of horizontal scroll
        /// </summary>
        /// <param name="ovisible">True if the scroll is visible</param>
        /// <returns>True if visibility has changed</returns>
        private bool CalcHorizontalScrollBar(bool ovisible)
        {

            // Content that fits in the space between the name and unit columns needs no scroll
            // bar, and the offset goes back to 0 so no column stays scrolled out of view.
            if (stv.ContentWidth <= stv.ContentHSpace)
            {
                // no scrollbar needed
                hscroll.Hide();
                stv.HorizontalOffset = 0;
            }
            else
            {
                {

                    // When the bar is about to appear, the chart gets shorter by the bar's height
                    // plus one pixel and its sizes are measured again, because less vertical room
                    // can change the row layout.
                    if (!ovisible)
                    {
                        stv.Height = this.ClientRectangle.Height - hscroll.Height - 1;

                        Graphics gr = this.CreateGraphics();
                        stv.CalculateSizes(gr);

                        gr.Dispose();
                    }

                    hscroll.Show();

                    hscroll.Left = (int)stv.CalculatedNameWidth;

                    hscroll.Width = (int)stv.UnitColumnXStart;

                    hscroll.Top = ClientRectangle.Height - hscroll.Height;

                    // Keeps the offset within the largest scroll that is possible. Example:
                    // ContentWidth 800 and ContentHSpace 500 allow at most 300, so an offset of
                    // 350 left from a wider layout becomes 300.
                    if (stv.HorizontalOffset > stv.ContentWidth - stv.ContentHSpace)
                    {
                        stv.HorizontalOffset = (int)(stv.ContentWidth - stv.ContentHSpace);
                    }

                    // The maximum is the overflow plus one and the view area is the visible width,
                    // so the thumb size matches the share of content on screen.
                    hscroll.PreferredMaximum = stv.ContentWidth - stv.ContentHSpace + 1;
                    hscroll.ViewArea = stv.ContentHSpace;
                    hscroll.Value = stv.HorizontalOffset;
                    hscroll.Refresh();
                }
            }

            return hscroll.Visible != Visible;
        }

        /// <summary>
        /// Computes visibility of vertical scroll bar
        /// </summary>
        /// <returns>True if visibility has changed</returns>
        private bool CalcVerticalScrollBar()
        {

            // All rows fit, so the bar is hidden, the vertical offset goes back to 0 and false
            // tells RefreshColumns that no width was taken from the chart.
            if (stv.ContentHeight <= stv.ContentVSpace)
            {
                // no scrollbar needed
                vscroll.Hide();
                stv.VerticalOffset = 0;

                return false;
            }
            else
            {
                {

                    // A visible vertical bar takes its width plus one pixel from the chart, and
                    // the sizes are measured again with the narrower width. That can change
                    // whether the horizontal bar is needed.
                    stv.Width = ClientRectangle.Width - vscroll.Width - 1;
                    Graphics gr = this.CreateGraphics();
                    stv.CalculateSizes(gr);

                    gr.Dispose();

                    vscroll.Left = ClientRectangle.Width - vscroll.Width;

                    // The bar starts below the header row, so the header stays in place while rows
                    // scroll.
                    vscroll.Top = (int)stv.ItemHeight;

                    vscroll.Height = stv.Height - vscroll.Top;

                    // Clamps the vertical offset the same way the horizontal one is clamped, so a
                    // shrunk table does not stay scrolled past its last row.
                    if (stv.VerticalOffset > stv.ContentHeight - stv.ContentVSpace)
                    {
                        stv.VerticalOffset = (int)(stv.ContentHeight - stv.ContentVSpace);
                    }

                    vscroll.PreferredMaximum = stv.ContentHeight - stv.ContentVSpace + 1;
                    vscroll.ViewArea = stv.ContentVSpace;
                    vscroll.Value = stv.VerticalOffset;
                    vscroll.Show();
                    vscroll.Refresh();
                }
            }

            return true;
        }

        /// <summary>
        /// Refreshes columns
        /// </summary>
        public void RefreshColumns()
        {
            // The chart first gets the whole client area. The scroll-bar steps below then shrink
            // it as needed.
            stv.Width = ClientRectangle.Width;

            stv.Height = ClientRectangle.Height;

            // The same layout runs on the UI thread when called from another thread. Order
            // matters: the horizontal bar is first computed as if hidden; if the vertical bar is
            // then needed it narrows the chart, so the horizontal bar is computed again with its
            // real visibility, and if that changes the height the vertical bar is computed once
            // more.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() =>
                {
                    Graphics gr = this.CreateGraphics();
                    stv.CalculateSizes(gr);
                    gr.Dispose();

                    CalcHorizontalScrollBar(false);
                    if (CalcVerticalScrollBar() == true)
                    {
                        if (CalcHorizontalScrollBar(hscroll.Visible) == true)
                        {
                            CalcVerticalScrollBar();
                        }
                    }
                    Refresh();
                }));
                return;
            }

            Graphics gr0 = CreateGraphics();

            stv.CalculateSizes(gr0);

            gr0.Dispose();

            // Same three-step scroll-bar layout as the invoked branch above, run directly on the
            // UI thread.
            CalcHorizontalScrollBar(false);
            if (CalcVerticalScrollBar() == true)
            {
                if (CalcHorizontalScrollBar(hscroll.Visible) == true)
                {
                    CalcVerticalScrollBar();
                }
            }

            Refresh();
        }

        /// <summary>
        /// Enables callable refreshing
        /// </summary>
        public void PleaseRefresh()
        {
            // Mouse handlers only set Redraw. This turns any number of requests during one event
            // into a single repaint and clears the flag afterwards.
            if (Redraw == true)
            {
                RefreshData();

                Redraw = false;
            }
        }

        /// <summary>
        /// Updates data from the engine, columns and variables.
        /// </summary>
        public void UpdateFromEngine(ProtoEngine engine)
        {

            {

                // Takes the shared lock so that no add, load or reorder running at the same time
                // changes the column or row lists during the pass.
                lock(_modifyLock)
                {
                    foreach(var col in stv.Columns)
                    {
                        if(col.Reference != null)
                        {
                            col.Reference.UpdateFromEngine(engine);
                        }
                    }

                    foreach(var row in stv.DataSource)
                    {
                        if(row.Variable != null)
                        {
                            row.Variable.UpdateFromEngine(engine);

                            string an = row.Variable.Symbol;

                            // When a row's variable is no longer present in the engine, the row is
                            // rebuilt with each column's namespace put before the row's symbol, in
                            // column order, until one of those names is present. If none is, the
                            // row keeps the variable from the last column tried.
                            if (!engine.Core.Variables.ContainsKey(row.Variable.FullName))
                            {
                                foreach (var col in stv.Columns)
                                {
                                    if (col.Reference != null)
                                    {
                                        row.Variable = VariableItem.Create(engine, _project.PlantSetup.Plant, col.Reference.NameSpace + an, null, 0, null);

                                        if (engine.Core.Variables.ContainsKey(row.Variable.FullName))
                                        {
                                            //index remedied
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            RefreshData();
        }

        /// <summary>
        /// On model reload we want to update units of variables and initialize listening to them
        /// </summary>
        public void Engine_SystemStateLoaded(object sender, StringEventArgs e)
        {
            // Without a loaded model there is nothing to read units or values from.
            if(!_engine.IsModelLoaded)
            {
                return;
            }

            // Registers listeners with _getunits set, so every row's native unit is read again
            // from the new model. Then one poll delivers current values to the cells, and the
            // listeners are removed again right away.
            _getunits = true;
            RegisterListeners();
            _getunits = false;

            _engine.PollListenerValues();
            UnregisterListeners();

            RefreshData();
        }

        /// <summary>
        /// Returns true if given column is part of the tableview
        /// </summary>
        public bool ContainsColumn(string title)
        {
            // Compares titles exactly. AddColumn relies on this to avoid duplicate columns, so two
            // columns can never share a title through AddColumn.
            foreach (ColumnDescriptor cd in stv.Columns)
            {
                if (cd.Title == title)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Looks a row up by any of its names. For each row in order it checks the formatted name,
        /// then the variable's SumoSymbol, then its Symbol, and returns the first row that matches
        /// any of them. Rows without a variable can match only by formatted name, and the method
        /// returns null when no row matches.
        /// </summary>
        public OutputRow GetRowAnyIdentifier(string symbol)
        {
            foreach (OutputRow cd in stv.DataSource)
            {
                if (cd.FormattedName == symbol)
                {
                    return cd;
                }

                if (cd.Variable != null)
                {
                    if (cd.Variable.SumoSymbol == symbol)
                    {
                        return cd;
                    }
                    if (cd.Variable.Symbol == symbol)
                    {
                        return cd;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true if given row is part of the tableview
        /// </summary>
        public bool ContainsRow(string sumosymbol)
        {
            // Rows without a variable, such as measured rows, are never matched, so addCell can
            // add a variable row whose symbol equals a measured row's name.
            foreach (OutputRow cd in stv.DataSource)
            {
                if (cd.Variable != null && cd.Variable.SumoSymbol == sumosymbol)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds a variable as a row together with the column or columns it needs, under the shared
        /// lock.
        /// </summary>
        public void AddParameter(VariableItem v)
        {
            lock (_modifyLock)
            {
                // A scalar, or a variable that refers to nothing, gets one column with array index
                // -1.
                if (v.ReferredVariable == null || v.ReferredVariable.Type != CType_e.REALARRAY)
                {
                    string cn = v.ComputeColumnName(-1);

                    addCell(cn, v, v.SumoSymbol, v.FullName, -1);
                }
                else
                {
                    // A real array gets one column per element, using the array's current size in
                    // its first dimension. Example: size 3 adds columns for indices 0, 1 and 2,
                    // each titled by ComputeColumnName.
                    for (int i = 0; i < v.ReferredVariable.GetCurrentSize(0); i++)
                    {
                        string cn = v.ComputeColumnName(i);

                        addCell(cn, v, v.SumoSymbol, v.FullName, i);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a new unit to table chart.
        /// </summary>
        /// <param name="unit">Unit in question or null</param>
        /// <param name="con">Connector in question or null</param>
        /// <returns>True if successful</returns>
        public bool AddUnit(ProcUnit unit, Connector con)
        {

            // Builds a placeholder variable whose namespace points at the unit or connector. Its
            // only use is to name the new column and to give it a reference, which
            // RegisterListeners uses as the column's namespace.
            lock (_modifyLock)
            {
                VariableItem v = null;

                // Without a connector the placeholder is named after the unit.
                if (con == null)
                {
                    v = VariableItem.Create(null, unit.Parent, HumanToAsciiConversion.SumoName(unit) + "__dummyvariable", null, 0);
                }
                else if (unit == null)
                {
                    // With only a connector, the connector's owner becomes the unit whose parent
                    // is used, and the placeholder is named after the connector.
                    unit = con.Owner;

                    v = VariableItem.Create(null, unit.Parent, HumanToAsciiConversion.SumoName(con) + "__" + "dummy", null, 0);
                }
                else
                {
                    // With both, the connector is also passed on as the variable's context, which
                    // ObjectXML saves as contextunit and contextcon.
                    v = VariableItem.Create(null, unit.Parent, HumanToAsciiConversion.SumoName(con) + "__" + "dummy", null, 0, con);
                }

                // Returns true also when a column with that title already existed, since AddColumn
                // then returns the existing column.
                return AddColumn(v.ComputeColumnName(-1), v, -1) != null;

            }
        }

        /// <summary>
        /// Places a column by its own ColumnIndex. An index at or past the end appends it, for
        /// example index 7 in a list of 4. No cells are created for existing rows here, unlike the
        /// other AddColumn overload.
        /// </summary>
        public void AddColumn(ColumnDescriptor column)
        {
            lock (_modifyLock)
            {
                // Example: with 4 columns, index 2 inserts before the third column and shifts the
                // rest right, while index 4 or more appends.
                if (stv.Columns.Count <= column.ColumnIndex)
                {
                    stv.Columns.Add(column);
                }
                else
                {
                    stv.Columns.Insert(column.ColumnIndex, column);
                }
            }
        }

        /// <summary>
        /// Adds a new column or returns a reference to the existing one.
        /// </summary>
        /// <param name="columnName">Column name</param>
        /// <param name="reference">Variable to associate with the column</param>
        /// <returns>A reference to the existing column or a newly created one</returns>
        public ColumnDescriptor AddColumn(string columnName, VariableItem reference, int arrayindex)
        {
            // Titles act as keys. A new column gets the next position and an empty cell in every
            // row; a title already present returns the existing column unchanged, even if
            // reference or array index differ.
            lock (_modifyLock)
            {
                var t = columnName;

                // Locks taken by C# lock are re-entrant on the same thread, so this lookup and the
                // calls from addCell and FromXML, which already hold _modifyLock, do not block.
                if (!ContainsColumn(t))
                {
                    ColumnDescriptor cd = new ColumnDescriptor(t, reference, stv.Columns.Count, arrayindex);

                    stv.Columns.Add(cd);

                    // Every row's cell dictionary is keyed by descriptor, so each row needs an
                    // entry for the new column before the chart or ObjectXML indexes it.
                    foreach (OutputRow row in stv.DataSource)
                    {
                        row.Cells[cd] = new OutputCell();
                    }

                    return cd;
                }
                else
                {
                    // Returns the first column with this title.
                    foreach (ColumnDescriptor cd in stv.Columns)
                    {
                        if (cd.Title == t)
                        {
                            return cd;
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Creates a row with a measured value
        /// </summary>
        /// <param name="symbol">Variable symbol to use</param>
        /// <param name="unit">Unit to use</param>
        /// <returns>The new row</returns>
        public OutputRow CreateMeasuredRow(string symbol, string unit)
        {
            // Builds a row with no variable, shown under the given name, whose current and native
            // units are both the given unit. It gets an empty cell for every column. The caller
            // adds it to the table, as FromXML does.
            lock (_modifyLock)
            {
                OutputRow row = new OutputRow();

                row.CurrentUnit = unit;
                row.NativeUnit = unit;
                row.FormattedName = symbol;

                foreach (ColumnDescriptor cd in stv.Columns)
                {
                    row.Cells[cd] = new OutputCell();
                }

                return row;
            }
        }

        /// <summary>
        /// Creates a row with a given variable
        /// </summary>
        /// <param name="var">Variable to use</param>
        /// <returns>The new row</returns>
        private OutputRow CreateRow(VariableItem var)
        {
            lock (_modifyLock)
            {
                // Starts a variable row with the "!!SystemDefault!!" display unit and the native
                // unit "?". RegisterListeners treats "?" as a unit still to be read from the
                // engine.
                OutputRow row = new OutputRow(var);

                // "!!SystemDefault!!" is also the value cb_unit_SelectedIndexChanged uses for the
                // first drop-down entry, so both paths mean the same choice.
                row.CurrentUnit = "!!SystemDefault!!";
                row.NativeUnit = "?";

                foreach (ColumnDescriptor cd in stv.Columns)
                {
                    row.Cells[cd] = new OutputCell();
                }

                return row;
            }
        }

        /// <summary>
        /// Adds a new cell, column and row if necessary
        /// </summary>
        private void addCell(string columnName, VariableItem reference, string rowName, string fullname, int arrayindex)
        {
            // Ensures the column exists, then adds a row for the variable unless a row with that
            // SumoSymbol is already present. Adding one array variable with three elements
            // therefore gives three columns but only one row.
            lock (_modifyLock)
            {
                // The column comes first so that CreateRow below gives the new row a cell for it.
                AddColumn(columnName, reference, arrayindex);

                if (!ContainsRow(rowName))
                {
                    OutputRow or = CreateRow(reference);


                    // The native unit is looked up by the variable's full name in the SumoSymbol
                    // index. When the name is not there, the row gets a text in place of a unit.
                    if (_engine.Core.VariablesBySumoSymbols.ContainsKey(fullname))
                    {
                        or.NativeUnit = _engine.Core.VariablesBySumoSymbols[fullname].Unit;
                    }
                    else
                    {
                        or.NativeUnit = "bad thing: variable not found in engine";
                    }

                    stv.DataSource.Add(or);
                }
            }
        }

        /// <summary>
        /// Column index -1 stands for the name column and any index at or past Columns.Count for
        /// the unit column. Both widths are kept as overrides on the chart, and data columns keep
        /// their own width.
        /// </summary>
        public float GetColumnWidth(int colix)
        {
            if (colix < 0) return this.Chart.NameWidthOverride;
            if (colix >= Chart.Columns.Count) return this.Chart.UnitWidthOverride;
            return Chart.Columns[colix].ColumnWidth;
        }

        /// <summary>
        /// Returns the width that fits the widest cell text of the column, at least the column's
        /// minimum. A wider title is allowed only within a limit. Returns 0 for the name and unit
        /// columns, which are not autosized here.
        /// </summary>
        public float GetColumnAutosizeWidth(Graphics gr /* for measuring string*/, int colix)
        {
            if (colix < 0) return 0;
            if (colix >= Chart.Columns.Count) return 0;

            ColumnDescriptor c = this.Columns[colix];

            float maxw = 0;

            // Measures each row's text as it is displayed, through the row's formatter and the
            // master unit converter, so the width matches the shown unit and decimals.
            foreach (OutputRow row in this.Rows)
            {
                SizeF s = gr.MeasureString(c.GetStringValue(row, row.Formatter, UnitConverter.MasterInstance), this.Chart.Font);

                if (s.Width > maxw)
                    maxw = s.Width;
            }

            // Raises the width to the column's minimum when all cells are narrow or the table has
            // no rows.
            if (maxw < c.AutoSizeColumnMinWidth)
                maxw = c.AutoSizeColumnMinWidth;

            //now check if the title is larger for quite a bit

            SizeF s1 = gr.MeasureString(c.Title, this.Chart.Font);

            // The title widens the column only when it is less than 1.5 times the cell width or
            // less than 1.5 times the current width. Example: cells 40 and current width 60: a 55
            // title gives 55, and an 80 title also gives 80 because 80 is less than 90. A 100
            // title is ignored and 40 stays.
            if (s1.Width > maxw)
            {
                // Past that limit the cell width alone is used, so a long title does not make the
                // column much wider than its data.
                if (s1.Width < maxw * 1.5 || s1.Width < this.GetColumnWidth(colix) * 1.5)
                    maxw = s1.Width;
            }

            return maxw;
        }

        /// <summary>
        /// Same index convention as GetColumnWidth: the name column starts at 0 and the unit column
        /// at UnitColumnXStart.
        /// </summary>
        public float GetColumnStartX(int colix)
        {
            if (colix < 0) return 0;
            if (colix >= Chart.Columns.Count) return this.Chart.UnitColumnXStart;
            return Chart.Columns[colix].StartX;
        }

        /// <summary>
        /// Writes a width with the same index convention, so the name and unit columns are resized
        /// through the chart's overrides. ColumnResizeCommand receives an index in this form.
        /// </summary>
        public void SetColumnWidth(int colix, float value)
        {
            if (colix < 0)
            {
                this.Chart.NameWidthOverride = value;
                return;
            }
            if (colix >= Chart.Columns.Count)
            {
                this.Chart.UnitWidthOverride = value;
                return;
            }

            Chart.Columns[colix].ColumnWidth = value;
        }

        /// <summary>
        /// Runs through all columns and adds their respective variables to the listening list.
        /// </summary>
        public void RegisterListeners()
        {
            // Rebuilds the pool from scratch on every call, so removed rows or columns stop
            // getting listeners. Listeners are only active after the RegisterListeners call on the
            // pool at the end.
            _listeners.Clear();

            foreach (ColumnDescriptor col in stv.Columns)
            {
                if (col.Reference != null)
                {
                    string ns = col.Reference.NameSpace;

                    foreach (OutputRow var in stv.DataSource)
                    {
                        bool isArray = false;

                        if (var.Variable != null)
                        {
                            // A cell's engine variable is the column reference's namespace
                            // followed by the row's SumoSymbol, looked up first in the SumoSymbol
                            // index and then used through its full name.
                            string cs = ns + var.Variable.SumoSymbol;

                            if (_engine.Core.VariablesBySumoSymbols.ContainsKey(cs))
                            {
                                Variable v = _engine.Core.VariablesBySumoSymbols[cs];

                                cs = v.FullName;
                                isArray = v.Type == CType_e.REALARRAY;

                                // The native unit is read again when asked by
                                // Engine_SystemStateLoaded or when either unit is still "?". A
                                // display unit that cannot be converted from the new native unit
                                // goes back to the system default.
                                if (_getunits || var.NativeUnit == "?" || var.CurrentUnit == "?")
                                {
                                    if (_engine.Core.Variables.ContainsKey(cs))
                                    {
                                        var.NativeUnit = _engine.Core.Variables[cs].Unit;
                                        if (!UnitConverter.MasterInstance.CanConvert(var.NativeUnit, var.CurrentUnit))
                                        {
                                            var.CurrentUnit = "!!SystemDefault!!";
                                        }
                                    }
                                }

                                // The cell takes the engine variable's type. ObjectXML uses it to
                                // decide how to write the value.
                                var.Cells[col].Type = v.Type;

                                // An array is bound per element: the listener key gets the index
                                // in parentheses, for example "(2)" for array index 2, but only
                                // when the index is below the first-dimension size. Index 7 of a
                                // size-5 array is not bound.
                                if (col.ArrayIndex >= 0 && isArray && col.ArrayIndex < v.Sizes[0])
                                {
                                    cs = cs + "(" + col.ArrayIndex + ")";

                                    _listeners.AddListener(cs, new TableChartVariableListener(this, var, col));
                                }
                                else if (!isArray && col.ArrayIndex < 0)
                                {
                                    // A scalar is bound only to a column whose array index is -1,
                                    // so a scalar row under an array-element column gets no
                                    // listener.
                                    _listeners.AddListener(cs, new TableChartVariableListener(this, var, col));
                                }
                                else
                                {
                                    // NumOfTypes marks a cell with no value source. ObjectXML then
                                    // writes no value for it.
                                    var.Cells[col].Type = CType_e.NumOfTypes;
                                }
                            }
                            else
                            {
                                var.Cells[col].Type = CType_e.NumOfTypes;
                            }
                        }
                    }
                }
            }

            // Registers the whole pool at once after the loops.
            _listeners.RegisterListeners();
        }

        /// <summary>
        /// Unlistens all the variables.
        /// </summary>
        public void UnregisterListeners()
        {

            // Removes all listeners in the pool from the engine. The pool itself is not cleared
            // here; the next RegisterListeners call clears it.
            _listeners.UnregisterListeners();

        }

        /// <summary>
        /// Exports chart's current state.
        /// </summary>
        /// <param name="sbuilder">Where to output</param>
        /// <param name="tab">Initial tabulation</param>
        public void ObjectXML(Sumo.Support.DataManipulation.IStringBuilder sbuilder, string tab)
        {
            // Writes one column element per column in display order, then one row element per row
            // with a cell element for each column. FromXML reads this structure back.
            sbuilder.Append(tab + "<table>\n");

            foreach (ColumnDescriptor cd in stv.Columns)
            {
                sbuilder.Append(tab + "  <column");

                ProjectXmlHelper.AddXmlParam(sbuilder, "name", cd.Title);
                // A column without a reference is written as "(null)", which FromXML reads as no
                // reference.
                ProjectXmlHelper.AddXmlParam(sbuilder, "reference", cd.Reference == null ? "(null)" : cd.Reference.FullName);
                ProjectXmlHelper.AddXmlParam(sbuilder, "arrayindex", cd.ArrayIndex.ToString());

                // When the reference's context is a connector, the owning unit's identifier and
                // the connector name are saved, so FromXML can attach the connector again.
                if (cd.Reference != null)
                {
                    Connector con = cd.Reference.Context as Connector;

                    if (con != null)
                    {
                        ProjectXmlHelper.AddXmlParam(sbuilder, "contextunit", con.Owner.Identifier.ToString());
                        ProjectXmlHelper.AddXmlParam(sbuilder, "contextcon", con.OriginalName);
                    }
                }

                sbuilder.Append("/>\n");
            }

            foreach (OutputRow or in stv.DataSource)
            {
                sbuilder.Append(tab + "  <row");

                // Measured rows have no variable and are saved under their formatted name with
                // symbol "(null)". FromXML uses that symbol to tell them apart from variable rows.
                ProjectXmlHelper.AddXmlParam(sbuilder, "name", or.Variable == null ? or.FormattedName : or.Variable.SumoSymbol);
                ProjectXmlHelper.AddXmlParam(sbuilder, "symbol", or.Variable == null ? "(null)" : or.Variable.Symbol);
                ProjectXmlHelper.AddXmlParam(sbuilder, "sumosymbol", or.Variable == null ? "(null)" : or.Variable.SumoSymbol);
                ProjectXmlHelper.AddXmlParam(sbuilder, "currentunit", or.CurrentUnit);

                sbuilder.Append(">\n");

                foreach (ColumnDescriptor cd in stv.Columns)
                {
                    ProjectXmlHelper.StartXmlTag(sbuilder, "cell");
                    ProjectXmlHelper.AddXmlParam(sbuilder, "column", cd.Title);

                    // Text cells save their string, and other typed cells save their number
                    // through SumoConverter. Cells of type NumOfTypes get no value attribute, and
                    // FromXML then sets them to NaN and string type.
                    if (or.Cells[cd].Type == CType_e.STRING)
                    {
                        ProjectXmlHelper.AddXmlParam(sbuilder, "value", or.Cells[cd].StringValue);
                    }
                    else if (or.Cells[cd].Type != CType_e.NumOfTypes)
                    {
                        ProjectXmlHelper.AddXmlParam(sbuilder, "value", SumoConverter.ToString(or.Cells[cd].Value));
                    }

                    sbuilder.Append("/>\n");
                }

                sbuilder.Append("</row>");
            }

            sbuilder.Append(tab + "</table>\n");
        }

        /// <summary>
        /// Imports the chart's state.
        /// </summary>
        /// <param name="node">Node with the state</param>
        /// <param name="table">TableChart controlling this object</param>
        public void FromXML(XmlNode node, WorkingTable table)
        {
            // Rebuilds columns and rows from saved XML under the shared lock. New columns and rows
            // are added to the lists already present and not put in their place. Columns are
            // collected, then put into their saved order at the end, and RefreshColumns runs after
            // the lock is released.
            lock (_modifyLock)
            {

                int index = 0;

                // Collects loaded columns by their read order, numbered from 1. The final list is
                // built from this map.
                Dictionary<int, ColumnDescriptor> ncols = new Dictionary<int, ColumnDescriptor>();

                foreach (XmlNode child in node.ChildNodes)
                {
                    // Any child without a name attribute is skipped, for columns and rows alike.
                    if (child.Attributes["name"] == null) continue;

                    switch (child.Name)
                    {
                        case "column":

                            if (child.Attributes["name"] == null) continue;
                            try
                            {
                                VariableItem var = null;

                                // A saved reference is turned back into a variable. If it cannot
                                // be resolved, a warning names the table and the column, and the
                                // column is not added.
                                if (ProjectXmlHelper.ReadParamString(child, "reference", "(null)") != "(null)")
                                {
                                    var = VariableItem.Create(null, table, child.Attributes["reference"].Value, null, 0);

                                    if (var.Type == VariableType.Undefined)
                                    {
                                        table.Project.ErrorManager.AddError(BasicErrorTypes.Warning,
                                                                            LanguageSupport.Instance().Translate("@PROJECTISSUES_TABLECOLUMNMISSING",
                                                                                node.ParentNode.Attributes["name"] == null ? "(null)" : node.ParentNode.Attributes["name"].Value, child.Attributes["name"].Value),
                                                                            LanguageSupport.Instance().Translate("@PROJECTISSUES_TABLECOLUMNMISSING_SUGGESTION"));
                                        continue;
                                    }

                                    // Attaches the saved connector context only when the unit
                                    // identifier is present in the table's units and that unit has
                                    // the connector. Otherwise the column keeps its reference
                                    // without context.
                                    int unitnum = ProjectXmlHelper.ReadParamInt(child, "contextunit", -1);

                                    string connum = ProjectXmlHelper.ReadParamString(child, "contextcon", "");

                                    if (unitnum >= 0 && table.Units.ContainsKey(unitnum))
                                    {
                                        Connector con = table.Units[unitnum].GetConnector(connum);

                                        if (con != null)
                                        {
                                            var.Context = con;
                                        }
                                    }
                                }

                                string name = child.Attributes["name"].Value;
                                // A column without an arrayindex attribute, or with a value that
                                // is not a number, throws, and the catch skips that column.
                                int arri = Convert.ToInt32(child.Attributes["arrayindex"].Value);

                                // Returns the existing column when the title is already present,
                                // so a duplicate title in the XML only moves that column to the
                                // later position.
                                ColumnDescriptor cd = AddColumn(name, var, arri);
                                // Numbers loaded columns 1, 2, 3 in file order and stores them
                                // under that number. A title that appears twice leaves an entry
                                // for each number, both pointing to the same column.
                                cd.ColumnIndex = ++index;
                                ncols[cd.ColumnIndex] = cd;
                            }
                            catch (Exception e)
                            {
                                continue;

                            }

                            break;

                        //------------------PROCESSING OF ROWS--------------------
                        case "row":

                            // Every row needs name, currentunit and symbol attributes. Reading one
                            // that is not there throws, and nothing here catches it.
                            string rname = child.Attributes["name"].Value.ToString(), ident = child.Attributes["currentunit"].Value.ToString(), sym = child.Attributes["symbol"].Value;
                            OutputRow row = null;

                            // Symbol "(null)" marks a measured row, which comes back with its
                            // saved unit as both native and display unit. Its saved cell values
                            // are not read back.
                            if (sym == "(null)")
                            {
                                row = CreateMeasuredRow(rname, ident);

                                stv.DataSource.Add(row);

                                break;
                            }

                            // A symbol saved with the "Sumo__Plant__" prefix is reduced to its
                            // plain symbol first, so the prefix is not added twice below.
                            if (sym.StartsWith("Sumo__Plant__"))
                            {
                                var vi = VariableItem.Create(null, table, sym, null, 0);

                                if (vi != null)
                                {
                                    sym = vi.Symbol;
                                }
                            }

                            // Older data without a sumosymbol attribute falls back to the plain
                            // symbol.
                            string usym = ProjectXmlHelper.ReadParamString(child, "sumosymbol", sym);

                            // The row's variable is built from the plant namespace plus the
                            // symbol, with the saved row name passed in.
                            VariableItem v = VariableItem.Create(null, table, "Sumo__Plant__" + sym, rname, 0);

                            if (v != null)
                            {
                                v.SumoSymbol = usym;
                                // Replaces the trailing symbol in the full name with the
                                // SumoSymbol. Example: full name "A__b" with symbol "b" and
                                // SumoSymbol "c" gives "A__c".
                                v.FullNameWithSumoSymbol = v.FullName.Substring(0, v.FullName.Length - v.Symbol.Length) + v.SumoSymbol;

                                row = CreateRow(v);

                                // The native unit is set to "?" so the next RegisterListeners
                                // reads it from the engine. The saved display unit is kept.
                                row.NativeUnit = "?";
                                row.CurrentUnit = ident;

                                stv.DataSource.Add(row);
                            }
                            else
                            {
                                table.Project.ErrorManager.AddError(BasicErrorTypes.Error, LanguageSupport.Instance().Translate("@ERROR_TABLE_LOAD_VARIABLEPARSING", child.Attributes["symbol"].Value == null ? "(null)" : child.Attributes["symbol"].Value), LanguageSupport.Instance().Translate("@ERROR_TABLE_LOAD_VARIABLEPARSING_SUGGESTION"));
                            }

                            if (row != null)
                            {
                                // Copies saved cell values into the row by matching column titles.
                                // Cells for columns that were not loaded have no key in the row
                                // and are passed over.
                                foreach (XmlNode cnode in child.ChildNodes)
                                {
                                    if (cnode.Name == "cell")
                                    {
                                        string colname = ProjectXmlHelper.ReadParamString(cnode, "column", "");
                                        // The same attribute is read twice: as a number, with NaN
                                        // when it is absent or not numeric, and as text.
                                        double val = ProjectXmlHelper.ReadParamDouble(cnode, "value", double.NaN);
                                        string sval = ProjectXmlHelper.ReadParamString(cnode, "value", "");

                                        foreach (ColumnDescriptor cd in row.Cells.Keys)
                                        {
                                            if (cd.Title == colname)
                                            {
                                                row.Cells[cd].Value = val;
                                                row.Cells[cd].StringValue = sval;
                                                // A value that is not a number makes the cell a text
                                                // cell, and any number makes it a real cell.
                                                row.Cells[cd].Type = double.IsNaN(val) ? CType_e.STRING : CType_e.REAL;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            break;
                    }
                }

                // Replaces the columns with the loaded ones in saved order. Columns already
                // present before loading that were not in the XML are dropped here.
                stv.Columns.Clear();

                // j counts possible keys from 0 upward and i counts columns found. Keys start at
                // 1, so j = 0 is skipped and the loop ends once every stored entry has been added.
                for (int i = 0, j = 0; i < ncols.Count; j++)
                {
                    if (ncols.ContainsKey(j))
                    {
                        stv.Columns.Add(ncols[j]);

                        i++;
                    }
                }
            }
            RefreshColumns();
        }

        /// <summary>
        /// Resize
        /// </summary>
        private void TableContainer_ClientSizeChanged(object sender, EventArgs e)
        {
            // Handles a size change raised before the chart exists.
            if (stv != null)

                RefreshColumns();
        }

        /// <summary>
        /// Removing a row
        /// </summary>
        private void mi_delrow_Click(object sender, EventArgs e)
        {
            // Deletes the row that was right-clicked in the name column. This does not go through
            // the undo manager.
            stv.DataSource.RemoveAt(_rowindex);

            RefreshColumns();
        }

        /// <summary>
        /// Remove a column
        /// </summary>
        private void mi_delcol_Click(object sender, EventArgs e)
        {
            // Deletes the column from the right-clicked header. The rows keep their cell for it,
            // but the cell is no longer drawn or saved.
            stv.Columns.RemoveAt(_colindex);

            RefreshColumns();
        }

        /// <summary>
        /// Horizontal and vertical scrollbar scroll handlers.
        /// </summary>
        private void hscroll_Scroll(object sender, EventArgs e)
        {
            // The scroll-bar value becomes the chart's pixel offset. The timer and Reselect also
            // write both and rely on this.
            stv.HorizontalOffset = (int)hscroll.Value;

            RefreshData();
        }

        /// <summary>
        /// Horizontal and vertical scrollbar scroll handlers.
        /// </summary>
        private void vscroll_Scroll(object sender, EventArgs e)
        {
            stv.VerticalOffset = (int)vscroll.Value;

            RefreshData();
        }

        /// <summary>
        /// Paint helper for ColumnDrag status
        /// </summary>
        private void Paint_ColumnDrag(PaintEventArgs e)
        {
            // Draws the column-drag guides: two lines at the dragged block's edges, which follow
            // the pointer because _dragFirst and _dragLast are relative to it, and a double line
            // six pixels apart at the drop position _dragMid.
            _pn.Color = stv.ForeColor;
            _pn.Width = 3;

            e.Graphics.DrawLine(_pn, _mpos.X + _dragFirst, 0, _mpos.X + _dragFirst, Height);
            e.Graphics.DrawLine(_pn, _mpos.X + _dragLast, 0, _mpos.X + _dragLast, Height);

            e.Graphics.DrawLine(_pn, _dragMid - 3, 0, _dragMid - 3, Height);
            e.Graphics.DrawLine(_pn, _dragMid + 3, 0, _dragMid + 3, Height);

            _pn.Width = 1;
        }

        /// <summary>
        /// Draws one thick vertical line where the dragged column border will end up.
        /// </summary>
        private void Paint_ColumnLineDrag(PaintEventArgs e)
        {
            _pn.Color = stv.ForeColor;
            _pn.Width = 3;

            e.Graphics.DrawLine(_pn, _dragMid, 0, _dragMid, Height);

            _pn.Width = 1;
        }

        /// <summary>
        /// Draws one thick horizontal line where the header row's bottom edge will end up.
        /// </summary>
        private void Paint_HeaderRowLineDrag(PaintEventArgs e)
        {
            _pn.Color = stv.ForeColor;
            _pn.Width = 3;

            e.Graphics.DrawLine(_pn, 0, _dragMid, Width, _dragMid);

            _pn.Width = 1;
        }

        /// <summary>
        /// Row-drag version of Paint_ColumnDrag, with the same relative offsets on the Y axis.
        /// </summary>
        private void Paint_RowDrag(PaintEventArgs e)
        {
            _pn.Color = stv.ForeColor;
            _pn.Width = 3;

            e.Graphics.DrawLine(_pn, 0, _mpos.Y + _dragFirst, Width, _mpos.Y + _dragFirst);
            e.Graphics.DrawLine(_pn, 0, _mpos.Y + _dragLast, Width, _mpos.Y + _dragLast);

            e.Graphics.DrawLine(_pn, 0, _dragMid - 3, Width, _dragMid - 3);
            e.Graphics.DrawLine(_pn, 0, _dragMid + 3, Width, _dragMid + 3);

            _pn.Width = 1;
        }

        /// <summary>
        /// Paint handler
        /// </summary>
        private void TableContainer_Paint(object sender, PaintEventArgs e)
        {
            // The decimals control is hidden during any drag or selection so it does not cover the
            // guide lines.
            if (_state != TableState.None)
            {
                dc_decimals.Visible = false;
            }

            // The chart paints first. The strips behind the scroll bars and the drag guides are
            // drawn over it.
            stv.Paint(e.Graphics);

            // The horizontal bar is placed between the name and unit columns, and the strip behind
            // it is filled with the chart's background.
            if (hscroll.Visible)
            {
                hscroll.Left = (int)stv.CalculatedNameWidth;
                hscroll.Width = (int)(stv.UnitColumnXStart - stv.CalculatedNameWidth);
                _br.Color = stv.BackColor;
                e.Graphics.FillRectangle(_br, 0, hscroll.Top, Width, hscroll.Height);
            }

            // The vertical bar starts below the header row, and the area to the right of the chart
            // is filled with the background.
            if (vscroll.Visible)
            {
                vscroll.Top = (int)stv.ItemHeight;
                vscroll.Height = (int)(stv.Height - stv.ItemHeight);

                _br.Color = stv.BackColor;
                e.Graphics.FillRectangle(_br, stv.Width, 0, hscroll.Width, Height);
            }

            // Guides follow the interaction state. Selection states draw nothing extra, because
            // the chart draws its own selection.
            switch (_state)
            {
                case TableState.ColumnDrag:
                    Paint_ColumnDrag(e);
                    break;

                case TableState.NameColumnLineDrag:
                case TableState.UnitColumnLineDrag:
                case TableState.ColumnLineDrag:
                    Paint_ColumnLineDrag(e);
                    break;

                case TableState.RowDrag:
                    Paint_RowDrag(e);
                    break;
                case TableState.HeaderRowLineDrag:
                    Paint_HeaderRowLineDrag(e);
                    break;
            }
        }

        #region mouse events

        /// <summary>
        /// MouseClick
        /// </summary>
        private void TableContainer_MouseClick(object sender, MouseEventArgs e)
        {
            // A right click opens the menu for what is under it and stores the index the menu
            // handlers will use: a column for the header menu, a row for the name-column menu, and
            // both for the cell menu.
            if (e.Button == MouseButtons.Right)
            {
                TableChartHitTestResult hittest = stv.HitTest(e.Location);

                switch (hittest.Type)
                {
                    case TableChartHitEnum.ColumnHeader:
                        _colindex = hittest.ColumnIndex;
                        cm_column.Show(Cursor.Position);
                        break;
                    case TableChartHitEnum.NameColumn:
                        _rowindex = hittest.RowIndex;
                        cm_row.Show(Cursor.Position);
                        break;
                    case TableChartHitEnum.UnitColumn:
                    case TableChartHitEnum.Cell:
                        _colindex = hittest.ColumnIndex;
                        _rowindex = hittest.RowIndex;

                        cm_cell.Show(Cursor.Position);
                        break;
                }
            }
        }

        /// <summary>
        /// MsDown on column header
        /// </summary>
        private void MsDown_ColumnHeader(TableChartHitTestResult hittest, MouseEventArgs e)
        {

            // When the clicked column is already inside a whole-column selection, the selection is
            // kept so that several columns can be dragged together. Otherwise only the clicked
            // column is selected, from the header row down through all rows.
            bool keepSel = false;
            // Header row -1 with height Count + 1 is the form of a whole-column selection, as
            // built by the else branch.
            if (hittest.ColumnIndex >= stv.Selection.Left &&
                hittest.ColumnIndex < stv.Selection.Right &&
                stv.Selection.Top == -1 &&
                stv.Selection.Height == stv.DataSource.Count+1)
            {
                keepSel = true;
            }
            else
            {
                // Starts at row -1, so the header row is part of the selection.
                stv.Selection = new Rectangle(hittest.ColumnIndex, -1, 1, stv.DataSource.Count + 1);
            }
            // The clicked column is both anchor and moving end, and the moving row is the header.
            _lastcolindex = _colindex = hittest.ColumnIndex;
            _lastrowindex = -1;

            // The top third of the header, the name and unit headers, and any button other than
            // left start selecting columns. The rest of the header starts a column drag.
            if (e.Y < (stv.ItemHeight / 3) ||
                hittest.Type != TableChartHitEnum.ColumnHeader ||
                e.Button != MouseButtons.Left)
            {
                _state = TableState.ColumnHeaderSelect;
            }
            else
            {
                // A kept selection is clamped to data columns, leaving out the name and unit
                // columns. If no data column is left, the method returns before setting the state
                // or Redraw.
                if (keepSel)
                {
                    var l = stv.Selection.Left;
                    var r = stv.Selection.Right;
                    if (l < 0) l = 0;
                    if (r > stv.Columns.Count) r = stv.Columns.Count;
                    if (r - l < 1) return;
                    stv.Selection = new Rectangle(l, -1, r - l, stv.DataSource.Count);
                }

                _state = TableState.ColumnDrag;

                // The outer edges of the selected block are stored relative to the pointer's X, so
                // Paint_ColumnDrag can draw them moving with the pointer.
                _dragFirst = stv.Columns[stv.Selection.Left].StartX;
                _dragLast = stv.Columns[stv.Selection.Right - 1].EndX;

                // Example: block from 100 to 250 with the press at X 120 gives -20 and 130.
                _dragFirst -= e.X;
                _dragLast -= e.X;

                _dragMid = _dragFirst;

                _dragIndex = stv.Selection.Left;
            }

            Redraw = true;
        }

        /// <summary>
        /// MsDown on column line
        /// </summary>
        private void MsDown_ColumnLine(TableChartHitTestResult hittest, MouseEventArgs e)
        {
            // Starts resizing the column whose right border was hit, or the name or unit column.
            // _dragMid starts at that border's current X.
            _colindex = hittest.ColumnIndex;

            // -2 matches neither the name column (-1) nor any data column.
            _lastcolindex = -2;
            _lastrowindex = -1;
            // A border index of -1 belongs to the name column and one at Columns.Count or more to
            // the unit column. Each gets its own state, so MsMove_ColumnLineDrag knows where that
            // column starts.
            if (hittest.ColumnIndex < 0)
            {
                _dragMid = stv.NameWidth;

                _state = TableState.NameColumnLineDrag;
            }
            else if (hittest.ColumnIndex >= Columns.Count)
            {
                _dragMid = stv.UnitColumnXEnd;

                _state = TableState.UnitColumnLineDrag;
            }
            else
            {
                _dragMid = Columns[_colindex].EndX;

                _state = TableState.ColumnLineDrag;
            }
            Redraw = true;
        }

        /// <summary>
        /// Starts resizing the header row's height from its current title height.
        /// </summary>
        private void MsDown_HeaderRowLine(TableChartHitTestResult hittest, MouseEventArgs e)
        {
            _colindex = hittest.ColumnIndex;
            _rowindex = hittest.RowIndex;

            _lastcolindex = -2;
            _lastrowindex = -1;

            _dragMid = stv.TitleHeight;

            _state = TableState.HeaderRowLineDrag;
            Redraw = true;
        }
        /// <summary>
        /// MsDown on cell
        /// </summary>
        private void MsDown_Cell(TableChartHitTestResult hittest, MouseEventArgs e)
        {

            // A right click inside the current selection keeps it, so the cell context menu acts
            // on the whole selection.
            if (e.Button == MouseButtons.Right)
            {
                if (hittest.RowIndex >= stv.Selection.Top && hittest.RowIndex < stv.Selection.Bottom &&
                    hittest.ColumnIndex >= stv.Selection.Left && hittest.ColumnIndex < stv.Selection.Right)
                {

                    return;
                }
            }

            // One cell becomes anchor, moving end and the whole selection.
            _lastcolindex = _colindex = hittest.ColumnIndex;
            _lastrowindex = _rowindex = hittest.RowIndex;

            // Cell selections start as a one-by-one rectangle at the clicked column and row.
            stv.Selection = new Rectangle(_colindex, _rowindex, 1, 1);

            _state = TableState.CellSelect;

            Redraw = true;
        }

        /// <summary>
        /// MsDown on name column
        /// </summary>
        private void MsDown_NameColumn(TableChartHitTestResult hittest, MouseEventArgs e)
        {
            // Any row-header click outside the current whole-row selection, or when the selection
            // does not span all columns, selects just that row. The rectangle starts at column -1
            // with width Count + 2, so it covers the name column, all data columns and the unit
            // column.
            if (hittest.RowIndex < stv.Selection.Top ||
                hittest.RowIndex >= stv.Selection.Bottom ||
                stv.Selection.Left != -1 ||
                stv.Selection.Width != Columns.Count + 2)
            {
                // Example: with 4 data columns, the rectangle runs from column -1 over 6 columns
                // to column 4, the unit column.
                stv.Selection = new Rectangle(-1, hittest.RowIndex, stv.Columns.Count + 2, 1);
            }
            _lastrowindex = _rowindex = hittest.RowIndex;
            _lastcolindex = -1;
            _state = TableState.RowHeaderSelect;

            Redraw = true;
        }

        /// <summary>
        /// MouseDown
        /// </summary>
        private void TableContainer_MouseDown(object sender, MouseEventArgs e)
        {
            // The hit type picks both the MouseDown handler and the state the next mouse moves
            // will use. Anything not handled below resets the state.
            TableChartHitTestResult hittest = stv.HitTest(e.Location);

            switch (hittest.Type)
            {
                default:
                    _state = TableState.None;

                    break;

                case TableChartHitEnum.ColumnHeader:
                case TableChartHitEnum.NameHeader:
                case TableChartHitEnum.UnitHeader:

                    MsDown_ColumnHeader(hittest, e);

                    break;

                case TableChartHitEnum.ColumnLine:

                    MsDown_ColumnLine(hittest, e);

                    break;
                case TableChartHitEnum.HeaderRowLine:

                    MsDown_HeaderRowLine(hittest, e);

                    break;

                case TableChartHitEnum.UnitColumn:
                case TableChartHitEnum.Cell:

                    MsDown_Cell(hittest, e);

                    break;

                case TableChartHitEnum.NameColumn:

                    MsDown_NameColumn(hittest, e);

                    break;
            }

            // Repaints once if any handler asked for it.
            PleaseRefresh();
        }

        /// <summary>
        /// MsMove on column header select
        /// </summary>
        private void MsMove_ColumnHeaderSelect(MouseEventArgs e)
        {
            // Extends a column selection from the anchor column to the column under the pointer,
            // in either direction, and always keeps it as whole columns with the header.
            TableChartHitTestResult hittest = stv.HitTest(e.Location);

            switch (hittest.Type)
            {
                case TableChartHitEnum.ColumnHeader:
                case TableChartHitEnum.NameHeader:
                case TableChartHitEnum.UnitHeader:

                    Redraw = true;

                    // Nothing changes while the pointer stays over the same column, so Redraw is
                    // dropped again.
                    if (hittest.ColumnIndex == _lastcolindex)
                    {
                        Redraw = false;
                        break;
                    }

                    _lastcolindex = hittest.ColumnIndex;

                    // Example: anchor 3 and pointer over column 1 select columns 1 to 3 (left 1,
                    // width 3). Pointer over column 5 selects 3 to 5.
                    if (hittest.ColumnIndex < _colindex)
                    {
                        stv.Selection = new Rectangle(hittest.ColumnIndex, -1,
                                                      _colindex - hittest.ColumnIndex + 1,
                                                      stv.DataSource.Count + 1);
                    }
                    else
                    {
                        stv.Selection = new Rectangle(_colindex, -1,
                                                          hittest.ColumnIndex - _colindex + 1,
                                                          stv.DataSource.Count + 1);
                    }

                    break;

                // Moving down into the body turns the column selection into a cell selection that
                // still starts at the header. Its height RowIndex + 2 reaches the hovered row, for
                // example height 5 for row 3 covers rows -1 to 3.
                case TableChartHitEnum.NameColumn:
                case TableChartHitEnum.UnitColumn:
                case TableChartHitEnum.Cell:

                    _rowindex = -1;
                    _state = TableState.CellSelect;
                    // Row -1 is the anchor row from here on, so later cell-select moves keep the
                    // header row in the selection.
                    if (hittest.ColumnIndex < _colindex)
                    {
                        stv.Selection = new Rectangle(hittest.ColumnIndex, -1,
                                              _colindex - hittest.ColumnIndex + 1,
                                              hittest.RowIndex + 2);
                    }
                    else
                    {
                        stv.Selection = new Rectangle(_colindex, -1,
                                                          hittest.ColumnIndex - _colindex + 1,
                                                          hittest.RowIndex + 2);
                    }

                    Redraw = true;
                    break;
            }
        }

        /// <summary>
        /// MsMove on drag
        /// </summary>
        private void MsMove_ColumnDrag(MouseEventArgs e)
        {
            // Picks the drop position from the column under the pointer, and uses the border
            // nearer the pointer. Over the header or cells only; elsewhere the previous target
            // stays.
            TableChartHitTestResult hittest = stv.HitTest(e.Location);

            if (hittest.Type == TableChartHitEnum.ColumnHeader ||
                hittest.Type == TableChartHitEnum.Cell)
            {
                float left = stv.Columns[hittest.ColumnIndex].StartX;
                float right = stv.Columns[hittest.ColumnIndex].EndX;

                // Example: column from 100 to 200 and pointer at 160: the right edge is 40 away
                // and the left 60, so the drop goes after that column.
                if (right - e.X < e.X - left)
                {
                    _dragMid = right;
                    _dragIndex = hittest.ColumnIndex + 1;
                }
                else
                {
                    _dragMid = left;
                    _dragIndex = hittest.ColumnIndex;
                }
            }

            Redraw = true;
        }

        /// <summary>
        /// MsMove on linedrag
        /// </summary>
        private void MsMove_ColumnLineDrag(MouseEventArgs e)
        {
            // Gets the left edge of the column being resized, so the dragged border can be kept at
            // least 20 pixels right of it.
            float left = 0;

            switch (_state)
            {
                case TableState.NameColumnLineDrag:

                    left = 0;

                    break;

                case TableState.UnitColumnLineDrag:

                    left = stv.UnitColumnXStart;

                    break;

                case TableState.ColumnLineDrag:

                    left = Columns[_colindex].StartX;

                    break;
            }


            // Example: column starting at 100 and pointer at 110 puts the line at 120, so no
            // column can be dragged narrower than 20.
            if (e.X > left + 20)
            {
                _dragMid = e.X;
            }
            else
            {
                _dragMid = left + 20;
            }

            Redraw = true;
        }

        /// <summary>
        /// The header line cannot go above one row height.
        /// </summary>
        private void MsMove_HeaderRowLineDrag(MouseEventArgs e)
        {
            if (e.Y > stv.ItemHeight)
            {
                _dragMid = e.Y;
            }
            else
            {
                _dragMid = stv.ItemHeight;
            }

            Redraw = true;
        }
        /// <summary>
        /// MsMove on cell select
        /// </summary>
        private void MsMove_CellSelect(MouseEventArgs e)
        {
            TableChartHitTestResult hittest = stv.HitTest(e.Location);

            // Nothing changes while the pointer stays on the same cell.
            if (hittest.ColumnIndex == _lastcolindex && hittest.RowIndex == _lastrowindex)
            {
                return;
            }
            if (hittest.Type != TableChartHitEnum.None)
            {
                _lastcolindex = hittest.ColumnIndex;
                _lastrowindex = hittest.RowIndex;

                // The selection runs from the anchor cell to the hovered cell. The hit cell
                // becomes the new moving end, and the anchor does not move.
                stv.Selection = DConv.FixRectangle(_colindex, _rowindex, hittest.ColumnIndex - _colindex, hittest.RowIndex - _rowindex, 1, 1);

                Redraw = true;
            }
        }

        /// <summary>
        /// MsMove on row header select
        /// </summary>
        private void MsMove_RowHeaderSelect(MouseEventArgs e)
        {
            // Extends a whole-row selection, or starts dragging the selected rows when the pointer
            // leaves the control to the left.
            TableChartHitTestResult hittest = stv.HitTest(e.Location);

            switch (hittest.Type)
            {
                case TableChartHitEnum.NameColumn:
                case TableChartHitEnum.NameHeader:

                    Redraw = true;

                    // A row drag starts only when the pointer is left of the control, X below 0,
                    // and the selection covers real data rows, not the header row.
                    if (e.X < 0)
                    {
                        if (stv.Selection.Top >= 0 &&
                            stv.Selection.Top < stv.DataSource.Count &&
                            stv.Selection.Bottom > 0 &&
                            stv.Selection.Bottom <= stv.DataSource.Count)
                        {
                            _state = TableState.RowDrag;

                            // The block's top and bottom edges are stored relative to the
                            // pointer's Y, as the column drag does with X, and the drop target
                            // starts at the block's first row.
                            _dragFirst = stv.DataSource[stv.Selection.Top].StartY;
                            _dragLast = stv.DataSource[stv.Selection.Bottom - 1].EndY;

                            _dragFirst -= e.Y;
                            _dragLast -= e.Y;

                            _dragMid = _dragFirst;

                            _dragIndex = stv.Selection.Top;

                            break;
                        }
                    }

                    if (hittest.RowIndex == _lastrowindex)
                    {
                        Redraw = false;
                        break;
                    }
                    _lastrowindex = hittest.RowIndex;
                    // Whole-row selections start at column -1 and get two extra columns of width
                    // for the name and unit columns.
                    stv.Selection = DConv.FixRectangle(-1, _lastrowindex, Columns.Count, _rowindex - _lastrowindex, 2, 1);
                    break;

                case TableChartHitEnum.UnitColumn:
                case TableChartHitEnum.ColumnHeader:
                case TableChartHitEnum.Cell:

                    // Moving right into the body turns the row selection into a cell selection
                    // that starts at the name column, which becomes the anchor column.
                    _colindex = -1;
                    _state = TableState.CellSelect;
                    stv.Selection = DConv.FixRectangle(-1, hittest.RowIndex, hittest.ColumnIndex + 1, _rowindex - hittest.RowIndex, 1, 1);

                    Redraw = true;
                    break;
            }
        }

        /// <summary>
        /// MsMove on row drag
        /// </summary>
        private void MsMove_RowDrag(MouseEventArgs e)
        {
            // Row version of MsMove_ColumnDrag: the drop goes before or after the hovered row, by
            // whichever edge is nearer.
            TableChartHitTestResult hittest = stv.HitTest(e.Location);

            if (hittest.Type == TableChartHitEnum.NameColumn ||
                hittest.Type == TableChartHitEnum.Cell)
            {
                float top = stv.DataSource[hittest.RowIndex].StartY;
                float bottom = stv.DataSource[hittest.RowIndex].EndY;

                // Example: row from 40 to 60 and pointer at 55: bottom is 5 away and top 15, so
                // the rows go after this one.
                if (bottom - e.Y < e.Y - top)
                {
                    _dragMid = bottom;
                    _dragIndex = hittest.RowIndex + 1;
                }
                else
                {
                    _dragIndex = hittest.RowIndex;
                    _dragMid = top;
                }
            }
            Redraw = true;
        }

        /// <summary>
        /// MsMove
        /// </summary>
        private void MsMove_None(MouseEventArgs e)
        {
            // With no gesture under way, this only sets cursor and hover tools: split cursors on
            // borders, a down-arrow cursor on the top third of a column header where a press
            // selects columns, the decimals buttons on a hovered cell and the unit drop-down on a
            // hovered unit cell.
            TableChartHitTestResult hittest = stv.HitTest(e.Location);

            if (hittest.Type == TableChartHitEnum.ColumnLine)
            {
                Cursor = Cursors.VSplit;
            }
            else if (hittest.Type == TableChartHitEnum.HeaderRowLine)
            {
                Cursor = Cursors.HSplit;
            }
            else if (_customCursor == true && hittest.Type == TableChartHitEnum.ColumnHeader)
            {
                if (e.Y >= stv.ItemHeight / 3)
                {
                    _customCursor = false;

                    Cursor = Cursors.Arrow;
                }
            }
            else if (hittest.Type == TableChartHitEnum.ColumnHeader)
            {
                // The down-arrow cursor is created from a resource image and marked with
                // _customCursor, so the branch above puts the arrow back once the pointer moves
                // lower in the header.
                if (e.Y < stv.ItemHeight / 3)
                {
                    Cursor = new Cursor(Resources.arrowdown.GetHicon());

                    _customCursor = true;
                }
                else
                {
                    Cursor = Cursors.Arrow;
                }
            }
            else
            {
                _customCursor = false;

                Cursor = Cursors.Arrow;
            }

            // Puts the decimals control at the right edge of the hovered cell, sized to the row
            // height. It remembers the row, which the More and Less handlers change.
            if (hittest.Type == TableChartHitEnum.Cell)
            {
                dc_decimals.Top = (int)stv.DataSource[hittest.RowIndex].StartY + 1;
                dc_decimals.SetHeightPreserveRato((int)(stv.DataSource[hittest.RowIndex].EndY - stv.DataSource[hittest.RowIndex].StartY - 1));
                dc_decimals.Left = (int)stv.Columns[hittest.ColumnIndex].EndX - dc_decimals.Width;
                dc_decimals.Visible = true;
                _rowindex = hittest.RowIndex;
            }
            else
            {
                dc_decimals.Visible = false;
            }

            // The unit drop-down appears only for units that can be converted to something else,
            // so a list with one entry keeps it hidden. An error while filling it also hides it.
            if (hittest.Type == TableChartHitEnum.UnitColumn)
            {
                try
                {
                    List<String> list = UnitConverter.MasterInstance.GetAvailableConversions(stv.DataSource[hittest.RowIndex].NativeUnit);

                    if (list.Count > 1)
                    {
                        // _unitfilling makes cb_unit_SelectedIndexChanged ignore the selection
                        // changes that filling and presetting the list raise, so hovering never
                        // changes a unit.
                        _unitfilling = true;
                        cb_unit.Items.Clear();

                        // Entry 0 is the translated system default, and the conversions follow
                        // from entry 1 on. The handler relies on this order.
                        cb_unit.Items.Add(LanguageSupport.Instance().Translate("@TR_UNITCONVERSION_SYSTEMDEFAULT"));

                        foreach (string unit in list) cb_unit.Items.Add(unit);

                        if (string.IsNullOrEmpty(stv.DataSource[hittest.RowIndex].CurrentUnit))
                        {
                            cb_unit.SelectedIndex = 0;
                        }
                        else
                        {
                            cb_unit.Text = stv.DataSource[hittest.RowIndex].CurrentUnit;
                        }

                        cb_unit.Top = (int)stv.DataSource[hittest.RowIndex].StartY;
                        cb_unit.Left = (int)stv.UnitColumnXStart;
                        cb_unit.Width = (int)(stv.UnitColumnXEnd - stv.UnitColumnXStart);
                        cb_unit.Height = (int)(stv.DataSource[hittest.RowIndex].EndY - stv.DataSource[hittest.RowIndex].StartY);
                        _rowindex = hittest.RowIndex;
                        cb_unit.Visible = true;
                    }
                    else
                    {
                        cb_unit.Visible = false;
                    }
                }
                catch (Exception ex)
                {
                    cb_unit.Visible = false;
                }

                finally
                {
                    _unitfilling = false;
                }
            }
            else
            {
                cb_unit.Visible = false;
            }
        }

        /// <summary>
        /// MouseMove
        /// </summary>
        private void TableContainer_MouseMove(object sender, MouseEventArgs e)
        {
            // The pointer position is kept for Paint_ColumnDrag and Paint_RowDrag, which draw
            // relative to it.
            _mpos = e.Location;

            switch (_state)
            {
                case TableState.ColumnHeaderSelect:

                    MsMove_ColumnHeaderSelect(e);
                    break;

                case TableState.ColumnDrag:

                    MsMove_ColumnDrag(e);
                    break;

                case TableState.NameColumnLineDrag:
                case TableState.UnitColumnLineDrag:
                case TableState.ColumnLineDrag:

                    MsMove_ColumnLineDrag(e);
                    break;

                case TableState.HeaderRowLineDrag:

                    MsMove_HeaderRowLineDrag(e);
                    break;

                case TableState.CellSelect:

                    MsMove_CellSelect(e);
                    break;

                case TableState.RowHeaderSelect:

                    MsMove_RowHeaderSelect(e);
                    break;

                case TableState.RowDrag:

                    MsMove_RowDrag(e);
                    break;

                case TableState.None:

                    MsMove_None(e);
                    break;
            }

            // Repaints once if the state handler asked for it.
            PleaseRefresh();
        }

        /// <summary>
        /// MsUp on column drag
        /// </summary>
        private void MsUp_ColumnDrag(MouseEventArgs e)
        {
            // The state is reset first, so an early return still ends the drag.
            _state = TableState.None;
            Redraw = true;

            int argetindex = _dragIndex;

            // Dropping inside the block or at one of its edges changes nothing. Example: columns 2
            // and 3 selected (left 2, right 4): targets 2, 3 and 4 are ignored.
            if (argetindex >= stv.Selection.Left && argetindex <= stv.Selection.Right)
            {
                return;
            }

            // The command is created while Columns still holds the old order and is executed once
            // the new order is in place.
            ICommand c = new ColumnsReorderedCommand(_project, this);

            List<ColumnDescriptor> ncols = new List<ColumnDescriptor>(Columns);
            Columns.Clear();

            // Splits the columns into four runs and adds them back in a new order, with the
            // selected block moved to the target. Moving left: before target, block, target to
            // block start, after block. Moving right: before block, block end to target, block,
            // from target on.
            int left = argetindex, l1 = stv.Selection.Left, l2 = stv.Selection.Right;

            if (argetindex > stv.Selection.Left)
            {
                left = stv.Selection.Left;
                l1 = stv.Selection.Right;
                l2 = argetindex;
            }

            // Example, right move: 6 columns, block 1 to 3, target 5: left 1, l1 3 and l2 5 give
            // the order 0, 3, 4, 1, 2, 5. Left move with target 0: 1, 2, 0, 3, 4, 5.
            for (int i = 0; i < left; i++)
            {
                Columns.Add(ncols[i]);
            }

            for (int i = l1; i < l2; i++)
            {
                Columns.Add(ncols[i]);
            }

            for (int i = left; i < l1; i++)
            {
                Columns.Add(ncols[i]);
            }

            for (int i = l2; i < ncols.Count; i++)
            {
                Columns.Add(ncols[i]);
            }

            // Clears the selection, since its indices no longer point to the moved columns.
            UndoManager.Instance.Execute(c);

            stv.ClearSelection();

            RefreshColumns();
            Redraw = false;
        }

        /// <summary>
        /// MsUp on linedrag
        /// </summary>
        private void MsUp_ColumnLineDrag(MouseEventArgs e)
        {
            // Runs the move handler once more, so the final width uses the release position with
            // the 20-pixel minimum.
            MsMove_ColumnLineDrag(e);

            _state = TableState.None;

            // When the dragged border belongs to a column inside a whole-column selection, every
            // selected column is resized in one undo group. Without a double click, the space from
            // the selection's left edge to the new border is shared evenly among the columns up to
            // the dragged one. Example: selection 2 to 4 starting at 100, border of column 3
            // dragged to 300: (300 − 100) / 2 = 100 for each of columns 2, 3 and 4.
            if (stv.Selection.Top == -1 &&
                stv.Selection.Left <= _colindex &&
                stv.Selection.Right > _colindex)
            {
                // WinForms raises MouseDoubleClick before the second MouseUp, so a double click on
                // a border autosizes each selected column to its content.
                if (_doubleclicked)
                {
                    Graphics gr = this.CreateGraphics();
                    UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
                    for (int i = stv.Selection.Left; i < stv.Selection.Right; ++i)
                    {
                        float w = this.GetColumnAutosizeWidth(gr, i);
                        UndoManager.Instance.Execute(new ColumnResizeCommand(_project, this, i, w));

                    }
                    UndoManager.Instance.FinishGroupCommandExecution();

                    gr.Dispose();
                }
                else
                {
                    //lets resize all selected columns...
                    float cw = (_dragMid - GetColumnStartX(stv.Selection.Left)) / (_colindex - stv.Selection.Left + 1);
                    UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
                    for (int i = stv.Selection.Left; i < stv.Selection.Right; ++i)
                        UndoManager.Instance.Execute(new ColumnResizeCommand(_project, this, i, cw));
                    UndoManager.Instance.FinishGroupCommandExecution();
                }
            }
            else
            {
                // Only the dragged column changes: autosized after a double click, or otherwise
                // the distance from its start to the released border. No command is issued when
                // the width stays the same.
                float w;

                if (_doubleclicked)
                {
                    Graphics gr = this.CreateGraphics();

                    w = GetColumnAutosizeWidth(gr, _colindex);

                    gr.Dispose();
                }
                else
                {
                    // Example: a column starting at 150 and released at 260 gets a width of 110.
                    w = _dragMid - GetColumnStartX(_colindex);
                }

                Redraw = true;

                if (w != GetColumnWidth(_colindex))
                {
                    UndoManager.Instance.Execute(new ColumnResizeCommand(_project, this, _colindex, w));
                }
            }

            RefreshColumns();
            Redraw = false;
        }

        /// <summary>
        /// Sets the header height from the released line, or to 0 after a double click. The change
        /// goes straight to the chart and not through the undo manager.
        /// </summary>
        private void MsUp_HeaderRowLineDrag(MouseEventArgs e)
        {
            MsMove_HeaderRowLineDrag(e);

            _state = TableState.None;

            float h;

            if (_doubleclicked)
            {
                h = 0;
            }
            else
            {
                h = _dragMid;
            }

            Redraw = true;

            if (h != stv.TitleHeightOverride)
            {
                stv.TitleHeightOverride = h;
            }

            RefreshColumns();
            Redraw = false;
        }
        /// <summary>
        /// MsUp on row drag
        /// </summary>
        private void MsUp_RowDrag(MouseEventArgs e)
        {
            // Row version of MsUp_ColumnDrag: same early return for drops inside or next to the
            // block, and the same four runs with Top and Bottom in place of Left and Right.
            _state = TableState.None;
            Redraw = true;

            int target = _dragIndex;

            // Example: rows 2 and 3 selected (top 2, bottom 4): targets 2, 3 and 4 leave the order
            // unchanged.
            if (target >= stv.Selection.Top && target <= stv.Selection.Bottom)
            {
                return;
            }

            // Created before the rows are cleared and refilled, then executed after, as with the
            // column reorder.
            ICommand c = new RowsReorderedCommand(_project, this);

            List<OutputRow> nrows = new List<OutputRow>(Rows);
            Rows.Clear();

            // Example: 5 rows, block 0 to 2, target 4 give left 0, l1 2 and l2 4, so the order
            // becomes 2, 3, 0, 1, 4.
            int left = target, l1 = stv.Selection.Top, l2 = stv.Selection.Bottom;

            if (target > stv.Selection.Top)
            {
                left = stv.Selection.Top;
                l1 = stv.Selection.Bottom;
                l2 = target;
            }

            for (int i = 0; i < left; i++)
            {
                Rows.Add(nrows[i]);
            }

            for (int i = l1; i < l2; i++)
            {
                Rows.Add(nrows[i]);
            }

            for (int i = left; i < l1; i++)
            {
                Rows.Add(nrows[i]);
            }

            for (int i = l2; i < nrows.Count; i++)
            {
                Rows.Add(nrows[i]);
            }

            UndoManager.Instance.Execute(c);

            stv.ClearSelection();

            RefreshColumns();
            Redraw = false;
        }

        /// <summary>
        /// MouseUp
        /// </summary>
        private void TableContainer_MouseUp(object sender, MouseEventArgs e)
        {
            // Only drags commit anything on release. Select states just end, and the selection
            // stays as the mouse left it.
            switch (_state)
            {
                case TableState.ColumnDrag:
                    MsUp_ColumnDrag(e);
                    break;
                case TableState.HeaderRowLineDrag:
                    MsUp_HeaderRowLineDrag(e);
                    break;
                case TableState.NameColumnLineDrag:
                case TableState.UnitColumnLineDrag:
                case TableState.ColumnLineDrag:
                    MsUp_ColumnLineDrag(e);
                    break;
                    
                case TableState.RowDrag:
                    MsUp_RowDrag(e);
                    break;
                default:
                    _state = TableState.None;
                    break;
            }

            // Cleared on every release, so a double click affects only the release that follows
            // it.
            _doubleclicked = false;

            PleaseRefresh();
        }

        #endregion

        /// <summary>
        /// Handles mouse scrolling on sides of visible window
        /// </summary>
        private void tm_scroller_Tick(object sender, EventArgs e)
        {
            // Scrolls while a gesture is under way and the pointer is within MoveMargin of any
            // edge, by MoveSpeed per tick and stopping at the bar's limits. A speed below 1 turns
            // the timer off until the pointer enters again.
            Point client = PointToClient(Cursor.Position);

            if (Constants.TableChart.MoveSpeed < 1)
            {
                tm_scroller.Stop();
                return;
            }

            // Without a drag or selection the timer does nothing, so hovering near an edge does
            // not scroll.
            if (_state == TableState.None)
            {
                return;
            }

            PointF leftTop = new PointF(Constants.TableChart.MoveMargin, Constants.TableChart.MoveMargin);
            PointF rightBottom = new PointF(Width - Constants.TableChart.MoveMargin, Height - Constants.TableChart.MoveMargin);

            // Near the right edge: moves right by MoveSpeed, or to the maximum when less than one
            // step is left. The other three edges work the same way.
            if (client.X > rightBottom.X)
            {
                if (hscroll.Maximum - Constants.TableChart.MoveSpeed > hscroll.Value)
                {
                    hscroll.Value += Constants.TableChart.MoveSpeed;
                }
                else
                {
                    hscroll.Value = hscroll.Maximum;
                }

                stv.HorizontalOffset = (int)hscroll.Value;

                Redraw = true;
            }

            if (client.X < leftTop.X)
            {
                if (hscroll.Minimum + Constants.TableChart.MoveSpeed < hscroll.Value)
                {
                    hscroll.Value -= Constants.TableChart.MoveSpeed;
                }
                else
                {
                    hscroll.Value = hscroll.Minimum;
                }

                stv.HorizontalOffset = (int)hscroll.Value;

                Redraw = true;
            }

            if (client.Y > rightBottom.Y)
            {
                if (vscroll.Maximum - Constants.TableChart.MoveSpeed > vscroll.Value)
                {
                    vscroll.Value += Constants.TableChart.MoveSpeed;
                }
                else
                {
                    vscroll.Value = vscroll.Maximum;
                }

                stv.VerticalOffset = (int)vscroll.Value;

                Redraw = true;
            }

            if (client.Y < leftTop.Y)
            {
                if (vscroll.Minimum + Constants.TableChart.MoveSpeed < vscroll.Value)
                {
                    vscroll.Value -= Constants.TableChart.MoveSpeed;
                }
                else
                {
                    vscroll.Value = vscroll.Minimum;
                }

                stv.VerticalOffset = (int)vscroll.Value;

                Redraw = true;
            }

            // After scrolling, a synthetic move at the current pointer position makes the active
            // state handler recompute the selection or drop target for the new offsets.
            TableContainer_MouseMove(this, new MouseEventArgs(MouseButtons.Left, 0, client.X, client.Y, 0));
        }

        /// <summary>
        /// The edge-scroll timer runs only while the pointer is over the control.
        /// </summary>
        private void TableContainer_MouseEnter(object sender, EventArgs e)
        {
            tm_scroller.Start();
        }

        /// <summary>
        /// Moving onto the child decimals control also raises MouseLeave, so the control is hidden
        /// only when the pointer is really outside it.
        /// </summary>
        private void TableContainer_MouseLeave(object sender, EventArgs e)
        {
            tm_scroller.Stop();

            Point p = PointToClient(Cursor.Position);

            if (p.X < dc_decimals.Left || p.Y < dc_decimals.Top || p.X >= dc_decimals.Right || p.Y >= dc_decimals.Bottom)
            {
                dc_decimals.Visible = false;
            }
        }

        /// <summary>
        /// Applies the keyboard moving end: with Shift the selection spans from the anchor to it,
        /// otherwise the anchor moves there and one cell is selected. Then the table scrolls so
        /// that end is visible.
        /// </summary>
        private void Reselect()
        {
            if (ModifierKeys.HasFlag(Keys.Shift))
            {
                //adjust selection properly
                stv.Selection = DConv.FixRectangle(_lastcolindex, _lastrowindex, _colindex - _lastcolindex, _rowindex - _lastrowindex, 1, 1);
            }
            else
            {
                _colindex = _lastcolindex;
                _rowindex = _lastrowindex;
                stv.Selection = new Rectangle(_lastcolindex, _lastrowindex, 1, 1);
            }

            //try to scroll a bit if possible to view the new selection
            if (_lastcolindex >= 0 && _lastcolindex < Columns.Count)
            {
                // A column left of the name column's right edge is scrolled to that edge, and one
                // past the unit column's start is scrolled so it ends there. The scroll is skipped
                // when the new offset would be outside the bar's range.
                if (Columns[_lastcolindex].StartX < stv.CalculatedNameWidth)
                {
                    // Example: offset 200, name width 80 and column start 50 give 200 − 80 + 50 =
                    // 170, moving the content 30 pixels right.
                    float targh = stv.HorizontalOffset - stv.CalculatedNameWidth + Columns[_lastcolindex].StartX;

                    if (targh >= hscroll.Minimum && targh <= hscroll.Maximum)
                    {
                        hscroll.Value = stv.HorizontalOffset = (int)targh;
                    }
                }
                else if (Columns[_lastcolindex].EndX > stv.UnitColumnXStart)
                {
                    float targh = stv.HorizontalOffset - stv.UnitColumnXStart + Columns[_lastcolindex].EndX;

                    if (targh >= hscroll.Minimum && targh <= hscroll.Maximum)
                    {
                        hscroll.Value = stv.HorizontalOffset = (int)targh;
                    }
                }
            }

            // Same rule for rows: a row above the header's bottom or below the chart's height is
            // brought back into view.
            if (_lastrowindex >= 0 && _lastrowindex < Rows.Count)
            {
                if (Rows[_lastrowindex].StartY < stv.ItemHeight)
                {
                    float targh = stv.VerticalOffset - stv.ItemHeight + Rows[_lastrowindex].StartY;

                    if (targh >= vscroll.Minimum && targh <= vscroll.Maximum)
                    {
                        vscroll.Value = stv.VerticalOffset = (int)targh;
                    }
                }
                else if (Rows[_lastrowindex].EndY > stv.Height)
                {
                    float targh = stv.VerticalOffset - stv.Height + Rows[_lastrowindex].EndY;

                    if (targh >= vscroll.Minimum && targh <= vscroll.Maximum)
                    {
                        vscroll.Value = stv.VerticalOffset = (int)targh;
                    }
                }
            }

            RefreshData();
        }

        /// <summary>
        /// Handles copy, select-all, arrow navigation and Escape only when no mouse gesture is
        /// under way. Other keys go to the base class.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (_state == TableState.None)
            {
                if (ModifierKeys.HasFlag(Keys.Control))
                {
                    // Ctrl+C copies the selection as text, tab-separated within a row and one line
                    // per row, through the chart's displayed cell contents.
                    if ((ushort)msg.WParam == 'C' && stv.SomethingSelected())
                    {
                        StringBuilder sb = new StringBuilder();
                        for (int i = stv.Selection.Top; i < stv.Selection.Bottom; ++i)
                        {
                            for (int j = stv.Selection.Left; j < stv.Selection.Right; ++j)
                            {
                                sb.Append(stv.GetCellContent(j, i));

                                if (j < stv.Selection.Right - 1)
                                    sb.Append('\t');
                                else
                                    sb.Append('\n');
                            }
                        }

                        ClipboardWrapper.SetText(sb.ToString());
                        return true;
                    }
                    else if ((ushort)msg.WParam == 'A')
                    {
                        // Ctrl+A selects everything: columns -1 to Count, which include the name
                        // and unit columns, and rows -1 to the last, which include the header row.
                        stv.Selection = new Rectangle(-1, -1, Columns.Count + 2, Rows.Count + 1);
                        RefreshData();
                        return true;
                    }

                }
                // Arrow keys move the moving end one cell. Left stops at the name column (-1) and
                // Right at the unit column (Columns.Count).
                if (msg.WParam == (IntPtr)System.Windows.Forms.Keys.Left)
                {
                    _lastcolindex -= 1;

                    if (_lastcolindex < -1) _lastcolindex = -1;
                    Reselect();

                    return true;
                }
                else if (msg.WParam == (IntPtr)System.Windows.Forms.Keys.Right)
                {
                    _lastcolindex += 1;

                    if (_lastcolindex > Columns.Count) _lastcolindex = Columns.Count;
                    Reselect();


                    return true;
                }
                else if (msg.WParam == (IntPtr)System.Windows.Forms.Keys.Up)
                {
                    _lastrowindex -= 1;

                    if (_lastrowindex < -1) _lastrowindex = -1;
                    Reselect();

                    return true;
                }
                else if (msg.WParam == (IntPtr)System.Windows.Forms.Keys.Down)
                {
                    _lastrowindex += 1;

                    // Up stops at the header row (-1) and Down at the last data row. With no rows,
                    // Down gives -1.
                    if (_lastrowindex >= Rows.Count) _lastrowindex = Rows.Count - 1;
                    Reselect();

                    return true;
                }
                // Escape clears the selection and repaints.
                if (msg.WParam == (IntPtr)System.Windows.Forms.Keys.Escape)
                {
                    stv.ClearSelection();
                    RefreshData();
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }


        /// <summary>
        /// Changes the decimals of the row last hovered in MsMove_None, through that row's
        /// formatter, and repaints at once.
        /// </summary>
        private void dc_decimals_MoreDecimals(object sender, EventArgs e)
        {
            IFormatter f = this.stv.DataSource[this._rowindex].Formatter;

            f.Decimals = f.Decimals + 1;

            this.Refresh();
        }

        private void dc_decimals_LessDecimals(object sender, EventArgs e)
        {
            IFormatter f = this.stv.DataSource[this._rowindex].Formatter;

            f.Decimals = f.Decimals - 1;

            this.Refresh();
        }

        /// <summary>
        /// Uses the column stored by the header right-click. A column without a referenced unit
        /// only shows a message.
        /// </summary>
        private void jumpToUnitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (stv.Columns[this._colindex].Reference == null ||
                stv.Columns[this._colindex].Reference.OwnerUnit == null)
            {
                SumoMessageBox.Show(LanguageSupport.Instance().Translate("@TR_TABLEVIEW_NOUNITASSOCIATEDWITHCOLUMN"), LanguageSupport.Instance().Translate("@TR_GUI_INFO_TITLE"),
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // Selects the column's unit in the plant view as the only selected unit, raises the
            // selection-changed event and then scrolls the drawing board to it.
            this._project.Environment.DrawingBoard.PlantView.Selected = stv.Columns[this._colindex].Reference.OwnerUnit;
            this._project.Environment.DrawingBoard.PlantView.ClearUnitSelection();
            this._project.Environment.DrawingBoard.PlantView.AddUnitToSelection(this._project.Environment.DrawingBoard.PlantView.Selected);
            this._project.Environment.DrawingBoard.PlantView.Ev_SelectionChanged();              
            this._project.Environment.DrawingBoard.JumpToUnit(this._project.Environment.DrawingBoard.PlantView.Selected);
        }


        /// <summary>
        /// doubleclick event for resizing columns
        /// </summary>

        private void TableContainer_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Only records the left double click. MouseUp reads and clears the flag, and it
            // decides between autosize and drag width there.
            if (e.Button == MouseButtons.Left)
            {
                _doubleclicked = true;
            }
        }

        /// <summary>
        /// All copy menu items send Ctrl+C to this control, so copying runs through ProcessCmdKey
        /// on the current selection.
        /// </summary>
        private void mi_copy_Click(object sender, EventArgs e)
        {
            SendKeys.SendWait("^C");
        }

        /// <summary>
        /// Maps entry 0 to the system default and any other entry to its unit text. A unit change
        /// goes through the undo manager only when it differs from the row's current unit. The
        /// drop-down is hidden and the table repainted either way.
        /// </summary>
        private void cb_unit_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores selection changes raised while MsMove_None fills the list.
            if (_unitfilling) return;

            string unit = "!!SystemDefault!!";

            if (cb_unit.SelectedIndex > 0) 
                unit = cb_unit.Text;

            try
            {

                // Acts on the row stored when the drop-down was shown, which MsMove_None keeps in
                // _rowindex. An error is caught and the finally block still hides the drop-down.
                if (stv.DataSource[_rowindex].CurrentUnit != unit)
                {
                    UndoManager.Instance.Execute(new ChangeUnitCommand(_project, stv.DataSource[_rowindex], unit));
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                cb_unit.Visible = false;
                Redraw = true;
                PleaseRefresh();
            }
        }

        /// <summary>
        /// Runs the same horizontal, vertical, horizontal, vertical scroll-bar sequence as
        /// RefreshColumns, without measuring the chart first. An error is logged and reported to
        /// the user in a message box, and is not thrown on.
        /// </summary>
        private void TableContainer_Resize(object sender, EventArgs e)
        {
            try
            {
                CalcHorizontalScrollBar(false);
                if (CalcVerticalScrollBar() == true)
                {
                    if (CalcHorizontalScrollBar(hscroll.Visible) == true)
                    {
                        CalcVerticalScrollBar();
                    }
                }
            }
            catch (Exception ex)
            {
                SumoLogger.LogError(LogCategory.GUI_OPERATION, "Resize Error");
                SumoLogger.LogException(ex);
                SumoMessageBox.Show("Resize error occured. Please send the log to support@vendor.example (logs are found at View->Directories->Logs)");
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which releases the context menus and the timer
            // created with it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the child controls and menus, wires the scroll bars' ValueChanged to the scroll
        /// handlers, sets the timer interval to 50 ms and hooks all mouse, paint and size events of
        /// the control to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cm_column = new ContextMenuStrip(this.components);
            this.mi_delcol = new ToolStripMenuItem();
            this.jumpToUnitToolStripMenuItem = new ToolStripMenuItem();
            this.mi_copy_column = new ToolStripMenuItem();
            this.cm_row = new ContextMenuStrip(this.components);
            this.mi_delrow = new ToolStripMenuItem();
            this.mi_copy_row = new ToolStripMenuItem();
            this.tm_scroller = new Timer(this.components);
            this.cm_cell = new ContextMenuStrip(this.components);
            this.mi_copy = new ToolStripMenuItem();
            this.cb_unit = new ComboBox();
            this.vscroll = new DyScrollBar();
            this.hscroll = new DyScrollBar();
            this.dc_decimals = new DecimalControl();
            this.cm_column.SuspendLayout();
            this.cm_row.SuspendLayout();
            this.cm_cell.SuspendLayout();
            this.SuspendLayout();
            // 
            // cm_column
            // 
            this.cm_column.ImageScalingSize = new Size(20, 20);
            this.cm_column.Items.AddRange(new ToolStripItem[] {
            this.mi_delcol,
            this.jumpToUnitToolStripMenuItem,
            this.mi_copy_column});
            this.cm_column.Name = "cm_column";
            this.cm_column.Size = new Size(174, 76);
            // 
            // mi_delcol
            // 
            this.mi_delcol.Name = "mi_delcol";
            this.mi_delcol.Size = new Size(173, 24);
            this.mi_delcol.Text = "delete column";
            this.mi_delcol.Click += new EventHandler(this.mi_delcol_Click);
            // 
            // jumpToUnitToolStripMenuItem
            // 
            this.jumpToUnitToolStripMenuItem.Name = "jumpToUnitToolStripMenuItem";
            this.jumpToUnitToolStripMenuItem.Size = new Size(173, 24);
            this.jumpToUnitToolStripMenuItem.Text = "jump to unit";
            this.jumpToUnitToolStripMenuItem.Click += new EventHandler(this.jumpToUnitToolStripMenuItem_Click);
            // 
            // mi_copy_column
            // 
            this.mi_copy_column.Name = "mi_copy_column";
            this.mi_copy_column.Size = new Size(173, 24);
            this.mi_copy_column.Text = "copy";
            this.mi_copy_column.Click += new EventHandler(this.mi_copy_Click);
            // 
            // cm_row
            // 
            this.cm_row.ImageScalingSize = new Size(20, 20);
            this.cm_row.Items.AddRange(new ToolStripItem[] {
            this.mi_delrow,
            this.mi_copy_row});
            this.cm_row.Name = "cm_row";
            this.cm_row.Size = new Size(150, 52);
            // 
            // mi_delrow
            // 
            this.mi_delrow.Name = "mi_delrow";
            this.mi_delrow.Size = new Size(149, 24);
            this.mi_delrow.Text = "delete row";
            this.mi_delrow.Click += new EventHandler(this.mi_delrow_Click);
            // 
            // mi_copy_row
            // 
            this.mi_copy_row.Name = "mi_copy_row";
            this.mi_copy_row.Size = new Size(149, 24);
            this.mi_copy_row.Text = "copy";
            this.mi_copy_row.Click += new EventHandler(this.mi_copy_Click);
            // 
            // tm_scroller
            // 
            this.tm_scroller.Interval = 50;
            this.tm_scroller.Tick += new EventHandler(this.tm_scroller_Tick);
            // 
            // cm_cell
            // 
            this.cm_cell.ImageScalingSize = new Size(20, 20);
            this.cm_cell.Items.AddRange(new ToolStripItem[] {
            this.mi_copy});
            this.cm_cell.Name = "cm_cell";
            this.cm_cell.Size = new Size(111, 28);
            // 
            // mi_copy
            // 
            this.mi_copy.Name = "mi_copy";
            this.mi_copy.Size = new Size(110, 24);
            this.mi_copy.Text = "copy";
            this.mi_copy.Click += new EventHandler(this.mi_copy_Click);
            // 
            // cb_unit
            // 
            this.cb_unit.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cb_unit.FormattingEnabled = true;
            this.cb_unit.Location = new Point(227, 4);
            this.cb_unit.Name = "cb_unit";
            this.cb_unit.Size = new Size(121, 24);
            this.cb_unit.TabIndex = 5;
            this.cb_unit.Visible = false;
            this.cb_unit.SelectedIndexChanged += new EventHandler(this.cb_unit_SelectedIndexChanged);
            // 
            // vscroll
            // 
            this.vscroll.AttachedToControl = null;
            this.vscroll.Bounded = true;
            this.vscroll.ButtonArea = 20F;
            this.vscroll.LargeViewProportion = 0.5F;
            this.vscroll.Location = new Point(495, 15);
            this.vscroll.Name = "vscroll";
            this.vscroll.PreferredMaximum = 100F;
            this.vscroll.PreferredMinimum = 0F;
            this.vscroll.Size = new Size(20, 459);
            this.vscroll.SmallChange = 1F;
            this.vscroll.TabIndex = 7;
            this.vscroll.Value = 0F;
            this.vscroll.Vertical = true;
            this.vscroll.ViewArea = 20F;
            this.vscroll.WheelShift = false;
            this.vscroll.WheelViewProportion = 0.000833F;
            this.vscroll.ValueChanged += new EventHandler(this.vscroll_Scroll);
            // 
            // hscroll
            // 
            this.hscroll.AttachedToControl = null;
            this.hscroll.Bounded = true;
            this.hscroll.ButtonArea = 20F;
            this.hscroll.LargeViewProportion = 0.5F;
            this.hscroll.Location = new Point(30, 162);
            this.hscroll.Name = "hscroll";
            this.hscroll.PreferredMaximum = 100F;
            this.hscroll.PreferredMinimum = 0F;
            this.hscroll.Size = new Size(459, 20);
            this.hscroll.SmallChange = 1F;
            this.hscroll.TabIndex = 6;
            this.hscroll.Value = 0F;
            this.hscroll.Vertical = false;
            this.hscroll.ViewArea = 20F;
            this.hscroll.WheelShift = true;
            this.hscroll.WheelViewProportion = 0.000833F;
            this.hscroll.ValueChanged += new EventHandler(this.hscroll_Scroll);
            // 
            // dc_decimals
            // 
            this.dc_decimals.Location = new Point(188, 70);
            this.dc_decimals.Margin = new Padding(5);
            this.dc_decimals.Name = "dc_decimals";
            this.dc_decimals.Size = new Size(53, 25);
            this.dc_decimals.TabIndex = 4;
            this.dc_decimals.Visible = false;
            this.dc_decimals.MoreDecimals += new EventHandler(this.dc_decimals_MoreDecimals);
            this.dc_decimals.LessDecimals += new EventHandler(this.dc_decimals_LessDecimals);
            // 
            // TableContainer
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.vscroll);
            this.Controls.Add(this.hscroll);
            this.Controls.Add(this.cb_unit);
            this.Controls.Add(this.dc_decimals);
            this.Margin = new Padding(4);
            this.Name = "TableContainer";
            this.Size = new Size(568, 185);
            this.ClientSizeChanged += new EventHandler(this.TableContainer_ClientSizeChanged);
            this.Paint += new PaintEventHandler(this.TableContainer_Paint);
            this.MouseClick += new MouseEventHandler(this.TableContainer_MouseClick);
            this.MouseDoubleClick += new MouseEventHandler(this.TableContainer_MouseDoubleClick);
            this.MouseDown += new MouseEventHandler(this.TableContainer_MouseDown);
            this.MouseEnter += new EventHandler(this.TableContainer_MouseEnter);
            this.MouseLeave += new EventHandler(this.TableContainer_MouseLeave);
            this.MouseMove += new MouseEventHandler(this.TableContainer_MouseMove);
            this.MouseUp += new MouseEventHandler(this.TableContainer_MouseUp);
            this.Resize += new EventHandler(this.TableContainer_Resize);
            this.cm_column.ResumeLayout(false);
            this.cm_row.ResumeLayout(false);
            this.cm_cell.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
