/*
 * Turns a list of leveled if-block entries into nested model code blocks and files them in a code
 * container. Each entry becomes a block built either from its conditional assignments or, failing
 * those, from its array rows via ExcelParser tables. Entries are nested by Level, each under the
 * latest entry one level up, and the top-level blocks are wrapped in one block owned by this
 * object. The variable type for generated assignments comes from the code block name, and
 * namespace and container queries are forwarded to Parent.
 */
using SumoModelTranslator16.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace SumoModelTranslator16
{
	[ComVisible(false)]
	public class IfBlock : INamespaceProvider, IModelCodeProvider, ICodeSurrounder, ICodeNestingId, IGroupInfoProvider
	{
		public IfBlock()
		{
			NestingId = string.Empty;
			GroupInfo = string.Empty;
			IfBlockEntries = new ParentedList<IfBlockEntry>(this);
		}

		public string Description
		{
			get;
			set;
		}
		public CodeLocation CodeLocation
		{
			get;
			set;
		}

		public ParentedList<IfBlockEntry> IfBlockEntries
		{
			get;
			set;
		}

		/// <summary>
		/// Maps the code block name to a variable type: "RuleBase" gives ExpertKnowledge,
		/// "DataComm" and "Final" give Algebraic, and any other name gives SystemState.
		/// CodeLocation must be set first.
		/// </summary>
		VariableType VarTypeFromCodeLocation()
		{
			switch (CodeLocation.CodeBlockName)
			{
				case "RuleBase":
					return VariableType.ExpertKnowledge;
				case "DataComm":
					return VariableType.Algebraic;
				case "Final":
					return VariableType.Algebraic;
				default:
					return VariableType.SystemState;
			}
		}

		/// <summary>
		/// Adds exactly one block, at this object's CodeBlockName and Section, holding one block
		/// per top-level entry with deeper entries already nested inside them.
		/// </summary>
		public void FillIntegratedModelCode(ref ModelCodeContainer codeContainer)
		{
			var varType = VarTypeFromCodeLocation(); 

			List<IfNode> topLevelIfNodes = BuildIfNodeTree(varType);

			var currentCodes = new List<ISortableModelCode>();
			
			foreach (IfNode ifNode in topLevelIfNodes)
			{
				var block = new ModelCodeBlock(ifNode.CodeBlock.ModelCodes, ifNode.Entry, ifNode.Entry) { CodeLocation = CodeLocation };
				currentCodes.Add(block);
			}
			var currentCodeBlock = new ModelCodeBlock(currentCodes, this, this) { CodeLocation = CodeLocation };

			codeContainer.Add(CodeLocation.CodeBlockName, CodeLocation.Section, currentCodeBlock);
		}

		List<IfNode> BuildIfNodeTree(VariableType varType)
		{
			var topLevelIfNodes = new List<IfNode>();

			var ifNodesByLevel = new Dictionary<int, List<IfNode>>();

			foreach (IfBlockEntry entry in IfBlockEntries)
			{
				List<IfNode> parentLevelIfNodes;
				// The parent is the most recently added node at Level - 1, so entries must be
				// listed with each parent before its children. For levels 0,1,1,0,1 the second and
				// third entries nest under the first and the fifth under the fourth. When no node
				// exists at Level - 1, the node becomes top level.
				ifNodesByLevel.TryGetValue((int)(entry.Level - 1), out parentLevelIfNodes);

				IfNode parentIfNode = parentLevelIfNodes?.Last();

				if (! ifNodesByLevel.Keys.Contains(entry.Level))
				{
					ifNodesByLevel[entry.Level] = new List<IfNode>();
				}

				var node = new IfNode() { Entry = entry, CodeBlock = ToModelCodeBlock(entry, varType) };

				if (parentIfNode == null)
				{
					topLevelIfNodes.Add(node);
				}
				else
				{
					// Nesting is stored by adding the child's block to the parent block's
					// ModelCodes list.
					parentIfNode.CodeBlock.ModelCodes.Add(node.CodeBlock);
				}

				// The node is recorded only after it is attached, so later deeper entries can find
				// it as their parent.
				ifNodesByLevel[entry.Level].Add(node);
			}
			return topLevelIfNodes;
		}

		ModelCodeBlock ToModelCodeBlock(IfBlockEntry entry, VariableType varType)
		{
			IList<ISortableModelCode> codes = new List<ISortableModelCode>();
			// Conditional assignments take precedence over array rows. An entry with neither gets
			// an empty block.
			if (entry.ConditionalCodes.Any())
			{
				codes = entry.ConditionalCodes.Select(asign => (ISortableModelCode) new ModelCode(new LeftHandSide(asign.Symbol, asign, asign.Rules, asign, varType, asign.Unit), asign.Expression, new CodeLocation(CodeLocation.CodeBlockName, CodeLocation.Section), this)).ToList();
			}
			else if (entry.ConditionalArrayCodes.Any())
			{
				codes = CreateArrayModelCodes(entry); 
			}

			return new ModelCodeBlock(codes, entry, entry) {CodeLocation = CodeLocation};
		}

		IList<ISortableModelCode> CreateArrayModelCodes(IfBlockEntry ifBlockEntry)
		{
			var context = new ExcelParser.TableEntityCreateContext
			{
				EntityCodeLocation = new CodeLocation(CodeLocation.CodeBlockName, CodeLocation.Section),
				Parent = this,
				EntityRows = ifBlockEntry.ConditionalArrayCodes
			};
			// The tables fill a separate container, and only the codes filed under this block's
			// CodeBlockName and Section are read back.
			ModelCodeContainer modelCodeContainer = null;
			modelCodeContainer = new ModelCodeContainer(ExcelParser.PlantInstance);
			var tables = ExcelParser.CreateCodeArrayTables(context);
			foreach (var table in tables)
				table.FillIntegratedModelCode(ref modelCodeContainer);
			return modelCodeContainer.ModelCodeCont[CodeLocation.CodeBlockName][CodeLocation.Section].ToList();
		}

		#region Nesting

		public INamespaceProvider Parent
		{
			get; set;
		}

		/// <summary>
		/// All three navigation calls forward to Parent, which must be set before they are used.
		/// </summary>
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

		#region Add Code

		public int Level
		{
			get;
			private set;
		}

		public IList<LoopExpression> LoopExpressions
		{
			get
			{
				// Returns a new empty list on every read, so items added to the result are not
				// kept.
				return new List<LoopExpression>();
			}
		}

		public bool CreateLoopExpressions()
		{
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
		/// Writes the model code's C++ text between two "//" marker lines, adding no condition or
		/// indentation of its own.
		/// </summary>
		public void Surround(ISortableModelCode modelCode, ref StringBuilder strBuilder)
		{
			strBuilder.Append("// if block start");
			strBuilder.Append("\n");

			modelCode.ToCPPString(ref strBuilder);
			strBuilder.Append("// if block end");
			strBuilder.Append("\n");
		}

		#endregion

		#region Nesting Id

		public string GroupInfo { get; set; }

		public string NestingId
		{
			get; set;
		}
		#endregion
	}
}
