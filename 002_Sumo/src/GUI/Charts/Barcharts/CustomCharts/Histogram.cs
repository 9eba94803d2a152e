/*
 * Grouped bar chart model and renderer: columns are categories, rows are data series, and each row
 * holds one value per column. Paint lays out axes, labels and bars, stores each bar's rectangle on
 * its column and each column's horizontal span, and marks the chart as prepared. Pointing later
 * uses those stored rectangles to describe the bar under a point, while Legend and LegendSize draw
 * and measure the series list. RCode and SaveToFile write the data as an R barplot script, and
 * LoadFromStream reads the data section of such a script back through Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.GUI.Charts.Interfaces;

namespace Sumo.GUI.Charts.Barcharts.CustomCharts
{
    /// <summary>
    /// Represents a single column column of a histogram
    /// </summary>
    internal class HistoColumn
    {   //Store my hitting area...
        /// <summary>
        /// Horizontal span of the column's slot, relative to the origin passed to Paint; Paint sets
        /// it and Pointing tests it.
        /// </summary>
        public float startX;
        public float endX;
        public Sumo.Engine.VariableItem Reference;
        /// <summary>
        /// Gets or sets the name label of this column
        /// </summary>
        public string Name = "";
        /// <summary>
        /// Gets or sets the visibility of this column
        /// </summary>
        public bool Visible = true;
        /// <summary>
        /// Bar rectangle per row, filled by Paint for visible rows. Pointing looks rows up here
        /// directly, so every visible row must have been painted before Pointing is called.
        /// </summary>
        public Dictionary<HistoRow, RectangleF> Areas = new Dictionary<HistoRow, RectangleF>();
        public int ArrayIndex = -1;
    }

    /// <summary>
    /// Represents a single entry line of a histogram
    /// </summary>
    internal class HistoRow
    {
        public Sumo.Engine.VariableItem Reference;
        /// <summary>
        /// Set by Paint when the chart is not in fast mode; when present, values are converted from
        /// native units before they are scaled, drawn or shown.
        /// </summary>
        public UnitConverter.Conversion UnitConversion;
        public string MeasuredUnit;

        /// <summary>
        /// Prefers the referenced variable's formatted name and falls back to Name when the row has
        /// no reference.
        /// </summary>
        public string FormattedName
        {
            get
            {
                if (Reference != null)
                {
                    return Reference.FormattedName;
                }
                else
                {
                    return Name;
                }
            }
        }

        /// <summary>
        /// Gets or sets the used color of this entry line
        /// </summary>
        public Color Color = Color.Blue;
        /// <summary>
        /// Gets or sets the name of this histogram entry line (used when connected)
        /// </summary>
        public string Name = "";
        public string UnifiedName = "";
        /// <summary>
        /// Gets or sets the position where the legend entry is drawn
        /// </summary>
        public RectangleF LegendPosition = RectangleF.Empty;
        /// <summary>
        /// Gets or sets the visibility of this entry line
        /// </summary>
        public bool Visible = true;
        /// <summary>
        /// Gets or sets the data of this entry line. each line has several cells, as many as the histogram has columns
        /// </summary>
        public Dictionary<HistoColumn, double> Cells = new Dictionary<HistoColumn, double>();
    }

    internal class Histogram:IGraphChart
    {
        /// <summary>
        /// Size of the drawing area used by Paint, in the graphics units of the surface passed to
        /// it.
        /// </summary>
        private float _width = 200;
        private float _height = 200;
        /// <summary>
        /// Requested number of Y grid intervals; Paint lowers it for one paint when the spacing
        /// would be smaller than the text height.
        /// </summary>
        private int _splitCountY = 10;
        //Use Split2 as split count in Y direction, where x axes are, this is fix

        private Color _backColor = Color.White;
        private Color _foreColor = Color.Black;
        private string _yFormat = "0.00";
        
        private Font _font = SystemFonts.DefaultFont;
        private Pen _pn = new Pen(Color.Black);
        private string _yAxle="Y";
        /// <summary>
        /// Y range of the axes. SetMax raises the top and resets the bottom, and Paint replaces a
        /// top that is not above the bottom with a tiny range.
        /// </summary>
        private double _maxY = 0;
        private double _minY = 0;
        private bool _autoscale = false;

        /// <summary>
        /// Paint sets this to true when it finishes, and while it is true Paint skips refreshing
        /// the rows' unit conversions; setting Fast to false makes the next paint refresh them.
        /// </summary>
        private bool _fast = false; //permits faster drawing if allowed by supplier

        public float Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }
        public float Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
            }
        }
        public int SplitY
        {
            get
            {
                return _splitCountY;
            }
            set
            {
                _splitCountY = value;
            }
        }
        public double MaxY
        {
            get
            {
                return _maxY;
            }
            set
            {
                _maxY = value;
            }
        }
        public double MinY
        {
            get
            {
                return _minY;
            }
            set
            {
                _minY = value;
            }
        }
        public Color ForeColor
        {
            get
            {
                return _foreColor;
            }
            set
            {
                _foreColor = value;
            }
        }
        public Color BackColor
        {
            get
            {
                return _backColor;
            }
            set
            {
                _backColor = value;
            }
        }
        public Font Font
        {
            get
            {
                return _font;
            }
            set
            {
                _font = value;
            }
        }
        public string YAxle
        {
            get
            {
                return _yAxle;
            }
            set
            {
                _yAxle = value;
            }
        }
        public string YFormat
        {
            get{
                return _yFormat;
            }
            set{
                _yFormat = value;
            }
        }
        public bool AutoScale
        {
            get
            {
                return _autoscale;
            }
            set
            {
                _autoscale = value;
            }
        }
        public bool Fast
        {
            get
            {
                return _fast;
            }
            set
            {
                _fast = value;
            }
        }

        /// <summary>
        /// The Y position where the x axles are drawn, this has to be calculated every paint and so is a good value to store it for others
        /// </summary>
        public float XAxleY
        {
            get;
            set;
        }
        /// <summary>
        /// Gets the point description in the coordinates x,y
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public string Pointing(float x, float y)
        {
            // Scans visible columns for the one whose span contains x, then visible rows for the
            // bar whose stored rectangle strictly contains (x, y); the first match wins. Edges are
            // excluded, so a point on a border matches nothing, and no match returns an empty
            // string.
            foreach (HistoColumn c in Columns)
            {
                if (c.Visible)
                {
                    if (x > c.startX && x < c.endX)
                    {
                        //c is in
                        foreach (HistoRow r in Rows)
                        {
                            if (r.Visible)
                            {
                                if (c.Areas[r].Bottom > y)
                                {
                                    if (c.Areas[r].Top < y)
                                    {
                                        if (c.Areas[r].Left < x)
                                        {
                                            if (c.Areas[r].Right > x)
                                            {
                                                //r(c is in)
                                                string value;
                                                // A conversion whose unit name is "?" is treated
                                                // like no conversion: the raw stored value is shown
                                                // without a unit.
                                                if ((r.UnitConversion == null) || (r.UnitConversion.UnitName == "?"))
                                                {
                                                    value = SumoConverter.ToString(r.Cells[c]);
                                                }
                                                else
                                                {
                                                    value = SumoConverter.ToString(r.UnitConversion.ConvertFromNative(r.Cells[c])) + " " + r.UnitConversion.UnitName;
                                                }
                                                // The text is the column name, a space, the row's
                                                // formatted name, a colon and the value.
                                                return String.Format("{0} {1}: {2}", c.Name, r.FormattedName, value);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Returned directly by LegendSize in fast mode once it holds a non-empty size.
        /// </summary>
        private SizeF _lastlegendsize = SizeF.Empty;

        /// <summary>
        /// Draws the legend, the actual draw position is X,Y + an offset
        /// </summary>
        /// <param name="gr">Draw surface</param>
        /// <param name="X">X Offset of the legend</param>
        /// <param name="Y">Y Offset of the legend</param>
        public void Legend(System.Drawing.Graphics gr, float X, float Y)
        {
            // Draws one line per row, visible or not: a square swatch one text height wide in the
            // row's color, then the name, with the unit in parentheses when a real unit is known,
            // starting two text heights to the right. Lines are spaced 1.5 text heights apart.
            float yoff = 0;
            SizeF ls = LegendSize(gr);
            SizeF st = System.Windows.Forms.TextRenderer.MeasureText("F", _font);
            float step = st.Height;

            foreach (HistoRow r in Rows)
            {
                _br.Color = r.Color;
                gr.FillRectangle(_br, X, Y + yoff, step, step);
                _br.Color = _foreColor;
                string name;
                if ((r.UnitConversion == null)||(r.UnitConversion.UnitName == "?"))
                {
                    name = r.FormattedName;
                }
                else
                {
                    name = String.Format("{0} ({1})", r.FormattedName, r.UnitConversion.UnitName);
                }
                gr.DrawString(name, _font, _br, X + 2 * step, Y + yoff);
                // Each row keeps its legend box, which spans the full legend width and is 1.2 text
                // heights tall; it is replaced only when its position or width has changed.
                if ((r.LegendPosition.Left != X) || (r.LegendPosition.Top != Y + yoff) || (ls.Width != r.LegendPosition.Width))
                {
                    r.LegendPosition = new RectangleF(X, Y + yoff, ls.Width, st.Height * 1.2f);
                }
                yoff += step * 1.5f;
            }
        }
        public SizeF LegendSize(System.Drawing.Graphics gr)
        {
            // Height adds 1.5 line heights per row, and width is the widest name width plus two
            // line heights, truncated to an integer. For a row whose name measures 80 by 12, the
            // width is 104 and the height grows by 18.
            if (_fast && (_lastlegendsize != SizeF.Empty))
            {
                return _lastlegendsize;
            }
            SizeF result = new SizeF(0, 0);
            int wt = 0;
            foreach (HistoRow r in Rows)
            {
                string name;
                if ((r.UnitConversion == null) || (r.UnitConversion.UnitName == "?"))
                {
                    name = r.FormattedName;
                }
                else
                {
                    name = String.Format("{0} ({1})", r.FormattedName, r.UnitConversion.UnitName);
                }
                SizeF ss = gr.MeasureString(name, _font);
                result.Height += ss.Height * 1.5f;
                wt = (int)(ss.Height * 2 + ss.Width);
                if (wt > result.Width)
                {
                    result.Width = wt;
                }
            }
            return result;
        }

        public void SetMax()
        {
            // Scans every visible cell, after unit conversion, for the largest and smallest value;
            // both start at 0, so the scanned range includes zero. The top only grows, because
            // _maxY is replaced only when the data exceed it. The bottom is reset to 0 and lowered
            // only for negative data. Both new limits come from DConv's rounding helpers called
            // with 1.2.
            double maxvalue = 0;
            double minvalue = 0;
            double value = 0;
            foreach (HistoColumn c in Columns)
            {
                value=0;
                foreach (HistoRow r in Rows)
                {
                    if (r.Visible)
                    {
                        value = (r.UnitConversion == null) ? r.Cells[c] : r.UnitConversion.ConvertFromNative(r.Cells[c]);
                        if (value > maxvalue)
                        {
                            maxvalue = value;
                        }
                        if (value < minvalue)
                        {
                            minvalue = value;
                        }
                    }
                }
            }
            _minY = 0;
            if (maxvalue > _maxY)
            {
                _maxY = (DConv.FirstBiggerRound(maxvalue, 1.2f));
            }
            if (minvalue < _minY)
            {
                _minY = (DConv.FirstSmallerRound(minvalue, 1.2f));
            }
        }

        public void Paint(Graphics gr, float X0, float Y0)
        {
            //Prepare fast chart
            if (!_fast)
            {
                foreach (HistoRow r in Rows)
                {
                    if ((r.Reference != null) && (r.Reference.ReferredVariable != null))
                    {
                        // The source unit comes from the referenced variable when there is one,
                        // otherwise from the row's measured unit; both branches ask the master
                        // converter for a conversion to the same target string.
                        r.UnitConversion = UnitConverter.MasterInstance.GetConversion(r.Reference.ReferredVariable.Unit, "!!SystemDefault!!");
                    }
                    else
                    {
                        r.UnitConversion = UnitConverter.MasterInstance.GetConversion(r.MeasuredUnit, "!!SystemDefault!!");
                    }
                }
            }

            if (_autoscale) { SetMax(); }
            gr.TranslateTransform(X0, Y0);

            //Calc some constants
            int dy = Columns.Count;
            // Bars per column: this starts at the row count, with 0 raised to 1 for an empty
            // chart, and hidden rows are subtracted before the bar widths are computed.
            int dx = Rows.Count;
            if (dx == 0)
            {
                dx = 1;
            }
            //Calc max coordinates
            double YH = MaxY;  //Highest Y
            double YL = MinY;

            //To prevent infinite loops...
            if (YH <= YL)
            {
                // An empty or inverted range is replaced by a tiny positive span, so the later
                // divisions by YH - YL stay finite.
                YL = 0.0D;
                YH = 1e-50D;
            }

            //Calc translation points
            SizeF ss = gr.MeasureString(YH.ToString(_yFormat), _font);
            // Margins come from the size of the top value's label: TL.X leaves room for the Y
            // labels, and TL.Y, 1.5 text heights, also serves as the right and bottom margin.
            PointF TL = new PointF(ss.Width, ss.Height * 1.5f);       //Top left corner
            PointF BR = new PointF(_width - TL.Y, _height - TL.Y); //Bottom right corner
            // _ldp maps data to screen including X0,Y0, while drawing here uses the translated
            // origin, so Y0 is taken off the Y values it returns before drawing.
            _ldp.Init(X0+TL.X, Y0+2*TL.Y, BR.X-TL.X, BR.Y-2*TL.Y, 0, YL, Columns.Count, YH);
            //Calc Y value of Zero X axis
            float XY = _height - TL.Y;
            // Neg selects the layout for a range that spans zero: the X axis moves to the screen Y
            // of value 0, grid labels are aligned on zero, and bars grow up or down from that
            // axis. Otherwise the axis stays at the bottom margin.
            bool Neg = false;
            //Yes we have minus values
            if ((YL < 0) && (YH >= 0))
            {
                //I will not test if really, lets go...
                PointF zero = _ldp.RealWorldCoord(0, 0);
                XY = zero.Y - Y0;
                Neg = true;
            }

            double SY = _splitCountY; //SplitY

            //Now calc stuff
            //Set background
            _br.Color = _backColor;
            gr.FillRectangle(_br, 0, 0, _width, _height);
            //BackColor Done

            //Set frame
            _pn.Color = _foreColor;
            XAxleY = XY;
            gr.DrawLine(_pn, TL.X, _height - TL.Y / 2, TL.X, TL.Y);
            gr.DrawLine(_pn, TL.X, XY, _width - ss.Width, XY);
            _pn.EndCap = System.Drawing.Drawing2D.LineCap.NoAnchor;

            //Ylabel
            _br.Color = _foreColor;
            ss = gr.MeasureString(_yAxle, _font);
            float dsz = ss.Height;
            gr.DrawString(_yAxle, _font, _br, TL.X, 0);

            //Check SY
            double stp = ((BR.Y - TL.Y * 2) / SY);
            // stp is the pixel spacing of the grid lines. When it is below one text height, SY is
            // cut to the largest divisor of itself that fits. For example, with 60 pixels of room,
            // text height 12 and SY 10, step2 starts at 4 and drops to 2, giving a spacing of 30.
            // If not even one interval fits, Paint returns after drawing the frame and the Y
            // label, with no grid or bars.
            if (stp < dsz)
            {
                int step2 = (int)((BR.Y - TL.Y * 2) / dsz) - 1;
                if (step2 >= 1)
                {
                    while (SY % step2 != 0) { step2--; }
                    SY = step2;
                    stp = ((BR.Y - TL.Y * 2) / SY);
                }
                else
                {
                    SY = 1;
                    return;
                }
            }

            // Value step per grid line; a range of -5 to 15 with SY 4 gives 5.
            double dy2 = (YH - YL) / SY;
            //Draw lines and numbers of the Y axle
            //If we are in zero the numbers has to be right, so...
            if (Neg)
            {
                // Grid values start at a multiple of the step, because the int cast truncates
                // toward zero, so one line falls exactly on 0. With YL -7, YH 15 and step 5, lines
                // are drawn at -5, 0, 5, 10 and 15.
                double yp = dy2 * (int)(YL / dy2);
                while (yp <= YH)
                {
                    float yp2 = _ldp.RealWorldCoord(0,(float)yp).Y - Y0;
                    gr.DrawLine(_pn, TL.X - TL.Y * 0.25f, yp2, BR.X, yp2);
                    string ystr = yp.ToString(_yFormat);
                    ss = gr.MeasureString(ystr, _font);
                    gr.DrawString(ystr, _font, _br, TL.X - ss.Width, yp2 - ss.Height / 2);
                    yp += dy2;
                }
            }
            else
            {
                // Without Neg, SY+1 lines are drawn upward from the bottom edge BR.Y, labelled 0,
                // dy2, 2*dy2 and so on.
                for (int t = 0; t <= SY; t++)
                {
                    gr.DrawLine(_pn, TL.X - TL.Y * 0.25f, (float)(BR.Y - stp * t), BR.X, (float)(BR.Y - stp * t));
                    string ystr = (dy2 * t).ToString(_yFormat);
                    ss = gr.MeasureString(ystr, _font);
                    gr.DrawString(ystr, _font, _br, TL.X - ss.Width, (float)(BR.Y - stp * t - ss.Height / 2));
                }
            }

            //Count visible rows
            foreach (HistoRow r in Rows)
            {
                // Only visible rows count toward the bars per column, which sets each bar's share
                // of the slot.
                if (!r.Visible)
                {
                    dx--;
                }
            }

            //Calc the drawing coordinates
            stp = (BR.X - TL.X) / Columns.Count;
            // Each column gets an equal slot stp of the plot width, and dy2 now becomes pixels per
            // value unit, which turns converted cell values into bar heights.
            dy2 = (BR.Y - 2 * TL.Y) / (YH - YL);
            int dst = 0;
            foreach (HistoColumn c in Columns)
            {
                //DrawCaption(th) Labels (X)
                string capt = DConv.LimitLength(gr, _font, c.Name, (float)stp, "…");
                ss = gr.MeasureString(capt, _font);
                _br.Color = _foreColor;
                // The slot's span is stored for Pointing. The caption is shortened by
                // DConv.LimitLength to the slot width with an ellipsis and centred under the slot
                // at the bottom edge.
                c.startX = (float)(TL.X + dst * stp);
                c.endX = (float)(TL.X + dst * stp + stp);
                gr.DrawString(capt, _font, _br, (float)(TL.X + dst * stp + stp / 2 - ss.Width / 2), _height - ss.Height);
                // A tick at the right edge of each slot marks the column boundary on the bottom
                // axis, and on the zero axis as well when Neg is set.
                gr.DrawLine(_pn, c.endX, BR.Y - TL.Y / 2, (float)(TL.X + dst * stp + stp), BR.Y + TL.Y / 2);
                if (Neg)
                {
                    gr.DrawLine(_pn, (float)(TL.X + dst * stp + stp), XY - TL.Y / 2, (float)(TL.X + dst * stp + stp), XY + TL.Y / 2);
                }
                //Now draw the bars with negative tolerance
                float wst = (float)(stp*0.9f) / dx;
                // Bars share 90% of the slot, but each is at most half the slot wide, and dsf
                // centres the group. With stp 100 and 3 visible rows, wst is 30 and the group
                // starts 5 in; with one row, wst is capped at 50 and starts 25 in.
                if (wst > stp*0.5)
                {
                    wst = (float)stp * 0.5f;
                }
                float dsf = (float)((stp - wst * dx) / 2);
                foreach (HistoRow r in Rows)
                {
                    if (r.Visible)
                    {
                        // Height in pixels is the converted value times dy2, so a negative value
                        // gives a negative height.
                        float differ = (float)((r.UnitConversion == null ? r.Cells[c] : r.UnitConversion.ConvertFromNative(r.Cells[c])) * dy2);
                        _br.Color = r.Color;
                        // With Neg, a negative value's bar starts at the zero axis and extends
                        // down by -differ, while a positive bar ends at the axis; without Neg,
                        // bars stand on the bottom margin line.
                        if (Neg)
                        {   //Get drawing ideas
                            if (differ < 0)
                            {
                                c.Areas[r] = new RectangleF((float)(TL.X + dst * stp + dsf), XY, wst, -differ);
                            }
                            else
                            {
                                c.Areas[r] = new RectangleF((float)(TL.X + dst * stp + dsf), XY - differ, wst, differ);
                            }
                        }
                        else
                        {
                            c.Areas[r] = new RectangleF((float)(TL.X + dst * stp + dsf), _height - TL.Y - differ, wst, differ);
                        }
                        gr.FillRectangle(_br, c.Areas[r]);
                        // Only visible rows advance the position, so hidden rows leave no gap.
                        dsf += wst;
                    }
                }

                dst++;
            }
            gr.TranslateTransform(-X0, -Y0);
            // Marks the conversions as prepared; later paints skip refreshing them until Fast is
            // set false again.
            _fast = true;
        }

        /// <summary>
        /// Inits the chart, and allocates data structures and connects value entries
        /// </summary>
        /// <param name="columns">The column names of this histogram</param>
        /// <param name="rows">The line names of the histogram</param>
        public void Init(int columns, int rows)
        {
            // Discards the existing columns and rows, then builds empty ones, giving each row a
            // zero cell for every column so that Cells lookups by any of these columns succeed.
            Columns.Clear();
            Rows.Clear();
            for (int i = 0; i < columns; i++)
            {
                Columns.Add(new HistoColumn());
            }
            for (int j = 0; j < rows; j++)
            {
                HistoRow r = new HistoRow();
                foreach (HistoColumn c in Columns)
                {
                    r.Cells[c] = 0;
                }
                Rows.Add(r);
            }
        }

        /// <summary>
        /// Static, so every Histogram shares one brush, which is recolored before each fill or text
        /// draw.
        /// </summary>
        private static SolidBrush _br = new SolidBrush(Color.Black);

        /// <summary>
        /// Commands rewrite these lists directly. Every row needs a cell for every column before
        /// SetMax, Paint or Pointing run, because those methods index Cells without checking.
        /// </summary>
        public List<HistoColumn> Columns = new List<HistoColumn>();
        public List<HistoRow> Rows = new List<HistoRow>();

        /// <summary>
        /// Maps data values to screen points; Paint initialises it on each call before using it for
        /// the zero line and the grid.
        /// </summary>
        private LastDrawedPointing _ldp = new LastDrawedPointing();

        /// <summary>
        /// Gets the R code needed to replicate this Histogram
        /// </summary>
        /// <returns></returns>
        public string RCode()
        {
            // Builds the lists in row order for colors and names, and builds mx column by column:
            // all rows of the first column, then all rows of the next. This matches R's matrix
            // with ncol=columns and byrow=FALSE, so for 2 rows and 2 columns mx is row0col0,
            // row1col0, row0col1, row1col1.
            string useit = "";
            string colors = "";
            string mx = "";
            string rnames = "";
            foreach (HistoColumn c in Columns)
            {
                useit += ",\"" + c.Name+"\"";
                foreach (HistoRow r in Rows)
                {
                    mx += "," + DConv.DoubleToStr(r.Cells[c]);
                }
            }
            foreach (HistoRow r in Rows)
            {
                colors += "," + DConv.ColToR(r.Color);
                rnames += ",\"" + r.Name + "\"";
            }
            // Each list is built with a leading comma, which Substring(1) removes.
            return "#Histogram\n" +
            "#Generated by Sumo\n" +
            "#Modify at your own risk\n" +
            "#Data\n" +
            "colors = c(" + colors.Substring(1) + ")\n" +
            "mx = c("+mx.Substring(1)+")\n"+
            "columns = "+Columns.Count.ToString()+"\n"+
            "rows = "+Rows.Count.ToString()+"\n"+
            "names = c("+useit.Substring(1)+")\n"+
            "rnames = c("+rnames.Substring(1)+")\n"+
            "#Display\n"+
            "hist <- matrix(mx, ncol=columns,byrow=FALSE)\n"+
            "colnames(hist)=names\n"+
            "barplot(hist,col=colors)\n";
        }

        /// <summary>
        /// Opens a stream to save the histogram as an R barplot command
        /// </summary>
        /// <param name="filename">The filename</param>
        public void SaveToFile(string filename)
        {
            // Writes RCode's script to the named file and replaces any existing content.
            System.IO.StreamWriter sw = new System.IO.StreamWriter(filename);
            sw.Write(RCode());
            sw.Close();
        }

        /// <summary>
        /// Loads a Histogram from the stream, that contains the data part of an R Histogram command
        /// </summary>
        /// <param name="sr">The stream to load from</param>
        public void LoadFromStream(System.IO.StreamReader sr)
        {
            // Reads lines until the end of the stream. It skips everything from a "#Display" line
            // up to the next "#Data" line, and also skips any line that starts with #. Each other
            // line may fill values, names, row names, counts or colors, and then the chart is
            // rebuilt with Init from everything read so far. Filling works when lines arrive in
            // the order RCode writes them, because the colors, values and counts come before the
            // names that use them.
            bool bDisplay = false;
            string line;
            double[] values=null;
            int columns=0;
            int rows=0;
            List<string> colnames = new List<string>();
            List<string> rownames = new List<string>();
            Color[] colors = null;

            while ((line = sr.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "#Display") { bDisplay = true; }
                if (line == "#Data") { bDisplay = false; }
                if (!bDisplay)
                {
                    if (!line.StartsWith("#"))
                    {
                        if (line.StartsWith("mx = "))
                        {   //Values
                            values = DConv.DVecFromR(line.Substring(5));
                        }
                        else if (line.StartsWith("names = c("))
                        {
                            // Only the quoted parts of the rest of the line are read, so for both
                            // name lines the cut point only has to fall before the first quote.
                            getNames(colnames, line.Substring(10));
                        }
                        else if (line.StartsWith("rnames = c("))
                        {
                            getNames(rownames, line.Substring(10));
                        }
                        else if (line.StartsWith("columns = "))
                        {
                            columns = Convert.ToInt32(line.Substring(10));
                        }
                        else if (line.StartsWith("rows = "))
                        {
                            rows = Convert.ToInt32(line.Substring(7));
                        }
                        else if (line.StartsWith("colors = c(rgb"))
                        {
                            // Strips the leading "colors = c(rgb" and the closing parenthesis,
                            // then splits at each ",rgb"; each piece gets "rgb" put back before
                            // DConv.ColFromR parses it.
                            string[] cs = line.Substring(14, line.Length - 15).Replace(",rgb", "|").Split('|');
                            colors = new Color[cs.Length];
                            for (int i = 0; i < colors.Length; i++)
                            {
                                colors[i] = DConv.ColFromR("rgb"+cs[i]);
                            }
                        }

                        Init(columns, rows);
                        int i1 = 0;
                        foreach(string s in rownames) {
                            Rows[i1].Color = colors[i1];
                            Rows[i1].Name = s;
                            i1++;
                        }

                        int i2 = 0;
                        foreach (string s in colnames)
                        {
                            Columns[i2].Name = s;
                            for (int i = 0; i < rows; i++)
                            {
                                // Values are read column by column, matching RCode: row i of
                                // column i2 is values[i2*rows + i], so with 2 rows, row 0 of
                                // column 1 is values[2].
                                Rows[i].Cells[Columns[i2]] = values[i2*rows+i];
                            }
                            i2++;
                        }
                    }
                }
            }
        }

        private static void getNames(List<string> er, string line)
        {
            // Replaces the list contents with every double-quoted substring in order, so the input
            // ,"A","B") gives A and B; a final quote without a partner is ignored.
            int p1, p2;   //Current position in my file
            int pp2 = 0;
            er.Clear();
            p1 = line.IndexOf('"', pp2);
            while (p1 >= 0)
            {    //We have a string
                p2 = line.IndexOf('"', p1 + 1);
                if (p2 < 0) { break; }
                er.Add(line.Substring(p1 + 1, p2 - p1 - 1));
                pp2 = p2 + 1;
                p1 = line.IndexOf('"', pp2);
            }
        }
    }
}
