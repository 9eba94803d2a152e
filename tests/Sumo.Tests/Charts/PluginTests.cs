/*
 * Tests for the bundled plugins and the external plugin loader. The PUConverter test writes a
 * temporary TSV, calls the private LoadTSV by reflection and checks which palette entries were
 * mapped. The RecycleChecker tests build a plant with a two-unit loop and check which units
 * Explore reports as having no way out. The loader test copies this test assembly into a plugin
 * folder, points Plugin_Directory at it and initializes the loader twice. RecordingPlugin counts
 * its Initialize calls, so a double initialization would show.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Sumo.Logic.Models;
using Sumo.Logic.Plants;
using Sumo.Logic.Plants.Commands;
using Sumo.Plugins;
using Sumo.Plugins.PUConverter;
using Sumo.Plugins.RecycleChecker;
using Sumo.Support.Initialization;
using Sumo.SumoExport;
using Xunit;

namespace Sumo.Tests.Charts
{
    // The program\'s singletons (undo manager, variables pool, palettes) are shared, so these run one at a time.
    [Collection("Sumo program")]
    public class PluginTests
    {
        [Fact]
        public void PUConverterMapsEachTsvNameOntoTheExistingUnitAndModel()
        {
            // A unique name keeps this test's entries apart from others in the shared palettes;
            // the test never removes them.
            string known = "Known" + Guid.NewGuid().ToString("N");
            ProcUnit unit = new ProcUnit();
            Model model = new Model();
            UnitPalette.Instance().Units[known] = unit;
            ModelPalette.Instance().AddModel(known, model);
            string tsv = Path.GetTempFileName();
            // The file holds two mapping lines with a blank line between them. The first maps PU_
            // plus the name onto the name registered above as both a unit and a model. The second
            // maps PC_ plus the name onto NoSuchUnit.
            File.WriteAllText(tsv, "PU_" + known + "\t" + known + "\n\n  PC_" + known + "\tNoSuchUnit\n");
            try
            {
                // The TSV load that GUILoaded runs at startup and the Debug menu item runs on a chosen file.
                typeof(PUConverterMain).GetMethod("LoadTSV", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new PUConverterMain(), new object[] { tsv });

                // The unit palette key is lower-cased ("pu_..."), while the model palette keeps
                // "PU_..." as written.
                Assert.Same(unit, UnitPalette.Instance().Units["pu_" + known]);
                Assert.Same(model, ModelPalette.Instance().GetModel("PU_" + known));
                // The line naming the unknown unit adds nothing to either palette.
                Assert.False(UnitPalette.Instance().Units.ContainsKey("PC_" + known));
                Assert.Null(ModelPalette.Instance().GetModel("PC_" + known));
            }
            finally
            {
                File.Delete(tsv);
            }
        }

        /// <summary>
        /// Influent -> Tank -> Effluent, and two units that feed each other in a loop without exit.
        /// </summary>
        private static ProcUnit[] LoopPlant(ChartProject cp, int loopOutputs)
        {
            ProcUnit influent = cp.AddUnit("Influent", 0, 1);
            ProcUnit tank = cp.AddUnit("Tank", 1, 1);
            ProcUnit effluent = cp.AddUnit("Effluent", 1, 0);
            ProcUnit loop1 = cp.AddUnit("LoopA", 1, 1);
            ProcUnit loop2 = cp.AddUnit("LoopB", 1, loopOutputs);
            cp.Connect(influent, tank);
            cp.Connect(tank, effluent);
            cp.Connect(loop1, loop2);
            cp.Connect(loop2, loop1);
            return new[] { loop1, loop2 };
        }

        [Fact]
        public void RecycleCheckerFindsTheUnitsWithNoWayOut()
        {
            using (ChartProject cp = new ChartProject())
            {
                // With one output on LoopB, the two loop units only feed each other, so both are
                // reported. The Influent, Tank and Effluent chain reaches an end and is not
                // reported.
                ProcUnit[] loop = LoopPlant(cp, 1);
                RecycleCheckerMain checker = new RecycleCheckerMain();
                checker.Init(cp.Project);

                checker.Explore();

                // Both sides are ordered by name, because the order of the report is not under
                // test.
                Assert.Equal(loop.OrderBy(u => u.Name), checker.NoWayOutUnits.OrderBy(u => u.Name));
            }
        }

        [Fact]
        public void RecycleCheckerTakesAnOpenOutputAsAWayOut()
        {
            using (ChartProject cp = new ChartProject())
            {
                // LoopB gets a second, unconnected output, which the checker counts as a way out,
                // so nothing is reported.
                LoopPlant(cp, 2);
                RecycleCheckerMain checker = new RecycleCheckerMain();
                checker.Init(cp.Project);

                checker.Explore();

                Assert.Empty(checker.NoWayOutUnits);
            }
        }

        [Fact]
        public void ExternalPluginsOfThePluginDirectoryAreRegisteredAndInitializedOnce()
        {
            using (ChartProject cp = new ChartProject())
            {
                // A plugin DLL: this test assembly, whose RecordingPlugin is an ILoadableSumoPlugin.
                string folder = Path.Combine(cp.Folder, "plugins");
                Directory.CreateDirectory(folder);
                string dll = Path.Combine(folder, "recording.dll");
                // The copy in the plugin folder is the DLL the loader finds, and its
                // RecordingPlugin type is the one it should register.
                File.Copy(typeof(RecordingPlugin).Assembly.Location, dll);
                // The previous setting is restored in finally, because INIManager.Instance is
                // shared across tests.
                string before = INIManager.Instance.Value("Plugin_Directory");
                INIManager.Instance["Plugin_Directory"] = folder;
                try
                {
                    ExternalPlugins loader = new ExternalPlugins();
                    loader.Init(cp.Project);
                    // Init is called twice so the asserts below can require one registered plugin
                    // and an Initialized count of 1.
                    loader.Init(cp.Project);

                    SumoAPI api = cp.Environment.API;
                    ILoadableSumoPlugin plugin = api.Plugins.Keys.Single();
                    Assert.Equal("RecordingPlugin", plugin.GetType().Name);
                    // The registration records the path the plugin was loaded from, which is the
                    // copied DLL.
                    Assert.Equal(dll, api.Plugins[plugin].FullPath);
                    Assert.Equal(1, (int)plugin.GetType().GetField("Initialized").GetValue(plugin));
                    Assert.Same(api, plugin.GetType().GetField("Api").GetValue(plugin));
                }
                finally
                {
                    INIManager.Instance["Plugin_Directory"] = before;
                }
            }
        }
    }

    /// <summary>
    /// An external plugin as a plugin DLL holds one.
    /// </summary>
    public class RecordingPlugin : ILoadableSumoPlugin
    {
        /// <summary>
        /// Public fields, so the test can read them by reflection on the instance the loader
        /// created.
        /// </summary>
        public SumoAPI Api;
        public int Initialized;

        public void Initialize(SumoAPI api)
        {
            Api = api;
            // Counting calls instead of setting a flag means a second Initialize would show up as
            // 2.
            Initialized++;
        }

        public void UnhandledException(Exception ex)
        {
        }
    }
}
