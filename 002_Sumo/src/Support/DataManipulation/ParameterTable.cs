/*
 * Holds one named group of parameters of a ParameterCollection, both as a string-keyed dictionary
 * and as an ordered row list; this class fills neither of them.
 */
using System.Collections.Generic;
using Sumo.Support.Conversion;

namespace Sumo.Support.DataManipulation
{
	class ParameterTable
	{
		public string Name { get; set; }
		public bool Rule_Matrix { get; set; }
		public Dictionary<string, Parameter> Table { get; private set; }
		public List<Parameter> Rows { get; private set; }
		public ParameterCollection Owner { get; private set; }
		/// <summary>
		/// Looks up the name with the owner's language prefix and falls back to the bare Name when
		/// there is no translation.
		/// </summary>
		public string TranslatedName { get { return LanguageSupport.Instance().EntryWithFallback(Owner.LanguagePrefix + Name, Name); } }
		public bool MarkedAdvanced { get; set; }
		public ParameterTable(ParameterCollection owner)
		{
			Owner = owner;
			Table = new Dictionary<string, Parameter>();
			Rows = new List<Parameter>();
			Rule_Matrix = false;
		}
	}
}
