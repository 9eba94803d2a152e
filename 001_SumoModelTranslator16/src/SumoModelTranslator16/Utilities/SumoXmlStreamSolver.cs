/*
 * Streams solver elements to an XmlWriter and holds per-loop configuration.
 * SumoXmlStreamSolver.StreamToXml fixes the order of work. First a subclass's PrepareSolver queues
 * attributes, and the solver start element is written with them. Then StreamInput and StreamOutput
 * write the child elements, and finally the code is wrapped in CDATA and both elements are closed.
 * The algebraic, integrated and steady-state subclasses differ only in those attributes and in how
 * they derive input and output symbols. SumoXmlStream holds the element-writing helpers they
 * share. AlgebraicLoopConfiguration maps model code to loop settings, keyed by the scalar symbol
 * of the code's first left-hand identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SumoModelTranslator16.Interfaces;
using static SumoModelTranslator16.Utilities.SumoXmlStream;

namespace SumoModelTranslator16.Utilities
{
    public class AlgebraicLoopConfiguration
    {
        /// <summary>
        /// Keyed by the ScalarCPPSymbol of a code's first left-hand identifier; a later Add for the
        /// same symbol replaces the earlier entry.
        /// </summary>
        private readonly Dictionary<string, ConfigurationData> config = new Dictionary<string, ConfigurationData>();

        public struct ConfigurationData
        {
            public string SectionName;
            public string Target;
            public string Value;
            public string Minimum;
            public string Maximum;
        }

        public void Add(ISortableModelCode modelCode, ConfigurationData configData)
        {
            var lhsIds = modelCode.GetLHSIdentifiers();
            // Code without left-hand identifiers has no key, so it is ignored here, reported
            // absent by Contains and given default data by GetConfigData.
            if (lhsIds.Count == 0) {
                return;
            }

            string firstSymbol = lhsIds.First().ScalarCPPSymbol;
            this.config[firstSymbol] = configData;
        }

        public bool Contains(ISortableModelCode loopBreaker)
        {
            var lhsIds = loopBreaker.GetLHSIdentifiers();
            if (lhsIds.Count == 0) {
                return false;
            }

            string firstSymbol = lhsIds.First().ScalarCPPSymbol;
            return this.config.ContainsKey(firstSymbol);
        }

        public ConfigurationData GetConfigData(ISortableModelCode loopBreaker)
        {
            ConfigurationData output = new ConfigurationData();
            var lhsIds = loopBreaker.GetLHSIdentifiers();
            if (lhsIds.Count == 0) {
                return output;
            }

            string firstSymbol = lhsIds.First().ScalarCPPSymbol;
            // On a miss TryGetValue writes the default struct, so an unknown symbol yields a value
            // whose fields are all null.
            this.config.TryGetValue(firstSymbol, out output);
            return output;
        }
    }

    internal static class SumoXmlStream
    {
        internal static void WriteNode(XmlWriter writer, string name, params KeyValuePair<string, string>[] attributes)
        {
            writer.WriteStartElement(name);
            foreach (var item in attributes) {
                writer.WriteAttributeString(item.Key, item.Value);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Leaves the element open; the caller writes children and must close it with
        /// WriteEndElement.
        /// </summary>
        internal static void WriteStartNode(XmlWriter writer, string name, params KeyValuePair<string, string>[] attributes)
        {
            writer.WriteStartElement(name);
            foreach (var item in attributes) {
                writer.WriteAttributeString(item.Key, item.Value);
            }
        }

        internal static void WriteStartNode(XmlWriter writer, string name, IEnumerable<KeyValuePair<string, string>> attributes)
        {
            writer.WriteStartElement(name);
            foreach (var item in attributes) {
                writer.WriteAttributeString(item.Key, item.Value);
            }
        }

        internal static void WriteNode(XmlWriter writer, string name, IEnumerable<KeyValuePair<string, string>> attributes)
        {
            writer.WriteStartElement(name);
            foreach (var item in attributes) {
                writer.WriteAttributeString(item.Key, item.Value);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds one name/value pair for the WriteNode and WriteStartNode overloads.
        /// </summary>
        internal static KeyValuePair<TKey, TValue> CreateAttribute<TKey, TValue>(TKey key, TValue value)
        {
            return new KeyValuePair<TKey, TValue>(key, value);
        }
    }
    
    internal sealed class SumoXmlStreamAlgebraicSolver : SumoXmlStreamSolver
    {
        private readonly IEnumerable<SolverConfig> solverConfigItems;

        /// <summary>
        /// Collects the section's own loop plus every loop in AllInheritantLoops, then makes one
        /// entry per left-hand identifier of each loop breaker, paired with the loop it came from.
        /// The section must be a key of algSolverSettings.
        /// </summary>
        public SumoXmlStreamAlgebraicSolver(Dictionary<string, LoopSection> algSolverSettings, string section, string code, XmlWriter xml) : base(xml, code)
        {
            var currentSection = algSolverSettings[section];
            var loops = new List<LoopSection>() { currentSection };
            loops.AddRange(currentSection.AllInheritantLoops.Select(childSection => childSection));
            // ToList fixes the sequence once, so StreamInput and StreamOutput walk the same
            // entries in the same order and the n-th input pairs with the n-th output.
            this.solverConfigItems =
                loops                        
                    .SelectMany(s => s.LoopBreaker.GetLHSIdentifiers().Select(id => new SolverConfig() { Id = id, Section = s }))
                    .ToList();
        }

        private struct SolverConfig
        {
            public TypedIdentifier Id;
            public LoopSection Section;
        }

        protected override void PrepareSolver()
        {
            this.attributes.Add(CreateAttribute("type", "algebraic"));
            this.attributes.Add(CreateAttribute("name", "nr"));
            this.attributes.Add(CreateAttribute("parameter", "5,3.4"));
        }

        protected override void StreamInput()
        {
            base.StreamInput();

            foreach (var item in this.solverConfigItems) {
                WriteNode(this.xml, "input",
                    CreateAttribute("symbol", IdToInputAttribute(item.Id)),
                    CreateAttribute("initial", item.Section.LoopBreakerValue),
                    CreateAttribute("minimum", item.Section.LoopBreakerMinValue),
                    CreateAttribute("maximum", item.Section.LoopBreakerMaxValue)
                );
            }
        }
        protected override void StreamOutput()
        {
            base.StreamOutput();

            foreach (var item in this.solverConfigItems) {
                WriteNode(this.xml, "output",
                    CreateAttribute("symbol", IdToOutputAttribute(item))
                );
            }
        }

        private static string IdToInputAttribute(TypedIdentifier id)
        {
            string typePrefix = id.ValueType == ValueType.ARRAY ? "pvtArray " : "pvt ";
            // Every "_error" in the name is removed, so ns__x_error becomes ns__x.
            return $"{typePrefix} {id.CPPVariableName.Replace("_error", "")}";
        }

        private static string IdToOutputAttribute(SolverConfig cfg)
        {
            TypedIdentifier id = cfg.Id;
            // A non-empty Target replaces the identifier's own name, with trailing array notation
            // characters trimmed; the prefix still follows the identifier's value type.
            if (!string.IsNullOrEmpty(cfg.Section.Target))
            {
                string targetId = cfg.Section.Target.TrimEnd(ProcessCodeLexer.Constants.Expansion.ArrayNotationChars);
                string typePrefix2 = id.ValueType == ValueType.ARRAY ? "pvtArray " : "pvt ";
                return $"{typePrefix2} {targetId}";
            }

            string typePrefix = id.ValueType == ValueType.ARRAY ? "pvtArray " : "pvt ";
            // Without a target the name gets an "_error" suffix unless it already ends with one:
            // ns__x becomes ns__x_error, while ns__x_error stays as it is.
            return $"{typePrefix} {(id.CPPVariableName.EndsWith("_error") ? id.CPPVariableName : id.CPPVariableName + "_error")}";
        }
    }

    internal sealed class SumoXmlStreamIntegratedSolver : SumoXmlStreamSolver
    {
        private readonly string solver;
        private readonly string stepper;

        /// <summary>
        /// An unknown solver/stepper pair returns early and leaves solver and stepper null, which
        /// PrepareSolver then writes as the name and stepper values.
        /// </summary>
        public SumoXmlStreamIntegratedSolver(string solverCode, string stepperCode, string code, XmlWriter xml) : base(xml, code)
        {
            // Example: codes "2" and "3" give the key "2/3", which the catalog maps to solver rk5
            // with stepper dp5.
            string key = CreateKey(solverCode, stepperCode);
            string solverName;
            if (!solverCatalog.TryGetValue(key, out solverName))
            {
                return;
            }

            var solverPartz = solverName.Split(','); // splits "euler,fixed" into { "euler", "fixed" }
            this.solver = solverPartz[0];
            // Every catalog value holds two comma-separated parts, so index 1 exists for any key
            // that was found.
            this.stepper = solverPartz[1];
        }

        private static string CreateKey(string k1, string k2)
        {
            return k1 + "/" + k2;
        }

        /// <summary>Maps the #pragme solver/stepper settings in the model file to Sumo Solver syntax [math solver, stepper method] where the values apply</summary>
        private static readonly Dictionary<string, string> solverCatalog = new Dictionary<string, string> {
            { CreateKey("1", "1"), "euler,fixed" }, { CreateKey("1", "2"), "euler,double" },
            { CreateKey("2", "3"), "rk5,dp5" },
            { CreateKey("4", "4"), "bdf,bdf" },
            { CreateKey("6", "6"), "adams,adams" },
            { CreateKey("7", "7"), "radau,radau" }
        };
        protected override void PrepareSolver()
        {
            attributes.Add(CreateAttribute("type", "ode"));
            attributes.Add(CreateAttribute("name", this.solver));
            attributes.Add(CreateAttribute("stepper", this.stepper));
        }
    }

    internal abstract class SumoXmlStreamSolver
    {
        protected readonly XmlWriter xml;
        protected readonly string code;
        /// <summary>
        /// Holds the solver element's attributes until StreamToXml writes them; StreamInput and
        /// StreamOutput clear it afterwards.
        /// </summary>
        protected List<KeyValuePair<string, string>> attributes;

        protected abstract void PrepareSolver();

        internal SumoXmlStreamSolver(XmlWriter xml, string code)
        {
            this.xml = xml;
            this.code = code;
            this.attributes = new List<KeyValuePair<string, string>>();
        }

        /// <summary>
        /// Attributes must be queued before the start element is written, and inputs come before
        /// outputs inside it. Attributes added with AddAttribute before this call are written ahead
        /// of those from PrepareSolver; attributes added afterwards no longer reach the output.
        /// </summary>
        internal void StreamToXml()
        {
            PrepareSolver();
            WriteStartNode(this.xml, "solver", this.attributes);
            StreamInput();
            StreamOutput();
            this.xml.WriteStartElement("code", "");
            // The leading newline puts the code on its own line inside the CDATA section.
            this.xml.WriteCData(Environment.NewLine + this.code);
            this.xml.WriteEndElement();
            // Closes the solver element opened by WriteStartNode.
            this.xml.WriteEndElement();
        }

        internal void AddAttribute(string name, string value)
        {
            this.attributes.Add(CreateAttribute(name, value));
        }

        protected virtual void StreamInput()
        {
            // Overrides call this first, so the list no longer holds the solver element's
            // attributes.
            this.attributes.Clear();
        }

        protected virtual void StreamOutput()
        {
            this.attributes.Clear();
        }
    }

    /// <summary>
    /// Solver over every state variable of the container; each variable becomes an input
    /// immediately followed by the output naming its derivative.
    /// </summary>
    internal sealed class SumoXmlStreamSteadyStateSolver : SumoXmlStreamSolver
    {
        private readonly ISet<TypedIdentifier> stateVariables;

        public SumoXmlStreamSteadyStateSolver(ModelCodeContainer codeContainer, string code, XmlWriter xml) : base(xml, code)
        {
            this.stateVariables = codeContainer.GetSVIdentifiers();
        }

        /// <summary>
        /// True when there is at least one state variable, that is, when StreamToXml would write
        /// any input or output.
        /// </summary>
        public bool HasValues => this.stateVariables.Count > 0;

        protected override void PrepareSolver()
        {
            this.attributes.Add(CreateAttribute("type", "algebraic"));
            this.attributes.Add(CreateAttribute("name", "nr"));
            this.attributes.Add(CreateAttribute("parameter", "5,3.4"));
        }

        protected override void StreamInput()
        {
            base.StreamInput();
            foreach (TypedIdentifier sv in this.stateVariables) {
                string symbol = sv.CPPVariableName;
                string inputAttribute = SVToInputAttribute(symbol, sv.ValueType);
                WriteNode(this.xml, "input", 
                    CreateAttribute("symbol", inputAttribute),
                    CreateAttribute("initial", symbol + "_0"),
                    CreateAttribute("minimum", "Sumo__MinStateVar"),
                    CreateAttribute("maximum", "Sumo__MaxStateVar")
                );
                // The output is written inside the input loop; StreamOutput is not overridden, so
                // the base version only clears the attributes.
                WriteNode(this.xml, "output", CreateAttribute("symbol", SVToOutputAttribute(sv)));
            }
        }

        private string SVToInputAttribute(string svSymbol, ValueType svValueType)
        {
            // Always uses the array prefix; svValueType does not affect the result.
            return $"{"pvtArray "} {svSymbol}";
        }

        private string SVToOutputAttribute(TypedIdentifier sv)
        {
            string typePrefix = "pvtArray ";
            string svNamespace = sv.Parent.GetNamespace();
            string xtrapedSVName = sv.CPPVariableName.Replace(svNamespace, "");
            // Strips every occurrence of the namespace from the name and rebuilds it as namespace,
            // "d", remainder, "_dt". With namespace ns__ and name ns__X this gives ns__dX_dt.
            return $"{typePrefix} {svNamespace}d{xtrapedSVName}_dt";
        }
    }
}
