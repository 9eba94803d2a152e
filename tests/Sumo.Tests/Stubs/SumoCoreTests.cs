using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Sumo.Engine;
using Sumo.GUI.Main;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Logic.Plants;
using Sumo.Support.Initialization;
using Sumo.Translation;
using Sumo.Translation.Interfaces;
using Xunit;

namespace Sumo.Tests.Stubs
{
    public class SumoCoreTests
    {
        // The translator's model XML: system settings with values, variables with Sumo symbol and unit.
        private const string ModelXml =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<!--Translator settings: sort = True-->\n<model>\n" +
            "  <systemsettings>\n" +
            "    <systemparameter cname=\"Sumo__AlgebraicModel\" namespace=\"Sumo\" name=\"AlgebraicModel\" datatype=\"INT\" value=\"0\" />\n" +
            "    <systemparameter cname=\"Sumo__IntegratedModel\" namespace=\"Sumo\" name=\"IntegratedModel\" datatype=\"INT\" value=\"1\" />\n" +
            "    <systemparameter cname=\"Sumo__Plant__T\" namespace=\"Sumo\" name=\"T\" datatype=\"REAL\" value=\"12.5\" />\n" +
            "  </systemsettings>\n  <variabledefinitions>\n" +
            "    <variable cname=\"Sumo__Plant__T\" namespace=\"Sumo__Plant\" name=\"T\" datatype=\"REAL\" type=\"Parameter\" llimit=\"\" hlimit=\"\">\n" +
            "      <sumosymbol>T</sumosymbol>\n      <formatstring />\n      <unit>&#176;C</unit>\n    </variable>\n" +
            "    <variable cname=\"Sumo__Plant__tank__V\" namespace=\"Sumo__Plant__tank\" name=\"V\" datatype=\"REAL\" type=\"StateVariable\" dependsOn=\"Sumo__Plant__tank__dV_dt\">\n" +
            "      <sumosymbol>V</sumosymbol>\n      <formatstring />\n      <unit>m3</unit>\n    </variable>\n" +
            "  </variabledefinitions>\n  <codeblocks />\n</model>\n";

        [Fact]
        public void LoadCoreBindsEveryExportAndRefusesALibraryWithoutThem()
        {
            SumoCore core = new SumoCore();
            Assert.True(core.LoadCore("sumocore.dll"), core.LastError);
            Assert.True(core.CoreLoaded);
            core.CSumo_Destroy();

            SumoCore other = new SumoCore();
            Assert.False(other.LoadCore("slcompiler.dll"));
            Assert.Equal("csumo_create not found", other.LastError);
            Assert.False(other.LoadCore("no_such_core.dll"));
            Assert.Equal("Cannot load DLL", other.LastError);
        }

        [Fact]
        public void BuiltModelLoadsAndRunsToTheStopTimeWithDataComms()
        {
            string folder = Path.Combine(Path.GetTempPath(), "sumo-stubs-" + Guid.NewGuid().ToString("N"));
            if (SumoSettings.GUISettings.DPIHandler == null)
                SumoSettings.GUISettings.DPIHandler = new DPIHandler(new Form());
            if (!INIManager.Instance.ContainsKey("ModelDll_MaxSize"))
                INIManager.Instance["ModelDll_MaxSize"] = "100000000";
            BasicEnvironment environment = new BasicEnvironment();
            SumoCore core = new SumoCore();
            Assert.True(core.LoadCore("sumocore.dll"), core.LastError);
            ProtoEngine engine = new ProtoEngine(null, core);
            environment.Engine = engine;
            environment.WorkingTable = new WorkingTable(engine);
            BasicProject project = new BasicProject(environment);
            project.Create("stubs", folder, new ErrorManager());
            try
            {
                string xml = Path.Combine(folder, "stubs.xml");
                string model = Path.Combine(folder, "sumoproject.dll");
                File.WriteAllText(xml, ModelXml);
                SLCompilerDllWrapper compiler = new SLCompilerDllWrapper();
                Assert.True(compiler.Init());
                compiler.SetInputFile(xml);
                compiler.SetOutputFile(model);
                compiler.SetLinesSplit(0);
                compiler.SetBuildPath(folder);
                compiler.SetSourcePath(project.ProjectDataPath);
                Assert.Equal(CompilationResult.Succeed, compiler.SLCompile());

                Assert.True(engine.LoadModel(model, project.PlantSetup.Plant));
                Assert.True(engine.DynamicModel);
                Assert.False(engine.AlgebraicModel);
                Assert.Equal("°C", core.GetVariable("Sumo__Plant__T").Unit);
                // the load's initial run (stop time 0) ends with 530004, which initializes the model
                for (int i = 0; i < 500 && !engine.Initialized; i++)
                    Thread.Sleep(10);
                Assert.True(engine.Initialized);

                int datacomms = 0;
                double last = -1;
                ManualResetEvent finished = new ManualResetEvent(false);
                engine.CallbackEnded += (s, e) => { datacomms++; last = e.Time; };
                engine.SimulationFinished += (s, e) => finished.Set();
                engine.Start(86400000, 3600000);

                Assert.True(finished.WaitOne(10000));
                Assert.False(engine.IsRunning);
                Assert.True(datacomms >= 24);
                Assert.Equal(1.0, last);
                Assert.Equal(1.0, engine.GetStopTimeInDays());
                Assert.Equal(12.5, engine.GetCurrentValue("Sumo__Plant__T"));
            }
            finally
            {
                engine.UnloadModel();
                core.Stop();
                core.CSumo_Destroy();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void LicenceFileIsRefused()
        {
            SumoCore core = new SumoCore();
            Assert.True(core.LoadCore("sumocore.dll"), core.LastError);
            string demo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "demo.sumolic");
            Assert.True(File.Exists(demo));

            Assert.Equal(LicenseResult.Close, NoLicenseWindow.CheckLicense(core, @"HKEY_CURRENT_USER\SOFTWARE\Zenlania\Sumo16\", demo));
            Assert.NotEqual(0, core.CSumo_License_Is_Active());
            Assert.NotEqual("", core.CSumo_License_Machine_Identification_Code());
            core.CSumo_Destroy();
        }
    }
}
