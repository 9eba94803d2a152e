namespace SumoModelTranslator16
{
	using System;
	using System.Globalization;
	using System.Text.RegularExpressions;
	using SumoModelTranslator16.Interfaces;

	/// <summary>
	/// An identifier in the model.
	/// </summary>
	public class Identifier : IEquatable<Identifier>
	{
		/// <summary>
		/// Kind of expansion an identifier triggers, picked from a name suffix.
		/// </summary>
		public enum ExpansionType
		{
			None,
			SV,
			PSV,
			PAR,
			CVAR
		}

		public Identifier(string identifier)
		{
			Symbol = identifier;
			SetIsExtendable();
		}

		public Identifier(Identifier identifier)
		{
			Symbol = identifier.Symbol;
			IsExtendable = identifier.IsExtendable;
			ExpansionMode = identifier.ExpansionMode;
		}

		/// <summary>
		/// Returns the C++ string version of the identifier.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return CPPSymbol;
		}

		/// <summary>
		/// Returns the C++ string version of the identifier.
		/// </summary>
		/// <returns>The C++ string version of the identifier.</returns>
		internal string ToCPPString()
		{
			return CPPSymbol;
		}

		#region Symbol related parameters

		/// <summary>
		/// Gets or sets the sumo symbol.
		/// </summary>
		/// <value>
		/// The sumo symbol.
		/// </value>
		public string Symbol
		{
			get { return _symbol; }
			set
			{
				// Setting the same symbol again skips recomputing the C++ forms.
				if (_symbol == value)
					return;
				_symbol = value;
				SetCppSymbol(value);
			}
		}
		private string _symbol = "";
		public string SumoSymbol { get; protected set; }

		/// <summary>
		/// Gets the CPP symbol.
		/// </summary>
		/// <value>
		/// The CPP symbol.
		/// </value>
		public string CPPSymbol { get; private set; }
		public void SetCppSymbol(string val)
		{
			// Compares against the converted symbol, so an unchanged raw value can still be
			// converted again.
			if (CPPSymbol == val)
				return;
			CPPSymbol = Common.StringToCPP(val);
			SetCPPVariableName();
			SetValueExtension();
		}

		/// <summary>
		/// Sets the with value extension and variable name.
		/// </summary>
		private void SetValueExtension()
		{
			// Sv attribute names take priority over parameter attribute names.
			ValueExtension = CPPSymbol.ExtractSvAttributeName();
			if (String.IsNullOrEmpty(ValueExtension))
				ValueExtension = CPPSymbol.ExtractParAttributeName();
			if (String.IsNullOrEmpty(ValueExtension)) return;
			IsValueExtension = true;
		}

		/// <summary>
		/// Sets the name of the variable.
		/// </summary>
		private void SetCPPVariableName()
		{
			int index = CPPSymbol.IndexOf('[');
			// Drops any index part, so "X[i]" yields the variable name "X".
			CPPVariableName = index < 0 ? CPPSymbol : CPPSymbol.Remove(index);
			ScalarCPPSymbol = CPPVariableName;
		}

		public string ScalarCPPSymbol { get; private set; }

		#endregion

		#region CPP Specific Code Handling

		/// <summary>
		/// Sets a value indicating whether this identifier triggers an expansion.
		/// </summary>
		private void SetIsExtendable()
		{
			// The order of checks matters: "PSV" also contains "SV", so PSV must be tested first
			// or it would be taken as SV.
			var tmpval = Symbol.Contains("SumoSymbol") ? Symbol.GetFnParams() : Symbol;
			int first = tmpval.IndexOf('[');
			// Only an index after the first character is removed; a leading bracket keeps the full
			// text.
			if (first > 0) tmpval = tmpval.Remove(first);
			if (tmpval.Contains("PSV"))
				if (tmpval.EndsWith("PSV", false, CultureInfo.InvariantCulture) || PsvExpansionPattern.IsMatch(tmpval))
				{
					IsExtendable = true;
					ExpansionMode = ExpansionType.PSV;
					return;
				}
			if (tmpval.Contains("SV"))
				if (tmpval.EndsWith("SV", false, CultureInfo.InvariantCulture) || SvExpansionPattern.IsMatch(tmpval))
				{
					IsExtendable = true;
					ExpansionMode = ExpansionType.SV;
					return;
				}
			if (tmpval.Contains("PAR"))
				if (tmpval.EndsWith("PAR", false, CultureInfo.InvariantCulture) || ParExpansionPattern.IsMatch(tmpval))
				{
					IsExtendable = true;
					ExpansionMode = ExpansionType.PAR;
					return;
				}
			if (tmpval.Contains("CVAR"))
				if (tmpval.EndsWith("CVAR", false, CultureInfo.InvariantCulture) || CVarExpansionPattern.IsMatch(tmpval))
				{
					IsExtendable = true;
					ExpansionMode = ExpansionType.CVAR;
				}
		}

		/// <summary>
		/// The character class holds literal separators; "|" is matched as a character too, not as
		/// alternation.
		/// </summary>
		private static Regex PsvExpansionPattern = new Regex(
			 "PSV[\\s|/|*|+|-|_]", RegexOptions.Compiled);

		private static Regex SvExpansionPattern = new Regex(
			@"SV[\s|/|*|+|-|_]", RegexOptions.Compiled);

		private static Regex ParExpansionPattern = new Regex(
			@"PAR[\s|/|*|+|-|_]", RegexOptions.Compiled);

		private static Regex CVarExpansionPattern = new Regex(
			@"CVAR[\s|/|*|+|-|_]", RegexOptions.Compiled);
		/// <summary>
		/// Gets a value indicating whether this identifier triggers an expansion.
		/// </summary>
		public bool IsExtendable { get; private set; }
		public ExpansionType ExpansionMode { get; private set; }
		public bool IsCodeNestingExpression { get { return Symbol.StartsWith("Insert("); } }
		public bool IsValueExtension { get; private set; }
		public string ValueExtension { get; private set; }

		public string CPPVariableName { get; private set; }

		#endregion

		#region Implementation of IEquatable<Identifier>

		/// <summary>
		/// Determines whether the specified <see cref="Identifier" />, is equal to this instance.
		/// </summary>
		/// <param name="other">The <see cref="Identifier" /> instance to compare with this instance.</param>
		/// <returns>
		///   <c>true</c> if the specified <see cref="Identifier" /> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public bool Equals(Identifier other)
		{
			// Equality and hashing use the C++ symbol, so model names that convert to the same C++
			// name count as equal.
			return other != null && CPPSymbol.Equals(other.CPPSymbol);
		}

		public override int GetHashCode()
		{
			return CPPSymbol.GetHashCode();
		}

		#endregion
	}
}
