/*
 * Adds a GetTaggedCode shortcut for SourceCode. It reuses one filter, built once in the static
 * constructor with its $name property set to null, together with the NotEqual comparison.
 */
using System.Collections.Generic;
using ProcessCodeReader;

namespace Sumo.Support.DataManipulation
{
	static class PCTSourceCodeExtension
	{
		static CodeQueryFilter _filter;
		static PCTSourceCodeExtension()
		{
			_filter = new CodeQueryFilter();
			_filter.SetProperty("$name", null);
		}
		public static IList<SumoCode> GetTaggedCode<T>(this SourceCode source, string sheetName) where T : IProvideSumoProperty<string>, new()
		{
			return source.GetTaggedCode<T>(sheetName, _filter, SourceCodeExtension.NotEqual);
		}
	}
}
