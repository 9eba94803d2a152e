/*
 * Two-component double-precision point. It converts implicitly to and from PointF, losing
 * precision on the way to float, and explicitly to Point.
 */
using System.Drawing;

namespace Sumo.GUI.Charts.Timecharts.CustomCharts
{
    /// <summary>
    /// Vector with double components precision
    /// </summary>
    internal struct PointD
    {
        public double X;
        public double Y;

        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }

        public static implicit operator PointF(PointD d)
        {
            return new PointF((float)d.X, (float)d.Y);
        }
        public static implicit operator PointD(PointF d)
        {
            return new PointD(d.X, d.Y);
        }
        public static explicit operator Point(PointD d)
        {
            // Each component is truncated toward zero: (2.7, -2.7) becomes (2, -2).
            return new Point((int)d.X, (int)d.Y);
        }

        public override string ToString()
        {
            return "(" + X.ToString() + "; " + Y.ToString() + ")";
        }
    }
}
