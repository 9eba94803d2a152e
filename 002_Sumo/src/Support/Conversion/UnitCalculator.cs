/*
 * Holds a unit as a map from each dot-separated factor to its integer exponent, so units can be
 * divided by subtracting exponents and written back as text.
 */
using System.Collections.Generic;
using System.Text;

using static Sumo.Support.DataManipulation.Constants;

namespace Sumo.Support.Conversion
{
	class UnitCalculator
	{
		private Dictionary<string,int> _dict = new Dictionary<string,int>();

		public UnitCalculator()
		{

		}

		public UnitCalculator(string unit)
		{
			ParseUnit(unit);
		}

		public void ParseUnit(string unit)
		{
			_dict.Clear();
			if (string.IsNullOrEmpty(unit))
				return;

			foreach (var g in unit.Split(".".ToCharArray()))
			{
				var m = UnitConversion.UnitExpRegex.Match(g);
				// A piece with no pattern match or no exponent counts as exponent 1, and a
				// repeated factor overwrites the earlier one.
				if(m != null && m.Success &&
					!string.IsNullOrEmpty(m.Groups[2].Value))
					_dict[m.Groups[1].Value] = SumoConverter.ToInt( m.Groups[2].Value );
				else
					_dict[g] = 1;
			}
		}

		public void Divide(UnitCalculator other)
		{
			foreach (var pair in other._dict)
			{
				int cfnt = _dict.ContainsKey(pair.Key) ? _dict[pair.Key] : 0;
				// Example: {m:1} divided by {m:1, s:2} gives {m:0, s:-2}.
				_dict[pair.Key] = cfnt - pair.Value;
			}
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (var pair in _dict)
			{
				// Zero exponents are dropped and exponent 1 is written bare, so {m:0, s:-2}
				// becomes "s-2" and an all-zero map becomes "-".
				if (pair.Value != 0)
				{
					sb.Append(".");
					sb.Append(pair.Key);
					if (pair.Value != 1)
						sb.Append(pair.Value.ToString());
				}
			}
			var res = sb.ToString();
			if (string.IsNullOrEmpty(res))
				return "-";
			return res.Substring(1);
		}
	}
}
