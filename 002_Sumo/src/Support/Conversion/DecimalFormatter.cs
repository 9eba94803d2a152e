/*
 * Turns a double into invariant-culture text with a set number of decimals. Outside a magnitude
 * window read from the INI settings it switches to scientific notation, and for small values it
 * widens the decimals so leading digits are not lost.
 */
using System.Globalization;
using System;
using Sumo.Support.Initialization;
using static Sumo.Support.DataManipulation.Constants;

namespace Sumo.Support.Conversion
{
	class DecimalFormatter : IFormatter
	{
		int _decimals = 0;
		public double ExponentialMinLimit { get; set; }

		public double ExponentialMaxLimit { get; set; }
		public int Decimals
		{
			get { return _decimals; }
			set
			{
				_decimals = value;
				if (_decimals < 0) _decimals = 0;
			}
		}
		public DecimalFormatter(int decimals)
		{
			Decimals = decimals;
			ExponentialMaxLimit = INIManager.Instance.GetDouble("ValueFormatter_ExponentialHighLimit");
			// Non-positive or NaN settings fall back to 1E6 and 1E-5, the same window the
			// parameterless constructor uses.
			if (ExponentialMaxLimit <= 0 || Double.IsNaN(ExponentialMaxLimit)) ExponentialMaxLimit = 1E6;
			ExponentialMinLimit = INIManager.Instance.GetDouble("ValueFormatter_ExponentialLowLimit");
			if (ExponentialMinLimit <= 0 || Double.IsNaN(ExponentialMinLimit)) ExponentialMinLimit = 1E-5f;
		}
		public DecimalFormatter()
		{
			Decimals = 3;
			ExponentialMaxLimit = 1E6;
			ExponentialMinLimit = 1E-5f;
		}
		public virtual string Format(double value)
		{
			if (Double.IsNaN(value)) return "nan";
			// Positive values at or below the negligible limit show a translated word; zero and
			// negative values are still formatted.
			if (value <= TableChart.NegligibleLimit && value > 0) return LanguageSupport.Instance().Translate("@TR_TABLEVIEW_NUMBER_NEGLIGIBLE");
			string format = "0.";
			if (value != 0)
			{
				if (Math.Abs(value) < ExponentialMinLimit || Math.Abs(value) > ExponentialMaxLimit)
				{
					// Example with 3 decimals: 2E7 gets the format 0.000E00 and becomes 2.000E07.
					for (int i = 0; i < Decimals; ++i) format += "0";
					format += "E00";
				}
				else
				{
					// Log10 of a negative value is NaN, so the magnitude is used for negative
					// numbers inside the limits.
					int divide = -(int)(Math.Floor(Math.Log10(Math.Abs(value))) - 1);
					// Example with Decimals 3: 0.00123 has Log10 -2.91 and floor -3, so divide is
					// 4 and the text is 0.0012. For 123.4, divide is -1, raised to 3, giving
					// 123.400.
					if (divide < Decimals) divide = Decimals;
					for (int i = 0; i < divide; ++i) format += "0";
				}
			}
			else for (int i = 0; i < Decimals; ++i) format += "0";

			return value.ToString(format, CultureInfo.InvariantCulture);
		}

		public virtual IFormatter Clone()
		{
			return new DecimalFormatter()
			{
				ExponentialMinLimit = ExponentialMinLimit,
				ExponentialMaxLimit = ExponentialMaxLimit,
				Decimals = Decimals
			};
		}
	}
}
