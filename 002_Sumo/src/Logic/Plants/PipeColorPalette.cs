/*
 * Picks one of five grey shades for a value, darker for each higher power of ten, and supplies the
 * default pipe colour.
 */
using System.Drawing;

namespace Sumo.Logic.Plants
{
	internal class PipeColorPalette
	{
		private static Color Grey_015 = Color.FromArgb(217, 217, 217);
		private static Color Grey_025 = Color.FromArgb(192, 192, 192);
		private static Color Grey_050 = Color.FromArgb(127, 127, 127);
		private static Color Grey_070 = Color.FromArgb(77, 77, 77);
		
		private static Color Grey_100 = Color.FromArgb(0, 0, 0);

		public static Color DefaultColor
		{
			get { return Grey_070; }
		}
		
		public PipeColorPalette()
		{
		}

		/// <summary>
		/// Thresholds 10, 100, 1000 and 10000 apply; for example 250 gives Grey_050, and values of
		/// 10000 or more give black.
		/// </summary>
		public static Color GetColorFromXTSS(double value)
		{
			if (value < 10)
				return Grey_015;
			if (value < 100)
				return Grey_025;
			if (value < 1000)
				return Grey_050;
			if (value < 10000)
				return Grey_070;
			return Grey_100;
		}
		
	}
}
