using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ProcessCodeReader;
using ProcessCodeTranslator;
using Sumo.Logic.Models;
using Sumo.Logic.Plants;
using Sumo.Support.Initialization;
using Sumo.Tests.Translator;
using Utl;
using Xunit;

namespace Sumo.Tests.Data
{
    /// <summary>
    /// The shipped build folder (002_Sumo/Build) as Sumo uses it.
    /// </summary>
    public class ShippedBuildFolderTests
    {
        private static SumoCode Line(params string[] properties)
        {
            var line = new SumoCode();
            for (int i = 0; i < properties.Length; i += 2)
            {
                line.SetProperty(properties[i], properties[i + 1]);
            }
            return line;
        }

        /// <summary>
        /// What Sumo's palettes read from the shipped folder at start: the units the toolbox offers, by category, with
        /// their ports, and the INI's default model with its state variables.
        /// </summary>
        [Fact]
        public void PalettesOfferTheShippedUnitsAndTheDefaultModel()
        {
            GlobalSumo.Settings.SetSettings(null);
            var processCode = Path.Combine(ProcessCodeTree.ShippedBuildFolder, "Process code");

            UnitPalette.Instance().LoadPalette(new List<string> { Path.Combine(processCode, "Process units") });
            ModelPalette.Instance().LoadPalette(new List<string> { Path.Combine(processCode, "Model base") });

            // the toolbox lists the default prototype of every group (DrawingBoard.FillCategoryViewer)
            var offered = UnitPalette.Instance().MultiPUs.Values.Select(m => m.DefaultPrototype).Where(p => p != null)
                .ToDictionary(p => p.Shared.CompName, p => p);
            Assert.Equal(new[] { "Effluent", "Influent", "Tank" }, offered.Keys.OrderBy(k => k));
            Assert.Equal("Bioreactors", offered["Tank"].Shared.Category);
            Assert.Equal("Influent and effluent", offered["Influent"].Shared.Category);
            Assert.Equal(new[] { "out:Outp:L" }, offered["Influent"].Connectors.Select(c => c.OriginalName + ":" + c.CType + ":" + c.AType));
            Assert.Equal(new[] { "in:Inp:L", "out:Outp:L" }, offered["Tank"].Connectors.Select(c => c.OriginalName + ":" + c.CType + ":" + c.AType));
            Assert.Equal(new[] { "in:Inp:L" }, offered["Effluent"].Connectors.Select(c => c.OriginalName + ":" + c.CType + ":" + c.AType));
            Assert.Equal(100f, offered["Tank"].GetConnector("out").GUIPos.X);

            var model = ModelPalette.Instance().GetModel("Sumo1");
            Assert.True(model.EnsureLoaded());
            Assert.Equal(new[] { "SO", "SS", "XB" }, model.StateVariables.Rows.Select(sv => sv.Symbol));
        }

        /// <summary>
        /// A plant drawn from the palette's units (influent, tank, effluent joined by two pipes), with the INI's default
        /// model and the plantwide template, handed to the translator the way TranslatorWrapper.Translate builds it.
        /// </summary>
        [Fact]
        public void PlantDrawnFromTheShippedUnitsTranslates()
        {
            var processCode = Path.Combine(ProcessCodeTree.ShippedBuildFolder, "Process code");
            var output = Path.Combine(Path.GetTempPath(), "sumo-plant-" + System.Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                using (var logger = new SmtLogger())
                {
                    var translator = ProcessCodeTranslator.Translator.Create(new HashSet<string> { processCode }, logger);
                    translator.AddModel("MODEL", "Sumo1");
                    translator.SetGlobalAttributes(new List<SumoCode>());
                    var globals = new GroupedList<SumoCode>();
                    globals.Add("Scope(MODEL)", Line("Symbol", "G.SV", "Default", "Default", "$type", "Handling", "$info", "Scope(MODEL)"));
                    translator.SetGlobalHandlings(globals);
                    var root = translator.CreateRoot("Plant", "", pu => pu.SetModels(new List<SumoCode> { Line("Symbol", "MODEL", "$type", "Model") }));
                    root.SetCode(new List<SumoCode>());
                    root.SetParameters(new List<SumoCode>
                    {
                        Line("Symbol", "PAR", "Name", "MODEL.PAR.Name", "Default", "MODEL.PAR.Default", "Low limit", "\"MODEL.PAR.Low limit\"",
                             "High limit", "\"MODEL.PAR.High limit\"", "Unit", "MODEL.PAR.Unit", "$row", "SUMO")
                    });
                    root.SetInternalConnections(new List<SumoCode>
                    {
                        Line("Symbol", "Pipe1", "To", "Tank1..in", "From", "Influent1..out", "$type", "Internal connection"),
                        Line("Symbol", "Pipe2", "To", "Effluent1..in", "From", "Tank1..out", "$type", "Internal connection")
                    });
                    root.SetStructure(new List<SumoCode>
                    {
                        Line("Unit component", "Influent", "Unit name", "Influent1", "Models", "MODEL", "$guiId", "1"),
                        Line("Unit component", "Tank", "Unit name", "Tank1", "Models", "MODEL", "$guiId", "2"),
                        Line("Unit component", "Effluent", "Unit name", "Effluent1", "Models", "MODEL", "$guiId", "3")
                    });
                    translator.SetPlantwideCode(Path.Combine(processCode, "Templates", "plantwide template.xlsx"));
                    translator.LoadProcessUnit(root);
                    translator.SerializeToXml(output);
                }

                var model = XDocument.Load(output);
                // the names WorkingTable gives the core: Sumo__Plant__[unit__]model__symbol
                Assert.Equal("Parameter", ProcessCodeTree.VariableType(model, "Sumo__Plant__Sumo1__muH"));
                Assert.Equal("Parameter", ProcessCodeTree.VariableType(model, "Sumo__Plant__Tank1__Sumo1__muH"));
                Assert.Equal("StateVariable", ProcessCodeTree.VariableType(model, "Sumo__Plant__Tank1__XB"));
                var dataComm = ProcessCodeTree.Code(model, "DataComm", "1");
                Assert.Contains("Sumo__Plant__Pipe1__Q = Sumo__Plant__Influent1__Qin;", dataComm);
                Assert.Contains("Sumo__Plant__Effluent1__Q = Sumo__Plant__Pipe2__Q;", dataComm);
                Assert.Contains("Sumo__Plant__Effluent1__XB = Sumo__Plant__Pipe2__XB;", dataComm);
            }
            finally
            {
                File.Delete(output);
            }
        }
    }
}
