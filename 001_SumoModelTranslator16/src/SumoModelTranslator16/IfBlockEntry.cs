namespace SumoModelTranslator16
{
	using System.Collections.Generic;
	using System.Text;
	using System.Text.RegularExpressions;
	using SumoModelTranslator16.Interfaces;


	/// <summary>
	/// IfBlockEntry identifies the operator and condition in an if prototype.
	/// </summary>
	public class IfBlockEntry : INamespaceProvider, ICodeSurrounder
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="IfBlockEntry"/> class.
		/// </summary>
		public IfBlockEntry()
		{
			ListOfStringValues = new List<string>();
			ConditionalCodes = new ParentedList<SimpleAssignment>(this);
			ConditionalArrayCodes = new ParentedList<CodeArrayRow>(this);
			_conditionalIdentifiers = new List<string>();
			Operator = string.Empty;
			Condition = string.Empty;
		}

		/// <summary>
		/// Gets or sets the operator.
		/// </summary>
		/// <value>
		/// The operator.
		/// </value>
		public string Operator { get; set; }

		/// <summary>
		/// Gets or sets the level.
		/// </summary>
		/// <value>
		/// The level.
		/// </value>
		public int Level { get; set; }

		private IList<string> _conditionalIdentifiers;
		private string _condition;
		/// <summary>
		/// Gets or sets the condition.
		/// </summary>
		/// <value>
		/// The condition.
		/// </value>
		public string Condition
		{
			get { return _condition; }
			set
			{
				// Setting a condition rebuilds the identifier list and string literals from
				// scratch.
				_conditionalIdentifiers.Clear();
				_condition = value;
				_condition = _condition.Trim();
				// Converts each identifier to its C++ form and records it as a conditional
				// identifier.
				_condition = ModelCodeBase.IdentifierPattern.Replace(_condition, ReplaceWithCPPString);
				ListOfStringValues.Clear();
				var regex = @"""[^""]*""";
				// Collects every quoted literal with quotes and surrounding spaces removed.
				foreach (Match match in Regex.Matches(_condition, regex))
				{
					ListOfStringValues.Add(match.Value.Trim().Replace("\"", string.Empty).Trim());
				}
			}
		}

		public IList<string> ListOfStringValues
		{
			get;
			set;
		}

		public string ReplaceWithCPPString(Match match)
		{
			// The exponent letter and pow are converted but not recorded as identifiers.
			if (match.Value.ToUpper() != "E" && match.Value != "pow")
				_conditionalIdentifiers.Add(match.Value);
			return Common.StringToCPP(match.Value);
		}

		/// <summary>
		/// Gets or sets the conditional codes.
		/// </summary>
		/// <value>
		/// The conditional codes.
		/// </value>
		public ParentedList<SimpleAssignment> ConditionalCodes { get; set; }

		/// <summary>
		/// Gets or sets the conditional array codes.
		/// </summary>
		/// <value>
		/// The conditional array codes.
		/// </value>
		public ParentedList<CodeArrayRow> ConditionalArrayCodes { get; set; }


		#region Implementation of INamespaceProvider

		/// <summary>
		/// Gets or sets the parent.
		/// </summary>
		/// <value>
		/// The parent.
		/// </value>
		public INamespaceProvider Parent { get; set; }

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

		#region ICodeSurrounder

		/// <summary>
		/// Gets the loop expressions.
		/// </summary>
		/// <value>
		/// The loop expressions.
		/// </value>
		public IList<LoopExpression> LoopExpressions
		{
			// Returns a new empty list every time, so additions are never kept.
			get { return new List<LoopExpression>(); }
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
			// An entry without an operator adds no surrounding code.
			return Operator != "";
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
		/// </summary>
		/// <param name="modelCode">The model code.</param>
		/// <param name="strBuilder">The string builder.</param>
		public void Surround(ISortableModelCode modelCode, ref StringBuilder strBuilder)
		{
			// Writes "operator condition", then the wrapped code in braces; an else entry has an
			// empty condition.
			strBuilder.Append(Operator);
			strBuilder.Append(" ");
			strBuilder.Append(Condition);
			strBuilder.Append("\n");
			strBuilder.Append("{");
			strBuilder.Append("\n");
			modelCode.ToCPPString(ref strBuilder);
			strBuilder.Append("}");
			strBuilder.Append("\n");
		}

		internal IEnumerable<Identifier> GetConditionalIdentifiers()
		{
			IList<Identifier> identifiers = new List<Identifier>();
			foreach (string conditionalIdentifier in _conditionalIdentifiers)
			{
				identifiers.Add(new Identifier(conditionalIdentifier));
			}
			return identifiers;
		}

		#endregion
	}
}
