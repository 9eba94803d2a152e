/*
 * Stands for the C++ call to one equilibrium block's solver routine as a single sortable item. It
 * also reports which variables that block writes and reads, so the call can be ordered among other
 * code. The written (LHS) variables are gathered from the block's model codes and its
 * solver-config codes in the plant-wide code container. The read (RHS) variables are the block's
 * right-hand identifiers minus those it writes. Both lists are computed on first request and
 * cached, so later changes to the container are not seen. NormalizeCode passes normalization on to
 * the block's solver-config codes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using SumoModelTranslator16.Interfaces;
using System.Collections;

namespace SumoModelTranslator16 {
    class EquilibriumCall : ISortableModelCode
    {
        /// <summary>
        /// When this provider is null, GetLHSIdentifiers returns an empty list.
        /// </summary>
        private readonly INamespaceProvider _nameSpaceProvider;
        private string _block;
        public string Block { get { return _block; } set { _block = value; } }
        /// <summary>
        /// These caches stay null until the first call to GetLHSIdentifiers or GetRHSIdentifiers
        /// fills them.
        /// </summary>
        private List<TypedIdentifier> lhsIds;
        private List<Identifier> rhsIds;

        public EquilibriumCall(string block, INamespaceProvider unit, CodeLocation equCallLocation)
        {
            Block = block;
            _nameSpaceProvider = unit;
            CodeLocation = equCallLocation;
        }

        public IList<TypedIdentifier> GetLHSIdentifiers()
        {
            if (lhsIds != null) { return lhsIds; }
            // Without a provider, a fresh empty list is returned each time and nothing is cached,
            // so a later call still takes this branch.
            if (_nameSpaceProvider == null)
            {
                return new List<TypedIdentifier>();
            }

            ModelCodeContainer container = ExcelParser.PlantInstance.ModelCodeContainer;

            // Union drops duplicates shared by the block's model codes and its solver-config
            // codes. A null solver-config entry contributes no identifiers.
            lhsIds = container.ModelCodeCont["Equilibrium"][_block].
                SelectMany(modelCode => modelCode.GetLHSIdentifiers(), (modelCode, lhsId) => lhsId).
                Union(container.GetSolverConfigCodes("Equilibrium", _block).SelectMany(codes => codes == null ? Utl.Empty<TypedIdentifier>.Elements : codes.GetLHSIdentifiers(), (codes, lhsId) => lhsId)).ToList();
            return lhsIds;
        }

        public IList<Identifier> GetRHSIdentifiers()
        {
            if (rhsIds != null) { return rhsIds; }
            // Reads are filtered by C++ variable name against the block's own writes. For example,
            // if the block writes x from x and y, only y remains as an RHS identifier.
            var lhsCppVars = GetLHSIdentifiers().Select(lh => lh.CPPVariableName).ToList();
            ModelCodeContainer container = ExcelParser.PlantInstance.ModelCodeContainer;
            rhsIds = container.ModelCodeCont["Equilibrium"][_block].
                SelectMany(modelCode => modelCode.GetRHSIdentifiers(), (modelCode, rhsId) => new { modelCode, rhsId }).
                Where(a => !lhsCppVars.Contains(a.rhsId.CPPVariableName)).Select(a => a.rhsId).ToList().Distinct().ToList();
            return rhsIds;
        }

        public void ToCPPString(ref StringBuilder strBuilder) {
            IntegratedModel intModel = ExcelParser.PlantInstance;

            // With pH calculation disabled, nothing at all is emitted for this block.
            if (!intModel.GetPhCalculationEnabled())
            {
                return;
            }


            // For block "B1" this appends call_Equilibrium_B1_ode(); followed by a newline.
            strBuilder.Append("call_");
            strBuilder.Append("Equilibrium");
            strBuilder.Append("_");
            strBuilder.Append(this.Block);
            strBuilder.Append("_");
            strBuilder.Append("ode();\n");

            // In debug mode a cout line listing the LHS and RHS identifiers is appended after the
            // call.
            if (!intModel.SystemSettings.Debug) { return; }
            strBuilder.Append(string.Format("cout << \"LHS: {0} RHS:\" {1}{2} << endl;", Common.ToString(GetLHSIdentifiers()), Common.ToStringW(GetRHSIdentifiers()), "\n"));
        }



        /// <summary>
        /// Gives the same call text as ToCPPString but ignores the pH and debug settings.
        /// </summary>
        public override string ToString()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("call_");
            strBuilder.Append("Equilibrium");
            strBuilder.Append("_");
            strBuilder.Append(this.Block);
            strBuilder.Append("_");
            strBuilder.Append("ode();\n");
            return strBuilder.ToString();
        }

        public void NormalizeCode()
        {

            ModelCodeContainer codeContainer = _nameSpaceProvider.GetContainerIntegratedModel().ModelCodeContainer;
            // Both dictionary levels are checked before GetSolverConfigCodes is called, so blocks
            // without solver configuration are skipped.
            if (codeContainer.SolverConfig.ContainsKey("Equilibrium") && codeContainer.SolverConfig["Equilibrium"].ContainsKey(this.Block))
            {
                foreach (ISortableModelCode code in codeContainer.GetSolverConfigCodes("Equilibrium", this.Block))
                {
                    code.NormalizeCode();
                }
            }

        }

        /// <summary>
        /// To the sorter the call is fixed: it cannot be extended, nested or used to break a loop.
        /// Variable replacement on its right-hand side does nothing.
        /// </summary>
        public bool IsExtendable { get { return false; } }

        public bool IsCodeNestingExpression { get { return false; } }

        public CodeLocation CodeLocation { get; set; }

        public bool CanBeLoopbreaker
        {
            get { return false; }
        }

        public void ReplaceRightHandSideEquationVariable(string from, string to) { }
    }
}
