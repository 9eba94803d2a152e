/*
 * Holds a plot area in pixels and the data range shown in it, and converts between the two in both
 * directions. Y is flipped so that larger data values lie higher on screen.
 */
using System.Drawing;

namespace Sumo.Support.DataManipulation
{
    internal class LastDrawedPointing
    {
        public double X0, Y0, Width, Height;
        public double MinX, MinY, MaxX, MaxY;

        public PointF Pointing(double x, double y)
        {
            PointF pint = new PointF();
            // With X0=10, Width=100, MinX=0 and MaxX=50, pixel x=60 maps to 25. Width, Height and
            // both ranges must be non-zero.
            pint.X = (float)((x - X0) * (MaxX - MinX) / Width + MinX);
            pint.Y = (float)((Height - y + Y0) / Height * (MaxY - MinY) + MinY);
            return pint;
        }

        public PointF RealWorldCoord(double x, double y)
        {
            PointF pint = new PointF();
            pint.X = (float)((x - MinX) / (MaxX - MinX) * Width + X0);
            pint.Y = (float)(Height - (y - MinY) / (MaxY - MinY) * Height + Y0);
            return pint;
        }

        public void Init(double x0, double y0, double width, double height,
            double minx, double miny, double maxx, double maxy)
        {
            X0 = x0;
            Y0 = y0;
            Width = width;
            Height = height;
            MinX = minx;
            MinY = miny;
            MaxX = maxx;
            MaxY = maxy;
        }
    }
}
