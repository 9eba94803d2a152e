/*
 * Formats like DecimalFormatter but adds extra decimals based on the span between Minimum and
 * Maximum, so narrow ranges keep enough digits to show differences. Changing either bound
 * recomputes the extra count.
 */
using System;
using System.Globalization;
using static Sumo.Support.DataManipulation.Constants;

namespace Sumo.Support.Conversion
{
	class IntervalFormatter : DecimalFormatter
	{
		double _min, _max = 100;
		int _extradec;
		public double Minimum
		{
			get { return _min; }
			set
			{ _min = value; CalcExtradec(); }
		}
		public double Maximum
		{
			get { return _max; }
			set { _max = value; CalcExtradec(); }
		}
		void CalcExtradec()
		{
			// Example: Minimum 0 and Maximum 0.05 give Log10 -1.30 and floor -2, so two extra
			// decimals. A span of 100 gives -2, which lowers the floor instead. Equal bounds add
			// none.
			if (_min == _max) _extradec = 0;
			else _extradec = -(int)Math.Floor(Math.Log10(Math.Abs(_max - _min)));
		}

		public override IFormatter Clone()
		{
			return new IntervalFormatter()
			{
				Decimals = Decimals,
				Minimum = Minimum,
				Maximum = Maximum
			};
		}

		public override string Format(double value)
		{
			if (Double.IsNaN(value)) return "nan";
			if (value <= TableChart.NegligibleLimit && value > 0)
				return LanguageSupport.Instance().Translate("@TR_TABLEVIEW_NUMBER_NEGLIGIBLE");
			string format = "0.";
			if (value != 0)
			{
				if (Math.Abs(value) < ExponentialMinLimit || Math.Abs(value) > ExponentialMaxLimit)
				{
					for (int i = 0; i < Decimals; ++i) format += "0";
					format += "E00";
				}
				else
				{

					int divide = -(int)(Math.Floor(Math.Log10(Math.Abs(value))) - 1);
					// The lower bound on decimals is Decimals plus the interval's extra count, not
					// Decimals alone.
					if (divide < _extradec + Decimals) divide = _extradec + Decimals;
					for (int i = 0; i < divide; ++i) format += "0";
				}
			}
			else
				for (int i = 0; i < Decimals; ++i) format += "0";

			return value.ToString(format, CultureInfo.InvariantCulture);
		}
	}
}
