/*
 * Formats with the plain invariant-culture ToString and ignores Decimals; Clone does not copy
 * Decimals.
 */
using System.Globalization;

namespace Sumo.Support.Conversion
{
	class EmptyFormatter : IFormatter
	{
		public int Decimals { get; set; }
		public string Format(double value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		public IFormatter Clone()
		{
			return new EmptyFormatter();
		}
	}
}
