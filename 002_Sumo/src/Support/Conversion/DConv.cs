using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Sumo.Support.DataManipulation;

namespace Sumo.Support.Conversion
{
    /// <summary>
    /// Small conversions shared by the whole program: checksums, culture-invariant numbers, the R
    /// text forms of vectors and colours used by the chart files, colours that encode ids, and
    /// rectangle and text fitting helpers.
    /// </summary>
    static class DConv
    {
        #region checksums
        /// <summary>
        /// Lower-case hex MD5 of the file's bytes.
        /// </summary>
        public static string MD5ofFile(string path)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(path))
            {
                return ToHex(md5.ComputeHash(stream));
            }
        }

        /// <summary>
        /// Lower-case hex MD5 of the UTF-8 bytes of str.
        /// </summary>
        public static string MD5ofString(string str)
        {
            using (var md5 = MD5.Create())
            {
                return ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes(str)));
            }
        }

        private static string ToHex(byte[] hash)
        {
            var sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
        #endregion

        #region strings and numbers
        public static string ToSafeString(object o, string defaultValue)
        {
            return o == null ? defaultValue : o.ToString();
        }

        /// <summary>
        /// Null gives "".
        /// </summary>
        public static string SafeTrim(string s)
        {
            return s == null ? "" : s.Trim();
        }

        public static string DoubleToStr(double d)
        {
            return d.ToString(CultureInfo.InvariantCulture);
        }

        public static double StrToDouble(string s)
        {
            return double.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A number given as text, written again with the given count of decimals; text that is no
        /// number comes back unchanged.
        /// </summary>
        public static string Reformat(string value, int decimals)
        {
            double d;
            if (value == null || !double.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return value;
            return d.ToString("F" + decimals, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The text between the first and the last double quote of s ("" when there is none).
        /// </summary>
        public static string getDQuoteStr(string s)
        {
            int first = s.IndexOf('"');
            int last = s.LastIndexOf('"');
            if (first < 0 || last <= first)
                return "";
            return s.Substring(first + 1, last - first - 1);
        }

        public static bool HasBits(int value, int bits)
        {
            return (value & bits) == bits;
        }

        public static float Max(float[] values)
        {
            return values.Max();
        }

        /// <summary>
        /// The first round number (one significant digit) at or above value * ratio for a positive
        /// value, or value / ratio for a negative one, so an axis ending there leaves some room.
        /// </summary>
        public static double FirstBiggerRound(double value, double ratio)
        {
            double target = value >= 0 ? value * ratio : value / ratio;
            if (target == 0 || double.IsNaN(target) || double.IsInfinity(target))
                return target;
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(target))));
            return Math.Ceiling(target / magnitude) * magnitude;
        }

        /// <summary>
        /// The first round number (one significant digit) at or below value / ratio for a positive
        /// value, or value * ratio for a negative one.
        /// </summary>
        public static double FirstSmallerRound(double value, double ratio)
        {
            double target = value >= 0 ? value / ratio : value * ratio;
            if (target == 0 || double.IsNaN(target) || double.IsInfinity(target))
                return target;
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(target))));
            return Math.Floor(target / magnitude) * magnitude;
        }
        #endregion

        #region R forms
        /// <summary>
        /// Reads an R vector "c(1,2.5,3)" (the "c" may be left out).
        /// </summary>
        public static double[] DVecFromR(string s)
        {
            int open = s.IndexOf('(');
            int close = s.LastIndexOf(')');
            string inner = open >= 0 && close > open ? s.Substring(open + 1, close - open - 1) : s;
            return inner.Split(new[] { ',', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(x => x.Trim().Length > 0)
                .Select(StrToDouble)
                .ToArray();
        }

        public static string ColToR(Color c)
        {
            return "rgb(" + c.R + "," + c.G + "," + c.B + ",maxColorValue=255)";
        }

        /// <summary>
        /// Reads "rgb(r,g,b[,maxColorValue=m])"; as in R, m is 1 when it is not given.
        /// </summary>
        public static Color ColFromR(string s)
        {
            int open = s.IndexOf('(');
            int close = s.LastIndexOf(')');
            string[] parts = s.Substring(open + 1, close - open - 1).Split(',');
            double max = 1;
            foreach (string p in parts)
            {
                if (p.Trim().StartsWith("maxColorValue"))
                    max = StrToDouble(p.Substring(p.IndexOf('=') + 1));
            }
            Func<int, int> channel = i => (int)Math.Round(StrToDouble(parts[i]) / max * 255);
            return Color.FromArgb(channel(0), channel(1), channel(2));
        }
        #endregion

        #region colours
        /// <summary>
        /// The colour ratio/255 of the way from a to b (values above 255 go past b).
        /// </summary>
        public static Color ColorBetween(Color a, Color b, int ratio)
        {
            Func<int, int, int> mix = (x, y) => Math.Max(0, Math.Min(255, x + (y - x) * ratio / 255));
            return Color.FromArgb(mix(a.A, b.A), mix(a.R, b.R), mix(a.G, b.G), mix(a.B, b.B));
        }

        /// <summary>
        /// An opaque colour whose RGB value is id; IDFromColor reads it back (black is 0).
        /// </summary>
        public static Color ColorFromID(int id)
        {
            return Color.FromArgb(255, (id >> 16) & 255, (id >> 8) & 255, id & 255);
        }

        public static int IDFromColor(Color c)
        {
            return (c.R << 16) | (c.G << 8) | c.B;
        }
        #endregion

        #region geometry
        public static float DistanceSquared(Vector2D a, Vector2D b)
        {
            float dx = a.X - b.X;
            float dy = a.Y - b.Y;
            return dx * dx + dy * dy;
        }

        public static Rectangle RectangleFromPoints(int x1, int y1, int x2, int y2)
        {
            return new Rectangle(Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1), Math.Abs(y2 - y1));
        }

        /// <summary>
        /// A rectangle from (x, y) spanning width and height, either of which may be negative,
        /// with extraWidth and extraHeight added, so a selection from one cell to another
        /// includes both.
        /// </summary>
        public static Rectangle FixRectangle(int x, int y, int width, int height, int extraWidth, int extraHeight)
        {
            if (width < 0)
            {
                x += width;
                width = -width;
            }
            if (height < 0)
            {
                y += height;
                height = -height;
            }
            return new Rectangle(x, y, width + extraWidth, height + extraHeight);
        }

        /// <summary>
        /// The scale that fits a width x height item into the box, keeping its proportions.
        /// </summary>
        public static float ScaleItemToBox(float width, float height, float boxWidth, float boxHeight)
        {
            return Math.Min(boxWidth / width, boxHeight / height);
        }

        /// <summary>
        /// s cut short and ended with ellipsis so that it fits into width when drawn in font.
        /// </summary>
        public static string LimitLength(Graphics g, Font font, string s, float width, string ellipsis)
        {
            if (s == null || g.MeasureString(s, font).Width <= width)
                return s;
            for (int len = s.Length - 1; len > 0; len--)
            {
                string cut = s.Substring(0, len) + ellipsis;
                if (g.MeasureString(cut, font).Width <= width)
                    return cut;
            }
            return ellipsis;
        }
        #endregion
    }
}
