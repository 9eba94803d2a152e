/*
 * One curve of a time chart. Its data comes either from its own PointDList or, when Host is set,
 * from an IRunHost queried by run name and X/Y column names. The min/max methods report extents in
 * display units, converting through a unit conversion when one is present. Paint chooses the host
 * path or the list path. Both map data to pixels as X0 + sX*(x - tx) and Y0 - sY*(y - ty), skip
 * points whose pixel is already marked in a per-call bitmap, and draw markers and connecting lines
 * with shared static drawing objects. Fast painting resumes from Host_Last or Points.tagfast
 * instead of starting from the beginning.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Sumo.Engine;
using Sumo.GUI.Charts.Interfaces;
using Sumo.Logic.Projects;
using Sumo.Support.Conversion;
using Sumo.Support.Logging;
using System.Data;

namespace Sumo.GUI.Charts.Timecharts.CustomCharts
{
    /// <summary>
    /// An individual curve for the TimeChart. Stored as a list of point vectors.
    /// </summary>
    internal class TimeLine
    {
        /// <summary>
        /// Pen width of the connecting lines; 0 draws no lines. PRadius works the same way for
        /// point markers.
        /// </summary>
        public float Line;
        public float PRadius = 1;
        public PointDList Points = new PointDList();
        public Color Color = Color.Red;
        public PointStyle PointStyle = PointStyle.Square;

        public string CurrentUnit { get; set; }

        public string Name { get; set; }
        public string FormattedName { get; set; }

        /// <summary>
        /// When Host is set, the min/max and paint methods read from the host and ignore Points.
        /// </summary>
        public IRunHost Host;
        /// <summary>
        /// X value of the last drawn host row. A fast paint queries only rows whose X is at or
        /// above this value.
        /// </summary>
        public double Host_Last;
        public string Host_Run = "";
        public string Host_X 
        { 
            get 
            { 
                return _hostXY[0]; 
            }
            set
            {
                _hostXY[0] = value;
            }
        }
        public string Host_Y
        {
            get
            {
                return _hostXY[1];
            }
            set
            {
                _hostXY[1] = value;
            }
        }
        public string[] HostXY
        {
            get
            {
                return _hostXY;
            }
        }
        /// <summary>
        /// Column names passed to the host: index 0 is X and index 1 is Y. The constructor sets X
        /// to "t".
        /// </summary>
        string[] _hostXY = new string[2];

        private string _name = "";

        /// <summary>
        /// Number of points the last paint skipped because their pixel was already taken.
        /// </summary>
        public int skipped;

        public TimeChart Parent { get; set; }
        public bool HighLighted { get; set; }
        public bool DrawHL { get; set; }

        public RectangleF LegendPosition { get; set; }
        public bool Visible { get; set; }


        public int ArrayIndex { get; set; }
        public VariableItem Reference { get; set; }
        public UnitConverter.Conversion UnitConversion { get; set; }
        public string MeasuredNativeUnit { get; set; }

        /// <summary>
        /// Host, Reference and UnitConversion are shared with the original, not duplicated.
        /// HighLighted, DrawHL, LegendPosition and tagfast are not copied, so the clone's first
        /// fast paint walks its points from the start. Points are copied node by node, stopping at
        /// Count.
        /// </summary>
        public TimeLine Clone(TimeChart newparent)
        {
            TimeLine tl = new TimeLine();

            //name

            tl._name = _name;
            tl.Name = Name;
            tl.CurrentUnit = CurrentUnit;
            tl.Line = Line;
            tl.PRadius = PRadius;
            tl.FormattedName = FormattedName;
            tl.Color = Color;
            tl.PointStyle = PointStyle;
            tl.Host = Host;
            tl.Host_Last = Host_Last;
            tl.Host_Run = Host_Run;
            tl.Host_X = Host_X;
            tl.Host_Y = Host_Y;
            tl.skipped = skipped;
            tl.Parent = newparent;
            tl.Visible = Visible;
            tl.ArrayIndex = ArrayIndex;
            tl.Reference = Reference;
            tl.MeasuredNativeUnit = MeasuredNativeUnit;
            tl.UnitConversion = UnitConversion;

            int i = 0;
            int N = Points.Count;
            PointDListNode node = Points.start;
            while (node != null && i < N)
            {
                tl.Points.Add(node.value);
                node = node.next;
                i++;
            }

            return tl;
        }

        /// <summary>
        /// Copies only appearance and visibility; data, host and unit settings stay as they are.
        /// </summary>
        public void ApplyStyle(TimeLine tl)
        {
            Line = tl.Line;
            PRadius = tl.PRadius;
            Color = tl.Color;
            PointStyle = tl.PointStyle;
            Visible = tl.Visible;
        }

        /// <summary>
        /// Shared by all lines. Each paint first sets their colour and width to those of the line
        /// being drawn.
        /// </summary>
        static Pen _pn = new Pen(Color.Black);
        static SolidBrush _br = new SolidBrush(Color.Black);
        static PointF[] _diamond = new PointF[4];

        private string[] _delimit = { "__" };

        public static void DrawPoint(Graphics gr, Brush br, float x, float y, float r, PointStyle style)
        {
            // A radius of 2 or less is always drawn as a square, whatever style is requested.
            if (r <= 2)
                style = PointStyle.Square;

            switch (style)
            {
                case PointStyle.Circle:
                    gr.FillEllipse(br, x - r, y - r, 2 * r, 2 * r);
                    break;
                case PointStyle.Diamond:
                    _diamond[0].X = x - r;
                    _diamond[0].Y = y;
                    _diamond[1].X = x;
                    _diamond[1].Y = y + r;
                    _diamond[2].X = x + r;
                    _diamond[2].Y = y;
                    _diamond[3].X = x;
                    _diamond[3].Y = y - r;
                    gr.FillPolygon(br, _diamond);
                    break;
                case PointStyle.Square:
                    gr.FillRectangle(br, x - r, y - r, 2 * r, 2 * r);
                    break;
            }
        }

        /// <summary>
        /// Masks for bits 0 to 7 of a byte.
        /// </summary>
        private static byte[] pw2 = { 1, 2, 4, 8, 16, 32, 64, 128 };

        /// <summary>
        /// The matrix is a row-major bitmap with one bit per pixel. With addr = X + Y*width, the
        /// pixel is bit addr%8 of byte addr/8: at width 100, pixel (5, 2) gives addr 205, which is
        /// byte 25, bit 5. An X outside the width returns false. An off-bitmap Y also returns
        /// false, either through the byte range check or through the caught exception when a
        /// negative address gives a negative bit index.
        /// </summary>
        public static bool IS(int X, int Y, int width, byte[] matrix)
        {
            try
            {
                if (X < 0 || X >= width) return false;
                int addr = X + Y * width;
                int id = addr / 8;
                int mixer = addr % 8;
                if (id < 0 || id >= matrix.Length) return false;
                return (matrix[id] & pw2[mixer]) != 0;
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Marks a pixel using the same addressing as IS; a pixel off the bitmap is ignored.
        /// </summary>
        public static void SET(int X, int Y, int width, byte[] matrix)
        {
            try
            {
                if (X < 0 || X >= width) return;
                int addr = X + Y * width;
                int id = addr / 8;
                int mixer = addr % 8;
                if (id < 0 || id >= matrix.Length) return;
                matrix[id] |= pw2[mixer];
            }
            catch (Exception) { }
        }

        public TimeLine()
        {
            _hostXY[0] = "t";

            Visible = true;
        }

        /// <summary>
        /// Both native extremes are converted and the larger is kept, so the result is correct even
        /// if the conversion reverses the order. For an empty list the converted minimum is
        /// infinite, so the converted maximum is returned.
        /// </summary>
        public double MaxY()
        {
            if (UnitConversion == null) return MaxY_nativeUnit();
            double m = UnitConversion.ConvertFromNative(MinY_nativeUnit());
            double M = UnitConversion.ConvertFromNative(MaxY_nativeUnit());
            if (Double.IsInfinity(m)) return M;
            return m > M ? m : M;
        }

        public double MaxY_nativeUnit()
        {
            if (Host == null)
                return Points.YMax;
            else
                return Host.MaxValue(Host_Run, Host_Y, "");
        }

        /// <summary>
        /// Mirror of MaxY: takes the smaller of the converted extremes and falls back to the
        /// converted minimum when the converted maximum is infinite.
        /// </summary>
        public double MinY()
        {
            if (UnitConversion == null) return MinY_nativeUnit();
            double m = UnitConversion.ConvertFromNative(MinY_nativeUnit());
            double M = UnitConversion.ConvertFromNative(MaxY_nativeUnit());
            if (Double.IsInfinity(M)) return m;
            return m < M ? m : M;
        }

        public double MinY_nativeUnit()
        {
            if (Host == null)
                return Points.YMin;
            else
                return Host.MinValue(Host_Run, Host_Y, "");
        }

        /// <summary>
        /// The X conversion is supplied by the caller, whereas the Y extents use this line's own
        /// UnitConversion.
        /// </summary>
        public double MaxX(UnitConverter.Conversion xaxleconversion)
        {
            if (xaxleconversion == null)
                return MaxX_nativeUnit();

            double m = xaxleconversion.ConvertFromNative(MinX_nativeUnit());
            double M = xaxleconversion.ConvertFromNative(MaxX_nativeUnit());
            if (Double.IsInfinity(m)) return M;
            return m > M ? m : M;
        }

        public double MaxX_nativeUnit()
        {
            if (Host == null)
                return Points.XMax;
            else
                return Host.MaxValue(Host_Run, Host_X, "");
        }

        public double MinX(UnitConverter.Conversion xaxleconversion)
        {
            if (xaxleconversion == null)
                return MinX_nativeUnit();

            double m = xaxleconversion.ConvertFromNative(MinX_nativeUnit());
            double M = xaxleconversion.ConvertFromNative(MaxX_nativeUnit());
            if (Double.IsInfinity(M)) return m;
            return m < M ? m : M;
        }
        public double MinX_nativeUnit()
        {
            if (Host == null)
                return Points.XMin;
            else
                return Host.MinValue(Host_Run, Host_X, "");
        }

        #region Paint

        /// <summary>
        /// Only the list path uses the X-axis conversion.
        /// </summary>
        public void Paint(Graphics gr, float X0, float Y0, double sX, double sY, double tx, double ty, bool fast, int width, int height, UnitConverter.Conversion axleconversion)
        {
            if (Host == null)
                PaintNoHost(gr, X0, Y0, sX, sY, tx, ty, fast, width, height, axleconversion);
            else
                PaintHost(gr, X0, Y0, sX, sY, tx, ty, fast, width, height);
        }

        void PaintHost(Graphics gr, float X0, float Y0, double sX, double sY, double tx, double ty, bool fast, int width, int height)
        {
            // One bit per pixel; integer division plus one byte covers every bit. For example,
            // 100×50 pixels is 5000 bits, which needs 626 bytes.
            Byte[] matrix = new Byte[width * height / 8 + 1];
            skipped = 0;
            PointF p = new PointF(0, 0);
            PointF pold = new PointF(0, 0);
            bool isfirst = true;
            _br.Color = this.Color;
            _pn.Color = this.Color;
            _pn.Width = DrawHL ? 2 * this.Line : this.Line;

            // A full repaint restarts the query at X >= 0.
            if (!fast)
                Host_Last = 0;

            // The filter compares the X column with Host_Last, for example "t >= 12.5".
            DataTable vals = Host.AllValues(Host_Run, _hostXY, Host_X + " >= " + DConv.DoubleToStr(Host_Last));
            if (vals == null || vals.Rows.Count == 0)
            {
                return;
            }
            foreach (DataRow dr in vals.Rows)
            {
                // Column 0 is X and column 1 is Y, following the order of _hostXY. Both values
                // must be doubles for the casts to succeed.
                PointD pd = new PointD((double)dr.ItemArray[0], (double)dr.ItemArray[1]);
                // On the host path only Y is converted.
                if (this.UnitConversion != null)
                    pd.Y = this.UnitConversion.ConvertFromNative(pd.Y);
                p.X = (float)(X0 + sX * (pd.X - tx));
                p.Y = (float)(Y0 - sY * (pd.Y - ty));

                // A drawn pixel and its four direct neighbours are marked, so a later point that
                // rounds onto any of them is skipped. A skipped point leaves pold unchanged, so
                // the next line segment starts at the last drawn point.
                int ix = (int)Math.Round(p.X);
                int iy = (int)Math.Round(p.Y);
                if (IS(ix, iy, width, matrix))
                {
                    skipped++;
                    continue;
                }
                SET(ix, iy, width, matrix);
                SET(ix - 1, iy, width, matrix);
                SET(ix + 1, iy, width, matrix);
                SET(ix, iy - 1, width, matrix);
                SET(ix, iy + 1, width, matrix);

                if (this.PRadius > 0)

                    DrawPoint(gr, _br, p.X, p.Y, (DrawHL ? 2 * this.PRadius : this.PRadius), PointStyle);

                if (!isfirst && this.Line > 0)
                    gr.DrawLine(_pn, pold, p);

                isfirst = false;

                pold.X = p.X;
                pold.Y = p.Y;

                // Only drawn rows move Host_Last forward.
                Host_Last = (double)dr.ItemArray[0];
            }
        }

        /// <summary>
        /// Recomputes the conversion from the variable's unit to the system default, or from
        /// MeasuredNativeUnit when there is no variable. This happens only when forced or when
        /// tagfast is null.
        /// </summary>
        public void CheckUnitConv(bool force)
        {
            if (Points.tagfast == null || force)
            {

                if (Reference == null || Reference.ReferredVariable == null)
                    UnitConversion = UnitConverter.MasterInstance.GetConversion(MeasuredNativeUnit, "!!SystemDefault!!");
                else
                    UnitConversion = UnitConverter.MasterInstance.GetConversion(Reference.ReferredVariable.Unit, "!!SystemDefault!!");
            }
        }

        void PaintNoHost(Graphics gr, float X0, float Y0, double sX, double sY, double tx, double ty, bool fast, int width, int height, UnitConverter.Conversion xaxleconversion)
        {
            Byte[] matrix = new Byte[width * height / 8 + 1];
            skipped = 0;

            PointF p = new PointF(0, 0);
            PointF pold = new PointF(0, 0);
            bool isfirst = true;
            _br.Color = this.Color;
            _pn.Color = this.Color;
            _pn.Width = DrawHL ? 2 * this.Line : this.Line;

            int i = 0;
            int N = Points.Count;
            // A fast paint resumes at the last node the previous paint drew, and that node is
            // processed again. The walk stops at the end of the list or after N nodes, where N is
            // the count read on entry.
            if (Points.tagfast == null || !fast)
                Points.tagfast = Points.start;
            PointDListNode node = Points.tagfast;
            while (node != null && i < N)
            {
                // pd is a struct copy, so converting it leaves the stored point unchanged.
                PointD pd = node.value;
                if (this.UnitConversion != null)
                    pd.Y = this.UnitConversion.ConvertFromNative(pd.Y);
                if (xaxleconversion != null)
                    pd.X = xaxleconversion.ConvertFromNative(pd.X);
                p.X = (float)(X0 + sX * (pd.X - tx));
                p.Y = (float)(Y0 - sY * (pd.Y - ty));

                int ix = (int)Math.Round(p.X);
                int iy = (int)Math.Round(p.Y);
                if (IS(ix, iy, width, matrix))
                {
                    skipped++;
                    node = node.next; i++;
                    continue;
                }
                SET(ix, iy, width, matrix);
                SET(ix - 1, iy, width, matrix);
                SET(ix + 1, iy, width, matrix);
                SET(ix, iy - 1, width, matrix);
                SET(ix, iy + 1, width, matrix);

                // Markers and lines are drawn only when both this pixel Y and the previous one lie
                // strictly within ±65000. Points outside that range are still marked in the bitmap
                // and still become pold.
                if (p.Y < 65000 && p.Y > -65000 && pold.Y < 65000 && pold.Y > -65000)
                {
                    if (this.PRadius > 0)

                        DrawPoint(gr, _br, p.X, p.Y, (DrawHL ? 2 * this.PRadius : this.PRadius), PointStyle);

                    // A failed DrawLine is logged and painting continues with the next point.
                    if (!isfirst && this.Line > 0)
                        try
                        {
                            gr.DrawLine(_pn, pold, p);
                        }
                        catch (Exception x)
                        {
                            SumoLogger.LogException(x);
                        }
                }
                isfirst = false;

                pold.X = p.X;
                pold.Y = p.Y;
                // tagfast advances only past drawn nodes, because skipped nodes continue before
                // reaching this line.
                Points.tagfast = node;
                node = node.next; i++;
            }
        }

        #endregion
    }
}
