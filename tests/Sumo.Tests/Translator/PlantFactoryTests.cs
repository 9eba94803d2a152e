/*
 * Runs PlantFactory16.BuildSumoPlant on small nested classes shaped like the tables it reads:
 * units, connections, model settings and plant settings. The external model compiler is a copying
 * shell script in a fresh ProcessCodeTree, reached through the buildPath value of a current-user
 * registry key. The previous buildPath is restored afterwards even when the build throws. The
 * library file the factory asks for is then checked as the model XML, for names, settings comment
 * and generated code. The shared "Translator" collection keeps xUnit from running this alongside
 * the translation rule tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;
using SumoModelTranslator16;
using Xunit;

namespace Sumo.Tests.Translator
{
    /// <summary>
    /// Excel's part of PlantFactory16.BuildSumoPlant done with plain objects: Excel hands over
    /// collections with Count() and Item(i), starting at 1, of rows with named properties.
    /// </summary>
    [Collection("Translator")]
    public class PlantFactoryTests
    {
        public class ExcelCollection
        {
            private readonly List<object> items;

            public ExcelCollection(params object[] items)
            {
                this.items = items.ToList();
            }

            public int Count() => items.Count;

            /// <summary>
            /// Indexing is one-based: Item(1) returns the first item, and Item(0) reads index -1
            /// and throws ArgumentOutOfRangeException.
            /// </summary>
            public object Item(int index) => items[index - 1];
        }

        public class ExcelSetting
        {
            public string Name { get; set; }
            public string Value { get; set; }
            public string Info { get; set; }
        }

        /// <summary>
        /// Attributes and Handlings are typed object so a collection can be passed; the test gives
        /// both an empty ExcelCollection.
        /// </summary>
        public class ExcelUnitSetting
        {
            public string Name { get; set; }
            public object Attributes { get; set; }
            public object Handlings { get; set; }
        }

        /// <summary>
        /// Only UnitComponent, UnitName and Models get values in the test; the three Inherit
        /// properties stay null.
        /// </summary>
        public class ExcelUnitRow
        {
            public string UnitComponent { get; set; }
            public string UnitName { get; set; }
            public string Models { get; set; }
            public string Reactive { get; set; }
            public string InheritkinPAR { get; set; }
            public string InheritstoPAR { get; set; }
            public string InheritequPAR { get; set; }
        }

        public class ExcelConnectionRow
        {
            public string Name { get; set; }
            public string FromPort { get; set; }
            public string ToPort { get; set; }
        }

        [Fact]
        public void BuildSumoPlantTranslatesTheExcelTablesAndRunsTheModelCompiler()
        {
            // The buildPath value under this key is pointed at the temp tree that holds the
            // compiler script.
            const string coreKey = @"SOFTWARE\Zenlania\Sumo16\Core";
            using (var tree = new ProcessCodeTree())
            using (var core = Registry.CurrentUser.CreateSubKey(coreKey))
            {
                // The old value, or null when it is absent, is kept so the finally block can put
                // the user's setting back.
                var previousBuildPath = core.GetValue("buildPath");
                // The outside model compiler is a plain script here: it copies the model XML to
                // the library file it is asked for.
                var compiler = Path.Combine(tree.Root, "slcompiler.exe");
                File.WriteAllText(compiler, "#!/bin/sh\nwhile [ $# -gt 1 ]; do case \"$1\" in -i) in=\"$2\";; -o) out=\"$2\";; esac; shift; done\ncp \"$in\" \"$out\"\n");
                // The script needs execute permission, and the chmod call is awaited so the
                // permission is set before the factory runs.
                System.Diagnostics.Process.Start("chmod", "+x \"" + compiler + "\"").WaitForExit();
                core.SetValue("buildPath", tree.Root);
                var dll = Path.Combine(tree.Root, "model", "plant.dll");
                // The model folder is created up front; the assertions below read both the
                // generated XML and the library from it.
                Directory.CreateDirectory(Path.GetDirectoryName(dll));
                try
                {
                    // Ports are given as unit..port, so C1 joins Inf's out port to Tank1's in
                    // port. The "-nosort" option later shows up as sort = False in the model's
                    // comment.
                    new PlantFactory16().BuildSumoPlant(
                        new ExcelCollection(
                            new ExcelUnitRow { UnitComponent = "Influent", UnitName = "Inf", Models = "M1" },
                            new ExcelUnitRow { UnitComponent = "Tank", UnitName = "Tank1", Models = "M1" }),
                        new ExcelCollection(new ExcelConnectionRow { Name = "C1", FromPort = "Inf..out", ToPort = "Tank1..in" }),
                        new ExcelCollection(new ExcelSetting { Name = "M1", Value = "Sumo1" }),
                        "-nosort",
                        dll,
                        new ExcelUnitSetting { Name = "Excel plant", Attributes = new ExcelCollection(), Handlings = new ExcelCollection() });
                }
                finally
                {
                    // A null value means buildPath did not exist before, so it is removed. Passing
                    // false keeps DeleteValue from throwing if the value is already gone.
                    if (previousBuildPath == null)
                        core.DeleteValue("buildPath", false);
                    else
                        core.SetValue("buildPath", previousBuildPath);
                }

                // The script copies its input, so the library file is the model XML itself and
                // must match excelPRO2D.xml byte for byte.
                var model = XDocument.Load(dll);
                Assert.Equal(File.ReadAllText(Path.Combine(tree.Root, "model", "excelPRO2D.xml")), File.ReadAllText(dll));
                // Single requires exactly one top-level comment in the model, and that comment
                // records the translator settings.
                Assert.Contains("Translator settings: sort = False", model.Nodes().OfType<XComment>().Single().Value);
                // C names join prefix, plant, unit and symbol with double underscores, and the
                // space in the plant name becomes an underscore: "Excel plant" turns into
                // Excel_plant.
                Assert.Equal("StateVariable", ProcessCodeTree.VariableType(model, "Sumo__Excel_plant__Tank1__SO"));
                Assert.Contains("Sumo__Excel_plant__Tank1__Q = Sumo__Excel_plant__C1__Q;", ProcessCodeTree.Code(model, "DataComm", "1"));
                // M1's setting value Sumo1 becomes part of the model parameter names, such as
                // Tank1__Sumo1__muH.
                Assert.Contains("Sumo__Excel_plant__Tank1__Sumo1__muH = 6;", ProcessCodeTree.Code(model, "LoadBlock", "setvalues"));
            }
        }
    }
}
