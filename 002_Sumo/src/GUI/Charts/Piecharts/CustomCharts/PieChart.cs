/*
 * Holds the slices and appearance settings of a pie chart and draws it. Paint computes the pie's
 * rectangle and each drawn slice's start and sweep angles. GetPieDataFromPoint and Pointing
 * hit-test against those values, so they answer for the last painted state. Legend draws one row
 * per slice, visible or not, and records each row's rectangle in the slice's LegendPosition.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Charts.Piecharts.CustomCharts
{
    /// <summary>
    /// Pie of the visible slices with a positive value; each slice takes its share of the sum.
    /// </summary>
    internal class PieChart
    {
        /// <summary>
        /// One brush and one pen are shared by every chart and recoloured before each use.
        /// </summary>
        static SolidBrush _br = new SolidBrush(Color.White);
        static Pen _pn = new Pen(Color.Black);

        public List<PieData> Data = new List<PieData>();

        private float _width = 200;
        private float _height = 200;
        private Font _font = SystemFonts.DefaultFont;
        private Color _backColor = Color.White;
        private Color _foreColor = Color.Black;

        /// <summary>
        /// Pie of the last Paint, in the coordinates it was painted at; Pointing tests against it.
        /// </summary>
        private RectangleF _pie = RectangleF.Empty;
        /// <summary>
        /// Start and sweep in degrees for each slice drawn by the last Paint; only drawn slices
        /// appear.
        /// </summary>
        private Dictionary<PieData, float[]> _angles = new Dictionary<PieData, float[]>();

        public bool Fast { get; set; }
        public bool AutoScale { get; set; }

        public float Width
        {
            get { return _width; }
            // Zero or negative values are ignored and the previous size kept; Height does the
            // same.
            set { if (value > 0) _width = value; }
        }

        public float Height
        {
            get { return _height; }
            set { if (value > 0) _height = value; }
        }

        public Font Font
        {
            get { return _font; }
            set { _font = value; }
        }

        public Color ForeColor
        {
            get { return _foreColor; }
            set { _foreColor = value; }
        }

        public Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value; }
        }

        /// <summary>
        /// Copies the settings and the slices to an existing chart.
        /// </summary>
        public PieChart CloneTo(PieChart result)
        {
            result.Width = Width;
            result.Height = Height;
            result.Font = Font;
            result.ForeColor = ForeColor;
            result.BackColor = BackColor;
            result.AutoScale = AutoScale;
            result.Data.Clear();
            foreach (PieData pd in Data)
                result.Data.Add(pd.Clone(result));
            return result;
        }

        private static string ValueText(PieData pd)
        {
            // A missing conversion or the unit name "?" shows the native value without a unit.
            if (pd.UnitConversion == null || pd.UnitConversion.UnitName == "?")
                return SumoConverter.ToString(pd.Value);
            return SumoConverter.ToString(pd.UnitConversion.ConvertFromNative(pd.Value)) + " " + pd.UnitConversion.UnitName;
        }

        private static string LegendText(PieData pd)
        {
            if (pd.UnitConversion == null || pd.UnitConversion.UnitName == "?")
                return pd.DisplayName;
            return String.Format("{0} ({1})", pd.DisplayName, pd.UnitConversion.UnitName);
        }

        /// <summary>
        /// Draws the pie as a circle of the smaller of Width and Height, centred in the chart area.
        /// </summary>
        public void Paint(Graphics gr, float X0, float Y0)
        {
            float d = Math.Min(_width, _height);
            // With width 300 and height 200, d is 200 and the pie's square starts at X0+50, Y0.
            _pie = new RectangleF(X0 + (_width - d) / 2, Y0 + (_height - d) / 2, d, d);
            _angles.Clear();

            double sum = 0;
            foreach (PieData pd in Data)
                if (pd.Visible && pd.Value > 0)
                    sum += pd.Value;

            _pn.Color = _foreColor;
            _pn.Width = 1;
            // With no positive visible value only an outline is drawn and _angles stays empty, so
            // no point hits a slice.
            if (sum <= 0 || d <= 0)
            {
                gr.DrawEllipse(_pn, _pie);
                return;
            }

            // Slices go clockwise from 12 o'clock, in the order of Data.
            float start = -90;
            foreach (PieData pd in Data)
            {
                if (!pd.Visible || pd.Value <= 0)
                    continue;
                // Values 1 and 3 sum to 4 and give sweeps of 90 and 270 degrees.
                float sweep = (float)(pd.Value / sum * 360.0);
                _br.Color = pd.Color;
                gr.FillPie(_br, _pie.X, _pie.Y, _pie.Width, _pie.Height, start, sweep);
                gr.DrawPie(_pn, _pie.X, _pie.Y, _pie.Width, _pie.Height, start, sweep);
                // Recorded for hit-testing, keyed by the slice object.
                _angles[pd] = new float[] { start, sweep };
                start += sweep;
            }
        }

        public void Legend(Graphics gr, float X, float Y)
        {
            float yoff = 0;
            SizeF ls = LegendSize(gr);
            SizeF st = System.Windows.Forms.TextRenderer.MeasureText("F", _font);
            float step = st.Height;

            foreach (PieData pd in Data)
            {
                _br.Color = pd.Color;
                // The colour swatch is a square one text line high.
                gr.FillRectangle(_br, X, Y + yoff, step, step);
                _br.Color = _foreColor;
                gr.DrawString(LegendText(pd), _font, _br, X + 2 * step, Y + yoff);
                // The row's hit area spans the full legend width and 1.2 text lines.
                pd.LegendPosition = new RectangleF(X, Y + yoff, ls.Width, st.Height * 1.2f);
                // Rows sit 1.5 lines apart, the same spacing LegendSize counts per row.
                yoff += step * 1.5f;
            }
        }

        public SizeF LegendSize(Graphics gr)
        {
            SizeF result = new SizeF(0, 0);
            foreach (PieData pd in Data)
            {
                SizeF ss = gr.MeasureString(LegendText(pd), _font);
                result.Height += ss.Height * 1.5f;
                // Each row is as wide as its text plus two text heights for the swatch and the
                // gap.
                float wt = ss.Height * 2 + ss.Width;
                if (wt > result.Width)
                    result.Width = wt;
            }
            return result;
        }

        /// <summary>
        /// The slice under (x, y) in the last painted pie, or null.
        /// </summary>
        public PieData GetPieDataFromPoint(float x, float y)
        {
            // Nothing has been painted yet.
            if (_pie.Width <= 0)
                return null;
            float r = _pie.Width / 2;
            float dx = x - (_pie.X + r);
            float dy = y - (_pie.Y + r);
            // Points outside the circle hit no slice.
            if (dx * dx + dy * dy > r * r)
                return null;

            // Same angle convention as FillPie: degrees clockwise from 3 o'clock.
            double angle = Math.Atan2(dy, dx) * 180.0 / Math.PI;
            foreach (KeyValuePair<PieData, float[]> kvp in _angles)
            {
                double a = angle;
                while (a < kvp.Value[0]) a += 360;
                if (a < kvp.Value[0] + kvp.Value[1])
                    return kvp.Key;
            }
            return null;
        }

        public string Pointing(float x, float y)
        {
            PieData pd = GetPieDataFromPoint(x, y);
            if (pd == null)
                return "";
            // Gives "Name: value unit", or an empty string off the pie.
            return String.Format("{0}: {1}", pd.DisplayName, ValueText(pd));
        }
    }
}
