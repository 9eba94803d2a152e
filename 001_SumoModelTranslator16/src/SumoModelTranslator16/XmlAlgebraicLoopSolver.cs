/*
 * Builds the XML solver element for one algebraic loop section of an XmlDocument. The constructor
 * gathers, once, the left-hand identifiers of the section's loop breaker and of all its inheritant
 * loops, and both generators reuse that list. GenerateSolverNodeNew writes one input and one
 * output child element per identifier, while GenerateSolverNodeOld writes comma-joined input and
 * output attributes. Inputs name the variable with "_error" removed and outputs with "_error"
 * ensured, each prefixed pvt or pvtArray by value type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Utl;

namespace SumoModelTranslator16
{
    /// <summary>
    /// Creates newton raphson solver for algebraic loops
    /// </summary>
    internal sealed class XmlAlgebraicLoopSolver
    {
        /// <summary>
        /// Fixed at construction by ToList. Union keeps the section's own identifiers first and
        /// drops repeats under TypedIdentifier's equality.
        /// </summary>
        private readonly IEnumerable<TypedIdentifier> loopBreakers;
        private readonly string sectionKey;
        private readonly XmlDocument xmlDoc;

        public XmlAlgebraicLoopSolver(Dictionary<string, LoopSection> algSolverSettings, string sectionKey,
            XmlDocument xmlDoc)
        {
            this.sectionKey = sectionKey;
            this.xmlDoc = xmlDoc;

            // A sectionKey missing from algSolverSettings throws KeyNotFoundException.
            var loop = algSolverSettings[sectionKey];

            loopBreakers = loop.LoopBreaker.GetLHSIdentifiers().Union(
                     loop.AllInheritantLoops.SelectMany(childLoop => childLoop.LoopBreaker.GetLHSIdentifiers()
                          , (childLoop, id) => new { childLoop, id })
                          .Where(a => a.childLoop != null).Select(a => a.id)).ToList();
        }

        #region Implementation of ISolverNode

        public XmlNode GenerateSolverNodeNew()
        {
            var solverNode = xmlDoc.CreateElement("solver");
            // The attributes shared with XmlEquilibriumSolver come first, then all inputs, then
            // all outputs.
            XmlEquilibriumSolver.CreateSolverAttributes(solverNode);
            CreateInputNode(solverNode);
            CreateOutputNode(solverNode);
            return solverNode;
        }

        private void CreateInputNode(XmlNode solverNode)
        {
            foreach (var loopBreaker in loopBreakers)
            {
                var inputNode = solverNode.AppendChild(xmlDoc.CreateElement("input"));

                IdToAttribute(loopBreaker, inputNode);
                DefaultNRValuesToAttribute(inputNode);
            }
        }

        private void IdToAttribute(TypedIdentifier id, XmlNode node)
        {
            var typeAttr = node.Attributes.Append(xmlDoc.CreateAttribute("symbol"));
            // Replace removes "_error" anywhere in the name, so "x_error" gives "x".
            typeAttr.Value = string.Format("{0} {1}", (id.ValueType == ValueType.ARRAY ? "pvtArray " : "pvt "), id.CPPVariableName.Replace("_error",""));
        }

        private void DefaultNRValuesToAttribute(XmlNode node)
        {
            // Every input gets the same fixed initial value, lower bound 0 and upper bound 1e+30.
            var typeAttr = node.Attributes.Append(xmlDoc.CreateAttribute("initial"));
            typeAttr.Value = "Sumo__LoopBreakerDefault";

            typeAttr = node.Attributes.Append(xmlDoc.CreateAttribute("minimum"));
            typeAttr.Value = "0";

            typeAttr = node.Attributes.Append(xmlDoc.CreateAttribute("maximum"));
            typeAttr.Value = "1e+30";
        }

        private void CreateOutputNode(XmlNode solverNode)
        {
            foreach (var loopBreaker in loopBreakers)
            {
                var outputNode = solverNode.AppendChild(xmlDoc.CreateElement("output"));
                // The suffix is added only when missing: "x" gives "pvt x_error", and "x_error"
                // stays as is.
                var sym = string.Format("{0} {1}",
                    (loopBreaker.ValueType == ValueType.ARRAY ? "pvtArray" : "pvt"),
                    loopBreaker.CPPVariableName.EndsWith("_error") ? loopBreaker.CPPVariableName : loopBreaker.CPPVariableName + "_error");

                outputNode.Attributes.Append(xmlDoc.CreateAttribute("symbol")).Value = sym;
            }
        }

        public XmlNode GenerateSolverNodeOld()
        {
            var solverNode = xmlDoc.CreateElement("solver");
            XmlEquilibriumSolver.CreateSolverAttributes(solverNode);
            CreateInputAttribute(solverNode);
            CreateOutputAttribute(solverNode);
            return solverNode;
        }

        /// <summary>
        /// With a scalar x and an array y the attribute reads "pvt x,pvtArray y"; with no loop
        /// breakers it is empty.
        /// </summary>
        private void CreateInputAttribute(XmlElement nrSolverNode)
        {
            //NR the input attributes of newton raphson solver contains ALL the loop breaker inisgnal in all sub loops
            //so the outer sub loop may include the input signals like pvt P which is declared inside the inner sub loop
            nrSolverNode.Attributes.Append(xmlDoc.CreateAttribute("input")).Value =
                string.Join(",", loopBreakers.Select(id =>
                {
                    var attrValue = string.Format("{0} {1}",
                        (id.ValueType == ValueType.ARRAY ? "pvtArray" : "pvt"),
                        id.CPPVariableName.Replace("_error", ""));
                    return attrValue;
                }));
        }

        private void CreateOutputAttribute(XmlElement nrSolverNode)
        {
            // The same pair gives "pvt x_error,pvtArray y_error".
            nrSolverNode.Attributes.Append(xmlDoc.CreateAttribute("output")).Value =
                string.Join(",", loopBreakers.Select(id =>
                {
                    var attrValue = string.Format("{0} {1}",
                        (id.ValueType == ValueType.ARRAY ? "pvtArray" : "pvt"),
                        (id.CPPVariableName.EndsWith("_error")
                            ? id.CPPVariableName
                            : id.CPPVariableName + "_error"));

                    return attrValue;
                }));
        }
        #endregion
    }
}
