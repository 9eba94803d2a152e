using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using ProcessCodeReader;
using Sumo.GUI.Basic.Drawingboards;
using Sumo.GUI.Panels.ModelConfiguration;
using Sumo.GUI.Panels.ModelConfiguration.Commands;
using Sumo.Logic.Models;
using Sumo.Logic.Plants;
using Sumo.Logic.SystemCodes;
using Sumo.Logic.SystemCodes.Commands;
using Sumo.SumoExport;
using Sumo.Support.DataManipulation;
using Sumo.Support.Undomanager;
using Sumo.Tests.Core;
using Sumo.Tests.Translator;
using Sumo.Translation;
using Xunit;

namespace Sumo.Tests.Jobs
{
    /// <summary>
    /// Job 3, model setup: the model setup panel as MainForm.SplashInit sets it up (with the
    /// system code's model options), on the default project with a drawn plant. The commands the
    /// panel and MainForm make run through their own Execute, Undo and Redo, since the undo
    /// manager asks the licence.
    /// </summary>
    public class ModelSetupJobsTests
    {
        private static string Translated(JobsProgram p)
        {
            var translator = new TranslatorWrapper();
            Assert.True(translator.SetOutputFilePath(p.Project.ModelXmlPath));
            Assert.True(translator.SetPlantWideCodeFilePath(p.Project.GetPlantWideCodeFilePath()));
            Assert.True(translator.Translate(p.Table, new List<SumoCode>(), new List<SumoCode>()));
            return ProcessCodeTree.VariableType(XDocument.Load(p.Project.ModelXmlPath), "Sumo__Plant__Tank1__XB");
        }

        [Fact]
        public void GlobalModelModelOptionsStateVariableHandlingAndParametersReachTheTranslationAndTheCore()
        {
            using (var p = new JobsProgram())
            using (var window = new Form { ClientSize = new Size(1000, 700) })
            {
                // the default model as MainForm.SplashInit assigns it, with its parameters
                var paletteEnvironment = p.Table.ModelPalette.Environment;
                p.Table.ModelPalette.Environment = p.Environment;
                p.Table.AssignDefaultGlobalModel();
                p.DrawPlant();
                var options = new ModelOptionTableCollection();
                options.LoadSheet(new List<SumoCode>
                {
                    ModelOptionTests.Option("Model", "ADVANCED", "advancedmodel", null),
                    ModelOptionTests.Option("Model", "SUMO1", "model Sumo1", "default"),
                    ModelOptionTests.Option("Solids", "XBFIXED", "svhandling XB fixed", null),
                    ModelOptionTests.Option("Solids", "XBANY", "svhandling XB *", "default"),
                });
                options.Init(p.Project);
                var board = new BasicDrawingBoard { Dock = DockStyle.Fill };
                p.Environment.DrawingBoard = board;
                board.Init(p.Table);
                var msetup = new ModelSetup { Dock = DockStyle.Fill };
                window.Controls.Add(msetup);
                msetup.Init(p.Table, p.Engine, options);
                msetup.ConnectBDBToPanel(board);
                window.Show();
                ModelOptionTable model = options.Tables["Model"];
                ModelOptionTable solids = options.Tables["Solids"];
                // Init brings the model option in line with the global model
                Assert.Same(model.Table["SUMO1"], model.Selected);

                // another global model from the library, grouped with its option as
                // MainForm.msetup_ModelChanged groups them
                Model sumo1 = p.Table.GlobalModel;
                Model none = ModelPalette.Instance().GetModel("none");
                var change = new GroupCommand();
                change.AddCommand(new ChangeGlobalModelCommand(p.Project, p.Table, sumo1, none));
                change.AddCommand(new ChangeModelOptionCommand(p.Project, model, model.Table["ADVANCED"]));
                Assert.Same(none, p.Table.GlobalModel);
                Assert.Same(model.Table["ADVANCED"], model.Selected);
                change.Undo();
                Assert.Same(sumo1, p.Table.GlobalModel);
                Assert.Same(model.Table["SUMO1"], model.Selected);
                change.Redo();
                Assert.Same(none, p.Table.GlobalModel);
                change.Undo();

                // a state variable's handling, grouped with the option that names it as
                // stv_states_ValueChanged groups them; the translated tank follows
                StateVariable xb = sumo1.StateVariables.SVFromSumoSymbol["XB"];
                Assert.Equal("StateVariable", Translated(p));
                var handling = new GroupCommand();
                handling.AddCommand(new ChangeStateVariableHandlingCommand(p.Project, xb, "fixed"));
                handling.AddCommand(new ChangeModelOptionCommand(p.Project, solids, solids.Table["XBFIXED"]));
                Assert.Equal("fixed", xb.CurrentHandling(p.Table));
                Assert.Same(solids.Table["XBFIXED"], xb.HandlingSet);
                Assert.Equal("SystemState", Translated(p));
                handling.Undo();
                Assert.Equal("default", xb.ChosenHandling);
                Assert.Same(solids.Table["XBANY"], solids.Selected);
                Assert.Equal("StateVariable", Translated(p));
                handling.Redo();
                Assert.Equal("SystemState", Translated(p));
                handling.Undo();

                // a parameter of the global model and the same parameter of one unit, edited in
                // the tables (stv_tableView_ValueChanged) once the plant is built and started: the
                // core follows
                Assert.True(p.Build());
                // the cold start's input script names the model's parameters in the core, as
                // Simulate sends it
                foreach (string command in p.Table.GetInputCommandsForCore(p.Engine.Core, SCSType.ColdStart))
                    p.Engine.Core.CSumo_Command_Send(command);
                Parameter muH = sumo1.Parameters.ParameterByCppSymbol["muH"];
                double defaultValue = double.Parse(muH.DefaultValue, CultureInfo.InvariantCulture);
                // the core takes the command on its own thread
                bool Core(string name, double value) => JobsProgram.Pump(() => double.Parse(p.Engine.Core.CSumo_Var_Get(name), CultureInfo.InvariantCulture) == value, 5000);
                Assert.NotEqual(6.5, defaultValue);
                var global = new ChangeGlobalParameterCommand(p.Project, sumo1, muH, 6.5, null, p.Engine);
                JobsProgram.Run(global,
                    () => Assert.True(Core("Sumo__Plant__Sumo1__muH", 6.5)),
                    () => Assert.True(Core("Sumo__Plant__Sumo1__muH", defaultValue)));
                Assert.Equal("6.5", muH.Value);
                ProcUnit tank = p.Table.GetUnitByVisibleName("Tank1");
                JobsProgram.Run(new ChangeLocalParameterCommand(p.Project, tank, muH, 2.5, null, p.Engine),
                    () => Assert.True(Core("Sumo__Plant__Tank1__Sumo1__muH", 2.5)),
                    () => Assert.False(tank.CustomParameters.ContainsKey(muH)));
                Assert.True(Core("Sumo__Plant__Sumo1__muH", 6.5));
                // the unit's own value deleted from its table (stv_localparameters_RowDeleted): the
                // unit takes the global value again
                JobsProgram.Run(new RemoveLocalParameterCommand(p.Project, tank, muH, null, p.Engine),
                    () =>
                    {
                        Assert.False(tank.CustomParameters.ContainsKey(muH));
                        Assert.True(Core("Sumo__Plant__Tank1__Sumo1__muH", 6.5));
                    },
                    () => Assert.True(Core("Sumo__Plant__Tank1__Sumo1__muH", 2.5)));

                // the palette's model is shared by the tests that follow
                global.Undo();
                p.Table.ModelPalette.Environment = paletteEnvironment;
            }
        }
    }
}
