/*
 * Normalizes, nests and expands the model code entries held in a ModelCodeContainer, keyed by
 * block and section. NormalizeCodeEntries calls NormalizeCode on every entry. It then rewrites
 * right-hand-side identifiers that no entry assigns, when they name plant constants.
 * TranslateToCPP first swaps each nesting expression for the code it points to, building a new
 * container and handing it back through the ref argument. Only when the system settings enable
 * expansion does it then expand extendable entries. Expansion copies an entry once per state
 * variable, parameter or measured variable, as the left-hand identifier's mode selects, and fills
 * InsertSum(...) calls with a sum over state variables; the lists come from a Model resolved from
 * the right-hand text, the containing process unit or a connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SumoModelTranslator16.Interfaces;

namespace SumoModelTranslator16
{
    /// <summary>
    /// This class handles the Left hand side and Right hand side of generated model code.
    /// The main tasks are expansion, nesting and cpp translation.
    /// </summary>
    public class ModelCodeHandler
    {
        /// <summary>
        /// Normalize model code entries by calling the NormalizeCode() function of each model code,
        /// then replace the right hand side expressions that are plant constants.
        /// For constants we want to replace them with the full constant namespace corresponding to the input symbol.
        /// </summary>
        /// <param name="codeContainer"></param>
        public static void NormalizeCodeEntries(ref ModelCodeContainer codeContainer)
        {
            //Left hand sides of all model codes
            foreach (var blockName in codeContainer.ModelCodeCont.Keys)
            {
                foreach (var section in codeContainer.ModelCodeCont[blockName].Keys)
                {
                    foreach (var modelCodeEntry in codeContainer.ModelCodeCont[blockName][section])
                    {
                        // The cancellation check can return partway through the loops, leaving
                        // earlier entries normalized and the constant replacement below not run at
                        // all.
                        if (ExcelParser.IsXmlGenerationCanceled) return;
                        modelCodeEntry.NormalizeCode();
                    }
                }
            }

            // The catalog is built only after every entry is normalized, and its keys are compared
            // with each right-hand identifier's CPPSymbol, so only identifiers that no entry in
            // the container assigns become constant candidates.
            var lhsIds = codeContainer.GetLhIdCatalog();

            foreach (var modelCode in codeContainer.GetAllModelCodes())
            {
                foreach (var rhsId in modelCode.GetRHSIdentifiers())
                {
                    if (!lhsIds.Keys.Contains(rhsId.CPPSymbol))
                        ReplaceAsConstant(rhsId, modelCode);
                }
            }
        }

        private static void ReplaceAsConstant(Identifier id, ISortableModelCode modelCode)
        {
            var systemSettings = ExcelParser.PlantInstance.SystemSettings;
            var parameter = Common.GetSymbol(id.Symbol);
            // Only symbols whose parameter part is one of the plant constants are rewritten; any
            // other unassigned identifier keeps its text.
            if (systemSettings.Constants.ContainsParameter(parameter))
            {
                var replaceWith = systemSettings.Constants.GetNamespace() + parameter;

                // The equation text is rewritten first, while id.Symbol still holds the old text
                // to search for; updating the identifier first would leave nothing to match in the
                // equation.
                modelCode.ReplaceRightHandSideEquationVariable(id.Symbol, replaceWith);
                id.Symbol = replaceWith;
            }

        }

        /// <summary>
        /// Returns flat list of expanded model codes using the state variables of LHS model code.
        /// </summary>
        /// <param name="modelCodes">Model codes to be expanded</param>
        /// <returns>Flat list of expanded model codes using state variables</returns>
        public static IEnumerable<ISortableModelCode> ExpandCodeEntries(IEnumerable<ISortableModelCode> modelCodes)
        {
            // Order is kept: an extendable entry is replaced in place by its expansions, and other
            // entries pass through as the same objects.
            List<ISortableModelCode> expandedModelCodes = new List<ISortableModelCode>();

            foreach (var modelCode in modelCodes)
            {
                if (modelCode.IsExtendable)
                {
                    expandedModelCodes.AddRange(Expand(modelCode));
                }
                else
                {
                    expandedModelCodes.Add(modelCode);
                }
            }
            return expandedModelCodes;
        }

        private static void ExpandCodeEntries(ModelCodeContainer codeContainer)
        {
            // The container is flattened to (block, section, entry) triples and regrouped by block
            // and section, so each group keeps its entries' order; ToList materializes everything
            // before the loop below writes into the dictionaries it was read from. Sections with
            // no entries form no group and stay as they were.
            var expandedModelCodeEntries =
                (from block in codeContainer.ModelCodeCont
                 from section in block.Value
                 from modelCode in section.Value
                 select new { Block = block.Key, Section = section.Key, SectionCode = modelCode })
                 .ToList()
                 .GroupBy(mci => new { mci.Block, mci.Section })
                 .Select(bsModelCodes => new
                 {
                     bsModelCodes.Key.Block,
                     bsModelCodes.Key.Section,
                     SectionCodes = (from bs in bsModelCodes
                                     let newModelCodes = (!bs.SectionCode.IsExtendable) ?
                                         new[] { bs.SectionCode } : Expand(bs.SectionCode)
                                     from mc in newModelCodes
                                     select mc).ToList()
                 }).ToList();
            foreach (var expandedModelCodeEntry in expandedModelCodeEntries)
            {
                codeContainer.ModelCodeCont[expandedModelCodeEntry.Block][expandedModelCodeEntry.Section] =
                    expandedModelCodeEntry.SectionCodes;
            }
        }

        /// <summary>
        /// Dispatch on the runtime type; an entry that is neither a ModelCode nor a ModelCodeBlock
        /// yields an empty list and is therefore dropped from the expanded output.
        /// </summary>
        private static IEnumerable<ISortableModelCode> Expand(ISortableModelCode modelCode)
        {
            List<ISortableModelCode> expandedModelCodes = new List<ISortableModelCode>();
            if (modelCode is ModelCode)
                expandedModelCodes.AddRange(Expand((ModelCode)modelCode));
            if (modelCode is ModelCodeBlock)
                expandedModelCodes.Add(Expand((ModelCodeBlock)modelCode));

            return expandedModelCodes;
        }

        private static ISortableModelCode Expand(ModelCodeBlock modelCodeBlock)
        {
            // Under an IfBlock only the direct children are expanded, each through the type
            // dispatch. Otherwise the recursive list from GetAllModelCodesRec is expanded, and
            // blocks found in it are expanded again. The new block keeps the surrounder, parent
            // and code location.
            if (modelCodeBlock.Parent is IfBlock)
            {
                var expandedCodeBlock = new List<ISortableModelCode>();
                foreach (var codeEntry in modelCodeBlock.ModelCodes)
                    expandedCodeBlock.AddRange(Expand(codeEntry));
                return new ModelCodeBlock(expandedCodeBlock, modelCodeBlock.CodeSurrounder, modelCodeBlock.Parent)
                {
                    CodeLocation = modelCodeBlock.CodeLocation
                };
            }
            var expandedCode = new List<ISortableModelCode>();
            foreach (var modelCode in modelCodeBlock.GetAllModelCodesRec())
            {
                if (modelCode is ModelCode)
                    expandedCode.AddRange(Expand((ModelCode)modelCode));
                if (modelCode is ModelCodeBlock)
                    expandedCode.Add(Expand((ModelCodeBlock)modelCode));
            }
            return new ModelCodeBlock(expandedCode, modelCodeBlock.CodeSurrounder, modelCodeBlock.Parent)
            {
                CodeLocation = modelCodeBlock.CodeLocation
            };
        }

        /// <summary>
        /// Balancing groups match "InsertSum" plus one parenthesized argument whose inner
        /// parentheses balance: '(' pushes Depth, ')' pops it, and (?(Depth)(?!)) fails when pushes
        /// remain. In "InsertSum(a*(b+c)) + d" the match is "InsertSum(a*(b+c))" and the group
        /// "arguments", which is group 1, is "(a*(b+c))", outer parentheses included.
        /// </summary>
        public static Regex InsertSumPattern = new Regex(@"InsertSum(?<arguments>\((?>[^()]+|\((?<Depth>)|\)(?<-Depth>))*(?(Depth)(?!))\))", RegexOptions.Compiled);

        private static IEnumerable<ISortableModelCode> Expand(ModelCode modelCode)
        {
            var expandedModelCodes = new List<ISortableModelCode>();

            switch (modelCode.LeftHandSide.LeftHandSideIdentifier.ExpansionMode)
            {
                case Identifier.ExpansionType.None: //Modelcode is not expanded, but it can have expanded code inside like Insert Sum(..., ...)...

                    var matches = InsertSumPattern.Matches(modelCode.RightHandSide.ToString());

                    if (matches.Count > 0)
                    {
                        foreach (Match match in matches)
                        {
                            // The expansion mode of the first extendable right-hand identifier
                            // decides how every InsertSum match in this entry is handled.
                            switch (modelCode.RightHandSide.ListOfExtendableCPPIdentifiers.FirstOrDefault().ExpansionMode)
                            {
                                case Identifier.ExpansionType.SV:
                                    // The left-hand symbol is extended for the lookup alone and
                                    // restored right after. With left symbol "X" and first
                                    // extendable symbol "Y", the state variables are looked up for
                                    // "X_Y" and the entry keeps "X".
                                    string originalLeftHandSideSymbol = modelCode.LeftHandSide.LeftHandSideIdentifier.Symbol;
                                    modelCode.LeftHandSide.LeftHandSideIdentifier.Symbol = modelCode.LeftHandSide.LeftHandSideIdentifier.Symbol + "_" + modelCode.RightHandSide.ListOfExtendableCPPIdentifiers.FirstOrDefault().Symbol;
                                    var summingStateVariables = GetStateVariablesToBeExpanded(modelCode).ToList();
                                    modelCode.LeftHandSide.LeftHandSideIdentifier.Symbol = originalLeftHandSideSymbol;
                                    Regex stateVariablePattern = ModelCode.LiquidOrGasSVPattern;
                                    string summingCode = "";
                                    foreach (var sv in summingStateVariables)
                                    {
                                        // Each state variable is substituted into the captured
                                        // argument text, parentheses included, through
                                        // LiquidOrGasSVPattern. With two state variables the text
                                        // becomes " + (arg with first) + (arg with second)".
                                        summingCode = summingCode + " + " + stateVariablePattern.Replace(match.Groups[1].ToString(), sv.Symbol);
                                    }
                                    // No state variables give the literal "0". Otherwise the
                                    // leading " + " sits inside the added parentheses as a unary
                                    // plus, as in "( + (a) + (b))".
                                    summingCode = string.IsNullOrEmpty(summingCode) ? "0" : string.Format("({0})", summingCode);
                                    // The count of 1 replaces only the first InsertSum left in the
                                    // current string. Because RightHandSide is reassigned on each
                                    // pass, successive matches fill successive occurrences from
                                    // left to right.
                                    modelCode.RightHandSide = new RightHandSide(InsertSumPattern.Replace(modelCode.RightHandSide.RightHandSideString, summingCode, 1));
                                    expandedModelCodes.Add(modelCode);
                                    break;
                                case Identifier.ExpansionType.CVAR:
                                    // A CVAR mode on the first extendable identifier stops all
                                    // expansion with an exception.
                                    throw new Exception("CVAR expansion in InsertSum expressions is not implemented yet.");
                                case Identifier.ExpansionType.None:
                                default:
                                    // With parameter or no expansion mode on the first identifier,
                                    // the entry is kept once without expanding the InsertSum.
                                    if (!expandedModelCodes.Contains(modelCode))
                                        expandedModelCodes.Add(modelCode);
                                    break;
                            }
                        }
                    }
                    else
                    {
                        expandedModelCodes.Add(modelCode); //There is no nested code
                    }
                    break;
                case Identifier.ExpansionType.SV: //Model code will be expanded for each state variable
                    // Copies whose symbol is listed in the left-hand side's ExpansionExempts are
                    // removed before expansion. An empty list, for example when no model is
                    // resolved, makes the entry vanish from the output.
                    var allStateVariables = GetStateVariablesToBeExpanded(modelCode);
                    allStateVariables.RemoveAll(sv => modelCode.LeftHandSide.ExpansionExempts.Contains(sv.Symbol));
                    foreach (var stateVariable in allStateVariables)
                    {
                        // Each copy starts from the unexpanded left-hand side and right-hand text,
                        // and ApplyExpansion then specializes it for one state variable.
                        var expandedModelCode = new ModelCode(modelCode.LeftHandSide, modelCode.RightHandSide.RightHandSideString,
                            modelCode.CodeLocation, modelCode.Parent);
                        expandedModelCode.ApplyExpansion(stateVariable);
                        expandedModelCodes.Add(expandedModelCode);
                    }
                    break;
                case Identifier.ExpansionType.PAR: //Model code will be expanded for each parameter
                    // Same pattern as the state variable case, one copy per non-exempt parameter
                    // of the resolved model.
                    var allParameters = GetParametersToBeExpanded(modelCode);
                    allParameters.RemoveAll(pr => modelCode.LeftHandSide.ExpansionExempts.Contains(pr.Symbol));
                    foreach (var parameter in allParameters)
                    {
                        var expandedModelCode = new ModelCode(modelCode.LeftHandSide, modelCode.RightHandSide.RightHandSideString,
                            modelCode.CodeLocation, modelCode.Parent);
                        expandedModelCode.ApplyExpansion(parameter);
                        expandedModelCodes.Add(expandedModelCode);
                    }
                    break;
                case Identifier.ExpansionType.CVAR: //Model code will be expanded for each measured variable
                    // Same pattern again, one copy per non-exempt measured variable of the
                    // resolved model.
                    var allMeasuredVars = GetMeasuredVarsToBeExpanded(modelCode);
                    allMeasuredVars.RemoveAll(cv => modelCode.LeftHandSide.ExpansionExempts.Contains(cv.Symbol));
                    foreach (var measuredVar in allMeasuredVars)
                    {
                        var expandedModelCode = new ModelCode(modelCode.LeftHandSide, modelCode.RightHandSide.RightHandSideString,
                            modelCode.CodeLocation, modelCode.Parent);
                        expandedModelCode.ApplyExpansion(measuredVar);
                        expandedModelCodes.Add(expandedModelCode);
                    }
                    break;

            }

            return expandedModelCodes;
        }

		/// <summary>
		/// These three helpers return an empty list when no model is resolved, so expansion then
		/// produces no entries for the code.
		/// </summary>
		private static List<StateVariable> GetStateVariablesToBeExpanded(ModelCode modelCode)
		{
			Model model = GetModel(modelCode);
			if (model != null)
			{
				return model.GetStateVariablesToBeExpanded(modelCode.LeftHandSide);
			}
			return new List<StateVariable>();
		}

		private static List<SimpleAssignment> GetMeasuredVarsToBeExpanded(ModelCode modelCode)
		{
			Model model = GetModel(modelCode);
			if (model != null)
			{
				return model.GetMeasuredVarsToBeExpanded(modelCode.LeftHandSide.LeftHandSideIdentifier);
			}
			return new List<SimpleAssignment>();
		}

		private static List<Parameter> GetParametersToBeExpanded(ModelCode modelCode)
		{
			Model model = GetModel(modelCode);
			if (model != null)
			{
				return model.GetParametersToBeExpanded(modelCode.LeftHandSide.LeftHandSideIdentifier);
			}
			return new List<Parameter>();
		}

		private static Model GetModel(ModelCode modelCode)
		{
			Model model;
			//Measurements on incoming streams are not normalized with STREAM_%i, but with MODEL_UNIT1PLENA
			if (modelCode.RightHandSide.RightHandSideString.Contains("MODEL_"))
			{
				ProcessUnit pu = modelCode.GetContainerProcessUnit();

				string modelName = Common.GetModelFromString(modelCode.RightHandSide.RightHandSideString);

				model = ExcelParser.CreateModel(pu.ModelNames[pu.ModelIds.IndexOf(modelName)]);
				model.ParentProcessUnit = pu;
				model.OverrideSVHandlingFrom(pu);
				model.Parent = pu;
			}
			else
			{
				model = modelCode.GetContainerProcessUnit().Model;
			}

			// A Connection parent overrides whatever model was resolved above, including a freshly
			// created one.
			if (modelCode.Parent is Connection) //For constraint connections
			{
				model = GetConnectionModel(modelCode.Parent as Connection);
			}

			return model;
		}

        /// <summary>
        /// A side with exactly one model decides, the from side first. Otherwise the entry feeding
        /// the from unit's input port is searched, and the search recurses upstream until a
        /// single-model side is found.
        /// </summary>
        private static Model GetConnectionModel(Connection connection)
        {
            Model model = null; //Do not resolve the exact model by default

            if (connection.FromPU == null) //check for unexpected case on new xml files
                throw new Exception("The input process unit of connection from " + connection.Name + 
                    " cannot be found. Please check the file where this connection is created.\n\n");

            if (connection.FromPU.ModelNames.Count == 1)
                model = connection.FromPU.Model;

            //If input side is multi, output to this model should be single
            else if (connection.ToPU.ModelNames.Count == 1)
            {
                model = connection.ToPU.Model;
            }
            else
            {
                // The matching entry is the one ending at this connection's from unit and from
                // port. When the unit itself has none, its parent process unit's connections are
                // searched instead.
                Connection connEntry = connection.FromPU.Connections.ConnectionEntries.FirstOrDefault(ce => ce.ToPortInternalName.Equals(connection.FromPortInternalName) &&
                    ce.ToPU.Name.Equals(connection.FromPU.Name));
                if(connEntry ==null)
                    //Leg connect fallback
                    connEntry = (connection.FromPU.Parent as ProcessUnit).Connections.ConnectionEntries.FirstOrDefault(ce => ce.ToPortInternalName.Equals(connection.FromPortInternalName) &&
                        ce.ToPU.Name.Equals(connection.FromPU.Name));

                model = GetConnectionModel(connEntry);
            }

            return model;
        }

        /// <summary>
        /// Translate model code to C++
        /// </summary>
        /// <param name="codeContainer"></param>
        /// <param name="functions"></param>
        /// <param name="systemSetting"></param>
        internal static void TranslateToCPP(ref ModelCodeContainer codeContainer, UniqDictionary<int, FunctionDefinition> functions, SystemSettings systemSetting)
        {
            if (ExcelParser.IsXmlGenerationCanceled) return;
            // Nesting runs before expansion so that code pulled in by nesting expressions is
            // expanded too; it also replaces the caller's container through the ref argument.
            ApplyCodeNesting(ref codeContainer);
            if (systemSetting.Expand) //Expand will be switched off for by Sumo
            ExpandCodeEntries(codeContainer);
        }

        private static void ApplyCodeNesting(ref ModelCodeContainer codeContainer)
        {
            // The rebuilt container takes the same integrated model and solver configuration.
            // Entries that are not nesting expressions are carried over as the same objects.
            var updatedCodeContainer = new ModelCodeContainer(codeContainer.IntegratedModel);
            updatedCodeContainer.SolverConfig = codeContainer.SolverConfig;
            foreach (var blockName in codeContainer.ModelCodeCont.Keys)
            {
                foreach (var section in codeContainer.ModelCodeCont[blockName].Keys)
                {
                    List<ISortableModelCode> newCodeEntries = new List<ISortableModelCode>();
                    foreach (var modelCodeEntry in codeContainer.ModelCodeCont[blockName][section])
                    {
                        if (modelCodeEntry.IsCodeNestingExpression)
                        {
                            newCodeEntries.AddRange(GetNestedCode(modelCodeEntry));
                        }
                        else
                        {
                            newCodeEntries.Add(modelCodeEntry);
                        }
                    }
                    updatedCodeContainer.ModelCodeCont[blockName][section] = newCodeEntries;
                }
            }
            // Replacing the ref argument means callers holding the old container reference keep
            // the unnested entries.
            codeContainer = updatedCodeContainer;
        }

        /// <summary>
        /// Only a ModelCode whose grandparent is a CodeContainer is resolved, through the insert id
        /// derived from its first left-hand symbol. Any other nesting entry yields an empty list
        /// and disappears from its section.
        /// </summary>
        private static IEnumerable<ISortableModelCode> GetNestedCode(ISortableModelCode iSortableModelCode)
        {
            List<ISortableModelCode> nestedCode = new List<ISortableModelCode>();

            //If ModelCode, add corresponding Code block
            if(iSortableModelCode is ModelCode)
            {
                ModelCode modelCode = iSortableModelCode as ModelCode;
                if(modelCode.Parent.Parent is CodeContainer)
                {
                    CodeContainer cc = modelCode.Parent.Parent as CodeContainer;
                    var lhsTypedIdentifier = modelCode.GetLHSIdentifiers().FirstOrDefault();
                    //modelCode.GetLHSIdentifiers().FirstOrDefault() should never be null, but to eliminate possible error
                    if (lhsTypedIdentifier != null)
                    {
                        nestedCode.AddRange(cc.GetModelCode(Common.GetInsertId(lhsTypedIdentifier.Symbol)));
                    }
                }
            }

            return nestedCode;
        }


    }
}
