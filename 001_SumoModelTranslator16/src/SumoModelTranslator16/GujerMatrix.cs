namespace SumoModelTranslator16
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text.RegularExpressions;

	using SumoModelTranslator16.Interfaces;

	/// <summary>
	/// The gujer matrix.
	/// </summary>

	public class GujerMatrix : IModelCodeProvider, INamespaceProvider, ITypeInfoProvider, ICodeSurrounder
	{
		private bool _dimensionsSetUp;
		private ValueType _valueType;
		/// <summary>
		/// Matches a rate symbol such as r12 standing alone in an expression; the lookarounds stop
		/// partial hits inside longer names like xr1 or r1a.
		/// </summary>
		public static Regex RatePattern = new Regex("(?<![\\w])r\\d+(?![\\w])", RegexOptions.Compiled);
		/// <summary>
		/// Matches a whole string that is exactly a rate symbol, so rate names count as measured
		/// variables when array brackets are applied.
		/// </summary>
		public static Regex SomePattern = new Regex("^r[0-9]+$", RegexOptions.Compiled);

		public Model Model { get; set; }

		public IList<GMRow> Rows { get; set; }

		private IList<string> _arrayDimensionVariables = new List<string>();

		private IList<string> _rules = new List<string>();
		private readonly IList<LoopExpression> _loopExpressions = new List<LoopExpression>();

		/// <summary>
		/// Initializes a new instance of the <see cref="GujerMatrix"/> class. 
		/// </summary>
		public GujerMatrix()
		{
			Rows = new List<GMRow>();
		}

		public void FillIntegratedModelCode(ref ModelCodeContainer codeContainer)
		{
			// Brackets are appended only when the rules set up array dimensions; scalar models get
			// plain names throughout.
			var arrayBrackets = _valueType == ValueType.ARRAY ? "[]" : "";

			// Data comm part
			foreach (var gmRow in Rows)
			{
				foreach (var rowElement in gmRow.RowElements)
				{
					codeContainer.Add("DataComm", "1",
						new ModelCode(
							new LeftHandSide("v" + gmRow.RowIndex + "_" + rowElement.StateVariable, null, Rules,
								this, VariableType.SystemState),
							ApplyArrayBrackets(rowElement.Expression),
							new CodeLocation("DataComm"), this));
				}

				// Rate expressions
				codeContainer.Add("Integrated", "1",
					new ModelCode(new LeftHandSide(gmRow.Symbol + arrayBrackets, this, Rules, this,
						VariableType.SystemState),
						ApplyArrayBrackets(gmRow.RateExpression),
						new CodeLocation("Integrated"), this));
			}

			// All good so far. Now, the real thing: For each state variable in the model,
			// for each row that it is affected, do an multiplication and eventually assign the sum
			// of all products to the rate_{stateVariable}
			foreach (StateVariable modelSV in Model.StateVariables.Where(
				sv => sv.Handling == Handling.Integrated
					|| sv.Handling == Handling.Algebraic
					|| sv.Handling == Handling.Set))
			{
				// Rate target name: a state variable S_O in an array model gives "rate_S_O[]".
				var rateTarget = "rate_" + modelSV.Symbol + arrayBrackets;

				// Concatenates one product per row that touches the state variable. For rows 1 and
				// 3 on S_O this gives "+(v1_S_O * r1)+(v3_S_O * r3)"; the leading plus is left for
				// the C++ expression to absorb. Empty when no row touches it.
				var assignment =
					Rows.Where(gmRow => gmRow.RowElements.Any(re => re.StateVariable == modelSV.Symbol))
						.ToList()
						.Aggregate("",
							(current, gmRow) =>
								current +
								$"{" + "}" + $"{"("}" + $"{"v"}" + $"{gmRow.RowIndex}" + $"{"_"}" +
								$"{modelSV.Symbol}" + $"{" * "}" + $"{gmRow.Symbol}" + $"{arrayBrackets}" +
								$"{")"}");


				// Without a containing model there is no state variable entry to target, so no
				// rate code is emitted for it.
				var containerModel = Parent as Model;
				if (containerModel == null)
					continue;
				var lhsentry = containerModel.GetStateVariable(modelSV.Symbol);
				var left = new LeftHandSide(rateTarget, lhsentry, lhsentry.Rules, this, VariableType.SystemState) { CodeSurrounder = containerModel.GetStateVariable(modelSV.Symbol) };

				if (!string.IsNullOrEmpty(assignment))
				{
					// Damping is applied to scalar models only; array models always get the plain
					// sum.
					if (arrayBrackets == "")
					{
						// Damped variables emit the raw sum first, then a factor, then the
						// product, so the rate assignment must come after both of those.
						if (lhsentry.Damp)
						{
							// create an ModelCode with the undamped rate
							codeContainer.Add("Integrated", "1",
								new ModelCode(
									new LeftHandSide("undamped_" + rateTarget, lhsentry, lhsentry.Rules, this,
										VariableType.SystemState),
									assignment,
									new CodeLocation("Integrated"), this));

							// create the damping factor <= 1 and damping code
							var dampfn = new IfBlock
							{
								Parent = this,
								CodeLocation = new CodeLocation("Integrated")
							};
							// Damps only when the state is below DampingLimit, the rate is
							// negative, and the rate to state ratio is beyond
							// DerivToStateRatiolimit.
							var ifBlockEntry = new IfBlockEntry
							{
								Operator = "if",
								Condition = lhsentry.Symbol + "< DampingLimit && undamped_" + rateTarget +
											" < 0.0 && DerivToStateRatiolimit < abs(undamped_" + rateTarget + " / " +
											lhsentry.Symbol + ")"
							};
							// Logistic factor in (0,1): it is 0.5 at half of DampingLimit and
							// approaches 1 as the state rises above it.
							ifBlockEntry.ConditionalCodes.Add(new SimpleAssignment(lhsentry.Symbol + "_damp",
								"1/(1+exp(-DampingStrength/DampingLimit * ( " + lhsentry.Symbol +
								"-DampingLimit/2.0 )))"));
							// The else branch keeps the undamped rate by using a factor of exactly
							// 1.0.
							var elseBlockEntry = new IfBlockEntry
							{
								Operator = "else"
							};
							elseBlockEntry.ConditionalCodes.Add(new SimpleAssignment(lhsentry.Symbol + "_damp",
								"1.0"));

							dampfn.IfBlockEntries.Add(ifBlockEntry);
							dampfn.IfBlockEntries.Add(elseBlockEntry);

							// The if/else block must be added before the damped rate assignment
							// that reads the factor.
							dampfn.FillIntegratedModelCode(ref codeContainer);

							// Apply damping
							codeContainer.Add("Integrated", "1",
								new ModelCode(left, lhsentry.Symbol + "_damp * undamped_rate_" + modelSV.Symbol + arrayBrackets,
									new CodeLocation("Integrated"), this));
						}
						else
						{
							codeContainer.Add("Integrated", "1", new ModelCode(left, assignment, new CodeLocation("Integrated"), this));
						}
					}
					else
					{
						codeContainer.Add("Integrated", "1", new ModelCode(left, assignment, new CodeLocation("Integrated"), this));
					}
				}
				else
				{
					// Variables touched by no row still get an explicit zero rate so their rate
					// symbol is always defined.
					codeContainer.Add("Integrated", "1", new ModelCode(left, "0", new CodeLocation("Integrated"), this));
				}
			}
		}

		/// <summary>
		/// Runs once only; later calls keep the first dimensions and rules.
		/// </summary>
		internal void SetUpArrayDimensions(SimpleAssignment rateArray)
		{
			if (_dimensionsSetUp)
				return;
			_arrayDimensionVariables = Common.GetArrayRules(rateArray.Rules);
			// Switching to array happens only when the rules hold array rules; otherwise the value
			// type stays as it was.
			if (_arrayDimensionVariables.Count > 0)
				_valueType = ValueType.ARRAY;
			_rules = rateArray.Rules;

			_dimensionsSetUp = true;
		}

		/// <summary>
		/// Applies the array brackets.
		/// </summary>
		/// <param name="expression">The expression.</param>
		/// <returns></returns>
		private string ApplyArrayBrackets(string expression)
		{
			return ModelCodeBase.IdentifierPattern.Replace(expression, ReplaceWithArrayedIdentifier);
		}

		/// <summary>
		/// Function used in the regex replacement to append array brackets to state and measured variables.
		/// </summary>
		/// <param name="match">The match.</param>
		/// <returns>
		/// Returns the match, with array brackets where applicable.
		/// </returns>
		private string ReplaceWithArrayedIdentifier(Match match)
		{
			// Only state and measured variables of the containing model get brackets; parameters
			// and other names pass through unchanged.
			if (IsStateVariable(match.Value) || IsMeasuredVariable(match.Value))
			{
				if (_valueType == ValueType.ARRAY)
				{
					return match.Value + "[]";
				}
			}

			return match.Value;
		}

		/// <summary>
		/// Determines whether the specified string is the name of a state variable of the containing model.
		/// </summary>
		/// <param name="svString">The string.</param>
		/// <returns>
		///   <c>true</c> if the specified string is the name of a state variable of the containing model; otherwise, <c>false</c>.
		/// </returns>
		private bool IsStateVariable(string svString)
		{
			// Without a parent model no identifier counts as a state variable.
			if (!(Parent is Model))
				return false;
			var model = Parent as Model;
			return model.StateVariables.Any(sv => sv.Symbol.Equals(svString));
		}

		private bool IsMeasuredVariable(string mvString)
		{
			if (!(Parent is Model))
				return false;
			var model = Parent as Model;
			// Also true for any bare rate symbol like r7, so rate references in expressions get
			// brackets too.
			return model.MeasuredVariables.AssignmentBlocks.Any(ab => ab.Assignments.Any(a => a.Symbol == mvString))
					|| model.MeasuredVariables.NRBlocks.Any(nrb => nrb.NREntries.Any(b => b.Symbol == mvString))
					|| SomePattern.IsMatch(mvString);
		}

		#region ModelCodeProvider

		/// <summary>
		/// Gets or sets the parent.
		/// </summary>
		/// <value>
		/// The parent.
		/// </value>
		public INamespaceProvider Parent
		{
			get { return Model; }
			set { Model = value as Model; }
		}

		/// <summary>
		/// Gets the namespace.
		/// </summary>
		/// <returns>
		/// The namespace.
		/// </returns>
		public string GetNamespace()
		{
			return Parent.GetNamespace();
		}

		public IntegratedModel GetContainerIntegratedModel()
		{
			return Parent.GetContainerIntegratedModel();
		}

		public ProcessUnit GetContainerProcessUnit()
		{
			return Parent.GetContainerProcessUnit();
		}

		#endregion

		#region Implementation of ITypeInfoProvider

		/// <summary>
		/// Gets the type of the data.
		/// </summary>
		/// <value>
		/// The type of the data.
		/// </value>
		public DataType DataType
		{
			get { return DataType.REAL; }
		}

		/// <summary>
		/// Gets the type of the value. Either ARRAY or SCALAR.
		/// </summary>
		/// <value>
		/// The type of the value.
		/// </value>
		public ValueType ValueType
		{
			get { return _valueType; }
		}

		/// <summary>
		/// Gets the array dimension variables.
		/// </summary>
		/// <value>
		/// The array dimension variables.
		/// </value>
		public IList<string> ArrayDimensionVariables
		{
			get
			{
				IList<string> withQualifier = new List<string>();

				// Prefixes the C++ namespace only if the first entry lacks it; when already
				// qualified, the names are returned as they are.
				if (_arrayDimensionVariables.Count > 0 && !_arrayDimensionVariables[0].Contains(Common.StringToCPP(GetNamespace())))
				{
					foreach (string arrayDimensionVariable in _arrayDimensionVariables)
					{
						withQualifier.Add(Common.StringToCPP(GetNamespace()) + arrayDimensionVariable);
					}
				}
				else
				{
					withQualifier = new List<string>(_arrayDimensionVariables);
				}

				return withQualifier;
			}
		}

		public IList<string> InitialDimensions
		{
			get
			{
				ProcessUnit processUnit = Parent.Parent as ProcessUnit;


				// Looks up each dimension variable among the process unit's parameters and returns
				// their values; empty without a process unit.
				IList<string> dims = _arrayDimensionVariables
					.Where(item => processUnit != null)
					.SelectMany(item => processUnit.Parameters.ParameterEntries.Cast<ParentedList<Parameter>>(),
					(item, prms) => prms.FirstOrDefault(p => p.Symbol.Equals(item)))
					.Where(parameter => parameter != null)
					.Select(parameter => parameter.Value).ToList();


				return dims;
			}
		}

		/// <summary>
		/// Gets or sets the rules.
		/// </summary>
		/// <value>
		/// The rules.
		/// </value>
		public IList<string> Rules
		{
			get { return _rules; }
			set
			{
				_rules = value;
				// Assigning rules switches to the array value type only when array rules are
				// found.
				_arrayDimensionVariables = Common.GetArrayRules(Rules);
				if (_arrayDimensionVariables.Count > 0)
					_valueType = ValueType.ARRAY;
			}
		}

		#endregion

		#region Implementation of ICodeSurrounder

		/// <summary>
		/// Gets the level- as in hierarchy level (ranging from one to N). 
		/// This is convenient for provides surrounding code that needs to be unique (i.e. C++ variables for loop iteration) at each level.   
		/// </summary>
		/// <value>
		/// The level.
		/// </value>
		public int Level { get; private set; }

		/// <summary>
		/// Gets the loop expressions.
		/// </summary>
		/// <value>
		/// The loop expressions.
		/// </value>
		public IList<LoopExpression> LoopExpressions
		{
			get { return _loopExpressions; }
		}

		/// <summary>
		/// Called from within Surround to indicate whether the surrounding loop will be there.
		/// It is assumed that, if this function is called, the user is going to use the information
		/// in the loop expressions. Thus the name.
		/// </summary>
		/// <returns>
		/// A boolean indicating whether the surrounding loop expressions will be used.
		/// </returns>
		public bool CreateLoopExpressions()
		{
			// Loop expressions are built once; later calls reuse them.
			if (LoopExpressions.Any()) return true;
			var rowArrays = _rules.Where(r => ModelCodeBase.ArrayRulePattern.IsMatch(r)).ToList();
			if (rowArrays.Count < 1) return false;
			// An array rule like "[n][m]" is stripped to "n][m", then split on "]" into one loop
			// per dimension, each with its own indexer.
			string cpprule = rowArrays[0].Replace("[", "").Trim();
			if (cpprule.ElementAt(cpprule.Length - 1).Equals(']')) cpprule = cpprule.Remove(cpprule.Length - 1);
			List<string> bits = cpprule.Split(']').ToList();
			int index = 0;
			foreach (string s in bits)
			{
				LoopExpression le = new LoopExpression(StringConstants._Indexers.ElementAt(index), "1", Parent.GetNamespace() + s.Replace("[", "").Replace("]", ""));
				LoopExpressions.Add(le);
				index++;
			}
			return true;
		}

		public string Indent()
		{
			return "";
		}

		public string IndentBody()
		{
			return "";
		}

		/// <summary>
		/// Renders the surrounding code around the code exposed by the class implementing the ModelCodeProvider.
		/// 
		/// In this case, the method will only work correctly for dataComm and Rate Expressions,
		/// as the left hand side check is done in every iteration of the loop expressions. Adding expressions
		/// known to always evaluate to ModelCode through this method with rule indexed code will result in
		/// infinite loop nesting.
		/// </summary>
		/// <param name="modelCode">The model code.</param>
		/// <param name="strBuilder">The string builder.</param>
		public void Surround(ISortableModelCode modelCode, ref System.Text.StringBuilder strBuilder)
		{

			// Only code assigning a rate symbol gets loops; everything else is written bare to
			// avoid nesting loops again.
			if (!CodeHasRateLhId(modelCode))
			{
				modelCode.ToCPPString(ref strBuilder);
				return;
			}
			string header = "";
			string tail = "";
			foreach (LoopExpression le in LoopExpressions)
			{
				header += le.CreateHeader();
				tail += le.CreateTail();
			}
			strBuilder.Append(header);
			modelCode.ToCPPString(ref strBuilder);
			strBuilder.Append(tail);
		}

		private bool CodeHasRateLhId(ISortableModelCode modelCode)
		{
			return modelCode.GetLHSIdentifiers().Where(lhsId => RatePattern.IsMatch(lhsId.Symbol)).Any();
		}

		/// <summary>
		/// Replaces the indexed identifier.
		/// </summary>
		/// <param name="match">The match.</param>
		/// <returns></returns>
		public string ReplaceIndexedIdentifier(Match match)
		{
			// For indexers i and j this builds "i][j", which fills "[]" in the match to give
			// "[i][j]".
			string asString = "";
			for (int i = 0; i < LoopExpressions.Count; i++)
			{
				if (i == 0)
				{
					asString += LoopExpressions[i].Indexer;
					if (LoopExpressions.Count > 1)
						asString += "]";
				}
				if (i > 0 && i < LoopExpressions.Count - 1) asString += "[" + LoopExpressions[i].Indexer + "]";
				if (i == LoopExpressions.Count - 1 && i > 0) asString += "[" + LoopExpressions[i].Indexer;
			}
			asString = Common.StringToCPP(asString);
			// Inserts just after the first "[" of an empty bracket pair in the match.
			return match.Value.Insert(match.Value.IndexOf("[]") + 1, asString);
		}

		#endregion

		/// <summary>
		/// The copy has no parent model, rules or dimensions; only rows and their elements are
		/// copied.
		/// </summary>
		public GujerMatrix Clone()
		{
			var cloned = new GujerMatrix();
			foreach (GMRow row in Rows)
			{
				var l = row.Clone();
				foreach (GMRowElement rowElement in row.RowElements)
				{
					l.RowElements.Add(new GMRowElement(rowElement.StateVariable, rowElement.Expression));
				}
				cloned.Rows.Add(l);
			}
			return cloned;
		}
	}
}
