using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Sumo.Support.Conversion;
using static Sumo.Support.DataManipulation.Constants;
using Sumo.Support.Logging;
using Sumo.GUI.Basic.TableViews;
using System.Linq;

namespace Sumo.Support.DataManipulation
{
	/// <summary>
	/// A parameter read from the core file. Array parameters keep one value per element in
	/// ArrayValues, and Value holds the same elements joined with single spaces.
	/// </summary>
	class Parameter
	{
		/// <summary>
		/// Key is what the Parameter was referred to in the core file
		/// </summary>
		public string Key { get; set; }
		/// <summary>
		/// Symbol is what the parameter refers to in the gui (inA is a symbol)
		/// </summary>
		public string Symbol { get; set; }
		private string _name;
		/// <summary>
		/// Name is a human readable name of the parameter
		/// </summary>
		public string Name
		{
			get { return _name; }
			// Null is stored as an empty string, so readers never have to check Name for null.
			set { _name = value == null ? "" : value; }
		}
		/// <summary>
		/// If start up fails for some reason, we go back to default values. This default value should be the ini-saved start value of that parameter.
		/// </summary>
		public string DefaultValue { get; set; }
		/// <summary>
		/// The lower limit when starting up
		/// </summary>
		public double LowLimit { get; set; }
		/// <summary>
		/// The upper limit when starting up
		/// </summary>
		public double HighLimit { get; set; }
		private string _unit;
		/// <summary>
		/// SumoBase unit. Allow null as parameter that has no unit
		/// </summary>
		public string Unit
		{
			get { return _unit; }
			set { _unit = value == null ? "" : value; }
		}
		/// <summary>
		/// How many decimals we want to show in the GUI
		/// </summary>
		public int Decimals { get; set; }
		private string _rule;
		/// <summary>
		/// Rules for manipulation of the parameter. Split with ";"
		/// </summary>
		public string Rule
		{
			get { return _rule; }
			set { _rule = value == null ? "" : value; }
		}
		public List<string> Rule_Array { get; private set; }
		public bool Rule_Constant { get; set; }
		public string Rule_Manipulated_Port { get; set; }
		public string Rule_Manipulated_Var { get; set; }
		public int Rule_KeyParameter { get; set; }
		/// <summary>
		/// Actual core value of the parameter. This value is given to arrays as whole, so handle with care
		/// </summary>
		public string Value { get; set; }

		public string SumoName { get; set; }
		/// <summary>
		/// Falls back to Symbol when set to null
		/// </summary>
		public string SumoSymbol{
			get{ return _sumosymbol; }
			// The fallback reads Symbol at the moment of assignment, so Symbol must be set before
			// SumoSymbol is assigned null.
			set{ _sumosymbol = value == null ? Symbol : value; }
		}
		private string _sumosymbol;
		public string OriginalName { get; set; }

		public string ExpSymbol { get; set; }

		public ParameterTable Table { get; set; }

		public ParameterCollection Collection { get; set; }

		public string DefaultComment { get; set; }

		/// <summary>
		/// Manipulated in the GUI
		/// </summary>
		public string Comment { get; set; }
		public string UnexpandedName { get; set; }
		public string SymbolBeforeExpansion { get; set; }
		/// <summary>
		/// The value which was last sent to the core. Prevents un-needed sending of values
		/// </summary>
		public string LastSentValue { get; set; }
		/// <summary>
		/// Whether the value is out of bounds
		/// </summary>
		public bool Errorous { get; set; }
		/// <summary>
		/// The view of this parameter if available
		/// </summary>
		public TableViewParameter View { get; set; }
		public List<string> ArrayValues { get; private set; }
		public List<string> ArrayDefaults { get; private set; }
		public int ArrayLength { get; set; }

		public List<string> Dimensionating { get; private set; }
		public int ArrayExpandFromBack { get; set; }
		public int ArrayFixedElements { get; set; } 

		public bool AvailableOnSimulateTab { get; set; }
		/// <summary>
		/// Original parameter from which this was cloned from
		/// </summary>
		public Parameter ClonedFrom { get; set; }
		public bool Disabled { get; set; }

		/// <summary>
		/// Fills ArrayDefaults with DefaultValue once per element. The element count is the current
		/// value of the parameter named by the first array rule.
		/// </summary>
		public void CreateArrayDefaults()
		{
			if (Rule_Array.Count == 0) return;

			ArrayDefaults.Clear();
			int arrlength = 1;
			try
			{
				// A missing dimension parameter, or a value that is not an integer, logs the error
				// and falls back to a single element.
				arrlength = Convert.ToInt32(Collection.ParameterBySymbol[Rule_Array[0]].Value);
			}
			catch (Exception ex)
			{
				SumoLogger.LogException(ex);
				arrlength = 1;
			}

			for (int i = 0; i < arrlength; ++i)
				ArrayDefaults.Add(DefaultValue);
		}

		/// <summary>
		/// Elements counted from the back within ArrayExpandFromBack map to the tail of
		/// ArrayDefaults. Example: with ArrayLength 5, 2 expanding from the back and 4 defaults,
		/// index 4 maps to default 3.
		/// </summary>
		public string GetDefaultValueForArrayElementIndex(int index)
		{
			if (ArrayExpandFromBack >= ArrayLength - index)
				return ArrayDefaults[ArrayDefaults.Count - (ArrayLength - index)];
			// Leading elements use the default at the same index. Any index beyond the stored
			// defaults uses DefaultValue.
			if (ArrayDefaults.Count - ArrayExpandFromBack > index)
				return ArrayDefaults[index];
			return DefaultValue;
		}

		/// <summary>
		/// Resizes ArrayValues to the current dimension and rebuilds Value from it. When reparse is
		/// true, the elements are first read back from the space-separated Value.
		/// </summary>
		public void CreateArrayValues(bool reparse = false)
		{
			if (Rule_Array.Count == 0) return;
			int arrlength = 1;
			try
			{
				arrlength = Convert.ToInt32(Collection.ParameterBySymbol[Rule_Array[0]].Value);
			}
			catch (Exception ex)
			{
				SumoLogger.LogException(ex);
				arrlength = 1;
			}

			if (reparse)
			{
				ArrayValues.Clear();
				string[] sp = Value.Trim().Split(' ');
				ArrayValues.AddRange(sp);
			}

			ArrayLength = arrlength;
			// On resize, the last ArrayExpandFromBack elements stay at the end and the leading
			// elements are kept in order. Any gap between them is filled with defaults. Example: 3
			// values "a b c" with 1 kept from the back, grown to 5, give "a b d d c", where d is
			// the default.
			if (arrlength != ArrayValues.Count)
			{
				var writeback = new List<string>();
				List<string> copy = new List<string>();
				copy.AddRange(ArrayValues);
				int copycount = ArrayValues.Count;
				int newlength = arrlength - ArrayExpandFromBack;
				int oldlength = copycount - ArrayExpandFromBack;
				ArrayValues.Clear();
				if (copycount > 0)
				{
					for (int i = copycount - ArrayExpandFromBack; i < copycount; i++)
						writeback.Add(copy[i]);

					for (int i = 0; i < newlength; i++)
					{
						if (i < oldlength)
							ArrayValues.Add(copy[i]);
						else
							break;
					}
				}

				while (ArrayValues.Count < arrlength - writeback.Count)
					ArrayValues.Add(GetDefaultValueForArrayElementIndex(ArrayValues.Count));
				ArrayValues.AddRange(writeback);
			}

			Value = "";
			int count= 0;
			foreach (string s in ArrayValues)
			{
				++count;
				// Each element goes through a double round trip, so Value holds normalized numbers
				// and never the raw text.
				string ts = SumoConverter.ToString(SumoConverter.ToDouble(s));
				Value += " " + ts;
				// Stops at arrlength even if ArrayValues holds more elements.
				if (count >= arrlength) break;
			}
			Value = Value.Length > 0 ? Value.Substring(1) : Value;
			if (View != null)
				View.UpdateArrayValues(this);
		}

		readonly string[] _nsdelimit = new string[] { ".." };
		public Parameter()
		{
			Rule_Array = new List<string>();
			ArrayValues = new List<string>();
			ArrayDefaults = new List<string>();
			LastSentValue = string.Empty;
			SumoName = string.Empty;
			Dimensionating = new List<string>();
			Disabled = false;
			ArrayExpandFromBack = 0;
			Comment = "";
			DefaultComment = "";
			// int.MinValue means no key(...) rule has been parsed.
			Rule_KeyParameter = int.MinValue;
		}

		/// <summary>
		/// The comment has to match its default too. Array parameters compare each element with its
		/// per-index default instead of comparing Value.
		/// </summary>
		public bool IsDefault()
		{
			if (Comment != DefaultComment) return false;
			if (Rule_Array.Count == 0) return Value == DefaultValue;
			
			for(int i = 0; i < ArrayValues.Count; ++i)
				if (ArrayValues[i] != GetDefaultValueForArrayElementIndex(i))
					return false;

			return true;
		}

		/// <summary>
		/// Returns an empty string when Value equals the last value sent, so callers can skip it. A
		/// value never sent before counts as DefaultValue, so an unchanged default is not sent
		/// unless forcevalue is true.
		/// </summary>
		public string GetCoreCommand(bool forcevalue = false)
		{
			if (string.IsNullOrEmpty(LastSentValue)) LastSentValue = DefaultValue;
			if (forcevalue || LastSentValue != Value)
			{
				LastSentValue = Value;
				return "set " + SumoName + " " + Value + ";";
			}
			return "";
		}

		/// <summary>
		/// Sends a single element but records the whole Value as sent, so a later GetCoreCommand()
		/// sees no change.
		/// </summary>
		public string GetCoreCommand(int index)
		{
			LastSentValue = Value;
			return "set " + SumoName + "(" + index + ") " + ArrayValues[index] + ";";
		}

		/// <summary>
		/// Rules are separated by ';'. An array rule adds its dimension symbol.
		/// manipulated(port..var) must split into exactly two parts to be used. key(n) sets
		/// Rule_KeyParameter, and an unparsable number gives int.MinValue. "constant" and
		/// "dimension" are flags.
		/// </summary>
		public void ParseRules()
		{
			Rule_Array.Clear();
			if (!string.IsNullOrEmpty(Rule))
			{
				string[] rules = Rule.Split(';');
				for (int i = 0; i < rules.Length; ++i)
				{
					Match m = ParameterTables.ArrayRegex.Match(rules[i]);
					if (m != null && m.Success)
					{
						Rule_Array.Add(m.Groups[1].Value);
					}
					else if(rules[i].ToLowerInvariant().StartsWith("manipulated("))
					{
						// 12 is the length of "manipulated(".
						rules[i] = rules[i].Substring(12).Replace(")","").Trim();
						if(rules[i]!="")
						{
							string[] tmp = rules[i].Split(_nsdelimit, StringSplitOptions.None);
							if (tmp.Length == 2)
							{
								Rule_Manipulated_Port = tmp[0];
								Rule_Manipulated_Var = tmp[1];
							}
						}
					}
					else
					{
						if(rules[i].ToLowerInvariant().StartsWith("key("))
						{
							// After key(...) is stripped, the leftover number is also run through
							// the switch below, where it matches no case.
							rules[i]=rules[i].Substring(4).Replace(")","").Trim();
							Rule_KeyParameter = SumoConverter.ToInt(rules[i], int.MinValue);
						}

						rules[i] = rules[i].Trim().ToLowerInvariant();
						switch (rules[i])
						{
							case "constant":
								Rule_Constant = true;
								break;
							case "dimension":
								Unit = "";
								break;
							default: break;
						}
					}
				}
			}
		}

		/// <summary>
		/// The clone is detached: Collection, Table and View are null, and SumoName is empty, so it
		/// must be attached and named before it is used. The lists are copied, not shared.
		/// </summary>
		public Parameter Clone()
		{
			Parameter newPar = new Parameter()
			{
				Key = Key
			};

			newPar.ArrayDefaults.AddRange(ArrayDefaults);
			newPar.ArrayExpandFromBack = ArrayExpandFromBack;
			newPar.ArrayFixedElements = ArrayFixedElements;
			newPar.ArrayLength = ArrayLength;
			newPar.ArrayValues.AddRange(ArrayValues);
			newPar.AvailableOnSimulateTab = AvailableOnSimulateTab;
			newPar.Collection = null;
			newPar.Decimals = Decimals;
			newPar.DefaultValue = DefaultValue;
			newPar.Dimensionating.AddRange(Dimensionating);
			newPar.Disabled = Disabled;
			newPar.Errorous = Errorous;
			newPar.HighLimit = HighLimit;
			newPar.LowLimit = LowLimit;
			newPar.Name = Name;
			newPar.Rule = Rule;
			newPar.Rule_Array.AddRange(Rule_Array);
			newPar.Rule_Constant = Rule_Constant;
			newPar.Rule_Manipulated_Port = Rule_Manipulated_Port;
			newPar.Rule_Manipulated_Var = Rule_Manipulated_Var;
			newPar.SumoName = "";
			newPar.SumoSymbol = SumoSymbol;
			newPar.Symbol = Symbol;
			newPar.Table = null;
			newPar.Unit = Unit;
			newPar.Value = Value;
			newPar.View = null;
			newPar.Comment = Comment;
			newPar.DefaultComment = DefaultComment;
			newPar.ClonedFrom = this;
			newPar.Rule_KeyParameter = Rule_KeyParameter;
			newPar.OriginalName = OriginalName;
			newPar.ExpSymbol = ExpSymbol;
			return newPar;
		}
	}
}
