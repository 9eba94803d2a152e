using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using ProcessCodeReader;
using Sumo.Engine;
using Sumo.Logic.Models;
using Sumo.Logic.Plants;
using Sumo.Logic.Plants.Commands;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Logic.SystemCodes;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Sumo.Tests.Translator;
using Sumo.Translation;
using Xunit;

namespace Sumo.Tests.Data
{
    /// <summary>
    /// The shipped build folder (002_Sumo/Build) as Sumo uses it.
    /// </summary>
    public class ShippedBuildFolderTests
    {
        /// <summary>
        /// The reader settings of a start (GlobalSumo.Settings.ProcessCode), with the logger the reader and translator
        /// get (SumoLogger.Init would also open the log file).
        /// </summary>
        private static void InitReaderSettings()
        {
            if (SumoLogger.XLSXLibLogger == null)
            {
                typeof(SumoLogger).GetProperty("XLSXLibLogger").SetValue(null, System.Activator.CreateInstance(typeof(SumoLogger), true));
            }
            GlobalSumo.Settings.SetSettings(null);
        }

        /// <summary>
        /// The shipped systemcode.xlsx read by SystemCodeParser, as Sumo reads it at start.
        /// </summary>
        [Fact]
        public void ShippedSystemCodeIsParsed()
        {
            InitReaderSettings();
            var parser = new SystemCodeParser();

            var systemCode = parser.Parse(Path.Combine(ProcessCodeTree.ShippedBuildFolder, "Process code", "System files", "systemcode.xlsx"));

            Assert.Equal(SystemCodeParser.EverythingOk, parser.LastError);
            Assert.Equal(new[] { "SO", "SS", "XB" }, systemCode.SpeciesConv.Parameters.Keys.OrderBy(k => k));
            Assert.Empty(systemCode.SumoConv);
            // the option ModelSetup remembers for the model library
            Assert.Equal("advancedmodel", systemCode.ModelOptions.Tables["Model"].Table["Advanced"].Value);
            Assert.Contains("SI", systemCode.UnitConverter.UnitSystems);
            Assert.Contains("in code", systemCode.UnitConverter.UnitSystems);
            Assert.Equal("1E-20", systemCode.Settings.ParameterBySymbol["SmallNumber"].DefaultValue);
            Assert.Empty(systemCode.Constants.ParameterBySymbol);
        }

        /// <summary>
        /// What Sumo's palettes read from the shipped folder at start: the units the toolbox offers, by category, with
        /// their ports, and the INI's default model with its state variables.
        /// </summary>
        [Fact]
        public void PalettesOfferTheShippedUnitsAndTheDefaultModel()
        {
            InitReaderSettings();
            var processCode = Path.Combine(ProcessCodeTree.ShippedBuildFolder, "Process code");

            // a second root holding a loose unit of the same name (without case) in another category: it is refused, and
            // it joins no group
            string other = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Other");
            Directory.CreateDirectory(other);
            File.Copy(Path.Combine(processCode, "Process units", "Bioreactors", "Tank.xlsx"), Path.Combine(other, "tank.xlsx"));
            UnitPalette.Instance().LoadPalette(new List<string> { Path.Combine(processCode, "Process units"), Path.GetDirectoryName(other) });
            ModelPalette.Instance().LoadPalette(new List<string> { Path.Combine(processCode, "Model base") });

            // the toolbox lists the default prototype of every group but the open-port unit the translation hangs on an
            // output without a pipe (DrawingBoard.FillCategoryViewer)
            var offered = UnitPalette.Instance().MultiPUs.Values.Select(m => m.DefaultPrototype).Where(p => p != null && p.Shared.CompName != "EmptyInput")
                .ToDictionary(p => p.Shared.CompName, p => p);
            Assert.True(UnitPalette.Instance().Units.ContainsKey("EmptyInput"));
            Assert.Equal(new[] { "Effluent", "Influent", "Tank" }, offered.Keys.OrderBy(k => k));
            Assert.Equal("Bioreactors", offered["Tank"].Shared.Category);
            Assert.DoesNotContain(UnitPalette.Instance().MultiPUs[" Tank"].ProcessUnits, u => u.Shared.Category == "Other");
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
        /// A plant drawn from the palette's units (influent, tank, effluent joined by two pipes) with the INI's default
        /// model and the plantwide template, translated by TranslatorWrapper as a build does it.
        /// </summary>
        [Fact]
        public void PlantDrawnFromTheShippedUnitsTranslates()
        {
            InitReaderSettings();
            var processCode = Path.Combine(ProcessCodeTree.ShippedBuildFolder, "Process code");
            UnitPalette.Instance().LoadPalette(new List<string> { Path.Combine(processCode, "Process units") });
            ModelPalette.Instance().LoadPalette(new List<string> { Path.Combine(processCode, "Model base") });

            var engine = new ProtoEngine(null, new SumoCore());
            var env = new BasicEnvironment();
            env.Engine = engine;
            env.WorkingTable = new WorkingTable(engine);
            // the settings without the registry: only the process code folders the translator searches
            env.Settings = (MixedSettingsMgr)FormatterServices.GetUninitializedObject(typeof(MixedSettingsMgr));
            typeof(MixedSettingsMgr).GetProperty("ProcessCodes").SetValue(env.Settings, new List<string> { processCode });
            var project = new BasicProject(env);
            project.PlantSetup = new BasicPlantSetup();
            project.PlantSetup.Plant = env.WorkingTable;
            var table = env.WorkingTable;
            table.NewDocument(project);
            var dataPath = Path.Combine(Path.GetTempPath(), "sumo-plant-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataPath);
            try
            {
                project.SetProjectDataPath(dataPath);
                project.SetPlantWideCodeFile(Path.Combine(processCode, "Templates", "plantwide template.xlsx"));
                table.GlobalModel = ModelPalette.Instance().GetModel("Sumo1");
                Assert.True(table.GlobalModel.EnsureLoaded());
                ProcUnit Draw(string component, string name)
                {
                    var pu = UnitPalette.Instance().Units[component].Clone(table);
                    pu.Name = name;
                    new AddUnitCommand(project, table, pu).Execute();
                    return pu;
                }
                var influent = Draw("Influent", "Influent1");
                var tank = Draw("Tank", "Tank1");
                var effluent = Draw("Effluent", "Effluent1");
                // the commands run as the undo manager runs them for the drawing board (it asks the licence first)
                void Connect(int id, string name, Connector output, Connector input)
                {
                    var pipe = new Pipe { Identifier = id, Output = output, Input = input, Name = name };
                    new PipeConnectCommand(project, table, pipe).Execute();
                }
                Connect(10, "Pipe1", influent.GetConnector("out"), tank.GetConnector("in"));
                Connect(11, "Pipe2", tank.GetConnector("out"), effluent.GetConnector("in"));

                var wrapper = new TranslatorWrapper();
                Assert.True(wrapper.SetOutputFilePath(project.ModelXmlPath));
                Assert.True(wrapper.SetPlantWideCodeFilePath(project.GetPlantWideCodeFilePath()));
                Assert.True(wrapper.Translate(table, new List<SumoCode>(), new List<SumoCode>()));

                var model = XDocument.Load(project.ModelXmlPath);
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
                Directory.Delete(dataPath, true);
            }
        }
    }
}
