/*
 * Draws several point series as an XY chart into an off-screen bitmap, handles mouse hover
 * queries, draws a legend, and saves or loads the chart as an R script. Points enter through
 * AddDataPoint or LoadFromStream, which widen the running data extremes. When autoscaling, SetMax
 * turns the extremes of visible timelines into axis limits. Paint lays out the axes, sets up the
 * LastDrawedPointing screen-to-data mapping that Pointing relies on, and caches the bitmap.
 * Setters clear the shared _fast flag so the next Paint rebuilds axes and grid. Paint sets it
 * again, so later paints reuse the cached bitmap.
 */
using System;

using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.IO;

using System.Text;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using static Sumo.Support.DataManipulation.Constants;
using Sumo.GUI.Charts.Interfaces;

namespace Sumo.GUI.Charts.Timecharts.CustomCharts
{
	/// <summary>
	/// Strukturovany tridni graf zalozeny na PointCollection a TimeLines.
	/// </summary>
	class TimeChart: IGraphChart
	{
	    
		/// <summary>
		/// Brush and pen are static, so every TimeChart instance shares them. Each drawing step
		/// sets their colour (and pen width or end cap) right before use.
		/// </summary>
		static SolidBrush _br = new SolidBrush(Color.White);
		static Pen _pn = new Pen(Color.Black);


	    /// <summary>
	    /// Series in drawing order. Paint, Legend, Pointing and RCode all walk this list front to
	    /// back.
	    /// </summary>
	    public List<TimeLine> TimeLines = new List<TimeLine>();
        public int Tag = 0;

        private string _xAxle = "t";
        private string _yAxle = "Data";
        /// <summary>
        /// Label formatters. On each full redraw Paint copies the current axis range into their
        /// Minimum and Maximum before any label is formatted.
        /// </summary>
        private IntervalFormatter _yFormat = new IntervalFormatter();
        private IntervalFormatter _xFormat = new IntervalFormatter();
        private float _width = 200;
        private float _height = 200;
        /// <summary>
        /// Axis limits in display units. Paint maps this rectangle onto the plot area.
        /// </summary>
        private PointD _mins = (PointD)new PointF(0, 0);
        private PointD _maxs = (PointD)new PointF(5, 5);
        /// <summary>
        /// Running data extremes. They start at minus and plus infinity on Y, but SetMax and
        /// LoadFromStream reset them to zero before scanning.
        /// </summary>
        private PointD _biggest = (PointD)new PointF(0, float.NegativeInfinity);
        private PointD _smallest = (PointD)new PointF(0, float.PositiveInfinity);
        private Font _font = SystemFonts.DefaultFont;
        private Color _backColor = Color.White;
        private Color _foreColor = Color.Black;
        /// <summary>
        /// Requested number of tick intervals on X and Y. Paint may use fewer in its own copy when
        /// the labels would not fit.
        /// </summary>
        private Point _splitCount = new Point(10, 10);
        /// <summary>
        /// Pixel-to-data mapping for the plot area. Paint initialises it and Pointing reads it, so
        /// Pointing reflects the last painted layout.
        /// </summary>
        private LastDrawedPointing _ldp = new LastDrawedPointing();


        /// <summary>
        /// Currently not in use
        /// </summary>
        public bool Fast
        {
            get { return _fast; }
            set { _fast = value; }
        }

        /// <summary>
        /// Non-positive and unchanged sizes are ignored. A real change clears _fast so the next
        /// Paint redraws axes and grid for the new size.
        /// </summary>
        public float Width
        {
            get { return _width; }
            set
            {
                if (value > 0 && value != _width)
                {
                    _fast = false;
                    _width = value;
                }
            }
        }

        public float Height
        {
            get { return _height; }
            set
            {
                if (value > 0 && value != _height)
                {
                    _fast = false;
                    _height = value;
                }
            }
        }

        /// <summary>
        /// Every limit setter clears _fast, even when the value is unchanged. So a limit written by
        /// SetMax also forces a full redraw.
        /// </summary>
        public double MaxX
        {
            get { return _maxs.X; }
            set
            {
                _fast = false;
                _maxs.X = value;
            }
        }

        public double MaxY
        {
            get { return _maxs.Y; }
            set
            {
                _fast = false;
                _maxs.Y = value;
            }
        }

        public double MinX
        {
            get { return _mins.X; }
            set
            {
                _fast = false;
                _mins.X = value;
            }
        }

        public double MinY
        {
            get { return _mins.Y; }
            set
            {
                _fast = false;
                _mins.Y = value;
            }
        }

        public Font Font
        {
            get { return _font; }
            set
            {
                _fast = false;
                _font = value;
            }
        }

        /// <summary>
        /// Exposed as IFormatter; CloneTo copies Decimals through this property.
        /// </summary>
        public IFormatter XFormat { get { return _xFormat; } }

        public IFormatter YFormat { get { return _yFormat; } }

        public string XAxle
        {
            get { return _xAxle; }
            set
            {
                _fast = false;
                _xAxle = value;
            }
        }

        public string YAxle
        {
            get { return _yAxle; }
            set
            {
                _fast = false;
                _yAxle = value;
            }
        }

        public Color ForeColor
        {
            get { return _foreColor; }
            set
            {
                _fast = false;
                _foreColor = value;
            }
        }

        public Color BackColor
        {
            get { return _backColor; }
            set
            {
                _fast = false;
                _backColor = value;
            }
        }

        public int SplitX
        {
            get { return _splitCount.X; }
            set
            {
                _fast = false;
                _splitCount.X = value;
            }
        }

        public int SplitY
        {
            get { return _splitCount.Y; }
            set
            {
                _fast = false;
                _splitCount.Y = value;
            }
        }

        /// <summary>
        /// Pixel positions recorded during a full Paint, relative to the chart's top-left. XAxleY
        /// is the row of the horizontal axis, which moves to data y = 0 when the Y range spans
        /// zero. YAxleX is the column of the vertical axis. XAxleXMax and YAxleYMax are the ends of
        /// the axis arrows.
        /// </summary>
        public float XAxleY { get; private set; }
        public float YAxleX { get; private set; }
        public float XAxleXMax { get; private set; }
        public float YAxleYMax { get; private set; }

        /// <summary>
        /// When set, SetMax may move the matching Y limit. The constructor turns both on.
        /// </summary>
        public bool AutoYMin { get; set; }
        public bool AutoYMax { get; set; }

        /// <summary>
        /// X limit modes for SetMax. Growing only widens toward the data. Window makes the maximum
        /// follow the largest X, and makes the minimum lie AutoXWindow below the maximum.
        /// </summary>
        public AutoMode AutoXMin { get; set; }
        public float AutoXWindow { get; set; }
        public AutoMode AutoXMax { get; set; }

        /// <summary>
        /// When positive and AutoXMax is Growing, SetMax pins MaxX to this value instead of growing
        /// it from the data.
        /// </summary>
        public double HackFixXMaxAuto { get; set; }

        private bool _fast = false;
        private bool _autoscale = false;
	    /// <summary>
	    /// Turning autoscale on resets each automatic limit: minimums go to 0 and maximums to
	    /// negative infinity. It then calls SetMax, so the "limit below data" tests there pass and
	    /// the limits are rebuilt from the data. Turning it off keeps the current limits.
	    /// </summary>
	    public bool AutoScale 
	    {
            get {return _autoscale;}
	        set 
	        {
	            _autoscale = value;
	            if (_autoscale)
	            { 
                    if (this.AutoYMin) _mins.Y = 0;
                    if (this.AutoYMax) _maxs.Y = double.NegativeInfinity;
                    if (AutoXMin!=AutoMode.Off) _mins.X = 0;
                    if (AutoXMax!=AutoMode.Off) _maxs.X = double.NegativeInfinity;
                    SetMax();
                }
	        }
	    }

		/// <summary>
		/// Largest X and Y tracked by AddDataPoint and SetMax, narrowed to float.
		/// </summary>
		public PointF DataMaxs { get { return (PointF)_biggest; } }
		/// <summary>
		/// Pointing clears this first. The pointing helpers set it only when a timeline's highlight
		/// flips, so afterwards it tells whether a repaint is needed.
		/// </summary>
		public bool Changed { get; set; }
        /// <summary>
        /// While true, AddDataPoint drops new points without storing them.
        /// </summary>
        public bool Locked { get; set; }
        /// <summary>
        /// When true, Paint still draws axes, ticks and grid, but skips every text label.
        /// </summary>
        public bool Oversimplified { get; set; }
		/// <summary>
		/// Converts native X values to display units. On each full redraw Paint re-fetches it from
		/// UnitConverter.MasterInstance for the same native unit.
		/// </summary>
		public UnitConverter.Conversion XAxleConversion { get; set; }

        public LastDrawedPointing LastDrawedPointing { get { return _ldp; } }

        /// <summary>
        /// Legend size reused by LegendSize while _fast is set.
        /// </summary>
        private SizeF _lastlegendsize = SizeF.Empty;

        /// <summary>
        /// Last fully rendered bitmap, owned by the chart. Paint disposes it when a new one
        /// replaces it.
        /// </summary>
        private Bitmap _bmp=null;

        /// <summary>
        /// X labels get one decimal and both Y limits start automatic. Both X modes are set to the
        /// AutoMode member that follows Off, by incrementing the enum.
        /// </summary>
        public TimeChart()
        {
            _xFormat.Decimals = 1;

            Oversimplified = false;
            AutoYMax = AutoYMin = true;
            AutoMode mod=AutoMode.Off;
            AutoXMin = AutoXMax = ++mod;
        }


        /// <summary>
        /// Returns a new chart carrying this chart's settings, with each timeline cloned for the
        /// new owner.
        /// </summary>
        public TimeChart Clone()
        {
            TimeChart n = new TimeChart();
            CloneTo(n);
            return n;
        }

        /// <summary>
        /// Settings go through the result's public setters, which clear its _fast so its first
        /// Paint is full. _autoscale is assigned directly, which skips the setter's limit reset and
        /// SetMax, so the copied limits survive. The result's timelines are replaced by clones
        /// bound to the result.
        /// </summary>
        public TimeChart CloneTo(TimeChart result)
        {
            result.XAxle = XAxle;
            result.YAxle = YAxle;
            result.SplitX = SplitX;
            result.SplitY = SplitY;
            result.Width = Width;
            result.Height = Height;
            result.Font = Font;
            result.XFormat.Decimals = XFormat.Decimals;
            result.YFormat.Decimals = YFormat.Decimals;
            result.ForeColor = ForeColor;
            result.BackColor = BackColor;

            result._autoscale = _autoscale;
            result.AutoXMax = AutoXMax;
            result.AutoYMax = AutoYMax;
            result.AutoXMin = AutoXMin;
            result.AutoYMin = AutoYMin;
            result.MaxX = MaxX;
            result.MaxY = MaxY;
            result.MinX = MinX;
            result.MinY = MinY;
            result._biggest = _biggest;
            result.XAxleConversion = XAxleConversion;
            result.TimeLines.Clear();
            result.HackFixXMaxAuto = HackFixXMaxAuto;
            foreach (TimeLine t in TimeLines)
                result.TimeLines.Add(t.Clone(result));
            return result;
        }


	    /// <summary>
	    /// Empties every point list and resets the automatic limits as enabling AutoScale does.
	    /// Clearing _fast makes the next Paint rebuild the background.
	    /// </summary>
	    public void Reset()
        {
            foreach(TimeLine tl in TimeLines)
            {
                tl.Points.Clear();
            }
            if (this.AutoYMin) _mins.Y = 0;
            if (this.AutoYMax) _maxs.Y = double.NegativeInfinity;
            if (AutoXMin != AutoMode.Off) _mins.X = 0;
            if (AutoXMax != AutoMode.Off) _maxs.X = double.NegativeInfinity;
            _fast = false;
        }

        /// <summary>
        /// Recomputes the extremes over visible timelines only, X through XAxleConversion, then
        /// moves the automatic limits. Extremes start at zero, so the range always includes zero:
        /// visible X from 3 to 8 gives _smallest.X 0 and _biggest.X 8. In Growing mode and for Y,
        /// limits only widen; if MaxY is 10 and the data maximum drops to 4, MaxY stays 10.
        /// </summary>
        public void SetMax()
        {
            _biggest.X = 0; _biggest.Y = 0;
            _smallest.X = 0; _smallest.Y = 0;
            foreach (TimeLine tl in TimeLines)
            {
				if (tl.Visible) {

					double current_x_divider = tl.MaxX(this.XAxleConversion);
	                double current_y_divider = tl.MaxY();
	
	
	                if (current_x_divider > _biggest.X)
	                    _biggest.X = current_x_divider;
	                if (current_y_divider > _biggest.Y)
	                    _biggest.Y = current_y_divider;
	
	                current_y_divider = tl.MinY();
	                current_x_divider = tl.MinX(this.XAxleConversion);
	                if (current_y_divider < _smallest.Y)
	                    _smallest.Y = current_y_divider;
	                if (current_x_divider < _smallest.X)
	                    _smallest.X = current_x_divider;
				}
            }

            // Keeps a positive X maximum even when no visible data lies above zero.
            if (_biggest.X == 0.0) _biggest.X = 1e-50;// aby se neco zobrazilo

            if (AutoXMax == AutoMode.Growing)
            {
                // With HackFixXMaxAuto positive, MaxX jumps to it once and stays there. Otherwise
                // MaxX grows to DConv.FirstBiggerRound(largest X, 1.2), but only once the data
                // passes the current maximum.
                if (HackFixXMaxAuto > 0) // HACK:temporariamente tu mam HackFixRTimeChartXMaxAuto kvuli PIE-SSI grafu, aby se na ose odecital predchozi cas
                {
                    if (HackFixXMaxAuto != MaxX) MaxX = HackFixXMaxAuto;//first jump
                } else if (_maxs.X < _biggest.X)
                    MaxX = DConv.FirstBiggerRound(_biggest.X, 1.2);
            }
            else if (AutoXMax == AutoMode.Window)
            {
                // Window mode tracks the largest X exactly, so the view scrolls with the data.
                MaxX = _biggest.X;
            }

            // Y limits are only pushed outward here, and only when the matching Auto flag is set.
            if (_maxs.Y < _biggest.Y)
                if (this.AutoYMax)
                    MaxY = DConv.FirstBiggerRound(_biggest.Y, 1.2);

            if (_mins.Y > _smallest.Y)
                if (this.AutoYMin)
                    MinY = DConv.FirstSmallerRound(_smallest.Y, 1.2);

            // This runs after MaxX is settled, because Window mode measures back from it. For
            // example, MaxX 120 with AutoXWindow 60 gives MinX 60.
            if (_mins.X > _smallest.X && AutoXMin == AutoMode.Growing)
                MinX = DConv.FirstSmallerRound(_smallest.X, 1.2);
            else if (AutoXMin == AutoMode.Window)
            {
                MinX = MaxX - AutoXWindow;
            }
        }

        /// <summary>
        /// TL s nemonotonnim cibem..v 3d
        /// </summary>
        /// <param name="tl"></param>
        private void PointingNonMonoton(StringBuilder er,TimeLine tl, PointF topleft, PointF botright, PointF p)
        {
        
            //libovolny bod, ktery pokud zadny jiny nenastavi, tak se uzivateli nezobrazi
            double distance=Double.PositiveInfinity;
            PointD nearest = new PointD(-999,-999);
            
            // Scans every point for the smallest squared distance to the cursor, in display units
            // (X via XAxleConversion, Y via the timeline's UnitConversion). Squared distances keep
            // the same ordering, so no square root is needed.
            for(PointDListNode it=tl.Points.start;it!=null;it=it.next)
            {
                double y= tl.UnitConversion!=null? tl.UnitConversion.ConvertFromNative(it.value.Y):it.value.Y;
                double x=XAxleConversion!=null? XAxleConversion.ConvertFromNative(it.value.X):it.value.X;
                
                double dist= (x-p.X)*(x-p.X)+(y-p.Y)*(y-p.Y);
                if (dist<distance)
                {
                    distance=dist;
                    nearest=new PointD(x, y);
                }
            }

            // topleft and botright are the data coordinates of a 6-pixel box around the cursor.
            // Screen Y grows downward, so topleft carries the larger data Y and the Y tests are
            // reversed. Only the nearest point is considered; if it lies outside the box, the
            // series is not listed.
            if (nearest.X>=topleft.X && nearest.X<=botright.X && nearest.Y<=topleft.Y && nearest.Y>=botright.Y)
            {
                er.Append(tl.FormattedName);
                er.Append(": (");
                er.Append(_xFormat.Format(nearest.X));
                if (XAxleConversion!=null)
                {
                    er.Append(" ");
                    er.Append(UnitConversion.RemoveUnknown(XAxleConversion.UnitName));
                }
                er.Append("; ");
                er.Append(_yFormat.Format(nearest.Y));
                if (tl.UnitConversion != null)
                {
                    er.Append(" ");
                    er.Append(UnitConversion.RemoveUnknown(tl.UnitConversion.UnitName));
                }
                er.Append(")\n");
                // Changed is raised only when the highlight state actually flips, so hovering over
                // the same point does not ask for repaints.
                if (!tl.HighLighted)
                {
                    tl.HighLighted = true;
                    Changed = true;
                }
            }
            else if (tl.HighLighted)
            {
                tl.HighLighted = false;
                Changed = true;
            }
        }
        /// <summary>
        /// For series whose X grows, walks to the first point right of the cursor and interpolates
        /// Y at the cursor's X on the segment from the previous point. If that Y lies within the
        /// box rows, the endpoint nearer in X is reported. Example: previous (2,10), next (4,20),
        /// cursor X 3.5 gives a 0.75 and by 17.5. Since 1.5 is not below 0.5, (4,20) is chosen.
        /// </summary>
        private void PointingMonoton(StringBuilder er, TimeLine tl, PointF topleft, PointF botright, PointF p)
        {
        	//libovolny bod, ktery pokud zadny jiny nenastavi, tak se nebude zvyraznovat vubec
            PointD near=new PointD(-999,-999);
        	
            // Previous point, starting from the first point converted to display units.
            PointD p0=tl.Points.start.value;
            if (tl.UnitConversion!=null) p0.Y=tl.UnitConversion.ConvertFromNative(p0.Y);
            if (XAxleConversion!=null) p0.X=XAxleConversion.ConvertFromNative(p0.X);
            
			// Je zabudovany na TimeLine; jinak musi mit jen jeden "host"
            if (tl.Host==null)
            for(PointDListNode it=tl.Points.start;it!=null;it=it.next)
            {
                // The walk only runs when the timeline has no Host. Otherwise near keeps its
                // sentinel, so the series is not listed and only loses its highlight.
                double y= tl.UnitConversion!=null? tl.UnitConversion.ConvertFromNative(it.value.Y):it.value.Y;
                double x= XAxleConversion!=null? XAxleConversion.ConvertFromNative(it.value.X):it.value.X;
                if (x>p.X)
                {
                	double a=(p.X-p0.X)/(x-p0.X);
                	double by=(1-a)*p0.Y+a*y;

                    if (topleft.Y>=by && botright.Y<=by)//pointer je uvnitr intervalu s bodem
                    {

                        // Picks the segment end closer to the cursor along X only.
                        if (p.X - p0.X<x-p.X)
                        {
                            near.X=p0.X;
                            near.Y=p0.Y;
                        }
                        else
                        {
                            near.X=x;
                            near.Y=y;
                        }
                    }
                    // With X growing, only the first segment that crosses the cursor's X can
                    // contain it, so the scan stops there.
                    break;
                }
                p0.X=x;
                p0.Y=y;
            }
            // Any change from the sentinel means a point was chosen.
            if (near.X!=-999||near.Y!=-999)//Display this
            {
                er.Append(tl.FormattedName);
                er.Append(": (");
                er.Append(_xFormat.Format(near.X));
                if (XAxleConversion!=null)
                {
                    er.Append(" ");
                    er.Append(UnitConversion.RemoveUnknown(XAxleConversion.UnitName));
                }
                er.Append("; ");
                er.Append(_yFormat.Format(near.Y));
                if (tl.UnitConversion != null)
                {
                    er.Append(" ");
                    er.Append(UnitConversion.RemoveUnknown(tl.UnitConversion.UnitName));
                }
                er.Append(")\n");
                if (!tl.HighLighted)
                {
                    tl.HighLighted = true; 
                    Changed = true;
                }
            }
            else
                if (tl.HighLighted)
            {
                tl.HighLighted = false;
                Changed = true;
            }
        }

		/// <summary>
		/// Returns String with found series and their values near current mouse position
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
        public string Pointing(float x, float y)
        {
            // An empty or inverted axis range gives no usable mapping, so nothing is reported.
            if (_mins.X >= _maxs.X || _mins.Y >= _maxs.Y)
                return string.Empty;
            // Cursor and a box of ±6 pixels are converted to data coordinates through the mapping
            // from the last Paint. Visible series with points then add one "name: (x; y)" line
            // each when they match.
            PointF p = _ldp.Pointing(x, y);
            PointF topleft = _ldp.Pointing(x-6, y-6);
            PointF botright = _ldp.Pointing(x+6, y+6);
            Changed = false;
            StringBuilder er=new StringBuilder();
            
            foreach (TimeLine tl in TimeLines)
            {
                if (!tl.Visible || tl.Points.start == null)
                    continue;
                if (tl.Points.MonotonGrowing)
                {
                   PointingMonoton(er, tl, topleft, botright, p);
                }
                else
                {
                    PointingNonMonoton(er, tl, topleft, botright, p);
                }
            }
            return er.ToString();
        }


        /// <summary>
        /// Appends the point and widens the running extremes using the values as given. SetMax
        /// instead recomputes X through XAxleConversion.
        /// </summary>
        public void AddDataPoint(TimeLine tl, PointD p)
        {
            if (this.Locked) return;
            tl.Points.Add(p);
            if (p.X > _biggest.X)
                _biggest.X = p.X;
            if (p.Y > _biggest.Y)
                _biggest.Y = p.Y;
            if (p.X < _smallest.X)
                _smallest.X = p.X;
            if (p.Y < _smallest.Y)
                _smallest.Y = p.Y;
        }

        /// <summary>
        /// Index-based overload; an index outside TimeLines throws from the list indexer.
        /// </summary>
        public void AddDataPoint(int tl, PointD p)
        {
            AddDataPoint(TimeLines[tl], p);
        }

        /// <summary>
        /// Relative paint for Form. Formaly known as Paint2
        /// </summary>
        /// <param name="Gr">Target graphics object</param>
        /// <param name="X0">Relative left coord</param>
        /// <param name="Y0">Relative top coord</param>
        public void Paint(Graphics Gr, float X0, float Y0)
        {
            // A fresh bitmap one pixel larger than the chart is drawn each call. It then becomes
            // the cache.
            Bitmap bmp = new Bitmap((int)_width+1, (int)_height+1);
            Graphics bmpGr = Graphics.FromImage(bmp);
            bmpGr.SmoothingMode = SmoothingMode.AntiAlias;

            // On a full redraw the X conversion and each timeline's conversion are refreshed. Fast
            // paints keep the existing ones.
            if (!_fast && this.XAxleConversion != null)
                this.XAxleConversion = UnitConverter.MasterInstance.GetConversion(this.XAxleConversion.NativeUnit, "!!SystemDefault!!");
            foreach (TimeLine t in TimeLines)
                t.CheckUnitConv(!_fast);

            // Autoscaling recomputes limits on every paint, before they are read below.
            if (_autoscale)
                SetMax();
            
            double ymax = MaxY, ymin = MinY;

            // Equal limits would make ky divide by zero, so the range is widened by a negligible
            // amount.
            if (ymax == ymin)// nemuzu delit
                ymax = ymin + 1e-50;// ale vypocet probehne, nevidim rozdil

            // The fast path copies the cached axes image and falls back to a full redraw when
            // there is no cache yet. A full redraw hands the current ranges to the formatters.
            if (_fast)
            {
                if (_bmp == null)
                    _fast = false;
                else
                    bmpGr.DrawImage(_bmp, 0, 0); 
            }
            else
            {

                _yFormat.Minimum = ymin;
                _yFormat.Maximum = ymax;
                _xFormat.Minimum = MinX;
                _xFormat.Maximum = MaxX;
            }
            // The left margin s.X is the wider of the formatted Y maximum and minimum labels. s.Y,
            // 1.5 label heights, is the vertical margin unit. Labels 30 and 24 px wide and 12 px
            // high give s = (30, 18).
            SizeF sizeYmax = bmpGr.MeasureString(_yFormat.Format(ymax), _font);

            float max = sizeYmax.Width;
            SizeF sizeYmin = bmpGr.MeasureString(_yFormat.Format(ymin), _font);
            if (max < sizeYmin.Width) max = sizeYmin.Width;

            PointF s = new PointF(max, sizeYmin.Height * 1.5F);

            // Appends the unit in parentheses unless there is no conversion or its unit name is
            // "?".
            string f = XAxleConversion == null || XAxleConversion.UnitName == "?" ? _xAxle : string.Format("{0} ({1})", _xAxle, XAxleConversion.UnitName);
            SizeF sizeXAxle = bmpGr.MeasureString(f, _font);
            // rbp is the plot area's bottom-right corner, leaving room on the right for the X axis
            // title.
            PointF rbp = new PointF(_width - sizeXAxle.Width - s.Y, _height - s.Y);



            // Plot area: left s.X, top 2·s.Y, width rbp.X − s.X, height rbp.Y − 2·s.Y. It is
            // offset by X0,Y0 so Pointing can take coordinates in the caller's space.
            _ldp.Init(X0 + s.X, Y0 + 2*s.Y, rbp.X - s.X, rbp.Y - 2 * s.Y, _mins.X, ymin, _maxs.X, ymax);


            if (!_fast)
            {
                    // Per-paint copy of the split counts, so reducing them here never changes
                    // SplitX or SplitY.
                    PointF Counts = _splitCount;
                    float sizeY = 0, sizeX = 0;
                    
            // curX is the bitmap row of the horizontal axis. It is the bottom of the plot unless
            // the Y range spans zero; then it is the row of y = 0, taken from the mapping minus
            // Y0.
            float curX = _height - s.Y;
            bool y0 = false;
            if (ymin < 0 && ymax > 0)
            {
                PointF xy0=_ldp.RealWorldCoord(0, 0);
                curX = xy0.Y - Y0;
                y0 = true;
            }
                XAxleY = curX;
                YAxleX = s.X;
                YAxleYMax = s.Y;
                XAxleXMax = _width - sizeXAxle.Width;

                _br.Color = _backColor;

                bmpGr.FillRectangle(_br, 0, 0, _width, _height);
                
                _pn.Color = _foreColor;

                // Axes are drawn with arrow ends and without antialiasing. The anchor and
                // smoothing are restored afterwards for text.
                _pn.EndCap=LineCap.ArrowAnchor;
                bmpGr.SmoothingMode=SmoothingMode.None;
                bmpGr.DrawLine(_pn, s.X, _height - s.Y, s.X, s.Y);
                bmpGr.DrawLine(_pn, s.X, curX, _width - sizeXAxle.Width, curX);

                bmpGr.SmoothingMode = SmoothingMode.AntiAlias;
                _pn.EndCap = LineCap.NoAnchor;

                _br.Color = ForeColor;

                if (!Oversimplified)
                    bmpGr.DrawString(f, _font, _br, _width - sizeXAxle.Width, curX - sizeXAxle.Height / 2);
                
                sizeXAxle = bmpGr.MeasureString(_yAxle, _font);
                if (!Oversimplified)
                    bmpGr.DrawString(_yAxle, _font, _br, s.X, 0);
                
                // Label size is estimated from the formatted X maximum, plus 5 px padding.
                sizeXAxle = bmpGr.MeasureString(_xFormat.Format(_maxs.X), Font);
                sizeY = sizeXAxle.Height + 5;
                sizeX = sizeXAxle.Width + 5;

                // rozX is the pixel spacing per X tick. When labels would overlap, cs becomes the
                // count that fits minus one, then is lowered until it divides the requested count.
                // Example: 300 px width, 50 px labels, 10 splits gives rozX 30 < 50, cs = 5, and
                // 10 % 5 = 0, so 5 ticks 60 px apart.
                float rozX = (rbp.X - s.X) / Counts.X;
	            if (rozX < sizeX)
                {
                    int cs=(int)((rbp.X - s.X) / sizeX)-1;

                    if (cs<1)
                    {
                        Counts.X = 1;
                        return;
                    }

                    while (Counts.X % cs != 0) cs--; // cs nejblizsi k nejvyslednejsimu poctu
                    Counts.X = cs;
                    rozX = (rbp.X - s.X) / Counts.X;
                }
                // Data value per X tick; tick i is labelled _mins.X + i·step.
                double rozhodnotX = (_maxs.X - _mins.X) / Counts.X;
                for (int i = 0; i <= Counts.X; i++)
                    {

                        bmpGr.SmoothingMode = SmoothingMode.None;
                        bmpGr.DrawLine(_pn, rozX * i + s.X, curX - s.Y * 0.25F, rozX * i + s.X, curX + s.Y * 0.25F);

                        string text = _xFormat.Format(rozhodnotX * i + _mins.X);
                        sizeXAxle = bmpGr.MeasureString(text, _font);
                        bmpGr.SmoothingMode = SmoothingMode.AntiAlias;
                        if (!Oversimplified)
                            bmpGr.DrawString(text, _font, _br, (float)(rozX * i + s.X - sizeXAxle.Width / 2), curX + sizeXAxle.Height / 2);
                    }
                    // rozX is reused for the Y tick spacing, with the same reduction based on
                    // label height.
                    rozX = (rbp.Y - s.Y * 2) / Counts.Y;
                    if (rozX < sizeY)
                    {
                        int cs = (int)((rbp.Y - s.Y * 2) / sizeY) - 1;
                        if (cs < 1)
                        {
                            Counts.Y = 1;
                            return;
                        }
                        while (Counts.Y % cs != 0) cs--;
                        Counts.Y = cs;
                        rozX = (rbp.Y - s.Y * 2) / Counts.Y;
                    }

                    rozhodnotX = (ymax - ymin) / Counts.Y;

                    if(y0)
                    {
                        // When the range spans zero, ticks sit on multiples of the step so zero
                        // gets a grid line. The int cast truncates toward zero: ymin −7, ymax 13
                        // and 4 splits give step 5, start 5·(int)(−1.4) = −5, and ticks −5, 0, 5,
                        // 10.
                        for(double y=rozhodnotX*(int)(ymin/rozhodnotX);y<=ymax;y+=rozhodnotX)
                        {
                            bmpGr.SmoothingMode = SmoothingMode.None;
                            float a=_ldp.RealWorldCoord(0,(float)y).Y - Y0;
                            bmpGr.DrawLine(_pn, s.X - s.Y * 0.25F, a, rbp.X, a);

                            string text = _yFormat.Format(y);
                            sizeYmin = bmpGr.MeasureString(text, _font);
                            bmpGr.SmoothingMode = SmoothingMode.AntiAlias;
                            if (!Oversimplified)
                                bmpGr.DrawString(text, _font, _br, s.X-sizeYmin.Width, a - sizeYmin.Height / 2);
                        }
                    }
                    else
                    {
                        // Otherwise ticks are evenly spaced upward from the plot's bottom row,
                        // starting at ymin.
                        for (int i = 0; i <= Counts.Y; i++)
                        {
                            bmpGr.SmoothingMode = SmoothingMode.None;
                            bmpGr.DrawLine(_pn, s.X - s.Y * 0.25F, rbp.Y - rozX * i, rbp.X, rbp.Y - rozX * i);
                        
                            string text = _yFormat.Format(rozhodnotX * i + ymin);
                            sizeYmin = bmpGr.MeasureString(text, _font);
                            bmpGr.SmoothingMode = SmoothingMode.AntiAlias;
                            if (!Oversimplified)
                                bmpGr.DrawString(text, _font, _br, s.X - sizeYmin.Width, (float)(rbp.Y - rozX * i - sizeYmin.Height / 2));
                        }
                    }
                }
            // kx and ky are pixels per data unit. Clipping keeps series inside the plot columns
            // and above its bottom row.
            double kx = (rbp.X - s.X) / (_maxs.X - _mins.X), ky = (rbp.Y - 2 * s.Y) / (ymax - ymin);
            bmpGr.Clip = new Region(new RectangleF(s.X, 0, rbp.X - s.X, rbp.Y));
            
            foreach (TimeLine t in TimeLines)
            {
                if (!t.Visible) continue;

                t.Paint(bmpGr, s.X, rbp.Y, kx, ky, _mins.X, ymin, _fast, (int)_width, (int)_height, XAxleConversion);
            }

			// The previous cache is disposed and replaced. _fast stays set until a setter, Reset
			// or a load clears it.
			if (_bmp != null)
				_bmp.Dispose();
			_bmp=bmp;
            _fast = true;
            Gr.DrawImage(_bmp, X0, Y0);

            //highlighted line draws on the top of other TLs
            foreach (TimeLine t in TimeLines)
                if (t.HighLighted && t.Visible)
            {
                // Highlighted series are drawn directly onto the target, offset by X0,Y0, and
                // never into the cache. A highlight therefore vanishes on the next paint once
                // cleared. DrawHL is set only around this call.
                t.DrawHL = true;
                t.Paint(Gr, s.X+X0, rbp.Y+Y0, kx, ky, _mins.X, ymin, false, (int)_width, (int)_height, XAxleConversion);
                t.DrawHL = false;
            }
        }

        /// <summary>
        /// Fills the area from LegendSize, then makes two passes: marker and 16 px line sample per
        /// row, then labels at X + 20. Rows are 1.5 text heights apart. Each timeline's
        /// LegendPosition is updated to its row rectangle when position or width changed.
        /// </summary>
        public void Legend(Graphics gr, float X, float Y)
        {
            SizeF psize = this.LegendSize(gr);
            SizeF startPoint = TextRenderer.MeasureText("A", this._font); 

            float Y0 = Y;

            _br.Color = this.BackColor;
            gr.FillRectangle(_br, X, Y, psize.Width, psize.Height);

            foreach (TimeLine tl in this.TimeLines)
            {
                _br.Color = tl.Color;
                TimeLine.DrawPoint(gr, _br, X + 10, Y + startPoint.Height / 2, tl.PRadius,tl.PointStyle);
                
                if (tl.Line > 0)//line_lenght = 16
                {
                    _pn.Width = tl.Line;
                    _pn.Color = tl.Color;
                    gr.DrawLine(_pn, X + 2, Y + startPoint.Height / 2, X + 18, Y + startPoint.Height / 2);
                }
                Y += startPoint.Height * 1.5F;
            }
            // The shared pen is reset to black and width 1, because Paint sets its colour but
            // never its width.
            _pn.Color = Color.Black;			
            _pn.Width = 1; //1 is thinner
            
            _br.Color = this.ForeColor;	
            foreach (TimeLine tl in this.TimeLines)
            {
                string f = tl.UnitConversion == null || tl.UnitConversion.UnitName == "?" ? tl.FormattedName : string.Format("{0} ({1})", tl.FormattedName, tl.UnitConversion.UnitName);
                
                gr.DrawString(f, _font, _br, X + 20, Y0);
                if (tl.LegendPosition.Left != X || tl.LegendPosition.Top != Y0 || psize.Width != tl.LegendPosition.Width)
                    tl.LegendPosition = new RectangleF(X, Y0, psize.Width, startPoint.Height * 1.2F);
                Y0 += startPoint.Height * 1.5F;
            }
        }
		
        /// <summary>
        /// While _fast is set, the cached size is returned. Otherwise width is 20 px for the marker
        /// plus the widest label, and height is 1.5 text heights per timeline. Conversions are
        /// refreshed first because labels include the unit.
        /// </summary>
        public SizeF LegendSize(Graphics gr)
        {
            if (this._fast && this._lastlegendsize != SizeF.Empty)
                return this._lastlegendsize;

            SizeF psize = new SizeF(0, 0);
            int tmpwidth=0;

            foreach (TimeLine tl in this.TimeLines)
            {
            	tl.CheckUnitConv(true);
                string f = tl.UnitConversion == null || tl.UnitConversion.UnitName == "?" ? tl.FormattedName : string.Format("{0} ({1})", tl.FormattedName, tl.UnitConversion.UnitName);
                SizeF s = gr.MeasureString(f, this._font);
                psize.Height += 1.5F * s.Height;
                tmpwidth = 20 + (int)s.Width;
                if (tmpwidth > psize.Width)
                    psize.Width = tmpwidth;
            }
            this._lastlegendsize = psize;
            return psize;
        }

		#region file I/O

        /// <summary>
        /// Writes the RCode text to the file.
        /// </summary>
        public void SaveToFile(string filename)
        {
            StreamWriter sw = new StreamWriter(filename);
            sw.Write(this.RCode());
            sw.Close();
        }

        /// <summary>
        /// Parses the format RCode writes. "#Display" sections are skipped until "#Data".
        /// "#TimeLine" starts a new series, and later keys belong to it; keys before the first
        /// series set chart settings. Points go through AddDataPoint, so extremes grow, but Locked
        /// drops them.
        /// </summary>
        public void LoadFromStream(StreamReader sr)
        {
            TimeLines.Clear();
            _biggest.X = 0; _biggest.Y = 0;
            bool isdisplay = false;
            TimeLine currtimeline = null;
            string st;
            string cacheLine="";
            bool cacheOn = false;
            double[] cacheX = null;
            double[] cacheY = null;
            while ((st = sr.ReadLine()) != null)
            {
                st = st.Trim();
                // RCode breaks long vectors across lines, so lines are joined without a separator
                // until one ends with ")".
                if (st.StartsWith("tl_x = ") || st.StartsWith("tl_y = ")) cacheOn = true;
                if (cacheOn)
                {
                    if (!st.EndsWith(")"))
                    {
                        cacheLine += st;
                        continue;
                    }
                    else
                    {
                        st = cacheLine + st;
                        cacheOn = false;
                        cacheLine = "";
                    }
                }

                if (st == "#Display") isdisplay = true;
                if (st == "#Data") isdisplay = false;
                if (st == "#TimeLine")
                {
                    currtimeline = new TimeLine();
                    TimeLines.Add(currtimeline);
                }

                if (!isdisplay && !st.StartsWith("#")) // data sekce
                {
                    if (currtimeline == null)//--------------pozicovani grafu
                    {
                        if (st.StartsWith("xAxle = "))
                            _xAxle = DConv.getDQuoteStr(st);
                        else if (st.StartsWith("yAxle = "))
                            _yAxle = DConv.getDQuoteStr(st);
                        else if (st.StartsWith("xMinMax = "))
                        {
                            // Substring(10) skips the "xMinMax = " prefix; values are narrowed to
                            // float before storing.
                            double[] tmp = DConv.DVecFromR(st.Substring(10));
                            _mins.X = (float)tmp[0]; _maxs.X = (float)tmp[1];
                        }
                        else if (st.StartsWith("yMinMax = "))
                        {
                            double[] tmp = DConv.DVecFromR(st.Substring(10));
                            _mins.Y = (float)tmp[0]; _maxs.Y = (float)tmp[1];
                        }
                        else if (st.StartsWith("autoScale = "))
                        {
                            // Only the exact text "autoScale = TRUE" enables it. The field is set
                            // directly, so no SetMax runs.
                            _autoscale = st == "autoScale = TRUE";
                        }
                    }
                    else // kazda timeline
                    {
                        if (st.StartsWith("tl_name = "))
                        {
                            currtimeline.Name = DConv.getDQuoteStr(st);
                        }
                        else if (st.StartsWith("tl_col = "))
                        {
                            // Substring(9) skips the "tl_col = " prefix.
                            currtimeline.Color = DConv.ColFromR(st.Substring(9));
                        }
                        else if (st.StartsWith("tl_lwd = "))
                        {
                            currtimeline.Line = (float)DConv.StrToDouble(st.Substring(9));
                        }
                        else if (st.StartsWith("tl_prad = "))
                        {
                            currtimeline.PRadius = (float)DConv.StrToDouble(st.Substring(10));
                        }
                        else if (st.StartsWith("tl_x = "))
                        {
                            cacheX = DConv.DVecFromR(st.Substring(7));
                        }
                        else if (st.StartsWith("tl_y = "))
                        {

                            // Points are created when tl_y arrives, pairing each value with the
                            // tl_x vector cached from the earlier line.
                            cacheY = DConv.DVecFromR(st.Substring(7));
                            for (int i = 0; i < cacheY.Length; i++)
                                this.AddDataPoint(currtimeline, new PointD(cacheX[i], cacheY[i]));
                            cacheX = null;
                            cacheY = null;
                        }
                    }
                }

            }
            // Forces the next Paint to rebuild the background.
            _fast = false;
            sr.Close();
        }
		
		/// <summary>
		/// Transforms timechart to readable R code.
		/// </summary>
		/// <returns></returns>
        public string RCode()
        {
            // Chart and series settings are emitted as R assignments under "#Data", and plot
            // commands under "#Display". LoadFromStream reads back only the "#Data" parts. The
            // upper bounds in xMinMax and yMinMax come from the tracked data maxima.
            StringBuilder sb = new StringBuilder();
            sb.Append("#TimeChart\n#Generated by Sumo\n#Modify at your own risk\n");
            sb.Append("#Data\n");
            sb.Append("xAxle = \"" + this._xAxle + "\"\n");
            sb.Append("yAxle = \"" + this._yAxle + "\"\n");
            sb.Append("xMinMax = c(" + DConv.DoubleToStr(_mins.X) + "," + DConv.DoubleToStr(_biggest.X) + ")\n");
            sb.Append("yMinMax = c(" + DConv.DoubleToStr(_mins.Y) + "," + DConv.DoubleToStr(_biggest.Y) + ")\n");
            sb.Append("autoScale = " + this._autoscale.ToString().ToUpperInvariant() + "\n");
            sb.Append("#Display\n");
            sb.Append("plot(xMinMax,yMinMax,type=\"n\",xlab=xAxle,ylab=yAxle)\n");
			
			string tl_x, tl_y,tl_type;
			
			string tl_params="";
            foreach (TimeLine tl in this.TimeLines)
            {
            	tl_params = "";
                sb.Append("#TimeLine\n#Data\n");
                sb.Append("tl_name = \"" + tl.Name + "\"\n");
                sb.Append("tl_col = " + DConv.ColToR(tl.Color) + "\n");
                
                // Plot type follows the style: point and line gives "o", point only "p", line only
                // "l", neither "n". pch=46 selects a dot marker, and points-only series use their
                // radius as line width.
                tl_type = "n";
                if (tl.PRadius > 0)
                {
                	tl_params += ",pch=46";//dot for marker
                    if (tl.Line > 0)
                    {
                    	tl_type = "o";
                        tl_params += ",lwd=tl_lwd";
                    }
                    else
                    {
                    	tl_type = "p";
                        tl_params += ",lwd=tl_prad"; 
                    }
                }
                else if (tl.Line > 0)
                {
                	tl_type = "l";
                    tl_params += ",lwd=tl_lwd";
                }
                	
                sb.Append("tl_lwd = " + DConv.DoubleToStr(tl.Line) + "\n");
                sb.Append("tl_prad = " + DConv.DoubleToStr(tl.PRadius) + "\n");
            	sb.Append("tl_type = \"" + tl_type + "\"\n");
            	
                tl_x = "";   
                tl_y = "";
                int i = 0;
            	// Values are joined with commas, with a newline after every 50 so the loader can
            	// rejoin them. Substring(1) drops the leading comma.
            	for (PointDListNode it=tl.Points.start;it!=null;it=it.next)
                {
               		tl_x += "," + DConv.DoubleToStr(it.value.X);
                    tl_y += "," + DConv.DoubleToStr(it.value.Y);
                    i++;
                    if (i % 50 == 0) { tl_x += "\n"; tl_y += "\n"; }
                }
                
                // An empty series is written as c().
                sb.Append("tl_x = c(" + (tl_x.Length > 0 ? tl_x.Substring(1) : "") + ")\n");
                sb.Append("tl_y = c(" + (tl_y.Length > 0 ? tl_y.Substring(1) : "") + ")\n");
                sb.Append("#Display\n");
                sb.Append("par(col=tl_col)\n");
                sb.Append("lines(tl_x,tl_y,type=\"" + tl_type + "\"" + tl_params +")\n");
            }
            return sb.ToString();
        }
		#endregion
		
		
        /// <summary>
        /// Returns TimeLine instance with specified name in collection, or null if it doesnt exist.
        /// </summary>
        /// <param name="name">Name of timeline to search.</param>
        /// <returns></returns>
        public TimeLine FindTimelineByName(string name)
        {
            // Returns the first timeline whose Name matches exactly, by ordinal string equality.
            foreach (TimeLine tw in TimeLines)
                if (tw.Name == name)
                    return tw;
            return null;

        }

    }
}
