/*
 * Builds algebraic solver elements in an XmlDocument for one equilibrium section, in two layouts.
 * GenerateSolverNodeNew appends one input element per configured code, carrying the symbol and the
 * NREntry's initial, minimum and maximum. It then adds output elements for targets that match the
 * section's model code by variable name. GenerateSolverNodeOld instead packs all input symbols and
 * all output symbols into comma-separated attributes on the solver element itself, matching
 * targets by CPPSymbol. Both read the configuration from SolverConfig["Equilibrium"] and the code
 * from ModelCodeCont["Equilibrium"] under the same section key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SumoModelTranslator16.Interfaces;

namespace SumoModelTranslator16
{
    internal sealed class XmlEquilibriumSolver
    {
        private readonly ModelCodeContainer codeContainer;
        private readonly string sectionKey;
        private readonly XmlDocument xmlDoc;

        public  XmlEquilibriumSolver(ModelCodeContainer codeContainer, string sectionKey, XmlDocument xmlDoc)
        {
            this.codeContainer = codeContainer;
            this.sectionKey = sectionKey;
            this.xmlDoc = xmlDoc;
        }

        /// <summary>
        /// Hack generation to solve equilibrium equation issues in some models.
        /// </summary>
        public XmlNode GenerateSolverNodeNew()
        {
            XmlElement nrSolverNode = this.xmlDoc.CreateElement("solver");
            CreateSolverAttributes(nrSolverNode);

            SolverConfiguration solverConfig = CreateInputNode(nrSolverNode);
            // A null configuration means the section has none, so no outputs are added and the
            // solver has only its own attributes.
            if (solverConfig != null) {
                CreateOutputNode(nrSolverNode, solverConfig);
            }

            return nrSolverNode;
        }

        /// <summary>
        /// Static, and takes the document from the node's OwnerDocument, so XmlSteadyStateSolver
        /// can use it without an instance.
        /// </summary>
        public static void CreateSolverAttributes(XmlNode solverNode)
        {
            XmlDocument xmlDoc = solverNode.OwnerDocument;
            solverNode.Attributes.Append(xmlDoc.CreateAttribute("type")).Value = "algebraic";
            solverNode.Attributes.Append(xmlDoc.CreateAttribute("name")).Value = "nr";
            solverNode.Attributes.Append(xmlDoc.CreateAttribute("parameter")).Value = "5,3.4";
        }

        /// <summary>
        /// This method creates the retry paths for the equilibrium solvers (usually systems of equations not solved by model code file order in EPA)
        /// </summary>
        /// <param name="solverNode"></param>
        private SolverConfiguration CreateInputNode(XmlNode solverNode)
        {
            SolverConfiguration solverConfig = null;
            if (!codeContainer.SolverConfig["Equilibrium"].TryGetValue(sectionKey, out solverConfig)) {
                return solverConfig; // want the return value to reflect whether the init section actually had a #pragma solver comment
            }
            // Each configured code adds one input: the symbol comes from its first left-hand
            // identifier and the bounds from the NREntry containing it.
            foreach (var it in solverConfig.Codes.Select(mc => new { LhId = mc.GetLHSIdentifiers().First(), NREntry = ((ModelCodeBase) mc).Parent as NREntry }).ToList()) {
                XmlNode retrySrc = solverNode.AppendChild(xmlDoc.CreateElement("input"));
                LhIdToAttribute(it.LhId, retrySrc);
                NREntryToAttribute(it.NREntry, retrySrc);
            }
            return solverConfig;
        }

        private void LhIdToAttribute(TypedIdentifier modelCodeLhId, XmlNode node)
        {
            string typePrefix = modelCodeLhId.ValueType == ValueType.ARRAY ? "pvtArray " : "pvt ";
            node.Attributes.Append(xmlDoc.CreateAttribute("symbol")).Value = $"{typePrefix} {modelCodeLhId.CPPVariableName}";
        }

        private void NREntryToAttribute(NREntry nre, XmlNode node)
        {
            // Written after the symbol in the order initial, minimum, maximum.
            node.Attributes.Append(xmlDoc.CreateAttribute("initial")).Value = nre.InitialValue;
            node.Attributes.Append(xmlDoc.CreateAttribute("minimum")).Value = nre.Minimum;
            node.Attributes.Append(xmlDoc.CreateAttribute("maximum")).Value = nre.Maximum;
        }

        private void CreateOutputNode(XmlNode solverNode, SolverConfiguration solverConfig)
        {
            // The first left-hand identifier of each model code in the section; targets are
            // matched against these.
            List<TypedIdentifier> modelCodeLhIds = codeContainer.ModelCodeCont["Equilibrium"][sectionKey]
                .Select(mcc => mcc.GetLHSIdentifiers().First())
                .ToList();
            foreach (string t in solverConfig.Targets) {
                // Only an exact CPPVariableName match emits an output; unmatched targets are
                // skipped.
                TypedIdentifier tMatch = modelCodeLhIds.FirstOrDefault(v => v.CPPVariableName == t);
                if (tMatch != null) {
                    string typePrefix = tMatch.ValueType == ValueType.ARRAY ? "pvtArray " : "pvt ";
                    XmlNode outputVal = solverNode.AppendChild(xmlDoc.CreateElement("output"));
                    outputVal.Attributes.Append(xmlDoc.CreateAttribute("symbol")).Value =
                        $"{typePrefix} {tMatch.CPPVariableName}";
                }
            }
        }

        /// <summary>
        /// This code is for backward support of old model files that have the #pragma solver:equilibrium files.
        /// It generates a solver section where the input and output symbols are all placed in the solver 'tag'
        /// as opposed to sub 'tags' (<input... /> and <output .../>),
        /// </summary>
        public XmlNode GenerateSolverNodeOld()
        {
            XmlElement nrSolverNode = this.xmlDoc.CreateElement("solver");
            CreateSolverAttributes(nrSolverNode);
            SolverConfiguration config = CreateInputAttribute(nrSolverNode);
            CreateOutputAttribute(nrSolverNode, config);
            return nrSolverNode;
        }

        private SolverConfiguration CreateInputAttribute(XmlNode solverNode)
        {
            // Reads the configuration by indexer instead of TryGetValue, so the section is
            // expected to have one.
            SolverConfiguration solverConfig = this.codeContainer.SolverConfig["Equilibrium"][sectionKey];

            List<TypedIdentifier> modelCodeLhIds = solverConfig.Codes.Select(mc => mc.GetLHSIdentifiers().First() ).ToList();

            solverNode.Attributes.Append(xmlDoc.CreateAttribute("input")).Value =
                string.Join(", ", modelCodeLhIds.Select(scv => $"{(scv.ValueType == ValueType.ARRAY ? "pvtArray " : "pvt ")} {scv.CPPVariableName}"));
            return solverConfig;

        }

        private void CreateOutputAttribute(XmlNode solverNode, SolverConfiguration solverConfig)
        {
            List<TypedIdentifier> modelCodeLhIds = this.codeContainer.ModelCodeCont["Equilibrium"][sectionKey].Select(mcc => mcc.GetLHSIdentifiers().First()).ToList();

            // Empty results from TargetToOutput are filtered out before joining, so unmatched
            // targets leave no blank entries; when nothing matches, the attribute is empty.
            string output = string.Join(", ", solverConfig.Targets.Select(t => new {t, outputVal = TargetToOutput(modelCodeLhIds, t)}).Where(a => !string.IsNullOrEmpty(a.outputVal)).Select(a => a.outputVal));
            solverNode.Attributes.Append(xmlDoc.CreateAttribute("output")).Value = output;
        }

        /* the target declared wasn't hit using lowest common denominator (value & type) math so there's no output symbol */
        private string TargetToOutput(List<TypedIdentifier> modelCodeLhIds, string solverCfgTarget)
        {
            // Matches on CPPSymbol, unlike CreateOutputNode, which compares CPPVariableName.
            TypedIdentifier match = modelCodeLhIds.FirstOrDefault(v => v.CPPSymbol == solverCfgTarget);
            if (match == null) {
                return "";
            }
            string typePrefix = match.ValueType == ValueType.ARRAY ? "pvtArray " : "pvt ";
            return $"{typePrefix} {match.CPPVariableName}";
        }
    }
}
