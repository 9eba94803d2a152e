/*
 * Builds algebraic "solver" elements with the fixed name "nr". Each input element names a variable
 * to solve for, and each output element names the symbol paired with it. XmlSteadyStateSolver
 * assembles an XmlDocument node from one of two sources: integrated identifiers whose names end in
 * "_dt", or variable elements already in the XML. It appends an input and then an output for each
 * state variable. SumoXmlStreamEquSolver instead writes through an XmlWriter by way of its base
 * class. It takes inputs from a section's equilibrium solver configuration, and outputs from the
 * configured targets that match model code in that same section.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SumoModelTranslator16.Interfaces;
using static SumoModelTranslator16.Utilities.SumoXmlStream;

namespace SumoModelTranslator16
{
    /// <summary>
    /// Each instance is built from either identifiers or XML variable nodes; generating reads
    /// whichever list was given.
    /// </summary>
    internal sealed class XmlSteadyStateSolver
    {
        /// <summary>
        /// Set only by the identifier constructor; each entry is a derivative identifier whose name
        /// ends in "_dt".
        /// </summary>
        private readonly List<TypedIdentifier> integratedSvs;
        /// <summary>
        /// Set only by the node constructor; whether it is null is what selects the branch in
        /// GenerateSolverNode.
        /// </summary>
        private readonly List<XmlNode> integratedSvNodes;
        /// <summary>
        /// Document that owns every element and attribute this class creates.
        /// </summary>
        private readonly XmlDocument xmlDoc;

        /// <summary>
        /// An instance from this constructor leaves integratedSvNodes null, so GenerateSolverNode
        /// works from the identifiers instead.
        /// </summary>
        private XmlSteadyStateSolver(List<TypedIdentifier> source, XmlDocument xmlDoc)
        {
            this.integratedSvs = source;
            this.xmlDoc = xmlDoc;
        }

        /// <summary>
        /// Node-based instance; integratedSvs stays null here, so GenerateSolverNode takes the node
        /// branch.
        /// </summary>
        private XmlSteadyStateSolver(List<XmlNode> source, XmlDocument xmlDoc)
        {
            this.integratedSvNodes = source;
            this.xmlDoc = xmlDoc;
        }

        /// <summary>
        /// Returns null instead of an empty solver when no "_dt" identifier exists, so callers must
        /// check the result.
        /// </summary>
        public static XmlSteadyStateSolver Create(ModelCodeContainer codeContainer, XmlDocument xmlDoc)
        {
            List<TypedIdentifier> integratedSvs =
                codeContainer.GetAllIdentifiers("Integrated", "1").Where(lhsId => lhsId.CPPVariableName.EndsWith("_dt")).ToList();
            return !integratedSvs.Any() ? null : new XmlSteadyStateSolver(integratedSvs, xmlDoc);
        }

        public static XmlSteadyStateSolver Create(XmlDocument xmlDoc)
        {
            // In XPath 1.0 a comparison against a missing attribute is false, so variables with no
            // datatype attribute are excluded along with REALARRAY ones.
            XmlNodeList integratedSvNodes =
                xmlDoc.DocumentElement.SelectNodes(
                    "//variable[@dependsOn and @datatype!='REALARRAY']");
            // Null when nothing matched; the node list is turned into a List so ForEach can walk
            // it in GenerateSolverNode.
            return integratedSvNodes.Count <= 0 ? null : new XmlSteadyStateSolver(integratedSvNodes.OfType<XmlNode>().ToList(), xmlDoc);
        }

        public XmlNode GenerateSolverNode()
        {
            XmlElement nrSolverNode = xmlDoc.CreateElement("solver");
            XmlEquilibriumSolver.CreateSolverAttributes(nrSolverNode);
            if (integratedSvNodes == null)
            {
                integratedSvs.ForEach(dt =>
                {
                    // "ns__dX_dt" is the derivative of "ns__X".
                    string name = dt.CPPVariableName.Substring(0, dt.CPPVariableName.Length - "_dt".Length);
                    // Removes the single character after the last "__", or the first character
                    // when there is no "__": "ns__dX" becomes "ns__X", and "dX" becomes "X".
                    name = name.Remove(name.LastIndexOf("__") < 0 ? 0 : name.LastIndexOf("__") + "__".Length, "d".Length);
                    // Input is the state variable and output is its derivative identifier,
                    // appended as a pair in that order.
                    CreateInputNode(nrSolverNode, new TypedIdentifier(name, null, null, VariableType.StateVariable, ""));
                    CreateOutputNode(nrSolverNode, dt);
                });
                return nrSolverNode;
            }
            integratedSvNodes.ForEach(svn =>
            {
                // The cname attribute supplies the state variable; the dependsOn attribute
                // supplies the symbol written as its output.
                var sv = new TypedIdentifier(svn.Attributes.GetNamedItem("cname").Value, null, null, VariableType.StateVariable, "");
                /* input */
                CreateInputNode(nrSolverNode, sv);

                /* output */
                var dependsOn = new TypedIdentifier(svn.Attributes.GetNamedItem("dependsOn").Value, null, null, VariableType.StateVariable, "");
                CreateOutputNode(nrSolverNode, dependsOn); ;
            });
            return nrSolverNode;
        }

        private void CreateInputNode(XmlNode solverNode, TypedIdentifier sv)
        {
            XmlNode inputNode = solverNode.AppendChild(xmlDoc.CreateElement("input"));
            // Symbol first, then initial, minimum and maximum, so each input element carries four
            // attributes.
            LhIdToAttribute(inputNode, sv);
            ValuesToAttribute(inputNode, sv);
        }

        private void LhIdToAttribute(XmlNode node, TypedIdentifier sv)
        {
            // Array-valued identifiers get the pvtArray prefix and all others get pvt, followed by
            // the C++ variable name.
            string typePrefix = sv.ValueType == ValueType.ARRAY ? "pvtArray " : "pvt ";
            node.Attributes.Append(xmlDoc.CreateAttribute("symbol")).Value = $"{typePrefix} {sv.CPPVariableName}";
        }

        private void ValuesToAttribute(XmlNode node, TypedIdentifier sv)
        {
            // The initial value is the same symbol with "_0" appended (ns__X gives ns__X_0); the
            // bounds are the fixed Sumo__MinStateVar and Sumo__MaxStateVar symbols.
            node.Attributes.Append(xmlDoc.CreateAttribute("initial")).Value = sv.CPPVariableName + "_0";
            node.Attributes.Append(xmlDoc.CreateAttribute("minimum")).Value = "Sumo__MinStateVar";
            node.Attributes.Append(xmlDoc.CreateAttribute("maximum")).Value = "Sumo__MaxStateVar";
        }

        private void CreateOutputNode(XmlNode solverNode, TypedIdentifier sv)
        {
            string typePrefix = sv.ValueType == ValueType.ARRAY ? "pvtArray " : "pvt ";
            XmlNode outputNode = solverNode.AppendChild(xmlDoc.CreateElement("output"));
            outputNode.Attributes.Append(xmlDoc.CreateAttribute("symbol")).Value = $"{typePrefix} {sv.CPPVariableName}";
        }
    }
}

namespace SumoModelTranslator16.Utilities
{
    /// <summary>
    /// Streams an algebraic solver for one equilibrium section; input and output elements are
    /// written only when that section has a solver configuration.
    /// </summary>
    internal sealed class SumoXmlStreamEquSolver : SumoXmlStreamSolver
    {
        private readonly ModelCodeContainer codeContainer;
        private readonly SolverConfiguration solverConfig;
        private readonly string section;

        public SumoXmlStreamEquSolver(ModelCodeContainer codeContainer, string section, string code, XmlWriter xml) : base(xml, code)
        {
            this.codeContainer = codeContainer;
            this.section = section;
            // TryGetValue leaves solverConfig null when the section has no configuration, and
            // StreamInput and StreamOutput test for that to write nothing.
            codeContainer.SolverConfig["Equilibrium"].TryGetValue(section, out this.solverConfig);
        }

        protected override void PrepareSolver()
        {
            this.attributes.Add(CreateAttribute("type", "algebraic"));
            this.attributes.Add(CreateAttribute("name", "nr"));
            // Same three attributes as XmlEquilibriumSolver.CreateSolverAttributes, but queued
            // here for the streamed start element.
            this.attributes.Add(CreateAttribute("parameter", "5,3.4"));
        }

        protected override void StreamInput()
        {
            // The base call clears the attribute list, which has already been written onto the
            // solver element.
            base.StreamInput();
            if (this.solverConfig == null) {
                return;
            }

            // Each configured code gives one input: its first left-hand identifier supplies the
            // symbol, and the NREntry containing it supplies initial, minimum and maximum. First
            // requires every code to have at least one left-hand identifier.
            foreach (var it in this.solverConfig.Codes.Select(mc => new { LhId = mc.GetLHSIdentifiers().First(), NREntry = ((ModelCodeBase)mc).Parent as NREntry }).ToList()) {
                WriteNode(this.xml, "input", CreateAttribute("symbol", LhIdToInputAttribute(it.LhId)), CreateAttribute("initial", it.NREntry.InitialValue), CreateAttribute("minimum", it.NREntry.Minimum), CreateAttribute("maximum", it.NREntry.Maximum));
            }
        }

        protected override void StreamOutput()
        {
            base.StreamOutput();
            if (this.solverConfig == null) {
                return;
            }
            // The first left-hand identifier of every model code in this equilibrium section, used
            // to resolve the configured targets.
            List<TypedIdentifier> modelCodeLhIds = this.codeContainer.ModelCodeCont["Equilibrium"][section]
                .Select(mcc => mcc.GetLHSIdentifiers().First())
                .ToList();
            foreach (var t in this.solverConfig.Targets) {
                TypedIdentifier modelCodeLhId = modelCodeLhIds.FirstOrDefault(v => v.CPPVariableName == t);
                if (modelCodeLhId == null) {
                    /* need to cover cases where the Model Code LhID was wrapped in '#' chars */
                    modelCodeLhId = modelCodeLhIds.FirstOrDefault(v => v.CPPSymbol == t);
                }
                // Targets that match neither a variable name nor a symbol produce no output
                // element.
                if (modelCodeLhId != null) {
                    WriteNode(this.xml, "output", 
                        CreateAttribute("symbol", LhIdToOutputAttribute(modelCodeLhId)));
                }
            }
        }

        private static string LhIdToInputAttribute(TypedIdentifier modelCodeLhId)
        {
            string typePrefix = modelCodeLhId.ValueType == ValueType.ARRAY ? "pvtArray " : "pvt ";
            return $"{typePrefix} {modelCodeLhId.CPPVariableName}";
        }
        /// <summary>
        /// Produces the same text as LhIdToInputAttribute.
        /// </summary>
        private static string LhIdToOutputAttribute(TypedIdentifier modelCodeLhId)
        {
            string typePrefix = modelCodeLhId.ValueType == ValueType.ARRAY ? "pvtArray " : "pvt ";
            return $"{typePrefix} {modelCodeLhId.CPPVariableName}";
        }
    }
}
