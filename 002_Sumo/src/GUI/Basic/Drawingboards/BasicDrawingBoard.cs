/*
 * Draws a process plant of units and pipes from a WorkingTable and turns mouse, menu and keyboard
 * input into editing actions: selecting, moving, rotating, connecting, renaming, pinning value
 * popups and searching by name. All hit testing, zoom, scroll offsets and conversion between
 * control pixels and table coordinates go through a PlantView that Init creates, so Init must run
 * before nearly everything else. Gestures are a small state machine in _dragging: MouseDown picks
 * a state, MouseMove and the tm_scroller timer call the matching MsMove_ step, and MouseUp
 * finishes it in an MsUp_ step. Most finished gestures become commands on the UndoManager
 * singleton, whose events repaint the board. Paint also fills an off-screen pick bitmap in which
 * each pipe's identifier is drawn as a colour, and pipe hit tests read that bitmap back at the
 * mouse pixel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.Drawing;
using System.Xml;
using System.Drawing.Drawing2D;

using Sumo.SumoExport;
using Sumo.Support.Logging;
using Sumo.Support.Undomanager;
using Sumo.GUI.Charts.Popups;
using Sumo.GUI.Charts.Popups.Commands;
using Sumo.GUI.Basic.ScrollBars;
using Sumo.GUI.Basic.ToolTips;
using Sumo.GUI.Basic.InputFields;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Sumo.Logic.Plants;
using Sumo.Logic.Plants.Commands;
using Sumo.Support.Initialization;

namespace Sumo.GUI.Basic.Drawingboards
{
    /// <summary>
    /// Holds one gesture state in _dragging plus a rubber-band flag that can be active alongside
    /// it; most handlers branch on these two, so a new gesture needs a DragEnum value and matching
    /// cases in MouseMove, MouseUp and tm_scroller_Tick.
    /// </summary>
    internal class BasicDrawingBoard : UserControl
    {
        /// <summary>
        /// The current gesture, where DragEnum.None means idle; it is set on mouse down or by the
        /// rename and unit-creation entry points, and reset to None when the gesture ends or is
        /// cancelled by MouseLeave, CancelState or a right click.
        /// </summary>
        private DragEnum _dragging;
        /// <summary>
        /// Created in Init; until then most members would dereference null.
        /// </summary>
        private PlantView _plantview;
        private WorkingTable _table;

        /// <summary>
        /// Distance in table units within which a moved unit or a dragged pipe end lines up exactly
        /// with the matching pipe end; it is static, so every board shares it.
        /// </summary>
        protected static float _snapdistance = 10.0f;
        /// <summary>
        /// True from a left press on empty space until the next left release; while set, Paint
        /// draws the band between _mposstart and _mpos and MouseUp hands both corners to
        /// SelectRectangle.
        /// </summary>
        private bool _rectselect;
        /// <summary>
        /// Last mouse position in table coordinates; it is recomputed on move, scroll, zoom and
        /// wheel so hit tests match what is on screen.
        /// </summary>
        private PointF _mpos;
        /// <summary>
        /// Anchor of the current gesture in table coordinates: the fixed rubber-band corner, the
        /// board-drag origin, or the point where mi_paste_Click puts the top-left of pasted units.
        /// </summary>
        private PointF _mposstart;
        /// <summary>
        /// Last mouse position in control pixels, kept so _mpos can be recomputed after the view
        /// moves without a mouse event.
        /// </summary>
        private Point _mrealpos;

        private DyScrollBar _hscrollbar;
        private DyScrollBar _vscrollbar;

        /// <summary>
        /// While true PleaseRefresh does nothing; requests made meanwhile are dropped, not queued,
        /// so code that sets it repaints itself when it clears it.
        /// </summary>
        private bool _dontrefresh;
        /// <summary>
        /// Suppresses BasicDrawingBoard_Scroll while this class writes scrollbar values itself, so
        /// those writes do not feed back into the PlantView offsets.
        /// </summary>
        private bool _ignorescroll;

        private Pen _pn = new Pen(Color.Black);
        private ProcUnit _renamingunit;
        private Pipe _renamingpipe;
        /// <summary>
        /// The hover popup that follows the mouse; it is painted in screen pixels at the
        /// lower-right corner and is not in _popups until it is dragged.
        /// </summary>
        private Popup _currentpopup;
        /// <summary>
        /// The popup moved by the current PreparePopupMove or PopupMove gesture.
        /// </summary>
        private Popup _draggingpopup;
        /// <summary>
        /// Undo command for a popup drag, created on the first move step and executed once on
        /// release in MsUp_CheckPopups, so a whole drag is one undo step.
        /// </summary>
        private ICommand _commandPending;
        /// <summary>
        /// Offset from the grabbed object's anchor to the mouse while moving, or the vector from a
        /// unit's Location to the rotation handle while rotating.
        /// </summary>
        private Vector2D _dragVec = Vector2D.UnitX;
        /// <summary>
        /// Started when the cursor rests outside the hover popup; each tick rebuilds _currentpopup
        /// for whatever lies under the cursor.
        /// </summary>
        private Timer _popupTimer = new Timer();
        /// <summary>
        /// Popups pinned to the board, positioned in table coordinates; the last entry is painted
        /// on top, so hit tests walk the list backwards and bringing one to the front moves it to
        /// the end.
        /// </summary>
        private List<Popup> _popups = new List<Popup>();
        /// <summary>
        /// Formatted name of the last chosen popup tab, handed to each new hover popup so moving
        /// between objects keeps the same tab open.
        /// </summary>
        private string _popuptabname = "";

        /// <summary>
        /// Pixels the view scrolls per tm_scroller tick while a drag is near an edge; a value below
        /// 1 makes the tick stop the timer.
        /// </summary>
        private static float _drawingboardmovespeed = 30.0f;
        /// <summary>
        /// Width in pixels of the band along each edge that triggers automatic scrolling during
        /// drags.
        /// </summary>
        private static float _drawingboardmovemargin = 20.0f;

        /// <summary>
        /// Pick buffer with the control's pixel size; pipes are drawn into it with their identifier
        /// encoded as colour, so reading one pixel at the mouse tells which pipe is there.
        /// </summary>
        private Bitmap _pipebitmap;

        /// <summary>
        /// Combo text captured on KeyDown so KeyUp can tell whether the key changed the text.
        /// </summary>
        private string _searchtext = "";
        /// <summary>
        /// Index into the combo's item list for the next SearchNext call; every refilter sets it
        /// back to 0.
        /// </summary>
        private int _searchindex;
        /// <summary>
        /// Set while this class changes the combo selection itself, so SelectedIndexChanged does
        /// not start a search.
        /// </summary>
        private bool _ignoresearch;
        private ProcUnit _foundUnit;
        private Pipe _foundPipe;
        /// <summary>
        /// Wrapped around the found pipe's own style during painting to draw it in red.
        /// </summary>
        private RedPipeStyle _foundPipeStyle = new RedPipeStyle("RedPipeStyle");
        /// <summary>
        /// Set by MouseMove sub-handlers that need a repaint; MouseMove clears it before
        /// dispatching and repaints once at the end.
        /// </summary>
        private bool _refreshAtEnd;
        private bool _allowPipeConnections;
        private bool _allowRenameUnits;
        /// <summary>
        /// Fixed end of the preview line drawn while creating or reconnecting a pipe, in table
        /// coordinates.
        /// </summary>
        private PointF _pipeCreateStartPoint = new Point();
        /// <summary>
        /// Connector the pipe gesture started from; for reconnects its first pipe is the one whose
        /// end is moved.
        /// </summary>
        private Connector _pipeCreateStartCon;
        private string _debugmessage = "";
        private SolidBrush _br = new SolidBrush(Color.Black);

        private System.ComponentModel.IContainer components;
        internal ContextMenuStrip cm_conn;
        private ToolStripMenuItem mi_disconnectPipes;
        internal ContextMenuStrip cm_pipe;
        private ToolStripMenuItem mi_changePipeName;
        private ToolStripMenuItem mi_disconnectPipe;
        internal ContextMenuStrip cm_unit;
        private ToolStripMenuItem mi_deleteUnit;
        private ToolStripMenuItem mi_rotateAntiClockwise;
        private ToolStripMenuItem mi_rotateClockwise;
        private ToolStripMenuItem mi_renameUnit;
        private ToolStripMenuItem mi_horizontalmirror;
        private ToolStripMenuItem mi_verticalmirror;
        private ToolStripMenuItem mi_showname;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem mi_cut;
        private ToolStripMenuItem mi_copy;
        private ToolStripSeparator toolStripMenuItem3;
        internal ContextMenuStrip cm_space;
        private ToolStripMenuItem mi_paste;
        /// <summary>
        /// One-shot delay restarted on each unit move step; its tick tries to auto-connect nearby
        /// free connectors.
        /// </summary>
        private Timer tm_connect;
        /// <summary>
        /// Two-entry edit box used for renaming: entry 0 holds the name and entry 1 the label.
        /// </summary>
        private RollingTextBox tb_rolling;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem mi_hdistribute;
        private ToolStripMenuItem mi_vdistribute;
        /// <summary>
        /// Runs for the whole life of the board and acts only while a drag or rubber band is
        /// active.
        /// </summary>
        private Timer tm_scroller;
        private ToolStripMenuItem mi_showpipename;
        private PictureBox pb_seach;
        private ComboBox cb_search;

        /// <summary>
        /// Raised with translated text when a new name or label is rejected.
        /// </summary>
        public event EventHandler<StringEventArgs> Warning;

        /// <summary>
        /// Raised when the user tries an edit that is switched off, such as pasting or
        /// auto-connecting while plant modifiers are disabled.
        /// </summary>
        public event EventHandler<EventArgs> PlantModifyingBlink;

        /// <summary>
        /// Selection is on and popups and empty-port warnings are off by default; AllowMoveElements
        /// stays false until the owner sets it, so units cannot be moved or rotated out of the box.
        /// </summary>
        public BasicDrawingBoard()
        {
            InitializeComponent();

            AllowBasicUnitSelect = true;
            AllowRectangleUnitSelect = true;
            AllowPopupPanels = false;
            WarnEmptyPorts = false;

            // Every Refresh repaints the whole board, and double buffering keeps that from
            // flickering.
            DoubleBuffered = true;

            MouseWheel += new MouseEventHandler(BasicDrawingBoard_MouseWheel);
            MouseLeave += new EventHandler(BasicDrawingBoard_MouseLeave);

            MouseMove += new MouseEventHandler(BasicDrawingBoard_MouseMove);
            _popupTimer.Tick += new EventHandler(_popupTimer_Tick);
            // Half a second of resting before a hover popup is built.
            _popupTimer.Interval = 500;

            HoverFocusHelper.RegisterBreaker(tb_rolling);

            DragEnter += new DragEventHandler(BasicDrawingBoard_DragEnter);
            DragDrop += new DragEventHandler(BasicDrawingBoard_DragDrop);
        }

        /// <summary>
        /// Each dropped path whose lowercase name ends in "sumo" is passed on through
        /// ReceivedSumoFile, one event per file; other paths and other data formats are ignored.
        /// </summary>
        private void BasicDrawingBoard_DragDrop(object sender, DragEventArgs e)
        {
            // Find out if we have to do anything with the dragged data
            if (e.Data.GetDataPresent("FileNameW"))
            {
                foreach (string filename in (string[])e.Data.GetData("FileNameW"))
                {
                    if (filename.ToLowerInvariant().EndsWith("sumo"))
                    {
                        ReceivedSumoFile(this, new StringEventArgs(filename));
                    }
                }
            }
        }

        /// <summary>
        /// Offers a move effect as soon as one dropped path ends in "sumo"; with the effect left at
        /// None, Windows Forms would not raise DragDrop for this control.
        /// </summary>
        private void BasicDrawingBoard_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("FileNameW"))
            {
                foreach (string filename in (string[])e.Data.GetData("FileNameW"))
                {
                    if (filename.ToLowerInvariant().EndsWith("sumo"))
                    {
                        e.Effect = DragDropEffects.Move;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Binds the board to a table: builds the PlantView, registers menu items for translation,
        /// hooks undo, zoom and unit-deletion events, and creates the pick bitmap at the current
        /// size. It subscribes without unsubscribing, so it is meant to run once per board.
        /// </summary>
        public void Init(WorkingTable table)
        {
            _table = table;
            _plantview = new PlantView(_table);

            LanguageSupport lang = LanguageSupport.Instance();
            lang.AddControl(mi_deleteUnit, LanguageSupport.MenuItemText, "@TR_DRAWINGBOARD_CONTEXTMENU_UNIT_DELETE");
            lang.AddControl(mi_rotateAntiClockwise, LanguageSupport.MenuItemText, "@TR_DRAWINGBOARD_CONTEXTMENU_UNIT_ROTATEANTICLOCKWISE");
            lang.AddControl(mi_rotateClockwise, LanguageSupport.MenuItemText, "@TR_DRAWINGBOARD_CONTEXTMENU_UNIT_ROTATECLOCKWISE");
            lang.AddControl(mi_renameUnit, LanguageSupport.MenuItemText, "@TR_DRAWINGBOARD_CONTEXTMENU_UNIT_RENAME");
            lang.AddControl(mi_showname, LanguageSupport.MenuItemText, "@TR_DRAWINGBOARD_CONTEXTMENU_UNIT_SHOWNAME");
            lang.AddControl(mi_cut, LanguageSupport.MenuItemText, "@TR_DRAWINGBOARD_CONTEXTMENU_UNIT_CUT");
            lang.AddControl(mi_copy, LanguageSupport.MenuItemText, "@TR_DRAWINGBOARD_CONTEXTMENU_UNIT_COPY");
            lang.AddControl(mi_hdistribute, LanguageSupport.MenuItemText, "@TR_DRAWINGBOARD_CONTEXTMENU_UNIT_HDISTRIBUTE");
            lang.AddControl(mi_vdistribute, LanguageSupport.MenuItemText, "@TR_DRAWINGBOARD_CONTEXTMENU_UNIT_VDISTRIBUTE");
            lang.AddControl(mi_paste, LanguageSupport.MenuItemText, "@TR_DRAWINGBOARD_CONTEXTMENU_SPACE_PASTE");

            lang.AddControl(mi_disconnectPipe, LanguageSupport.MenuItemText, "@TR_DRAWINGBOARD_CONTEXTMENU_PIPE_DISCONNECT");
            lang.AddControl(mi_disconnectPipes, LanguageSupport.MenuItemText, "@TR_DRAWINGBOARD_CONTEXTMENU_CONN_DISCONNECTALL");
            lang.AddControl(mi_changePipeName, LanguageSupport.MenuItemText, "@TR_DRAWINGBOARD_CONTEXTMENU_PIPE_RENAME");
            lang.AddControl(mi_showpipename, LanguageSupport.MenuItemText, "@TR_DRAWINGBOARD_CONTEXTMENU_PIPE_SHOWNAME");

            lang.AddControl(mi_horizontalmirror, LanguageSupport.MenuItemText, "@TR_DRAWINGBOARD_CONTEXTMENU_UNIT_HORIZONTALMIRROR");
            lang.AddControl(mi_verticalmirror, LanguageSupport.MenuItemText, "@TR_DRAWINGBOARD_CONTEXTMENU_UNIT_VERTICALMIRROR");

            // All three undo events share one handler, so any executed, undone or redone command
            // repaints the board and re-announces the selection.
            UndoManager.Instance.Undone += new EventHandler<UndoableCommandEventArgs>(UndoManager_Undone);
            UndoManager.Instance.Redone += new EventHandler<UndoableCommandEventArgs>(UndoManager_Undone);
            UndoManager.Instance.Executed += new EventHandler<UndoableCommandEventArgs>(UndoManager_Undone);

            // Sized to the control; BasicDrawingBoard_Resize replaces it whenever the size
            // changes.
            _pipebitmap = new Bitmap(Width, Height);

            _table.UnitBeingDeleted += new EventHandler<ProcUnitArgs>(_table_UnitDeleted);
            _plantview.ZoomChanged += new EventHandler<FloatEventArgs>(_table_ZoomChanged);
        }

        /// <summary>
        /// May be raised off the UI thread, so it re-enters itself through Invoke first. It empties
        /// the image cache, copies the new offsets into the scrollbars with _ignorescroll set,
        /// drops the search highlight, recomputes the table point under the mouse and refits the
        /// scrollbar ranges.
        /// </summary>
        private void _table_ZoomChanged(object sender, FloatEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate { _table_ZoomChanged(sender, e); }));
                return;
            }

            ImageCache.ClearImageCache();
            _ignorescroll = true;
            if (_hscrollbar != null)
            {
                _hscrollbar.Value = _plantview.ScrollHorizontal;
                _hscrollbar.Refresh();
            }
            if (_vscrollbar != null)
            {
                _vscrollbar.Value = _plantview.ScrollVertical;
                _vscrollbar.Refresh();
            }
            _ignorescroll = false;
            _foundUnit = null;
            _foundPipe = null;
            // The same pixel now shows a different table point at the new zoom.
            _mpos = _plantview.TableCoords(_mrealpos.X, _mrealpos.Y);
            ForceBoundaryFix();
            PleaseRefresh();
        }

        /// <summary>
        /// Clears the hover popup and every pinned popup owned by the deleted unit; the
        /// ClosedPopupCommand is built before the list is replaced and executed only when at least
        /// one pinned popup was removed.
        /// </summary>
        private void _table_UnitDeleted(object sender, ProcUnitArgs e)
        {
            if (_currentpopup != null && _currentpopup.OwnerUnit == e.Unit)
            {
                _currentpopup = null;
            }

            ICommand command = new ClosedPopupCommand(_table.Project, this); //just in case if more popups needed to be removed
            List<Popup> newpopups = new List<Popup>();
            foreach (Popup p in _popups)
            {
                if (p.OwnerUnit != e.Unit)
                {
                    newpopups.Add(p);
                }
            }
            if (newpopups.Count != _popups.Count)
            {
                _popups = newpopups;
                UndoManager.Instance.Execute(command);
            }
        }

        /// <summary>
        /// Lets owners see whether a gesture is in progress.
        /// </summary>
        public DragEnum DraggingState
        {
            get { return _dragging; }
        }

        public static float SnapDistance 
        {
            get
            {
                return _snapdistance;
            }
            set
            {
                if (value != float.NaN)
                {
                    _snapdistance = value;
                }
            }
        }

        public static float DrawingBoardMoveSpeed
        {
            get
            {
                return _drawingboardmovespeed;
            }
            set
            {
                if (value != float.NaN)
                {
                    _drawingboardmovespeed = value;
                }
            }
        }

        public static float DrawingBoardMoveMargin
        {
            get
            {
                return _drawingboardmovemargin;
            }
            set
            {
                if (value != float.NaN)
                {
                    _drawingboardmovemargin = value;
                }
            }
        }

        /// <summary>
        /// The same flag that StartUpdate and StopUpdate set.
        /// </summary>
        public bool DoNotRefresh
        {
            get
            {
                return _dontrefresh;
            }
            set
            {
                _dontrefresh = value;
            }
        }

        /// <summary>
        /// Only pinned popups are cleared; the hover popup and gesture state stay as they are.
        /// </summary>
        public void Reset()
        {
            _popups.Clear();
        }

        /// <summary>
        /// Structural edits (cut, copy, paste, delete, disconnect and drag-connecting pipes) follow
        /// the argument, while renaming units and pipes is switched on in both cases; until this
        /// runs, _allowRenameUnits is false and ShowTextbox shows nothing.
        /// </summary>
        public void EnablePlantModifiers(bool enable)
        {
            mi_cut.Enabled = enable;
            mi_copy.Enabled = enable;
            mi_paste.Enabled = enable;
            mi_deleteUnit.Enabled = enable;
            mi_disconnectPipe.Enabled = enable;
            mi_disconnectPipes.Enabled = enable;

            _allowPipeConnections = enable;
            mi_changePipeName.Enabled = true;
            mi_renameUnit.Enabled = true;
            _allowRenameUnits = true;
        }

        /// <summary>
        /// Does nothing until the engine has a model. Hit tests run in the order connector, unit,
        /// pipe pixel, and a new Popup is built only when the object under the cursor differs from
        /// the current popup's owner, so resting on the same object keeps its popup and tab; a
        /// pipe-bitmap miss over empty board removes the popup.
        /// </summary>
        private void _popupTimer_Tick(object sender, EventArgs e)
        {
            if (!_table.Project.Engine.IsModelLoaded)
            {
                return;
            }

            // The hit tests below leave their result in Selected and SelectedConn, which are read
            // right after them; the user's primary unit is saved here and put back at the end.
            ProcUnit selected = _plantview.Selected;
            bool changed = false;
            if (_plantview.SelectConnector(_mpos.X, _mpos.Y) != null)
            {
                if (_currentpopup == null || _currentpopup.OwnerConn != _plantview.SelectedConn)
                {
                    _currentpopup = new Popup(_table.Project.Engine, _plantview.SelectedConn.Owner, _plantview.SelectedConn, _popuptabname);
                    // The tab the new popup opened on becomes the remembered tab for the next one.
                    _popuptabname = _currentpopup.Tabs.Root.Children[_currentpopup.SelectedTab].FormattedName;
                    changed = true;
                }
            }
            else if (_plantview.SelectUnit(_mpos.X, _mpos.Y) != null)
            {
                // A unit popup is also rebuilt when the current popup belongs to a connector of
                // the same unit.
                if (_currentpopup == null || _currentpopup.OwnerUnit != _plantview.Selected || _currentpopup.OwnerConn != null)
                {
                    _currentpopup = new Popup(_table.Project.Engine, _plantview.Selected, null, _popuptabname);
                    _popuptabname = _currentpopup.Tabs.Root.Children[_currentpopup.SelectedTab].FormattedName;
                    changed = true;
                }
            }
            else
            {
                // Pipes are found by reading the pick bitmap at the mouse pixel; the bounds check
                // keeps GetPixel inside the bitmap, and outside it nothing changes.
                PointF screenpos = _plantview.PictureBoxCoords(_mpos.X, _mpos.Y);
                if (screenpos.X >= 0 && screenpos.X < _pipebitmap.Width && screenpos.Y >= 0 && screenpos.Y < _pipebitmap.Height)
                {
                    int n = DConv.IDFromColor(_pipebitmap.GetPixel((int)screenpos.X, (int)screenpos.Y));
                    if (n >= 0 && _table.Pipes.ContainsKey(n))
                    {
                        // A pipe's popup is shown for its Output connector.
                        _plantview.SelectedConn = _table.Pipes[n].Output;
                        if (_currentpopup == null || _currentpopup.OwnerConn != _plantview.SelectedConn)
                        {
                            _currentpopup = new Popup(_table.Project.Engine, _plantview.SelectedConn.Owner, _plantview.SelectedConn, _popuptabname);
                            _popuptabname = _currentpopup.Tabs.Root.Children[_currentpopup.SelectedTab].FormattedName;
                            changed = true;
                        }
                    }
                    else
                    {
                        // changed is true only if a popup was visible, so idling over empty space
                        // causes no repaint.
                        changed = _currentpopup != null;
                        _currentpopup = null;
                    }
                }
            }

            _plantview.Selected = selected;
            if (changed)
            {
                PleaseRefresh();
            }
        }

        /// <summary>
        /// Pair with StopUpdate; repaints requested in between are dropped, so pass true to
        /// StopUpdate to catch up.
        /// </summary>
        public void StartUpdate()
        {
            _dontrefresh = true;
        }

        public void StopUpdate(bool refresh)
        {
            _dontrefresh = false;
            if (refresh)
            {
                PleaseRefresh();
            }
        }

        public PlantView PlantView
        {
            get { return _plantview; }
        }

        /// <summary>
        /// Returns the board's own list, so callers that change it change the pinned popups
        /// directly.
        /// </summary>
        public List<Popup> Popups
        {
            get { return _popups; }
        }

        public Popup CurrentPopup
        {
            get { return _currentpopup; }
        }

        /// <summary>
        /// Gates left-click selection in MouseClick only; presses in MouseDown still select.
        /// </summary>
        public bool AllowBasicUnitSelect { get; set; }

        /// <summary>
        /// Gates only the start of a rubber band in MouseDown.
        /// </summary>
        public bool AllowRectangleUnitSelect { get; set; }

        /// <summary>
        /// Turns on hover popups, pinned popup painting and popup clicks, and turns off the
        /// connector name tooltips.
        /// </summary>
        public bool AllowPopupPanels { get; set; }

        /// <summary>
        /// Gates moving and rotating units; a press on a unit still selects it when this is false.
        /// </summary>
        public bool AllowMoveElements { get; set; }

        /// <summary>
        /// Draws a warning icon beside each connector that has no pipe.
        /// </summary>
        public bool WarnEmptyPorts { get; set; }

        /// <summary>
        /// Raised once for each dropped file whose name ends in "sumo".
        /// </summary>
        public event EventHandler<StringEventArgs> ReceivedSumoFile;

        /// <summary>
        /// Either bar may be null. Old bars are detached and unsubscribed before the new ones are
        /// wired; both new bars are unbounded, start at the PlantView offsets, and get WheelShift
        /// set on the horizontal bar and cleared on the vertical one. ForceBoundaryFix then sets
        /// their ranges.
        /// </summary>
        public void SetScrollBars(DyScrollBar hscroll, DyScrollBar vscroll)
        {
            if (_hscrollbar != null)
            {
                _hscrollbar.AttachedToControl = null;
                _hscrollbar.ValueChanged -= new EventHandler(BasicDrawingBoard_Scroll);
            }
            if (_vscrollbar != null)
            {
                _vscrollbar.AttachedToControl = null;
                _vscrollbar.ValueChanged -= new EventHandler(BasicDrawingBoard_Scroll);
            }

            _hscrollbar = hscroll;
            _vscrollbar = vscroll;

            if (_hscrollbar != null)
            {
                _hscrollbar.SmallChange = 20;
                _hscrollbar.AttachedToControl = this;
                _hscrollbar.Bounded = false;
                _hscrollbar.Value = _plantview.ScrollHorizontal;
                _hscrollbar.ValueChanged += new EventHandler(BasicDrawingBoard_Scroll);
                _hscrollbar.WheelShift = true;
            }
            if (_vscrollbar != null)
            {
                _vscrollbar.SmallChange = 20;
                _vscrollbar.AttachedToControl = this;
                _vscrollbar.Bounded = false;
                _vscrollbar.Value = _plantview.ScrollVertical;
                _vscrollbar.ValueChanged += new EventHandler(BasicDrawingBoard_Scroll);
                _vscrollbar.WheelShift = false;
            }

            ForceBoundaryFix();
        }

        #region EventResponders
        /// <summary>
        /// Any wheel turn clears the search highlight, cancels a rubber band and commits an open
        /// rename. With Ctrl held the zoom grows by Delta times ZoomStep times
        /// MouseWheelMultiplier; with Delta 120, step 0.001 and multiplier 1, one notch adds 0.12,
        /// and a negative Delta zooms out.
        /// </summary>
        private void BasicDrawingBoard_MouseWheel(object sender, MouseEventArgs e)
        {
            _foundUnit = null;
            _foundPipe = null;
            _rectselect = false;

            if (tb_rolling.Visible)
            {
                EnterOnTextBox();
            }

            if ((ModifierKeys & Keys.Control) != 0)
            {
                _mrealpos = e.Location;
                _mpos = _plantview.TableCoords(e.X, e.Y);

                // TopLeftCorner zooms about table point (0,0); MousePosition, and any other
                // setting, zooms about the table point under the cursor.
                switch (SumoSettings.GUISettings.ZoomType)
	            {
                    case ZoomType.TopLeftCorner:
                        _plantview.ZoomAt(0, 0, _plantview.Zoom + e.Delta * SumoSettings.GUISettings.ZoomStep * SumoSettings.GUISettings.MouseWheelMultiplier);
                    break;
                    case ZoomType.MousePosition:
                    default:
                        _plantview.ZoomAt(_mpos.X, _mpos.Y, _plantview.Zoom + e.Delta * SumoSettings.GUISettings.ZoomStep * SumoSettings.GUISettings.MouseWheelMultiplier);
                    break;
	            }
            }
        }

        /// <summary>
        /// Leaving the board cancels a drag or rubber band instead of completing it: a left release
        /// is simulated to end the gesture, any command that produced is undone and removed from
        /// redo, and the earlier selection is restored. Nothing happens while the rename box is
        /// open.
        /// </summary>
        private void BasicDrawingBoard_MouseLeave(object sender, EventArgs e)
        {
            if (tb_rolling.Visible)
            {
                return;
            }

            if (_dragging != DragEnum.None || _rectselect)
            {
                // The last executed command is compared before and after the simulated release to
                // learn whether it created one.
                ICommand phase1 = UndoManager.Instance.GetLastExecutedInContext(null);
                List<ProcUnit> seldcop = new List<ProcUnit>(_plantview.SelectedUnits);
                ProcUnit uu = _plantview.Selected;
                MouseEventArgs mea = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
                BasicDrawingBoard_MouseUp(this, mea);
                if (UndoManager.Instance.GetLastExecutedInContext(null) != phase1)
                {
                    UndoManager.Instance.Undo(null);
                    UndoManager.Instance.DropRedoCommand(null);
                }
                _plantview.ClearUnitSelection();
                foreach (ProcUnit unit in seldcop)
                {
                    _plantview.AddUnitToSelection(unit);
                }
                _plantview.Selected = uu;
                _plantview.Ev_SelectionChanged();

                _dragging = DragEnum.None;
                PleaseRefresh();
            }

            // No hover popup is built while the mouse is outside the board.
            _popupTimer.Stop();
        }

        /// <summary>
        /// Undo events can come from other threads, so the handler re-invokes itself on the UI
        /// thread before repainting and re-announcing the selection.
        /// </summary>
        void UndoManager_Undone(object sender, UndoableCommandEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate { UndoManager_Undone(sender, e); }));
                return;
            }

            PleaseRefresh();
            _plantview.Ev_SelectionChanged();
        }

        /// <summary>
        /// Copies both scrollbar values into the PlantView whichever one moved, so it expects both
        /// bars to have been passed to SetScrollBars. Open renames are committed first because the
        /// box would no longer sit over its object.
        /// </summary>
        private void BasicDrawingBoard_Scroll(object sender, EventArgs e)
        {
            if (_ignorescroll)
            {
                return;
            }

            if (tb_rolling.Visible)
            {
                EnterOnTextBox();
            }

            _plantview.ScrollHorizontal = _hscrollbar.Value;
            _plantview.ScrollVertical = _vscrollbar.Value;
            // The same pixel shows another table point after scrolling, so hit tests need the new
            // one.
            _mpos = _plantview.TableCoords(_mrealpos.X, _mrealpos.Y);
            _foundUnit = null;
            _foundPipe = null;

            ForceBoundaryFix();
            PleaseRefresh();
        }

        /// <summary>
        /// Paints in layers: plantwide marker and debug text in pixels, units and pipes in scrolled
        /// space, then rubber band and pipe preview, the hover popup in pixels, and last the red
        /// locator circle. Each scrolled layer is wrapped in Save and Restore so its transforms do
        /// not leak into the next.
        /// </summary>
        private void BasicDrawingBoard_Paint(object sender, PaintEventArgs e)
        {
            if (_table == null)
            {
                return;
            }

            // Icon side of 30 pixels scaled for DPI; the debug text starts just right of it.
            float ss = 30.0f * Constants.DPI.DPIScale;
            // The marker appears only when the project's plantwide checksum differs from the
            // template checksum.
            if(_table.Project.PlantwideMD5 != Constants.Versioning.PlantwideTemplateMD5)
            {
                e.Graphics.DrawImage(ImageCache.GetBitmap("PlantwideOnBDBoard", ImageCache.Plantwide, (int)ss, (int)ss), 5, 5);
            }
            
            e.Graphics.DrawString(_debugmessage, Font, new SolidBrush(Color.Black), 10f + ss, 10);

            System.Drawing.Drawing2D.GraphicsState state = e.Graphics.Save();
            paintUnitsAndPipes(e.Graphics);
            e.Graphics.Restore(state);

            state = e.Graphics.Save();
            e.Graphics.TranslateTransform(-_plantview.ScrollHorizontal, -_plantview.ScrollVertical);
            // The band is built from both corners in either drag direction: corners (50,80) and
            // (20,10) give origin (20,10) and size 30 by 70, all multiplied by zoom.
            if (_rectselect)
            {
                e.Graphics.DrawRectangle(_pn,
                    (_mpos.X < _mposstart.X ? _mpos.X : _mposstart.X) * _plantview.Zoom,
                    (_mpos.Y < _mposstart.Y ? _mpos.Y : _mposstart.Y) * _plantview.Zoom,
                    Math.Abs(_mpos.X - _mposstart.X) * _plantview.Zoom,
                    Math.Abs(_mpos.Y - _mposstart.Y) * _plantview.Zoom);
            }

            // Straight preview from the fixed pipe end to the mouse while a pipe is created or one
            // of its ends is being moved.
            if (_dragging == DragEnum.Pipe || _dragging == DragEnum.PipeReconnectInput || _dragging == DragEnum.PipeReconnectOutput)
            {
                e.Graphics.DrawLine(_pn, _mpos.X * _plantview.Zoom, _mpos.Y * _plantview.Zoom, _pipeCreateStartPoint.X * _plantview.Zoom, _pipeCreateStartPoint.Y * _plantview.Zoom);
            }

            e.Graphics.Restore(state);

            if (AllowPopupPanels && _table.Project.Engine.IsModelLoaded)
            {
                if (_currentpopup != null)
                {
                    // The hover popup sits 4 pixels in from the board's lower-right corner.
                    _currentpopup.Paint(e.Graphics, Width - _currentpopup.Size.Width - 4, Height - _currentpopup.Size.Height - 4);
                }

                // While a tooltip is up, the popup hit test is rerun on each paint so the tooltip
                // text and position follow the repainted popup.
                if (ToolTipWindow.IsVisible)
                {
                    Point pos = PointToClient(Cursor.Position);
                    MsMove_CheckPopups(pos.X, pos.Y);
                }
            }

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            // SearchFor and SearchNext center the found unit, so the circle is drawn around the
            // control's middle; its radius is 0.6 of the unit's larger side in pixels, so a 60 by
            // 40 unit at zoom 2 gets radius 72.
            if (_foundUnit != null)
            {
                //for movement locator
                _pn.Color = Color.Red;
                _pn.Width = 5 * PlantView.Zoom;
                float l = (_foundUnit.Width > _foundUnit.Height) ? _foundUnit.Width : _foundUnit.Height;
                l *= 0.6f * PlantView.Zoom;
                e.Graphics.DrawEllipse(_pn, Width / 2 - l, Height / 2 - l, 2 * l, 2 * l);
                _pn.Width = 1;
            }
        }

        /// <summary>
        /// Each call clears the pick bitmap to black and redraws it together with the visible
        /// plant, using the same scroll translation on both surfaces. Antialiasing stays off on the
        /// pick surface so each pipe's pixels keep the exact colour of its code.
        /// </summary>
        private void paintUnitsAndPipes(Graphics gr)
        {
            Graphics gr2 = Graphics.FromImage(_pipebitmap);
            _br.Color = Color.Black;
            gr2.FillRectangle(_br, 0, 0, _pipebitmap.Width, _pipebitmap.Height);

            float zoom = 1f;
            gr.TranslateTransform(-_plantview.ScrollHorizontal, -_plantview.ScrollVertical);
            gr2.TranslateTransform(-_plantview.ScrollHorizontal, -_plantview.ScrollVertical);

            bool scaletext = Support.Initialization.INIManager.Instance.GetBoolean("ScaleText");
            zoom = _plantview.Zoom;
            gr.SmoothingMode = SmoothingMode.AntiAlias;
            gr2.SmoothingMode = SmoothingMode.None;

            foreach (ProcUnit p in _table.Units.Values)
            {
                // Only the primary unit keeps its rotation preview angle; every other unit is
                // reset to 0 before painting.
                if (p != _plantview.Selected)
                {
                    p.SpecAngles = 0;
                }

                p.Paint(gr, zoom, false);
   
                if (WarnEmptyPorts)
                {
                    foreach (Connector con in p.Connectors)
                    {
                        // The icon goes on the side where the connector sits, chosen by the larger
                        // offset relative to unit size; an offset of (20,2) from Location on a 40
                        // by 20 unit gives 0.5 against 0.1, so the icon goes to the right.
                        if (con.Pipes.Count == 0)
                        {
                            float dist_x = (con.AbsPos.X - p.Location.X) / p.Width;
                            float dist_y = (con.AbsPos.Y - p.Location.Y) / p.Height;
                            Vector2D dir;
                            if (Math.Abs(dist_x) > Math.Abs(dist_y))
	                        {
		                        dir = dist_x > 0 ? Vector2D.UnitX : -1f*Vector2D.UnitX;
	                        }
                            else
                            {
                                dir = dist_y > 0 ? Vector2D.UnitY : -1f*Vector2D.UnitY;
                            }
                            // The icon's center is placed 1.2 icon widths out from the connector
                            // along that direction.
                            float ww = Properties.Resources.newmsg.Width;
                            // With ScaleText the position and the icon size are multiplied by
                            // zoom; otherwise neither is, and the icon keeps its pixel size.
                            if (scaletext)
                            {
                                dir = ((dir * ww) * 1.2f + con.AbsPos) * zoom;
                                gr.DrawImage(Properties.Resources.warning, dir.X - ww / 2 * zoom, dir.Y - ww / 2 * zoom, Properties.Resources.warning.Width * zoom, Properties.Resources.warning.Height * zoom);
                            }
                            else
                            {
                                dir = (dir * ww) * 1.2f + con.AbsPos;
                                gr.DrawImage(Properties.Resources.warning, dir.X - ww / 2, dir.Y - ww / 2);
                            }
                        }
                    }
                }
            }

            foreach (Pipe pp in _table.Pipes.Values)
            {
                // The found pipe is painted once with the red style wrapped around its own, and
                // its own style is put back straight after.
                if (pp == _foundPipe)
                {
                    PipeStyle p = pp.PipeStyle;
                    _foundPipeStyle.Inner = p;
                    pp.PipeStyle = _foundPipeStyle;
                    pp.Paint(gr, zoom, true);
                    pp.PipeStyle = p;
                }
                else if (pp == _plantview.SelectedPipe)
                {
                    // HighlightedPipe paint instead of Selected
                    float oldw = pp.PipeStyle.Width;
                    // The highlighted pipe is painted twice as wide but never thinner than 2
                    // pixels: width 0.5 at zoom 1 doubles to 1, so 2 / zoom = 2 is used instead;
                    // the old width is restored after painting.
                    pp.PipeStyle.Width *= 2;
                    if (pp.PipeStyle.Width * zoom < 2)
                    {
                        pp.PipeStyle.Width = 2 / zoom;
                    }
                    pp.Paint(gr, zoom, true);
                    pp.PipeStyle.Width = oldw;
                }
                else
                {
                    pp.Paint(gr, zoom, true);
                }
                
                // DrawPipeID runs for every pipe, whichever branch painted it, writing its id
                // colour into the pick surface.
                pp.PipeStyle.DrawPipeID(gr2, zoom, pp, 1.2f);
            }
                        
            // With ScaleText the names are drawn at zoom 1 under a scale transform, so text grows
            // with zoom; otherwise positions are multiplied by zoom and text stays at its font
            // size.
            if (scaletext)
            {
                zoom = 1f;
                gr.ScaleTransform(_plantview.Zoom, _plantview.Zoom);
                gr2.ScaleTransform(_plantview.Zoom, _plantview.Zoom);
            }

            foreach (Pipe p in _table.Pipes.Values)
            {
                if (p.ShowName)
                {
                    p.PaintName(gr, zoom);
                }
            }

            foreach (ProcUnit p in _table.Units.Values)
            {
                if (p.ShowName)
                {
                    p.PaintName(gr, p.Location.X * zoom, p.Location.Y * zoom, p.Size.Width * zoom, p.Size.Height * zoom, p.Rotates);
                }
            }

            // The red selection frame has four 5-pixel squares at the corners and four lines
            // around the unit, kept one font height clear of its top and bottom.
            _pn.Color = Color.Red;
            float h = Constants.DPI.DefaultFontHeight;
            foreach (ProcUnit p in _plantview.SelectedUnits)
            {
                // The unit being rotated shows a circle through the rotation handle and a small
                // dot at the handle instead of the frame.
                if (_dragging == DragEnum.UnitRotate && p == _plantview.Selected)
                {
                    float l = _dragVec.Length;
                    gr.DrawEllipse(_pn, p.Location.X - l, p.Location.Y - l, l * 2, l * 2);
                    gr.DrawEllipse(_pn, p.Location.X + _dragVec.X - 3, p.Location.Y + _dragVec.Y - 3, 5, 5);
                }
                else
                {
                    gr.DrawRectangle(_pn, p.Left * zoom - 8, p.Top * zoom - h - 4, 5, 5);
                    gr.DrawRectangle(_pn, p.Left * zoom + p.Width * zoom + 3, p.Top * zoom - h - 4, 5, 5);
                    gr.DrawRectangle(_pn, p.Left * zoom - 8, p.Top * zoom + p.Height * zoom + h + 3, 5, 5);
                    gr.DrawRectangle(_pn, p.Left * zoom + p.Width * zoom + 3, p.Top * zoom + p.Height * zoom + h + 3, 5, 5);
                    gr.DrawLine(_pn, p.Left * zoom, p.Top * zoom - h - 2, p.Left * zoom + p.Width * zoom, p.Top * zoom - h - 2);
                    gr.DrawLine(_pn, p.Left * zoom - 5, p.Top * zoom - h + 4, p.Left * zoom - 5, p.Top * zoom + p.Height * zoom + h);
                    gr.DrawLine(_pn, p.Left * zoom, p.Top * zoom + p.Height * zoom + 5 + h, p.Left * zoom + p.Width * zoom, p.Top * zoom + p.Height * zoom + 5 + h);
                    gr.DrawLine(_pn, p.Left * zoom + p.Width * zoom + 5, p.Top * zoom - h + 4, p.Left * zoom + p.Width * zoom + 5, p.Top * zoom + p.Height * zoom + h);
                }
            }

            // Pinned popups are drawn inside the same transform as the plant, so they scroll with
            // it and, with ScaleText, scale with it.
            if (AllowPopupPanels)
            {
                foreach (Popup p in _popups)
                {
                    p.Paint(gr, p.X, p.Y);
                }
            }

            // Only the Graphics is disposed; the bitmap stays for later hit tests.
            gr2.Dispose();
        }
        #endregion

        #region MouseEvents
        #region MouseMove
        /// <summary>
        /// Any move stops the hover timer, and MsMove_None restarts it when the cursor is outside
        /// the hover popup. A pressed unit becomes a real move only on its first move, so a click
        /// without motion moves nothing. Some sub-handlers set _refreshAtEnd instead of repainting,
        /// and one repaint follows here.
        /// </summary>
        private void BasicDrawingBoard_MouseMove(object sender, MouseEventArgs e)
        {
            _mrealpos = e.Location;
            _mpos = _plantview.TableCoords(e.X, e.Y);
            _popupTimer.Stop();

            if (_dragging == DragEnum.PrepareUnitMove)
            {
                _dragging = DragEnum.UnitMove;
            }
            
            _refreshAtEnd = false;

            switch (_dragging)
            {
                case DragEnum.Pipe:
                case DragEnum.PipeReconnectInput:
                case DragEnum.PipeReconnectOutput:
                    MsMove_Pipe(e.X, e.Y);
                    break;
                case DragEnum.None:
                    MsMove_None(e.X, e.Y);
                    break;
                case DragEnum.PipePointDrag:
                    MsMove_PipeDragPoint();
                    break;
                case DragEnum.UnitMove:
                case DragEnum.CreateUnit:
                    MsMove_UnitMove();
                    break;
                case DragEnum.DragBoard:
                    MsMove_DragBoard(e.Location);
                    break;
                case DragEnum.UnitRotate:
                    MsMove_UnitRotate();
                    break;
                case DragEnum.PopupMove:
                case DragEnum.PreparePopupMove:
                    MsMove_PopupMove();
                    break;
            }

            if (_rectselect || _refreshAtEnd)
            {
                PleaseRefresh();
            }
        }

        /// <summary>
        /// The first step of a drag creates the pending undo command and, when a hover popup is
        /// dragged, pins it by adding it to _popups and clearing _currentpopup. The popup follows
        /// the mouse minus the grab offset, so offset (5,3) with the mouse at (100,50) puts its
        /// corner at (95,47).
        /// </summary>
        private void MsMove_PopupMove()
        {
            if (_draggingpopup == null)
            {
                return;
            }

            if (_commandPending == null)
            {
                _commandPending = new DraggedPopupCommand(_table.Project, this, _draggingpopup);
            }

            if (!_draggingpopup.Attached)
            {
                _draggingpopup.Attached = true;
                _popups.Add(_draggingpopup);
                _currentpopup = null;
            }
            _draggingpopup.X = _mpos.X - _dragVec.X;
            _draggingpopup.Y = _mpos.Y - _dragVec.Y;
            // On the first step the popup is moved to the end of the list so it is painted on top
            // while dragged.
            if (_dragging == DragEnum.PreparePopupMove)
            {
                Popup tmp = _draggingpopup;
                _popups.Remove(_draggingpopup);
                _popups.Add(tmp);
            }
            _dragging = DragEnum.PopupMove;
            PleaseRefresh();
        }

        /// <summary>
        /// Shows or updates the value tooltip for the popup row under the cursor, a row matching
        /// when the y lies strictly between its Top and Bottom. The hover popup is tested in pixels
        /// and a hit on its body or a tab button returns false; pinned popups are tested in table
        /// coordinates but leave the result true, so callers arm the popup timer anywhere outside
        /// the hover popup.
        /// </summary>
        private bool MsMove_CheckPopups(float curx, float cury)
        {
            bool needreset = true;

            if (_currentpopup != null)
            {
                System.Drawing.PointF p = new PointF(curx, cury);
                RectangleF f = _currentpopup.LastBoundaries;
                if (f.Contains(p))
                {
                    foreach (PopupEntry entry in _currentpopup.FullValues)
                    {
                        if (cury > entry.Top && cury < entry.Bottom)
                        {
                            if (ToolTipWindow.IsVisible)
                            {
                                ToolTipWindow.UpdateToolTip(string.Format("{0} ({1})", entry.Name, entry.Unit), entry.FullValue);
                                f = _currentpopup.LastBoundaries;
                                ToolTipWindow.UpdateToolTipPosition((int)(f.Left), (int)(entry.Top), (int)(f.Right), (int)(entry.Bottom), (int)curx, (int)cury);
                            }
                            else
                            {
                                f = _currentpopup.LastBoundaries;
                                ToolTipWindow.ShowToolTip(string.Format("{0} ({1})", entry.Name, entry.Unit), entry.FullValue, (int)(f.Left), (int)(entry.Top), (int)(f.Right), (int)(entry.Bottom), (int)curx, (int)cury);
                            }
                            break;
                        }
                    }
                    needreset = false;
                }
                else
                {
                    foreach (RectangleF rf in _currentpopup.LastButtonBoundaries)
                    {
                        if (rf.Contains(p))
                        {
                            needreset = false;
                            break;
                        }
                    }
                }
            }

            if (!needreset)
            {
                return false;
            }

            // Pinned popups live in table space, so the cursor is converted first; the first popup
            // in list order containing it is used and the loop stops there.
            PointF tcoord = _plantview.TableCoords(curx, cury);
            foreach (Popup popup in Popups)
            {
                RectangleF f = popup.LastBoundaries;
                if (f.Contains(tcoord))
                {
                    foreach (PopupEntry entry in popup.FullValues)
                    {
                        if (tcoord.Y > entry.Top && tcoord.Y < entry.Bottom)
                        {
                            if (ToolTipWindow.IsVisible)
                            {
                                ToolTipWindow.UpdateToolTip(string.Format("{0} ({1})", entry.Name, entry.Unit), entry.FullValue);
                                f = popup.LastBoundaries;
                                ToolTipWindow.UpdateToolTipPosition((int)(f.Left), (int)(entry.Top), (int)(f.Right), (int)(entry.Bottom), (int)curx, (int)cury);
                            }
                            else
                            {
                                f = popup.LastBoundaries;
                                ToolTipWindow.ShowToolTip(string.Format("{0} ({1})", entry.Name, entry.Unit), entry.FullValue, (int)(f.Left * _plantview.Zoom), (int)(entry.Top * _plantview.Zoom),
                                    (int)(f.Right * _plantview.Zoom), (int)(entry.Bottom * _plantview.Zoom), (int)(tcoord.X * _plantview.Zoom), (int)(cury * _plantview.Zoom));
                            }
                            break;
                        }
                    }
                    break;
                }
            }

            return needreset;
        }

        /// <summary>
        /// While a pipe end is dragged, the connector under the cursor becomes SelectedConn, and
        /// moving onto a different connector shows its translated name unless popups are on; off
        /// any connector the selection is cleared.
        /// </summary>
        private void MsMove_Pipe(float curx, float cury)
        {
            _refreshAtEnd = true;
            Connector selectedconn = _plantview.SelectedConn;
            if (_plantview.SelectConnector(_mpos.X, _mpos.Y) != null)
            {
                if (selectedconn != _plantview.SelectedConn)
                {
                    selectedconn = _plantview.SelectedConn;

                    // The tooltip area is the connector's square converted to pixels: AbsPos x
                    // 100, radius 4, zoom 2 and scroll 50 give left 200 - 8 - 50 = 142 and right
                    // 158.
                    PointF screenpos = _plantview.PictureBoxCoords(_mpos.X, _mpos.Y);

                    float conrad = selectedconn.Owner.Shared.ConnectorRadius * _plantview.Zoom;
                    float hsc = _plantview.ScrollHorizontal;
                    float vsc = _plantview.ScrollVertical;
                    float x = selectedconn.AbsPos.X * _plantview.Zoom;
                    float y = selectedconn.AbsPos.Y * _plantview.Zoom;
                    if (!AllowPopupPanels)
                    {
                        ToolTipWindow.ShowToolTip("", selectedconn.TranslatedName, (int)(x - conrad - hsc), (int)(y - conrad - vsc), (int)(x + conrad - hsc), (int)(y + conrad - vsc), (int)screenpos.X, (int)screenpos.Y);
                    }
                }
            }
            else
            {
                _plantview.SelectedConn = null;
            }
        }

        /// <summary>
        /// Handles hovering with no gesture: sets the cursor (cross over a pipe part other than its
        /// midpoint, hand in a selected unit's rotate margin, arrow otherwise), retries pipe hits
        /// through the pick bitmap, shows connector names and the marks tooltip under units, and
        /// arms the hover popup timer.
        /// </summary>
        private void MsMove_None(float curx, float cury)
        {
            Connector selconn = _plantview.SelectedConn;
            Pipe selpipe = _plantview.SelectedPipe;

            if (_plantview.SelectPipe(_mpos.X, _mpos.Y) != null && _plantview.SelectedPipePart != PipeSelection.MidPoint)
            {
                Cursor = Cursors.Cross;
            }
            else if (SelectPUMargin(_mpos) != null)
            {
                Cursor = Cursors.Hand;
            }
            else
            {
                Cursor = Cursors.Arrow;
            }

            // The geometric pipe test missed; the pixel under the mouse in the pick bitmap may
            // still name a pipe.
            if (_plantview.SelectedPipe == null)
            {
                _plantview.SelectedPipe = SelectPipe(_mrealpos.X, _mrealpos.Y);
            }

            // A repaint is requested only when the highlighted pipe changed, so plain moves over
            // empty space do not redraw.
            if (selpipe != _plantview.SelectedPipe)
            {
                _refreshAtEnd = true;
            }

            if (_plantview.SelectConnector(_mpos.X, _mpos.Y) != null)
            {
                if (selconn != _plantview.SelectedConn)
                {
                    selconn = _plantview.SelectedConn;

                    PointF screenpos = _plantview.PictureBoxCoords(_mpos.X, _mpos.Y);

                    float conrad = selconn.Owner.Shared.ConnectorRadius * _plantview.Zoom;
                    float hsc = _plantview.ScrollHorizontal;
                    float vsc = _plantview.ScrollVertical;
                    float x = selconn.AbsPos.X * _plantview.Zoom;
                    float y = selconn.AbsPos.Y * _plantview.Zoom;
                    if (!AllowPopupPanels)
                    {
                        ToolTipWindow.ShowToolTip("", selconn.TranslatedName, (int)(x - conrad - hsc), (int)(y - conrad - vsc), (int)(x + conrad - hsc), (int)(y + conrad - vsc), (int)screenpos.X, (int)screenpos.Y);
                    }
                }
            }
            else
            {
                _plantview.SelectedConn = null;
            }

            // The marks tooltip is tested only off connectors, in a strip 20 table units tall
            // directly below each unit.
            if (_plantview.SelectedConn == null)
            {
                foreach (ProcUnit pu in _table.Units.Values)
                {
                    if (this._mpos.X >= pu.Left && this._mpos.X <= pu.Left + pu.Width && this._mpos.Y >= pu.Top + pu.Height && this._mpos.Y <= pu.Top + pu.Height + 20)
                    {
                        if (pu.CustomParameters.Count > 0 || pu.ShowManualMark || pu.InputData.Count > 0)
                        {
                            // Each mark appends ", " and its text, and Substring(2) drops the
                            // leading separator: two marks give ", A, B" and then "A, B"; the test
                            // above guarantees at least one mark.
                            string toolTip = "";
                            if (pu.ShowManualMark)
                            {
                                toolTip += ", " + Support.Conversion.LanguageSupport.Instance().Translate("@TR_DRAWINGBOARD_MARK_MANUAL", new string[0]);
                            }
                            if(pu.InputData.Count > 0)
                            {
                                bool any = false;
                                // The dynamic-input mark reads enabled if any of the unit's input
                                // tables is enabled, and disabled otherwise.
                                foreach (InputDataTable iit in pu.InputData)
                                {
                                    if (iit.Enabled)
                                    {
                                        any = true;
                                        break;
                                    }
                                }

                                if (any)
                                {
                                    toolTip += ", " + Support.Conversion.LanguageSupport.Instance().Translate("@TR_DRAWINGBOARD_MARK_DYNAMICINPUT", new string[0]);
                                }
                                else
                                {
                                    toolTip += ", " + Support.Conversion.LanguageSupport.Instance().Translate("@TR_DRAWINGBOARD_MARK_DYNAMICINPUT_DISABLED", new string[0]);
                                }
                            }

                            if (pu.CustomParameters.Count > 0)
                            {
                                toolTip += ", " + Support.Conversion.LanguageSupport.Instance().Translate("@TR_DRAWINGBOARD_MARK_LOCALMODELPARAMS", new string[0]);
                            }

                            PointF screenpos = _plantview.PictureBoxCoords(this._mpos.X, this._mpos.Y);
                            ToolTipWindow.ShowToolTip("Marks", toolTip.Substring(2), (int)(pu.Left * _plantview.Zoom), (int)((pu.Top + pu.Height) * _plantview.Zoom), (int)((pu.Left + pu.Width) * _plantview.Zoom), (int)((pu.Top + pu.Height + 20) * _plantview.Zoom), (int)(screenpos.X), (int)(screenpos.Y));
                        }
                    }
                }
            }

            // True from MsMove_CheckPopups means the cursor is not on the hover popup, so the
            // timer is armed to rebuild it.
            if (AllowPopupPanels && MsMove_CheckPopups(curx, cury))
            {
                _popupTimer.Start();
            }
        }

        /// <summary>
        /// Scrolls by how far the table point under the cursor has moved from the start, in pixels,
        /// which pulls the start point back under the cursor, so _mposstart never needs updating.
        /// Grabbed at x 100 and now over x 110 at zoom 2, the bar moves back 20 pixels and x 100 is
        /// under the cursor again.
        /// </summary>
        private void MsMove_DragBoard(Point realmousepos)
        {
            _dontrefresh = true;
            if (_hscrollbar != null)
            {
                _hscrollbar.Value -= (int)((_mpos.X - _mposstart.X) * _plantview.Zoom);
            }
            if (_vscrollbar != null)
            {
                _vscrollbar.Value -= (int)((_mpos.Y - _mposstart.Y) * _plantview.Zoom);
            }
            _mpos = _plantview.TableCoords(realmousepos.X, realmousepos.Y);
            _dontrefresh = false;
            PleaseRefresh();
        }

        /// <summary>
        /// Places a unit that is being created from outside the board: switches to CreateUnit,
        /// anchors the grab at the unit's center, hides the search box and moves the selection to
        /// the given table point. A repeat call at the same point in CreateUnit does nothing.
        /// </summary>
        public void MsCreate_UnitMove(PointF mousepos)
        {
            if (_plantview.Selected == null)
            {
                return;
            }
            if (_dragging != DragEnum.CreateUnit || _mpos != mousepos)
            {
                _mpos = mousepos;
                _dragging = DragEnum.CreateUnit;
                _dragVec.X = _plantview.Selected.Width / 2;
                _dragVec.Y = _plantview.Selected.Height / 2;
                cb_search.Hide();
                MsMove_UnitMove();
            }
        }

        /// <summary>
        /// Ends creation; StopMoveSelectedUnits gets false here, while a normal move passes true on
        /// release.
        /// </summary>
        public void MsCreate_UnitDropped()
        {
            _dragging = DragEnum.None;
            _plantview.StopMoveSelectedUnits(false);
        }

        /// <summary>
        /// The handle vector is re-aimed at the mouse with its length kept, and the angle between
        /// old and new vectors, in degrees, is subtracted from the unit's preview angle; 0.1 radian
        /// is about 5.73 degrees. Only SpecAngles changes here; the real rotation is issued on
        /// release.
        /// </summary>
        private void MsMove_UnitRotate()
        {
            if (AllowMoveElements && _plantview.Selected != null)
            {
                Vector2D newvec = (Vector2D)_mpos - _plantview.Selected.Location;
                newvec.SetLength(_dragVec.Length);
                float alpharelative = _dragVec.Angle(newvec);
                _plantview.Selected.SpecAngles -= alpharelative * 180 / (float)Math.PI;
                _dragVec = newvec;
                PleaseRefresh();
            }
        }

        /// <summary>
        /// Moves every selected unit by the shift that brings the primary unit's top-left to the
        /// mouse minus the grab offset, after snapping. tm_connect is stopped and restarted on each
        /// step, so auto-connection fires only once the mouse pauses for its interval.
        /// </summary>
        private void MsMove_UnitMove()
        {
            if (AllowMoveElements)
            {
                tm_connect.Stop();
                if (_plantview.Selected != null)
                {
                    float x = _mpos.X - _dragVec.X;
                    float y = _mpos.Y - _dragVec.Y;

                    // xx and yy are the amounts later subtracted from each selected unit's Left
                    // and Top.
                    float xx = _plantview.Selected.Left - x;
                    float yy = _plantview.Selected.Top - y;

                    foreach (Connector c in _plantview.Selected.Connectors)
                    {
                        // For each connector with exactly one pipe to an unselected unit, a shift
                        // that leaves the two pipe ends within SnapDistance on an axis is adjusted
                        // to line them up: ends at x 100 and 95 with shift 3 would land at 97,
                        // within 10 of 95, so the shift becomes 5 and the end lands on 95.
                        if (c.Pipes.Count == 1)
                            {
                            Connector rx = c.Pipes[0].OtherConnector(c);
                            if (!_plantview.SelectedUnits.Contains(rx.Owner))
                            {
                                PointF outp = c.Pipes[0].GetDragPoint(c);
                                PointF inpp = c.Pipes[0].GetDragPoint(rx);
                                float kx = outp.X - xx;
                                float ky = outp.Y - yy;
                                if (Math.Abs(kx - inpp.X) < SnapDistance)
                                {
                                    xx = outp.X - inpp.X;
                                }
                                if (Math.Abs(ky - inpp.Y) < SnapDistance)
                                {
                                    yy = outp.Y - inpp.Y;
                                }
                            }
                        }
                    }

                    foreach (ProcUnit pu in _plantview.SelectedUnits)
                    {
                        pu.Left -= xx;
                        pu.Top -= yy;
                    }

                    _plantview.StartMoveSelectedUnits();
                    PleaseRefresh();
                    tm_connect.Start();
                }
            }
        }

        /// <summary>
        /// Drags the chosen end of the selected pipe; each axis snaps to the other end when within
        /// SnapDistance, making the pipe exactly horizontal or vertical. With the other end at
        /// (200,50) and the mouse at (140,56) the end goes to (140,50).
        /// </summary>
        private void MsMove_PipeDragPoint()
        {
            _plantview.StartPipePointMove(_plantview.SelectedPipe, _plantview.SelectedPipePart);
            if (_plantview.SelectedPipePart == PipeSelection.InputPoint)
            {
                PointF p = _mpos;
                if (Math.Abs(p.X - _plantview.SelectedPipe.OutputPoint.X) < SnapDistance)
	                p.X = _plantview.SelectedPipe.OutputPoint.X;
                if (Math.Abs(p.Y - _plantview.SelectedPipe.OutputPoint.Y) < SnapDistance)
                    p.Y = _plantview.SelectedPipe.OutputPoint.Y;
                _plantview.SelectedPipe.MoveInputPoint(p);
            }
            else if (_plantview.SelectedPipePart == PipeSelection.OutputPoint)
            {
                PointF p = _mpos;
                if (Math.Abs(p.X - _plantview.SelectedPipe.InputPoint.X) < SnapDistance)
                    p.X = _plantview.SelectedPipe.InputPoint.X;
                if (Math.Abs(p.Y - _plantview.SelectedPipe.InputPoint.Y) < SnapDistance)
                    p.Y = _plantview.SelectedPipe.InputPoint.Y;
                _plantview.SelectedPipe.MoveOutputPoint(p);
            }
            PleaseRefresh();
        }
        #endregion

        /// <summary>
        /// Distribution entries are enabled only for three or more selected units; the unit menu is
        /// returned so the caller can show it.
        /// </summary>
        public ContextMenuStrip UpdateUnitContextMenu()
        {
            mi_hdistribute.Enabled = _plantview.SelectedUnits.Count() >= 3;
            mi_vdistribute.Enabled = _plantview.SelectedUnits.Count() >= 3;

            return cm_unit;
        }

        /// <summary>
        /// A left click on a unit adds it to the selection after ClearSelectedIfNeeded when it was
        /// not already selected, and a click on empty space only calls ClearSelectedIfNeeded. A
        /// right click opens the menu for what lies under the cursor, tested as pipe, connector
        /// with pipes, unit, pipe by pixel, then empty space.
        /// </summary>
        private void BasicDrawingBoard_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (AllowBasicUnitSelect && _dragging == DragEnum.None)
                {
                    PointF mpos = _plantview.TableCoords(e.X, e.Y);
                    if (_plantview.SelectUnit(mpos.X, mpos.Y) != null)
                    {
                        if (!_plantview.SelectedUnits.Contains(_plantview.Selected))
                        {
                            _plantview.ClearSelectedIfNeeded();
                            _plantview.AddUnitToSelection(_plantview.Selected);
                        }
                    }
                    else
                    {
                        _plantview.ClearSelectedIfNeeded();
                    }
                    _plantview.Ev_SelectionChanged();
                    PleaseRefresh();
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (_dragging == DragEnum.None && !_rectselect)
                {
                    if (_plantview.SelectPipe(_mpos.X, _mpos.Y) != null)
                    {
                        cm_pipe.Show(Cursor.Position);
                    }
                    else if (_plantview.SelectConnector(_mpos.X, _mpos.Y) != null && _plantview.SelectedConn.Pipes.Any())
                    {
                        cm_conn.Show(Cursor.Position);
                        PleaseRefresh();
                    }
                    else if (_plantview.SelectUnit(_mpos.X, _mpos.Y) != null)
                    {
                        if (!_plantview.SelectedUnits.Contains(_plantview.Selected))
                        {
                            _plantview.ClearSelectedIfNeeded();
                            _plantview.AddUnitToSelection(_plantview.Selected);
                        }
                        UpdateUnitContextMenu().Show(Cursor.Position);
                        _dragging = DragEnum.None;
                        PleaseRefresh();
                    }
                    else
                    {
                        // Pixel fallback for pipes the geometric test missed; e.X and e.Y are
                        // control pixels, as SelectPipe expects.
                        Pipe pipe = SelectPipe(e.X, e.Y);
                        if (pipe != null)
                        {
                            _plantview.SelectedPipe = pipe;
                            cm_pipe.Show(Cursor.Position);
                            PleaseRefresh();
                        }
                        else if (mi_paste.Enabled)
                        {
                            cm_space.Show(Cursor.Position);
                            // The click point becomes the paste target used by mi_paste_Click.
                            _mposstart = _mpos;
                            _plantview.ClearSelectedIfNeeded();
                            PleaseRefresh();
                        }
                        else if (PlantModifyingBlink != null)
                        {
                            PlantModifyingBlink(this, EventArgs.Empty);
                        }
                    }
                }
                else
                {
                    // A right click during a gesture or rubber band cancels it the same way
                    // leaving the board does: a left release is simulated, a resulting command is
                    // undone and dropped from redo, and the selection is restored.
                    ICommand phase1 = UndoManager.Instance.GetLastExecutedInContext(null);
                    List<ProcUnit> seldcop = new List<ProcUnit>(_plantview.SelectedUnits);
                    ProcUnit uu = _plantview.Selected;
                    MouseEventArgs mea = new MouseEventArgs(MouseButtons.Left, e.Clicks, e.X, e.Y, e.Delta);
                    BasicDrawingBoard_MouseUp(this, mea);
                    if (UndoManager.Instance.GetLastExecutedInContext(null) != phase1)
                    {
                        UndoManager.Instance.Undo(null);
                        UndoManager.Instance.DropRedoCommand(null);
                    }
                    _plantview.ClearUnitSelection();
                    foreach(ProcUnit unit in seldcop)
                    {
                        _plantview.AddUnitToSelection(unit);
                    }
                    _plantview.Selected = uu;
                    _plantview.Ev_SelectionChanged();
                }
            }
        }

        /// <summary>
        /// Takes control pixels, not table coordinates, because the pick bitmap is in pixel space;
        /// points outside it give null. A decoded id counts only if it is a key in the pipe table,
        /// so any other colour gives null.
        /// </summary>
        public Pipe SelectPipe(int x, int y)
        {
            if (x >= _pipebitmap.Width || x < 0 || y >= _pipebitmap.Height || y < 0)
	        {
		        return null;
	        }

            int n = DConv.IDFromColor(_pipebitmap.GetPixel(x, y));
            if (n >= 0 && _table.Pipes.ContainsKey(n))
            {
                return _table.Pipes[n];
            }
            return null;
        }

        /// <summary>
        /// On a unit, renaming starts only for a double click in the strip above its Top, and the
        /// box opens lifted by its own height; on a pipe it starts anywhere along it and opens at
        /// the midpoint.
        /// </summary>
        private void BasicDrawingBoard_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                PointF tpos = _plantview.TableCoords(e.X, e.Y);
                if (_plantview.SelectUnit(_mpos.X, _mpos.Y) != null)
                {
                    if (_mpos.Y < _plantview.Selected.Top)
                    {
                        _dragging = DragEnum.UnitRename;
                        _renamingunit = _plantview.Selected;
                        // The third argument picks the entry shown first: 1, the label, when the
                        // label is visible, otherwise 0, the name.
                        ShowTextbox(_plantview.Selected.Left, _plantview.Selected.Top - tb_rolling.Height, _plantview.Selected.Label.Visible ? 1 : 0, _plantview.Selected.Name, _plantview.Selected.Label.Text);
                    }
                }
                else if (_plantview.SelectPipe(_mpos.X, _mpos.Y) != null)
                {
                    _dragging = DragEnum.PipeRename;
                    _renamingpipe = _plantview.SelectedPipe;
                    ShowTextbox(_plantview.SelectedPipe.MidPoint.X, _plantview.SelectedPipe.MidPoint.Y, _renamingpipe.Label.Visible ? 1 : 0, _renamingpipe.Name, _renamingpipe.Label.Text);
                }

                PleaseRefresh();
            }
        }

        /// <summary>
        /// The hover timer is armed only when popups are on.
        /// </summary>
        private void BasicDrawingBoard_MouseEnter(object sender, EventArgs e)
        {
            if (AllowPopupPanels)
            {
                _popupTimer.Start();
            }
        }

        /// <summary>
        /// Clears search state and commits an open rename first. For the left button, popups, pipe,
        /// connector, rotate margin and unit are tested in that order and the first hit claims the
        /// press; only a press that hits nothing clears the selection and may start a rubber band.
        /// The middle button starts dragging the board.
        /// </summary>
        private void BasicDrawingBoard_MouseDown(object sender, MouseEventArgs e)
        {
            cb_search.Hide();
            _foundUnit = null;
            _foundPipe = null;
            _mrealpos = e.Location;
            _mpos = _plantview.TableCoords(e.X, e.Y);
            // The selection from before this press, so an open rename is committed against the
            // object it was started on.
            ProcUnit unit = _plantview.Selected;
            Pipe pipe = _plantview.SelectedPipe;
            if (tb_rolling.Visible)
            {
                EnterOnTextBox();
            }

            if (e.Button == MouseButtons.Left)
            {
                bool popup = false;
                if (MsDown_CheckPopups(e.Location))
                {
                    popup = true;
                }
                else if (!MsDown_None_Pipe() && !MsDown_None_Conn() && !MsDown_None_Selected() && !MsDown_None_Unit())
                {
                    _plantview.ClearSelectedIfNeeded();
                    if (tb_rolling.Visible)
                    {
                        if (unit != null)
                        {
                            EnterOnTextBox(unit);
                        }
                        else if (pipe != null)
                        {
                            EnterOnTextBox(pipe);
                        }
                    }

                    _mposstart = _mpos;
                    _plantview.Ev_SelectionChanged();
                    PleaseRefresh();
                }
                else
                {
                    _plantview.Ev_SelectionChanged();
                    popup = true;
                }

                //Rectangle seleciton start
                if (AllowRectangleUnitSelect && !_rectselect && _dragging == DragEnum.None && !popup)
                {
                    _mposstart = _plantview.TableCoords(e.X, e.Y);
                    _rectselect = true;
                }
            }
            else if (e.Button == MouseButtons.Middle)
            {
                if (_dragging == DragEnum.None)
                {
                    _dragging = DragEnum.DragBoard;
                    _mposstart = _mpos;
                }
            }
        }

        /// <summary>
        /// The hover popup is tested in pixels and pinned ones in table coordinates from the top
        /// down. A press on a popup body prepares a move and records the grab offset; a press on a
        /// tab button is claimed without a state change so MouseUp can act on it. Pressing a pinned
        /// popup also drops the hover popup.
        /// </summary>
        private bool MsDown_CheckPopups(Point mouse)
        {
            if (!AllowPopupPanels)
            {
                return false;
            }

            if (_currentpopup != null)
            {
                if (_currentpopup.LastBoundaries.Contains(mouse))
                {
                    _dragging = DragEnum.PreparePopupMove;
                    _dragVec.X = mouse.X - _currentpopup.X;
                    _dragVec.Y = mouse.Y - _currentpopup.Y;
                    _draggingpopup = _currentpopup;
                    return true;
                }
                foreach (RectangleF rf in _currentpopup.LastButtonBoundaries)
                {
                    if (rf.Contains(mouse))
                    {
                        return true;
                    }
                }
            }

            // Converted here and left in _mpos for the caller's later tests.
            _mpos = _plantview.TableCoords(mouse.X, mouse.Y);
            for (int i = _popups.Count - 1; i >= 0; i--)
            {  
                if (_popups[i].LastBoundaries.Contains(_mpos))
                {
                    _dragging = DragEnum.PreparePopupMove;
                    _dragVec.X = _mpos.X - _popups[i].X;
                    _dragVec.Y = _mpos.Y - _popups[i].Y;
                    _draggingpopup = _popups[i];
                    _currentpopup = null;
                    return true;
                }
                foreach (RectangleF rf in _popups[i].LastButtonBoundaries)
                {
                    if (rf.Contains(_mpos))
                    {
                        return true;
                    }                    
                }              
            }

            return false;
        }

        /// <summary>
        /// A press on any connector is claimed, even with pipe editing off. An unconnected output
        /// starts a new pipe, a connected output detaches its first pipe's output end, and an input
        /// with exactly one pipe detaches that pipe's input end; the moving pipe is hidden and the
        /// preview starts at its fixed end.
        /// </summary>
        private bool MsDown_None_Conn()
        {
            if (_plantview.SelectConnector(_mpos.X, _mpos.Y) != null)
            {
                if (tb_rolling.Visible)
                {
                    EnterOnTextBox();
                }
                if (_allowPipeConnections)
                {
                    _plantview.ClearUnitSelection();
                    if (_plantview.SelectedConn.CType == ConIO.Outp)
                    {
                        if (_plantview.SelectedConn.Pipes.Count == 0)
                        {
                            // pipe creation
                            _pipeCreateStartPoint = _plantview.SelectedPoint;
                            _pipeCreateStartCon = _plantview.SelectedConn;
                            _dragging = DragEnum.Pipe;
                        }
                        else
                        {
                            float zoom = _plantview.Zoom;
                            _dragging = DragEnum.PipeReconnectOutput;
                            _plantview.SelectedPipe = _plantview.SelectedConn.Pipes[0];
                            _plantview.SelectedPipe.Visible = false;
                            // The fixed end is the pipe's input connector, so the preview runs
                            // from there to the mouse.
                            _plantview.SelectedPoint = new PointF(_plantview.SelectedPipe.Input.AbsPos.X, _plantview.SelectedPipe.Input.AbsPos.Y);
                            _pipeCreateStartPoint = _plantview.SelectedPoint;
                            _pipeCreateStartCon = _plantview.SelectedConn;
                        } 
                    }
                    else if(_plantview.SelectedConn.Pipes.Count == 1) //inp must have a Pipe connected already
                    {
                        float zoom = _plantview.Zoom;
                        _dragging = DragEnum.PipeReconnectInput;
                        _plantview.SelectedPipe = _plantview.SelectedConn.Pipes[0];
                        _plantview.SelectedPoint = new PointF(_plantview.SelectedPipe.Output.AbsPos.X, _plantview.SelectedPipe.Output.AbsPos.Y);
                        _plantview.SelectedPipe.Visible = false;
                        _pipeCreateStartPoint = _plantview.SelectedPoint;
                        _pipeCreateStartCon = _plantview.SelectedConn;
                    }
                    PleaseRefresh();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// A hit on an unselected unit calls ClearSelectedIfNeeded and adds it; a hit inside the
        /// current selection keeps it so a group can be dragged. The grab offset from the unit's
        /// top-left stops it jumping to the cursor: pressing at (130,70) on a unit at (100,50)
        /// stores (30,20).
        /// </summary>
        private bool MsDown_None_Unit()
        {
            ProcUnit pu = _plantview.Selected;
            if (_plantview.SelectUnit(_mpos.X, _mpos.Y) != null)
            {
                if (tb_rolling.Visible)
                {
                    // Commits the open rename against the unit that was primary before this
                    // press's hit test.
                    EnterOnTextBox(pu);
                }
                if (!_plantview.SelectedUnits.Contains(_plantview.Selected))
                {
                    _plantview.ClearSelectedIfNeeded();
                    _plantview.AddUnitToSelection(_plantview.Selected);
                }
                _dragVec.X = _mpos.X - _plantview.Selected.Left;
                _dragVec.Y = _mpos.Y - _plantview.Selected.Top;
                if (AllowMoveElements)
                {
                    _dragging = DragEnum.PrepareUnitMove;
                }
                PleaseRefresh();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any pipe hit claims the press, but only a hit on its input or output point starts an end
        /// drag and clears the unit selection.
        /// </summary>
        private bool MsDown_None_Pipe()
        {
            Pipe oldpipe = _plantview.SelectedPipe;
            if (_plantview.SelectPipe(_mpos.X, _mpos.Y) != null)
            {
                if (tb_rolling.Visible)
                {
                    EnterOnTextBox(oldpipe);
                }

                if (_plantview.SelectedPipePart == PipeSelection.InputPoint || _plantview.SelectedPipePart == PipeSelection.OutputPoint)
                {
                    _plantview.ClearUnitSelection();
                    _dragging = DragEnum.PipePointDrag;                       
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds a selected unit whose rotate margin holds the point: inside the unit box grown by
        /// 20 units sideways and by 20 plus a font height up and down, and far enough from Location
        /// by the test below. _dragVec is set to the vector from Location to the point for every
        /// unit tested, and UnitRotate uses it as the handle.
        /// </summary>
        private ProcUnit SelectPUMargin(PointF mpos)
        {
            foreach (ProcUnit p in _plantview.SelectedUnits)
            {
                if (mpos.X > p.Left - 20 && mpos.Y > p.Top - Constants.DPI.DefaultFontHeight - 20 && mpos.X < p.Left + p.Width + 20 && mpos.Y < p.Top + Constants.DPI.DefaultFontHeight + p.Height + 20)
                {
                    //rotation ---OR--- selection
                    _dragVec = (Vector2D)mpos - p.Location;
                    // Four times the squared distance must exceed W² + (H + F)·H + F: a 40 by 20
                    // unit with F 10 gives 1600 + 600 + 10 = 2210, so the point must be more than
                    // about 23.5 units from Location.
                    if (_dragVec.Length * _dragVec.Length * 4 > p.Width * p.Width + (p.Height + Constants.DPI.DefaultFontHeight) * p.Height + Constants.DPI.DefaultFontHeight)
                    {
                        return p;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A press in a selected unit's rotate margin starts rotation and makes that unit the
        /// primary one.
        /// </summary>
        private bool MsDown_None_Selected()
        {
            //Rotation
            ProcUnit rotating = SelectPUMargin(_mpos);
            if (rotating != null)
            {
                _dragging = DragEnum.UnitRotate;
                _plantview.Selected = rotating;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A left release finishes the active gesture, then resolves a rubber band and refits the
        /// scrollbar ranges; states the switch does not list, such as the rename states, are left
        /// untouched and skip the refit. A middle release ends board dragging. A repaint follows in
        /// every case.
        /// </summary>
        private void BasicDrawingBoard_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                bool shouldForceBoundery = false;
                switch (_dragging)
                {
                    case DragEnum.Pipe:
                        MsUp_PipeCreate();
                        break;
                    case DragEnum.PipeReconnectInput:
                        MsUp_PipeReconnectInput();
                        break;
                    case DragEnum.PipeReconnectOutput:
                        MsUp_PipeReconnectOutput();
                        break;
                    case DragEnum.PipePointDrag:
                        MsUp_PipePointDragEnd();
                        break;
                    // The press never moved, so it acts as a click: ClearSelectedIfNeeded runs and
                    // the pressed unit is re-added if that left nothing selected.
                    case DragEnum.PrepareUnitMove:
                        _plantview.ClearSelectedIfNeeded();
                        if (_plantview.Selected != null && _plantview.SelectedUnits.Count() == 0)
                        {
                            _plantview.AddUnitToSelection(_plantview.Selected);
                        }
                        _dragging = DragEnum.None;
                        break;
                    case DragEnum.UnitMove:
                        // The state is cleared first, then one last move step runs at the release
                        // point, so its snapping applies there, before the move is closed with
                        // StopMoveSelectedUnits(true).
                        _dragging = DragEnum.None;
                        _mrealpos = e.Location;
                        _mpos = _plantview.TableCoords(e.X, e.Y);
                        MsMove_UnitMove();
                        _plantview.StopMoveSelectedUnits(true);
                        break;
                    case DragEnum.PopupMove:
                    case DragEnum.PreparePopupMove:
                        MsUp_CheckPopups(e.Location);
                        _dragging = DragEnum.None;
                        break;
                    case DragEnum.UnitRotate:
                        MsUp_UnitRotate();
                        break;
                    case DragEnum.None:
                        MsUp_CheckPopups(e.Location);
                        break;
                    default:
                        shouldForceBoundery = true;
                        break;
                }
                if (_rectselect)
                {
                    // SelectRectangle gets the current and start corners in whichever order the
                    // band was drawn.
                    _plantview.SelectRectangle(_mpos, _mposstart);
                    _rectselect = false;
                }
                if (!shouldForceBoundery)
                {
                    ForceBoundaryFix();
                }
            }
            else if (e.Button == MouseButtons.Middle)
            {
                if (_dragging == DragEnum.DragBoard)
                {
                    _dragging = DragEnum.None;
                }
                //Ne csak onnan engedjük el mert akkor a scrollbar nem tudja, hogy végeztünk
                ForceBoundaryFix();
            }
            PleaseRefresh();
        }

        /// <summary>
        /// Fits the whole plant: zoom is the smaller of pixels per table unit across and down, then
        /// the plant's center is scrolled to the middle. A 400 by 270 board with a plant 800 by 300
        /// gives 0.5 and 0.9, so zoom 0.5.
        /// </summary>
        public void ZoomToPlantView()
        {
            _dontrefresh = true;
            _foundUnit = null;
            _foundPipe = null;
			
            RectangleF boundaries = _table.GetPlantBoundaries();
            float w = Width / boundaries.Width; // unit widths per pixel 
            float h = Height / boundaries.Height;
            float zoom = h < w ? h : w;

            _plantview.ZoomAt(0, 0, zoom);

            
            PointF center = new PointF(boundaries.Left + boundaries.Width * .5f, boundaries.Top + boundaries.Height * .5f);
            JumpToPoint(center);

            _dontrefresh = false;
            PleaseRefresh();
        }

        /// <summary>
        /// Sets the scrollbar ranges from the plant bounds grown by 10% on every side, in pixels at
        /// the current zoom; the maximum is reduced by the view size because it is the offset at
        /// which the grown right or bottom edge meets the view's edge. Bounds x 0 to 1000 at zoom 2
        /// on a 400-pixel board give minimum -200 and maximum 2200 - 400 = 1800. Skipped while
        /// hidden or before Init.
        /// </summary>
        public void ForceBoundaryFix()
        {
            if (!Visible || _table == null)
            {
                return;
            }

            RectangleF boundaries = _table.GetPlantBoundaries();
            float top = boundaries.Top - boundaries.Height * .1f;
            float left = boundaries.Left - boundaries.Width * .1f;
            float bottom = boundaries.Bottom + boundaries.Height * .1f;
            float right = boundaries.Right + boundaries.Width * .1f;
            if (_hscrollbar != null)
            {
                _hscrollbar.ViewArea = Width * _plantview.Zoom;
                _hscrollbar.PreferredMinimum = left * _plantview.Zoom;
                _hscrollbar.PreferredMaximum = right * _plantview.Zoom - Width;
                _hscrollbar.Refresh();
            }
            if (_vscrollbar != null)
            {
                _vscrollbar.ViewArea = Height * _plantview.Zoom;
                _vscrollbar.PreferredMinimum = top * _plantview.Zoom;
                _vscrollbar.PreferredMaximum = bottom * _plantview.Zoom - Height;
                _vscrollbar.Refresh();
            }
        }

        /// <summary>
        /// First executes a pending popup-drag command. On the hover popup, a release in its close
        /// square closes it and one on a tab button switches tabs and remembers the tab name.
        /// Pinned popups are then checked from the top: the close square removes one as an undoable
        /// command, a tab button selects that tab, and any hit brings the popup to the front.
        /// </summary>
        private void MsUp_CheckPopups(Point mouse)
        {
            if (!AllowPopupPanels)
            {
                return;
            }

            if (_commandPending != null)
            {
                UndoManager.Instance.Execute(_commandPending);
                _commandPending = null;
            }

            if (_currentpopup != null)
            {
                if (_currentpopup.LastBoundaries.Contains(mouse))
                {
                    // The close square is the 16 by 16 area at the popup's top-right corner.
                    if (mouse.X > _currentpopup.LastBoundaries.Right - 16 && mouse.Y < _currentpopup.LastBoundaries.Top + 16)
                    {
                        _currentpopup = null;
                        return;
                    }
                }

                int ind1 = 0;
                foreach (RectangleF rf in _currentpopup.LastButtonBoundaries)
                {
                    if (rf.Contains(mouse))
                    {
                        _currentpopup.SelectedTab = ind1;
                        _popuptabname = _currentpopup.Tabs.Root.Children[_currentpopup.SelectedTab].FormattedName;
                        return;
                    }
                    ind1++;
                }
            }
            _mrealpos = mouse;
            _mpos = _plantview.TableCoords(mouse.X, mouse.Y);
            for (int i = _popups.Count - 1; i >= 0; i--)
            {
                bool dothings = false;
                bool groupcommanddone = false;
                if (_popups[i].LastBoundaries.Contains(_mpos))
                {                    
                    dothings = true;
                    if (_mpos.X > _popups[i].LastBoundaries.Right - 16 && _mpos.Y < _popups[i].LastBoundaries.Top + 16)
                    {
                        ICommand command = new ClosedPopupCommand(_table.Project, this);
                        _popups.RemoveAt(i);
                        UndoManager.Instance.Execute(command);
                        return;
                    }
                }

                int ind = 0;
                foreach (RectangleF rf in _popups[i].LastButtonBoundaries)
                {
                    if (rf.Contains(_mpos))
                    {
                        // The tab switch and a possible bring-to-front share one group so they
                        // undo together; the group is finished just before returning.
                        GroupCommand gc = new GroupCommand();
                        gc.SetMessage("@TR_GUI_UNDO_SELECTPOPUPTAB", new string []{});
                        UndoManager.Instance.BeginGroupCommandExecution(gc);
                        UndoManager.Instance.Execute(new SelectPopupTabCommand(_table.Project, this, _popups[i], ind));
                        dothings = true;
                        groupcommanddone = true;
                        break;
                    }
                    ind++;
                }

                if (dothings)
                {
                    if (_dragging == DragEnum.PreparePopupMove || _dragging == DragEnum.None)
                    {
                        // Bringing to front happens after a click but not at the end of a real
                        // drag, and only when the popup is not already last.
                        if (i < _popups.Count - 1)
                        {
                            Popup tmp = _popups[i];
                            ICommand command = new ClosedPopupCommand(_table.Project, this);
                            _popups.RemoveAt(i);
                            _popups.Add(tmp);
                            UndoManager.Instance.Execute(command); 
                        }                      
                    }

                    if (groupcommanddone)
                    {
                        UndoManager.Instance.FinishGroupCommandExecution();
                    }

                    return;
                }               
            }
        }

        /// <summary>
        /// Rounds the preview angle to quarter turns; a count not divisible by 4 becomes one
        /// undoable RotateUnitCommand, then the preview angle is cleared. 95 degrees gives 1, -170
        /// gives -2, and 360 gives 4, a full turn that issues nothing.
        /// </summary>
        private void MsUp_UnitRotate()
        {
            if (_plantview.Selected == null)
            {
                return;
            }
            _dragging = DragEnum.None;
            int mod = (int)Math.Round(_plantview.Selected.SpecAngles / 90);
            if (mod % 4 != 0)
            {
                UndoManager.Instance.Execute(new RotateUnitCommand(_table.Project, _plantview.Selected, mod)); //-1 anti-clockwise
            }
            _plantview.Selected.SpecAngles = 0;
        }

        /// <summary>
        /// Connects the start connector to the connector under the release point; releasing
        /// anywhere else just drops the preview.
        /// </summary>
        private void MsUp_PipeCreate()
        {
            _dragging = DragEnum.None;

            Connector inpcon = _pipeCreateStartCon;
            if (_plantview.SelectConnector(_mpos.X, _mpos.Y) != null)
            {
                _table.Connect(inpcon, _plantview.SelectedConn);
            }
        }

        /// <summary>
        /// The hidden pipe is made visible again; a release on a connector moves the pipe's input
        /// end there, and a release anywhere else disconnects the whole pipe.
        /// </summary>
        private void MsUp_PipeReconnectInput()
        {
            _dragging = DragEnum.None;

            Connector oconn = _pipeCreateStartCon;
            _plantview.SelectedPipe.Visible = true;
            if (_plantview.SelectConnector(_mpos.X, _mpos.Y) != null)
            {
                _table.ChangePipeInput(oconn.Pipes[0], _plantview.SelectedConn);
            }
            else
            {
                _table.Disconnect(_plantview.SelectedPipe);
                _plantview.SelectedPipe = null;
            }
        }

        /// <summary>
        /// The same as the input case, for the pipe's output end.
        /// </summary>
        private void MsUp_PipeReconnectOutput()
        {
            _dragging = DragEnum.None;

            Connector oconn = _pipeCreateStartCon;
            _plantview.SelectedPipe.Visible = true;
            if (_plantview.SelectConnector(_mpos.X, _mpos.Y) != null)
            {
                _table.ChangePipeOutput(oconn.Pipes[0], _plantview.SelectedConn);

            }
            else
            {
                _table.Disconnect(_plantview.SelectedPipe);
                _plantview.SelectedPipe = null;
            }
        }

        /// <summary>
        /// _mpos is set to the moved end, which may have been snapped, and handed to
        /// StopPipePointMove to close the move.
        /// </summary>
        private void MsUp_PipePointDragEnd()
        {
            _mpos = _plantview.SelectedPipePart == PipeSelection.InputPoint ? _plantview.SelectedPipe.InputPoint : _plantview.SelectedPipe.OutputPoint;
            _plantview.StopPipePointMove(_mpos);
            _dragging = DragEnum.None;
        }
        #endregion

        private void mi_deleteUnit_Click(object sender, EventArgs e)
        {
            _plantview.RemoveSelected();
            PleaseRefresh();
        }
        /// <summary>
        /// Commands for all selected units are built first and then executed inside one group, so
        /// the whole mirror is a single undo step; this handler passes false where the vertical one
        /// passes true.
        /// </summary>
        public void mi_horizontalmirror_Click(object sender, EventArgs e)
        {
            UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());

            List<ICommand> l = new List<ICommand>();
            foreach(ProcUnit u in _plantview.SelectedUnits)
            {
                l.Add(new MirrorUnitCommand(_table.Project, u, false));
            }
            foreach(ICommand c in l)
            {
                UndoManager.Instance.Execute(c);
            }

            UndoManager.Instance.FinishGroupCommandExecution();

            PleaseRefresh();
        }

        public void mi_verticalmirror_Click(object sender, EventArgs e)
        {
            if(_plantview.SelectedUnits.Count() == 0)
            {
                return;
            }

            UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());

            List<ICommand> l = new List<ICommand>();
            foreach(ProcUnit u in _plantview.SelectedUnits)
            {
                l.Add(new MirrorUnitCommand(_table.Project, u, true));
            }
            foreach(ICommand c in l)
            {
                UndoManager.Instance.Execute(c);
            }

            UndoManager.Instance.FinishGroupCommandExecution();

            PleaseRefresh();
        }

        /// <summary>
        /// -1 here and 1 in mi_rotateClockwise_Click are quarter-turn counts, the same kind
        /// MsUp_UnitRotate passes, again grouped into one undo step.
        /// </summary>
        public void mi_rotateAntiClockwise_Click(object sender, EventArgs e)
        {
            if (_plantview.SelectedUnits.Count() == 0)
            {
                return;
            }

            UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());

            List<ICommand> l = new List<ICommand>();
            foreach (ProcUnit u in _plantview.SelectedUnits)
            {
                l.Add(new RotateUnitCommand(_table.Project, u, -1));
            }
            foreach (ICommand c in l)
            {
                UndoManager.Instance.Execute(c);
            }

            UndoManager.Instance.FinishGroupCommandExecution();

            PleaseRefresh();
        }

        public void mi_rotateClockwise_Click(object sender, EventArgs e)
        {
            UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());

            List<ICommand> l = new List<ICommand>();
            foreach (ProcUnit u in _plantview.SelectedUnits)
            {
                l.Add(new RotateUnitCommand(_table.Project, u, 1));
            }
            foreach (ICommand c in l)
            {
                UndoManager.Instance.Execute(c);
            }

            UndoManager.Instance.FinishGroupCommandExecution();

            PleaseRefresh();
        }

        /// <summary>
        /// Opens the rename box at the selected pipe's midpoint in PipeRename state; it reads
        /// SelectedPipe, which the right click that opened this menu set.
        /// </summary>
        private void mi_changePipeName_Click(object sender, EventArgs e)
        {
            _dragging = DragEnum.PipeRename;
            _renamingpipe = _plantview.SelectedPipe;
            ShowTextbox(_plantview.SelectedPipe.MidPoint.X, _plantview.SelectedPipe.MidPoint.Y, _renamingpipe.Label.Visible ? 1 : 0, _renamingpipe.Name, _renamingpipe.Label.Text);
        }

        private void mi_disconnectPipe_Click(object sender, EventArgs e)
        {
            _table.Disconnect(_plantview.SelectedPipe);
            PleaseRefresh();
        }

        /// <summary>
        /// Removes every pipe on the connector the menu was opened on.
        /// </summary>
        private void mi_disconnectPipes_Click(object sender, EventArgs e)
        {
            _table.DisconnectAll(_plantview.SelectedConn);
            PleaseRefresh();
        }

        /// <summary>
        /// Does nothing while renaming is off; otherwise it falls back to the first selected unit
        /// when no primary unit is set.
        /// </summary>
        public void mi_renameUnit_Click(object sender, EventArgs e)
        {
            if (!_allowRenameUnits)
            {
                return;
            }

            if (_plantview.Selected == null && _plantview.SelectedUnits.Count() > 0)
            {
                _plantview.Selected = _plantview.SelectedUnits.First();
            }
            if (_plantview.Selected != null)
            {
                _dragging = DragEnum.UnitRename;
                _renamingunit = _plantview.Selected;
                ShowTextbox(_plantview.Selected.Left, _plantview.Selected.Top - tb_rolling.Height, _plantview.Selected.Label.Visible ? 1 : 0, _plantview.Selected.Name, _plantview.Selected.Label.Text);
            }
        }

        /// <summary>
        /// Commits the rename box according to the current state; Enter in the box, a mouse press,
        /// a wheel turn and a scroll all end up here. In other states the box is only hidden after
        /// a message.
        /// </summary>
        public void EnterOnTextBox()
        {
            if (!tb_rolling.Visible)
            {
                return;
            }
            if (_dragging == DragEnum.UnitRename)
            {
                EnterOnTextBox(_renamingunit);
            }
            else if (_dragging == DragEnum.PipeRename)
            {
                EnterOnTextBox(_renamingpipe);
            }
            else
            {
                SumoMessageBox.Show("Crash-Crash-Booom! Please report how you managed to get this error so I can fix it.");
                tb_rolling.Visible = false;
            }

            PleaseRefresh();
        }

        /// <summary>
        /// A result of 0 accepts the name and applies it as an undoable command; SameAsPrev is
        /// ignored without a message, and any other result raises Warning with a message key built
        /// from the result's name in upper case and the rejected name as its argument.
        /// </summary>
        public void ChangeUnitName(ProcUnit unit, string newname)
        {
            AllowedNameResult anr = _table.AllowedName(newname, unit);
            if (anr == 0)
            {
                UndoManager.Instance.Execute(new ChangeUnitNameCommand(_table.Project, unit, newname));
            }
            else if (anr != AllowedNameResult.SameAsPrev && Warning != null)
            {
                Warning(this, new StringEventArgs(LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_INVALIDNAME_" + anr.ToString().ToUpperInvariant(), new string[] {newname})));
            }
        }

        /// <summary>
        /// Entry 0 of the box is the name, entry 1 the label, and Current above 0 means the label
        /// is shown. If the label text or visibility differs, only the label is committed; the name
        /// is compared only when the label is unchanged. Outside UnitRename the box is just hidden.
        /// Afterwards the state is reset and focus returns to the board.
        /// </summary>
        private void EnterOnTextBox(ProcUnit unit)
        {
            if (_dragging == DragEnum.UnitRename)
            {
                if (unit.Label.Visible != (tb_rolling.Current > 0) || unit.Label.Text != tb_rolling.GetText(1))
                {
                    AllowedNameResult e = _table.AllowedLabel(tb_rolling.GetText(1), unit);
                    if (e == 0)
                    {
                        UndoManager.Instance.Execute(new ChangeUnitLabelCommand(_table.Project, unit, tb_rolling.GetText(1), (tb_rolling.Current > 0)));
                    }
                    else if(Warning != null)
                    {
                        Warning(this, new StringEventArgs(LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_INVALIDNAME_" + e.ToString().ToUpperInvariant(), new string[] { tb_rolling.GetText(1) })));
                    }   
                }
                else if (unit.Name != tb_rolling.Texts[0])
                {
                    ChangeUnitName(unit, tb_rolling.Texts[0]);
                }
            }
            tb_rolling.Visible = false;
            _dragging = DragEnum.None;
            PleaseRefresh();
            Select();
        }

        /// <summary>
        /// Same rules as ChangeUnitName; the command also receives the table's global model.
        /// </summary>
        public void ChangePipeName(Pipe pipe, string newname)
        {
            AllowedNameResult anr = _table.AllowedName(newname, pipe);
            if (anr == 0)
            {
                UndoManager.Instance.Execute(new ChangePipeNameCommand(_table.Project, pipe, newname, _table.GlobalModel));
            }
            else if (anr != AllowedNameResult.SameAsPrev && Warning != null)
            {
                Warning(this, new StringEventArgs(LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_INVALIDNAME_" + anr.ToString().ToUpperInvariant(), new string[] { newname })));
            }
        }

        /// <summary>
        /// The pipe counterpart of the unit version, with the same label-first rule.
        /// </summary>
        private void EnterOnTextBox(Pipe pipe)
        {
            if (_dragging == DragEnum.PipeRename)
            {
                if (pipe.Label.Visible != (tb_rolling.Current > 0) || pipe.Label.Text != tb_rolling.GetText(1))
                {
                    AllowedNameResult e = _table.AllowedLabel(tb_rolling.GetText(1), pipe);
                    if (e == 0)
                    {
                        UndoManager.Instance.Execute(new ChangePipeLabelCommand(_table.Project, pipe, tb_rolling.GetText(1), (tb_rolling.Current > 0)));
                    }
                    else if (Warning != null)
                    {
                        Warning(this, new StringEventArgs(LanguageSupport.Instance().Translate("@ERROR_DRAWINGBOARD_INVALIDNAME_" + e.ToString().ToUpperInvariant(), new string[] { tb_rolling.GetText(1) })));    
                    }
                }
                else if (pipe.Name != tb_rolling.Texts[0])
                {
                    ChangePipeName(pipe, tb_rolling.Texts[0]);
                }
            }
            tb_rolling.Visible = false;
            _dragging = DragEnum.None;
            PleaseRefresh();
            Select();
        }

        private void ShowTextbox(float x, float y, int curr, params string[] str)
        {
            if (_allowRenameUnits)
            {
                PointF pcoord = _plantview.PictureBoxCoords((int)x, (int)y);

                tb_rolling.Left = Left + (int)pcoord.X;
                tb_rolling.Top = Top + (int)pcoord.Y;

                for (int i = 0; i < str.Length; i++)
                {
                    if (string.IsNullOrEmpty(str[i]))
                    {
                        str[i] = "%¨!" + Support.Conversion.LanguageSupport.Instance().Translate("@TR_DRAWINGBOARD_GRAYINPUT_" + _dragging.ToString().ToUpperInvariant() + "_" + i, new string[] { });
                    }
                }
                tb_rolling.ShowTexts(curr, str);

                PleaseRefresh();
            }
        }

        /// <summary>
        /// Enter commits the box, and the key is marked handled so the box does not act on it too.
        /// </summary>
        private void tb_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                EnterOnTextBox();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The new value is the opposite of the primary unit's, or of the first selected unit's
        /// when there is none; only units not already at that value get a command, all in one undo
        /// group.
        /// </summary>
        public void mi_showname_Click(object sender, EventArgs e)
        {
            if (!_plantview.SelectedUnits.Any())
            {
                return;
            }

           bool n = _plantview.Selected == null ? !_plantview.SelectedUnits.First().ShowName : !_plantview.Selected.ShowName;

           UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());

           List<ICommand> l = new List<ICommand>();
            foreach (ProcUnit pu in _plantview.SelectedUnits)
            {
                if (pu.ShowName != n)
                {
                    l.Add(new ShowUnitNameCommand(_table.Project, pu, n));
                }
            }   
            foreach (ICommand c in l)
            {
                UndoManager.Instance.Execute(c);
            }

            UndoManager.Instance.FinishGroupCommandExecution();
            
            PleaseRefresh();
        }

        /// <summary>
        /// Copies to the clipboard before removing, so the cut units can be pasted back.
        /// </summary>
        private void mi_cut_Click(object sender, EventArgs e)
        {
            _plantview.ClipboardCopyUnits();
            _plantview.RemoveSelected();
            PleaseRefresh();
        }

        private void mi_copy_Click(object sender, EventArgs e)
        {
            _plantview.ClipboardCopyUnits();
        }

        /// <summary>
        /// Pastes, then shifts the units the paste left selected so the top-left of their combined
        /// box lands on the right-click point: units at (50,30) and (80,10) with the click at
        /// (200,300) give corner (50,10) and a shift of (150,290).
        /// </summary>
        private void mi_paste_Click(object sender, EventArgs e)
        {
            _dontrefresh = true;
            _plantview.ClipboardPasteUnits();

            // Starting at float.MaxValue lets the first unit set both minima; with nothing
            // selected the shift loop has nothing to move.
            float xmin = float.MaxValue;
            float ymin = float.MaxValue;
            foreach(ProcUnit u in _plantview.SelectedUnits)
            {
                if (u.Left < xmin)
                {
                    xmin = u.Left;
                }
                if(u.Top < ymin)
                {
                    ymin = u.Top;
                }
            }

            xmin = _mposstart.X - xmin;
            ymin = _mposstart.Y - ymin;

            foreach(ProcUnit u in _plantview.SelectedUnits)
            {
                u.Left += xmin;
                u.Top += ymin;
            }
            _dontrefresh = false;
            PleaseRefresh();
        }

        /// <summary>
        /// Repaints synchronously with Refresh; calls from other threads are marshalled through
        /// Invoke, and nothing happens while _dontrefresh is set.
        /// </summary>
        public void PleaseRefresh()
        {
            if (!_dontrefresh)
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(delegate { PleaseRefresh(); }));
                    return;
                }

                Refresh();
            }
        }

        /// <summary>
        /// Runs once after the mouse pauses while moving or creating a unit. It looks for a free
        /// connector on the primary unit and a free connector of the other type on another unit
        /// within 10 pixels; the first pair found is connected with the output first. With pipe
        /// editing off it raises PlantModifyingBlink instead.
        /// </summary>
        private void tm_connect_Tick(object sender, EventArgs e)
        {
            tm_connect.Stop();

            if (_dragging == DragEnum.UnitMove || _dragging == DragEnum.CreateUnit)
            {
                if (_plantview.Selected != null)
                {
                    foreach (ProcUnit p in _table.Units.Values)
                    {
                        if (p != _plantview.Selected)
                        {
                            foreach (Connector c0 in p.Connectors)
                            {
                                foreach (Connector cs in _plantview.Selected.Connectors)
                                {
                                    // The limit (100 / zoom) / zoom is a squared distance in table
                                    // units equal to 10 pixels at any zoom: at zoom 2 it is 25, a
                                    // distance of 5 table units.
                                    if (c0.Pipes.Count == 0 && cs.Pipes.Count == 0 && cs.CType != c0.CType && DConv.DistanceSquared(c0.AbsPos, cs.AbsPos) <= (100 / _plantview.Zoom) / _plantview.Zoom)
                                    {
                                        
                                        if (!_allowPipeConnections)
                                        {
                                            if (PlantModifyingBlink != null)
                                            {
                                                PlantModifyingBlink(this, EventArgs.Empty);
                                            }
                                            return;
                                        }

                                        if (cs.CType == ConIO.Outp)
                                        {
                                            _table.Connect(cs, c0);
                                        }
                                        else
                                        {
                                            _table.Connect(c0, cs);
                                        }
                                        PleaseRefresh();
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops an open rename without committing it.
        /// </summary>
        public void SelectionCleared()
        {
            if (tb_rolling.Visible)
            {
                tb_rolling.Visible = false;
                _dragging = DragEnum.None;
            }
        }

        /// <summary>
        /// One undoable command spaces out the whole selection; this handler passes true and the
        /// vertical one false.
        /// </summary>
        public void mi_hdistribute_Click(object sender, EventArgs e)
        {
            UndoManager.Instance.Execute(new Commands.DistributeProcUnits(_table.Project, _plantview.SelectedUnits, true));
            PleaseRefresh();
        }

        public void mi_vdistribute_Click(object sender, EventArgs e)
        {
            UndoManager.Instance.Execute(new Commands.DistributeProcUnits(_table.Project, _plantview.SelectedUnits, false));
            PleaseRefresh();
        }

        /// <summary>
        /// Every 50 ms during drags or a rubber band, scrolls by DrawingBoardMoveSpeed pixels
        /// toward each edge band the mouse is in, then replays the move step so the dragged item
        /// stays under the mouse. On a 400-pixel board with margin 20, a cursor at x 390 is past
        /// 380 and the view moves 30 pixels right.
        /// </summary>
        private void tm_scroller_Tick(object sender, EventArgs e)
        {
            bool refresh = false;
            Point realmousepos = PointToClient(Cursor.Position);
            if (DrawingBoardMoveSpeed < 1)
            {
                tm_scroller.Stop();
                return;
            }

            if (_dragging == DragEnum.UnitMove || _dragging == DragEnum.CreateUnit || _dragging == DragEnum.PopupMove || _dragging == DragEnum.Pipe || _dragging == DragEnum.PipePointDrag || _dragging == DragEnum.PipeReconnectInput || _dragging == DragEnum.PipeReconnectOutput || _rectselect)
            {
                PointF boundarymin = _plantview.TableCoords(DrawingBoardMoveMargin, DrawingBoardMoveMargin);
                PointF boundarymax = _plantview.TableCoords(Width - DrawingBoardMoveMargin, Height - DrawingBoardMoveMargin);
                PointF mp = _plantview.TableCoords(realmousepos.X, realmousepos.Y);
                // Repaints are held off while both bars move so at most one repaint follows at the
                // end.
                _dontrefresh = true;
                if (mp.X > boundarymax.X)
                {
                    _hscrollbar.Value += (int)DrawingBoardMoveSpeed;
                    refresh = true;
                }
                if (mp.Y > boundarymax.Y)
                {
                    _vscrollbar.Value += (int)DrawingBoardMoveSpeed;
                    refresh = true;
                }
                if (mp.X < boundarymin.X)
                {
                    _hscrollbar.Value -= (int)DrawingBoardMoveSpeed;
                    refresh = true;
                }
                if (mp.Y < boundarymin.Y)
                {
                    _vscrollbar.Value -= (int)DrawingBoardMoveSpeed;
                    refresh = true;
                }
                if (refresh)
                {
                    // The mouse did not move, but the pixel now lies over another table point.
                    _mrealpos = realmousepos;
                    _mpos = _plantview.TableCoords(realmousepos.X, realmousepos.Y);
                    switch (_dragging)
                    {
                        case DragEnum.UnitMove:
                        case DragEnum.CreateUnit:
                            MsMove_UnitMove();
                            break;
                        case DragEnum.PipePointDrag:
                            MsMove_PipeDragPoint();
                            break;
                        case DragEnum.PopupMove:
                            MsMove_PopupMove();
                            break;
                        default:
                            break;
                    }


                    if (_hscrollbar != null)
                    {
                        _hscrollbar.Refresh();
                    }
                    if (_vscrollbar != null)
                    {
                        _vscrollbar.Refresh();
                    }
                }
                _dontrefresh = false;
            }

            if (refresh)
            {
                PleaseRefresh();
            }
        }

        /// <summary>
        /// Writes one self-closing popup element per pinned popup with its unit id, connector
        /// original name or "Unit", tab index and table position; FromXML reads the same attributes
        /// back.
        /// </summary>
        public void ObjectXML(IStringBuilder sbuilder, string tab)
        {
            sbuilder.Append(tab);
            ProjectXmlHelper.StartXmlTag(sbuilder, "basicdrawingboard");
            sbuilder.Append(">\n");

            foreach (Popup p in _popups)
            {
                sbuilder.Append(tab);
                sbuilder.Append(tab);
                ProjectXmlHelper.StartXmlTag(sbuilder, "popup");
                ProjectXmlHelper.AddXmlParam(sbuilder, "unitid", p.OwnerUnit.Identifier.ToString());
                ProjectXmlHelper.AddXmlParam(sbuilder, "location", p.OwnerConn == null ? "Unit" : p.OwnerConn.OriginalName);
                ProjectXmlHelper.AddXmlParam(sbuilder, "page", p.SelectedTab.ToString());
                ProjectXmlHelper.AddXmlParam(sbuilder, "top", SumoConverter.ToString(p.Y));
                ProjectXmlHelper.AddXmlParam(sbuilder, "left", SumoConverter.ToString(p.X));
                sbuilder.Append("/>\n");
            }

            sbuilder.Append(tab);
            ProjectXmlHelper.CloseXmlTag(sbuilder, "basicdrawingboard");
        }

        /// <summary>
        /// Rebuilds pinned popups from saved elements; an element that throws while being read, for
        /// example one whose unit id is not in the table, is skipped without notice. A missing
        /// page, top or left reads as 0.
        /// </summary>
        public void FromXML(XmlNode node)
        {
            _popups.Clear();
            foreach (XmlNode child in node.ChildNodes)
            {
                String conn = child.Name;
                
                if (conn == "popup")
                {
                    try
                    {
                        ProcUnit unit = _table.Units[ProjectXmlHelper.ReadParamInt(child, "unitid", -1)];
                        Connector connector = unit.GetConnector(ProjectXmlHelper.ReadParamString(child, "location", "Unit"));
                        Popup popup = new Popup(_table.Project.Engine, unit, connector, "");

                        popup.SelectedTab = ProjectXmlHelper.ReadParamInt(child,"page",0);
                        popup.Y = (float)ProjectXmlHelper.ReadParamDouble(child, "top", 0);
                        popup.X = (float)ProjectXmlHelper.ReadParamDouble(child, "left", 0);

                        _popups.Add(popup);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// After a successful load every pinned popup pulls fresh values from the engine; after a
        /// failed load they are left as they are.
        /// </summary>
        public void OnModelLoaded(object sender, ModelLoadedArgs e)
        {
            if (!e.Success)
            {
                return;
            }
            foreach (Popup p in _popups)
            {
                p.UpdateFromEngine();
            }
            PleaseRefresh();
        }

        /// <summary>
        /// The pick bitmap must match the control's pixel size because hit tests read it at mouse
        /// coordinates, so it is replaced on each resize after disposing the old one. Zero sizes
        /// are skipped since a Bitmap cannot have a zero dimension. Errors are logged and reported
        /// in a message box.
        /// </summary>
        private void BasicDrawingBoard_Resize(object sender, EventArgs e)
        {
            try
            {
                if (Width <= 0 || Height <= 0 || _table == null)
                {
                    return;
                }

                if (_pipebitmap != null)
                {
                    _pipebitmap.Dispose();
                }
                _pipebitmap = new Bitmap(Width, Height);

                ForceBoundaryFix();
                PleaseRefresh();
            }
            catch (Exception ex)
            {
                SumoLogger.LogError(LogCategory.GUI_OPERATION, "Resize Error");
                SumoLogger.LogException(ex);
                SumoMessageBox.Show("Resize error occured. Please send the log to support@vendor.example (logs are found at View->Directories->Logs)");
            }
        }

        private void mi_showpipename_Click(object sender, EventArgs e)
        {
            _plantview.SelectedPipe.ShowName = !_plantview.SelectedPipe.ShowName;
            PleaseRefresh();
        }

        /// <summary>
        /// Same lookup as SelectPipe but without its bounds check, so x and y must lie inside the
        /// control.
        /// </summary>
        public Pipe GetPipeAtPos(int x, int y)
        {
            int n = DConv.IDFromColor(_pipebitmap.GetPixel(x, y));
            if (n >= 0 && _table.Pipes.ContainsKey(n))
            {
                return _table.Pipes[n];
            }
            return null;
        }

        /// <summary>
        /// Only the gesture flags are reset; no command is undone and nothing is repainted.
        /// </summary>
        public void CancelState()
        {
            _rectselect = false;
            _dragging = DragEnum.None;
        }

        public void JumpToUnit(ProcUnit pu)
        {
            JumpToPoint(pu.Location);
            PleaseRefresh();
        }

        public void JumpToPipe(Pipe p)
        {
            JumpToPoint(p.MidPoint);
            PleaseRefresh();
        }

        /// <summary>
        /// Scrolls so the given table point sits at the control's center: if the center shows x 300
        /// at zoom 2 and the target is 500, the offset grows by 400 pixels. The bars are updated
        /// with _ignorescroll set, which needs both of them attached.
        /// </summary>
        protected void JumpToPoint(PointF center)
        {
            PointF p = _plantview.TableCoords(Width * .5f, Height * .5f);
            _plantview.ScrollHorizontal -= (int)((p.X - center.X) * _plantview.Zoom);
            _plantview.ScrollVertical -= (int)((p.Y - center.Y) * _plantview.Zoom);
            _ignorescroll = true;
            _hscrollbar.Value = _plantview.ScrollHorizontal;
            _vscrollbar.Value = _plantview.ScrollVertical;
            _ignorescroll = false;
            // Also clears _dontrefresh, so a caller's batching ends here.
            _dontrefresh = false;
        }

        /// <summary>
        /// The first click opens the search box listing every name; while it is open, each click
        /// moves on to the next match.
        /// </summary>
        private void pb_seach_MouseClick(object sender, MouseEventArgs e)
        {
            if (cb_search.Visible)
            {
                SearchNext();
            }
            else
            {
                _foundUnit = null;
                _foundPipe = null;
                cb_search.Text = "";
                SearchFilter("");
                cb_search.Visible = true;
                cb_search.Focus();
            }
        }

        /// <summary>
        /// Does the same as opening the box with the search icon.
        /// </summary>
        public void ActivateSearchField()
        {
            _foundUnit = null;
            _foundPipe = null;
            cb_search.Text = "";
            SearchFilter("");
            cb_search.Visible = true;
            cb_search.Focus();
        }

        /// <summary>
        /// Matches the visible name exactly, ignoring case, with units checked before pipes; the
        /// first match is marked and centered, and no match just clears the marks.
        /// </summary>
        private void SearchFor(string text)
        {
            string ltext = text.ToLowerInvariant(); 
            _foundUnit = null;
            _foundPipe = null;
            foreach (ProcUnit pu in _table.Units.Values)
            {
                if (pu.VisibleName.ToLowerInvariant() == ltext)
                {
                    _foundUnit = pu;
                    JumpToUnit(pu);
                    return;
                }
            }
            foreach (Pipe p in _table.Pipes.Values)
            {
                if (p.VisibleName.ToLowerInvariant() == ltext)
                {
                    _foundPipe = p;
                    JumpToPipe(p);
                    return;
                }
            }
        }

        /// <summary>
        /// Steps through the combo's current items with _searchindex, wrapping to 0 at the end;
        /// each step centers the first unit, then pipe, whose name equals the item. With repeated
        /// names only that first object is reached.
        /// </summary>
        private void SearchNext()
        {
            _foundUnit = null;
            _foundPipe = null;
            if(cb_search.Items.Count < 1)
            {
                SumoMessageBox.Show("no unit with this name");
                return;
            }

            if (_searchindex >= cb_search.Items.Count)
            {
                _searchindex = 0;
            }

            string ltext = cb_search.Items[_searchindex].ToString().ToLowerInvariant(); 
            foreach (ProcUnit pu in _table.Units.Values)
            {
                if (pu.VisibleName.ToLowerInvariant() == ltext)
                {
                    _foundUnit = pu;
                    JumpToUnit(pu);
                    _searchindex++;
                    return;
                }
            }

            foreach (Pipe p in _table.Pipes.Values)
            {
                if (p.VisibleName.ToLowerInvariant() == ltext)
                {
                    _foundPipe = p;
                    JumpToPipe(p);
                    _searchindex++;
                    return;
                }
            }
        }

        /// <summary>
        /// Refills the list with every name, or with names containing the text ignoring case; units
        /// are added before pipes, but the combo keeps its items sorted.
        /// </summary>
        private void SearchFilter(string text)
        {
            _searchindex = 0;
            cb_search.Items.Clear();
            if (string.IsNullOrEmpty(text))
            {               
                foreach (ProcUnit pu in _table.Units.Values)
                {
                    cb_search.Items.Add(pu.VisibleName);
                }
                foreach (Pipe p in _table.Pipes.Values)
                {
                    cb_search.Items.Add(p.VisibleName);
                }
            }
            else
            {
                text = text.ToLowerInvariant(); 
                foreach (ProcUnit pu in _table.Units.Values)
                {
                    if (pu.VisibleName.ToLowerInvariant().Contains(text))
                    {
                        cb_search.Items.Add(pu.VisibleName);
                    }
                }
                foreach (Pipe p in _table.Pipes.Values)
                {
                    if (p.VisibleName.ToLowerInvariant().Contains(text))
                    {
                        cb_search.Items.Add(p.VisibleName);
                    }
                }
            }
        }

        /// <summary>
        /// Picking an item searches for it; the guard keeps the search from re-entering through
        /// selection changes it causes.
        /// </summary>
        private void cb_search_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_ignoresearch)
            {
                return;
            }

            if (cb_search.SelectedIndex >= 0)
            {
                _ignoresearch = true;
                string s = cb_search.Text; 
                SearchFor(s);
                _ignoresearch = false;
            }
        }

        /// <summary>
        /// When the key changed the text, the list is refiltered while the typed text, caret and
        /// selection are saved and restored, since clearing the items and resetting the index would
        /// otherwise change them.
        /// </summary>
        private void cb_search_KeyUp(object sender, KeyEventArgs e)
        {
            if (_searchtext != cb_search.Text)
            {
                _ignoresearch = true;
                cb_search.DroppedDown = false;
                string tmp = cb_search.Text;
                int start = cb_search.SelectionStart;
                int len = cb_search.SelectionLength;
                SearchFilter(cb_search.Text);
                cb_search.SelectedIndex = -1;
                cb_search.Text = tmp;
                cb_search.SelectionStart = start;
                cb_search.SelectionLength = len;
                _ignoresearch = false;
            }
        }

        /// <summary>
        /// Clears the selected index under the guard so opening the list starts no search.
        /// </summary>
        private void cb_search_DropDown(object sender, EventArgs e)
        {
            _ignoresearch = true;
            cb_search.SelectedIndex = -1;
            _ignoresearch = false;
        }

        /// <summary>
        /// Saves the text for KeyUp's comparison; Enter jumps to the next match and Escape hides
        /// the box.
        /// </summary>
        private void cb_search_KeyDown(object sender, KeyEventArgs e)
        {
            _searchtext = cb_search.Text;
            if (e.KeyCode == Keys.Return)
            {
                e.Handled = true;
                SearchNext();
                cb_search.DroppedDown = false;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                cb_search.DroppedDown = false;
                cb_search.Hide();
                e.Handled = true;
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Disposes the container that owns the context menus and timers.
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
        /// Builds the menus and child controls: tm_connect fires after 200 ms, tm_scroller runs
        /// from the start every 50 ms, and the search box and rename box start hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cm_conn = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_disconnectPipes = new System.Windows.Forms.ToolStripMenuItem();
            this.cm_pipe = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_changePipeName = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_disconnectPipe = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_showpipename = new System.Windows.Forms.ToolStripMenuItem();
            this.cm_unit = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_cut = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_copy = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_renameUnit = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_showname = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_deleteUnit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_rotateAntiClockwise = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_rotateClockwise = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_horizontalmirror = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_verticalmirror = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_hdistribute = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_vdistribute = new System.Windows.Forms.ToolStripMenuItem();
            this.cm_space = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_paste = new System.Windows.Forms.ToolStripMenuItem();
            this.tm_connect = new System.Windows.Forms.Timer(this.components);
            this.tm_scroller = new System.Windows.Forms.Timer(this.components);
            this.pb_seach = new System.Windows.Forms.PictureBox();
            this.cb_search = new System.Windows.Forms.ComboBox();
            this.tb_rolling = new Sumo.GUI.Basic.InputFields.RollingTextBox();
            this.cm_conn.SuspendLayout();
            this.cm_pipe.SuspendLayout();
            this.cm_unit.SuspendLayout();
            this.cm_space.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_seach)).BeginInit();
            this.SuspendLayout();
            // 
            // cm_conn
            // 
            this.cm_conn.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.cm_conn.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_disconnectPipes});
            this.cm_conn.Name = "cm_conn";
            this.cm_conn.Size = new System.Drawing.Size(196, 30);
            // 
            // mi_disconnectPipes
            // 
            this.mi_disconnectPipes.Name = "mi_disconnectPipes";
            this.mi_disconnectPipes.Size = new System.Drawing.Size(195, 26);
            this.mi_disconnectPipes.Text = "disconnect pipes";
            this.mi_disconnectPipes.Click += new System.EventHandler(this.mi_disconnectPipes_Click);
            // 
            // cm_pipe
            // 
            this.cm_pipe.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.cm_pipe.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_changePipeName,
            this.mi_disconnectPipe,
            this.mi_showpipename});
            this.cm_pipe.Name = "cm_pipe";
            this.cm_pipe.Size = new System.Drawing.Size(208, 82);
            // 
            // mi_changePipeName
            // 
            this.mi_changePipeName.Name = "mi_changePipeName";
            this.mi_changePipeName.Size = new System.Drawing.Size(207, 26);
            this.mi_changePipeName.Text = "change pipe name";
            this.mi_changePipeName.Click += new System.EventHandler(this.mi_changePipeName_Click);
            // 
            // mi_disconnectPipe
            // 
            this.mi_disconnectPipe.Name = "mi_disconnectPipe";
            this.mi_disconnectPipe.Size = new System.Drawing.Size(207, 26);
            this.mi_disconnectPipe.Text = "disconnect pipe";
            this.mi_disconnectPipe.Click += new System.EventHandler(this.mi_disconnectPipe_Click);
            // 
            // mi_showpipename
            // 
            this.mi_showpipename.Name = "mi_showpipename";
            this.mi_showpipename.Size = new System.Drawing.Size(207, 26);
            this.mi_showpipename.Text = "show/hide name";
            this.mi_showpipename.Click += new System.EventHandler(this.mi_showpipename_Click);
            // 
            // cm_unit
            // 
            this.cm_unit.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.cm_unit.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_cut,
            this.mi_copy,
            this.toolStripMenuItem3,
            this.mi_renameUnit,
            this.mi_showname,
            this.toolStripMenuItem1,
            this.mi_deleteUnit,
            this.toolStripMenuItem2,
            this.mi_rotateAntiClockwise,
            this.mi_rotateClockwise,
            this.mi_horizontalmirror,
            this.mi_verticalmirror,
            this.toolStripMenuItem4,
            this.mi_hdistribute,
            this.mi_vdistribute});
            this.cm_unit.Name = "cm_unit";
            this.cm_unit.Size = new System.Drawing.Size(226, 342);
            // 
            // mi_cut
            // 
            this.mi_cut.Name = "mi_cut";
            this.mi_cut.Size = new System.Drawing.Size(225, 26);
            this.mi_cut.Text = "cut";
            this.mi_cut.Click += new System.EventHandler(this.mi_cut_Click);
            // 
            // mi_copy
            // 
            this.mi_copy.Name = "mi_copy";
            this.mi_copy.Size = new System.Drawing.Size(225, 26);
            this.mi_copy.Text = "copy";
            this.mi_copy.Click += new System.EventHandler(this.mi_copy_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(222, 6);
            // 
            // mi_renameUnit
            // 
            this.mi_renameUnit.Name = "mi_renameUnit";
            this.mi_renameUnit.ShortcutKeyDisplayString = "F2";
            this.mi_renameUnit.Size = new System.Drawing.Size(225, 26);
            this.mi_renameUnit.Text = "rename unit";
            this.mi_renameUnit.Click += new System.EventHandler(this.mi_renameUnit_Click);
            // 
            // mi_showname
            // 
            this.mi_showname.Name = "mi_showname";
            this.mi_showname.Size = new System.Drawing.Size(225, 26);
            this.mi_showname.Text = "show/hide name";
            this.mi_showname.Click += new System.EventHandler(this.mi_showname_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(222, 6);
            // 
            // mi_deleteUnit
            // 
            this.mi_deleteUnit.Name = "mi_deleteUnit";
            this.mi_deleteUnit.Size = new System.Drawing.Size(225, 26);
            this.mi_deleteUnit.Text = "deleteunit";
            this.mi_deleteUnit.Click += new System.EventHandler(this.mi_deleteUnit_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(222, 6);
            // 
            // mi_rotateAntiClockwise
            // 
            this.mi_rotateAntiClockwise.Name = "mi_rotateAntiClockwise";
            this.mi_rotateAntiClockwise.ShortcutKeyDisplayString = "";
            this.mi_rotateAntiClockwise.Size = new System.Drawing.Size(225, 26);
            this.mi_rotateAntiClockwise.Text = "rotateanticlockwise";
            this.mi_rotateAntiClockwise.Click += new System.EventHandler(this.mi_rotateAntiClockwise_Click);
            // 
            // mi_rotateClockwise
            // 
            this.mi_rotateClockwise.Name = "mi_rotateClockwise";
            this.mi_rotateClockwise.ShortcutKeyDisplayString = "";
            this.mi_rotateClockwise.Size = new System.Drawing.Size(225, 26);
            this.mi_rotateClockwise.Text = "rotateclockwise";
            this.mi_rotateClockwise.Click += new System.EventHandler(this.mi_rotateClockwise_Click);
            // 
            // mi_horizontalmirror
            // 
            this.mi_horizontalmirror.Name = "mi_horizontalmirror";
            this.mi_horizontalmirror.ShortcutKeyDisplayString = "F7";
            this.mi_horizontalmirror.Size = new System.Drawing.Size(225, 26);
            this.mi_horizontalmirror.Text = "horizontal mirror";
            this.mi_horizontalmirror.Click += new System.EventHandler(this.mi_horizontalmirror_Click);
            // 
            // mi_verticalmirror
            // 
            this.mi_verticalmirror.Name = "mi_verticalmirror";
            this.mi_verticalmirror.ShortcutKeyDisplayString = "F8";
            this.mi_verticalmirror.Size = new System.Drawing.Size(225, 26);
            this.mi_verticalmirror.Text = "vertical mirror";
            this.mi_verticalmirror.Click += new System.EventHandler(this.mi_verticalmirror_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(222, 6);
            // 
            // mi_hdistribute
            // 
            this.mi_hdistribute.Name = "mi_hdistribute";
            this.mi_hdistribute.Size = new System.Drawing.Size(225, 26);
            this.mi_hdistribute.Text = "distribute horizontaly";
            this.mi_hdistribute.Click += new System.EventHandler(this.mi_hdistribute_Click);
            // 
            // mi_vdistribute
            // 
            this.mi_vdistribute.Name = "mi_vdistribute";
            this.mi_vdistribute.Size = new System.Drawing.Size(225, 26);
            this.mi_vdistribute.Text = "distrubute vertically";
            this.mi_vdistribute.Click += new System.EventHandler(this.mi_vdistribute_Click);
            // 
            // cm_space
            // 
            this.cm_space.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.cm_space.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_paste});
            this.cm_space.Name = "cm_space";
            this.cm_space.Size = new System.Drawing.Size(121, 30);
            // 
            // mi_paste
            // 
            this.mi_paste.Name = "mi_paste";
            this.mi_paste.Size = new System.Drawing.Size(120, 26);
            this.mi_paste.Text = "paste";
            this.mi_paste.Click += new System.EventHandler(this.mi_paste_Click);
            // 
            // tm_connect
            // 
            this.tm_connect.Interval = 200;
            this.tm_connect.Tick += new System.EventHandler(this.tm_connect_Tick);
            // 
            // tm_scroller
            // 
            this.tm_scroller.Enabled = true;
            this.tm_scroller.Interval = 50;
            this.tm_scroller.Tick += new System.EventHandler(this.tm_scroller_Tick);
            // 
            // pb_seach
            // 
            this.pb_seach.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pb_seach.BackgroundImage = global::Sumo.Properties.Resources.search;
            this.pb_seach.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pb_seach.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pb_seach.Location = new System.Drawing.Point(379, 0);
            this.pb_seach.Name = "pb_seach";
            this.pb_seach.Size = new System.Drawing.Size(30, 30);
            this.pb_seach.TabIndex = 7;
            this.pb_seach.TabStop = false;
            this.pb_seach.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pb_seach_MouseClick);
            // 
            // cb_search
            // 
            this.cb_search.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cb_search.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.cb_search.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.cb_search.Font = new System.Drawing.Font("Calibri", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.cb_search.Location = new System.Drawing.Point(252, 1);
            this.cb_search.Name = "cb_search";
            this.cb_search.Size = new System.Drawing.Size(121, 29);
            this.cb_search.Sorted = true;
            this.cb_search.TabIndex = 8;
            this.cb_search.Visible = false;
            this.cb_search.DropDown += new System.EventHandler(this.cb_search_DropDown);
            this.cb_search.SelectedIndexChanged += new System.EventHandler(this.cb_search_SelectedIndexChanged);
            this.cb_search.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cb_search_KeyDown);
            this.cb_search.KeyUp += new System.Windows.Forms.KeyEventHandler(this.cb_search_KeyUp);
            // 
            // tb_rolling
            // 
            this.tb_rolling.Current = 0;
            this.tb_rolling.GrayColor = System.Drawing.Color.Gray;
            this.tb_rolling.Location = new System.Drawing.Point(197, 135);
            this.tb_rolling.Margin = new System.Windows.Forms.Padding(4);
            this.tb_rolling.Name = "tb_rolling";
            this.tb_rolling.NormalColor = System.Drawing.Color.Black;
            this.tb_rolling.Size = new System.Drawing.Size(150, 20);
            this.tb_rolling.TabIndex = 6;
            this.tb_rolling.Visible = false;
            this.tb_rolling.TBKeyPress += new System.EventHandler<System.Windows.Forms.KeyPressEventArgs>(this.tb_KeyPress);
            // 
            // BasicDrawingBoard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 19F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.cb_search);
            this.Controls.Add(this.pb_seach);
            this.Controls.Add(this.tb_rolling);
            this.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Underline);
            this.Name = "BasicDrawingBoard";
            this.Size = new System.Drawing.Size(409, 271);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.BasicDrawingBoard_Paint);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.BasicDrawingBoard_MouseClick);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.BasicDrawingBoard_MouseDoubleClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BasicDrawingBoard_MouseDown);
            this.MouseEnter += new System.EventHandler(this.BasicDrawingBoard_MouseEnter);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BasicDrawingBoard_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.BasicDrawingBoard_MouseUp);
            this.Resize += new System.EventHandler(this.BasicDrawingBoard_Resize);
            this.cm_conn.ResumeLayout(false);
            this.cm_pipe.ResumeLayout(false);
            this.cm_unit.ResumeLayout(false);
            this.cm_space.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb_seach)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }         
}
