using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Sumo.Logic.Plants;
using Sumo.Support.Conversion;
using System.Windows.Forms;
using Sumo.Support.Undomanager;
using System.Xml;
using Sumo.Logic.Plants.Commands;
using Sumo.Support.EventArguments;
using Sumo.SumoExport;

namespace Sumo.GUI.Basic.Drawingboards
{
    /// <summary>
    /// Selection, drag and view state for one WorkingTable: one unit and a set of units by
    /// identifier, the picked pipe, connector and point, plus zoom and scroll.
    /// </summary>
    class PlantView
    {
        #region Variables

        private WorkingTable _table;
        private Connector _selcon;
        /// <summary>
        /// Identifier of the single selected unit, or -1 for none. Storing the id instead of the
        /// unit lets Selected return null once the unit leaves the table.
        /// </summary>
        private int _selected = -1;
        private Pipe _selpipe;
        private PointF _selpoint;
        /// <summary>
        /// Non-null while a drag is in progress. A unit move holds one start point per selected
        /// unit, and a pipe end drag holds one. Starting either drag while this is set is ignored.
        /// </summary>
        private PointF[] _movestart=null;
        /// <summary>
        /// Identifiers only. SelectedUnits skips ids that are no longer in the table.
        /// </summary>
        private HashSet<int> _selectedunits = new HashSet<int>();
        /// <summary>
        /// Offset added to pasted units. It is reset to 10 on copy and grows by 10 after each
        /// successful paste, so repeated pastes land at +10, +20, +30 instead of on top of each
        /// other.
        /// </summary>
        private int _pasteDiff = 10;

        #endregion

        #region Instance Variables

        public ProcUnit Selected
        {
            get { if (_table.Units.ContainsKey(_selected))
                    return _table.Units[_selected];
                else
                    return null; 
                }
            set {
                if(value == null)
                    _selected = -1;
                else
                    _selected = value.Identifier;
                }
        }
        public event EventHandler SelectionChanged;
        public Connector SelectedConn
        {
            get { return _selcon; }
            set { _selcon = value; }
        }
        public Pipe SelectedPipe
        {
            get { return _selpipe;}
            set { _selpipe = value; }
        }
        public PipeSelection SelectedPipePart {get;set;}
        public PointF SelectedPoint
        {
            get { return _selpoint; }
            set { _selpoint = value; }
        }
        /// <summary>
        /// Builds a new list on every call, in set enumeration order. The move code relies on this
        /// order being the same between its start and stop calls.
        /// </summary>
        public IEnumerable<ProcUnit> SelectedUnits
        {
            get
            {
                List<ProcUnit> res = new List<ProcUnit>();
                foreach(int u in _selectedunits)
                    if(_table.Units.ContainsKey(u))
                        res.Add(_table.Units[u]);
                return res;
            }
        }

        public float ConnCirclesRadiusDivider { get; set; }
        public float ScrollHorizontal { get; set; }
        public float ScrollVertical { get; set; }
        public bool DisableEvents { get; set; }
        public float Zoom { get; set; }
        public event EventHandler<FloatEventArgs> ZoomChanged;

        #endregion

        #region Construction

        public PlantView(WorkingTable table)
        {
            _table = table;
            Zoom = 1f;
            DisableEvents = false;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Invokes the SelectionChanged event
        /// </summary>
        public void Ev_SelectionChanged()
        {
            if (!DisableEvents && SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Highlight(select) a component given coordinates
        /// </summary>
        /// <param name="x">x-coordinate</param>
        /// <param name="y">y-coordinate</param>
        /// <returns>The unit that is selected. Null if no unit is selected.</returns>
        public ProcUnit SelectUnit(float x, float y)
        {
            bool empty = true;
            foreach (ProcUnit u in _table.Units.Values)
            {
                // The left edge counts and the right edge does not. Without an early return the
                // loop keeps going, so the last unit hit in enumeration order wins. A unit that is
                // already in the multi-selection is returned at once.
                if (x >= u.Left && x < u.Left + u.Width && y > u.Top - 12 && y < u.Top + u.Height) //12 extra because of the name above the unit
                {
                    _selpoint.X = x;
                    _selpoint.Y = y;
                    Selected = u;
                    empty = false;

                    if (_selectedunits.Contains(u.Identifier))
                    {
                        return u;
                    }

                    
                }
            }

            if (empty)
                Selected = null;
            return Selected;
        }
        /// <summary>
        /// Remove the selected ProcUnit
        /// </summary>
        public void RemoveSelected()
        {
            GroupCommand cmd = new GroupCommand();
            List<ICommand> Extra_Cmds = new List<ICommand>(); // Missing commands to remove connected pipes
            // Snapshot, because ClearUnitSelection empties the id set before the commands run.
            List<ProcUnit> storedSU = new List<ProcUnit>(SelectedUnits);
            // A pipe between two selected units appears under both of them. This set gives each
            // pipe exactly one event and one disconnect command.
            HashSet<int> removedpipes = new HashSet<int>();

            foreach (ProcUnit selected in storedSU)
            {
                foreach (Connector pluscon in selected.Connectors)
                {
                    foreach(Pipe rmPipe in pluscon.Pipes)
                    {
                        if (!removedpipes.Contains(rmPipe.Identifier))
                        {
                            removedpipes.Add(rmPipe.Identifier);
                            // Raised right away, before the undo group starts and before any
                            // command runs.
                            _table.EV_PipeBeingDeleted(rmPipe);
                            Extra_Cmds.Add(new PipeDisconnectCommand(_table.Project, _table, rmPipe));
                        }                            
                    }
                }
                // Added after the unit's pipe disconnects, so its pipes are detached before the
                // unit itself is removed.
                Extra_Cmds.Add(new RemoveUnitCommand(_table.Project, _table, selected));
            }
            ClearUnitSelection();
            // This block of code is need to call EV_UnitBeingDeleted before the actual deletion of the ProcUnit, with undo
            UndoManager.Instance.BeginGroupCommandExecution(cmd);
            // Raised inside the group but before any removal command executes.
            foreach (ProcUnit purm in storedSU)
            {
                _table.EV_UnitBeingDeleted(purm);
            }
            foreach (ICommand c in Extra_Cmds) UndoManager.Instance.Execute(c);            
            UndoManager.Instance.FinishGroupCommandExecution();
            Ev_SelectionChanged();
        }

        /// <summary>
        /// Selects all the units on the sketchboard
        /// </summary>
        public void SelectAll()
        {
            ClearUnitSelection();
            foreach (ProcUnit pu in _table.Units.Values)
                AddUnitToSelection(pu);
            Ev_SelectionChanged();
        }

        /// <summary>
        /// Selects a rectangle drawn(selected) by user
        /// </summary>
        /// <param name="p1">One coord of the rectangle</param>
        /// <param name="p2">Another coord of the rectangle</param>
        public void SelectRectangle(PointF p1, PointF p2)
        {
            // Ensure that p1 < p2
            float tmp;
            // Swap the corners so p1 is top-left and p2 is bottom-right, whichever way the
            // rectangle was dragged.
            if (p1.X > p2.X)
            {
                tmp = p1.X;
                p1.X = p2.X;
                p2.X = tmp;
            }
            if (p1.Y > p2.Y)
            {
                tmp = p1.Y;
                p1.Y = p2.Y;
                p2.Y = tmp;
            }

            // Replace selection
            ClearUnitSelection();

            // Do the panel selection stuff
            foreach (ProcUnit pu in _table.Units.Values)
            {
                // Strict bounds: a unit is taken only when it lies wholly inside the rectangle.
                // Touching an edge excludes it, and the name label above the unit is not counted.
                if (pu.Left > p1.X &&
                    pu.Top  > p1.Y &&
                    pu.Left + pu.Width < p2.X &&
                    pu.Top  + pu.Height < p2.Y)
                {
                    AddUnitToSelection(pu);
                }
            }
            // Keep _selected mostly usable (needed for panel selections)
            if (_selectedunits.Count > 0)
                _selected = _selectedunits.First();
            else
                _selected = -1;

            Ev_SelectionChanged();
        }

        /// <summary>
        /// First method in the sequence of moving a ProcUnit
        /// </summary>
        public void StartMoveSelectedUnits()
        {
            // Keeps the first recorded start positions if a move is already running.
            if (_movestart != null)
                return;
            // Index i matches the i-th unit of SelectedUnits. The selection must not change before
            // StopMoveSelectedUnits.
            _movestart = new PointF[SelectedUnits.Count()];
            int i = 0;
            foreach (ProcUnit pu in this.SelectedUnits)
            {
                _movestart[i] = pu.TopLeftLocation;
                i++;
            }
        }

        /// <summary>
        /// Third method in the sequence of moving a ProcUnit
        /// The sequence is ProcUnitMousePressed, MouseMoved, MouseReleased.  This last method.
        /// </summary>
        /// <returns>Always false</returns>
        public bool StopMoveSelectedUnits(bool executecommand = true)
        {
            // Never set, so the method always returns false.
            bool res = false;

            // A move command is recorded only when the selection still has as many units as were
            // recorded at start.
            if (_movestart != null && SelectedUnits.Count() == _movestart.Length)
            {
                if (executecommand)
                {
                    int i = 0;
                    // Only the first unit is compared, on the assumption that all selected units
                    // move together. If it has not moved, no undo entry is made. With
                    // executecommand false the units stay where they are and no undo entry is
                    // made.
                    if (_movestart.Length > 0 && (SelectedUnits.First().Left != _movestart[0].X || SelectedUnits.First().Top != _movestart[0].Y))
                    {
                        GroupCommand gc = new GroupCommand();
                        foreach (ProcUnit pu in SelectedUnits)
                        {
                            // The units already stand at their new places. The command records the
                            // old and new positions for undo and redo.
                            gc.AddCommand(new MoveUnitCommand(_table.Project, pu, _movestart[i], pu.TopLeftLocation));
                            i++;
                        }
                        UndoManager.Instance.Execute(gc);
                    }
                }
                _movestart = null;
            }
            return res;
        }

        /// <summary>
        /// Let the user drag a pipe begin or endpoint
        /// </summary>
        public void StartPipePointMove(Pipe p, PipeSelection sel)
        {
            if (_movestart != null)
                return;
            // Only the two ends can be dragged. This check runs after the in-progress check, so a
            // call during a running drag returns without throwing.
            if (sel != PipeSelection.InputPoint && sel != PipeSelection.OutputPoint)
                throw new InvalidOperationException("Cannot drag " + sel.ToString());
            _selpipe = p;
            SelectedPipePart = sel;
            _movestart = new PointF[1];

            if (sel == PipeSelection.InputPoint)
                _movestart[0] = new PointF(p.InputPoint.X, p.InputPoint.Y);
            else
                _movestart[0] = new PointF(p.OutputPoint.X, p.OutputPoint.Y);
        }

        /// <summary>
        /// Let the user release the dragged pipe (begin or endpoint)
        /// </summary>
        public void StopPipePointMove(PointF pos)
        {
            // Does nothing unless a single-point drag was started.
            if (_movestart == null || _movestart.Length != 1)
                return;
            UndoManager.Instance.Execute(new DragPipePointCommand(
                _table.Project, _selpipe, SelectedPipePart, _movestart[0],
                (PointF)new Point((int)pos.X, (int)pos.Y))
                );
            _movestart = null;
        }

        /// <summary>
        /// Selects the part of a pipe (name label, input or output end) of pipe given coordinates
        /// </summary>
        /// <param name="x">x-coordinate</param>
        /// <param name="y">y-coordinate</param>
        /// <returns>The pipe that is selected. Null if no pipe is selected.</returns>
        public Pipe SelectPipe(float x, float y)
        {
            SelectedPipe = null;
            foreach (Pipe p in _table.Pipes.Values)
            {
                // Pipes are tried in table order and the first hit wins. For each pipe the name
                // label is tried before either end.
                if (p.ShowName) // checking whether the given coordinates are on the name label
                {
                    if (x >= p.MidPoint.X &&
                        x <= p.MidPoint.X + p.MidSize.Width &&
                        y >= p.MidPoint.Y&&
                        y <= p.MidPoint.Y + p.MidSize.Height)
                    {
                        this._selpoint.X = x;
                        this._selpoint.Y = y;
                        SelectedPipePart = PipeSelection.MidPoint;
                        this._selcon = null;
                        SelectedPipe = p;
                        return p;
                    }
                }
                // Hit when strictly within distance 5 of the end (squared distance below 25). A
                // point offset by 3,4 gives exactly 25 and misses. The input end is tried before
                // the output end.
                if ((x - p.InputPoint.X)* (x - p.InputPoint.X)+
                    (y - p.InputPoint.Y)* (y - p.InputPoint.Y) < 25) // magic
                {
                    this._selpoint.X = x;
                    this._selpoint.Y = y;
                    SelectedPipePart = PipeSelection.InputPoint;
                    this._selcon = p.Input;
                    SelectedPipe = p;
                    return p;
                }
                if ((x - p.OutputPoint.X) * (x - p.OutputPoint.X) +
                    (y - p.OutputPoint.Y) * (y - p.OutputPoint.Y) < 25) // magic
                {
                    this._selpoint.X = x;
                    this._selpoint.Y = y;
                    SelectedPipePart = PipeSelection.OutputPoint;
                    this._selcon = p.Output;
                    SelectedPipe = p;
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// Selects a connector (of any unit) given coordiates
        /// </summary>
        /// <param name="x">x-coordinate</param>
        /// <param name="y">y-coordinate</param>
        /// <returns>The connector that is selected, Null if no connector is selected.</returns>
        public Connector SelectConnector(float x, float y)
        {
            float tx, ty;
            foreach (ProcUnit p_unit in _table.Units.Values)
            {
                foreach (Connector p_conn in p_unit.Connectors)
                {
                    tx = p_conn.AbsPos.X;
                    ty = p_conn.AbsPos.Y;
                    // Inclusive radius. The selected point snaps to the connector centre, not the
                    // click. On a miss _selcon keeps its previous value.
                    if ((x - tx) * (x - tx) + (y - ty) * (y - ty) <= p_unit.Shared.ConnectorRadius * p_unit.Shared.ConnectorRadius)
                    {
                        this._selcon = p_conn;
                        _selpoint.X = tx;
                        _selpoint.Y = ty;
                        return p_conn;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Zooms with scrolling to preserve the position
        /// </summary>
        /// <param name="x">Cursor position x</param>
        /// <param name="y">Cursor position y</param>
        /// <param name="newzoom">New value of the zoom factor</param>
        public void ZoomAt(float x, float y, float newzoom)
        {
            // Zoom is clamped to the range 0.05 to 8.
            if (newzoom < 0.05f) newzoom = 0.05f;
            if (newzoom > 8f) newzoom = 8f;
            // This keeps table point x,y at the same picture-box position. For example, with table
            // x 100, zoom going from 1 to 2 and scroll 0, scroll becomes 100, and 100*2-100 still
            // gives 100. x and y must therefore be table coordinates.
            ScrollHorizontal += x * (newzoom - Zoom);
            ScrollVertical += y * (newzoom - Zoom);
            Zoom = newzoom;
            // Raised even when DisableEvents is set.
            if (ZoomChanged != null)
                ZoomChanged(this, new FloatEventArgs(Zoom));
        }

        /// <summary>
        /// Transform dialog coordinates to table coordinates, taking scroll and zoom into account
        /// </summary>
        public PointF TableCoords(float px, float py)
        {
            // Inverse of PictureBoxCoords. With px 50, scroll 30 and zoom 2 the result is 40, and
            // PictureBoxCoords(40) gives 80-30=50.
            return new PointF((px + ScrollHorizontal) / Zoom, (py + ScrollVertical) / Zoom);
        }

        /// <summary>
        /// Transform picturebox coordinates to drawboard coordinates, taking scroll and zoom into account
        /// </summary>
        public PointF PictureBoxCoords(float dx, float dy)
        {
            return new PointF(dx * Zoom - ScrollHorizontal, dy * Zoom - ScrollVertical);
        }

        /// <summary>
        /// Clears the unit selection if there are no modifier keys pressed down
        /// </summary>
        public void ClearSelectedIfNeeded()
        {
            // Holding Shift or Ctrl keeps the current set so clicks add to it. _selected is left
            // as it is.
            if ((Control.ModifierKeys & Keys.Shift) == 0
                && (Control.ModifierKeys & Keys.Control) == 0)
                _selectedunits.Clear();
        }

        /// <summary>
        /// Copies all selected objects to clipboard
        /// </summary>
        public void ClipboardCopyUnits()
        {
            _pasteDiff = 10;
            Support.DataManipulation.IStringBuilder xmlbuildier = new Support.DataManipulation.StringBuilderWrap();

            xmlbuildier.Append("<sumoguiclipboard>\n");
            foreach (ProcUnit u in SelectedUnits)
            {
                u.ObjectXML(xmlbuildier, "  ", _table.Project.ProjectDataPath);

                foreach (Connector c in u.Connectors)
                {
                    // Pipes are written only from their output side, so each copied pipe appears
                    // once.
                    if (c.CType == ConIO.Outp)
                    {
                        foreach (Pipe p in c.Pipes)
                        {
                            // Only add the pipe if the input owner is also selected
                            if (_selectedunits.Contains(p.Input.Owner.Identifier))
                                p.ObjectXML(xmlbuildier, "  ");
                        }
                    }
                }
            }

            xmlbuildier.Append("</sumoguiclipboard>\n");
            Support.Conversion.ClipboardWrapper.SetText(xmlbuildier.ToString());
        }

        /// <summary>
        /// Attempt to paste the contents of the clipboard, and selects all the new objects
        /// </summary>
        public void ClipboardPasteUnits()
        {
            if (!Support.Conversion.ClipboardWrapper.ContainsText())
                return;

            string clipboardtext = Support.Conversion.ClipboardWrapper.GetText();

            XmlDocument xdoc = new XmlDocument();
            // Stops the clipboard text from pulling in external DTDs or entities while it is
            // parsed.
            xdoc.XmlResolver = null;
            Dictionary<int, ProcUnit> newunits = new Dictionary<int, ProcUnit>();
            _selectedunits.Clear();

            // Everything loaded and renamed below goes into one group, so a paste undoes in one
            // step.
            UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand("@TR_GUI_UNDO_PASTE"));
            try
            {
                xdoc.LoadXml(clipboardtext);
                foreach (XmlNode nd in xdoc.SelectNodes("/sumoguiclipboard/procunit"))
                {
                    int newid;
                    // Keyed by the new id so that LoadPipeFromNode can attach pipes to the pasted
                    // units. A duplicate key throws, and the catch block then undoes the whole
                    // paste.
                    ProcUnit pu = _table.LoadProcUnitXMLNode(nd, false, out newid);
                    if (pu != null)
                        newunits.Add(newid, pu);
                }

                foreach (XmlNode nd in xdoc.SelectNodes("/sumoguiclipboard/pipe"))
                    _table.LoadPipeFromNode(newunits, nd, false);

                _selectedunits.Clear();

                // The id's of units and pipes are unique again, now rename everything with pasteDiff in mind
                foreach (ProcUnit pu in newunits.Values)
                {
                    int c = 1;
                    string origName = pu.Name;
                    // Fallback base name from the component. The copied name stays the base only
                    // when AllowedName accepts it or names one of the tolerated conflicts.
                    pu.Name = HumanToAsciiConversion.Translate(pu.Shared.CompName, "");
                    // If not immediately allowed, try to add numbers.
                    AllowedNameResult alwd = _table.AllowedName(origName, pu);
                    if (alwd != AllowedNameResult.Valid
                        && alwd != AllowedNameResult.SameAsPrev
                        && alwd != AllowedNameResult.ProcUnitName
                        && alwd != AllowedNameResult.PipeName)
                    {
                        origName = pu.Name;
                    }
                    // A numeric suffix is always added, and the first free one from _1 upward is
                    // taken. For example, if "Tank_1" is taken the unit becomes "Tank_2". The loop
                    // has no upper bound.
                    while(_table.AllowedName(origName + "_" + c, pu) != AllowedNameResult.Valid)
                        c++;
                    pu.Name = origName + "_" + c;
                    pu.Left += _pasteDiff;
                    pu.Top += _pasteDiff;

                    // Also rename the pipes connected to this unit, since they are unique as well
                    foreach (Connector con in pu.Connectors)
                    {
                        // Pipes are renamed from their output side only, so each pasted pipe is
                        // renamed once.
                        if (con.CType == ConIO.Outp)
                        {
                            foreach (Pipe pip in con.Pipes)
                            {
                                c = 1;
                                origName = pip.Name;
                                pip.Name = "pipe";
                                // Try first gain with the same name, since this might be allowed as well
                                alwd = _table.AllowedName(origName, pip);
                                if (alwd != AllowedNameResult.Valid
                                    && alwd != AllowedNameResult.SameAsPrev
                                    && alwd != AllowedNameResult.ProcUnitName
                                    && alwd != AllowedNameResult.PipeName)
                                    origName = pip.Name;
                                while (_table.AllowedName(origName + "_" + c, pip) != AllowedNameResult.Valid)
                                    c++;
                                pip.Name = origName + "_" + c;
                            }
                        }
                    }

                    // At the end, so it gets selected properly.
                    _selectedunits.Add(pu.Identifier);
                }


            }
            catch(Exception e)
            {
                // On any failure the group is closed, undone and its redo dropped, so a partial
                // paste leaves no trace and cannot be redone. The paste offset does not grow. The
                // id set may still hold undone ids, and SelectedUnits filters those out.
                UndoManager.Instance.FinishGroupCommandExecution();
                UndoManager.Instance.Undo(null);
                UndoManager.Instance.DropRedoCommand(null);
                Support.Logging.SumoLogger.LogException(e);
                return;
                // No way of properly handling this, unless we were able to
                // guarantee the clipboard format
            }
            _pasteDiff += 10;
            UndoManager.Instance.FinishGroupCommandExecution();
        }

        /// <summary>
        /// Clears the unit selection
        /// </summary>
        public void ClearUnitSelection()
        {
            _selectedunits.Clear();
        }

        /// <summary>
        /// Adds a unit to the selection
        /// </summary>
        public void AddUnitToSelection(ProcUnit pu)
        {
            _selectedunits.Add(pu.Identifier);
        }
        /// <summary>
        /// Adds a range of units to the selection
        /// </summary>
        public void AddRangeToSelection(IEnumerable<ProcUnit> lst)
        {
            foreach(ProcUnit pu in lst)
                _selectedunits.Add(pu.Identifier);
        }

        /// <summary>
        /// Drops every selection and any drag in progress. Zoom and scroll are kept.
        /// </summary>
        public void Reset()
        {
            _selcon = null;
            Selected = null;
            _selectedunits.Clear();
            _selpipe = null;
            _movestart = null;
        }

        static Pen _pn = new Pen(Color.Black);

        #endregion
    }
}
