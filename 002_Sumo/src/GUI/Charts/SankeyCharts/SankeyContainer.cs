/*
 * Draws a Sankey-style flow chart of a plant. Each pipe's width is proportional to the current
 * engine value of a variable built from the pipe and SankeySymbol, after it is converted to MUnit
 * and optionally capped and transformed. Each process unit is drawn as an arrow whose back and
 * front halves are as wide as its summed incoming and outgoing pipes. Every paint clears and
 * rebuilds three dictionaries, keyed by connector, unit and pipe, in a fixed order: unit
 * directions, then pipe values and the maximum, then port offsets, then drawing. Pipe IDs are also
 * painted as colours into an offscreen bitmap, so that mouse hover can map a pixel back to a pipe.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Initialization;
using Sumo.Support.Conversion;
using Sumo.Logic.Plants;
using Sumo.Support.DataManipulation;
using Sumo.GUI.Basic.Drawingboards;
using Sumo.Support.EventArguments;
using Sumo.Engine;
using Sumo.Support.Logging;
using Sumo.GUI.Basic.ToolTips;
using Sumo.Support;
using Sumo.GUI.Basic.ScrollBars;
using System.Drawing.Drawing2D;
using System.Xml;
using Sumo.GUI.Basic;
using Sumo.Properties;

namespace Sumo.GUI.Charts.SankeyCharts
{
    internal class SankeyContainer : UserControl
    {
        /// <summary>
        /// Indexed by cb_function.SelectedIndex, in the same order as the combo items "Identity"
        /// and "Logaritmic". Math.Log(0) gives negative infinity; CalculateProcessUnits turns that
        /// into half the maximum pipe width.
        /// </summary>
        Func<double, double>[] functions = new Func<double, double>[]
        {
            x => x, //identity
            x => Math.Log(x), //logarithmic
        };
        /// <summary>
        /// Both values are static, so every instance shares them through DrawingBoardMoveSpeed and
        /// DrawingBoardMoveMargin.
        /// </summary>
        private static float _drawingboardmovespeed = 30f;
        private static float _drawingboardmovemargin = 20f;
        
        #region Properties

        /// <summary>
        /// CalculatePipe combines this symbol with each pipe to name the engine variable it reads.
        /// Setting it runs PositionHeaders, which may read _table, so _table must be assigned
        /// first.
        /// </summary>
        public string SankeySymbol
        {
            get
            {
                return _sankeySymbol;
            }
            set
            {
                _sankeySymbol = value;
                PositionHeaders();
            }
        }
        public IFormatter Formatter { get; set; }
        public bool Redraw { get; set; }
        public BasicProject Project { get; set; }

        /// <summary>
        /// The unit that pipe values are converted into and shown with. Setting it rebuilds the
        /// header label.
        /// </summary>
        public string MUnit
        {
            get { return _mUnit; }
            set
            {
                _mUnit = value;
                PositionHeaders();
            }
        }
        
        /// <summary>
        /// paintUnitsAndPipes holds this lock for the whole clear, rebuild and draw. It is only
        /// created at the end of the constructor.
        /// </summary>
        public object DataLock { get; private set; }

        /// <summary>
        /// This is the live dictionary. Every paint clears it and fills it with new entries, so
        /// references taken from it go stale on the next repaint.
        /// </summary>
        public Dictionary<Pipe, SankeyPipeData> PipeData { get { return _pipeData; } }

        public DragEnum DraggingState { get { return _dragging; } }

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

        #endregion

        #region Variables

        /// <summary>
        /// Formats the on-chart numbers to three decimals. It is separate from the public Formatter
        /// property.
        /// </summary>
        private DecimalFormatter _formatter = new DecimalFormatter(3);
        private string _sankeySymbol = ""; //sumo nam
        private string _mUnit = ""; //display unit
        private Pen _pn = new Pen(Color.Black);
        /// <summary>
        /// Only None and DragBoard are handled here. A middle-button press enters DragBoard and a
        /// middle-button release leaves it.
        /// </summary>
        private DragEnum _dragging;
        /// <summary>
        /// _mpos and _mposstart are in table coordinates. _mposstart holds the table point under
        /// the cursor when a board drag began.
        /// </summary>
        private PointF _mpos;
        private PointF _mposstart;
        /// <summary>
        /// The last mouse position in control pixels. The scroll handler uses it to recompute _mpos
        /// after the view moves.
        /// </summary>
        private Point _mrealpos;
        private PlantView _plantview;
        private WorkingTable _table;
        /// <summary>
        /// Set by SelectPUMargin as the offset from a unit's location to the mouse. It is written
        /// even when no unit is returned.
        /// </summary>
        private Vector2D _dragVec = Vector2D.UnitX;
        private SolidBrush _br = new SolidBrush(Color.Black);
        /// <summary>
        /// One style object serves every generated pipe. The paint loop sets its MaxValue, Value
        /// and Selected right before each pipe's Paint call.
        /// </summary>
        private SankeyPipeStyle _sankey = new SankeyPipeStyle("Sankey");

        private DyScrollBar _hscrollbar;
        private DyScrollBar _vscrollbar;
        /// <summary>
        /// Raised while the code itself copies plant-view scroll values into the bars, so
        /// BasicDrawingBoard_Scroll does not feed them back.
        /// </summary>
        private bool _ignorescroll;
        /// <summary>
        /// Sized to the control and repainted each paint with pipe IDs as colours under the same
        /// scroll translation as the screen. SelectPipe therefore reads it with control pixel
        /// coordinates. Resize recreates it.
        /// </summary>
        private Bitmap _pipebitmap;

        /// <summary>
        /// All three dictionaries are rebuilt on every paint. Ports and units are keyed by the
        /// plant's real objects, while their values hold generated copies used for drawing.
        /// </summary>
        private Dictionary<Connector, SankeyPortData>   _portData = new Dictionary<Connector, SankeyPortData>();
        private Dictionary<ProcUnit, SankeyProcUnitData> _unitData = new Dictionary<ProcUnit, SankeyProcUnitData>();
        private Dictionary<Pipe, SankeyPipeData> _pipeData = new Dictionary<Pipe, SankeyPipeData>();

        private IContainer components;
        private CheckBox cb_cap;
        private ComboBox cb_function;
        private NumericUpDown nud_max;
        private Label lb_variable;
        private PictureBox pb_numbers;
        #endregion

        /// <summary>
        /// InitializeComponent must run before Init, because Init sets SankeySymbol and MUnit, and
        /// those lay out the header controls it creates.
        /// </summary>
        public SankeyContainer(BasicProject project)
        {
            InitializeComponent();
            Init(project.PlantSetup.Plant);

            SankeySymbol = "Q";
            this.DoubleBuffered = true;
            this.MouseWheel += new MouseEventHandler(SankeyContainer_MouseWheel);
            Formatter = new DecimalFormatter();
            // The engine event may be raised off the UI thread. PleaseRefresh marshals through
            // Invoke when needed and forces the repaint.
            project.Engine.SystemStateLoaded += new EventHandler<StringEventArgs>(Engine_SystemStateLoaded);
            // Selecting index 0 makes the identity function the default transform.
            cb_function.SelectedIndex = 0;
            HoverFocusHelper.RegisterControl(this, null);
            LanguageSupport.Instance().AddControl(cb_cap, LanguageSupport.ControlText, "@TR_SANKEY_CAPPEDAT");

            DataLock = new object();
        }

        /// <summary>
        /// Runs itself again on the UI thread when called from another thread. It then sets the
        /// label text and lines up the combo, check box and numeric box to the right of the label.
        /// Each gets a DPI-scaled gap of 10 and is centred on the label's vertical middle, e.g.
        /// label top 6 and height 17 give middle 14, so a 24-high combo goes to top 2.
        /// </summary>
        private void PositionHeaders()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() =>
                    {
                        PositionHeaders();
                    }));
                return;
            }
            string sumoName;
            string name = SankeySymbol;
            // In symbol mode the label shows the engine's formatted name. The loop continues after
            // a match, so the last pipe in iteration order whose derived name exists wins. With no
            // match, the raw symbol is kept.
            if (SumoSettings.GUISettings.VariableIdentifier == SumoSettings.VarIdentifier_e.Symbol
                && _table.Project.Environment.Engine.Core.Variables != null)
            {
                foreach (Pipe p in _table.Pipes.Values)
                {
                    sumoName = HumanToAsciiConversion.SumoName(p, SankeySymbol);
                    if (_table.Project.Environment.Engine.Core.Variables.ContainsKey(sumoName))
                    {
                        name = _table.Project.Environment.Engine.Core.Variables[sumoName].FormattedName;
                    }
                }
            }
            lb_variable.Text = string.Format("{0} ({1})", name, MUnit);

            int padding = (int)(Constants.DPI.DPIScale * 10);
            int middle = lb_variable.Top + lb_variable.Height / 2;

            cb_function.Left = lb_variable.Right + padding;
            cb_function.Top = middle - cb_function.Height / 2;
            cb_cap.Left = cb_function.Right + padding;
            cb_cap.Top = middle - cb_cap.Height / 2;
            nud_max.Left = cb_cap.Right + padding;
            nud_max.Top = middle - nud_max.Height / 2;
        }

        /// <summary>
        /// Only _table is replaced; the PlantView created in Init keeps the table it was given.
        /// </summary>
        public WorkingTable Table
        {
            set
            {
                _table = value;
            }
        }

        /// <summary>
        /// Unhooks the previous bars before storing the new ones, so a bar is never handled twice.
        /// Each new bar is seeded from the plant view's current scroll, and the range is then
        /// recomputed. Init must have run, because _plantview is read.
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

            // The horizontal bar is unbounded and uses shifted wheel input; the vertical bar is
            // unbounded and uses the plain wheel.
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

        public bool ShowNumbers { get; set; }

        /// <summary>
        /// Creates the PlantView that handles zoom, scroll and coordinate mapping. It resets the
        /// symbol to Q and the unit to the current display unit for the in-code flow unit, and
        /// allocates the pick bitmap at the current control size.
        /// </summary>
        public void Init(WorkingTable table)
        {
            _table = table;
            _plantview = new PlantView(_table);
            var test = LanguageSupport.Instance();
            SankeySymbol = "Q";
            
            MUnit = UnitConverter.MasterInstance.GetCurrentUnitForInCodeUnit("m3.d-1");
                
            // Made at the current size; SankeyContainer_Resize replaces it whenever the control
            // gets a positive size.
            _pipebitmap = new Bitmap(this.Width, this.Height);
            Load += new EventHandler(SankeyContainer_Load);
        }

        /// <summary>
        /// Header layout needs the controls' final sizes. The fit to the plant needs the control's
        /// size, so both wait until Load.
        /// </summary>
        private void SankeyContainer_Load(object sender, EventArgs e)
        {
            PositionHeaders();
            ZoomToPlantView();
        }
        
        /// <summary>
        /// Forced, so the chart repaints even before Redraw has been set.
        /// </summary>
        public void Engine_SystemStateLoaded(object sender, StringEventArgs e)
        {
            PleaseRefresh(true);
        }

        private void nud_max_ValueChanged(object sender, EventArgs e)
        {
            this.Refresh();
        }

        private void cb_cap_CheckedChanged(object sender, EventArgs e)
        {
            // The box is only editable while capping is on. CalculatePipe also checks
            // cb_cap.Checked, so a disabled value has no effect.
            nud_max.Enabled = cb_cap.Checked;
            this.Refresh();
        }

        private void cb_function_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.Refresh();
        }

        public void Reset()
        {
        }
        
#region Event Handlers

        /// <summary>
        /// Zooms only while Ctrl is held. The new zoom is the old zoom plus Delta × ZoomStep ×
        /// MouseWheelMultiplier, e.g. Delta 120, step 0.001 and multiplier 1 add 0.12. Both scroll
        /// bars must already be set, because they are written without a null check.
        /// </summary>
        private void SankeyContainer_MouseWheel(object sender, MouseEventArgs e)
        {
            if ((ModifierKeys & Keys.Control) != Keys.None) //ctrl?
            {
                _mrealpos = e.Location;
                _mpos = _plantview.TableCoords(e.X, e.Y);

                switch (SumoSettings.GUISettings.ZoomType)
                {
                    case ZoomType.TopLeftCorner:
                        // Zooms about the table origin instead of the cursor.
                        _plantview.ZoomAt(0, 0, _plantview.Zoom + e.Delta * SumoSettings.GUISettings.ZoomStep * SumoSettings.GUISettings.MouseWheelMultiplier);
                        break;
                    case ZoomType.MousePosition:
                    default:
                        _plantview.ZoomAt(_mpos.X, _mpos.Y, _plantview.Zoom + e.Delta * SumoSettings.GUISettings.ZoomStep * SumoSettings.GUISettings.MouseWheelMultiplier);
                        break;
                }
                // Copies the new scroll into the bars with feedback suppressed; otherwise
                // BasicDrawingBoard_Scroll would write the bar values back into the plant view.
                _ignorescroll = true;
                _hscrollbar.Value = _plantview.ScrollHorizontal;
                _vscrollbar.Value = _plantview.ScrollVertical;
                _ignorescroll = false;

                // The pixel-to-table mapping changed with the zoom, so the table position under
                // the cursor is recomputed.
                _mpos = _plantview.TableCoords(e.X, e.Y);
                ForceBoundaryFix();
                PleaseRefresh();
            }
        }

        /// <summary>
        /// Bars drive the view: both bar values go into the plant view, and the table point under
        /// the last known mouse pixel is refreshed.
        /// </summary>
        private void BasicDrawingBoard_Scroll(object sender, EventArgs e)
        {
            if (_ignorescroll) return;
            _plantview.ScrollHorizontal = _hscrollbar.Value;
            _plantview.ScrollVertical = _vscrollbar.Value;
            _mpos = _plantview.TableCoords(_mrealpos.X, _mrealpos.Y);
            ForceBoundaryFix();
            PleaseRefresh();
        }

        /// <summary>
        /// Nothing is drawn until a table is set.
        /// </summary>
        private void SankeyContainer_Paint(object sender, PaintEventArgs e)
        {
            if (_table != null)
            {
                e.Graphics.Save();
                paintUnitsAndPipes(e.Graphics);
            }
        }

        #endregion

        /// <summary>
        /// Gives each connector an outward direction from its GUIPos, assumed in a 0–100 box and
        /// split by the two diagonals. For example, (50,10) lies above both diagonals and points
        /// up, while (10,50) lies between them with X&lt;50 and points left; anything else points
        /// right. Mirroring and rotation are then applied. The unit's arrow direction and position
        /// follow from its ports.
        /// </summary>
        private void CalculateDirections(ProcUnit pu)
        {
            SankeyProcUnitData data = new SankeyProcUnitData();
            _unitData[pu] = data;

            foreach (Connector c in pu.Connectors)
            {
                Vector2D currentArrow = Vector2D.UnitX;

                // Above both diagonals means the top triangle; below both means the bottom
                // triangle. The left and right triangles are split at X = 50.
                if (c.GUIPos.Y < c.GUIPos.X && c.GUIPos.Y < 100 - c.GUIPos.X)
                {
                    currentArrow = -1 * Vector2D.UnitY; //up
                }
                else if (c.GUIPos.Y > c.GUIPos.X && c.GUIPos.Y > 100 - c.GUIPos.X)
                {
                    currentArrow = Vector2D.UnitY; //down
                }
                else if (c.GUIPos.X < 50)
                {
                    currentArrow = -1 * Vector2D.UnitX; //left
                }
                // Mirroring is applied before rotation, so a rotated and mirrored unit gets the
                // flip in its unrotated frame.
                if (pu.HorizontalMirror)
                {
                    currentArrow = new Vector2D(-currentArrow.X, currentArrow.Y);
                }
                if (pu.VerticalMirror)
                {
                    currentArrow = new Vector2D(currentArrow.X, -currentArrow.Y);
                }
                // One Right() turn per Rotates step.
                for (int i = 0; i < pu.Rotates; i++) currentArrow = currentArrow.Right();

                SankeyPortData data2 = new SankeyPortData();
                data2.Port = c;
                // The generated copy keeps the original connector's types and GUIPos. Generated
                // pipes attach to it, so the plant's own connectors and their pipe lists are never
                // touched.
                data2.GeneratedPort = new Connector(pu, c.OriginalName, c.AType, c.CType, c.GUIPos);
                
                _portData[c] = data2;
                data2.ArrowDir = currentArrow;
            }

            // pu.SankeyPort must be one of pu.Connectors, or the dictionary lookup throws.
            if(pu.Connectors.Count > 0)
            {
                // The arrow follows the SankeyPort's direction. It is reversed when the first
                // connector is an input, so that it points in the flow direction.
                data.ArrowDir = _portData[pu.SankeyPort].ArrowDir;

                Connector first = pu.Connectors[0];
                if (first.CType == ConIO.Inp)
                {
                    data.ArrowDir = -1 * data.ArrowDir;
                }

                // Along the arrow axis the position comes from the unit's location; across it
                // comes from the first connector's absolute position. With ArrowDir (1,0) this
                // gives (0.5·Location.X, first.AbsPos.Y). Only X is halved, as in the branch below
                // and in ZoomToPlantView's target centre.
                data.ArrowPos = new Vector2D(0.5f * (first.AbsPos.X * (1 - Math.Abs(data.ArrowDir.X)) + pu.Location.X * Math.Abs(data.ArrowDir.X)),
                    first.AbsPos.Y * (1 - Math.Abs(data.ArrowDir.Y)) + pu.Location.Y * Math.Abs(data.ArrowDir.Y));
            }
            else
            {
                data.ArrowDir = Vector2D.UnitX;
                data.ArrowPos = new Vector2D(pu.Location.X * 0.5f, pu.Location.Y);
            }

            // Outputs are compared with the arrow as is, inputs with their reversed direction. A
            // port in line with the flow gets angle 0. CalculateProcessUnits sorts the port list
            // after this.
            foreach (Connector c in pu.Connectors)
            {
                SankeyPortData data3 = _portData[c];

                if (c.CType == ConIO.Outp)
                {
                    data3.CompareValue = data.ArrowDir.Angle(data3.ArrowDir);
                }
                else
                {
                    data3.CompareValue = data.ArrowDir.Angle(-1 * data3.ArrowDir);
                }
            }
        }

        /// <summary>
        /// Builds a generated pipe that copies w's routing but joins the generated ports, then
        /// computes the pipe's display value and returns the running maximum. Both ends of w must
        /// be connectors of units in _table.Units, because their port entries are looked up
        /// directly.
        /// </summary>
        private double CalculatePipe(Pipe w, double sankey_max)
        {
            SankeyPipeData tdata = new SankeyPipeData();
            // Stays 1 when no model is loaded or the variable is missing or not REAL. NativeValue
            // then stays 0.
            double returnValue = 1;
            string sumoName = HumanToAsciiConversion.SumoName(w, SankeySymbol);
            _pipeData[w] = tdata;

            tdata.NativeValue = 0;
            // The new pipe is added to both generated ports' Pipes lists, which
            // CalculateProcessUnits reads through Pipes[0].
            tdata.GeneratedPipe = new Pipe();
            tdata.GeneratedPipe.PipeStyle = _sankey;
            Connector genStart = _portData[w.Input].GeneratedPort;
            Connector genEnd = _portData[w.Output].GeneratedPort;
            tdata.GeneratedPipe.InputDir = w.InputDir;
            tdata.GeneratedPipe.OutputDir = w.OutputDir;
            tdata.GeneratedPipe.InputStart = w.InputStart;
            tdata.GeneratedPipe.OutputStart = w.OutputStart;
            tdata.GeneratedPipe.Input = genStart;
            tdata.GeneratedPipe.Output = genEnd;
            genStart.Pipes.Add(tdata.GeneratedPipe);
            genEnd.Pipes.Add(tdata.GeneratedPipe);

            // The variable name is the pipe's derived name for SankeySymbol, looked up among the
            // engine's variables by their symbol-based names.
            if (_table.Project.Engine.IsModelLoaded && _table.Project.Engine.Core.VariablesBySumoSymbols.ContainsKey(sumoName))
            {
                Sumo.Engine.Variable var = _table.Project.Engine.Core.VariablesBySumoSymbols[sumoName];
                if (var.Type == Sumo.Engine.CType_e.REAL)
                {
                    returnValue = _table.Project.Engine.GetCurrentValue(var.FullName);
                    try
                    {
                        returnValue = UnitConverter.MasterInstance.FromNative(returnValue, MUnit, var.Unit);
                        // NativeValue keeps the converted value before capping and transforming;
                        // the tooltip and number labels show it. For example, 250 with a cap of
                        // 100 stores 250, computes 100, and with the log function ends at about
                        // 4.605.
                        tdata.NativeValue = returnValue;
                        // The cap is compared in display units, after the conversion.
                        if (cb_cap.Checked && returnValue > (double)nud_max.Value)
                        {
                            returnValue = (double)nud_max.Value;
                        }
                        // Clamping to zero keeps negatives out of Math.Log. Zero itself still
                        // becomes negative infinity under log.
                        if (returnValue < 0)
                        {
                            returnValue = 0;
                        }
                        returnValue = functions[cb_function.SelectedIndex](returnValue);
                        if (returnValue > sankey_max)
                        {
                            sankey_max = returnValue;
                        }
                    }
                    catch
                    {
                        // Any exception from the conversion or the transform gives zero width and
                        // a NaN native value.
                        returnValue = 0;
                        tdata.NativeValue = double.NaN;
                    }
                }
            }
            tdata.CalculatedValue = returnValue;
            return sankey_max;
        }

        /// <summary>
        /// Sets each port's band width as its first pipe's value times widthMulti, sums the widths
        /// into WidthIn and WidthOut, and then places the generated ports side by side across the
        /// unit's arrow. Since widthMulti is _maxwidth / max, the largest pipe gets _maxwidth; a
        /// pipe at a quarter of max gets a quarter of it.
        /// </summary>
        private void CalculateProcessUnits(ProcUnit pu, double widthMulti)
        {
            SankeyProcUnitData udata = _unitData[pu];
            udata.WidthIn = 0;
            udata.WidthOut = 0;
            List<SankeyPortData> ports = new List<SankeyPortData>();

            foreach (Connector c in pu.Connectors)
            {
                SankeyPortData pdata = _portData[c];
                ports.Add(pdata);
                if (c.Pipes.Count > 0)
                {
                    // Only the first pipe on a connector is counted.
                    double value = _pipeData[c.Pipes[0]].CalculatedValue * widthMulti;
                    // Infinite values, such as a log of zero, get half the maximum width instead
                    // of breaking the layout.
                    if (double.IsNaN(value) || double.IsInfinity(value))
                    {
                        value = SankeyPipeStyle._maxwidth * 0.5;
                    }
                    pdata.Width = (float)value;
                    if (c.CType == ConIO.Inp)
                    {
                        udata.WidthIn += value;
                    }
                    else
                    {
                        udata.WidthOut += value;
                    }
                }
            }
            // The sort fixes the order of ports across each face before the offsets are assigned.
            ports.Sort();

            // Offsets run from −total/2 and each port is placed at its running centre. Input
            // widths 10 and 30 give a start of −20, then centres at −15 and +5.
            double InCurrX = -udata.WidthIn * 0.5d;
            double OutCurrX = -udata.WidthOut * 0.5d;
            Vector2D arrowDir = udata.ArrowDir;
            Vector2D turnedDir = udata.ArrowDir.Right();

            foreach (SankeyPortData pdata in ports)
            {
                double half = pdata.Width * 0.5d;
                if (pdata.Port.CType == ConIO.Inp)
                {
                    InCurrX += half;
                    // Inputs sit on the back face (ArrowPos minus half ArrowWidth along the arrow)
                    // and are spread along turnedDir.
                    pdata.GeneratedPort.AbsPos = udata.ArrowPos - 0.5f * udata.ArrowWidth * arrowDir + turnedDir * (float)InCurrX;
                    InCurrX += half;
                }
                else
                {
                    OutCurrX += half;
                    // Outputs sit on the front face and are spread along −turnedDir.
                    pdata.GeneratedPort.AbsPos = udata.ArrowPos + 0.5f * udata.ArrowWidth * arrowDir - turnedDir * (float)OutCurrX;
                    OutCurrX += half;
                }
            }
        }

        /// <summary>
        /// Fills one band from the back face to the centre, zoom·WidthIn wide, and one from the
        /// centre to the front face, zoom·WidthOut wide. A unit whose in and out totals differ
        /// therefore shows a step at its centre. It then adds the optional red marker and the
        /// unit's name.
        /// </summary>
        private void DrawArrow(Graphics gr, ProcUnit pu, float zoom)
        {
            SankeyProcUnitData udata = _unitData[pu];
            float space = udata.ArrowWidth;

            Vector2D pos = zoom * _unitData[pu].ArrowPos; //otherwise it jumps around
            Vector2D dir = udata.ArrowDir;
            _br.Color = _sankey.DefaultColor;

            dir *= zoom;
            Vector2D turned = dir.Right();

            // From here dir spans half the arrow length and turned is half of a unit width, so
            // multiplying turned by WidthIn gives half the band's width.
            dir *= 0.5f * space;
            turned *= 0.5f;

            GPWrapper path = new GPWrapper();
            //in
            path.Start(pos - dir + turned * (float)udata.WidthIn);
            path.LineTo(pos + turned * (float)udata.WidthIn);
            path.LineTo(pos - turned * (float)udata.WidthIn);
            path.LineTo(pos - dir - turned * (float)udata.WidthIn);
            gr.FillPath(_br, path.Close());
            //out
            path.Start(pos + dir + turned * (float)udata.WidthOut);
            path.LineTo(pos + turned * (float)udata.WidthOut);
            path.LineTo(pos - turned * (float)udata.WidthOut);
            path.LineTo(pos + dir - turned * (float)udata.WidthOut);
            gr.FillPath(_br, path.Close());

            turned *= space;
            // Units flagged by Rule_SankeyRole get a red arrow-shaped marker drawn over the bands.
            // Its width is scaled to the arrow width through turned.
            if (pu.Rule_SankeyRole)
            {
                //start
                path.Start(pos - 0.5f * dir);
                //side1
                path.LineTo(pos - dir + turned);
                //out
                path.LineTo(pos + turned + dir * 0.5f);
                //end
                path.LineTo(pos + dir);
                //side2
                path.LineTo(pos - turned + dir * 0.5f);
                //retour
                path.LineTo(pos - dir - turned);

                _br.Color = Color.Red;
                gr.FillPath(_br, path.Close());
            }

            if (pu.ShowName)
            {
                _br.Color = Color.Black;
                SizeF sizef = gr.MeasureString(pu.VisibleName, SystemFonts.DefaultFont);
                Vector2D dim = new Vector2D( sizef.Width * 0.5f, sizef.Height );
                // The name is centred horizontally and placed above the arrow's centre, one zoomed
                // ArrowWidth up.
                gr.DrawString(pu.VisibleName, SystemFonts.DefaultFont, _br, (PointF)(pos - space * zoom * Vector2D.UnitY - dim));
            }
        }

        /// <summary>
        /// The order matters. CalculatePipe needs the generated ports from CalculateDirections, and
        /// CalculateProcessUnits needs every pipe value plus the final maximum. Arrows are drawn
        /// after the pipes so they lie on top. The maximum starts at 1, so values below 1 never
        /// enlarge the scale.
        /// </summary>
        public void paintUnitsAndPipes(Graphics gr)
        {
            lock (DataLock)
            {
                double max = 1;
                // The pick bitmap is cleared to black and then gets the pipe IDs drawn under the
                // same scroll translation.
                Graphics gr2 = Graphics.FromImage(_pipebitmap);
                _br.Color = Color.Black;
                gr2.FillRectangle(_br, 0, 0, _pipebitmap.Width, _pipebitmap.Height);

                float zoom = 1;

                // Both surfaces are shifted by the scroll, so a control pixel and the same bitmap
                // pixel show the same content.
                gr.TranslateTransform(-_plantview.ScrollHorizontal, -_plantview.ScrollVertical);
                gr2.TranslateTransform(-_plantview.ScrollHorizontal, -_plantview.ScrollVertical);

                bool scalingtext = INIManager.Instance.GetBoolean("ScaleText");
                zoom = _plantview.Zoom;

                gr.SmoothingMode = SmoothingMode.AntiAlias;

                // Every paint starts from empty dictionaries, so units or pipes removed from the
                // table leave no stale entries.
                _portData.Clear();
                _unitData.Clear();
                _pipeData.Clear();

                foreach (ProcUnit pu in _table.Units.Values)
                {
                    CalculateDirections(pu);
                }
                foreach (Pipe pipe in _table.Pipes.Values)
                {
                    max = CalculatePipe(pipe, max);
                }
                foreach (ProcUnit pu in _table.Units.Values)
                {
                    CalculateProcessUnits(pu, SankeyPipeStyle._maxwidth / max);
                }

                //Draw Pipes
                foreach (Pipe w in _table.Pipes.Values)
                {
                    SankeyPipeData tdata = _pipeData[w];
                    // The shared style is reconfigured before each pipe's Paint. Selected
                    // highlights the pipe under the mouse.
                    _sankey.MaxValue = (float)max;
                    _sankey.Value = (float)tdata.CalculatedValue;
                    _sankey.Selected = (w == _plantview.SelectedPipe);
                    tdata.GeneratedPipe.Paint(gr, zoom, false);
                    // Writes this pipe's ID colour into the pick bitmap at a 1.2 width factor.
                    tdata.GeneratedPipe.PipeStyle.DrawPipeID(gr2, zoom, w, 1.2f);
                }

                foreach (ProcUnit pu in _table.Units.Values)
                {
                    DrawArrow(gr, pu, zoom);
                }

                // The labels show the unscaled, untransformed NativeValue with three decimals.
                // They show 0 when there is no variable and NaN when the conversion failed.
                if (ShowNumbers)
                {
                    foreach (Pipe pipe in _table.Pipes.Values)
                    {
                        SankeyPipeData data = _pipeData[pipe];
                        data.GeneratedPipe.PaintName(gr, zoom, _formatter.Format(data.NativeValue) + MUnit);
                    }
                }

                gr2.Dispose();
            }
        }

        /// <summary>
        /// Takes control pixel coordinates and reads the bitmap as of the last paint. Returns null
        /// outside the bitmap, or when the decoded id is negative or not a key of _table.Pipes.
        /// </summary>
        public Pipe SelectPipe(int x, int y)
        {
            if (x >= _pipebitmap.Width || x < 0 || y >= _pipebitmap.Height || y < 0)
            {
                return null;
            }
            int id = DConv.IDFromColor(_pipebitmap.GetPixel(x, y));
            if (id >= 0 && _table.Pipes.ContainsKey(id))
            {
                return _table.Pipes[id];
            }
            return null;
        }

        /// <summary>
        /// Hover sets the selected pipe from the pick bitmap and shows its raw native value in a
        /// tooltip. The chart repaints only when the selection changed, which updates the
        /// highlight.
        /// </summary>
        private void MsMove_None(float curx, float cury)
        {
            Connector oldcon = _plantview.SelectedConn;
            Pipe oldpipe = _plantview.SelectedPipe;

            _plantview.SelectedPipe = this.SelectPipe(_mrealpos.X, _mrealpos.Y);
            if(_plantview.SelectedPipe != null)
            {
                ToolTipWindow.ShowToolTip(SankeySymbol, string.Format("{0} {1}", _pipeData[_plantview.SelectedPipe].NativeValue, MUnit), -5 , -5, 5, 5, 0, 0);
            }

            if (oldpipe != _plantview.SelectedPipe)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Position state is updated before dispatching, so both handlers see the current cursor.
        /// </summary>
        private void SankeyContainer_MouseMove(object sender, MouseEventArgs e)
        {
            _mrealpos = e.Location;
            _mpos = _plantview.TableCoords(e.X, e.Y);

            switch (_dragging)
            {
                case DragEnum.None: MsMove_None(e.X, e.Y); break;
                case DragEnum.DragBoard: MsMove_DragBoard(e.Location); break;
            }
        }
        
        /// <summary>
        /// Scrolls by the table distance from the drag start times the zoom, e.g. 5 table units at
        /// zoom 2 moves the bars by 10 pixels. That brings the starting point back under the
        /// cursor, so recomputing _mpos makes the next move incremental.
        /// </summary>
        private void MsMove_DragBoard(Point realmousepos)
        {
            // While Redraw is false, PleaseRefresh calls from the bar change handlers do nothing,
            // so only the final refresh below repaints.
            Redraw = false;
            if (_hscrollbar != null) _hscrollbar.Value -= (int)((_mpos.X - _mposstart.X) * _plantview.Zoom);
            if (_vscrollbar != null) _vscrollbar.Value -= (int)((_mpos.Y - _mposstart.Y) * _plantview.Zoom);
            _mpos = _plantview.TableCoords(realmousepos.X, realmousepos.Y);
            Redraw = true;
            PleaseRefresh();
        }

        /// <summary>
        /// Only a middle-button press starts a board drag. It stores the table point under the
        /// cursor as the anchor.
        /// </summary>
        private void SankeyContainer_MouseDown(object sender, MouseEventArgs e)
        {
            _mrealpos = e.Location; //realMouse
            _mpos = _plantview.TableCoords(e.X, e.Y); //tableCoords of realMouse

            if (e.Button == System.Windows.Forms.MouseButtons.Middle)
            {
                if (_dragging == DragEnum.None)
                {
                    _dragging = DragEnum.DragBoard;
                    _mposstart = _mpos;
                }
            }
        }

        /// <summary>
        /// Returns the first selected unit whose box grown by 20 on every side contains mpos and
        /// whose centre distance from mpos exceeds half its diagonal.
        /// </summary>
        private ProcUnit SelectPUMargin(PointF mpos)
        {
            foreach (ProcUnit pu in this._plantview.SelectedUnits)
            {
                if (mpos.X > pu.Left - 20 && mpos.Y > pu.Top - 20 && mpos.X < pu.Left + pu.Width + 20 && mpos.Y < pu.Top + pu.Height + 20)
                {
                    _dragVec = (Vector2D)mpos - (Vector2D)pu.Location;
                    // Length² × 4 > W² + H² is Length > diagonal / 2 without a square root; W 60
                    // and H 80 give a threshold of 50.
                    if (_dragVec.Length * _dragVec.Length * 4 > pu.Width * pu.Width + pu.Height * pu.Height) return pu;
                }
            }
            return null;
        }

        /// <summary>
        /// A drag ends only on a middle-button release. Every button release refreshes.
        /// </summary>
        private void SankeyContainer_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Middle)
            {
                if (_dragging == DragEnum.DragBoard)
                {
                    _dragging = DragEnum.None;
                }

                ForceBoundaryFix();
            }
            PleaseRefresh();
        }
        
        #region TablePositioning

        /// <summary>
        /// Fits the plant, then centres the view on it and forces a repaint. Redraw is cleared
        /// first so that scroll changes on the way do not repaint early.
        /// </summary>
        public void ZoomToPlantView()
        {
            Redraw = false;
            RectangleF boundaries = _table.GetPlantBoundaries();
            // Twice the width is used because X positions are halved. The header strip is
            // subtracted twice from the height. For example, 616 wide with a plant 1232 wide gives
            // 1.0; 392 high with header bottom 28 and a plant 672 high gives 0.5. The smaller
            // value, 0.5, wins.
            float zoom1 = 2 * this.Width / boundaries.Width;
            float zoom2 = (this.Height - this.cb_function.Bottom * 2) / boundaries.Height;
            float zoom = zoom2 < zoom1 ? zoom2 : zoom1;
            _plantview.ZoomAt(0, 0, zoom);

            // The target X is half of the plant's horizontal centre, matching the halved X used
            // for arrow positions.
            PointF targetCenter = new PointF(0.5f * boundaries.Left + boundaries.Width * 0.25f, boundaries.Top + boundaries.Height * 0.5f);
            JumpToPoint(targetCenter);

            PleaseRefresh(true);
        }

        /// <summary>
        /// Sets the scroll range to the plant bounds plus a 10% margin on each side, in pixels at
        /// the current zoom. The maximum is reduced by the control size so the far edge can still
        /// be reached. For example, bounds 0–1000 at zoom 1 and width 616 give a range of −100 to
        /// 484. It does nothing while the control is hidden.
        /// </summary>
        public void ForceBoundaryFix()
        {
            if (!this.Visible) return;
            RectangleF boundaries = _table.GetPlantBoundaries();
            float top = boundaries.Top - boundaries.Height * 0.1f;
            float left = boundaries.Left - boundaries.Width * 0.1f;
            float bottom = boundaries.Bottom + boundaries.Height * 0.1f;
            float right = boundaries.Right + boundaries.Width * 0.1f;
            if (_hscrollbar != null)
            {
                _hscrollbar.ViewArea = this.Width * _plantview.Zoom;
                _hscrollbar.PreferredMinimum = left * _plantview.Zoom;
                _hscrollbar.PreferredMaximum = right * _plantview.Zoom - this.Width;
            }
            if (_vscrollbar != null)
            {
                _vscrollbar.ViewArea = this.Height * _plantview.Zoom;
                _vscrollbar.PreferredMinimum = top * _plantview.Zoom;
                _vscrollbar.PreferredMaximum = bottom * _plantview.Zoom - this.Height;
            }
        }

        /// <summary>
        /// Redraw starts false, so unforced calls do nothing until a forced call sets it. From then
        /// on it stays true unless ZoomToPlantView or MsMove_DragBoard clears it for a while.
        /// </summary>
        public void PleaseRefresh(bool forcerefresh = false)
        {
            Redraw |= forcerefresh;
            if (Redraw)
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(() =>
                        {
                            this.Refresh();
                        }));
                    return;
                }
                this.Refresh();
            }
        }

        #endregion

        /// <summary>
        /// Writes a single self-closing sankey element with the symbol, unit, function index, cap
        /// flag and cap value. FromXML reads the same attribute names.
        /// </summary>
        public void ObjectXML(IStringBuilder sbuilder, string tab)
        {
            ProjectXmlHelper.StartXmlTag(sbuilder, "sankey");
            ProjectXmlHelper.AddXmlParam(sbuilder, "sumosymbol", SankeySymbol);
            ProjectXmlHelper.AddXmlParam(sbuilder, "munit", MUnit);
            ProjectXmlHelper.AddXmlParam(sbuilder, "func", cb_function.SelectedIndex.ToString());
            ProjectXmlHelper.AddXmlParam(sbuilder, "cap", cb_cap.Checked.ToString());
            ProjectXmlHelper.AddXmlParam(sbuilder, "max", nud_max.Value.ToString());
            sbuilder.Append("/>\n");
        }
        /// <summary>
        /// Only _table is replaced here. Missing attributes fall back to symbol Q, function 0, cap
        /// off and max 0.
        /// </summary>
        public void FromXML(XmlNode node, WorkingTable table)
        {
            this._table = table;
            // Setting the symbol and unit re-lays out the header against the new table. Setting
            // the function index fires a repaint through its change handler.
            SankeySymbol = ProjectXmlHelper.ReadParamString(node, "sumosymbol", "Q");
            MUnit = ProjectXmlHelper.ReadParamString(node, "munit", "!!SystemDefault!!");
            cb_function.SelectedIndex = ProjectXmlHelper.ReadParamInt(node, "func", 0);
            cb_cap.Checked = ProjectXmlHelper.ReadParamBool(node, "cap", false);
            nud_max.Value = (decimal)ProjectXmlHelper.ReadParamDouble(node, "max", 0);
        }

        /// <summary>
        /// Rebuilds the pick bitmap to the new size, because SelectPipe and paint rely on it
        /// matching the control. It then refits the plant and the scroll range. Errors are logged
        /// and reported rather than thrown.
        /// </summary>
        private void SankeyContainer_Resize(object sender, EventArgs e)
        {
            try
            {
                if (this.Width <= 0 || this.Height <= 0 || this._table == null) return;
                if (this._pipebitmap != null) this._pipebitmap.Dispose();
                this._pipebitmap = new Bitmap(this.Width, this.Height);
                this.ZoomToPlantView();
                this.ForceBoundaryFix();
                this.PleaseRefresh();
            }
            catch (Exception err)
            {
                SumoLogger.LogError(LogCategory.GUI_OPERATION, "Resize Error");
                SumoLogger.LogException(err);
                SumoMessageBox.Show("Resize error occured. Please send the log to zenlania@support.example (logs are found at View->Directories->Logs)");
            }
        }

        /// <summary>
        /// Scrolls so that the given table point lands at the control centre, then syncs the bars
        /// without feedback. Both bars must be set.
        /// </summary>
        protected void JumpToPoint(PointF center)
        {
            PointF current = _plantview.TableCoords(this.Width * 0.5f, this.Height * 0.5f);
            // If the centre shows table X 300, the target is 200 and the zoom is 2, the scroll
            // drops by 200 pixels.
            _plantview.ScrollHorizontal -= (int)((current.X - center.X) * _plantview.Zoom);
            _plantview.ScrollVertical -= (int)((current.Y - center.Y) * _plantview.Zoom);
            _ignorescroll = true;
            _hscrollbar.Value = _plantview.ScrollHorizontal;
            _vscrollbar.Value = _plantview.ScrollVertical;
            _ignorescroll = false;
        }

        /// <summary>
        /// Rebuilds the header so the label picks up formatted names from the engine's current
        /// variable list.
        /// </summary>
        public void UpdateFromEngine(ProtoEngine engine)
        {
            PositionHeaders();
        }

        public void RegisterListeners()
        {
        }

        /// <summary>
        /// Highlights the button and shows the translated help text as a tooltip at the cursor.
        /// </summary>
        private void pb_numbers_MouseEnter(object sender, EventArgs e)
        {
            PictureBox b = sender as PictureBox;
            b.BackColor = Color.LightBlue;
            var posClient = pb_numbers.PointToClient(Cursor.Position);
            ToolTipWindow.ShowToolTip("", LanguageSupport.Instance().Translate("@TR_SANKEYCHART_TOOLTIP_NUMBERS"),
                    0, 0, pb_numbers.Width, pb_numbers.Height, posClient.X, posClient.Y);
        }

        /// <summary>
        /// Blue marks numbers on and white marks them off; clicking does not recolour until the
        /// mouse leaves.
        /// </summary>
        private void pb_numbers_MouseLeave(object sender, EventArgs e)
        {
            PictureBox b = sender as PictureBox;
            b.BackColor = ShowNumbers ? Color.Blue: Color.White;
        }

        /// <summary>
        /// Unforced, so the toggle repaints only once Redraw has been set.
        /// </summary>
        private void pb_numbers_Click(object sender, EventArgs e)
        {
            ShowNumbers = !ShowNumbers;
            PleaseRefresh();
        }

        public void UnregisterListeners()
        {
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initial sizes and positions; PositionHeaders later moves the combo, check box and
        /// numeric box beside the label.
        /// </summary>
        private void InitializeComponent()
        {
            this.cb_cap = new CheckBox();
            this.cb_function = new ComboBox();
            this.nud_max = new NumericUpDown();
            this.lb_variable = new Label();
            this.pb_numbers = new PictureBox();
            ((ISupportInitialize)(this.nud_max)).BeginInit();
            ((ISupportInitialize)(this.pb_numbers)).BeginInit();
            this.SuspendLayout();
            // 
            // cb_cap
            // 
            this.cb_cap.AutoSize = true;
            this.cb_cap.Location = new Point(322, 5);
            this.cb_cap.Name = "cb_cap";
            this.cb_cap.Size = new Size(126, 21);
            this.cb_cap.TabIndex = 2;
            this.cb_cap.Text = "maximum value";
            this.cb_cap.UseVisualStyleBackColor = true;
            this.cb_cap.CheckedChanged += new EventHandler(this.cb_cap_CheckedChanged);
            // 
            // cb_function
            // 
            this.cb_function.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cb_function.FormattingEnabled = true;
            this.cb_function.Items.AddRange(new object[] {
            "Identity",
            "Logaritmic"});
            this.cb_function.Location = new Point(109, 4);
            this.cb_function.Name = "cb_function";
            this.cb_function.Size = new Size(159, 24);
            this.cb_function.TabIndex = 3;
            this.cb_function.SelectedIndexChanged += new EventHandler(this.cb_function_SelectedIndexChanged);
            // 
            // nud_max
            // 
            this.nud_max.Enabled = false;
            this.nud_max.Location = new Point(443, 4);
            this.nud_max.Maximum = new decimal(new int[] {
            -1,
            -1,
            -1,
            0});
            this.nud_max.Name = "nud_max";
            this.nud_max.Size = new Size(120, 22);
            this.nud_max.TabIndex = 4;
            this.nud_max.ValueChanged += new EventHandler(this.nud_max_ValueChanged);
            // 
            // lb_variable
            // 
            this.lb_variable.AutoSize = true;
            this.lb_variable.Location = new Point(3, 6);
            this.lb_variable.Name = "lb_variable";
            this.lb_variable.Size = new Size(64, 17);
            this.lb_variable.TabIndex = 5;
            this.lb_variable.Text = "Q (m3/d)";
            // 
            // pb_numbers
            // 
            this.pb_numbers.BackgroundImage = Resources.timechart_full;
            this.pb_numbers.BackgroundImageLayout = ImageLayout.Stretch;
            this.pb_numbers.BorderStyle = BorderStyle.FixedSingle;
            this.pb_numbers.Location = new Point(6, 36);
            this.pb_numbers.Name = "pb_numbers";
            this.pb_numbers.Size = new Size(30, 30);
            this.pb_numbers.TabIndex = 6;
            this.pb_numbers.TabStop = false;
            this.pb_numbers.Click += new EventHandler(this.pb_numbers_Click);
            this.pb_numbers.MouseEnter += new EventHandler(this.pb_numbers_MouseEnter);
            this.pb_numbers.MouseLeave += new EventHandler(this.pb_numbers_MouseLeave);
            // 
            // SankeyContainer
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.pb_numbers);
            this.Controls.Add(this.lb_variable);
            this.Controls.Add(this.nud_max);
            this.Controls.Add(this.cb_function);
            this.Controls.Add(this.cb_cap);
            this.Name = "SankeyContainer";
            this.Size = new Size(616, 392);
            this.Load += new EventHandler(this.SankeyContainer_Load);
            this.Paint += new PaintEventHandler(this.SankeyContainer_Paint);
            this.MouseDown += new MouseEventHandler(this.SankeyContainer_MouseDown);
            this.MouseMove += new MouseEventHandler(this.SankeyContainer_MouseMove);
            this.MouseUp += new MouseEventHandler(this.SankeyContainer_MouseUp);
            this.Resize += new EventHandler(this.SankeyContainer_Resize);
            ((ISupportInitialize)(this.nud_max)).EndInit();
            ((ISupportInitialize)(this.pb_numbers)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
