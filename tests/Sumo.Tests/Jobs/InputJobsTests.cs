using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using Sumo.GUI.Basic.TableViews;
using Sumo.GUI.Basic.TableViews.ParameterDescriptors;
using Sumo.GUI.Panels.InputConfiguration;
using Sumo.GUI.Panels.InputConfiguration.Commands;
using Sumo.Logic.Models;
using Sumo.Logic.Plants;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Sumo.Tests.Charts;
using Sumo.Tests.Translator;
using Xunit;

namespace Sumo.Tests.Jobs
{
    /// <summary>
    /// The input setup: plant-wide constants and dynamic input tables, on a project with the shipped
    /// default model as its global model and that model loaded in the core stand-in. Commands run
    /// through their own Execute/Undo/Redo (UndoManager would ask the licence).
    /// </summary>
    [Collection("Sumo program")]
    public class InputJobsTests
    {
        private const string MuH = "Sumo__Plant__Sumo1__muH";

        private static ChartProject Project()
        {
            // the reader settings and logger of a start, as Data/ShippedBuildFolderTests sets them
            if (SumoLogger.XLSXLibLogger == null)
                typeof(SumoLogger).GetProperty("XLSXLibLogger").SetValue(null, Activator.CreateInstance(typeof(SumoLogger), true));
            GlobalSumo.Settings.SetSettings(null);
            string processCode = Path.Combine(ProcessCodeTree.ShippedBuildFolder, "Process code");
            ModelPalette.Instance().LoadPalette(new List<string> { Path.Combine(processCode, "Model base") });
            ChartProject cp = new ChartProject("Sumo1__muH");
            // the settings without the registry: only the process code folders the expander searches
            cp.Environment.Settings = (MixedSettingsMgr)FormatterServices.GetUninitializedObject(typeof(MixedSettingsMgr));
            typeof(MixedSettingsMgr).GetProperty("ProcessCodes").SetValue(cp.Environment.Settings, new List<string> { processCode });
            cp.Environment.UnitExpander.RefreshExpander(cp.Project);
            ModelPalette.Instance().Environment = cp.Environment;
            cp.Project.SetPlantWideCodeFile(Path.Combine(processCode, "Templates", "plantwide template.xlsx"));
            cp.Project.PlantSetup.Plant.GlobalModel = ModelPalette.Instance().GetModel("Sumo1");
            Assert.True(ModelPalette.Instance().EnsureLoad(cp.Project.PlantSetup.Plant.GlobalModel));
            return cp;
        }

        private static double CoreValue(ChartProject cp, double expected)
        {
            SpinWait.SpinUntil(() => double.Parse(cp.Environment.Engine.Core.CSumo_Var_Get(MuH), CultureInfo.InvariantCulture) == expected, 5000);
            return double.Parse(cp.Environment.Engine.Core.CSumo_Var_Get(MuH), CultureInfo.InvariantCulture);
        }

        [Fact]
        public void AConstantIsSetInTheCoreAndResetToItsDefault()
        {
            using (ChartProject cp = Project())
            {
                WorkingTable plant = cp.Project.PlantSetup.Plant;
                // the cold start script names every parameter after its core variable
                plant.WriteScriptForCore(cp.Project.ProjectDataPath, "script_ColdStart.scs", cp.Environment.Engine.Core, SCSType.ColdStart);
                Parameter muH = plant.GlobalModel.Parameters.ParameterBySymbol["muH"];
                double def = SumoConverter.ToDouble(muH.DefaultValue);

                var set = new ChangeSetParameterValueCommand(cp.Project, muH, def * 2 + 1, null, cp.Environment.Engine);
                set.Execute();
                Assert.Equal(def * 2 + 1, SumoConverter.ToDouble(muH.Value));
                Assert.Equal(def * 2 + 1, CoreValue(cp, def * 2 + 1));

                // the reset button puts every row of the shown table back to its default, and the
                // panel turns each change into a value command
                TableViewParameter row = TableViewParameter.FromParameter(muH);
                ParameterDescriptor.Instance.Reset(row);
                var reset = new ChangeSetParameterValueCommand(cp.Project, muH, row.Value, null, cp.Environment.Engine);
                reset.Execute();
                Assert.Equal(muH.DefaultValue, muH.Value);
                Assert.True(muH.IsDefault());
                Assert.Equal(def, CoreValue(cp, def));

                reset.Undo();
                Assert.Equal(def * 2 + 1, CoreValue(cp, def * 2 + 1));
                reset.Redo();
                Assert.Equal(muH.DefaultValue, muH.Value);
                Assert.Equal(def, CoreValue(cp, def));
            }
        }

        [Fact]
        public void ADynamicTableIsPastedDisabledAndDeletedWithUndo()
        {
            using (ChartProject cp = Project())
            using (Form window = new Form())
            using (DataInputForm form = new DataInputForm())
            using (ListBox list = new ListBox())
            {
                WorkingTable plant = cp.Project.PlantSetup.Plant;
                window.Controls.Add(form);
                window.Controls.Add(list);
                window.Show();
                // as InputDynamicSetup joins its form with no unit selected: the table is the plant's
                form.WorkingTable = plant;
                form.Engine = cp.Environment.Engine;
                form.OwnerProcUnit = -1;
                InputDataTable added = null;
                // what the panel's dif_data_NewInputData hands the undo manager (which asks the licence)
                form.NewInputData += (s, e) =>
                {
                    form.InputData.Project = cp.Project;
                    var add = new AddDynamicDataTableCommand(form.InputData, null, cp.Project);
                    add.Execute();
                    added = form.InputData;
                };

                Clipboard.SetText("time\tSumo1..muH\r\n\r\n0\t3\r\n1\t?\r\n2\t4\r\n");
                ((Button)form.Controls.Find("bt_paste", true).Single()).PerformClick();

                Assert.NotNull(added);
                Assert.Equal(new[] { added }, plant.PlantDynamics);
                Assert.Equal("Table0", added.Name);
                // the header names the global model's parameter
                Assert.Equal("muH", added.Columns[1].ParameterSumoSymbol);
                Assert.Equal("Sumo1", added.Columns[1].OwnerModel.Name);
                // written for the core in the project's data folder and loaded
                Assert.Equal(Path.Combine(cp.Project.ProjectDataPath, "Plant_Table0.tsv"), added.Filename);
                string[] written = File.ReadAllLines(added.Filename);
                Assert.Equal(4, written.Length);
                // the column is named after the core variable the table drives
                Assert.Equal("Sumo__Time\t" + MuH, written[0]);
                Assert.EndsWith("\t3", written[1]);
                Assert.EndsWith("\t?", written[2]);
                Assert.True(added.Loaded);

                var disable = new ToggleEnabledInputTableCommand(added, false, cp.Environment.Engine, cp.Project);
                disable.Execute();
                Assert.False(added.Enabled);
                Assert.False(added.Loaded);
                disable.Undo();
                Assert.True(added.Enabled);
                Assert.True(added.Loaded);
                disable.Redo();
                Assert.False(added.Loaded);
                disable.Undo();

                list.Items.Add(added.Name);
                list.SelectedIndex = 0;
                var delete = new CommandDeleteInputTable(cp.Project, null, list, form, cp.Environment.Engine);
                string file = added.Filename;
                delete.Execute();
                Assert.Empty(plant.PlantDynamics);
                Assert.Empty(list.Items);
                Assert.False(File.Exists(file));
                Assert.Null(form.InputData);

                delete.Undo();
                Assert.Equal(new[] { added }, plant.PlantDynamics);
                Assert.Equal(new object[] { "Table0" }, list.Items.Cast<object>());
                Assert.Same(added, form.InputData);
                Assert.True(File.Exists(file));
                Assert.True(added.Loaded);

                delete.Redo();
                Assert.Empty(plant.PlantDynamics);
                Assert.False(File.Exists(file));
            }
        }
    }
}
